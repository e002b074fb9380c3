using System;
using System.Data;
using MySql.Data.MySqlClient;
using ELGGAPI.Models;

namespace ELGGAPI.Data
{
    /// <summary>
    /// Data access for game providers, through stored procedures prefixed with APIHelper.DBName.
    /// </summary>
    public class ProviderDomainModles
    {
        /// <summary>
        /// Signs up a game provider. Returns its id, or -100 when the username is taken.
        /// </summary>
        public static Idclass AddProvider(ProviderModel provider)
        {
            int UserId = 0;
            using (MySqlConnection con = new MySqlConnection(APIHelper.ConnectionString))
            {
                MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "Provider_Registration", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new MySqlParameter("pName", provider.name));
                cmd.Parameters.Add(new MySqlParameter("pEmail_address", provider.email));
                cmd.Parameters.Add(new MySqlParameter("pUsername", provider.username));
                cmd.Parameters.Add(new MySqlParameter("pPassword", provider.password));
                cmd.Connection.Open();
                MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    UserId = int.Parse(dr["UserId"].ToString());
                }
                dr.Close();
                con.Close();
            }
            return new Idclass() { id = UserId };
        }
    }
}
