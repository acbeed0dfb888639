// Stand-in for Steam's cloud storage: files in SteamSettings.remoteStorageDir.
using System;
using System.IO;

namespace Steamworks {
	public static class SteamRemoteStorage {
		static string PathOf(string file) {
			return Path.Combine(SteamSettings.remoteStorageDir, file);
		}

		/// <summary>
		/// Always true here, whereas Steam reports whether the user has cloud storage turned on for
		/// the app.
		/// </summary>
		public static bool IsCloudEnabledForApp() {
			return true;
		}

		public static bool IsCloudEnabledForAccount() {
			return true;
		}

		public static bool FileExists(string file) {
			return File.Exists(PathOf(file));
		}

		public static int GetFileSize(string file) {
			return (int)new FileInfo(PathOf(file)).Length;
		}

		public static int FileRead(string file, byte[] data, int dataSize) {
			byte[] bytes = File.ReadAllBytes(PathOf(file));
			int count = Math.Min(dataSize, bytes.Length);
			Array.Copy(bytes, data, count);
			return count;
		}

		public static bool FileWrite(string file, byte[] data, int dataSize) {
			Directory.CreateDirectory(SteamSettings.remoteStorageDir);
			File.WriteAllBytes(PathOf(file), data.AsSpan(0, dataSize));
			return true;
		}
	}
}
