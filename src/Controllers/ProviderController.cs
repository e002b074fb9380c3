/*
 * Exposes provider login and provider creation. GetAuthenticate logs in with the Provider user
 * type and returns the resulting token. PostAddGameProvider accepts either a valid token or a
 * token equal to APIHelper.SecretToken, then creates the provider and reports id -100 as a
 * duplicated user name. Exceptions are returned as the Response message.
 */
using System;
using System.Web;
using System.Web.Http;
using ELGGAPI.Data;
using ELGGAPI.Models;

namespace ELGGAPI.Controllers
{
    public class ProviderController : ApiController
    {
        public Response<AutheticationToken> GetAuthenticate(string username, string password)
        {
            Response<AutheticationToken> objResponce = new Response<AutheticationToken>();
            try
            {
                AutheticationToken objToken = AutheticationToken.Authenticate(username,password, (int)UserType.Provider);
                if (objToken == null)
                {                    
                    objResponce.Data = null;
                    objResponce.Message = "Authentication failed";
                }

                // Runs on both outcomes. After a failed login it stores null again and keeps
                // "Authentication failed". After a success it stores the token, and Message is
                // never set.
                objResponce.Data = objToken;
                return objResponce;
            }
            catch (Exception exp)
            {
                objResponce.Message = exp.Message;
                return objResponce;
            }
        }

        public Response<Idclass> PostAddGameProvider(Request<ProviderModel> request)
        {
            Response<Idclass> objResponce = new Response<Idclass>();
            try
            {
                // A null token is rejected up front. Otherwise the Equals call below would throw
                // on it whenever ValidateToken also returns null.
                if (request.access_token == null)
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                AutheticationToken objToken = AutheticationToken.ValidateToken(request.access_token);
                // The request passes when either the token validates or it equals
                // APIHelper.SecretToken under ordinal, case-sensitive string equality.
                if (objToken == null && !request.access_token.Equals(APIHelper.SecretToken))
                {
                    objResponce.Data = null;
                    objResponce.Message = "Token is invalid";
                    return objResponce;
                }
                Idclass i = ProviderDomainModles.AddProvider(request.Data);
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
    }
}
