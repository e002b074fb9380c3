/*
 * Integration tests for games, game instances, metrics and interested games, each starting from a
 * freshly signed-up provider token. Two helpers post a game or an instance and pull the new id or
 * guid out of Data. The tests assert both successful Data and exact error Message strings. Unique
 * names, and player ids derived from the new game id, keep repeated runs from seeing each other's
 * rows.
 */
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace ELGGAPI.Tests
{
    public class GamesTests
    {
        static async Task<int> AddGame(string token, string name) =>
            (await Api.Post("api/Games/PostAddGame", token, new { name, description = "A game", url = "http://games.example/" + name }))
                .Data().GetProperty("id").GetInt32();

        static async Task<string> AddInstance(string token, int gameid, int playerid, string parameters) =>
            (await Api.Post("api/GameInstance/PostManageGameInstance", token, new { gameid, playerid, parameters }))
                .Data().GetProperty("guid").GetString();

        [Fact]
        public async Task AddListAndPlayGamesAndInvalidGameId()
        {
            string token = await Api.ProviderToken();
            int chess = await AddGame(token, Api.Unique("chess"));
            int go = await AddGame(token, Api.Unique("go"));
            var list = (await Api.Get($"api/Games/GetGameList?access_token={token}")).Data().EnumerateArray().ToList();
            Assert.Contains(list, g => g.GetProperty("id").GetInt32() == chess);
            // Single both asserts that the go game is listed exactly once and fetches it;
            // provider_id was never sent, yet the list must show a positive one.
            int provider = list.Single(g => g.GetProperty("id").GetInt32() == go).GetProperty("provider_id").GetInt32();
            Assert.True(provider > 0);

            var play = await Api.Get($"api/Games/GetPalyGame?gameid={go}&access_token={token}");
            Assert.StartsWith("http://games.example/go", play.Data().GetProperty("text").GetString());
            // Zero and a non-numeric id both give this message. An id with no game gives a null
            // Data instead, which fits PlayGame returning null when no row comes back.
            Assert.Equal("Invalid game id", (await Api.Get($"api/Games/GetPalyGame?gameid=0&access_token={token}")).Message());
            Assert.Equal("Invalid game id", (await Api.Get($"api/Games/GetPalyGame?gameid=x&access_token={token}")).Message());
            Assert.Equal(JsonValueKind.Null, (await Api.Get($"api/Games/GetPalyGame?gameid=99999&access_token={token}")).Data().ValueKind);
        }

        [Fact]
        public async Task ManageGameInstanceAddsThenUpdatesAndUnknownGameIsInvalid()
        {
            string token = await Api.ProviderToken();
            int game = await AddGame(token, "cards");
            string guid = await AddInstance(token, game, 1, "level=1");
            // 36 characters is the hyphenated guid form: 32 hex digits and four hyphens.
            Assert.Equal(36, guid.Length);

            // Sending the same guid back must update, not insert: the guid is unchanged, and a
            // fetch with action=1 shows the new parameters.
            var updated = await Api.Post("api/GameInstance/PostManageGameInstance", token, new { guid, gameid = game, playerid = 1, parameters = "level=2" });
            Assert.Equal(guid, updated.Data().GetProperty("guid").GetString());
            var got = await Api.Get($"api/GameInstance/GetGameInstance?gameinstanceid={guid}&action=1&palyerid=&access_token={token}");
            Assert.Equal("level=2", got.Data().EnumerateArray().Single().GetProperty("parameters").GetString());

            var unknown = await Api.Post("api/GameInstance/PostManageGameInstance", token, new { gameid = 99999, playerid = 1 });
            // Note the capital G: this message differs in case from the play check's "Invalid game
            // id", and both asserts compare exactly.
            Assert.Equal("Invalid Game id", unknown.Message());
        }

        [Fact]
        public async Task GetGameInstancesByGuidByPlayerAndParametersOnlyWithAction1()
        {
            string token = await Api.ProviderToken();
            int game = await AddGame(token, "dice");
            // Player ids are offset by the new game id, so game 7 gives players 100007 and 200007,
            // and the by-player query finds exactly one instance.
            string mine = await AddInstance(token, game, 100000 + game, "a=1");
            string other = await AddInstance(token, game, 200000 + game, "b=2");

            var byPlayer = await Api.Get($"api/GameInstance/GetGameInstance?gameinstanceid=&action=&palyerid={100000 + game}&access_token={token}");
            var instance = byPlayer.Data().EnumerateArray().Single();
            Assert.Equal(mine, instance.GetProperty("guid").GetString());
            // Without action=1, parameters come back as JSON null, matching GetGameInstanceList
            // leaving them unset.
            Assert.Equal(JsonValueKind.Null, instance.GetProperty("parameters").ValueKind);

            var byGuid = await Api.Get($"api/GameInstance/GetGameInstance?gameinstanceid={other}&action=1&palyerid=&access_token={token}");
            Assert.Equal("b=2", byGuid.Data().EnumerateArray().Single().GetProperty("parameters").GetString());
        }

        [Fact]
        public async Task DeleteGameInstanceAndAgainIsInvalid()
        {
            string token = await Api.ProviderToken();
            string guid = await AddInstance(token, await AddGame(token, "darts"), 1, "x");
            var deleted = await Api.Post("api/GameInstance/PostDeleteGameInstance", token, new { guid });
            Assert.Equal(guid, deleted.Data().GetProperty("guid").GetString());

            // Deleting the same guid a second time fails with the instance message.
            var again = await Api.Post("api/GameInstance/PostDeleteGameInstance", token, new { guid });
            Assert.Equal("Invalid Game id", again.Message());
        }

        [Fact]
        public async Task AddAndReadMetricsThenDuplicateAndMissingGameId()
        {
            string token = await Api.ProviderToken();
            int game = await AddGame(token, "snake");
            var added = await Api.Post("api/Player/PostAddMetrics", token, new { playerid = 1, gameid = game, gamemetrics = "score=10" });
            Assert.Equal(1, added.Data().GetProperty("id").GetInt32());
            await Api.Post("api/Player/PostAddMetrics", token, new { playerid = 1, gameid = game, gamemetrics = "score=20" });

            var read = await Api.Get($"api/Player/GetMetrics?playerid=1&gameid={game}&access_token={token}");
            // The read returns score=20, the second value added, yet re-adding score=10 below is
            // still refused as a duplicate.
            Assert.Equal("score=20", read.Data().GetProperty("gamemetrics").GetString());

            var duplicate = await Api.Post("api/Player/PostAddMetrics", token, new { playerid = 1, gameid = game, gamemetrics = "score=10" });
            Assert.Equal("Unable to add duplicate metrics.", duplicate.Message());
            // Leaving gameid out gives a separate message.
            var noGame = await Api.Post("api/Player/PostAddMetrics", token, new { playerid = 1, gamemetrics = "score=30" });
            Assert.Equal("Invalid GameId.", noGame.Message());
        }

        [Fact]
        public async Task InterestedGameAndUnknownGameOrPlayerFails()
        {
            string token = await Api.ProviderToken();
            // Registers portal user 1 first so the link below has a known player; player 4 is
            // never registered and must fail.
            await Api.Post("api/Player/PostRegisterAsPlayer", token, new { id = 1 });
            int game = await AddGame(token, "tetris");
            var linked = await Api.Post("api/Player/PostInterestedgame", token, new { playerid = 1, gameid = game });
            Assert.Equal(1, linked.Data().GetProperty("id").GetInt32());

            var unknownGame = await Api.Post("api/Player/PostInterestedgame", token, new { playerid = 1, gameid = 99999 });
            Assert.Equal("Unable to add interested game.", unknownGame.Message());
            var unknownPlayer = await Api.Post("api/Player/PostInterestedgame", token, new { playerid = 4, gameid = game });
            Assert.Equal("Unable to add interested game.", unknownPlayer.Message());
        }
    }
}
