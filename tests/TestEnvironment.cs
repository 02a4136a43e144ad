/*
 * Sets up the shared test environment. It points the log and documents folders into a temporary
 * folder for this process and starts local HTTP servers for the service tests. The assembly
 * attribute below runs tests one at a time, since they share static settings and API roots.
 * WebServer launches a separate dotnet process seeded from JSON and waits until its port answers.
 * ScriptedServer answers in-process through a delegate the test supplies.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenbeRia.Tests
{
    /// <summary>
    /// Points the program's folders at a temporary folder, before anything writes there.
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// The process id in the name keeps separate test runs in separate folders.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "zenberia-tests-" + Process.GetCurrentProcess().Id);

        /// <summary>
        /// Runs once, the first time any member of TestEnvironment is used, and redirects both
        /// folders from then on.
        /// </summary>
        static TestEnvironment()
        {
            Directory.CreateDirectory(Folder);
            FileLogger.LogValues.Paths.LogsFolder = Path.Combine(Folder, "Logs");
            ZenbeRia.Helpers.LocalPaths.psDocuments = Path.Combine(Folder, "Documents");
        }

        public static string NewFolder(string name)
        {
            // The GUID suffix gives a fresh, empty folder on every call, even when the same name
            // is used again.
            string folder = Path.Combine(Folder, name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>
    /// Runs the web services stand-in (stubs/WebServices) on a free loopback port, seeded with the given data.
    /// </summary>
    public sealed class WebServer : IDisposable
    {
        private readonly Process process;

        public string Root { get; }

        public WebServer(JObject seed)
        {
            string seedFile = Path.Combine(TestEnvironment.NewFolder("seed"), "seed.json");
            File.WriteAllText(seedFile, seed.ToString());

            // Binding to port 0 lets the system pick a free port. The listener is stopped to
            // release it for the child process.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Root = "http://127.0.0.1:" + port;

            string outDir = AppDomain.CurrentDomain.BaseDirectory;
            // The base directory sits under bin/<configuration>/<framework>, so its parent's name
            // is the build configuration, such as Debug.
            string configuration = new DirectoryInfo(outDir).Parent.Name;
            // The server dll is found four levels up from the output folder, under the same
            // configuration name.
            string dll = Path.GetFullPath(Path.Combine(outDir, "..", "..", "..", "..", "stubs", "WebServices", "bin", configuration, "net10.0", "WebServices.dll"));
            var info = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --urls {1} --data \"{2}\"", dll, Root, seedFile))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables.Remove("MONO_IOMAP");
            process = Process.Start(info);
            // Output and error are read asynchronously and discarded, so the child does not stall
            // on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Tries to connect up to 200 times, 100 ms apart, for about 20 seconds in all. The
            // constructor returns at the first connection that succeeds.
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    // If the child has already exited, the port will never open, so waiting stops
                    // at once.
                    if (process.HasExited)
                        throw new InvalidOperationException("The web services stand-in did not start: " + dll);
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("The web services stand-in did not answer on " + Root);
        }

        public void Dispose()
        {
            // Kill is used only while the process still runs, and the wait for it to exit is
            // capped at 5 seconds.
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
            process.Dispose();
        }
    }

    /// <summary>
    /// A loopback server that answers each request as the test says: for failures the stand-in
    /// never makes, such as a page that fails once.
    /// </summary>
    public sealed class ScriptedServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Root { get; }

        /// <summary>
        /// Each incoming request is passed to the delegate, which returns the status code and body
        /// to send.
        /// </summary>
        public ScriptedServer(Func<HttpListenerRequest, (int Status, string Body)> answer)
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            listener.Prefixes.Add(Root + "/");
            listener.Start();
            Task.Run(() =>
            {
                // Serves one request at a time. GetContext throws once Dispose closes the
                // listener, which ends the loop.
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    // The request body is read to its end and discarded before the answer is
                    // written.
                    new StreamReader(context.Request.InputStream).ReadToEnd();
                    var (status, body) = answer(context.Request);
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    // Every answer is labelled JSON, whatever its status.
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }
}
