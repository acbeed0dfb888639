using UnityEngine;

/// <summary>
/// A player's panel on the HUD; the opponent speaks through its chat box.
/// </summary>
public class GamePlayerPanel : MonoBehaviour {

	public ChatBox chatBox;
}
