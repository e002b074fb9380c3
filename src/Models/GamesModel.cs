/*
 * Plain property bags that carry providers, games and game instances between request bodies and
 * the stored-procedure data access.
 */
namespace ELGGAPI.Models
{
    public class ProviderModel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }
    public class GamesModel
    {
        public int id { get; set; }
        /// <summary>
        /// Nullable, so a request can leave it out; the tests add games without it and still read a
        /// positive provider_id back.
        /// </summary>
        public int? provider_id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string url { get; set; }
    }
    public class GameInstanceModels
    {
        public string guid { get; set; }
        public int gameid { get; set; }
        public int playerid { get; set; }
        public string parameters { get; set; }
    }
}
