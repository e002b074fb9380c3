/*
 * Logs users in and checks access tokens through two MySQL stored procedures, copying a result row
 * into a token object. Authenticate passes user name, password, configured tick count and user
 * type to Auth_Validation. ValidateToken passes only the token to Auth_Token. Both return null
 * when no row comes back, which controllers check before doing any work.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using ELGGAPI.Models;

namespace ELGGAPI.Data
{
    public class AutheticationToken
    {

        /// <summary>
        /// Filled from the UserId column. GamesController uses it as the default provider id.
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// This is token to be passed by client as body parameter.
        /// </summary>
        public string access_token { get; set; }
        /// <summary>
        /// elggers appication shoud cache this token to consecutive calls.
        /// </summary>
        public int ticks { get; set; }
        public string username { get; set; }
        public string displayname { get; set; }

        public static AutheticationToken Authenticate(string UserName, string Password, int UserType)
        {
            String Conn = APIHelper.ConnectionString;
            int TickCount = APIHelper.Ticks;
            int count = 0;
            AutheticationToken objToken = new AutheticationToken();
            using (MySqlConnection con = new MySqlConnection(Conn))
            {
                MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "Auth_Validation", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new MySqlParameter("pUserName", UserName));
                cmd.Parameters.Add(new MySqlParameter("pPassword", Password));
                cmd.Parameters.Add(new MySqlParameter("pTicks", TickCount));
                cmd.Parameters.Add(new MySqlParameter("pUserType", UserType));
                cmd.Connection.Open();

                // CommandBehavior.CloseConnection ties the connection's lifetime to the reader,
                // and the using block disposes the connection as well.
                MySqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Every row overwrites the same fields, so with several rows the last one wins.
                // count only records that at least one row arrived.
                while (rdr.Read())
                {
                    count++;
                    // A database null prints as an empty string, so int.Parse of a null or
                    // non-numeric column throws FormatException, which ends in the calling
                    // controller's catch.
                    objToken.id = int.Parse(rdr["UserId"].ToString());
                    objToken.access_token = rdr["Tocken"].ToString();
                    objToken.ticks = int.Parse(rdr["Ticks"].ToString());
                    objToken.username = rdr["UserName"].ToString();
                    objToken.displayname = rdr["Name"].ToString();
                }
                if (!rdr.IsClosed)
                    rdr.Close();
                con.Close();
            }
            // With no row the caller gets null instead of the empty objToken.
            if (count > 0)
                return objToken;
            else
                return null;
        }
        public static AutheticationToken ValidateToken(string Auth_Token)
        {
            String Conn = APIHelper.ConnectionString;
            int count = 0;
            AutheticationToken objToken = new AutheticationToken();
            using (MySqlConnection con = new MySqlConnection(Conn))
            {
                MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "Auth_Token", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new MySqlParameter("pToken", Auth_Token));
                cmd.Connection.Open();

                MySqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (rdr.Read())
                {
                    count++;
                    objToken.id = int.Parse(rdr["UserId"].ToString());
                    objToken.access_token = rdr["Tocken"].ToString();
                    // Here ticks comes from RemTicks, while Authenticate reads Ticks, so after
                    // validation the field holds the remaining count.
                    objToken.ticks = int.Parse(rdr["RemTicks"].ToString());
                    objToken.username = rdr["UserName"].ToString();
                    objToken.displayname = rdr["Name"].ToString();
                }
                if (!rdr.IsClosed)
                    rdr.Close();
                con.Close();
            }
            if (count > 0)
                return objToken;
            else
                return null;
        }
    }
}
