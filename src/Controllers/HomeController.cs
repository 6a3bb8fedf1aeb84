/*
 * Shows a login form and, on post, admits only a team that is found by name, whose password
 * matches and whose account type is admin, and stores its name in the session.
 */
using MatchDayLive.Models;
using System.Web.Mvc;

namespace MatchDayLive.Controllers
{
    public class HomeController : Controller
    {
        // Action to show the login page
        public ActionResult Index()
        {
            return View();
        }

        // post action to log the admin in
        [HttpPost]
        public ActionResult Index(string TeamName, string Password)
        {
            Team team = db.Teams.Find(TeamName);
            if (team != null && team.Password == Password && team.AccountType == "admin")
            {
                Session["User"] = team.TeamName;
                return RedirectToAction("Index", "Admin");
            }
            // An unknown name, a wrong password and a non-admin account all give this one error.
            ModelState.AddModelError("", "Wrong Team Name or Password");
            return View();
        }

        private mdlDBEntities1 db = new mdlDBEntities1();
    }
}
