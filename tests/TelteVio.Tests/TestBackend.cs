using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TelteVio.Tests
{
    /// <summary>
    /// Starts the replacement of the TelteVio server once per test process, on a free loopback port, and points
    /// TELTEVIO_BACKEND_URL at it; a module initializer, so it runs before anything reads CommonDefs.
    /// </summary>
    public static class TestBackend
    {
        public const decimal StartBalance = 20;

        public static string Url { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            var app = TelteVio.Backend.Server.Build(new[] {
                "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" }, StartBalance);
            app.StartAsync().GetAwaiter().GetResult();
            Url = app.Urls.First();
            // The app's code gets the server by name, not by address: see start.sh.
            Environment.SetEnvironmentVariable("TELTEVIO_BACKEND_URL", Url.Replace("127.0.0.1", "localhost"));
        }

        static readonly HttpClient http = new HttpClient();

        /// <summary>What the phone network would do: POST a form to a tester webhook, e.g. "/webhook/sms".</summary>
        public static async Task<string> Webhook(string path, params (string Key, string Value)[] form)
        {
            var response = await http.PostAsync(Url + path,
                new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Key, f.Value))));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
