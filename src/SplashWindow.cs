/*
 * Runs the startup splash. After the open animation it destroys the white camera, builds the asset
 * cache, and starts two coroutines: the splash flow and a loading indicator that appears later.
 * The splash flow loads the local player. When online, it may check for a newer Itch build, log a
 * Steam user in to the server and refresh their games, and pad the time to a minimum length. It
 * then starts the main-menu music and closes into either a preloaded game or the main menu.
 */
using System.Collections;
using MiroRix;
using MiroRix.UI;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;
using BestHTTP;

public class SplashWindow : DoomstarWindow {

	public CanvasGroup loadingGrp;

	/// <summary>
	/// This is the minimum splash time in seconds, counted from after the local player has loaded.
	/// </summary>
	private float SPLASH_LENGTH = 1.1f;

	private Coroutine loadingCo;
	/// <summary>
	/// The field names match the JSON keys that JsonUtility.FromJson fills. A null errors array is
	/// taken as a good reply.
	/// </summary>
	class ItchVersionResponse {
		public string[] errors;
		public string latest;
	}

	protected override void Awake() {
		loadingGrp.gameObject.SetActive(false);
		this.animationLength = 0.8f;
		base.Awake();
	}
	
	protected override void OnOpenComplete() {
		base.OnOpenComplete();
		Destroy(CameraManager.instance.whiteCamera.gameObject);
		AssetsManager.instance.CreateCache();
		StartCoroutine(ShowSplashCo());
		// Only this coroutine is kept, so that FinaliseDestroy can stop it.
		loadingCo = StartCoroutine(ShowLoadingBarCo());
	}
	
	protected override IEnumerator ProcessOpen(WindowParams parameters) {
		return base.ProcessOpen(parameters);
	}
	
	private IEnumerator ShowLoadingBarCo() {
		yield return new WaitForSeconds(3f);
		loadingGrp.gameObject.SetActive(true);
		loadingGrp.alpha = 0f;
		// After a 3 second wait, iTween ping-pongs a value between 0 and 1 forever and calls
		// OnUpdateLoadingFade by name to fade the group in and out.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "onupdate", "OnUpdateLoadingFade"));
	}
	
	private void OnUpdateLoadingFade(float val) {
		loadingGrp.alpha = val;
	}
	
	public override void FinaliseDestroy() {
		if(loadingCo != null) {
			StopCoroutine(loadingCo);
		}
		base.FinaliseDestroy();
	}
	
	private IEnumerator ShowSplashCo() {
		Debug.Log("Show splash");
		yield return StartCoroutine(DoomstarUser.LoadLocalPlayerCo());
		// wait for min amount of time
		var startTime = Time.time;
		if(Application.internetReachability != NetworkReachability.NotReachable) {
			Debug.Log("Got Internet");
			if(ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Itch && ResourceSingleton<DoomstarSettings>.Instance.buildType == DoomstarSettings.BuildType.Production) {
				Debug.Log("Itch build");
				// The channel to query comes from the settings asset.
				var www = new WWW("https://itch.io/api/1/x/wharf/latest?target=mivebex/doomstar&channel_name=" + ResourceSingleton<DoomstarSettings>.Instance.myItchChannel);
				Debug.Log("Channel: " + ResourceSingleton<DoomstarSettings>.Instance.myItchChannel);
				yield return www;
				// On a request error the check is skipped and isUpdateAvailable stays unchanged.
				if(string.IsNullOrEmpty(www.error)) {
					var versionResponse = JsonUtility.FromJson<ItchVersionResponse>(www.text);
					if(versionResponse.errors == null) {
						// Versions compare part by part, so "1.10" is above "1.9.5". A missing or
						// non-numeric version flags no update.
						System.Version version, latestVersion;
						var isVersionRead = System.Version.TryParse(ResourceSingleton<DoomstarSettings>.Instance.version, out version);
						if(isVersionRead && System.Version.TryParse(versionResponse.latest, out latestVersion) && version < latestVersion) {
							// update is available!
							ResourceSingleton<DoomstarSettings>.Instance.isUpdateAvailable = true;
						}
					}
				}
			}
			if(DoomstarUser.me.IsLoggedIn()) {
				Debug.Log("Logged in");
				if(DoomstarUser.me.IsSteamUser()) {
					Debug.Log("Is steam user");
					var steamId = DoomstarUser.me.steamId;
					// The callback applies the poll interval and server user id only when both the
					// request and the reply's success flag succeed.
					var steamLoginRequest = ServerManager.LoginSteam(steamId.m_SteamID.ToString(), DoomstarUser.me.name, (ServerResponse response) => {
						if(response.isSuccess) {
							var success = response.json.GetBool("success", false);
							if(success) {
								ServerManager.instance.SetPollInterval(response.json.GetInt("poll_game"));
								DoomstarUser.me.LoginSteam(response.json.GetInt("user_id"));
							}
						}
					});
					// The Steam login is awaited before games are refreshed.
					yield return StartCoroutine(steamLoginRequest.Send());
				}
				var request = DoomstarUser.me.RefreshAllGames();
				yield return StartCoroutine(request.Send());
				var elapsed = Time.time - startTime;
				// The wait is padded to the minimum. For example, 0.4 s of network work adds 0.7
				// s, and anything at or over 1.1 s adds nothing.
				if(elapsed < SPLASH_LENGTH) {
					yield return new WaitForSeconds(SPLASH_LENGTH - elapsed);
				}
			} else {
				// not logged in
				yield return new WaitForSeconds(SPLASH_LENGTH);
			}
		} else {
			// no internet
			yield return new WaitForSeconds(SPLASH_LENGTH);
		}
		AudioManager.instance.UpdateMainSoundtrack(AudioManager.Mode.MainMenu, AI.Character.Admiral);
		
		SetCloseFunc(()=>{
			// A non-empty preloaded session id skips the main menu.
			if(DoomstarUser.me.preloadedSessionId.Length > 0) {
				// preloaded game, skip to game screen
				SceneManager.instance.EnterGame(DoomstarUser.me.preloadedSessionId);
			} else {
				WindowManager.instance.OpenWindow<MainMenuWindow>();
			}
		});
		CloseSelf();
	}
}
