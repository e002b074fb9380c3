/*
 * Returns a Response with null Data and a Message of "Hello " followed by the exception's full
 * ToString text.
 */
using ELGGAPI.Models;
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;

namespace ELGGAPI.Controllers
{
    public class ErrorsController : Controller
    {
        public Response<Idclass> Index(Exception exception)
        {
            return new Response<Idclass>() { Data = null, Message = "Hello " + exception.ToString()};
        }
    }
}
