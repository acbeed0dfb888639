/*
 * The request builders are static and need no instance; only polling uses the instance set in
 * Awake, and at most one polling coroutine runs at a time.
 */
using System;
using System.Collections;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Builds the requests to the game server (sent by the caller) and hands each answer to its callback
/// as a ServerResponse. Once SetPollInterval is called it refreshes DoomstarUser.me's games at that
/// interval.
/// </summary>
public class ServerManager : MonoBehaviour {

	public static ServerManager instance;

	private Coroutine pollCo;

	void Awake() {
		instance = this;
	}

	public static HTTPRequest LoginSteam(string steamId, string name, Action<ServerResponse> callback) {
		HTTPRequest req = CreateRequest("/api/steam/login", HTTPMethods.Post, callback);
		req.AddField("steam_id", steamId);
		req.AddField("name", name);
		return req;
	}

	public static HTTPRequest FetchAllUserGames(int userId, Action<ServerResponse> callback) {
		return CreateRequest("/api/users/" + userId + "/matches", HTTPMethods.Get, callback);
	}

	public static HTTPRequest RequestNotificationsSteam(int userId, Action<ServerResponse> callback) {
		HTTPRequest req = CreateRequest("/api/steam/notifications", HTTPMethods.Post, callback);
		req.AddField("user_id", userId.ToString());
		return req;
	}

	private static HTTPRequest CreateRequest(string path, HTTPMethods method, Action<ServerResponse> callback) {
		Uri uri = new Uri(ResourceSingleton<DoomstarSettings>.Instance.serverUrl + path);
		return new HTTPRequest(uri, method, delegate(HTTPRequest req, HTTPResponse res) {
			ServerResponse serverResponse = new ServerResponse();
			// A null response means the request failed without a reply, so the exception's message
			// is used and isSuccess stays false.
			if (res == null) {
				serverResponse.message = req.Exception.Message;
			} else if (res.IsSuccess) {
				serverResponse.isSuccess = true;
				serverResponse.json = new JSONWrapper(res.DataAsText);
			} else {
				// A non-success reply gives a message such as "404 Not Found" (status code, then
				// reason) and leaves json null.
				serverResponse.message = res.StatusCode + " " + res.Message;
			}
			callback(serverResponse);
		});
	}

	public void SetPollInterval(int seconds) {
		// Stopping the old coroutine first keeps a single poll loop, and calling again restarts
		// the wait from zero.
		if (pollCo != null) {
			StopCoroutine(pollCo);
		}
		pollCo = StartCoroutine(PollCo(seconds));
	}

	private IEnumerator PollCo(int seconds) {
		while (true) {
			// The loop waits before each refresh, so the first refresh comes one interval after
			// SetPollInterval.
			yield return new WaitForSeconds(seconds);
			yield return DoomstarUser.me.RefreshAllGames();
		}
	}
}
