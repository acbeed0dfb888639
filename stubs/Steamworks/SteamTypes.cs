// Stand-in for the Steam client's (Steamworks.NET) id type, enums and the callback structs the game handles.
namespace Steamworks {
	public struct CSteamID {
		public ulong m_SteamID;

		public CSteamID(ulong id) {
			m_SteamID = id;
		}

		public static explicit operator CSteamID(ulong id) {
			return new CSteamID(id);
		}

		public static bool operator ==(CSteamID a, CSteamID b) {
			return a.m_SteamID == b.m_SteamID;
		}

		public static bool operator !=(CSteamID a, CSteamID b) {
			return a.m_SteamID != b.m_SteamID;
		}

		public override bool Equals(object other) {
			return other is CSteamID && (CSteamID)other == this;
		}

		public override int GetHashCode() {
			return m_SteamID.GetHashCode();
		}

		public override string ToString() {
			return m_SteamID.ToString();
		}
	}

	[System.Flags]
	public enum EPersonaChange {
		k_EPersonaChangeName = 1,
		k_EPersonaChangeAvatar = 64
	}

	/// <summary>
	/// Only two codes here, with Steam's values; Steam's EResult has many more.
	/// </summary>
	public enum EResult {
		k_EResultOK = 1,
		k_EResultFail = 2
	}

	public struct AvatarImageLoaded_t {
		public CSteamID m_steamID;
		public int m_iImage;
		public int m_iWide;
		public int m_iTall;
	}

	public struct PersonaStateChange_t {
		public ulong m_ulSteamID;
		public EPersonaChange m_nChangeFlags;
	}

	public struct LobbyInvite_t {
		public ulong m_ulSteamIDUser;
		public ulong m_ulSteamIDLobby;
	}

	public struct LobbyCreated_t {
		public EResult m_eResult;
		public ulong m_ulSteamIDLobby;
	}

	/// <summary>
	/// Steam's struct also carries m_nGameID, which is absent here.
	/// </summary>
	public struct UserStatsReceived_t {
		public CSteamID m_steamIDUser;
		public EResult m_eResult;
	}
}
