/*
 * Runs the file sharing web site as a child process for tests. The constructor writes a host
 * configuration into a temporary tree, picks a free loopback port, starts start-site.sh through
 * bash with XDG_DATA_HOME pointing at that tree, and polls SharedFilesTreeView.aspx until it
 * answers 200. Send, Get, Post and Upload block on HttpClient and set a desktop or mobile user
 * agent per request; Fields and Upload scrape hidden inputs, the submit button, the file input and
 * the form action out of the returned HTML so a page's form can be posted back. Dispose ends the
 * process and deletes the temporary tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace FileSharingWebSite.Tests
{
    /// <summary>
    /// Starts the site with start-site.sh on a free 127.0.0.1 port, with its own host
    /// configuration (shared folder, upload folder, 1 MB limit) in a temporary folder.
    /// </summary>
    public sealed class Site : IDisposable
    {
        public const string Ssid = "DIRECT-TestHost";
        public const string Desktop = "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 TestBrowser/1.0";
        /// <summary>
        /// The mobile agent contains "Mobile"; the desktop one doesn't.
        /// </summary>
        public const string Mobile = "Mozilla/5.0 (Linux; Mobile) TestBrowser/1.0 Mobile";
        /// <summary>
        /// A new random folder for each instance, so two sites can run side by side.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "fsws-" + Guid.NewGuid().ToString("N"));
        public string Shared { get { return Path.Combine(Root, "shared"); } }
        public string Uploads { get { return Path.Combine(Root, "uploads"); } }
        public readonly HttpClient Http;
        readonly Process process;

        /// <summary>
        /// Uploads enabled by default; tests pass "no" to the internal constructor for a site with
        /// uploads disabled.
        /// </summary>
        public Site() : this("yes") { }

        internal Site(string uploadsEnabled)
        {
            // This folder lies under the path handed to the child as XDG_DATA_HOME below.
            string data = Path.Combine(Root, "xdg", "Pritebex", "DirectConnect", "data");
            Directory.CreateDirectory(data);
            Directory.CreateDirectory(Shared);
            Directory.CreateDirectory(Uploads);
            // maximumUploadLimit 1 is the 1 MB limit that Upload_OverTheLimitIsRefused exceeds by
            // one byte.
            File.WriteAllText(Path.Combine(data, "HostConfiguration.config"),
                "<configuration><appSettings>" +
                "<add key='ssidName' value='" + Ssid + "'/>" +
                "<add key='sharedfolderVirtualName' value='Shared'/>" +
                "<add key='sharedfolderPath' value='" + Shared + "'/>" +
                "<add key='uploadfilesEnabled' value='" + uploadsEnabled + "'/>" +
                "<add key='uploadFolderPath' value='" + Uploads + "'/>" +
                "<add key='maximumUploadLimit' value='1'/>" +
                "</appSettings></configuration>");

            // Binding to port 0 lets the OS choose a free port; the listener is stopped straight
            // away so the site can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var psi = new ProcessStartInfo("bash", "\"" + Path.Combine(SiteDir(), "start-site.sh") + "\" " + port)
            {
                // UseShellExecute must be false for output redirection and for
                // EnvironmentVariables to take effect.
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Root, "xdg");
            process = Process.Start(psi);
            // Empty handlers plus BeginOutputReadLine and BeginErrorReadLine keep both pipes
            // drained, so the child never blocks writing to a full buffer.
            process.OutputDataReceived += delegate { };
            process.ErrorDataReceived += delegate { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // No automatic redirects and no cookies: each request is sent and seen exactly as the
            // test builds it.
            Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false })
            {
                BaseAddress = new Uri("http://127.0.0.1:" + port + "/"),
                Timeout = TimeSpan.FromSeconds(60),
            };
            DateTime end = DateTime.Now.AddSeconds(90);
            while (true)
            {
                try
                {
                    // While the site is still starting, the connection failure surfaces from
                    // .Result as an AggregateException, which is ignored until the deadline.
                    if (Send(new HttpRequestMessage(HttpMethod.Get, "SharedFilesTreeView.aspx")).StatusCode == HttpStatusCode.OK)
                        break;
                }
                catch (AggregateException) { }
                if (process.HasExited || DateTime.Now > end)
                {
                    // Disposed here because a throwing constructor returns no object, so no caller
                    // could dispose it.
                    Dispose();
                    throw new Exception("site did not start");
                }
                Thread.Sleep(500);
            }
        }

        static string SiteDir()
        {
            // Walks up from the test binaries until a FileSharingWebSite folder holding
            // start-site.sh is found.
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                string s = Path.Combine(d.FullName, "FileSharingWebSite");
                if (File.Exists(Path.Combine(s, "start-site.sh")))
                    return s;
            }
            throw new DirectoryNotFoundException("FileSharingWebSite");
        }

        public HttpResponseMessage Send(HttpRequestMessage req, string userAgent = Desktop)
        {
            // The agent is set on each request rather than on Http's defaults, so every call can
            // choose desktop or mobile.
            req.Headers.TryAddWithoutValidation("User-Agent", userAgent);
            return Http.SendAsync(req).Result;
        }

        public string Get(string url, string userAgent = Desktop)
        {
            return Text(Send(new HttpRequestMessage(HttpMethod.Get, url), userAgent));
        }

        /// <summary>The hidden form fields of a page, to post back to it.</summary>
        public static Dictionary<string, string> Fields(string html)
        {
            var fields = new Dictionary<string, string>();
            // Matches only inputs whose attributes are in the order type, name, id, value; values
            // are HTML-decoded because the page encodes them, and a repeated name keeps its last
            // value.
            foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
                fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            return fields;
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public HttpResponseMessage Post(string url, Dictionary<string, string> fields)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(fields) });
        }

        /// <summary>Posts the page's upload form (from formFrom when given) with one file of the given size.</summary>
        public string Upload(string page, string fileName, int size, string userAgent = Desktop, Site formFrom = null)
        {
            // formFrom lets a test post a form taken from another site, as the disabled-upload
            // test does to get a file input.
            string html = (formFrom ?? this).Get(page, userAgent);
            var form = new MultipartFormDataContent();
            foreach (var f in Fields(html))
                form.Add(new StringContent(f.Value), f.Key);
            // The first submit button's name and value are sent, as a browser would when that
            // button is clicked.
            Match button = Regex.Match(html, "<input type=\"submit\" name=\"([^\"]+)\" value=\"([^\"]*)\"");
            form.Add(new StringContent(button.Groups[2].Value), button.Groups[1].Value);
            string input = Regex.Match(html, "<input type=\"file\" name=\"([^\"]+)\"").Groups[1].Value;
            // The file holds size zero bytes.
            form.Add(new ByteArrayContent(new byte[size]), input, fileName);
            string action = Regex.Match(html, "<form method=\"post\" action=\"([^\"]+)\"").Groups[1].Value;
            // The leading slash is trimmed so the action resolves against BaseAddress.
            var req = new HttpRequestMessage(HttpMethod.Post, action.TrimStart('/')) { Content = form };
            return Text(Send(req, userAgent));
        }

        public void Dispose()
        {
            try
            {
                // Sends SIGTERM first, waits up to 15 s, then kills the process.
                if (!process.HasExited)
                {
                    Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                    if (!process.WaitForExit(15000))
                        process.Kill();
                }
            }
            finally
            {
                Http.Dispose();
                // An IOException while deleting the temporary tree is ignored.
                try { Directory.Delete(Root, true); } catch (IOException) { }
            }
        }
    }
}
