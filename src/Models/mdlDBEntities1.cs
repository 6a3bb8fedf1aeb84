/*
 * Database context configured by the mdlDBEntities1 connection string, exposing the Teams set.
 */
using System.Data.Entity;

namespace MatchDayLive.Models
{
    public class mdlDBEntities1 : DbContext
    {
        public mdlDBEntities1() : base("name=mdlDBEntities1") { }

        public DbSet<Team> Teams { get; set; }
    }
}
