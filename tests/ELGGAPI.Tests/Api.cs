/*
 * Shared HTTP helper for the integration tests. One static HttpClient sends GET and POST requests
 * to the running API, and every answer body is parsed into a JsonElement whatever its status code,
 * so error Messages can be asserted. Web.config is loaded once by climbing directories, so tests
 * can read its settings. ProviderToken chains a sign-up and a sign-in to hand each test a fresh
 * provider token.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ELGGAPI.Tests
{
    /// <summary>
    /// Sends requests to the started program (ELGGAPI_URL, set by run.sh) and reads src/Web.config.
    /// </summary>
    static class Api
    {
        static readonly HttpClient Http = new HttpClient
        {
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("ELGGAPI_URL") ?? "http://127.0.0.1:8080/"),
            Timeout = TimeSpan.FromMinutes(2)
        };

        static readonly XDocument WebConfig = XDocument.Load(FindWebConfig(AppContext.BaseDirectory));

        static string FindWebConfig(string dir)
        {
            string path = Path.Combine(dir, "src", "Web.config");
            // Climbs one directory per call. TrimEnd is needed because GetDirectoryName of a path
            // ending in '/' returns that same directory; for example,
            // /repo/tests/bin/Debug/net8.0/ becomes /repo/tests/bin/Debug. If no ancestor holds
            // src/Web.config, the climb reaches the root and throws.
            return File.Exists(path) ? path : FindWebConfig(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        /// <summary>
        /// First throws if no add element has that key, so a missing setting fails the test at
        /// once.
        /// </summary>
        public static string Setting(string key) =>
            WebConfig.Descendants("add").First(e => (string)e.Attribute("key") == key).Attribute("value").Value;

        public static string ConnectionString =>
            WebConfig.Descendants("add").First(e => (string)e.Attribute("name") == "ELGGAPI").Attribute("connectionString").Value;

        public static Task<string> Text(string path) => Http.GetStringAsync(path);

        public static async Task<JsonElement> Get(string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            request.Headers.Add("Accept", "application/json");
            var response = await Http.SendAsync(request);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        public static async Task<JsonElement> Post(string path, string token, object data)
        {
            // The anonymous body has the same two members as Request<T>: access_token and Data.
            var response = await Http.PostAsJsonAsync(path, new { access_token = token, Data = data });
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        public static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Signs a new provider up with Web.config's SecretToken and signs it in: its token.
        /// </summary>
        public static async Task<string> ProviderToken()
        {
            string username = Unique("prov");
            await Post("api/Provider/PostAddGameProvider", Setting("SecretToken"),
                new { name = "Provider", email = "p@example.org", username, password = "pw" });
            var auth = await Get($"api/Provider/GetAuthenticate?username={username}&password=pw");
            return auth.GetProperty("Data").GetProperty("access_token").GetString();
        }

        public static string Message(this JsonElement response) => response.GetProperty("Message").GetString();

        public static JsonElement Data(this JsonElement response) => response.GetProperty("Data");
    }
}
