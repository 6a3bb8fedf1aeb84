/*
 * End-to-end tests that drive the running site over HTTP, logging in as the admin team, creating
 * and editing teams through the Admin pages and checking the returned HTML, JSON or status code.
 * xUnit builds a new instance for each test, so each test gets its own client, whose default
 * handler keeps the session cookie, and its own random team name and city.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace MatchDayLive.Tests
{
    public class SiteTests
    {
        readonly HttpClient client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
        /// <summary>
        /// Each value is a letter plus 9 hex digits, 10 characters in all, so a test's rows stay
        /// apart and a city query matches only that test's teams.
        /// </summary>
        readonly string name = "T" + Guid.NewGuid().ToString("N")[..9], city = "C" + Guid.NewGuid().ToString("N")[..9];

        Task<string> Get(string path) => client.GetStringAsync(path);

        async Task<HttpStatusCode> Status(string path) => (await client.GetAsync(path)).StatusCode;

        async Task<string> Post(string path, HttpContent content) => await (await client.PostAsync(path, content)).Content.ReadAsStringAsync();

        /// <summary>
        /// Uploads a zero-filled file of the given size and extension along with the form fields; a
        /// null teamName uses the random name, while an empty one is sent as empty.
        /// </summary>
        async Task<string> CreateTeam(string file = ".png", int size = 9, string teamName = null)
        {
            await Login();
            var form = new MultipartFormDataContent { { new ByteArrayContent(new byte[size]), "TeamPicture", name + file } };
            foreach (var (field, value) in new[] { ("TeamName", teamName ?? name), ("Password", "pw"), ("EmailId", "t@t.t"), ("City", city), ("SecretQuestion", "q"), ("SecretAnswer", "a") })
                form.Add(new StringContent(value), field);
            return await Post("Admin/CreateTeam", form);
        }

        /// <summary>
        /// Posts credentials for the team named admin with the given password; on success the
        /// session cookie is kept by the client for later calls.
        /// </summary>
        Task<string> Login(string password = "admin") =>
            Post("Home/Index", new FormUrlEncodedContent(new Dictionary<string, string> { ["TeamName"] = "admin", ["Password"] = password }));

        async Task<string> PostForm(string path, params (string, string)[] changes)
        {
            // Collects the name and value of each tag whose name attribute comes before a value
            // attribute, HTML-decoded, then overwrites the given fields and posts them back to the
            // same path.
            var fields = Regex.Matches(await Get(path), "name=\"(\\w+)\"[^>]*value=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            foreach (var (field, value) in changes)
                fields[field] = value;
            return await Post(path, new FormUrlEncodedContent(fields));
        }

        [Fact]
        public async Task CreateTeamStoresTeamAndPictureAndGetTeamDataFiltersByCity()
        {
            Assert.Contains("TeamName=" + name, await CreateTeam());
            await CreateTeam(size: 10, teamName: name + "b");
            // The second team's 10-byte picture shows that the link in the first team's details
            // page leads to that team's own 9-byte file.
            Assert.Equal(9, (await client.GetByteArrayAsync(Regex.Match(await Get("Admin/TeamDetails?TeamName=" + name), "TeamsPictures/[^\"]+").Value)).Length);
            var json = await Get("Admin/getTeamData?City=" + city);
            Assert.Contains(name, json);
            Assert.DoesNotContain("\"pw\"", json);
            Assert.DoesNotContain(name, await Get("Admin/getTeamData?City=London"));
        }

        [Fact]
        public async Task WebApiRouteIsRegistered() => Assert.Contains("controller named 'anything'", await (await client.GetAsync("api/anything")).Content.ReadAsStringAsync());

        /// <summary>
        /// 3145729 bytes is 3 × 1048576 + 1, one byte over the 3MB limit; an empty team name is
        /// sent as given, unlike null.
        /// </summary>
        [Theory]
        [InlineData(".gif", 9, null, "Please upload Your Photo of type: jpg, png")]
        [InlineData(".png", 3145729, null, "Your Photo is too large, maximum allowed size is : 3MB")]
        [InlineData(".png", 9, "", "Team Name is Required")]
        public async Task CreateTeamRefusesBadInput(string file, int size, string teamName, string message)
        {
            Assert.Contains(message, await CreateTeam(file, size, teamName));
            // An empty JSON array for this test's city shows that the refused team was not stored.
            Assert.Equal("[]", await Get("Admin/getTeamData?City=" + city));
        }

        [Fact]
        public async Task WrongPasswordGivesErrorAndNoSession()
        {
            Assert.Contains("Wrong Team Name or Password", await Login("wrong"));
            // An admin page that still shows Log in shows that no session was created.
            Assert.Contains("Log in", await Get("Admin/Index"));
        }

        [Fact]
        public async Task AdminLogsInToOwnTeam() => Assert.Contains("/Admin/Logout", await Login());

        [Fact]
        public async Task EditDetailsSavesAndKeepsAdmin()
        {
            await Login();
            // The form is posted back with a new email and AccountType set to user, and the page
            // must show the new email with the account type still admin.
            Assert.Matches(name + "@t.t[\\s\\S]*AccountType</div>\\s*<div class=\"display-field\">admin<", await PostForm("Admin/EditDetails", ("EmailId", name + "@t.t"), ("AccountType", "user")));
        }

        [Fact]
        public async Task ChangePictureShowsNewPictureAndNeedsAFile()
        {
            await Login();
            Assert.Contains(name + ".png", await Post("Admin/ChangePicture", new MultipartFormDataContent { { new ByteArrayContent(new byte[9]), "TeamPicture", name + ".png" } }));
            // A form without a TeamPicture part must be refused.
            Assert.Contains("Please upload Your Photo<", await Post("Admin/ChangePicture", new MultipartFormDataContent { { new StringContent(""), "Other" } }));
        }

        [Fact]
        public async Task LogoutEndsSession()
        {
            await Login();
            Assert.Contains("Log in", await Get("Admin/Logout"));
            Assert.Contains("Log in", await Get("Admin/Index"));
        }

        [Theory]
        [InlineData("Admin/TeamManagement")]
        [InlineData("Admin/searchPlayer")]
        public async Task TeamListsShowUserTeamsOnly(string path)
        {
            await CreateTeam();
            Assert.Contains(name, await Get(path));
            // Neither list may contain the admin team.
            Assert.DoesNotContain("admin", await Get(path));
        }

        [Fact]
        public async Task TeamDetailsShowsTeamOrNotFound()
        {
            await CreateTeam();
            Assert.Contains(name + ".png", await Get("Admin/TeamDetails?TeamName=" + name));
            Assert.Equal(HttpStatusCode.NotFound, await Status("Admin/TeamDetails?TeamName=nobody"));
        }

        [Fact]
        public async Task EditTeamSavesCityOrNotFound()
        {
            await CreateTeam();
            await PostForm("Admin/EditTeam?teamName=" + name, ("City", city + "x"));
            Assert.Contains(city + "x", await Get("Admin/TeamDetails?TeamName=" + name));
            Assert.Equal(HttpStatusCode.NotFound, await Status("Admin/EditTeam?teamName=nobody"));
        }

        [Fact]
        public async Task DeleteTeamAsksThenRemoves()
        {
            await CreateTeam();
            // This delete is sent by a new client that has no session cookie.
            await new HttpClient().PostAsync(client.BaseAddress + "Admin/DeleteTeam?teamName=" + name, null);
            // The GET shows a confirmation page naming the team; the following authenticated POST
            // is what must remove it.
            Assert.Contains(name, await Get("Admin/DeleteTeam?teamName=" + name));
            await Post("Admin/DeleteTeam?teamName=" + name, null);
            Assert.Equal(HttpStatusCode.NotFound, await Status("Admin/TeamDetails?TeamName=" + name));
        }

        [Fact]
        public async Task SearchTeamScriptFindsTeamByCity()
        {
            await CreateTeam();
            // Takes the fetch URL prefix from the page's script, appends the city and checks that
            // the response lists the team.
            Assert.Contains(name, await Get(Regex.Match(await Get("Admin/searchTeam"), "fetch\\('/([^']+)'").Groups[1].Value + city));
        }

        [Fact]
        public async Task PlayerManagementAnswers()
        {
            await Login();
            Assert.Contains("/Admin/searchPlayer", await Get("Admin/PlayerManagement"));
        }
    }
}
