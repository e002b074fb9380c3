/*
 * Integration tests drive the running API through the Api helper. They check the home and error
 * pages, provider sign-up and sign-in, and access-token checks on the games list. Sign-up and
 * sign-in use user names from Api.Unique. The expiry test writes directly to the my_authtoken
 * table over MySQL to move a token's expiry into the past.
 */
using System.Text.Json;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using Xunit;

namespace ELGGAPI.Tests
{
    public class ProviderTests
    {
        [Fact]
        public async Task HomePageRendersTheHomeView()
        {
            Assert.Contains("<h1>ELGGAPI</h1>", await Api.Text(""));
        }

        [Fact]
        public async Task ErrorsAnswersThroughErrorsController()
        {
            Assert.Contains("ELGGAPI.Models.Response", await Api.Text("Errors"));
        }

        [Fact]
        public async Task ProviderSignUpGivesIdThenDuplicatedUserNameAndNoTokenFail()
        {
            var provider = new { name = "Games Ltd", email = "g@example.org", username = Api.Unique("games"), password = "pw" };
            // Sign-up is authorized with the SecretToken setting rather than a provider token, and
            // the returned id must be positive.
            var added = await Api.Post("api/Provider/PostAddGameProvider", Api.Setting("SecretToken"), provider);
            Assert.True(added.Data().GetProperty("id").GetInt32() > 0);

            // Resending the same user name with a provider token must give the duplicate message,
            // not the invalid-token one, so this token is accepted.
            var again = await Api.Post("api/Provider/PostAddGameProvider", await Api.ProviderToken(), provider);
            Assert.Equal("User name duplicated.", again.Message());

            // A null token must give the invalid-token message.
            var noToken = await Api.Post("api/Provider/PostAddGameProvider", null, provider);
            Assert.Equal("Token is invalid", noToken.Message());
        }

        [Fact]
        public async Task ProviderSignInGivesTokenAndWrongPasswordFails()
        {
            string username = Api.Unique("signin");
            await Api.Post("api/Provider/PostAddGameProvider", Api.Setting("SecretToken"),
                new { name = "Sign In", email = "s@example.org", username, password = "right" });

            var auth = await Api.Get($"api/Provider/GetAuthenticate?username={username}&password=right");
            Assert.Equal(username, auth.Data().GetProperty("username").GetString());
            // The access token must be exactly 64 characters long.
            Assert.Equal(64, auth.Data().GetProperty("access_token").GetString().Length);

            var wrong = await Api.Get($"api/Provider/GetAuthenticate?username={username}&password=wrong");
            // A wrong password must return data as JSON null rather than leave it out.
            Assert.Equal(JsonValueKind.Null, wrong.Data().ValueKind);
            Assert.Equal("Authentication failed", wrong.Message());
        }

        [Fact]
        public async Task TokenIsAcceptedUntilItExpiresAndUnknownIsInvalid()
        {
            string token = await Api.ProviderToken();
            var games = await Api.Get($"api/Games/GetGameList?access_token={token}");
            // A valid token must leave the message null and return the games as a JSON array.
            Assert.Null(games.Message());
            Assert.Equal(JsonValueKind.Array, games.Data().ValueKind);

            Assert.Equal("Token is invalid", (await Api.Get("api/Games/GetGameList?access_token=unknown")).Message());

            using (var conn = new MySqlConnection(Api.ConnectionString))
            {
                conn.Open();
                // Setting expires to one second before NOW() must make the same token invalid on
                // the next request.
                var cmd = new MySqlCommand("UPDATE my_authtoken SET expires = NOW() - INTERVAL 1 SECOND WHERE token = @token", conn);
                cmd.Parameters.AddWithValue("@token", token);
                cmd.ExecuteNonQuery();
            }
            Assert.Equal("Token is invalid", (await Api.Get($"api/Games/GetGameList?access_token={token}")).Message());
        }
    }
}
