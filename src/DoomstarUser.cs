/*
 * Holds the local player's profile and the static Steam avatar caches. LoadLocalPlayerCo creates
 * the shared instance me. On Steam it waits for Steam, registers callbacks and reads the profile
 * from Steam Cloud; otherwise it reads the profile from PlayerPrefs and fetches a Gravatar image.
 * Avatar loads fill largeCachedTextures and mediumCachedTextures and announce each texture through
 * onAvatarLoaded. Game results are mirrored into Steam stats, scenario progress and login details
 * are saved as JSON, and RefreshAllGames replaces the multiplayer game list from the server and
 * raises onMultiplayerMatchesUpdated.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Steamworks;
using MiroRix.UI;
using System.Linq;
using System.IO;

public class DoomstarUser : IJSONEncodable, IJSONEntity {

	/// <summary>
	/// Callback handles live in static fields so they stay referenced after LoadLocalPlayerCo
	/// returns.
	/// </summary>
	protected static Callback<AvatarImageLoaded_t> m_AvatarImageLoaded;
	protected static Callback<PersonaStateChange_t> m_PersonaStateChange;
	protected static Callback<LobbyInvite_t> m_LobbyInvite; 
	protected static Callback<LobbyCreated_t> m_LobbyCreated;
	protected static Callback<UserStatsReceived_t> m_UserStatsReceived;

	/// <summary>
	/// Receives the sorted full game list, then the games whose turn passed to the local player
	/// since the previous refresh.
	/// </summary>
	public static event Action<List<MultiplayerGameInfo>, List<MultiplayerGameInfo>> onMultiplayerMatchesUpdated;
	public static event System.Action<AvatarSize, UInt64, Texture2D> onAvatarLoaded;

	public enum AvatarSize {LARGE, MEDIUM}

	public static DoomstarUser me;

	public CSteamID steamId {get; private set; }
	public int id;
	public string name {get; private set; }
	public string email {get; private set; }
	/// <summary>
	/// Kept in memory only: ConvertToJSON leaves it out, so it is empty after a reload.
	/// </summary>
	public string password {get; private set; }
	public string sessionHash {get; private set; }
	public bool isOnline {get; private set;}

	public List<int> completedScenarios = new List<int>();
	/// <summary>
	/// Filled from the _sessionid launch parameter on Steam and left empty on other platforms.
	/// </summary>
	public string preloadedSessionId = string.Empty;
	
	public int aiPlayed;
	public int aiWins;
	public int aiDraws;

	public int onlinePlayed;
	public int onlineWins;
	public int onlineDraws;
				
	public List<MultiplayerGameInfo> multiplayerGames = new List<MultiplayerGameInfo>();

	/// <summary>
	/// Keyed by 64-bit Steam id, except that the Gravatar path stores under the numeric user id.
	/// </summary>
	static protected Dictionary<UInt64, Texture2D> largeCachedTextures = new Dictionary<UInt64, Texture2D>();
	static protected Dictionary<UInt64, Texture2D> mediumCachedTextures = new Dictionary<UInt64, Texture2D>();

	public static IEnumerator LoadLocalPlayerCo() {

		// Replaces me on each run. Fields start empty, and isOnline starts true until
		// RefreshAllGames reports otherwise.
		me = new DoomstarUser();
		me.email = string.Empty;
		me.name = string.Empty;
		me.isOnline = true;
		if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			Debug.Log("Steam platform");
			// Polls once per frame until Steam is ready, because the Steam calls below depend on
			// it.
			while (!SteamManager.Initialized) {
				yield return null;
			}

			m_AvatarImageLoaded = Callback<AvatarImageLoaded_t>.Create(OnSteamAvatarImageLoaded);
			m_PersonaStateChange = Callback<PersonaStateChange_t>.Create(OnSteamPersonaStateChange);
			m_LobbyInvite = Callback<LobbyInvite_t>.Create(OnSteamLobbyInvite); 
			m_LobbyCreated = Callback<LobbyCreated_t>.Create(OnSteamLobbyCreated);
			m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnSteamUserStatsReceived);

			me.name = SteamFriends.GetPersonaName();
			me.steamId = SteamUser.GetSteamID();

			// Starts the large avatar load. RequestCurrentStats later triggers
			// OnSteamUserStatsReceived, which fills the stat counters.
			LoadLargeSteamAvatar(me.steamId);

			SteamUserStats.RequestCurrentStats();

			me.preloadedSessionId = SteamApps.GetLaunchQueryParam("_sessionid");

			// Load runs after steamId is set, and saved data can then overwrite name and steamId.
			me.Load();

		} else {
			string playerData = PlayerPrefs.GetString("myDoomstarUser", string.Empty);

			// An empty string means there is no saved profile, so the defaults stay.
			if (playerData.Length > 0) {
				me.PopulateFromJSON(new JSONWrapper(playerData));
			}

			SceneManager.instance.StartCoroutine(me.LoadGravatarCo());

		}
	}

	public bool IsSteamUser(){
		return ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam;
	}

	public string GetUniqueName()
	{
		return name;
	}

	static void OnSteamAvatarImageLoaded(AvatarImageLoaded_t pCallback)
	{
		OnSteamAvatarLoaded(pCallback.m_steamID, pCallback.m_iWide, pCallback.m_iTall);
	}

	static void OnSteamPersonaStateChange(PersonaStateChange_t pCallback)
	{
		Debug.Log("OnSteamPersonaStateChange");
		// Only avatar changes are handled, and both sizes are rebuilt for that user.
		if((pCallback.m_nChangeFlags & EPersonaChange.k_EPersonaChangeAvatar) != 0) {
			CSteamID steamId = new CSteamID(pCallback.m_ulSteamID);
			OnAllSteamAvatarsLoaded(steamId);
		}
	}

	private IEnumerator LoadGravatarCo() {
		// Without an email there is nothing to hash, so no image is requested.
		if (email.Length == 0) {
			yield break;
		}

		// The address is trimmed and lowercased before hashing, so case or spacing differences
		// give the same image. d=404 asks for an error instead of a default image, and on any
		// error nothing is cached.
		string hash = StringExt.MD5(email.Trim().ToLower());
		WWW www = new WWW("http://www.gravatar.com/avatar/" + hash + "?s=170&d=404");

		yield return www;
		if (www.error == null) {
			largeCachedTextures.Add((ulong)id, www.texture);
		}
	}

	public static void PreloadSteamAvatar(string steamId) {
		// Throws on text that is not an unsigned 64-bit number, unlike GetAvatarTexture, which
		// uses TryParse.
		PreloadSteamAvatar(new CSteamID(UInt64.Parse(steamId)));
	}

	/// <summary>
	/// Only the sizes not already cached are loaded.
	/// </summary>
	public static void PreloadSteamAvatar(CSteamID steamId) {
		if (!largeCachedTextures.ContainsKey(steamId.m_SteamID)) {
			LoadLargeSteamAvatar(steamId);
		}
		if (!mediumCachedTextures.ContainsKey(steamId.m_SteamID)) {
			LoadMediumSteamAvatar(steamId);
		}
	}

	public static void LoadLargeSteamAvatar(CSteamID steamId) {
		// A result of -1 means the image is not ready yet. OnSteamAvatarImageLoaded builds the
		// texture later, when the AvatarImageLoaded callback arrives.
		int imageId = SteamFriends.GetLargeFriendAvatar(steamId);
		
		if (imageId != -1) {
			OnSteamAvatarLoaded(steamId, 184, 184);
		}
	}

	public static void LoadMediumSteamAvatar(CSteamID steamId) {
		// Requests the user's information so the medium avatar can become available. Ids of 0 or
		// below are skipped, which leaves the texture to a later image or persona callback.
		SteamFriends.RequestUserInformation(steamId, false);
		int imageId = SteamFriends.GetMediumFriendAvatar(steamId);

		if (imageId > 0) {

			OnSteamAvatarLoaded(steamId, 64, 64);
		}
	}

	static void OnAllSteamAvatarsLoaded(CSteamID steamId) {
		OnSteamAvatarLoaded(steamId, 184, 184);
		OnSteamAvatarLoaded(steamId, 64, 64);
	}

	static void OnSteamAvatarLoaded(CSteamID steamId, int width, int height) {
		// The size is chosen from width alone: 64 means MEDIUM and any other width means LARGE, so
		// callers pass 64 or 184.
		AvatarSize avatarSize = AvatarSize.LARGE;
		if (width == 64) {
			avatarSize = AvatarSize.MEDIUM;
		}

		// RGBA uses 4 bytes per pixel: 184 × 184 × 4 = 135,424 bytes for large and 64 × 64 × 4 =
		// 16,384 for medium.
		int imageSize = width * height * 4;
		byte[] data = new byte[imageSize];
		int imageId = -1;
		switch (avatarSize) {
			case(AvatarSize.LARGE): {	imageId = SteamFriends.GetLargeFriendAvatar(steamId); break;}
			case(AvatarSize.MEDIUM): {	imageId = SteamFriends.GetMediumFriendAvatar(steamId); break;}
		}


		// The image id is looked up again because callbacks supply only the Steam id. If the copy
		// fails, the texture is neither cached nor announced.
		if (SteamUtils.GetImageRGBA(imageId, data, imageSize)) {

			Texture2D avatarTexture = new Texture2D(width,  height, TextureFormat.RGBA32, false);
			avatarTexture.LoadRawTextureData(data);
			avatarTexture.Apply();
			switch (avatarSize) {
				case(AvatarSize.LARGE): {
					// Indexer assignment replaces any older texture for the same id, so a reload
					// after an avatar change overwrites the cache.
					largeCachedTextures[steamId.m_SteamID] = avatarTexture;
					break;
				}

				case(AvatarSize.MEDIUM): {
					mediumCachedTextures[steamId.m_SteamID] = avatarTexture;
					break;
				}
			}

			if (onAvatarLoaded != null) {
				onAvatarLoaded(avatarSize, steamId.m_SteamID, avatarTexture);
			}

		} else {
			Debug.Log("---nope  - avatarId:" + imageId  + ", steamId:" + steamId.m_SteamID);
		}
	}

	public static bool GetAvatarFlip(AI.Character character) {
		return character == AI.Character.Admiral || character == AI.Character.Daniel;
	}
		
	/// <summary>
	/// Returns a cached texture, or null. On a cache miss it starts a load, so callers listen to
	/// onAvatarLoaded or ask again. It also returns null for non-Steam users, on non-Steam
	/// platforms and for ids that do not parse.
	/// </summary>
	public static Texture2D GetAvatarTexture(AvatarSize avatarSize, bool isSteamUser, string id) {
		if (isSteamUser && ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			UInt64 parseResult;
			if (UInt64.TryParse(id, out parseResult)) {
				switch (avatarSize) {
					case(AvatarSize.LARGE): {
						if (largeCachedTextures.ContainsKey(parseResult)){
							return largeCachedTextures[parseResult];
						}else{
							LoadLargeSteamAvatar(new CSteamID(parseResult));
						}
						break;
					}

					case(AvatarSize.MEDIUM): {
						if (mediumCachedTextures.ContainsKey(parseResult)){
							return mediumCachedTextures[parseResult];
						}else{
							LoadMediumSteamAvatar(new CSteamID(parseResult));
						}
						break;
					}
				}

			} else {
				Debug.LogError("---invalid steam id:" + id);
			}
		}
		return null;
	}

	/// <summary>
	/// Reads only the large cache for this user's steamId and never starts a load.
	/// </summary>
	public Texture2D GetAvatarTexture() {
		Texture2D ret = null;
		if (largeCachedTextures.TryGetValue(steamId.m_SteamID, out ret)) {
			return ret;
		}
		return null;
	}

	static void OnSteamLobbyInvite(LobbyInvite_t pCallback) {
		
		// The inviting user and the lobby are shown as raw numeric ids.
		WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
			title = "Invite received",
			message = "" + pCallback.m_ulSteamIDUser + " has challenged you to a game (" 
				+ pCallback.m_ulSteamIDLobby + ")",
		});
	}

	static void OnSteamLobbyCreated(LobbyCreated_t pCallback) { 
		// On success, opens the Steam overlay for inviting friends to the new lobby. On failure,
		// shows the name of the result code.
		if (pCallback.m_eResult == EResult.k_EResultOK) {
			//Invite friends to the created lobby 
			SteamFriends.ActivateGameOverlayInviteDialog((CSteamID)pCallback.m_ulSteamIDLobby);

		} else {
			WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
				title = "Couldn't start game",
				message = pCallback.m_eResult.ToString(),
			});
		}
	} 

	static void OnSteamUserStatsReceived(UserStatsReceived_t pCallback) {
		Debug.Log("OnSteamUserStatsReceived_______________________________________________");
		// Stats can arrive for other users; only the local user's stats are copied.
		if (pCallback.m_steamIDUser == DoomstarUser.me.steamId) {
			me.PopulateSteamUserStats();
		}
	}

	public void PopulateSteamUserStats () {
		// Reads the same six stat names that the Record methods write.
		SteamUserStats.GetStat("AI_GAMES", out aiPlayed);

		SteamUserStats.GetStat("AI_WINS", out aiWins);

		SteamUserStats.GetStat("AI_TIES", out aiDraws);

		SteamUserStats.GetStat("ONLINE_GAMES", out onlinePlayed);

		SteamUserStats.GetStat("ONLINE_WINS", out onlineWins);

		SteamUserStats.GetStat("ONLINE_TIES", out onlineDraws);
	}

	/// <summary>
	/// Each Record method acts only on Steam: it increments the in-memory counter and writes it
	/// with SetStat. On other platforms the counters stay unchanged.
	/// </summary>
	public void RecordStartAIGame() {
		if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			aiPlayed ++;
			SteamUserStats.SetStat("AI_GAMES", aiPlayed);
		}
	}

	public void RecordWinAIGame() {
		if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			aiWins ++;
			SteamUserStats.SetStat("AI_WINS", aiWins);
		}
	}

	public void RecordDrawnAIGame() {
		if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			aiDraws ++;
			SteamUserStats.SetStat("AI_TIES", aiDraws);
		}
	}

	public void RecordStartOnlineGame() {
		if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			onlinePlayed ++;
			SteamUserStats.SetStat("ONLINE_GAMES", onlinePlayed);
		}
	}
	
	public void RecordWinOnlineGame() {
		if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			onlineWins ++;
			SteamUserStats.SetStat("ONLINE_WINS", onlineWins);
		}
	}
	
	public void RecordDrawnOnlineGame() {
		if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			onlineDraws ++;
			SteamUserStats.SetStat("ONLINE_TIES", onlineDraws);
		}
	}
		
	public void CompleteScenario(int id) {
		// Ids stay unique, and the profile is saved only when a new id is added.
		if (!completedScenarios.Contains(id)) {
			completedScenarios.Add(id);
			Save();
		}
	}

	public bool HasCompletedScenario(int id) {
		// The developer unlock flag makes every scenario count as completed.
		if (DevTools.isUnlockScenarios) {
			return true;
		}
		return completedScenarios.Contains(id);
	}

	public void ClearScenarios() {
		// Does not save; FullWipe saves after clearing.
		completedScenarios.Clear();
	}		

	public AI.Character GetCurrentCharacter() {
		// Returns the first of Daniel, CaptainLondi and Alien whose first scenario's conditions
		// the player meets. The loop stops before Admiral, which is the fallback.
		List<AI.Character> characters = new List<AI.Character>() {AI.Character.Daniel, AI.Character.CaptainLondi, AI.Character.Alien, AI.Character.Admiral};

		for (int i = 0; i < characters.Count - 1; i++) {
			List<Scenario> scenarios = Scenario.GetScenariosByCharacter(characters[i]);
			if (Condition.HasMetConditions(me, scenarios[0].conditions)) {
				return characters[i];
			}
		}
		return AI.Character.Admiral;
	}

	public Scenario GetCurrentScenario() {
		Scenario ret = null;

		List<Scenario> scenarios = Scenario.GetScenariosByCharacter(GetCurrentCharacter());
		
		ret = scenarios[0];
		// Each completed scenario that is not the last moves the result to the next one. Example
		// with A, B, C: if A and B are done the result is C, if only A is done it is B, and if
		// none are done it is A. The last scenario is returned even when it is completed.
		for (int i = 0; i < scenarios.Count; i++) {
			Scenario scenario = scenarios[i];
			if (HasCompletedScenario(scenario.id) && i < scenarios.Count - 1) {
				ret = scenarios[i+1];
			}
		}

		return ret;
	}

	/// <summary>
	/// Overwrites all login fields, saves, then posts a registration message through SlackPoster.
	/// </summary>
	public void Register(string username, string email, string password, int userId, string sessionHash) {
		name = username;
		this.email = email;
		this.password = password;
		id = userId;
		this.sessionHash = sessionHash;
		Save();

		ResourceSingleton<MiroRix.Utils.SlackPoster>.Instance.PostToSlack("doomstar_log", "has registered");
	}

	public void Login(string email, string username, string password, int userId, string sessionHash) {
		this.email = email;
		name = username;
		this.password = password;
		id = userId;
		this.sessionHash = sessionHash;
		Save();
	}

	/// <summary>
	/// A Steam login records only the server user id; name and email come from Steam or the saved
	/// profile.
	/// </summary>
	public void LoginSteam(int userId) {
		this.id = userId;
		Save();
	}
		
		
	
	public bool IsLoggedIn() {
		// Login state rests only on a non-empty name.
		return name.Length > 0;
	}
	
	/// <summary>
	/// Clears only the credential fields; id, steamId and completed scenarios are kept.
	/// </summary>
	public void Logout() {
		name = string.Empty;
		email = string.Empty;
		password = string.Empty;
		sessionHash = string.Empty;
		Save();
	}
	
	public void Load() {
		// Only Steam users read from Steam Cloud. Other profiles are read from PlayerPrefs in
		// LoadLocalPlayerCo.
		if (IsSteamUser() && SteamRemoteStorage.FileExists("myDoomstarUser.dat")) {
			int dataSize = SteamRemoteStorage.GetFileSize("myDoomstarUser.dat");
			byte[] data = new byte[dataSize];
			SteamRemoteStorage.FileRead("myDoomstarUser.dat", data, dataSize);
			PopulateFromJSON(new JSONWrapper(ConvertFromBytes(data)));
		}
	}
	
	public void Save() {
		string playerData = ConvertToJSON();
		if (IsSteamUser()) {
			
			// Saving on Steam needs cloud enabled for both the app and the account; otherwise
			// nothing is written and nothing is logged.
			if (SteamRemoteStorage.IsCloudEnabledForApp() && SteamRemoteStorage.IsCloudEnabledForAccount()) {
				byte[] data = ConvertToBytes(playerData);
				if (!SteamRemoteStorage.FileWrite("myDoomstarUser.dat", data, data.Length))   
				{           
					Debug.LogError("Couldn't save user data to Steam cloud");
				}
			}
			
			
		} else {
			PlayerPrefs.SetString("myDoomstarUser", playerData);
		}

	}

	public void FullWipe() {
		Logout();
		completedScenarios.Clear();
		Save();
	}

	/// <summary>
	/// Filters by mode, then sorts by most recently edited first. MyTurn takes games on the
	/// player's turn that are neither Ended nor Open. TheirTurn takes games not on the player's
	/// turn and not Ended, plus every Open game, because &amp;&amp; binds before ||. Completed
	/// takes Ended games.
	/// </summary>
	public List<MultiplayerGameInfo> GetGames(MultiplayerGameInfo.ExistingGameMode existingGameMode) {
		List<MultiplayerGameInfo> ret = new List<MultiplayerGameInfo>();
		int gameCount = multiplayerGames.Count;;
		for (int i = 0; i < gameCount; i++) {

			MultiplayerGameInfo game = multiplayerGames[i];

			if (existingGameMode == MultiplayerGameInfo.ExistingGameMode.MyTurn) {
				if (game.IsMyTurn() && game.status != MultiplayerGameInfo.Status.Ended && game.status != MultiplayerGameInfo.Status.Open) {
					ret.Add(game);
				}
			} else if (existingGameMode == MultiplayerGameInfo.ExistingGameMode.TheirTurn) {
				if (!game.IsMyTurn() && game.status != MultiplayerGameInfo.Status.Ended || game.status == MultiplayerGameInfo.Status.Open) {
					ret.Add(game);
				}
			} else if (existingGameMode == MultiplayerGameInfo.ExistingGameMode.Completed) {
				if (game.status == MultiplayerGameInfo.Status.Ended) {
					ret.Add(game);
				}
			}
		}

		//sort
		ret.Sort(delegate(MultiplayerGameInfo g1, MultiplayerGameInfo g2) {
			return g2.lastEdited.CompareTo(g1.lastEdited);
		});

		return ret;
	}

	private bool isRegisteringForNotifications;
	private bool hasRegisteredForNotifications;
	
	public void RegisterForNotifications() {
		// The two flags make this a one-shot request: a call does nothing while one is pending or
		// after a success. A failed response clears the pending flag, so a later call retries.
		if (IsSteamUser() && !hasRegisteredForNotifications && !isRegisteringForNotifications) {
			HTTPRequest req = ServerManager.RequestNotificationsSteam(id,
				delegate(ServerResponse serverResponse) {
					isRegisteringForNotifications = false;
					if (serverResponse.isSuccess) {
						hasRegisteredForNotifications = true;
					}
				});
			isRegisteringForNotifications = true;
			req.Send();
		}
	}

	public List<MultiplayerGameInfo> GetOpenGames() {
		return multiplayerGames.FindAll(_game =>
            _game.status == MultiplayerGameInfo.Status.Open &&
            (_game.password == null || _game.password.Length == 0));
	}

	/// <summary>
	/// With isAutoSend false, the caller must call Send on the returned request.
	/// </summary>
	public HTTPRequest RefreshAllGames(bool isAutoSend = true) {
		Debug.Log("RefreshAllGames");
		
		HTTPRequest req = ServerManager.FetchAllUserGames(id, 
		                                                  delegate(ServerResponse serverResponse) {
			
			if (serverResponse.isSuccess) {
				isOnline = true;
				List<MultiplayerGameInfo> newGames = serverResponse.json.GetList<MultiplayerGameInfo>("matches");
				List<MultiplayerGameInfo> newTurnGames = new List<MultiplayerGameInfo>();
				
				for (int i = 0; i < newGames.Count; i++) {
					MultiplayerGameInfo newGame = newGames[i];
					// Matching by id against the previous list finds games whose turn moved to the
					// local player. Games new to the list are never reported as new turns.
					MultiplayerGameInfo oldGame = multiplayerGames.Find(delegate(MultiplayerGameInfo _game) { return _game.id == newGame.id;});
					
					newGame.PreloadAssets();
					
					//check for new turns
					if (oldGame != null && oldGame.turnId != newGame.turnId && newGame.turnId == me.id) {
						newTurnGames.Add(newGame);
					}
				}
				
				// The old list is replaced wholesale, so games missing from the response
				// disappear.
				multiplayerGames = new List<MultiplayerGameInfo>(newGames);
				multiplayerGames.Sort(delegate(MultiplayerGameInfo m1, MultiplayerGameInfo m2) {
					// For two Active games, the local player's turn comes first, since comparing
					// m2's flag with m1's sorts true before false. Any other pair is ordered by
					// the numeric order of the Status enum.
					if (m1.status == MultiplayerGameInfo.Status.Active && m2.status == MultiplayerGameInfo.Status.Active) {
						return (m2.turnId == DoomstarUser.me.id).CompareTo(m1.turnId == DoomstarUser.me.id);
					} else {
						return m1.status.CompareTo(m2.status);
					}
					
				});
				
				if (onMultiplayerMatchesUpdated != null) {
					onMultiplayerMatchesUpdated(multiplayerGames, newTurnGames);
				}
				
			} else {
				isOnline = false;
				string msg = serverResponse.message;
				// A message starting with 302 logs the player out.
				if (msg.StartsWith("302")) {
					Logout();
				}
				
			}
		});
		
		if (isAutoSend) {
			req.Send();
		}

		return req;
	}


	#region Raw data conversion
	/// <summary>
	/// Reads a 4-byte little-endian length, then that many UTF-8 bytes. Example: 02 00 00 00
	/// followed by two text bytes decodes to a two-byte string, and any bytes after that are
	/// ignored.
	/// </summary>
	private string ConvertFromBytes(byte[] buffer) {
		int offset = 0;
		int chunkSize = sizeof(Int32);
		byte[] outChunk = new byte[chunkSize];
		System.Buffer.BlockCopy(buffer, offset, outChunk, 0, chunkSize);
		offset += chunkSize;
		
		if (!System.BitConverter.IsLittleEndian) {
			System.Array.Reverse(outChunk);
		}
		
		Int32 stringLen = System.BitConverter.ToInt32(outChunk, 0);
		string pString = System.Text.Encoding.UTF8.GetString(buffer, offset, stringLen);
		offset += stringLen;
		
		return pString;
	}
	
	private byte[] ConvertToBytes(string targetString) {
		// Copies through a 16 KB scratch buffer, so the UTF-8 text must fit in 16,384 − 4 = 16,380
		// bytes.
		int bufferSize = 1024 * 16;
		byte[] outBuffer = new byte[bufferSize];
		
		int offset = 0;
		
		byte[] stringLenBytes = System.BitConverter.GetBytes(System.Text.Encoding.UTF8.GetByteCount(targetString));
		if (!System.BitConverter.IsLittleEndian) {
			System.Array.Reverse(stringLenBytes);
		}
		
		byte[] stringBytes = System.Text.Encoding.UTF8.GetBytes(targetString);
		if (!System.BitConverter.IsLittleEndian) {
			System.Array.Reverse(stringBytes);
		}
		
		// Write Pascal string
		System.Buffer.BlockCopy(stringLenBytes, 0, outBuffer, offset, stringLenBytes.Length);
		offset += stringLenBytes.Length;
		System.Buffer.BlockCopy(stringBytes, 0, outBuffer, offset, stringBytes.Length);
		offset += stringBytes.Length;
		
		// Keeps only the bytes written: 4 plus the UTF-8 length.
		byte[] usedSlice = new byte[offset];
		System.Buffer.BlockCopy(outBuffer, 0, usedSlice, 0, usedSlice.Length);
		return usedSlice;
	}

	#endregion 

	#region IJSONEntity

	public virtual void PopulateFromJSON(JSONWrapper json)
	{
		// An empty or absent steamUId leaves steamId as it was. completedScenarios is cleared
		// before the refill, so loaded data replaces the list rather than merging into it.
		id = json.GetInt("id");
		string steamUId = json.GetString("steamUId", string.Empty);
		if (steamUId.Length > 0) {
			steamId = new CSteamID(UInt64.Parse(steamUId));
		}
		
		name = json.GetString("name");
		email = json.GetString("email");
		sessionHash = json.GetString("sessionHash");
		completedScenarios.Clear();
		json.Get("completedScenarios", ref completedScenarios);
	}

	#endregion


	#region IJSONEncodable

	public virtual string ConvertToJSON() {

		JSONWrapper json = new JSONWrapper();	
		json.Put("id", id);
		// steamId is stored as a decimal string, which PopulateFromJSON reads back with
		// UInt64.Parse.
		json.Put("steamUId", steamId.m_SteamID.ToString());
		json.Put("name", name);
		json.Put("email", email);
		json.Put("sessionHash", sessionHash);
		json.Put("completedScenarios", completedScenarios);

		return json.ConvertToJSON();
	}

	#endregion
}
