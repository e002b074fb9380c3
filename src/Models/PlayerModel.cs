/*
 * Defines the user type enum and the player and group shapes that requests and answers carry.
 */
using System.Collections.Generic;
using ELGGAPI.Data;

namespace ELGGAPI.Models
{
    /// <summary>
    /// Passed to Auth_Validation as pUserType.
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// Values are implicit, Player 0 and Provider 1, so inserting or reordering members changes
        /// them.
        /// </summary>
        Player,
        Provider
    }
    public class PlayerModel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string username { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public bool active { get; set; }
        public string photo { get; set; }
        public string game_tag { get; set; }
        public List<ProfileOptions> profileoptions { get; set; }
    }
    public class GroupModel
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
