/*
 * Runs the site once for all tests of a class. It finds start.sh by walking up from the test
 * binaries, launches it on two free ports, reads the printed address, and polls that address until
 * the page answers. Browser fetches the address and replays post-backs by scraping form fields
 * from the last HTML it received. Dispose ends the script's process by its id.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GoogleSearch.Tests
{
    // Starts the site with the README's start command on free ports, and stops it by its process id.
    public class SiteFixture : IDisposable
    {
        readonly Process process;

        // The page's address as the start command prints it, for the user zhangsan.
        public string Address { get; private set; }

        public SiteFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one directory per pass and stops at the first ancestor that contains
            // start.sh.
            while (!File.Exists(Path.Combine(root, "start.sh")))
            {
                // The trailing slash is trimmed so GetDirectoryName returns the parent rather than
                // the same directory.
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(root, "start.sh"));
            start.UseShellExecute = false;
            // Output is redirected so the line starting with "Open " can be read below.
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["PORT"] = FreePort();
            start.EnvironmentVariables["FCGI_PORT"] = FreePort();
            process = Process.Start(start);
            string line;
            // Lines before the first one starting with "Open " are discarded; if output ends
            // first, line is null and Substring below throws.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("Open "))
            {
            }
            Address = line.Substring("Open ".Length);
            // Retries every 500 ms for up to 121 attempts, about a minute, and rethrows the last
            // WebException if the site never answers.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new Browser(Address);
                    return;
                }
                catch (WebException)
                {
                    if (tries == 120) throw;
                    Thread.Sleep(500);
                }
            }
        }

        static string FreePort()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the site can
            // bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        public void Dispose()
        {
            // kill sends the default terminate signal, and the fixture then waits up to 10 seconds
            // for the process to exit.
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit(10000);
        }
    }

    // Opens the page and posts it back as a browser does: its hidden fields, text boxes and selected options.
    public class Browser
    {
        readonly string url;

        public string Html { get; private set; }

        public Browser(string url)
        {
            this.url = url;
            Html = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(url);
        }

        public string Post(params string[] namesAndValues)
        {
            NameValueCollection form = new NameValueCollection();
            // Hidden and text inputs become form fields, and a missing value attribute gives an
            // empty value; values are HTML-decoded because the markup encodes them.
            foreach (Match input in Regex.Matches(Html, "<input type=\"(?:hidden|text)\" name=\"([^\"]*)\"[^>]*?(?: value=\"([^\"]*)\")? />"))
            {
                form[input.Groups[1].Value] = WebUtility.HtmlDecode(input.Groups[2].Value);
            }
            foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
            {
                // A select posts its selected option, or its first option when none is marked, as
                // a browser does.
                Match option = Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                form[select.Groups[1].Value] = WebUtility.HtmlDecode((option.Success ? option : Regex.Match(select.Value, "<option value=\"([^\"]*)\"")).Groups[1].Value);
            }
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                // The caller's pairs are applied last, so they override scraped fields.
                form[namesAndValues[i]] = namesAndValues[i + 1];
            }
            // The response replaces Html, so the next Post scrapes the new hidden fields.
            Html = Encoding.UTF8.GetString(new WebClient().UploadValues(url, form));
            return Html;
        }
    }
}
