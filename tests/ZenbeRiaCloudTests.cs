/*
 * Exercises the cloud code against a local WebServer seeded with JSON, so every request in a test
 * reaches canned data rather than a live service. One test checks the TorneNex helper: app key
 * validation, project, model and category listings, and that a created package can be found again.
 * The other logs in with the portal fixture, creates a project, sends a cut file with two parts,
 * and sets one part's status. It then checks that syncing writes the mapped status fields into the
 * matching model beam and leaves the other beam untouched.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenveRo;
using FenveRo.Models;
using Newtonsoft.Json.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using ZenbeRia.Controllers;
using ZenbeRia.Models;
using ZenbeRia.Utilities;
using Xunit;
using static ZenbeRia.Tests.ModelBuilder;

namespace ZenbeRia.Tests
{
    public class ZenbeRiaCloudTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor gives every test a
        /// freshly created model.
        /// </summary>
        public ZenbeRiaCloudTests()
        {
            NewModel();
        }

        [Fact]
        public void TorneNexCallsUseTheSettingsKeyAndTheProgramsAppId()
        {
            // The seeded appId comes from GetTorneNexAppId, so the calls below match the server
            // data only when the program sends its own id with the key.
            using (var server = new WebServer(JObject.Parse(@"{ 'tornenex': { 'appKey': 'tn-key', 'appId': '" + TorneNexAPIUtility.GetTorneNexAppId() + @"',
                'projects': [ { 'id': 'p1', 'name': 'Plant' } ],
                'models': [ { 'id': 'm1', 'name': 'Level 1', 'projectId': 'p1', 'isFieldOrderz': true } ],
                'packageCategories': [ { 'id': 'c1', 'name': 'Pipe' } ] } }")))
            {
                // RootAPI is static and must be set before the first call so that all requests in
                // this test go to the local server.
                TorneNex.Helpers.Paths.RootAPI = server.Root;
                Assert.False(TorneNexAPIUtility.CheckAppKey("wrong").Result);
                Assert.True(TorneNexAPIUtility.CheckAppKey("tn-key").Result);
                Assert.Equal("Plant", TorneNexAPIUtility.GetProjects("tn-key").Result.Single().name);
                Assert.Equal("Pipe", TorneNexAPIUtility.GetPackageCategories("tn-key").Result.Single().name);
                Assert.True(TorneNexAPIUtility.GetModels("tn-key", "p1").Result.Single().isFieldOrderz);

                // The id returned on creation must equal the id of the single package the filtered
                // query returns, so the query must find exactly this package.
                string id = TorneNexAPIUtility.CreatePackage("tn-key", "m1", "Spools A", "7", "c1").Result;
                Assert.Equal(id, TorneNexAPIUtility.GetPackages("tn-key", "m1", "?disabletotal=true&name%20%3D%3D%20%22Spools%20A%22").Result.Single().id);
            }
        }

        [Fact]
        public void CloudSyncWritesThePartsStatusIntoTheModel()
        {
            Beam pipe = Beam("PIPE", new Point(0, 0, 0), new Point(1000, 0, 0));
            Beam other = Beam("PIPE", new Point(0, 0, 0), new Point(0, 1000, 0));
            // Each map pairs a cloud field with a model user property name; the sync later writes
            // the cloud values under these names.
            SettingsController.psSettings.cloudEmail = PortalFixture.Email;
            SettingsController.psSettings.cloudPassword = PortalFixture.Password;
            SettingsController.psSettings.cloudDataMaps.Add(new CloudDataMap { Cloud_Property = "Status", Project_Property = "PS_STATUS" });
            SettingsController.psSettings.cloudDataMaps.Add(new CloudDataMap { Cloud_Property = "Complete", Project_Property = "PS_COMPLETE" });
            SettingsController.psSettings.cloudDataMaps.Add(new CloudDataMap { Cloud_Property = "Comment", Project_Property = "PS_COMMENT" });

            using (var server = new WebServer(PortalFixture.Seed()))
            {
                FenveRo.Helpers.Paths.RootAPI = server.Root;
                // The static token is cleared so that no login from an earlier test carries over
                // into this one.
                CloudController.token = string.Empty;
                string key = PortalFixture.AppKey;
                int projectId = CloudController.CreateProject(1, PortalFixture.Email, PortalFixture.Password, key, "Plant", "Dock").data.project_id;
                // Only the first part's CADImportID is a GUID present in the model; the second has
                // no model object to write to.
                var parts = new List<CloudProjectPart>
                {
                    new CloudProjectPart { CADImportID = pipe.Identifier.GUID.ToString(), part_type = "CUT" },
                    new CloudProjectPart { CADImportID = "not-in-the-model", part_type = "CUT" }
                };
                Assert.True(CloudController.SendCutFile(new CloudCutFile { user_id = 1, project_id = projectId, cutfile_name = "A" }, PortalFixture.Email, PortalFixture.Password, key, parts, false, new System.IO.FileInfo[0], out string message, out int cutfileId));
                string update = Newtonsoft.Json.JsonConvert.SerializeObject(new CloudProjectPartUpdateRequest { project_id = projectId, CADImportID = pipe.Identifier.GUID.ToString(), complete = 1, status = "Done", status_id = 2, comment = "checked" });
                Assert.True(CloudController.SetCloudProjectPartStatus(update, PortalFixture.Email, PortalFixture.Password, key, out message));

                // The expected count of 1 is the pipe alone, because the second part's ID matches
                // nothing in the model.
                Assert.Equal(1, ModelDataSyncUtility.SyncProjectParts(projectId, key, out message));
            }

            var values = new Hashtable();
            pipe.GetAllUserProperties(ref values);
            Assert.Equal("Done", values["PS_STATUS"]);
            // The complete flag comes back as the integer 1, not the text "1".
            Assert.Equal(1, values["PS_COMPLETE"]);
            Assert.Equal("checked", values["PS_COMMENT"]);
            var untouched = new Hashtable();
            other.GetAllUserProperties(ref untouched);
            // The second beam has no user properties at all, so the sync wrote only to the object
            // whose GUID was sent.
            Assert.Empty(untouched);
        }
    }
}
