// Stand-in settings of the Steam client: who is signed in, the launch query and the storage folder.
using System;

namespace Steamworks {
	public static class SteamSettings {
		public static string personaName = Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME") ?? "Player";
		public static ulong steamId = ulong.Parse(Environment.GetEnvironmentVariable("STEAM_ID") ?? "76561190000000001");
		public static string launchQueryParam = Environment.GetEnvironmentVariable("STEAM_SESSIONID") ?? string.Empty;
		public static string remoteStorageDir = Environment.GetEnvironmentVariable("STEAM_STORAGE_DIR") ?? "SteamStorage";
	}
}
