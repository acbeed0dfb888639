// Stand-in for the game's web server and itch.io's version endpoint: a minimal API on 127.0.0.1
// answering from a JSON data file (see data.json).
// Usage: GameServer [data.json [port]] (relative paths from stubs/GameServer under `dotnet run`);
// the port may also come from GAMESERVER_PORT (default 5080).
using System.Text.Json.Nodes;

string dataPath = args.Length > 0 ? args[0] : "data.json";
string port = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "5080";
JsonObject data = JsonNode.Parse(File.ReadAllText(dataPath)).AsObject();
JsonArray users = data["users"].AsArray();
JsonArray matches = data["matches"].AsArray();
Dictionary<int, int> signUps = new();

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
app.Urls.Add("http://127.0.0.1:" + port);

JsonNode FindUser(int id) => users.FirstOrDefault(u => (int)u["id"] == id);

// Steam login: a Steam id seen for the first time gets a new user.
app.MapPost("/api/steam/login", async (HttpRequest req) => {
	var form = await req.ReadFormAsync();
	lock (data) {
		JsonNode user = users.FirstOrDefault(u => (string)u["steam_id"] == form["steam_id"]);
		if (user == null) {
			user = new JsonObject { ["id"] = users.Select(u => (int)u["id"]).DefaultIfEmpty(0).Max() + 1, ["steam_id"] = (string)form["steam_id"], ["name"] = (string)form["name"] };
			users.Add(user);
		}
		return Results.Json(new { success = true, user_id = (int)user["id"], poll_game = (int)data["poll_game"] });
	}
});

// A user's matches, each with the opponent's Steam id; an unknown user is sent to the login page.
app.MapGet("/api/users/{id:int}/matches", (int id) => {
	lock (data) {
		if (FindUser(id) == null) {
			return Results.Redirect("/login");
		}
		var list = matches.Where(m => m["players"].AsArray().Any(p => (int)p == id)).Select(m => {
			JsonObject match = m.DeepClone().AsObject();
			JsonNode opponent = m["players"].AsArray().FirstOrDefault(p => (int)p != id);
			match.Remove("players");
			match["opponent_steam_id"] = opponent == null ? "" : (string)FindUser((int)opponent)["steam_id"];
			return (JsonNode)match;
		});
		return Results.Json(new JsonObject { ["matches"] = new JsonArray(list.ToArray()) });
	}
});

app.MapPost("/api/steam/notifications", async (HttpRequest req) => {
	int id = int.Parse((string)(await req.ReadFormAsync())["user_id"]);
	lock (data) {
		if (FindUser(id) == null) {
			return Results.Redirect("/login");
		}
		signUps[id] = signUps.GetValueOrDefault(id) + 1;
		return Results.Json(new { success = true });
	}
});

app.MapGet("/api/steam/notifications/{id:int}", (int id) => {
	lock (data) {
		return Results.Json(new { sign_ups = signUps.GetValueOrDefault(id) });
	}
});

app.MapGet("/api/1/x/wharf/latest", () => Results.Json(new { latest = (string)data["latest"] }));

app.Run();
