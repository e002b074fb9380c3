/*
 * Exposes game instance endpoints that create or update, delete, and list instances through
 * GameDomainModel. Each method first checks the access token with AutheticationToken.ValidateToken
 * and returns "Token is invalid" with null Data when that check fails. The two Post methods return
 * a guid string in a GUIDclass and turn the domain layer's "-100" reply into "Invalid Game id".
 * Exceptions are caught, and their message is returned in the same Response object.
 */
using ELGGAPI.Data;
using ELGGAPI.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
namespace ELGGAPI.Controllers
{
    public class GameInstanceController : ApiController
    {
        public Response<GUIDclass> PostManageGameInstance(Request<GameInstanceModels> request)
        {
            Response<GUIDclass> objResponce = new Response<GUIDclass>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }

                // AddUpdateGameInstance returns either a guid string, which is sent back as Data,
                // or the string "-100" for a rejected game id.
                string gameguid = GameDomainModel.AddUpdateGameInstance(request.Data);

                if (gameguid == "-100")
                {
                    objResponce.Message = "Invalid Game id";
                    return objResponce;
                }

                objResponce.Data = new GUIDclass() {
                    guid = gameguid
                };
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }

        public Response<GUIDclass> PostDeleteGameInstance(Request<GUIDclass> request)
        {
            Response<GUIDclass> objResponce = new Response<GUIDclass>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                // Only request.Data.guid is sent on. A request with no Data body throws here, and
                // the catch returns the exception's message.
                string gameguid = GameDomainModel.DeleteGameInstance(request.Data.guid);

                if (gameguid == "-100")
                {
                    objResponce.Message = "Invalid Game id";
                    return objResponce;
                }

                objResponce.Data = new GUIDclass()
                {
                    guid = gameguid
                };
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }



        public Response<IEnumerable<GameInstanceModels>> GetGameInstance(string gameinstanceid, string action, string palyerid, string access_token)
        {
            Response<IEnumerable<GameInstanceModels>> objResponce = new Response<IEnumerable<GameInstanceModels>>();
            try
            {
                AutheticationToken objToken = AutheticationToken.ValidateToken(access_token);
                if (objToken == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }

                bool isparam = false;
                // isparam is true only when action is exactly "1". Any other value, including null
                // or empty, passes false.
                if (!String.IsNullOrEmpty(action) && action == "1")
                {
                    isparam = true;
                }

                int userid = 0;
                if (!String.IsNullOrEmpty(palyerid))
                {
                    // Prefixing "0" makes "12" parse as "012", which is 12. A value such as "abc"
                    // becomes "0abc", and "-5" becomes "0-5". int.Parse throws on both, and the
                    // catch returns the exception's message.
                    userid = int.Parse("0" + palyerid);
                }

                // gameinstanceid is passed through unparsed. userid stays 0 when palyerid is null
                // or empty.
                objResponce.Data = GameDomainModel.GetGameInstanceList(gameinstanceid,isparam, userid);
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
