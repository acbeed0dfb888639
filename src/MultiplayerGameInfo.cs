/// <summary>
/// One of the user's online matches, as the game server lists it.
/// </summary>
public class MultiplayerGameInfo : IJSONEntity {

	public enum Status {Open, Active, Ended}

	public enum ExistingGameMode {MyTurn, TheirTurn, Completed}

	public int id;
	public int turnId;
	public Status status;
	public string password;
	public long lastEdited;
	public string opponentSteamId;
	public GameSettings settings;

	public bool IsMyTurn() {
		// Compares turnId with the logged-in user's id, so turnId holds the id of the user whose
		// move it is.
		return turnId == DoomstarUser.me.id;
	}

	public void PreloadAssets() {
		// The Length check needs opponentSteamId to be non-null; an empty id skips the preload, as
		// does a non-Steam login.
		if (DoomstarUser.me.IsSteamUser() && opponentSteamId.Length > 0) {
			DoomstarUser.PreloadSteamAvatar(opponentSteamId);
		}
	}

	public void PopulateFromJSON(JSONWrapper json) {
		id = json.GetInt("id");
		turnId = json.GetInt("turn_id");
		// Status.Open here and 0 for last_edited are the defaults handed to the getters.
		status = json.GetEnum("status", Status.Open);
		password = json.GetString("password");
		lastEdited = json.GetLong("last_edited", 0);
		opponentSteamId = json.GetString("opponent_steam_id");
		settings = json.Get<GameSettings>("settings");
	}
}
