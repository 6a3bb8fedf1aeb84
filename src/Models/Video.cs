/*
 * Links a numbered video title to a team through its TeamName.
 */
using System.Web;

namespace MatchDayLive.Models
{
    public class Video
    {
        public int VideoId { get; set; }
        public string VideoTitle { get; set; }
        public string TeamName { get; set; }
    }
}
