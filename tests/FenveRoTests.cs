/*
 * Runs CloudController and WebUtils against local HTTP servers. PortalFixture starts one WebServer
 * seeded with users, statuses and a machine, and points the static Paths.RootAPI at it for the
 * whole test class. Tests sign in and read accounts and statuses, then create projects, cut files
 * and parts, update them and read them back. Because CloudController.token and Paths.RootAPI are
 * static, the class constructor resets both before each test. Tests that point RootAPI at their
 * own server, whether seeded with a short token lifetime or a ScriptedServer with canned replies,
 * rely on that reset for the tests that follow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FenveRo;
using FenveRo.Helpers;
using FenveRo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZenbeRia.Tests
{
    public sealed class PortalFixture : IDisposable
    {
        /// <summary>
        /// These constants have to match the first seeded user and the seed's appKey; the tests
        /// sign in and make every call with them.
        /// </summary>
        public const string Email = "ann@example.com", Password = "secret", AppKey = "portal-key";

        /// <summary>
        /// The JSON uses single quotes, which JObject.Parse accepts. tokenSeconds sets how long the
        /// server's tokens last. Statuses belong to users, so user 1 owns Cut and Done, and machine
        /// 4 has parts P3 and P7 assigned. The second user's password holds non-ASCII characters
        /// for the test at 212.
        /// </summary>
        public static JObject Seed(int tokenSeconds = 3600) => JObject.Parse(@"{ 'portal': {
            'appKey': 'portal-key', 'tokenSeconds': " + tokenSeconds + @",
            'users': [ { 'user_id': 1, 'email': 'ann@example.com', 'password': 'secret', 'display_name': 'Ann' },
                       { 'user_id': 2, 'email': 'zoe@example.com', 'password': 'Zoë-Ça', 'display_name': 'Zoë' } ],
            'statuses': [ { 'status_id': 1, 'user_id': 1, 'status_name': 'Cut', 'cut': 1, 'complete': 0 },
                          { 'status_id': 2, 'user_id': 1, 'status_name': 'Done', 'cut': 1, 'complete': 1 },
                          { 'status_id': 3, 'user_id': 2, 'status_name': 'Other', 'cut': 0, 'complete': 0 } ],
            'machines': [ { 'machine_id': 4, 'user_id': 1, 'machine_name': 'Cutter', 'assigned': [ 'P3', 'P7' ] } ] } }");

        /// <summary>
        /// One server serves every test in the class, so data created by one test stays visible to
        /// the others; the tests give names made with Guid to keep them apart.
        /// </summary>
        public WebServer Server { get; } = new WebServer(Seed());

        public PortalFixture()
        {
            Paths.RootAPI = Server.Root;
        }

        public void Dispose() => Server.Dispose();
    }

    public class FenveRoTests : IClassFixture<PortalFixture>
    {
        private const string Email = PortalFixture.Email, Password = PortalFixture.Password, AppKey = PortalFixture.AppKey;

        public FenveRoTests(PortalFixture portal)
        {
            Paths.RootAPI = portal.Server.Root;
            // Clearing the static token makes each test start signed out, whatever an earlier test
            // left behind.
            CloudController.token = string.Empty;
        }

        [Fact]
        public void SignInGivesATokenAndRefusesBadCredentials()
        {
            // A failed sign-in must leave the token empty rather than keep a stale one.
            Assert.False(CloudController.CheckCredentials(Email, "wrong", out string message));
            Assert.Equal(string.Empty, CloudController.token);

            Assert.True(CloudController.CheckCredentials(Email, Password, out message));
            Assert.Equal("Successful Login", message);
            string token = CloudController.token;
            // A token made of three dot-separated parts has the shape of a JSON Web Token.
            Assert.Equal(3, token.Split('.').Length);

            Assert.NotNull(CloudController.GetAccounts(Email, Password, AppKey).accounts);
            // An account call made while a valid token is held reuses that token instead of
            // fetching a new one.
            Assert.Equal(token, CloudController.token);

            CloudController.ClearCredentials(out message);
            Assert.Equal("Logged out", message);
            Assert.Equal(string.Empty, CloudController.token);

            // The password holds non-ASCII characters, so this checks that they reach the server
            // intact. The message is shown if the check fails.
            Assert.True(CloudController.CheckCredentials("zoe@example.com", "Zoë-Ça", out message), message);
        }

        [Fact]
        public void AnExpiredTokenIsRenewed()
        {
            // This server issues tokens that last 1 second. Its own root is used here, and the
            // class constructor restores the fixture root for later tests.
            using (var server = new WebServer(PortalFixture.Seed(tokenSeconds: 1)))
            {
                Paths.RootAPI = server.Root;
                Assert.NotNull(CloudController.GetAccounts(Email, Password, AppKey).accounts);
                string first = CloudController.token;
                Assert.NotNull(CloudController.GetAccounts(Email, Password, AppKey).accounts);
                // The second call falls within the token's lifetime, so the same token is kept.
                Assert.Equal(first, CloudController.token);

                // Waiting 2.5 s takes the 1 s token past expiry, so the next call must sign in
                // again and store a different token.
                Thread.Sleep(2500);
                Assert.NotNull(CloudController.GetAccounts(Email, Password, AppKey).accounts);
                Assert.NotEqual(first, CloudController.token);
            }
        }

        [Fact]
        public void AccountsAndStatusesAreRead()
        {
            CloudAccount account = Assert.Single(CloudController.GetAccounts(Email, Password, AppKey).accounts);
            Assert.Equal(Email, account.user_email);
            Assert.Equal("Ann", account.display_name);

            CloudStatusResponse statuses = CloudController.GetStatuses(account.user_id, Email, Password, AppKey);
            // Only statuses owned by user 1 come back, so "Other", which belongs to user 2, is
            // left out.
            Assert.Equal(new[] { "Cut", "Done" }, statuses.statuses.Select(x => x.status_name));
        }

        [Fact]
        public void AWrongAppKeyIsRefused()
        {
            CloudAccountResponse response = CloudController.GetAccounts(Email, Password, "wrong-key");
            // A refused app key gives a response with null accounts and a message. An unreachable
            // server gives a null response instead, as shown at 381.
            Assert.Null(response.accounts);
            Assert.Equal("Error retrieving account.", response.message);
        }

        [Fact]
        public void ProjectsAreCreatedListedAndCheckedForDuplicates()
        {
            // The Guid keeps the name unique on the shared server, and the accented letters test
            // that non-ASCII text comes back unchanged.
            string name = "Usine Crème " + Guid.NewGuid().ToString("N");
            CloudNewProjectResponse created = CloudController.CreateProject(1, Email, Password, AppKey, name, "Dock 4");
            Assert.True(created.data.project_id > 0);

            CloudProject listed = CloudController.GetProjects(1, "project_id,project_name", Email, Password, AppKey).projects.Single(x => x.project_id == created.data.project_id);
            Assert.Equal(name, listed.project_name);
            // The field list asks only for project_id and project_name, so project_location comes
            // back null even though "Dock 4" was sent.
            Assert.Null(listed.project_location);

            // The duplicate check ignores case, so the upper-cased name still counts as taken.
            Assert.True(CloudController.CheckDuplicateProjectName(1, name.ToUpper(), Email, Password, AppKey));
            Assert.False(CloudController.CheckDuplicateProjectName(1, name + " 2", Email, Password, AppKey));
        }

        [Fact]
        public void MachinesAreListedAndRegistered()
        {
            CloudMachine machine = Assert.Single(CloudController.GetMachines(1, Email, Password, AppKey).machines);
            Assert.Equal("Cutter", machine.machine_name);

            Assert.True(CloudController.RegisterMachine(1, 4, Email, Password, AppKey, "device-1", out string message));
            Assert.Equal("Machine registered.", message);
            // Machine 99 is not in the seed, so registering it fails.
            Assert.True(CloudController.RegisterMachine(1, 99, Email, Password, AppKey, "device-1", out message) == false);
        }

        /// <summary>
        /// Creates a new project, then sends a cut file with 150 parts and one spool PDF, passing
        /// true for the flag. Returns the new cut file id, and passes back the project id and the
        /// PDF's path through the out parameters.
        /// </summary>
        private static int SendCutFile(out int projectId, out string fileName)
        {
            projectId = CloudController.CreateProject(1, Email, Password, AppKey, "Cut " + Guid.NewGuid().ToString("N"), "Shop").data.project_id;
            var parts = Enumerable.Range(1, 150).Select(i => new CloudProjectPart { CADImportID = "P" + i, part_type = "CUT", part_data = "{}" }).ToList();
            string folder = TestEnvironment.NewFolder("cutfile");
            fileName = Path.Combine(folder, "SPOOL-1.pdf");
            File.WriteAllText(fileName, "spool sheet");
            var cutFile = new CloudCutFile { user_id = 1, project_id = projectId, cutfile_name = "Spools A", partcount = parts.Count, filedata = "data" };

            Assert.True(CloudController.SendCutFile(cutFile, Email, Password, AppKey, parts, true, new[] { new FileInfo(fileName) }, out string message, out int cutfileId), message);
            return cutfileId;
        }

        [Fact]
        public void ACutFileIsSentReadUpdatedAndDeleted()
        {
            int cutfileId = SendCutFile(out int projectId, out string fileName);

            CloudCutFile read = CloudController.GetCloudCutFile(cutfileId, Email, Password, AppKey);
            Assert.Equal("Spools A", read.cutfile_name);
            Assert.Equal(150, read.partcount);
            // The name check ignores case and also returns the id of the cut file that already has
            // the name.
            Assert.True(CloudController.CheckDuplicateCutFileName(1, projectId, "spools a", Email, Password, AppKey, out int duplicateId));
            Assert.Equal(cutfileId, duplicateId);
            Assert.False(CloudController.CheckDuplicateCutFileName(1, projectId, "Spools B", Email, Password, AppKey, out duplicateId));

            Assert.Equal(150, CloudController.GetCloudProjectParts(projectId, cutfileId, Email, Password, AppKey, out string message).Length);
            // Status id 2 is "Done" in the seed, so every part of the cut file reads back with
            // that status name.
            Assert.True(CloudController.SetCloudCutFileStatus(1, cutfileId, 2, "Spools A", Email, Password, AppKey, out message));
            Assert.All(CloudController.GetCloudProjectParts(projectId, cutfileId, Email, Password, AppKey, out message), x => Assert.Equal("Done", x.status));

            // The file is asked for by its name without the extension, and the stored name keeps
            // ".pdf". file_data holds the contents in Base64.
            CloudProjectFileResponse files = CloudController.GetCloudProjectFiles(projectId, cutfileId, "SPOOL-1", "project_file_name,file_data", Email, Password, AppKey);
            CloudProjectFile file = Assert.Single(files.project_files);
            Assert.Equal("SPOOL-1.pdf", file.project_file_name);
            Assert.Equal("spool sheet", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(file.file_data)));

            Assert.True(CloudController.DeleteCloudCutFile(cutfileId, Email, Password, AppKey));
            Assert.Null(CloudController.GetCloudCutFile(cutfileId, Email, Password, AppKey));
            // Deleting the cut file also removes its parts, so the same query now returns an empty
            // array and not null.
            Assert.Empty(CloudController.GetCloudProjectParts(projectId, cutfileId, Email, Password, AppKey, out message));
        }

        [Fact]
        public void ProjectPartsAreReadByProjectAndItemCodeAndUpdated()
        {
            int cutfileId = SendCutFile(out int projectId, out string fileName);
            // With 0 as the cut file id, the parts are read by project alone, and P5 is among
            // them.
            CloudProjectPart part = CloudController.GetCloudProjectParts(projectId, 0, Email, Password, AppKey, out string message).Single(x => x.CADImportID == "P5");

            // item_code is assigned by the server and is the only key this lookup takes.
            CloudProjectPart byCode = CloudController.GetCloudProjectPart(part.item_code, Email, Password, AppKey, out message);
            Assert.Equal("P5", byCode.CADImportID);

            // The caller serializes the update itself; the part is picked by project_id and
            // CADImportID.
            string update = JsonConvert.SerializeObject(new CloudProjectPartUpdateRequest { project_id = projectId, CADImportID = "P5", complete = 1, status = "Done", status_id = 2, comment = "welded" });
            Assert.True(CloudController.SetCloudProjectPartStatus(update, Email, Password, AppKey, out message));
            CloudProjectPart updated = CloudController.GetCloudProjectPart(part.item_code, Email, Password, AppKey, out message);
            Assert.Equal("welded", updated.comment);
            Assert.Equal(1, updated.complete);

            // An unknown item code gives null and not an empty part.
            Assert.Null(CloudController.GetCloudProjectPart("NOPE", Email, Password, AppKey, out message));
        }

        [Fact]
        public void AssignedPartsAreReadForTheMachineAndDevice()
        {
            int cutfileId = SendCutFile(out int projectId, out string fileName);
            Assert.True(CloudController.RegisterMachine(1, 4, Email, Password, AppKey, "device-7", out string message));

            var assigned = CloudController.GetAssignedProjectParts(projectId, 4, Email, Password, AppKey, "device-7", out message);
            // Machine 4's seeded assignments are P3 and P7. Order is not guaranteed, so the result
            // is sorted first.
            Assert.Equal(new[] { "P3", "P7" }, assigned.Select(x => x.CADImportID).OrderBy(x => x));
            // Parts are only given to a device registered to the machine, so an unregistered
            // device gets an empty list.
            Assert.Empty(CloudController.GetAssignedProjectParts(projectId, 4, Email, Password, AppKey, "another-device", out message));
        }

        [Fact]
        public void AChunkOrAFileThatFailsFailsTheUpload()
        {
            // Both counters are captured by the handler, so they count requests across the two
            // SendCutFile calls below.
            int partCalls = 0, fileCalls = 0;
            using (var server = new ScriptedServer(request =>
            {
                string path = request.Url.AbsolutePath;
                if (path.EndsWith("/token/get.php")) // a token whose payload holds a '-'
                    return (200, "{ 'message': 'Successful Login', 'jwt': 'h.eyJleHAiOjIwMDAwMDAwMDAsIm5hbWUiOiJ-fn4ifQ.s' }");
                if (path.EndsWith("/cutfile/create.php"))
                    return (200, "{ 'message': 'Cut file created.', 'cutfile': { 'cutfile_id': 7 } }");
                if (path.EndsWith("/projectpart/create.php"))
                    return ++partCalls <= 3 ? (500, "{}") : (200, "{ 'message': 'Project parts created.', 'project_parts': [] }");
                // Every other path serves file uploads. The second upload gets status 200 but an
                // unexpected message, which the second SendCutFile has to treat as a failure.
                return ++fileCalls == 2 ? (200, "{ 'message': 'The file is too large.' }") : (200, "{ 'message': 'Project file created.', 'project_files': [] }");
            }))
            {
                Paths.RootAPI = server.Root;
                var parts = Enumerable.Range(1, 150).Select(i => new CloudProjectPart { CADImportID = "P" + i, part_type = "CUT", part_data = "{}" }).ToList();
                var cutFile = new CloudCutFile { user_id = 1, project_id = 3, cutfile_name = "Spools A", partcount = parts.Count, filedata = "data" };

                // A part-create failure fails the whole send and sets the message, even though the
                // cut file itself was created.
                Assert.False(CloudController.SendCutFile(cutFile, Email, Password, AppKey, parts, false, new FileInfo[0], out string message, out int cutfileId));
                Assert.Equal("Error creating project parts.", message);

                string folder = TestEnvironment.NewFolder("files");
                var files = new[] { "SPOOL-1.pdf", "SPOOL-2.pdf" }.Select(x => Path.Combine(folder, x)).ToList();
                files.ForEach(x => File.WriteAllText(x, "spool sheet"));
                Assert.False(CloudController.SendCutFile(cutFile, Email, Password, AppKey, parts, true, files.Select(x => new FileInfo(x)).ToArray(), out message, out cutfileId));
                // The server's message is passed back to the caller as it is.
                Assert.Equal("The file is too large.", message);
            }
        }

        [Fact]
        public void AnUnreachableServerGivesNoToken()
        {
            // Nothing listens on port 1 of the loopback address, so every request fails to
            // connect.
            Paths.RootAPI = "http://127.0.0.1:1";
            Assert.False(CloudController.CheckCredentials(Email, Password, out string message));
            // With no server, GetAccounts returns null rather than a response holding a message.
            Assert.Null(CloudController.GetAccounts(Email, Password, AppKey));
        }

        [Fact]
        public void WebUtilsChecksUrlsAndEmails()
        {
            Assert.True(WebUtils.TestURL("https://portal.example/account"));
            Assert.False(WebUtils.TestURL("ftp://portal.example"));
            Assert.False(WebUtils.TestURL("not a url"));
            Assert.True(WebUtils.IsValidEmail("ann@example.com"));
            // An address written with a display name before it is refused; only the bare address
            // counts as valid.
            Assert.False(WebUtils.IsValidEmail("Ann <ann@example.com>"));
            Assert.False(WebUtils.IsValidEmail("ann"));
        }
    }
}
