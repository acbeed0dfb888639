/*
 * Integration tests of the game's online features against a local HTTP server process. xUnit
 * shares one Server across every test in the class through IClassFixture, but it builds a new
 * OnlineTests instance for each test. The constructor points settings.serverUrl at that server and
 * Steam remote storage at a fresh temp directory, and Dispose undoes both afterwards. Each test
 * restarts the program with Start, advances simulated frames with Step and Until, and then checks
 * the user, settings, Steam and window state that results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using BestHTTP;
using Steamworks;
using UnityEngine;
using Xunit;
using Platform = DoomstarSettings.PlatformType;
using Mode = MultiplayerGameInfo.ExistingGameMode;

public class OnlineTests : IClassFixture<OnlineTests.Server>, IDisposable {

	// The GameServer stand-in on a free loopback port, serving its example data.json or the given file.
	public class Server : IDisposable {
		public string url;
		Process process;

		public Server() : this("data.json") {}

		internal Server(string data) {
			// Binding to port 0 makes the OS choose a free port. The listener is stopped at once
			// so that the child process can bind that port itself.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			url = "http://127.0.0.1:" + port;
			var dir = AppContext.BaseDirectory;
			// Climbs parent directories from the test binary's folder until one contains
			// stubs/GameServer.
			while(!Directory.Exists(Path.Combine(dir, "stubs", "GameServer"))) {
				dir = Path.GetDirectoryName(dir);
			}
			dir = Path.Combine(dir, "stubs", "GameServer");
			// If several builds exist under bin, the most recently written GameServer.dll is used.
			var dll = Directory.GetFiles(Path.Combine(dir, "bin"), "GameServer.dll", SearchOption.AllDirectories).OrderBy(File.GetLastWriteTime).Last();
			// Path.Combine returns data unchanged when data is an absolute path. This is how a
			// test passes its own data file instead of the default data.json.
			process = Process.Start("dotnet", $"\"{dll}\" \"{Path.Combine(dir, data)}\" {port}");
			// Polls the port for up to 100 tries, 100 ms apart, which is about 10 seconds. If the
			// server never answers, the loop just ends and the failure shows up later in the test.
			for(var i = 0; i < 100; i++) {
				try {
					new TcpClient("127.0.0.1", port).Dispose();
					break;
				} catch(SocketException) {
					Thread.Sleep(100);
				}
			}
		}

		public void Dispose() {
			process.Kill();
		}
	}

	/// <summary>
	/// Captured once, before any test changes it, so that each Dispose can restore the original
	/// directory.
	/// </summary>
	static readonly string storage = SteamSettings.remoteStorageDir;
	readonly Server server;
	/// <summary>
	/// Each test instance gets its own unique directory, which holds both Steam storage and prefs.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
	/// <summary>
	/// A process-wide singleton, so any field a test changes would carry into later tests unless
	/// Dispose reloads it.
	/// </summary>
	DoomstarSettings settings = ResourceSingleton<DoomstarSettings>.Instance;

	public OnlineTests(Server server) {
		this.server = server;
		SteamSettings.remoteStorageDir = Path.Combine(dir, "steam");
		settings.serverUrl = server.url;
	}

	public void Dispose() {
		// Overwrites serverUrl, platformType, buildType, version and every other field from the
		// shipped settings JSON.
		JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Resources.root, "DoomstarSettings.json")), settings);
		SteamSettings.remoteStorageDir = storage;
		WWW.hostMap = "";
		// The directory exists only if something wrote into it during the test.
		if(Directory.Exists(dir)) {
			Directory.Delete(dir, true);
		}
	}

	// A start of the program: scene built, profile loaded, splash closed into the main menu.
	void Start(Platform platform) {
		// Engine.Reset drops the previous scene, so calling Start again in the same test acts as a
		// program restart. The prefs file and Steam storage under dir survive the reset, which
		// lets tests check persistence.
		Engine.Reset();
		PlayerPrefs.filePath = Path.Combine(dir, "prefs.json");
		settings.platformType = platform;
		Host.Scene.Build();
		Until(() => MiroRix.UI.WindowManager.instance.GetCurrentWindow() is MainMenuWindow);
	}

	static void Step(int frames) {
		for(var i = 0; i < frames; i++) {
			// Each frame advances 1/30 s of game time, so Step(30) is one simulated second.
			Engine.Step(1f / 30f);
			// Adds a little real time between frames, because the HTTP traffic and the server
			// process run in real time.
			Thread.Sleep(2);
		}
	}

	static void Until(Func<bool> done) {
		// Stops after at most 900 frames, which is 30 simulated seconds. The assert then fails if
		// the condition is still false.
		for(var i = 0; i < 900 && !done(); i++) {
			Step(1);
		}
		Assert.True(done());
	}

	static void Wait(HTTPRequest request) {
		// Advances one frame per check until MoveNext reports that the request has finished.
		Until(() => !request.MoveNext());
	}

	static IEnumerable<int> Ids(List<MultiplayerGameInfo> games) {
		return games.Select(g => g.id);
	}

	string SignUps() {
		// Raw JSON body from the server's notifications endpoint for user 1, which the tests
		// compare as a string.
		var response = new HttpClient().Send(new HttpRequestMessage(HttpMethod.Get, server.url + "/api/steam/notifications/1"));
		return new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
	}

	static bool Achieved(AchievementID id) {
		SteamUserStats.GetAchievement(id.ToString(), out var achieved);
		return achieved;
	}

	[Fact]
	public void ProfileOffSteamIsKeptInPlayerPrefs() {
		// The Gravatar fetch goes to a closed loopback port and fails quietly.
		WWW.hostMap = "gravatar.com=127.0.0.1:9";
		Start(Platform.Itch);
		var log = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(log);
		try {
			// Console output is redirected only around Register, so the registration log line can
			// be searched for.
			DoomstarUser.me.Register("Ann", "ann@example.com", "pw", 2, "hash");
		} finally {
			Console.SetOut(stdout);
		}
		Assert.Contains("Slack #doomstar_log: has registered", log.ToString());
		DoomstarUser.me.CompleteScenario(3);
		// Restarts so that the name and scenario are read back from the prefs file rather than
		// from memory.
		Start(Platform.Itch);
		Assert.Equal("Ann", DoomstarUser.me.name);
		Assert.Equal(new[] { 3 }, DoomstarUser.me.completedScenarios);
		DoomstarUser.me.FullWipe();
		Start(Platform.Itch);
		Assert.False(DoomstarUser.me.IsLoggedIn());
		Assert.Empty(DoomstarUser.me.completedScenarios);
	}

	[Fact]
	public void SteamProfileAvatarAndStatsComeBackAfterARestart() {
		var avatars = 0;
		Action<DoomstarUser.AvatarSize, ulong, Texture2D> onAvatar = (size, id, texture) => avatars++;
		// Subscribes before Start because avatars load during startup. It unsubscribes straight
		// after so the static handler does not carry into other tests.
		DoomstarUser.onAvatarLoaded += onAvatar;
		Start(Platform.Steam);
		DoomstarUser.onAvatarLoaded -= onAvatar;
		var me = DoomstarUser.me;
		Assert.Equal(SteamSettings.personaName, me.name);
		Assert.Equal(SteamSettings.steamId, me.steamId.m_SteamID);
		Assert.True(avatars > 0 && me.GetAvatarTexture() != null);
		me.RecordStartAIGame();
		me.RecordDrawnAIGame();
		me.RecordWinOnlineGame();
		me.CompleteScenario(4);
		var bytes = File.ReadAllBytes(Path.Combine(SteamSettings.remoteStorageDir, "myDoomstarUser.dat"));
		// The save file starts with a 4-byte length of the rest of the file. For example, a
		// 100-byte file must begin with 96.
		Assert.Equal(bytes.Length - 4, BitConverter.ToInt32(bytes, 0));
		Start(Platform.Steam);
		me = DoomstarUser.me;
		Assert.Equal(new[] { 1, 1, 1 }, new[] { me.aiPlayed, me.aiDraws, me.onlineWins });
		Assert.Contains(4, me.completedScenarios);
	}

	[Fact]
	public void SteamLobbyCallbacksOpenAlertsOrTheInviteOverlay() {
		Start(Platform.Steam);
		SteamCallbacks.Post(new LobbyInvite_t { m_ulSteamIDUser = 42, m_ulSteamIDLobby = 7 });
		// One simulated second for the alert to open before the dump is searched.
		Step(30);
		Assert.Contains("42 has challenged you to a game (7)", Engine.Dump());
		SteamCallbacks.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultFail });
		Step(30);
		Assert.Contains("\"k_EResultFail\"", Engine.Dump());
		SteamCallbacks.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = 8 });
		Step(1);
		Assert.Equal(8ul, SteamFriends.inviteDialogLobby.m_SteamID);
	}

	[Fact]
	public void AchievementsActOnSteamOnly() {
		Start(Platform.Itch);
		DoomstarAchievements.RecordAchievement(AchievementID.WIN_FLAWLESS);
		Assert.False(Achieved(AchievementID.WIN_FLAWLESS));
		settings.platformType = Platform.Steam;
		DoomstarAchievements.RecordAchievement(AchievementID.WIN_FLAWLESS);
		// Shows that a trigger of type RECORD_ACHIEVEMENT unlocks the achievement whose ID is in
		// int1.
		new Trigger { resultType = Trigger.ResultType.RECORD_ACHIEVEMENT, int1 = (int)AchievementID.CAMPAIGN_LONDI }.Process();
		Assert.True(Achieved(AchievementID.WIN_FLAWLESS) && Achieved(AchievementID.CAMPAIGN_LONDI));
		DoomstarAchievements.ClearAchievement(AchievementID.WIN_FLAWLESS);
		Assert.False(Achieved(AchievementID.WIN_FLAWLESS));
		Assert.True(Achieved(AchievementID.CAMPAIGN_LONDI));
		DoomstarAchievements.ClearAchievements();
		Assert.False(Achieved(AchievementID.CAMPAIGN_LONDI));
	}

	[Fact]
	public void SteamUserIsLoggedInAndItsMatchesAreFetchedSortedAndPolled() {
		Start(Platform.Steam);
		var me = DoomstarUser.me;
		Assert.Equal(1, me.id);
		// The expected order comes from the server's data.json and is checked both for the full
		// list and for each mode filter.
		Assert.Equal(new[] { 13, 11, 12, 14 }, Ids(me.multiplayerGames));
		Assert.Equal(new[] { 11 }, Ids(me.GetGames(Mode.MyTurn)));
		Assert.Equal(new[] { 12, 13 }, Ids(me.GetGames(Mode.TheirTurn)));
		Assert.Equal(new[] { 14 }, Ids(me.GetGames(Mode.Completed)));
		Assert.Equal(new[] { 13 }, Ids(me.GetOpenGames()));
		Assert.NotNull(DoomstarUser.GetAvatarTexture(DoomstarUser.AvatarSize.LARGE, true, "76561190000000002"));

		// Changing the local turnId makes the next poll's server data differ for game 11, so the
		// poll reports it as a new turn.
		me.multiplayerGames.Find(g => g.id == 11).turnId = 2;
		List<MultiplayerGameInfo> newTurns = null;
		Action<List<MultiplayerGameInfo>, List<MultiplayerGameInfo>> onUpdate = (games, turns) => newTurns = turns;
		DoomstarUser.onMultiplayerMatchesUpdated += onUpdate;
		ServerManager.instance.SetPollInterval(1);
		var polled = Time.time;
		Until(() => newTurns != null);
		DoomstarUser.onMultiplayerMatchesUpdated -= onUpdate;
		// With a 1-second interval, the update must not come before one second of game time has
		// passed.
		Assert.True(Time.time - polled >= 1f);
		Assert.Equal(new[] { 11 }, Ids(newTurns));

		// Two calls in a row and a third one later must each leave the server's sign-up count at
		// 1.
		me.RegisterForNotifications();
		me.RegisterForNotifications();
		Until(() => SignUps() == "{\"sign_ups\":1}");
		Step(30);
		me.RegisterForNotifications();
		Step(30);
		Assert.Equal("{\"sign_ups\":1}", SignUps());
	}

	[Fact]
	public void AFailureSetsOfflineAndA302LogsOut() {
		Start(Platform.Itch);
		var me = DoomstarUser.me;
		me.Login("ann@example.com", "Ann", "pw", 1, "hash");
		// Nothing listens on port 1, so the refresh fails. The user goes offline but stays logged
		// in.
		settings.serverUrl = "http://127.0.0.1:1";
		Wait(me.RefreshAllGames());
		Assert.False(me.isOnline);
		Assert.True(me.IsLoggedIn());
		settings.serverUrl = server.url;
		Wait(me.RefreshAllGames());
		Assert.True(me.isOnline);
		// An id the server does not know produces the 302 reply, and that reply logs the user out.
		me.id = 99;
		Wait(me.RefreshAllGames());
		Assert.False(me.isOnline);
		Assert.False(me.IsLoggedIn());
	}

	[Theory]
	[InlineData("1.0.0", true)]
	[InlineData("1.0.1", false)]
	public void ItchProductionBuildChecksForANewerVersion(string version, bool newer) {
		// Routes itch.io requests to the local server, so the version check reads its data.
		// Version 1.0.0 counts as older and shows the update label, while 1.0.1 does not.
		WWW.hostMap = "itch.io=" + server.url.Substring(7);
		settings.buildType = DoomstarSettings.BuildType.Production;
		settings.version = version;
		Start(Platform.Itch);
		Assert.Equal(newer, settings.isUpdateAvailable);
		Assert.Equal(newer, ((MainMenuWindow)MiroRix.UI.WindowManager.instance.GetCurrentWindow()).updateLbl.gameObject.activeSelf);
	}

	[Fact]
	public void AnItchReplyWithNoLatestVersionStillOpensTheMenu() {
		Directory.CreateDirectory(dir);
		// Gives the server no users and no matches, so the itch reply carries no latest version.
		File.WriteAllText(Path.Combine(dir, "data.json"), "{\"users\":[],\"matches\":[]}");
		using(var bare = new Server(Path.Combine(dir, "data.json"))) {
			WWW.hostMap = "itch.io=" + bare.url.Substring(7);
			settings.buildType = DoomstarSettings.BuildType.Production;
			Start(Platform.Itch);
		}
		// The server is disposed before this point, so only the settings flag, already set during
		// Start, is checked.
		Assert.False(settings.isUpdateAvailable);
	}
}
