/*
 * Builds a private copy of the site with a seeded SQLite database, launches it through start.sh
 * and offers helpers that send requests and read key lists. xUnit creates one instance per test
 * class that asks for it, so every test in that class shares the host and its data, and a delete
 * in one test stays visible to the next. Dispose stops the host and deletes the copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;

namespace BrinoTra.Tests
{
    /// <summary>
    /// Starts the host with start.sh on a free loopback port, over a throwaway copy of the built site
    /// whose database is made from the shipped schema and the rows below.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Namespace of the XML the service returns; element lookups without it find nothing.
        /// </summary>
        public static readonly XNamespace Ns = "http://keyregistry.example/ns#";
        /// <summary>
        /// Key 2 leaves resource type and rights null and key 3 sets only a few columns, so tests
        /// cover missing lookups; Key is quoted because KEY is an SQLite keyword.
        /// </summary>
        const string Rows = @"
INSERT INTO UserProfile VALUES (1, 'owner-key'), (2, 'other-key');
INSERT INTO ResourceType VALUES (1, 'Dichotomous');
INSERT INTO Language VALUES (1, 'en'), (2, 'fr');
INSERT INTO KeyRights VALUES (1, 'CC BY', 'http://creativecommons.org/licenses/by/4.0/');
INSERT INTO ""Key"" (id, title, taxonomicScope, geographicScope, resourceType_id, language_id, AllowEmailContact, contactEmail, CCRights_id, userprofile_id) VALUES
 (1, 'Birds of Britain', 'Birds', 'Britain', 1, 1, 1, 'open@example.org', 1, 1),
 (2, 'Beetles of France', 'Beetles', 'France', NULL, 2, 0, 'private@example.org', NULL, 2);
INSERT INTO ""Key"" (id, title, taxonomicScope, LocalResourcePath, userprofile_id) VALUES (3, 'Birdlike things', 'Birdlike', 'k3/key.html', 1);";

        public readonly HttpClient Client = new HttpClient();
        readonly string site = Path.Combine(Path.GetTempPath(), "brinotra-" + Guid.NewGuid().ToString("N"));
        readonly Process host;

        public ServiceFixture()
        {
            var repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "start.sh"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            var src = Path.Combine(repo, "src");
            // Build output under obj and any existing App_Data are skipped, so the copy starts
            // without a database; each path is rebased by cutting off the src prefix.
            foreach (var file in Directory.GetFiles(src, "*", SearchOption.AllDirectories)
                .Where(f => !f.Contains("/obj/") && !f.Contains("/App_Data/")))
            {
                var copy = site + file.Substring(src.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Directory.CreateDirectory(Path.Combine(site, "App_Data"));
            // sqlite3 reads the shipped schema and then the seed rows from standard input,
            // creating keys.sqlite in the copy.
            Run("sqlite3", Path.Combine(site, "App_Data", "keys.sqlite"),
                File.ReadAllText(Path.Combine(site, "IDLifeWebApp.Model", "schema.sql")) + Rows);

            // Binding to port 0 makes the OS pick a free port, which is read and then released so
            // the host can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Process.Start(new ProcessStartInfo("bash", string.Format("\"{0}/start.sh\" {1} \"{2}\"", repo, port, site)) { UseShellExecute = false });
            Client.BaseAddress = new Uri("http://127.0.0.1:" + port);
            Client.Timeout = TimeSpan.FromMinutes(2);
            // Polls Help every half second for up to 240 tries, about two minutes; connection
            // failures surface as AggregateException from Result and are retried like a
            // non-success status.
            for (var tries = 0; ; tries++)
            {
                if (tries == 240) throw new Exception("the host did not start");
                try { if (Client.GetAsync("/Keys/Help").Result.IsSuccessStatusCode) break; }
                catch (AggregateException) { }
                Thread.Sleep(500);
            }
        }

        static void Run(string program, string args, string input)
        {
            // Closing standard input lets the program see end of input and exit; a nonzero exit
            // code fails fixture setup.
            var p = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardInput = true });
            p.StandardInput.Write(input);
            p.StandardInput.Close();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception(program + " failed");
        }

        /// <summary>
        /// Blocks until the reply arrives; when json is false no Accept header is sent, so the
        /// service answers in XML.
        /// </summary>
        public HttpResponseMessage Send(HttpMethod method, string path, bool json = false)
        {
            var request = new HttpRequestMessage(method, path);
            if (json) request.Headers.Add("Accept", "application/json");
            return Client.SendAsync(request).Result;
        }

        public string Get(string path, bool json = false)
        {
            return Send(HttpMethod.Get, path, json).Content.ReadAsStringAsync().Result;
        }

        /// <summary>The key elements of a keys list in XML.</summary>
        public XElement[] Keys(string path)
        {
            // Only key children of the root are returned; a body that is not XML makes Parse
            // throw.
            return XDocument.Parse(Get(path)).Root.Elements(Ns + "key").ToArray();
        }

        public static string[] Ids(XElement[] keys)
        {
            // Reads each key's id attribute, giving null for a key without one.
            return keys.Select(k => (string)k.Attribute("id")).ToArray();
        }

        public void Dispose()
        {
            // Sends TERM to the host and gives it up to ten seconds to exit before the site copy
            // is deleted.
            Process.Start("kill", "-TERM " + host.Id).WaitForExit();
            host.WaitForExit(10000);
            Directory.Delete(site, true);
        }
    }
}
