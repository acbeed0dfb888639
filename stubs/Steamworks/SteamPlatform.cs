// Stand-in for the Steam client's user, apps and utils APIs, answering from SteamSettings.
using System;

namespace Steamworks {
	public static class SteamUser {
		public static CSteamID GetSteamID() {
			return new CSteamID(SteamSettings.steamId);
		}
	}

	public static class SteamApps {
		public static string GetLaunchQueryParam(string key) {
			return key == "_sessionid" ? SteamSettings.launchQueryParam : string.Empty;
		}
	}

	public static class SteamUtils {
		// A blank (white) placeholder of the image's size.
		public static bool GetImageRGBA(int image, byte[] dest, int destBufferSize) {
			if (image <= 0 || destBufferSize != image * image * 4) {
				return false;
			}
			Array.Fill(dest, (byte)255);
			return true;
		}
	}
}
