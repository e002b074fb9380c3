/*
 * Plain entity describing a game player's identity, credentials, photo, active flag, tag and
 * profile text, with GamePlayerID as its primary key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System;

namespace ELGGAPI.Data
{

    public class GamePlayer
    {
        /// <summary>
        /// The Key attribute fixes GamePlayerID as the primary key rather than leaving it to naming
        /// convention.
        /// </summary>
        [Key]
        public int GamePlayerID { get; set; }
        public string GamePlayerName { get; set; }
        public string GamePlayerEmail { get; set; }
        public string GamePlayererUserName { get; set; }
        public string GameProviderPassword { get; set; }
        public string PhotoURL { get; set; }
        public Boolean IsActive { get; set; }
        public string GameTag { get; set; }
        public string Profile { get; set; }
    }
}
