/*
 * Runs three game procedures: list all games, insert one game, and look up the URL that plays a
 * game. Each method opens and closes its own connection, binds parameters by name and copies the
 * returned columns into a GamesModel, Idclass or Textclass. The insert and play lookups keep only
 * the last row read. When no row comes back, their defaults of 0 and null are returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using ELGGAPI.Models;

namespace ELGGAPI.DomainModels
{
    /// <summary>
    /// Data access for games, all through stored procedures whose names are prefixed with
    /// APIHelper.DBName.
    /// </summary>
    public class GamesDomainModles
    {
        /// <summary>
        /// Returns every game the procedure lists, with no paging or filter; an empty result gives
        /// an empty list.
        /// </summary>
        public static List<GamesModel> GetGamesList()
        {
            List<GamesModel> games = new List<GamesModel>();
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_getGames", conn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection.Open();
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        // Every column is required on this path: int.Parse on a NULL GameID or
                        // ProviderID throws, so provider_id is only ever filled with a real id
                        // here.
                        games.Add(new GamesModel()
                        {
                            id = int.Parse(dr["GameID"].ToString()),
                            provider_id = int.Parse(dr["ProviderID"].ToString()),
                            name = dr["Name"].ToString(),
                            description = dr["Description"].ToString(),
                            url = dr["URL"].ToString()
                        });
                    }
                    dr.Close();
                    conn.Close();
                }
            }
            return games;
        }

        /// <summary>
        /// Adds a game for its provider and returns the new game id.
        /// </summary>
        public static Idclass AddGame(GamesModel game)
        {
            // Stays 0 if the procedure returns no row, so an id of 0 means nothing was read back.
            int id = 0;
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_gameInsert", conn))
                {
                    cmd.Parameters.AddWithValue("pProviderID", game.provider_id);
                    cmd.Parameters.AddWithValue("pName", game.name);
                    cmd.Parameters.AddWithValue("pDescription", game.description);
                    cmd.Parameters.AddWithValue("pURL", game.url);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection.Open();
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        id = int.Parse(dr["GameID"].ToString());
                    }
                    dr.Close();
                    conn.Close();
                }
            }
            return new Idclass() { id = id };
        }

        /// <summary>
        /// Returns the url that plays the game, or null when there is no such game.
        /// </summary>
        public static Textclass PlayGame(int gameid)
        {
            // Null unless a row comes back; the tests expect Data to be null for gameid 99999.
            Textclass text = null;
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_playGame", conn))
                {
                    cmd.Parameters.AddWithValue("pGameID", gameid);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection.Open();
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        // Each row replaces the previous Textclass, so only the last URL is
                        // returned.
                        text = new Textclass() { text = dr["URL"].ToString() };
                    }
                    dr.Close();
                    conn.Close();
                }
            }
            return text;
        }
    }
}
