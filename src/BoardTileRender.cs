using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One board tile, or a staging tile when boardPosition is null. Each state shows its own child
/// object; the path state may add one arrow per black-hole exit direction.
/// </summary>
public class BoardTileRender : MonoBehaviour {

	public enum HoverState { None, Hover }
	public enum SelectedState { Unselected, Selected }
	public enum PathState { None, Valid, P1, P2 }
	public enum BaseState { None, P1, P2, P1Placement, P2Placement }

	const float ARROW_OFFSET = 1.8f;

	public BoardPosition boardPosition;

	public GameObject hoverObj;
	public GameObject selectedObj;
	// Indexed by PathState and BaseState; index 0 (None) shows nothing and may stay empty.
	public GameObject[] pathObjs;
	public GameObject[] baseObjs;
	public GameObject arrowPrefab;

	public HoverState hoverState { get; private set; }
	List<GameObject> arrows = new List<GameObject>();

	public static PathState GetMyPathState() {
		return Player.me.id == 0 ? PathState.P1 : PathState.P2;
	}

	public static BaseState GetMyBaseState() {
		return Player.me.id == 0 ? BaseState.P1 : BaseState.P2;
	}

	public static BaseState GetMyBasePlacementState() {
		return Player.me.id == 0 ? BaseState.P1Placement : BaseState.P2Placement;
	}

	public void SetHoverState(HoverState state) {
		hoverState = state;
		hoverObj.SetActive(state == HoverState.Hover);
	}

	public void SetSelectedState(SelectedState state) {
		selectedObj.SetActive(state == SelectedState.Selected);
	}

	public void SetPathState(PathState state, List<BoardPosition> directions = null) {
		Show(pathObjs, (int)state);
		foreach(GameObject arrow in arrows) {
			Destroy(arrow);
		}
		arrows.Clear();
		if(directions == null) {
			return;
		}
		foreach(BoardPosition direction in directions) {
			string arrowName = "Arrow" + direction;
			if(arrows.Exists((GameObject obj) => obj.name == arrowName)) {
				continue;
			}
			GameObject arrow = Instantiate(arrowPrefab);
			arrow.name = arrowName;
			arrow.transform.SetParent(transform);
			// Board y grows toward world -z.
			Vector3 forward = new Vector3(direction.x, 0f, -direction.y);
			arrow.transform.localPosition = forward * ARROW_OFFSET;
			arrow.transform.forward = forward;
			arrow.SetActive(true);
			arrows.Add(arrow);
		}
	}

	public void SetBaseState(BaseState state) {
		Show(baseObjs, (int)state);
	}

	public bool IsPreSelection() {
		return boardPosition == null;
	}

	static void Show(GameObject[] objs, int index) {
		for(int i = 1; i < objs.Length; i++) {
			objs[i].SetActive(i == index);
		}
	}
}
