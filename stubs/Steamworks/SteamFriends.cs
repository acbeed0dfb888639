// Stand-in for the Steam client's friends API. Avatar image handles are the square image's side
// (184 large, 64 medium); a user's avatars are known once asked for, and the first ask answers
// through a callback, as Steam does while it fetches.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks {
	public static class SteamFriends {
		internal static HashSet<ulong> known = new HashSet<ulong>();
		public static CSteamID inviteDialogLobby;

		public static string GetPersonaName() {
			return SteamSettings.personaName;
		}

		public static int GetLargeFriendAvatar(CSteamID steamId) {
			if (known.Add(steamId.m_SteamID)) {
				SteamCallbacks.Post(new AvatarImageLoaded_t() {m_steamID = steamId, m_iImage = 184, m_iWide = 184, m_iTall = 184});
				return -1;
			}
			return 184;
		}

		public static int GetMediumFriendAvatar(CSteamID steamId) {
			return known.Contains(steamId.m_SteamID) ? 64 : 0;
		}

		public static bool RequestUserInformation(CSteamID steamId, bool requireNameOnly) {
			if (!known.Add(steamId.m_SteamID)) {
				return false;
			}
			SteamCallbacks.Post(new PersonaStateChange_t() {m_ulSteamID = steamId.m_SteamID,
				m_nChangeFlags = requireNameOnly ? EPersonaChange.k_EPersonaChangeName : EPersonaChange.k_EPersonaChangeName | EPersonaChange.k_EPersonaChangeAvatar});
			return true;
		}

		public static void ActivateGameOverlayInviteDialog(CSteamID lobby) {
			inviteDialogLobby = lobby;
			Debug.Log("Steam overlay: invite friends to lobby " + lobby);
		}
	}
}
