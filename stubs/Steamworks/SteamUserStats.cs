// Stand-in for the Steam client's stats and achievements: held in memory and kept in
// <remoteStorageDir>/userstats.txt on every change, so a restart reads them back.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks {
	public static class SteamUserStats {
		static Dictionary<string, int> stats = new Dictionary<string, int>();
		static HashSet<string> achievements = new HashSet<string>();

		static string FilePath {
			get { return Path.Combine(SteamSettings.remoteStorageDir, "userstats.txt"); }
		}

		internal static void Load() {
			stats.Clear();
			achievements.Clear();
			if (File.Exists(FilePath)) {
				foreach (string line in File.ReadAllLines(FilePath)) {
					string[] parts = line.Split(' ');
					if (parts[0] == "achievement") {
						achievements.Add(parts[1]);
					} else {
						stats[parts[1]] = int.Parse(parts[2]);
					}
				}
			}
		}

		static bool Keep() {
			Directory.CreateDirectory(SteamSettings.remoteStorageDir);
			File.WriteAllLines(FilePath, stats.Select(s => "stat " + s.Key + " " + s.Value).Concat(achievements.Select(a => "achievement " + a)));
			return true;
		}

		public static bool RequestCurrentStats() {
			SteamCallbacks.Post(new UserStatsReceived_t() {m_steamIDUser = SteamUser.GetSteamID(), m_eResult = EResult.k_EResultOK});
			return true;
		}

		public static bool GetStat(string name, out int data) {
			return stats.TryGetValue(name, out data);
		}

		/// <summary>
		/// Accepts any name, whereas Steam returns false for a stat the app doesn't define.
		/// </summary>
		public static bool SetStat(string name, int data) {
			stats[name] = data;
			return Keep();
		}

		/// <summary>
		/// Returns true for any name, whereas Steam returns false for an achievement the app
		/// doesn't define.
		/// </summary>
		public static bool GetAchievement(string name, out bool achieved) {
			achieved = achievements.Contains(name);
			return true;
		}

		public static bool SetAchievement(string name) {
			achievements.Add(name);
			return Keep();
		}

		public static bool ClearAchievement(string name) {
			achievements.Remove(name);
			return Keep();
		}

		public static bool StoreStats() {
			return Keep();
		}
	}
}
