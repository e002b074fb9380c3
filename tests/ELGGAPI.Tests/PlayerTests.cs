/*
 * Integration tests for the player endpoints: adding and registering players, sign-in, lists,
 * online status, profile images, groups and contacts. Each test takes a fresh provider token.
 * Tests that need players first register portal users 1 and 2 through TokenWithPlayers. The
 * asserts fix exact ids, usernames, orders and Messages, so they depend on the seeded users named
 * below and on each endpoint's row order.
 */
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace ELGGAPI.Tests
{
    /// <summary>
    /// Over the portal stand-in's seeded users: alice (1, active now, friend of bob), bob (2),
    /// carol (3) and dave (4, never registered as a player).
    /// </summary>
    public class PlayerTests
    {
        /// <summary>
        /// A provider's token, with alice and bob registered as players.
        /// </summary>
        static async Task<string> TokenWithPlayers()
        {
            // Registration repeats in every test that calls this, and its answer is ignored; only
            // the players existing afterwards matters.
            string token = await Api.ProviderToken();
            await Api.Post("api/Player/PostRegisterAsPlayer", token, new { id = 1 });
            await Api.Post("api/Player/PostRegisterAsPlayer", token, new { id = 2 });
            return token;
        }

        /// <summary>
        /// Single throws unless exactly one entry has the id, so a bare call asserts the player is
        /// listed once.
        /// </summary>
        static JsonElement Player(JsonElement list, int id) =>
            list.Data().EnumerateArray().Single(p => p.GetProperty("id").GetInt32() == id);

        [Fact]
        public async Task AddPlayerWithProfileOptionsThenDuplicatedUserName()
        {
            string token = await Api.ProviderToken();
            // The same object is posted twice, so the second post reuses the username and must hit
            // the duplicate check.
            var player = new
            {
                name = "Erin", username = Api.Unique("erin"), email = "e@example.org", password = "pw", active = true,
                profileoptions = new[]
                {
                    new { profilekey = "location", profilevalue = "Porto & <Gaia>", profileaccess = "2" },
                    new { profilekey = "twitter", profilevalue = "@erin", profileaccess = "1" }
                }
            };
            int id = (await Api.Post("api/Player/PostAddGamePlayer", token, player)).Data().GetProperty("id").GetInt32();

            var info = await Api.Get($"api/Player/GetPlayerInfo?playerid={id}&access_token={token}");
            var options = info.Data().GetProperty("profileoptions").EnumerateArray()
                .Select(o => o.GetProperty("profilekey").GetString() + "=" + o.GetProperty("profilevalue").GetString()
                    + "/" + o.GetProperty("profileaccess").GetString());
            // The value with & and angle brackets must round-trip unchanged, and the options keep
            // the order they were sent in.
            Assert.Equal(new[] { "location=Porto & <Gaia>/2", "twitter=@erin/1" }, options);

            var again = await Api.Post("api/Player/PostAddGamePlayer", token, player);
            Assert.Equal("User name duplicated.", again.Message());
        }

        [Fact]
        public async Task RegisterPortalUserAsPlayerAndUnknownIdIsInvalid()
        {
            string token = await Api.ProviderToken();
            var registered = await Api.Post("api/Player/PostRegisterAsPlayer", token, new { id = 3 });
            // Registering returns the portal user's own id, 3 here, and the player then appears
            // once in the list.
            Assert.Equal(3, registered.Data().GetProperty("id").GetInt32());
            Player(await Api.Get($"api/Player/GetPlayerlist?access_token={token}"), 3);

            // An id with no portal user, 9999, gives the invalid message instead of an id.
            var unknown = await Api.Post("api/Player/PostRegisterAsPlayer", token, new { id = 9999 });
            Assert.Equal("Player id is invalid", unknown.Message());
        }

        [Fact]
        public async Task PlayerSignInGivesTokenAndWrongPasswordFails()
        {
            // The token is discarded; the call only makes sure alice and bob are registered
            // players before signing in.
            await TokenWithPlayers();
            var auth = await Api.Get("api/Player/GetAuthenticate?username=alice&password=alicepass");
            Assert.Equal(1, auth.Data().GetProperty("id").GetInt32());

            var wrong = await Api.Get("api/Player/GetAuthenticate?username=alice&password=bobpass");
            Assert.Equal("Authentication failed", wrong.Message());
            // dave has no player record and is refused with the same message as a wrong password.
            var notPlayer = await Api.Get("api/Player/GetAuthenticate?username=dave&password=davepass");
            Assert.Equal("Authentication failed", notPlayer.Message());
        }

        [Fact]
        public async Task PlayerListAndPortalUsersNotYetPlayers()
        {
            string token = await TokenWithPlayers();
            var alice = Player(await Api.Get($"api/Player/GetPlayerlist?access_token={token}"), 1);
            // The photo is a full URL with alice's guid and size=large, compared as one exact
            // string.
            Assert.Equal("http://127.0.0.1:8080/mod/profile/icondirect.php?joindate=1560000000&guid=1&size=large",
                alice.GetProperty("photo").GetString());
            Assert.Equal(new[] { "briefdescription", "location" },
                alice.GetProperty("profileoptions").EnumerateArray().Select(o => o.GetProperty("profilekey").GetString()));

            var portal = await Api.Get($"api/Player/GetPortalUsers?access_token={token}");
            Assert.Equal("dave", Player(portal, 4).GetProperty("username").GetString());
            // The portal user list includes dave but not alice, who was registered as a player
            // above.
            Assert.DoesNotContain(portal.Data().EnumerateArray(), p => p.GetProperty("id").GetInt32() == 1);
        }

        [Fact]
        public async Task PlayerInfoByIdAndByToken()
        {
            string token = await TokenWithPlayers();
            var byId = await Api.Get($"api/Player/GetPlayerInfo?playerid=2&access_token={token}");
            Assert.Equal("bob", byId.Data().GetProperty("username").GetString());

            string playerToken = (await Api.Get("api/Player/GetAuthenticate?username=bob&password=bobpass"))
                .Data().GetProperty("access_token").GetString();
            // The player's own token, from signing in as bob, identifies him without a playerid.
            var byToken = await Api.Get($"api/Player/GetPlayerInfoByToken?access_token={playerToken}");
            Assert.Equal(2, byToken.Data().GetProperty("id").GetInt32());
        }

        [Fact]
        public async Task OnlineStatusWithAndWithoutFilters()
        {
            string token = await TokenWithPlayers();
            // Keeps only ids 1 and 2, so users added by other tests cannot change the arrays; note
            // the field name onlinstatus.
            async Task<string[]> Status(string query) =>
                (await Api.Get($"api/Player/GetOnlineStatus?{query}&access_token={token}")).Data().EnumerateArray()
                    .Where(p => p.GetProperty("id").GetInt32() <= 2)
                    .Select(p => p.GetProperty("username").GetString() + ":" + p.GetProperty("onlinstatus").GetString()).ToArray();

            Assert.Equal(new[] { "alice:1", "bob:0" }, await Status("playerid=&status=&showfriends="));
            Assert.Equal(new[] { "alice:1" }, await Status("playerid=&status=1&showfriends="));
            Assert.Equal(new[] { "bob:0" }, await Status("playerid=&status=0&showfriends="));
            // playerid=1 alone returns alice herself, while adding showfriends=1 returns her
            // friend bob instead.
            Assert.Equal(new[] { "alice:1" }, await Status("playerid=1&status=&showfriends="));
            Assert.Equal(new[] { "bob:0" }, await Status("playerid=1&status=&showfriends=1"));
        }

        [Fact]
        public async Task ProfileImagesAsUrlsAndAsBase64AndNonNumericIdIsInvalid()
        {
            string token = await Api.ProviderToken();
            var urls = await Api.Get($"api/Player/GetProfileImages?playerid=1&access_token={token}");
            // Six image types in this fixed order, so index 5 below is topbar.
            Assert.Equal(new[] { "large", "medium", "small", "tiny", "master", "topbar" },
                urls.Data().EnumerateArray().Select(i => i.GetProperty("imagetype").GetString()));
            Assert.EndsWith("guid=1&size=topbar", urls.Data()[5].GetProperty("image").GetString());

            // The stand-in streams the icons in chunks, with no Content-Length.
            var binary = await Api.Get($"api/Player/GetProfileImagesBinary?playerid=1&access_token={token}");
            // Every entry's image must be base64 text starting with the same leading characters.
            Assert.All(binary.Data().EnumerateArray(), i => Assert.StartsWith("iVBORw0KGgo", i.GetProperty("image").GetString()));

            var bad = await Api.Get($"api/Player/GetProfileImagesBinary?playerid=one&access_token={token}");
            // A non-numeric playerid gives an invalid message instead of images.
            Assert.Equal("PlayerId is invalid", bad.Message());
        }

        [Fact]
        public async Task AllGroups()
        {
            string token = await Api.ProviderToken();
            var groups = await Api.Get($"api/Player/GetAllGroup?access_token={token}");
            // Groups come back as exactly these two, by id and name, in this order.
            Assert.Equal(new[] { "101:Chess club", "102:Runners" }, groups.Data().EnumerateArray()
                .Select(g => g.GetProperty("id").GetInt32() + ":" + g.GetProperty("name").GetString()));
        }

        [Fact]
        public async Task AddContactThenUpdateItById()
        {
            string token = await Api.ProviderToken();
            int id = (await Api.Post("api/Player/PostAddContact", token, new { elggentityid = 1, contactname = "Zoe", phone1 = "123" }))
                .Data().GetProperty("id").GetInt32();
            // A contact with only a name still gets its own new id.
            int other = (await Api.Post("api/Player/PostAddContact", token, new { contactname = "Yan" }))
                .Data().GetProperty("id").GetInt32();
            Assert.NotEqual(id, other);

            // Passing contactid turns the same post into an update of that contact, which returns
            // the same id.
            var updated = await Api.Post("api/Player/PostAddContact", token, new { contactid = id, elggentityid = 1, contactname = "Zoe Z" });
            Assert.Equal(id, updated.Data().GetProperty("id").GetInt32());
        }
    }
}
