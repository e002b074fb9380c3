/*
 * Wraps three stored procedures for game instances: insert-or-update, delete and list. Each method
 * opens its own connection, runs one procedure by name with parameters bound by name, and reads
 * the rows it returns. Closing the reader also closes the connection, because it was opened with
 * CommandBehavior.CloseConnection. No state is shared between calls and nothing is cached. The
 * procedures decide which rows come back, and the methods only copy columns into a string or into
 * models.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using ELGGAPI.Models;

namespace ELGGAPI.Data
{
    /// <summary>
    /// Data access for game instances, through stored procedures prefixed with APIHelper.DBName.
    /// </summary>
    public class GameDomainModel
    {
        /// <summary>
        /// Adds an instance (no guid given: the procedure makes one) or updates the instance with
        /// the given guid. Returns its guid, or "-100" for an unknown game id.
        /// </summary>
        public static string AddUpdateGameInstance(GameInstanceModels instance)
        {
            // Stays "-100" only if the procedure returns no row; otherwise it takes the GUID
            // column of the last row read.
            string guid = "-100";
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_gameInstanceInsertUpdate", conn))
                {
                    // Null and empty guids are both bound as DBNull, so the procedure sees a
                    // single "no guid" case instead of telling NULL from an empty string.
                    if (String.IsNullOrEmpty(instance.guid))
                    {
                        cmd.Parameters.AddWithValue("pGUID", DBNull.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("pGUID", instance.guid);
                    }
                    cmd.Parameters.AddWithValue("pGameID", instance.gameid);
                    cmd.Parameters.AddWithValue("pPlayerID", instance.playerid);
                    cmd.Parameters.AddWithValue("pParameters", instance.parameters);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection.Open();
                    // With CloseConnection, dr.Close() releases the connection too. If Read or
                    // ToString throws first, the using blocks still dispose the command and the
                    // connection.
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    // Every row overwrites guid, so if several rows came back the last GUID wins.
                    while (dr.Read())
                    {
                        guid = dr["GUID"].ToString();
                    }
                    dr.Close();
                    conn.Close();
                }
            }
            return guid;
        }

        /// <summary>
        /// Deletes the instance. Returns its guid, or "-100" when there is none.
        /// </summary>
        public static string DeleteGameInstance(string guid)
        {
            string deleted = "-100";
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_gameInstanceDelete", conn))
                {
                    // The guid is bound exactly as given, without the null-to-DBNull mapping that
                    // the insert and list methods apply.
                    cmd.Parameters.AddWithValue("pGUID", guid);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection.Open();
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        deleted = dr["GUID"].ToString();
                    }
                    dr.Close();
                    conn.Close();
                }
            }
            return deleted;
        }

        /// <summary>
        /// Lists instances, narrowed to the guid and to the player when given. Parameters are
        /// filled only when isparam is set.
        /// </summary>
        public static List<GameInstanceModels> GetGameInstanceList(string guid, bool isparam, int userid)
        {
            // Returned empty, never null, when no row matches.
            List<GameInstanceModels> list = new List<GameInstanceModels>();
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_getGameInstance", conn))
                {
                    // GetGameInstanceList(null, false, 0) binds NULL for both the guid and the
                    // player, and the procedure decides what an unfiltered call returns.
                    if (String.IsNullOrEmpty(guid))
                    {
                        cmd.Parameters.AddWithValue("pGUID", DBNull.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("pGUID", guid);
                    }
                    // Only a positive id narrows by player; 0 or a negative id such as -1 is sent
                    // as NULL.
                    if (userid > 0)
                    {
                        cmd.Parameters.AddWithValue("pPlayerID", userid);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("pPlayerID", DBNull.Value);
                    }
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection.Open();
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        GameInstanceModels instance = new GameInstanceModels();
                        instance.guid = dr["GUID"].ToString();
                        // GameID and PlayerID must come back as non-null integers, because
                        // int.Parse on a null column's text throws and aborts the whole list.
                        instance.gameid = int.Parse(dr["GameID"].ToString());
                        instance.playerid = int.Parse(dr["PlayerID"].ToString());
                        // Without isparam the Parameters column is never read, so parameters keeps
                        // its default null; the tests see this as a JSON null when action is not
                        // 1.
                        if (isparam)
                        {
                            instance.parameters = dr["Parameters"].ToString();
                        }
                        list.Add(instance);
                    }
                    dr.Close();
                    conn.Close();
                }
            }
            return list;
        }
    }
}
