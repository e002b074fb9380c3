/*
 * Declares a Web API controller that exposes no actions, plus a user type carrying a username.
 */
using System.Web;
using System.Web.Http;

namespace ELGGAPI.Controllers
{
    public class UserController : ApiController
    {
        public UserController()
        {
        }
    }
    public class User
    {
        public string Username { get; set; }
    }
}
