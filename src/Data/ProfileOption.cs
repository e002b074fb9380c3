/*
 * Data-carrying classes with public properties and no behavior, used to pass profile settings,
 * profile images, online status, contact details, per-game metrics and player-game interest pairs.
 * Nullable identifiers let a value be absent instead of defaulting to zero.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System;

namespace ELGGAPI.Data
{
    public class ProfileOptions
    {
        public string profilekey { get; set; }
        public string profilevalue { get; set; }
        public string profileaccess { get; set; }
    }
    public class ProfileImage {
        public string imagetype { get; set; }
        /// <summary>
        /// Image content is held as a string, with its kind given separately in imagetype.
        /// </summary>
        public string image { get; set; }
    }
    public class PlayeronlineModel
    {
        public Int32? id { get; set; }
        public string name { get; set; }
        public string username { get; set; }
        public String onlinstatus { get; set; }
    }
    public class PlayerContact {
        public Int32? contactid { get; set; }
        /// <summary>
        /// ProfileID and relationshipid are non-nullable, so they read as 0 when unset, unlike
        /// contactid and elggentityid.
        /// </summary>
        public int ProfileID { get; set; }
        public Int32? elggentityid { get; set; }
        public int relationshipid { get; set; }
        public String groups { get; set; }
        public String contactname { get; set; }
        public String address { get; set; }
        public String phone1 { get; set; }
        public String phone2 { get; set; }
        public String skype1 { get; set; }
        public String skype2 { get; set; }
        public String mobile1 { get; set; }
        public String mobile2 { get; set; }
        public String email1 { get; set; }
        public String email2 { get; set; }
        public String other1 { get; set; }
        public String other2 { get; set; }
    }
    public class PlayerMetrics {
        public Int32? playerid { get; set; }
        public Int32? gameid { get; set; }
        /// <summary>
        /// Metrics for one player and game pair are held as a single unparsed string.
        /// </summary>
        public String gamemetrics { get; set; }
    }
    public class InterestedGame {
        public Int32? playerid { get; set; }
        public Int32? gameid { get; set; }
    }
}
