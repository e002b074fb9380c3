/*
 * Exposes the player-side Web API: player and portal user lists, registration as a player, game
 * metrics, profile images, player info, online status, login, new players, interested games,
 * groups and contact requests. Every method except GetAuthenticate first validates the access
 * token with AutheticationToken.ValidateToken and returns "Token is invalid" with null Data when
 * that fails. Those methods then parse any numeric string parameters, call the matching
 * PlayerDomainModles method and wrap the result in a Response. Several Post methods treat an id of
 * -100 from the domain layer as a rejection with its own message. Every method copies a caught
 * exception's message into Message.
 */
using ELGGAPI.Models;
using ELGGAPI.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using ELGGAPI.DomainModels;

namespace ELGGAPI.Controllers
{
    public class PlayerController : ApiController
    {
        #region Player End Points
        /// <summary>
        /// Returns the complete player list from the domain layer. The token only gates access and
        /// does not filter the result.
        /// </summary>
        public Response<IEnumerable<PlayerModel>> GetPlayerlist(string access_token)
        {
            // The same Response instance is returned on every path, so its Data and Message show
            // the caller which path ran.
            Response<IEnumerable<PlayerModel>> objResponce = new Response<IEnumerable<PlayerModel>>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                objResponce.Data = PlayerDomainModles.GetPlayerList();
                objResponce.Message = null;

                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
        /// <summary>
        /// Invoked by game provider game backend web server while player lives the game
        /// Added on 10-oct-2019
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Response<Idclass> PostAddMetrics(Request<PlayerMetrics> request)
        {
            // Checks on the metrics themselves happen in the domain layer. This method only checks
            // the token and interprets the ids on the returned object.
            Response<Idclass> objResponce = new Response<Idclass>();
            try
            {

                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }

                // AddGameMetrics reports its outcome through the returned object's ids. A null
                // gameid gives "Invalid GameId.", a null playerid gives "Invalid PlayerId.", and
                // playerid -100 gives the duplicate message. The checks run in that order, so a
                // result with both ids null is reported as an invalid game id.
                PlayerMetrics objMetrics = PlayerDomainModles.AddGameMetrics(request.Data);


                if(objMetrics.gameid == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Invalid GameId.";
                    return objResponce;
                }

                // Without this check, a null playerid would pass the -100 test below. Then .Value
                // would throw, and the method would end in the catch with a generic message.
                if (objMetrics.playerid == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Invalid PlayerId.";
                    return objResponce;
                }

                if (objMetrics.playerid == -100)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Unable to add duplicate metrics.";
                    return objResponce;
                }
                // playerid is known to be non-null here. On success Data.id is the player id, so a
                // result with playerid 42 returns id 42.
                objResponce.Data = new Idclass() { id = objMetrics.playerid.Value };
                objResponce.Message = null;

                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }

        /// <summary>
        /// Users are registered if they allow to play games based upon their age group.
        /// A user identified by user id is registered as PLAYER with Elggs Gamification Platform.
        /// Invoked by game provider game portal who is a PROVIDER
        /// Updated on 03-oct-2019
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public Response<Idclass> PostRegisterAsPlayer(Request<Idclass> request)
        {
            Response<Idclass> objResponce = new Response<Idclass>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                Idclass obj = PlayerDomainModles.RegisterUserAsPlayer(request.Data);

                // The request body holds just an id. RegisterUserAsPlayer answers with id -100 for
                // a rejected player id, and any other value is returned as Data.
                if (obj.id == -100)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Player id is invalid";
                    return objResponce;
                }
                objResponce.Data = obj;
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                objResponce.Data = null;
                return objResponce;
            }
        }
        /// <summary>
        /// This method returns profile image data for the specified player id
        /// </summary>
        /// <param name="playerid"></param>
        /// <returns></returns>
        public Response<IEnumerable<ProfileImage>> GetProfileImagesBinary(string playerid, string access_token)
        {
            // Follows the same token and id checks as GetProfileImages and differs only in calling
            // GetPlayerProfileImagesBinary.
            Response<IEnumerable<ProfileImage>> objResponce = new Response<IEnumerable<ProfileImage>>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                int iplayerid;
                // Unlike GetMetrics, GetPlayerInfo and GetOnlineStatus, this method rejects an
                // unparsable playerid instead of turning it into 0. "7a" returns "PlayerId is
                // invalid", while "-3" parses and is passed on.
                bool isok = int.TryParse(playerid, out iplayerid);
                if (!isok)
                {
                    objResponce.Data = null;
                    objResponce.Message = "PlayerId is invalid";
                    return objResponce;
                }
                
                // Data is whatever list the binary variant returns, passed through without
                // changes.
                objResponce.Data = PlayerDomainModles.GetPlayerProfileImagesBinary(iplayerid);
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }


        public Response<IEnumerable<ProfileImage>> GetProfileImages(string playerid, string access_token)
        {
            Response<IEnumerable<ProfileImage>> objResponce = new Response<IEnumerable<ProfileImage>>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                int iplayerid;
                // Uses the same parse rule as the binary variant: a non-integer playerid stops the
                // call with "PlayerId is invalid".
                bool isok = int.TryParse(playerid, out iplayerid);
                if (!isok)
                {
                    objResponce.Data = null;
                    objResponce.Message = "PlayerId is invalid";
                    return objResponce;
                }

                objResponce.Data = PlayerDomainModles.GetPlayerProfileImages(iplayerid);
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }



        /// <summary>
        /// This method returns metrics for specified player id for a game id
        /// </summary>
        /// <param name="playerid"></param>
        /// <param name="gameid"></param>
        /// <returns></returns>
        public Response<PlayerMetrics> GetMetrics(string playerid, string gameid, string access_token)
        {
            Response<PlayerMetrics> objResponce = new Response<PlayerMetrics>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                int iplayerid = 0;
                // Failed parses leave the ids at 0 instead of producing an error. So playerid
                // "abc" with gameid "5" asks GetGameMetrics for player 0 in game 5.
                int.TryParse(playerid, out iplayerid);
                int igameid = 0;
                int.TryParse(gameid, out igameid);
                
                // The single PlayerMetrics from the domain layer is returned as Data as it is.
                PlayerMetrics obj = PlayerDomainModles.GetGameMetrics(iplayerid, igameid);

                objResponce.Data = obj;
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }

        public Response<IEnumerable<PlayerModel>> GetPortalUsers(string access_token)
        {
            Response<IEnumerable<PlayerModel>> objResponce = new Response<IEnumerable<PlayerModel>>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                // Returns the domain layer's portal user list unfiltered. The catch below also
                // clears Data.
                objResponce.Data =  PlayerDomainModles.GetPortalUsers();
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                objResponce.Data = null;
                return objResponce;
            }
        }
        /// <summary>
        /// This method will return playerinfo from token 
        /// </summary>
        /// <param name="access_token"></param>
        /// <returns></returns>
        public Response<PlayerModel> GetPlayerInfoByToken(string access_token)
        {
            Response<PlayerModel> objResponce = new Response<PlayerModel>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }

                // GetPlayerInfoByToken receives the raw token string, not the validated objToken
                // or its id, so the player lookup is keyed on the token itself.
                PlayerModel obj = PlayerDomainModles.GetPlayerInfoByToken(access_token);
                
                objResponce.Data = obj;
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
        public Response<PlayerModel> GetPlayerInfo(string playerid, string access_token)
        {
            Response<PlayerModel> objResponce = new Response<PlayerModel>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                int iplayerid = 0;
                // An unparsable playerid becomes 0 rather than an error, and is passed on as
                // player 0.
                int.TryParse(playerid, out iplayerid);
                
                PlayerModel obj = PlayerDomainModles.GetPlayerInfo(iplayerid);

                objResponce.Data = obj;
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }

        public Response<IEnumerable<PlayeronlineModel>> GetOnlineStatus(string playerid, string status, string showfriends, string access_token)
        {
            Response<IEnumerable<PlayeronlineModel>> objResponce = new Response<IEnumerable<PlayeronlineModel>>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                // A missing or unparsable playerid becomes 0. status uses the separate sentinel
                // -100 below, so a missing status never reaches GetPlayerstatus as 0.
                int iplayerid = 0;
                int.TryParse(playerid, out iplayerid);
                // stat starts at the sentinel -100, which is what GetPlayerstatus receives for a
                // null, empty or non-numeric status. "2" gives 2, and "x" gives -100.
                int stat = -100;
                if (String.IsNullOrEmpty(status))
                {
                    stat = -100;
                }
                else if (!int.TryParse(status, out stat))
                {
                    // This reset is needed because a failed TryParse has already written 0 into
                    // stat, which would otherwise reach the domain layer as a real status.
                    stat = -100;
                }

                int showfriend = 0;
                if (String.IsNullOrEmpty(showfriends))
                {
                    showfriend = 0;
                }
                else
                {
                    // A failed TryParse leaves showfriend at 0, so only a numeric showfriends
                    // changes it. "1" gives 1, and "yes" gives 0.
                    int.TryParse(showfriends, out showfriend);
                }
                

                var obj = PlayerDomainModles.GetPlayerstatus(iplayerid, stat, showfriend);

                objResponce.Data = obj;
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }

        #endregion
        #region Player Maintainance End Points
        /// <summary>
        /// Takes the user name and password as plain parameters and needs no token, since this is
        /// the call that produces one.
        /// </summary>
        public Response<AutheticationToken> GetAuthenticate(string username, string password)
        {
            Response<AutheticationToken> objResponce = new Response<AutheticationToken>();
            try
            {
                // Passes UserType.Player, which is the only difference from the provider login in
                // ProviderController.
                AutheticationToken objToken = AutheticationToken.Authenticate(username, password, (int)UserType.Player);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Authentication failed";
                }

                // Runs on both outcomes. A failed login assigns null again and keeps
                // "Authentication failed". A successful one returns the token, and this method
                // never sets Message.
                objResponce.Data = objToken;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
        public Response<Idclass> PostAddGamePlayer(Request<PlayerModel> request)
        {
            // Creating a player requires an already valid token. PostAddGameProvider in
            // ProviderController also accepts APIHelper.SecretToken.
            Response<Idclass> objResponce = new Response<Idclass>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                // AddPlayer returns id -100 when it rejects the player, and this is reported as a
                // duplicated user name. Any other id is returned to the caller.
                Idclass i = PlayerDomainModles.AddPlayer(request.Data);
                if (i.id == -100)
                {
                    objResponce.Data = null;
                    objResponce.Message = "User name duplicated.";
                    return objResponce;
                }
                objResponce.Data = i;
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
        
        #endregion

        #region Interested Game
        public Response<Idclass> PostInterestedgame(Request<InterestedGame> request)
        {
            Response<Idclass> objResponce = new Response<Idclass>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }

                Idclass obj = PlayerDomainModles.AddInterestedGame(request.Data);

                // An id of -100 from AddInterestedGame becomes "Unable to add interested game.",
                // and other ids are returned as Data.
                if (obj.id == -100)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Unable to add interested game.";
                    return objResponce;
                }

                objResponce.Data = obj;      
                objResponce.Message = null;

                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
        #endregion

        #region GroupEndPoints
        /// <summary>
        /// Get all groups
        /// </summary>
        /// <returns></returns>
        public Response<IEnumerable<GroupModel>> GetAllGroup(string access_token)
        {
            Response<IEnumerable<GroupModel>> objResponce = new Response<IEnumerable<GroupModel>>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }

                // GetGroups is called with the fixed argument 1. Nothing from the request or token
                // is passed, so every valid caller gets the same list.
                objResponce.Data = PlayerDomainModles.GetGroups(1);
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                objResponce.Data = null;
                return objResponce;
            }
        }
        #endregion

        #region acquaintance request
        /// <summary>
        /// User can request for frienship based upon certain friend attributes
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Response<Idclass> PostAddContact(Request<PlayerContact> request)
        {
            Response<Idclass> objResponce = new Response<Idclass>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                // Null contactid and elggentityid are replaced with 0 before AddContact sees them.
                // Other contact fields go through as sent. A request with no Data body throws
                // here, and the catch returns the exception's message.
                if (request.Data.contactid == null)
                {
                    request.Data.contactid = 0;
                }
                if (request.Data.elggentityid == null)
                {
                    request.Data.elggentityid = 0;
                }
                // The Idclass that AddContact returns is passed back as Data without further
                // checks.
                Idclass obj = PlayerDomainModles.AddContact(request.Data);               
                objResponce.Data = obj;                
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
        #endregion

    }
}
