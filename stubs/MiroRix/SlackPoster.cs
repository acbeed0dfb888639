// Stand-in for MiroRix's Slack poster (the Slack server can't be had): logs each post.
using UnityEngine;

namespace MiroRix.Utils {
	public class SlackPoster : ScriptableObject {
		public void PostToSlack(string channel, string message) {
			Debug.Log("Slack #" + channel + ": " + message);
		}
	}
}
