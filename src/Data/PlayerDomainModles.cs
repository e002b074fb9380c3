/*
 * Reads and writes player registrations, interested games, game metrics, contacts, groups, online
 * status and profile images through MySQL stored procedures, where each public static method opens
 * its own connection from APIHelper.ConnectionString and names the procedure as APIHelper.DBName
 * followed by the procedure name. The write methods run their procedure with ExecuteReader and
 * keep an id from the last row returned. The read methods fill a DataSet through MySqlDataAdapter
 * and map its tables into model objects. The profile readers expect the first result table to hold
 * a base url and the second to hold user rows, and they build each photo link from that url, the
 * row's time_created and the user id. The image methods either return those links for six sizes or
 * fetch each link over HTTP with GetImage and return the body as Base64 through getbase64.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using ELGGAPI.Models;
using System.IO;
using System.Net;
using System.Security;

namespace ELGGAPI.Data
{
    /// <summary>
    /// Holds no instance state. Every member is static except getbase64 and GetImage, and
    /// GetPlayerProfileImagesBinary calls those two on a new instance for each image it fetches.
    /// </summary>
    public class PlayerDomainModles
    {
        #region Players Registration and Profile

        /// <summary>
        /// adding user as player
        /// </summary>
        /// <param name="idclass"></param>

        public static Idclass RegisterUserAsPlayer(Idclass idclass)
       {
           // Sends idclass.id as the entity GUID to my_elggUser_Registration, then overwrites that
           // same field with the userid column. The caller's object is therefore changed and
           // returned rather than copied; if the procedure returns no rows, the id that was passed
           // in comes back unchanged.
           using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
           {
               using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_elggUser_Registration", conn))
               {
                   cmd.Parameters.AddWithValue("pElggEntityGUID", idclass.id);
                   cmd.CommandType = CommandType.StoredProcedure;
                   cmd.Connection.Open();
                   // CommandBehavior.CloseConnection ties the connection to the reader, so
                   // dr.Close also closes conn, and the conn.Close and using blocks that follow
                   // find it already closed.
                   MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                   // When several rows come back, each pass overwrites idclass.id, so the value
                   // from the final row is the one returned.
                   while (dr.Read())
                   {
                       // The column is read through ToString and int.Parse, so a NULL column
                       // (which becomes an empty string) or a non-numeric value throws
                       // FormatException to the caller.
                       idclass.id = int.Parse(dr["userid"].ToString());                     
                   }
                   dr.Close();
                   conn.Close();
               }
           }
           return idclass;
       }

        /// <summary>
        /// Links a player to a game through my_setInterestedgames and returns a new Idclass holding
        /// the UserId column of the last row returned; the InterestedGame argument itself is not
        /// modified.
        /// </summary>
        public static Idclass AddInterestedGame(InterestedGame InterestedGame)
        {
            // Stays 0 when the procedure returns no rows, and that 0 is then the id the caller
            // receives.
            int id = 0;
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_setInterestedgames", conn))
                {
                    // The player id goes in under the entity GUID parameter name, lower-cased
                    // here, and gameid under pgamesID; both are passed exactly as the model holds
                    // them.
                    cmd.Parameters.AddWithValue("pelggentityguid", InterestedGame.playerid);
                    cmd.Parameters.AddWithValue("pgamesID", InterestedGame.gameid);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection.Open();
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        // Each row overwrites id, so with several rows the last UserId wins; a
                        // NULL or non-numeric value throws FormatException.
                        id = int.Parse(dr["UserId"].ToString());                     
                    }

                    dr.Close();
                    conn.Close();
                }
            }
            return new Idclass() { id = id };
        }

        /// <summary>
        /// Stores the gamemetrics text for one player and game through my_gameMetrics and returns
        /// the same object it was given. Before returning, playerid and gameid are overwritten from
        /// the pElggEntityGUID and pGameID columns of the last row; with no rows they keep their
        /// input values.
        /// </summary>
        public static PlayerMetrics AddGameMetrics(PlayerMetrics Metrics)
        {
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_gameMetrics", conn))
                {
                    cmd.Parameters.AddWithValue("pGameID", Metrics.gameid);
                    cmd.Parameters.AddWithValue("pElggEntityGUID", Metrics.playerid);
                    // The metrics are passed as whatever string the model holds; this method does
                    // not parse or check their content, and GetGameMetrics later reads them back
                    // as text from the GameMetrics column.
                    cmd.Parameters.AddWithValue("pgameMetrics", Metrics.gamemetrics);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Connection.Open();
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr.Read())
                    {
                        // The result columns use the same names as the input parameters and are
                        // parsed back into the model, so a non-numeric value in either column
                        // throws FormatException after the row has been written.
                        Metrics.playerid = int.Parse(dr["pElggEntityGUID"].ToString());
                        Metrics.gameid  = int.Parse(dr["pGameID"].ToString());
                    }

                    dr.Close();
                    conn.Close();
                }
            }
            return Metrics;
        }

        /// <summary>
        /// Sends one contact to my_profileContactsInsertUpdate and returns a new Idclass holding
        /// the VcontactId column of the last row, or 0 if no row comes back. The contact and entity
        /// ids only pass through when greater than zero; every other field is passed exactly as the
        /// model holds it.
        /// </summary>
        public static Idclass AddContact(PlayerContact PContact)
        {
            string conn = APIHelper.ConnectionString;
            int id = 0;
            using (MySqlConnection con = new MySqlConnection(conn))
            {
                MySqlCommand cmd = new MySqlCommand(APIHelper.DBName +"my_profileContactsInsertUpdate", con);
                cmd.CommandType = CommandType.StoredProcedure;
                // Any contactid that does not compare greater than zero is sent as DBNull.Value;
                // for example, 0 goes in as NULL while 12 goes in as 12.
                if (PContact.contactid>0 && PContact.contactid!=null)
                {
                    cmd.Parameters.Add(new MySqlParameter("pContactID", PContact.contactid));
                }
                else
                {
                    cmd.Parameters.Add(new MySqlParameter("pContactID", DBNull.Value));
                }
                // The entity id follows the same rule: only a value greater than zero is passed,
                // and 0 or a negative number becomes NULL.
                if (PContact.elggentityid>0 && PContact.elggentityid != null)
                {
                    cmd.Parameters.Add(new MySqlParameter("pElggentityGuid", PContact.elggentityid));
                }
                else
                {
                    cmd.Parameters.Add(new MySqlParameter("pElggentityGuid", DBNull.Value));
                }

                // From here on the parameters get no zero or null check, so the profile,
                // relationship, group and every text field reach the procedure as the model holds
                // them.
                cmd.Parameters.Add(new MySqlParameter("pProfileID", PContact.ProfileID));
                cmd.Parameters.Add(new MySqlParameter("pRelationshipID", PContact.relationshipid));
                cmd.Parameters.Add(new MySqlParameter("pGroups", PContact.groups));
                cmd.Parameters.Add(new MySqlParameter("pContactName", PContact.contactname));
                cmd.Parameters.Add(new MySqlParameter("pAddress", PContact.address));
                cmd.Parameters.Add(new MySqlParameter("pPhone1", PContact.phone1));
                cmd.Parameters.Add(new MySqlParameter("pPhone2", PContact.phone2));
                cmd.Parameters.Add(new MySqlParameter("pSkype2", PContact.skype2));
                cmd.Parameters.Add(new MySqlParameter("pSkype1", PContact.skype1));
                cmd.Parameters.Add(new MySqlParameter("pMobile1", PContact.mobile1));
                cmd.Parameters.Add(new MySqlParameter("pMobile2", PContact.mobile2));
                cmd.Parameters.Add(new MySqlParameter("pEmail1", PContact.email1));
                cmd.Parameters.Add(new MySqlParameter("pEmail2", PContact.email2));
                cmd.Parameters.Add(new MySqlParameter("pOther1", PContact.other1));
                cmd.Parameters.Add(new MySqlParameter("pOther2", PContact.other2));

                cmd.Connection.Open();
                // CloseConnection means the dr.Close below also closes con, before the using block
                // disposes it.
                MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                while (dr.Read())
                {
                    // With several result rows the last VcontactId overwrites the earlier ones; a
                    // NULL value would throw FormatException.
                    id = int.Parse(dr["VcontactId"].ToString());
                    
                }

                dr.Close();
                con.Close();
            }
            return new Idclass(){id=id};
        }

        /// <summary>
        /// Adding Player. Profile options are to make player profile better.
        /// ALL OPTIONS NOT REQUIRED for player creation and not required
        /// BUT should be inserted for better msg responses. 
        /// 
        /// </summary>
        /// <param name="Player"></param>

        public static Idclass AddPlayer(PlayerModel Player)
            {
                // Registers a new player through User_Registration: the optional profile options
                // are first flattened into one XML string and a count, then sent together with the
                // account fields in a single call.
                string conn =APIHelper.ConnectionString;
                // Counts the Profile elements appended to XmlData and is sent as pLoopTime, so the
                // procedure receives both the fragment and the number of entries in it; for
                // example, three options give 3.
                int ProfileLoop = 0;
                int UserId=0;
                // Holds a run of sibling Profile elements with no enclosing root element; two
                // options give <Profile>…</Profile><Profile>…</Profile> back to back.
                string XmlData = "";

                // A null profileoptions list is allowed and results in pLoopTime 0 and an empty
                // xml parameter.
                if (Player.profileoptions != null)
                {
                    foreach (ProfileOptions t in Player.profileoptions)
                    {
                        ProfileLoop++;
                        #region XML Start
                        // SecurityElement.Escape replaces &, <, >, quote and apostrophe characters
                        // with entities, so user text cannot break the element structure. For
                        // example, "a<b" is sent as "a&lt;b".
                        XmlData +="<Profile><ProfileName>" + SecurityElement.Escape(t.profilekey) + "</ProfileName>";
                        // SecurityElement.Escape returns null for a null input, and concatenating
                        // null adds nothing, so a missing value produces an empty element such as
                        // <ProfileText></ProfileText>.
                        XmlData +="<ProfileText>" + SecurityElement.Escape(t.profilevalue) + "</ProfileText>";
                        XmlData +="<ProfileAccessID>" + SecurityElement.Escape(t.profileaccess) + "</ProfileAccessID>";
                        // Each option contributes exactly one Profile element, matching the single
                        // increment of ProfileLoop at the top of the loop body.
                        XmlData += "</Profile>";
                        #endregion
                    }
                }
                using (MySqlConnection con = new MySqlConnection(conn))
                {
                    // This procedure name carries no my_ prefix, unlike the other procedures
                    // called in this class, so it is looked up under exactly this name in
                    // APIHelper.DBName.
                    MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "User_Registration", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new MySqlParameter("pDisplay_name", Player.name));
                    cmd.Parameters.Add(new MySqlParameter("pLoopTime",ProfileLoop));
                    cmd.Parameters.Add(new MySqlParameter("pEmail_address", Player.email));
                    cmd.Parameters.Add(new MySqlParameter("pUsername", Player.username));
                    cmd.Parameters.Add(new MySqlParameter("pPassword", Player.password));
                    cmd.Parameters.Add(new MySqlParameter("pActive", Player.active));
                    cmd.Parameters.Add(new MySqlParameter("pPhoto", Player.photo));
                    cmd.Parameters.Add(new MySqlParameter("pGameTag", Player.game_tag));
                    // The whole XML fragment travels as one string parameter named xml, paired
                    // with the pLoopTime count sent above.
                    cmd.Parameters.Add(new MySqlParameter("xml", XmlData));
                    cmd.Connection.Open();
                    // CloseConnection means closing the reader also closes con.
                    MySqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                    while (dr.Read())
                    {                      
                        // UserId is taken from the last row.
                        UserId=int.Parse(dr["UserId"].ToString());                     
                    }

                    dr.Close();
                    con.Close();
                }
                // The returned id is 0 when User_Registration yields no row.
                return new Idclass(){id=UserId};
        }
      
        
        /// <summary>
        /// Return Portal Registed Users
        /// </summary>
        /// <returns></returns>

        public static List<PlayerModel> GetPortalUsers()
        {
            // Lists users from my_getElggUserExceptGamePlayer, with one PlayerModel per row of the
            // second result table and the site url taken from the first row of the first table.
            List<PlayerModel> player = new List<PlayerModel>();
            DataSet ds = new DataSet();
                using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_getElggUserExceptGamePlayer", conn))
                    {
                        // UserID is sent as NULL here, while GetPlayerInfo passes a concrete id
                        // under the same parameter name.
                        cmd.Parameters.AddWithValue("UserID", DBNull.Value);
                        cmd.CommandType = CommandType.StoredProcedure;
                        using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                        {
                            // Fill adds one DataTable per result set, so Tables[0] and Tables[1]
                            // correspond to the procedure's first and second result sets in that
                            // order.
                            da.Fill(ds);
                        }
                    }
                }

                // Only the presence of some table is checked; the code then reads Tables[1] and
                // the first row of Tables[0], so the procedure has to return both result sets with
                // at least one url row.
                if (ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[1];
                    string url = ds.Tables[0].Rows[0]["url"].ToString();
                    foreach (DataRow row in dt.Rows)
                    {
                        PlayerModel p = new PlayerModel();
                        p.id=int.Parse(row["UserID"].ToString());
                        p.name=row["name"].ToString();
                        p.username = row["userName"].ToString();
                        p.email = row["email"].ToString();
                        // Builds the large profile icon link. For example, if the url column is U,
                        // time_created is 1400000000 and UserID is 42, photo becomes U followed by
                        // mod/profile/icondirect.php?joindate=1400000000&guid=42&size=large.
                        p.photo = url + "mod/profile/icondirect.php?joindate=" + row["time_created"].ToString() + "&guid=" + p.id + "&size=" + "large";
                        List<ProfileOptions> list = new List<ProfileOptions>();


                        // Each of the ten profile fields is added only when its column is not
                        // DBNull, so the list holds between zero and ten entries in a fixed order.
                        // The access value comes from the matching _accessid column through
                        // ToString, so a NULL access column becomes an empty string.
                        if (System.DBNull.Value != row["briefdescription"])
                        {
                            list.Add(new ProfileOptions() { profilekey = "briefdescription", profilevalue = row["briefdescription"].ToString(), profileaccess = row["briefdescription_accessid"].ToString() });
                        }
                        if (System.DBNull.Value != row["description"])
                        {
                            list.Add(new ProfileOptions() { profilekey = "description", profilevalue = row["description"].ToString(), profileaccess = row["description_accessid"].ToString() });
                        }
                        if (System.DBNull.Value != row["location"])
                        {
                            list.Add(new ProfileOptions() { profilekey = "location", profilevalue = row["location"].ToString(), profileaccess = row["location_accessid"].ToString() });
                        }
                        // The comparison is written the other way round from here on but tests the
                        // same condition, since DBNull.Value is a single shared instance.
                        if (row["interests"] != System.DBNull.Value)
                        {
                            list.Add(new ProfileOptions() { profilekey = "interests", profilevalue = row["interests"].ToString(), profileaccess = row["interests_accessid"].ToString() });
                        }
                        if (row["skills"] != System.DBNull.Value)
                        {
                            list.Add(new ProfileOptions() { profilekey = "skills", profilevalue = row["skills"].ToString(), profileaccess = row["skills_accessid"].ToString() });
                        }
                        if (row["contactemail"] != System.DBNull.Value)
                        {
                            list.Add(new ProfileOptions() { profilekey = "contactemail", profilevalue = row["contactemail"].ToString(), profileaccess = row["contactemail_accessid"].ToString() });
                        }
                        if (row["phone"] != System.DBNull.Value)
                        {
                            list.Add(new ProfileOptions() { profilekey = "phone", profilevalue = row["phone"].ToString(), profileaccess = row["phone_accessid"].ToString() });
                        }
                        if (row["mobile"] != System.DBNull.Value)
                        {
                            list.Add(new ProfileOptions() { profilekey = "mobile", profilevalue = row["mobile"].ToString(), profileaccess = row["mobile_accessid"].ToString() });
                        }
                        if (row["website"] != System.DBNull.Value)
                        {
                            list.Add(new ProfileOptions() { profilekey = "website", profilevalue = row["website"].ToString(), profileaccess = row["website_accessid"].ToString() });
                        }
                  if (row["twitter"] != System.DBNull.Value)
                        {
                            list.Add(new ProfileOptions() { profilekey = "twitter", profilevalue = row["twitter"].ToString(), profileaccess = row["twitter_accessid"].ToString() });
                        }
                        // Assigned even when empty, so profileoptions is never null on the users
                        // this method returns.
                        p.profileoptions = list;
                        player.Add(p);
                    }
                }
            // An empty list comes back when the second table has no rows.
            return player;
        }

        /// <summary>
        /// Return Portal Player List
        /// </summary>
        /// <returns></returns>

        public static List<PlayerModel> GetPlayerList()
        {
            // Produces the same shape as GetPortalUsers, with url-based photo links and up to ten
            // profile options per user, but reads every row from my_getPlayerProfile with UserID
            // set to NULL.
            List<PlayerModel> player = new List<PlayerModel>();
            DataSet ds = new DataSet();
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_getPlayerProfile", conn))
                {
                    cmd.Parameters.AddWithValue("UserID", DBNull.Value);
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }
            }

            if (ds.Tables.Count > 0)
            {
                // The url is read before the user table here, the reverse of GetPortalUsers, with
                // the same result. The first row of Tables[0] has to exist.
                string url = ds.Tables[0].Rows[0]["url"].ToString();               
                DataTable dt = ds.Tables[1];
                foreach (DataRow row in dt.Rows)
                {
                    PlayerModel p = new PlayerModel();
                    p.id = int.Parse(row["UserID"].ToString());
                    p.name=row["name"].ToString();
                    p.username = row["userName"].ToString();
                    p.email = row["email"].ToString();
                    // Same link format as in GetPortalUsers, always asking for the large size.
                    p.photo=url+"mod/profile/icondirect.php?joindate=" + row["time_created"].ToString() + "&guid="+p.id+"&size="+"large";
                    List<ProfileOptions> list = new List<ProfileOptions>();


                    // Same ten optional fields, in the same order, as GetPortalUsers; a field is
                    // skipped when its column is DBNull.
                    if (System.DBNull.Value != row["briefdescription"])
                    {
                        list.Add(new ProfileOptions() { profilekey = "briefdescription", profilevalue = row["briefdescription"].ToString(), profileaccess = row["briefdescription_accessid"].ToString() });
                    }
                    if (System.DBNull.Value != row["description"])
                    {
                        list.Add(new ProfileOptions() { profilekey = "description", profilevalue = row["description"].ToString(), profileaccess = row["description_accessid"].ToString() });
                    }
                    if (System.DBNull.Value != row["location"])
                    {
                        list.Add(new ProfileOptions() { profilekey = "location", profilevalue = row["location"].ToString(), profileaccess = row["location_accessid"].ToString() });
                    }
                    if (row["interests"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "interests", profilevalue = row["interests"].ToString(), profileaccess = row["interests_accessid"].ToString() });
                    }
                    if (row["skills"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "skills", profilevalue = row["skills"].ToString(), profileaccess = row["skills_accessid"].ToString() });
                    }
                    if (row["contactemail"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "contactemail", profilevalue = row["contactemail"].ToString(), profileaccess = row["contactemail_accessid"].ToString() });
                    }
                    if (row["phone"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "phone", profilevalue = row["phone"].ToString(), profileaccess = row["phone_accessid"].ToString() });
                    }
                    if (row["mobile"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "mobile", profilevalue = row["mobile"].ToString(), profileaccess = row["mobile_accessid"].ToString() });
                    }
                    if (row["website"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "website", profilevalue = row["website"].ToString(), profileaccess = row["website_accessid"].ToString() });
                    }
                    if (row["twitter"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "twitter", profilevalue = row["twitter"].ToString(), profileaccess = row["twitter_accessid"].ToString() });
                    }
                    // Set for every mapped row, even when no field was present, so callers get an
                    // empty list rather than null.
                    p.profileoptions = list;
                    player.Add(p);
                }
            }
            return player;
        }
        public static PlayerModel GetPlayerInfoByToken(string pToken)
        {
            // Starts as a newly constructed PlayerModel, which is what the caller receives when
            // the second result table has no rows for the token.
            PlayerModel player = new PlayerModel();
            DataSet ds = new DataSet();
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_getPlayerProfileByToken", conn))
                {
                    // The token is passed as a parameter value to my_getPlayerProfileByToken; the
                    // procedure decides which user it maps to.
                    cmd.Parameters.AddWithValue("pToken", pToken);
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }
            }
           
            if (ds.Tables.Count > 0)
            {
                string url = ds.Tables[0].Rows[0]["url"].ToString();
                DataTable dt = ds.Tables[1];
                // Only the first user row is used; any further rows that match the token are
                // ignored.
                if (dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];

                    player.id = int.Parse(row["UserID"].ToString());
                    player.name=row["name"].ToString();
                    player.username = row["userName"].ToString();
                    player.email = row["email"].ToString();
                    // Builds the large icon link exactly as the list methods do, from the url row,
                    // time_created and the parsed user id.
                    player.photo=url + "mod/profile/icondirect.php?joindate=" + row["time_created"].ToString() + "&guid=" + player.id + "&size=" + "large";
                    List<ProfileOptions> list = new List<ProfileOptions>();
                    if (System.DBNull.Value != row["briefdescription"])
                    {
                        list.Add(new ProfileOptions() { profilekey = "briefdescription", profilevalue = row["briefdescription"].ToString(), profileaccess = row["briefdescription_accessid"].ToString() });
                    }
                    if (System.DBNull.Value != row["description"])
                    {
                        list.Add(new ProfileOptions() { profilekey = "description", profilevalue = row["description"].ToString(), profileaccess = row["description_accessid"].ToString() });
                    }
                    if (System.DBNull.Value != row["location"])
                    {
                        list.Add(new ProfileOptions() { profilekey = "location", profilevalue = row["location"].ToString(), profileaccess = row["location_accessid"].ToString() });
                    }
                    if (row["interests"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "interests", profilevalue = row["interests"].ToString(), profileaccess = row["interests_accessid"].ToString() });
                    }
                    if (row["skills"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "skills", profilevalue = row["skills"].ToString(), profileaccess = row["skills_accessid"].ToString() });
                    }
                    if (row["contactemail"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "contactemail", profilevalue = row["contactemail"].ToString(), profileaccess = row["contactemail_accessid"].ToString() });
                    }
                    if (row["phone"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "phone", profilevalue = row["phone"].ToString(), profileaccess = row["phone_accessid"].ToString() });
                    }
                    if (row["mobile"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "mobile", profilevalue = row["mobile"].ToString(), profileaccess = row["mobile_accessid"].ToString() });
                    }
                    if (row["website"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "website", profilevalue = row["website"].ToString(), profileaccess = row["website_accessid"].ToString() });
                    }
                    if (row["twitter"] != System.DBNull.Value)
                    {
                        list.Add(new ProfileOptions() { profilekey = "twitter", profilevalue = row["twitter"].ToString(), profileaccess = row["twitter_accessid"].ToString() });
                    }
                    // Only reached when a row was found, so an unmatched token leaves
                    // profileoptions as the new model set it.
                    player.profileoptions = list;
                }
            }
            
            return player;
        }
        /// <summary>
        /// Returns the Player information based on PlayerId
        /// </summary>
        /// <param name="PlayerId"></param>
        /// <returns></returns>

        public static PlayerModel GetPlayerInfo(int PlayerId )
        {
            // Calls the same procedure as GetPlayerList but with a concrete UserID, and maps only
            // the first row of the second result table.
            PlayerModel player = new PlayerModel();
            DataSet ds = new DataSet();
                using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName +"my_getPlayerProfile", conn))
                    {
                        // PlayerId is sent as given, including 0 or a negative value; this method
                        // applies no NULL substitution.
                        cmd.Parameters.AddWithValue("UserID", PlayerId);
                        cmd.CommandType = CommandType.StoredProcedure;
                        using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                if (ds.Tables.Count > 0 )
                {
                    DataTable dt = ds.Tables[1];
                    string url = ds.Tables[0].Rows[0]["url"].ToString();
                    // An id with no matching row leaves the returned model as newly constructed,
                    // with no fields set.
                    if (dt.Rows.Count > 0)
                    {

                        DataRow row = dt.Rows[0];
                        player.id = int.Parse(row["UserID"].ToString());
                        player.name=row["name"].ToString();
                        player.username = row["userName"].ToString();
                        player.email = row["email"].ToString();
                        // Large-size icon link built from the url row, the row's time_created and
                        // the parsed id.
                        player.photo = url + "mod/profile/icondirect.php?joindate=" + row["time_created"].ToString() + "&guid=" + player.id + "&size=" + "large";
                        List<ProfileOptions> list = new List<ProfileOptions>();
   

                        if (System.DBNull.Value != row["briefdescription"])
                        {
                            list.Add(new ProfileOptions() { profilekey = "briefdescription", profilevalue = row["briefdescription"].ToString(), profileaccess = row["briefdescription_accessid"].ToString() });
                        }
                        if (System.DBNull.Value != row["description"])
                        {
                            list.Add(new ProfileOptions() { profilekey = "description", profilevalue = row["description"].ToString(), profileaccess = row["description_accessid"].ToString() });
                        }
                            if (System.DBNull.Value != row["location"])
                            {
                                list.Add(new ProfileOptions() { profilekey = "location", profilevalue = row["location"].ToString(), profileaccess = row["location_accessid"].ToString() });
                            }
                            if (row["interests"] != System.DBNull.Value)
                            {
                                list.Add(new ProfileOptions() { profilekey = "interests", profilevalue = row["interests"].ToString(), profileaccess = row["interests_accessid"].ToString() });
                            }
                            if (row["skills"] != System.DBNull.Value)
                            {
                                list.Add(new ProfileOptions() { profilekey = "skills", profilevalue = row["skills"].ToString(), profileaccess = row["skills_accessid"].ToString() });
                            }
                            if (row["contactemail"] != System.DBNull.Value)
                            {
                                list.Add(new ProfileOptions() { profilekey = "contactemail", profilevalue = row["contactemail"].ToString(), profileaccess = row["contactemail_accessid"].ToString() });
                            }
                            if (row["phone"] != System.DBNull.Value)
                            {
                                list.Add(new ProfileOptions() { profilekey = "phone", profilevalue = row["phone"].ToString(), profileaccess = row["phone_accessid"].ToString() });
                            }
                            if (row["mobile"] != System.DBNull.Value)
                            {
                                list.Add(new ProfileOptions() { profilekey = "mobile", profilevalue = row["mobile"].ToString(), profileaccess = row["mobile_accessid"].ToString() });
                            }
                            if (row["website"] != System.DBNull.Value)
                            {
                                list.Add(new ProfileOptions() { profilekey = "website", profilevalue = row["website"].ToString(), profileaccess = row["website_accessid"].ToString() });
                            }
                            if (row["twitter"] != System.DBNull.Value)
                            {
                                list.Add(new ProfileOptions() { profilekey = "twitter", profilevalue = row["twitter"].ToString(), profileaccess = row["twitter_accessid"].ToString() });
                            }
                            // Assigned only inside the row branch, alongside the other fields
                            // mapped from that row.
                            player.profileoptions = list;
                    }
                }
            return player;
        }


        /// <summary>
        /// getting Player profile Images Binary
        /// </summary>
        /// <param name="playerid"></param>
        public static List<ProfileImage> GetPlayerProfileImagesBinary(int playerid)
        {
            // Produces six entries for each row of the first result table, in the order large,
            // medium, small, tiny, master and topbar, each holding the Base64 body fetched from
            // that size's link.
            List<ProfileImage> images = new List<ProfileImage>();
            DataSet ds = new DataSet();
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                // my_getURLPath supplies the url and time_created columns; playerid itself is
                // appended to the link from the argument rather than read from the row.
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName +"my_getURLPath", conn))
                {
                    cmd.Parameters.AddWithValue("pElggEntityGUID", playerid);
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }

            }
            if (ds.Tables.Count > 0)
            {
                string photoUrl = "";
                // Every row of the first table yields a full set of six entries, so two rows give
                // twelve.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // photoUrl ends with size=, so each call below only appends the size name; for
                    // example, the first becomes …&size=large.
                    photoUrl = dr["url"].ToString() + "mod/profile/icondirect.php?joindate=" + dr["time_created"].ToString() + "&guid=" + playerid + "&size=";
                    // Each fetch is a separate, blocking HTTP request made one after another. A
                    // failed request gives an empty string instead of an exception, because
                    // GetImage returns null and getbase64 turns that into an empty string.
                    string large =new PlayerDomainModles().getbase64(photoUrl + "large");
                    images.Add(new ProfileImage() { imagetype = "large", image = large});
                    string medium = new PlayerDomainModles().getbase64(photoUrl + "medium");
                    images.Add(new ProfileImage() { imagetype = "medium", image = medium });
                    string small = new PlayerDomainModles().getbase64(photoUrl + "small");
                    images.Add(new ProfileImage() { imagetype = "small", image = small });
                    string tiny = new PlayerDomainModles().getbase64(photoUrl + "tiny");
                    images.Add(new ProfileImage() { imagetype = "tiny", image = tiny });
                    string master = new PlayerDomainModles().getbase64(photoUrl + "master");
                    images.Add(new ProfileImage() { imagetype = "master", image = master });
                    string topbar = new PlayerDomainModles().getbase64(photoUrl + "topbar");
                    images.Add(new ProfileImage() { imagetype = "topbar", image = topbar });

                }
            }

            return images;
        }
        /// <summary>
        /// Returns the Base64 text of the bytes GetImage fetched from url, or an empty string when
        /// GetImage returned null; for example, the bytes 0x01 0x02 0x03 become AQID.
        /// </summary>
        public string getbase64(string url)
        {
            StringBuilder sb = new StringBuilder();
            byte[] imagebytes = GetImage(url);
            if (imagebytes == null)
            {
                return sb.ToString();
            }
            // The offset 0 and the full length cover the whole array, so this converts every
            // downloaded byte.
            sb.Append(Convert.ToBase64String(imagebytes, 0, imagebytes.Length));
            return sb.ToString();
        }
        /// <summary>
        /// Downloads url with HttpWebRequest and returns the response body as bytes, or null when
        /// anything in the request or the read throws, including an error status, which GetResponse
        /// raises as a WebException.
        /// </summary>
        public byte[] GetImage(string url)
        {
            Stream stream = null;
            byte[] buf;

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();

                stream = response.GetResponseStream();


                using (BinaryReader br = new BinaryReader(stream))
                {
                    // Reads exactly ContentLength bytes. If the server omits Content-Length
                    // (a chunked body), ContentLength is -1 and the body is read to its end.
                    int len = (int)(response.ContentLength);
                    if (len < 0)
                    {
                        MemoryStream ms = new MemoryStream();
                        stream.CopyTo(ms);
                        buf = ms.ToArray();
                    }
                    else
                    {
                        // ReadBytes returns fewer than len bytes if the stream ends early, so buf
                        // can be shorter than the advertised Content-Length.
                        buf = br.ReadBytes(len);
                    }
                    // Closing the BinaryReader also closes the response stream under it, so the
                    // stream.Close that follows acts on an already closed stream.
                    br.Close();
                }

                stream.Close();
                response.Close();
            }
            catch (Exception)
            {
                // Any exception, from creating the request through reading the body, is reported
                // to callers only as a null result.
                buf = null;
            }

            return (buf);
        }
 

        /// <summary>
        /// getting Player profile imges
        /// </summary>
        /// <param name="playerid"></param>
         public static List<ProfileImage> GetPlayerProfileImages(int playerid)
        {
            // Does the same lookup, and produces the same six sizes in the same order, as
            // GetPlayerProfileImagesBinary. The difference is that each entry's image field holds
            // the link itself and no HTTP request is made.
            List<ProfileImage> images = new List<ProfileImage>();
            DataSet ds = new DataSet();
            using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
            {
                using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_getURLPath", conn))
                {
                    cmd.Parameters.AddWithValue("pElggEntityGUID", playerid);
                    cmd.CommandType = CommandType.StoredProcedure;
                    using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }
                
            }
            if (ds.Tables.Count > 0)
            {
                string photoUrl = "";
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The shared prefix ends with size=, so each entry below differs only in the
                    // size name appended to it.
                    photoUrl = dr["url"].ToString() + "mod/profile/icondirect.php?joindate=" + dr["time_created"].ToString() + "&guid=" + playerid + "&size=";
                    images.Add(new ProfileImage() { imagetype = "large", image = photoUrl + "large" });
                    images.Add(new ProfileImage() { imagetype = "medium", image = photoUrl + "medium" });
                    images.Add(new ProfileImage() { imagetype = "small", image = photoUrl + "small" });
                    images.Add(new ProfileImage() { imagetype = "tiny", image = photoUrl + "tiny" });
                    images.Add(new ProfileImage() { imagetype = "master", image = photoUrl + "master" });
                    images.Add(new ProfileImage() { imagetype = "topbar", image = photoUrl + "topbar" });

                }
            }
                
            return images;
        }


         public static List<GroupModel> GetGroups(int GroupType)
         {
             // Lists groups of one type from my_getgroup, with the entity GUID parameter sent as
             // NULL. Group ids come from guid and names from gpName, both read from the second
             // result table.
             List<GroupModel> glist = new List<GroupModel>();
             DataSet ds = new DataSet();
             using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
             {
                 using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName + "my_getgroup", conn))
                 {
                     // GroupType is passed as given; this method applies no range check or NULL
                     // substitution to it.
                     cmd.Parameters.AddWithValue("pgroupType", GroupType);
                     cmd.Parameters.AddWithValue("pelgg_entityGuid", DBNull.Value);
                     cmd.CommandType = CommandType.StoredProcedure;
                     using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                     {
                         da.Fill(ds);
                     }
                 }

             }
             if (ds.Tables.Count > 0)
             {
                 // Rows are read from Tables[1] while only a nonzero table count is checked, so
                 // the procedure has to return at least two result sets.
                 foreach (DataRow dr in ds.Tables[1].Rows)
                 {
                     glist.Add(new GroupModel()
                     {
                         id = int.Parse(dr["guid"].ToString()),
                         name = dr["gpName"].ToString(),

                     });

                 }
             }

             return glist;
         }

        /// <summary>
        /// Returns The List of PLayers with there online status
        /// </summary>
        /// <param name="PlayerId"></param>
        /// <param name="Status"></param>
        /// <param name="ShowFriends"></param>
        /// <returns></returns>
         public static IEnumerable<PlayeronlineModel> GetPlayerstatus(int PlayerId, int Status, int  ShowFriends)
         {
             // Lists players with their online status from my_getloginuser. The three arguments
             // become optional filters, and each row of the first result table becomes one
             // PlayeronlineModel.
             List<PlayeronlineModel> Plist=new List<PlayeronlineModel>() ;
             DataSet ds = new DataSet();
             using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
             {
                 using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName +"my_getloginuser", conn))
                 {
                     // A PlayerId of 0 or below is sent as NULL, while a positive value is passed
                     // through.
                     if(PlayerId>0)
                     {
                         cmd.Parameters.AddWithValue("puserID", PlayerId);
                     }
                     else
                     {
                         cmd.Parameters.AddWithValue("puserID", DBNull.Value);
                     }
                     // -100 means no status filter and is sent as NULL. Any other value becomes a
                     // boolean, so 1 sends true and 0, 2 or -1 all send false.
                     if (Status != -100)
                     {
                         cmd.Parameters.AddWithValue("pStatus", Status == 1);
                     }
                     else
                     {
                         cmd.Parameters.AddWithValue("pStatus", DBNull.Value);
                     }
                     // ShowFriends is always sent, and it is true only for 1; unlike the other two
                     // arguments it has no NULL case.
                     cmd.Parameters.AddWithValue("pShowFriend", ShowFriends == 1);
                     cmd.CommandType = CommandType.StoredProcedure;
                     using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                     {
                         da.Fill(ds);
                     }
                 }
             }
           
             if (ds.Tables.Count > 0)
             {
                 DataTable dt = ds.Tables[0];
                 // An empty first table skips the loop, and an empty list is returned.
                 if (dt.Rows.Count > 0)
                 {
                     foreach (DataRow dr in dt.Rows)
                     {
                         PlayeronlineModel pdetails = new PlayeronlineModel();
                         pdetails.id =int.Parse(dr["guid"].ToString());
                         pdetails.name=dr["name"].ToString();
                         pdetails.username = dr["userName"].ToString();
                         // OnlineStatus is copied as text through ToString, so its format is
                         // whatever the procedure returns, and NULL becomes an empty string.
                         pdetails.onlinstatus = dr["OnlineStatus"].ToString();
                         Plist.Add(pdetails);
                     }
                 }
             }
             return Plist;
         }
         /// <summary>
        /// return game metrics foor the Playerrs
         /// </summary>

         public static PlayerMetrics GetGameMetrics(int PlayerId,int GameId)
         {
             // Returns a newly constructed PlayerMetrics when no row matches. Otherwise gameid and
             // playerid are copied from the arguments rather than the row, and gamemetrics comes
             // from the first row's GameMetrics column.
             PlayerMetrics m = new PlayerMetrics();
             DataSet ds = new DataSet();
             using (MySqlConnection conn = new MySqlConnection(APIHelper.ConnectionString))
             {
                 using (MySqlCommand cmd = new MySqlCommand(APIHelper.DBName +"my_getgameMetrics", conn))
                 {
                     // The player id goes in under the entity GUID parameter name, the same name
                     // AddGameMetrics uses when storing the metrics.
                     cmd.Parameters.AddWithValue("pElggEntityGUID",PlayerId);
                     cmd.Parameters.AddWithValue("pGameID", GameId);

                     cmd.CommandType = CommandType.StoredProcedure;
                     using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                     {
                         da.Fill(ds);
                     }
                 }
             }

             if (ds.Tables.Count > 0)
             {
                 DataTable dt = ds.Tables[0];
                 // Only the first row is read; further rows for the same player and game are
                 // ignored.
                 if (dt.Rows.Count > 0)
                 {
                     DataRow dr = dt.Rows[0];
                     m.gameid         = GameId;   
                     m.playerid       = PlayerId;
                     // Read as text, so a NULL column gives an empty string rather than null.
                     m.gamemetrics    = dr["GameMetrics"].ToString();
                 }
             }                      
             return m;
         }                      
         #endregion
    }
   
}
