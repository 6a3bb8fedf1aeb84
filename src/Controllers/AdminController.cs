/*
 * Admin-area MVC controller that creates, edits, deletes and lists Team records through one Entity
 * Framework context and serves filtered team lists as JSON. The session key "User" holds a
 * username, which is passed to Find as the primary key of the signed-in account's own Team row in
 * Index, EditDetails and ChangePicture. Teams saved with AccountType "user" are the managed teams
 * shown in the lists, while the signed-in profile is saved as "admin". Picture uploads pass
 * through isValidFile, which adds model errors for the redisplayed view, and are stored under
 * ~/TeamsPictures with a GUID prefix. OnAuthorization runs before every action, and each writing
 * action calls SaveChanges at once.
 */
using MatchDayLive.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace MatchDayLive.Controllers
{
    public class AdminController : Controller
    {

        // Only a logged-in admin may use the admin actions
        protected override void OnAuthorization(AuthorizationContext filterContext)
        {
            // Only checks that some value is stored under "User". Setting Result skips the action
            // and redirects to the home page instead.
            if (Session["User"] == null)
            {
                filterContext.Result = RedirectToAction("Index", "Home");
            }
        }

        // Action to create team
        public ActionResult CreateTeam()
        {
            return View();
        }

       
        // post action to adding new Team
        [HttpPost]
        public ActionResult CreateTeam(Team t)
        {
            // Forced to "user" whatever was posted, so the new team appears in TeamManagement,
            // searchPlayer and getTeamData, which all filter on "user".
            t.AccountType = "user";

            if (ModelState.IsValid)
            {
                // Only the first uploaded file is examined here.
                HttpPostedFileBase file = Request.Files[0];

                if (isValidFile(file))
                {
                    // The GUID prefix keeps two uploads of, say, logo.png from overwriting each
                    // other, giving "<guid>-logo.png".
                    string fileName = Guid.NewGuid() + "-" + Path.GetFileName(file.FileName);
                    file.SaveAs(Server.MapPath("~/TeamsPictures/" + fileName));
                    // Only the file name is stored; the TeamsPictures folder is implied wherever
                    // it is read.
                    t.TeamPicture = fileName;
                    db.Teams.Add(t);
                    db.SaveChanges();
                    return RedirectToAction("TeamManagement");
                }
                else
                {
                    // isValidFile has already added a TeamPicture model error, so the redisplayed
                    // form shows why the upload failed.
                    return View(t);
                }
            }
            return View(t);
        }

        // Action to show the Edit page
        public ActionResult EditDetails()
        {
            string username = (string)Session["User"];
            // The session username is used directly as the Team key, so this loads the signed-in
            // account's own row.
            Team team = db.Teams.Find(username);
            return View(team);
        }

        // Action to show the Edit page
        public ActionResult EditTeam(string teamName = "")
        {
            // A missing teamName arrives as an empty string rather than null.
            Team team = db.Teams.Find(teamName);
            if (team == null)
            {
                return HttpNotFound();
            }
            return View(team);
        }

        // post action to editing Team
        [HttpPost]
        public ActionResult EditTeam(Team t)
        {
            if (ModelState.IsValid)
            {
                // Attaches the posted object and marks it Modified, so every mapped column is
                // overwritten with the posted values without loading the row first.
                db.Entry(t).State = System.Data.EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("TeamManagement", "Admin");
            }
            return View(t);
        }

        // post action to editing profile
        [HttpPost]
        public ActionResult EditDetails(Team t)
        {
            // Kept as "admin" so the profile stays out of the "user" lists.
            t.AccountType = "admin";
            if (ModelState.IsValid)
            {
                db.Entry(t).State = System.Data.EntityState.Modified;
                db.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(t);
        }

        public ActionResult Logout()
        {
            if (Session["User"] != null)
            {
                // With the key cleared, OnAuthorization redirects every later admin request to the
                // home page.
                Session["User"] = null;
            }

            return RedirectToAction("Index", "Home");
        }

        // GET: Admin
        public ActionResult Index()
        {
            string username = (string)Session["User"];
            Team team = db.Teams.Find(username);
            if (team != null)
            {
                return View(team);
            }
            else
            {
                // No Team row matches the session username.
                return HttpNotFound();
            }
        }

        //json action
        public JsonResult getTeamData()
        {
            List<Team> teams;
            // Request[...] checks the query string, form, cookies and server variables, so City
            // can come from a GET or a POST.
            var city = Request["City"];
            if(!string.IsNullOrEmpty(city))
            {
                // A missing or empty City falls to the else branch and returns every "user" team.
                teams = db.Teams.Where(x => x.AccountType.Equals("user") && x.City.Equals(city)).ToList();
                // AllowGet is required because MVC refuses JSON responses to GET requests by
                // default.
                return Json(teams, JsonRequestBehavior.AllowGet);
            }
            else 
            {
                teams = db.Teams.Where(x => x.AccountType.Equals("user")).ToList();
            }
            return Json(teams, JsonRequestBehavior.AllowGet);
        }

        // Action to delete team
        public ActionResult DeleteTeam(string teamName = "")
        {
            // The GET only shows a confirmation page; the row is removed by the POST handler
            // below.
            Team team = db.Teams.Find(teamName);
            if (team == null)
            {
                return HttpNotFound();
            }
            return View(team);
        }

        // Action to show team details
        public ActionResult TeamDetails(string TeamName = "")
        {
            Team team = db.Teams.Find(TeamName);
            if (team == null)
            {
                return HttpNotFound();
            }
            return View(team);
        }

        // Post action to delete team
        [HttpPost, ActionName("DeleteTeam")]
        public ActionResult DeleteConfirmed(string teamName)
        {
            // Reached by a POST to DeleteTeam through ActionName, since a C# method with the same
            // name and parameters as the GET action would not compile.
            Team team = db.Teams.Find(teamName);
            if (team == null)
            {
                return HttpNotFound();
            }
            db.Teams.Remove(team);
            db.SaveChanges();
            return RedirectToAction("TeamManagement");
        }

        // Get Action to changing the team picture
        public ActionResult ChangePicture()
        {
            string username = (string)Session["User"];
            Team team = db.Teams.Find(username);
            return View(team);
        }

        // Action to show team management
        public ActionResult TeamManagement()
        {
            // Admin profiles are left out because only AccountType "user" is selected.
            return View(db.Teams.Where(x => x.AccountType.Equals("user")).ToList());
        }

        // Action to show player search
        public ActionResult searchPlayer()
        {
            return View(db.Teams.Where(x => x.AccountType.Equals("user")).ToList());
        }

        // Action to show team search
        public ActionResult searchTeam()
        {
            return View();
        }

        // Action to show player management
        public ActionResult PlayerManagement()
        {
            return View();
        }

        //Post Action for the team to picture in admin page
        [HttpPost]
        public ActionResult ChangePicture(Team t)
        {
            // The picture is set on the signed-in account's row, not on the posted t, which only
            // drives the null check and the redisplayed view.
            string username = (string)Session["User"];
            Team team = db.Teams.Find(username);
            if (t.TeamPicture != null)
            {
            // Both branches return on the first file, so only Request.Files[0] is checked; with no
            // files the loop is skipped and the view is redisplayed with no added error.
            for (int i = 0; i < Request.Files.Count; i++)
            {
                HttpPostedFileBase file = Request.Files[i];
                 if (isValidFile(file))
                 {
                    string fileName = Guid.NewGuid() + "-" + Path.GetFileName(file.FileName);
                    file.SaveAs(Server.MapPath("~/TeamsPictures/" + fileName));
                    team.TeamPicture = fileName;
                    // This row was loaded by Find and is tracked, so marking it Modified saves all
                    // its columns with the new picture name.
                    db.Entry(team).State = System.Data.EntityState.Modified;
                    db.SaveChanges();
                    return RedirectToAction("Index", "Admin");
                }
                else
                {
                    return View(t);
                }
            }
            }
            else
            {
                ModelState.AddModelError("TeamPicture", "Please upload Your Photo");
            }

            return View(t);
        }

        /// <summary>
        /// Returns whether the upload passes and, as a side effect, adds a "TeamPicture" model
        /// error on failure, which the calling actions rely on for their messages.
        /// </summary>
        public bool isValidFile(HttpPostedFileBase file)
        {
            // Compared against the last three characters, case-sensitively: "logo.png" gives
            // Substring(5) = "png" and passes, while "logo.PNG" or "logo.jpeg" ("peg") fail.
            string[] validFileTypes = { "jpg", "png" };

            // 3145728 bytes is 3 × 1024 × 1024, so the size message shows 3145728 / 1024 / 1024 =
            // "3MB".
            int FileSize = 3145728;
            // The length check keeps the Substring(Length - 3) calls below from getting a negative
            // index.
            if (file == null || file.FileName == null || file.FileName.Length < 3)
            {
                ModelState.AddModelError("TeamPicture", "Please upload Your Photo");
                return false;
            }
            if (!validFileTypes[0].Equals(file.FileName.Substring(file.FileName.Length - 3)) && !validFileTypes[1].Equals(file.FileName.Substring(file.FileName.Length - 3)))
            {
                ModelState.AddModelError("TeamPicture", "Please upload Your Photo of type: " + string.Join(", ", validFileTypes));
                return false;
            }
            else if (file.ContentLength > FileSize)
            {
                ModelState.AddModelError("TeamPicture", "Your Photo is too large, maximum allowed size is : " + (FileSize / 1024 / 1024).ToString() + "MB");
                return false;
            }
            return true;
        }

        /// <summary>
        /// One context per controller instance, shared by every action in the request.
        /// </summary>
        private mdlDBEntities1 db = new mdlDBEntities1();
    }
}
