/*
 * Drives the app as a person would, through the host's Phone, while a private copy of the API
 * replacement serves it. Each action finds a numbered element on the rendered screen by its
 * caption, runs the matching text command and returns the new screen. The constructor starts the
 * server, points the app at it, captures console output and clears stored sign-in settings before
 * starting the phone. Dispose restores the console and synchronization context and stops the
 * server. Tests run one at a time because the API URL, the settings and Console.Out are shared by
 * the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using BelbeVo.Host;
using BelbeVo.Models;
using BelbeVo.Repository;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelbeVo.Tests
{
    /// <summary>
    /// A user with the app started through the host's platform part, against a fresh API
    /// replacement on a free loopback port; the stand-ins' lines (speech, vibration, browser) are
    /// kept in Said.
    /// </summary>
    public sealed class User : IDisposable
    {
        static User()
        {
            // Runs once before the first User is made, so anything the app keeps under the XDG
            // data directory goes to a fresh temporary folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("belbevo-tests").FullName);
        }

        readonly WebApplication _api;
        readonly TextWriter _console = Console.Out;
        readonly StringWriter _said = new StringWriter();
        /// <summary>
        /// Restored in Dispose in case running the app leaves a different context on this thread.
        /// </summary>
        readonly SynchronizationContext _context = SynchronizationContext.Current;

        public User()
        {
            // Port 0 lets the operating system choose a free port, so the real address is only
            // known from Urls after StartAsync.
            _api = SolsatecApi.Api.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            _api.StartAsync().GetAwaiter().GetResult();
            // The app builds request URLs by appending to this base, which is why a trailing slash
            // is added, as the host's Program does.
            ApiUrl = _api.Urls.First() + "/";
            Base.SolsatecMobileApiUrl = ApiUrl;
            Console.SetOut(_said);
            // Cleared so that a token or name stored by an earlier test does not start this one
            // signed in.
            Settings.AccessToken = "";
            Settings.Username = "";
            Settings.Email = "";
            Phone = new Phone { SettleTimeout = TimeSpan.FromSeconds(20) };
            Phone.Start();
        }

        public Phone Phone { get; }

        public string ApiUrl { get; }

        public string Said => _said.ToString();

        public string Screen => Phone.Screen();

        public string Tap(string caption) => Act("tap", caption, null);

        public string Type(string caption, string text) => Act("type", caption, text);

        public string Pick(string caption, string item) => Act("pick", caption, item);

        public string Back()
        {
            Assert.Null(Phone.Run("back"));
            return Screen;
        }

        public string Scan(string text)
        {
            Assert.Null(Phone.Run("scan " + text));
            return Screen;
        }

        /// <summary>
        /// Finds the numbered element whose line holds the caption on the current screen, and acts on it.
        /// </summary>
        string Act(string verb, string caption, string text)
        {
            // The first line with a [N] marker and the caption wins, e.g. "  [3] Email: x" for
            // caption "Email:" gives number 3, so captions must be specific enough to skip earlier
            // matches.
            var line = Screen.Split('\n').FirstOrDefault(l => Regex.IsMatch(l, @"^\s+\[\d+\]") && l.Contains(caption));
            Assert.True(line != null, $"no '{caption}' on the screen:\n{Screen}");
            var number = Regex.Match(line, @"\[(\d+)\]").Groups[1].Value;
            // Run returns null on success and an error text otherwise, which fails the test here.
            Assert.Null(Phone.Run(text == null ? $"{verb} {number}" : $"{verb} {number} {text}"));
            return Screen;
        }

        public string SignIn(string tile, string name, string password)
        {
            Tap(tile);
            // Institution tiles ask for a username, and the others ask for an email.
            Type(tile.StartsWith("INSTITUTION") ? "Username:" : "Email:", name);
            Type("Password:", password);
            return Tap("(Log in)");
        }

        public string CheckResult(string number, string type, string year)
        {
            Type("Candidate Number:", number);
            Pick("Select Exam Type:", type);
            Pick("Select Exam Year:", year);
            return Tap("(Verify Result)");
        }

        /// <summary>
        /// The server goes down: the app's calls find nothing listening. Stopped off the UI
        /// context, which nothing runs while this waits.
        /// </summary>
        public void StopServer()
        {
            System.Threading.Tasks.Task.Run(() => _api.StopAsync()).GetAwaiter().GetResult();
        }

        public string Get(string path)
        {
            return new HttpClient().GetStringAsync(ApiUrl + path).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            SynchronizationContext.SetSynchronizationContext(_context);
            // Stopped last, after the console and context are back, so output from shutdown does
            // not land in Said.
            _api.StopAsync().GetAwaiter().GetResult();
        }
    }
}
