/*
 * Records or clears platform achievements, keyed by the AchievementID member name. Each call does
 * nothing unless the settings asset's platform type is Steam.
 */
using MiroRix;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BestHTTP;

public class DoomstarAchievements {

	public static void RecordAchievement(AchievementID id) {
		if(ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			Debug.Log("record steam achievements!!");
			SteamUserStats.SetAchievement(id.ToString());
			// Storing the stats sends the newly set achievement on to Steam.
			SteamUserStats.StoreStats();
		}
	}
	
	public static void ClearAchievements() {
		// Clears every value of the enum, one call each.
		foreach(AchievementID id in EnumUtil.GetValues<AchievementID>()) {
			ClearAchievement(id);
		}
	}
	
	public static void ClearAchievement(AchievementID id) {
		if(ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam) {
			SteamUserStats.ClearAchievement(id.ToString());
		}
	}
}
