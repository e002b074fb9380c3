using System.Configuration;

namespace ELGGAPI.Models
{
    /// <summary>
    /// Settings read from Web.config.
    /// </summary>
    public class APIHelper
    {
        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["ELGGAPI"].ConnectionString; }
        }
        /// <summary>
        /// Prefix of every stored procedure name, e.g. "elggapi.".
        /// </summary>
        public static string DBName
        {
            get { return ConfigurationManager.AppSettings["DBName"]; }
        }
        /// <summary>
        /// Lifetime of a new token, in seconds.
        /// </summary>
        public static int Ticks
        {
            get { return int.Parse(ConfigurationManager.AppSettings["Ticks"]); }
        }
        /// <summary>
        /// Token that lets the first game provider sign up.
        /// </summary>
        public static string SecretToken
        {
            get { return ConfigurationManager.AppSettings["SecretToken"]; }
        }
    }
}
