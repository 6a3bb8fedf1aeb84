/*
 * Holds one team's account details and match statistics. Data-annotation rules reject missing or
 * over-long input, and serializer markers keep the password and secret answer out of JSON.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Script.Serialization;

namespace MatchDayLive.Models
{
    public class Team
    {
        /// <summary>
        /// The team name serves as the key and is capped at 50 characters.
        /// </summary>
        [Key]
        [Required(ErrorMessage = "Team Name is Required")]
        [StringLength(50, ErrorMessage = "Enter Valid lenghth Team Name")]
        public string TeamName { get; set; }

        /// <summary>
        /// ScriptIgnore leaves this out when JavaScriptSerializer turns a team into JSON; the
        /// length cap is 12 characters.
        /// </summary>
        [ScriptIgnore]
        [Required(ErrorMessage = "Password is Required")]
        [StringLength(12, ErrorMessage = "Password should be less than 12 characters")]
        public string Password { get; set; }

        [Required(ErrorMessage = "Email Id is Required")]
        [DataType(DataType.EmailAddress, ErrorMessage = "Enter Valid Email")]
        public string EmailId { get; set; }

        [Required(ErrorMessage = "City Id is Required")]
        [StringLength(60, ErrorMessage = "Enter Valid lenghth City")]
        public string City { get; set; }


        [StringLength(90, ErrorMessage = "Enter Valid Secret Question")]
        [Required(ErrorMessage = "Secret Question is Required")]
        public string SecretQuestion { get; set; }

        [ScriptIgnore]
        [StringLength(90, ErrorMessage = "Enter Valid lenghth Secret Answer")]
        [Required(ErrorMessage = "Secret Answer Id is Required")]
        public string SecretAnswer { get; set; }
        /// <summary>
        /// Match counts and goal totals are nullable, so a team can be saved with no stats yet, and
        /// null stays distinct from zero.
        /// </summary>
        public int? MatchesPlayed { get; set; }

        public int? MatchesWon { get; set; }
        public int? MatchesLost { get; set; }
        public int? MatchesDrawn { get; set; }
        public int? TotalGoalsScored { get; set; }
        public int? TotalGoalsConceded { get; set; }
        [Required(ErrorMessage = "Please Upload Team Picture")]
        public string TeamPicture { get; set; }
        public string AccountType { get; set; }

    }
}
