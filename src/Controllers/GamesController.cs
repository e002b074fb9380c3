/*
 * Exposes game endpoints for starting a game by id, listing all games and adding a game. Each
 * method validates the access token through AutheticationToken.ValidateToken before calling
 * GamesDomainModles, and returns "Token is invalid" with null Data if that fails. Any exception is
 * caught, and its message is returned in the Response. Successful calls set Message to null
 * explicitly.
 */
using ELGGAPI.DomainModels;
using ELGGAPI.Data;
using ELGGAPI.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace ELGGAPI.Controllers
{
    public class GamesController : ApiController
    {
        public Response<Textclass> GetPalyGame(string gameid, string access_token)
        {
            Response<Textclass> objResponce = new Response<Textclass>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }

                int iGameId = 0;
                // TryParse leaves iGameId at 0 when gameid is null or not a number. So "abc", "0"
                // and "-3" all reach the "Invalid game id" branch, while "12" plays game 12.
                int.TryParse(gameid, out iGameId);

                if (iGameId > 0)
                {
                    objResponce.Data = GamesDomainModles.PlayGame(iGameId);
                    objResponce.Message = null;
                }
                else
                {
                    objResponce.Data = null;
                    objResponce.Message = "Invalid game id";
                }
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
        /// <summary>
        /// This method is used to get list of all Games
        /// </summary>
        /// <returns>It will return all games</returns>
        public Response<IEnumerable<GamesModel>> GetGameList(string access_token)
        {            
            Response < IEnumerable < GamesModel >> objResponce = new Response<IEnumerable<GamesModel>>();
            try
            {
                
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                // The full list is returned unfiltered, and the token's user does not narrow it.
                IEnumerable<GamesModel> objGameList = GamesDomainModles.GetGamesList();
                objResponce.Data = objGameList;
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
        public Response<Idclass> PostAddGame(Request<GamesModel> request)
        {
            
            Response<Idclass> objResponce = new Response<Idclass>();
            try
            {
                
                // request.access_token is read inside the try, so a missing request body ends in
                // the catch with the exception's message.
                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }

                // Games default to the caller as provider. A null, zero or negative provider_id is
                // replaced by the token's user id, so provider_id -1 sent with a token for user 7
                // is stored as provider 7.
                if (request.Data.provider_id == null || request.Data.provider_id <= 0)
                {
                    request.Data.provider_id = objToken.id;
                }
                
                if (request.Data.provider_id == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Game provider id not supplied";
                    return objResponce;
                }

                // AddGame receives the request model after the provider_id default has been
                // written into it in place.
                objResponce.Data = GamesDomainModles.AddGame(request.Data);
                objResponce.Message = null;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }
    }
}
