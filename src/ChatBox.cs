using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// A speech bubble showing lines one after another, each for a time that grows with its length.
/// </summary>
public class ChatBox : MonoBehaviour {

	const float MIN_LINE_SECONDS = 2f;
	const float SECONDS_PER_CHAR = 0.05f;

	public GameObject bubbleGrp;
	public TMP_Text chatLbl;

	Coroutine displayCoroutine;

	/// <summary>
	/// Replaces whatever is shown. Timed lines are cleared after the last one; untimed, the last line
	/// stays until Reset. Returns the seconds the lines take.
	/// </summary>
	public float Display(List<string> lines, bool isTimed) {
		Reset();
		float seconds = 0f;
		foreach(string line in lines) {
			seconds += GetLineSeconds(line);
		}
		displayCoroutine = StartCoroutine(DisplayCo(lines, isTimed));
		return seconds;
	}

	IEnumerator DisplayCo(List<string> lines, bool isTimed) {
		bubbleGrp.SetActive(true);
		foreach(string line in lines) {
			chatLbl.text = line;
			yield return new WaitForSeconds(GetLineSeconds(line));
		}
		if(isTimed) {
			Hide();
		}
	}

	float GetLineSeconds(string line) {
		return Mathf.Max(MIN_LINE_SECONDS, line.Length * SECONDS_PER_CHAR);
	}

	public void Reset() {
		if(displayCoroutine != null) {
			StopCoroutine(displayCoroutine);
		}
		Hide();
	}

	void Hide() {
		bubbleGrp.SetActive(false);
		chatLbl.text = string.Empty;
	}
}
