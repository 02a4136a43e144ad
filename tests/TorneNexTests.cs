/*
 * Checks StratusController's calls against a WebServer seeded once for the whole class, and
 * against ScriptedServer for paging failures. The seed's page size of 2 makes any list longer than
 * two items take several requests. The fixture is shared by every test in the class, so data one
 * test changes (a new package, a deleted message, a status) is visible to the others.
 * Paths.RootAPI is static and is reset in each test's constructor because some tests point it
 * elsewhere.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TorneNex;
using TorneNex.Helpers;
using TorneNex.Models;
using Xunit;

namespace ZenbeRia.Tests
{
    public sealed class TorneNexFixture : IDisposable
    {
        /// <summary>
        /// These match appKey and appId in the seed, and any other key is refused.
        /// </summary>
        public const string Key = "tn-key", AppId = "tn-app";

        /// <summary>
        /// Five projects at two per page take three pages. Models m1, m2 and m3 belong to p1, and
        /// m1, m3 and m4 are marked isFieldOrderz. Packages k1 to k3 are in m1 and k4 is in m4.
        /// Only k1 has parts, and both cut lists use tool t2.
        /// </summary>
        public WebServer Server { get; } = new WebServer(JObject.Parse(@"{ 'tornenex': {
            'appKey': 'tn-key', 'appId': 'tn-app', 'pageSize': 2,
            'projects': [ { 'id': 'p1', 'name': 'Plant' }, { 'id': 'p2', 'name': 'Mill' }, { 'id': 'p3', 'name': 'Dock' }, { 'id': 'p4', 'name': 'Yard' }, { 'id': 'p5', 'name': 'Shed' } ],
            'models': [ { 'id': 'm1', 'name': 'Level 1', 'projectId': 'p1', 'isFieldOrderz': true },
                        { 'id': 'm2', 'name': 'Level 2', 'projectId': 'p1', 'isFieldOrderz': false },
                        { 'id': 'm3', 'name': 'Level 3', 'projectId': 'p1', 'isFieldOrderz': true },
                        { 'id': 'm4', 'name': 'Roof', 'projectId': 'p2', 'isFieldOrderz': true } ],
            'packages': [ { 'id': 'k1', 'name': 'Spools A', 'modelId': 'm1' }, { 'id': 'k2', 'name': 'Spools B', 'modelId': 'm1' },
                          { 'id': 'k3', 'name': 'Spools C', 'modelId': 'm1' }, { 'id': 'k4', 'name': 'Spools A', 'modelId': 'm4' } ],
            'packageCategories': [ { 'id': 'c1', 'name': 'Pipe' }, { 'id': 'c2', 'name': 'Hangers' } ],
            'parts': [ { 'id': 'u1', 'cadId': 'CAD-1', 'modelId': 'm1', 'packageId': 'k1' }, { 'id': 'u2', 'cadId': 'CAD-2', 'modelId': 'm1', 'packageId': 'k1' } ],
            'cutlists': [ { 'id': 'l1', 'packageId': 'k1', 'toolId': 't2' }, { 'id': 'l2', 'packageId': 'k2', 'toolId': 't2' } ],
            'trackingStatuses': [ { 'id': 's1', 'name': 'Cut' }, { 'id': 's2', 'name': 'Welded' } ],
            'stations': [ { 'id': 'st1', 'name': 'Saw' } ],
            'tools': [ { 'id': 't1', 'name': 'Saw', 'toolType': 1 }, { 'id': 't2', 'name': 'Profiler', 'toolType': 2 } ],
            'toolMessages': [ { 'id': 'q1', 'toolId': 't2' }, { 'id': 'q2', 'toolId': 't2' } ] } }"));

        public TorneNexFixture()
        {
            Paths.RootAPI = Server.Root;
        }

        public void Dispose() => Server.Dispose();
    }

    public class TorneNexTests : IClassFixture<TorneNexFixture>
    {
        private const string Key = TorneNexFixture.Key, AppId = TorneNexFixture.AppId;

        public TorneNexTests(TorneNexFixture fixture)
        {
            // Resetting here undoes a root another test in this class left pointing at a scripted
            // server or at an unused port.
            Paths.RootAPI = fixture.Server.Root;
        }

        [Fact]
        public void TheConnectionCheckTakesAGoodKeyOnly()
        {
            Assert.True(StratusController.CheckConnection(Key, AppId));
            Assert.False(StratusController.CheckConnection("bad-key", AppId));
            // A refused key gives null, not an empty list.
            Assert.Null(StratusController.GetStratusProjects("bad-key", AppId));
        }

        [Fact]
        public void AnUnreachableServiceAnswersNothing()
        {
            // Nothing listens on loopback port 1, so every call fails and answers false or null.
            Paths.RootAPI = "http://127.0.0.1:1";
            Assert.False(StratusController.CheckConnection(Key, AppId));
            Assert.Null(StratusController.GetStratusTools(Key, AppId));
        }

        [Fact]
        public void ProjectsModelsAndPackagesAreReadAcrossPages()
        {
            // All five projects come back, gathered across three pages.
            Assert.Equal(new[] { "p1", "p2", "p3", "p4", "p5" }, StratusController.GetStratusProjects(Key, AppId).Select(x => x.id));
            Assert.Equal(new[] { "m1", "m2", "m3" }, StratusController.GetStratusModels(Key, AppId, "p1").Select(x => x.id));
            // Field-order models are gathered across all projects.
            Assert.Equal(new[] { "m1", "m3", "m4" }, StratusController.GetStratusFieldOrderzModels(Key, AppId).Select(x => x.id));
            Assert.Equal(new[] { "k1", "k2", "k3" }, StratusController.GetStratusPackages(Key, AppId, "m1", "?disabletotal=true").Select(x => x.id));
            // The overload without a model searches every model: the query matches k1 and k4, the
            // two packages named Spools A.
            Assert.Equal(new[] { "k1", "k4" }, StratusController.GetStratusPackages(Key, AppId, "?where=name%3D%3D%22Spools%20A%22").Select(x => x.id));
            Assert.Equal(new[] { "k1", "k2", "k3" }, StratusController.GetStratusPackages(Key, AppId, "m1", "").Select(x => x.id));
            // Take(4) keeps the check stable once another test in this class has added a package
            // to the shared data.
            Assert.Equal(new[] { "k1", "k2", "k3", "k4" }, StratusController.GetStratusPackages(Key, AppId).Select(x => x.id).Take(4));
        }

        [Fact]
        public void APageThatFailsIsAskedForAgainAndOneThatNeverComesFailsTheList()
        {
            int calls = 0;
            using (var server = new ScriptedServer(request =>
            {
                calls++;
                // Page 0 holds p1 and a next link. The first request for page 1 is call 2 and gets
                // a 500. The retry is call 3, which returns p2 with no next link, so the list ends
                // at p1 and p2.
                if (request.QueryString["page"] == "0")
                    return (200, "{ 'data': [ { 'id': 'p1' } ], 'links': { 'next': 'page 1' } }");
                return calls == 2 ? (500, "{}") : (200, "{ 'data': [ { 'id': 'p2' } ], 'links': {} }");
            }))
            {
                Paths.RootAPI = server.Root;
                Assert.Equal(new[] { "p1", "p2" }, StratusController.GetStratusProjects(Key, AppId).Select(x => x.id));
            }
            // Here page 1 fails on every try, and the whole list comes back null, not just page 0.
            using (var server = new ScriptedServer(request => request.QueryString["page"] == "0"
                ? (200, "{ 'data': [ { 'id': 'm1' } ], 'links': { 'next': 'page 1' } }") : (500, "{}")))
            {
                Paths.RootAPI = server.Root;
                Assert.Null(StratusController.GetStratusModels(Key, AppId, "p1"));
            }
        }

        [Fact]
        public void APackageIsCreatedAndAFileAttached()
        {
            string id = StratusController.CreateStratusPackage(Key, AppId, "m4", "Spools Z", "42", "c1");
            Assert.False(string.IsNullOrEmpty(id));
            // The new package is found in m4 by its name.
            StratusPackage package = Assert.Single(StratusController.GetStratusPackages(Key, AppId, "m4", "?disabletotal=true&name%20%3D%3D%20%22Spools%20Z%22"));
            Assert.Equal(id, package.id);

            string file = Path.Combine(TestEnvironment.NewFolder("attach"), "CS-2.psvr");
            File.WriteAllText(file, "{}");
            StratusPackageAttachment attachment = StratusController.CreateStratusPackageAttachment(Key, AppId, id, file);
            // The attachment is named after the file alone, without its folder.
            Assert.Equal("CS-2.psvr", attachment.name);
            // An unknown model gives an empty string, not null.
            Assert.Equal(string.Empty, StratusController.CreateStratusPackage(Key, AppId, "no-model", "X", "1", "c1"));
        }

        [Fact]
        public void CutListsAndPartsAreLookedUp()
        {
            Assert.Equal("l2", StratusController.GetStratusCutList(Key, AppId, "l2").id);
            Assert.Null(StratusController.GetStratusCutList(Key, AppId, "nope"));
            // Only l1 belongs to package k1.
            Assert.Equal("l1", Assert.Single(StratusController.GetStratusCutLists(Key, AppId, "k1")).id);

            // A lookup by CAD id returns a list of parts. GetPartV2 below looks up by unique id
            // and returns the raw JSON object.
            Assert.Equal("u2", Assert.Single(StratusController.GetStratusPart(Key, AppId, "CAD-2")).id);
            Assert.Equal("CAD-1", (string)StratusController.GetPartV2(Key, AppId, "u1")["cadId"]);
            Assert.Null(StratusController.GetPartV2(Key, AppId, "nope"));
            // Model m1 holds both seeded parts.
            Assert.Equal(2, StratusController.GetSamplePartsFromModel(Key, AppId, "m1").Count);
        }

        [Fact]
        public void TrackingStatusesAreSetAndLogged()
        {
            Assert.Equal(new[] { "Cut", "Welded" }, StratusController.GetStratusStatuses(Key, AppId).Select(x => x.name));
            Assert.Equal("Saw", Assert.Single(StratusController.GetStratusStations(Key, AppId)).name);
            Assert.Equal(new[] { "Pipe", "Hangers" }, StratusController.GetPackageCategories(Key, AppId).Select(x => x.name));

            Assert.True(StratusController.SetTrackingStatus(Key, AppId, "m1", "CAD-1", "s1", "first"));
            Assert.True(StratusController.SetTrackingStatusByUniqueId(Key, AppId, "u1", "s2", true, "second"));
            // No part has CAD id CAD-9, so the call reports false.
            Assert.False(StratusController.SetTrackingStatus(Key, AppId, "m1", "CAD-9", "s1"));
            Assert.NotNull(StratusController.GetPackageStatus(Key, AppId, "m1", "k1"));
            // The later call by unique id set s2, and that is the status the part keeps.
            Assert.Equal("s2", (string)StratusController.GetPartV2(Key, AppId, "u1")["trackingStatusId"]);
        }

        [Fact]
        public void APartPropertyIsSet()
        {
            Assert.True(StratusController.SetPropertyValue(Key, AppId, "u2", "Heat", "H-77"));
            // The value is stored under the part's properties object.
            Assert.Equal("H-77", (string)StratusController.GetPartV2(Key, AppId, "u2")["properties"]["Heat"]);
            Assert.False(StratusController.SetPropertyValue(Key, AppId, "nope", "Heat", "H-77"));
        }

        [Fact]
        public void ToolsTheirDownloadsAndMessageQueue()
        {
            Assert.Equal(2, StratusController.GetStratusTools(Key, AppId).Count);
            // Only t2 comes back, the tool whose seed toolType is 2.
            Assert.Equal("t2", Assert.Single(StratusController.GetStratusTools(Key, AppId, profilersOnly: true)).id);
            Assert.Equal(new[] { "l1", "l2" }, StratusController.GetStratusToolCutLists(Key, AppId, "t2").Select(x => x.id));
            // Tool t2 runs cut lists l1 (package k1, parts u1 and u2) and l2 (package k2, no
            // parts), which gives two parts.
            Assert.Equal(2, StratusController.GetPartsForTool(Key, AppId, "t2").Count);

            Assert.Equal(2, StratusController.GetStratusToolMessages(Key, AppId, "t2").Count);
            Assert.True(StratusController.DeleteMessage(Key, AppId, "q1"));
            Assert.Equal("q2", Assert.Single(StratusController.GetStratusToolMessages(Key, AppId, "t2")).id);
            // Q1 was already deleted above, so deleting it again fails.
            Assert.False(StratusController.DeleteMessage(Key, AppId, "q1"));
        }
    }
}
