using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the running game's board: a tile render per tile, staging tiles (boardPosition null) with
/// Player.me's unplaced pieces stacked by type, a render per piece and axis labels; plays submitted
/// turn actions.
/// </summary>
public class GameRender : MonoBehaviour {

	public static GameRender instance;

	// BoardEntityRender places pieces 5.3 units apart, board y toward world -z.
	public const float TILE_SIZE = 5.3f;
	const int MINEFIELD_CONFLICT = 11;

	public BoardTileRender boardTilePrefab;
	public BoardEntityRender boardEntityPrefab;
	public BoardAxisLabelRender boardAxisLabelPrefab;

	BoardTileRender[,] boardTileRenders = new BoardTileRender[0, 0];
	List<BoardTileRender> stagingTileRenders = new List<BoardTileRender>();
	Dictionary<BoardEntity, BoardEntityRender> boardEntityRenders = new Dictionary<BoardEntity, BoardEntityRender>();
	List<GameObject> createdObjects = new List<GameObject>();
	GameObject stagingRoot;

	void Awake() {
		instance = this;
	}

	void Update() {
		if(stagingRoot != null && stagingRoot.activeSelf && Game.instance.state != Game.State.PLACEMENT) {
			// Placement is over: its highlights go, and so do the staging tiles, as a click on one
			// (null position) would match an empty sequence's last position and submit it.
			stagingRoot.SetActive(false);
			ClearAllBoardTileRenderStates();
			foreach(BoardTileRender tile in boardTileRenders) {
				tile.SetBaseState(BoardTileRender.BaseState.None);
			}
		}
	}

	public void Init(Game game) {
		Clear();
		Board board = game.board;
		boardTileRenders = new BoardTileRender[board.width, board.length];
		for(int x = 0; x < board.width; x++) {
			for(int y = 0; y < board.length; y++) {
				BoardTileRender tile = CreateTile("Tile" + x + "," + y, x, y, transform);
				tile.boardPosition = board.tiles[x, y].position;
				if(board.IsSelectionPosition(Player.me, tile.boardPosition)) {
					tile.SetBaseState(BoardTileRender.GetMyBasePlacementState());
				}
				boardTileRenders[x, y] = tile;
			}
		}

		// One staging tile per type, in rows beyond Player.me's back row, leaving one row free.
		stagingRoot = new GameObject("Staging");
		stagingRoot.transform.SetParent(transform);
		createdObjects.Add(stagingRoot);
		Dictionary<BoardEntity.Type, Vector3> stagingPositions = new Dictionary<BoardEntity.Type, Vector3>();
		foreach(BoardEntity boardEntity in board.entities) {
			if(boardEntity.owner == Player.me && boardEntity.position == null && !stagingPositions.ContainsKey(boardEntity.type)) {
				int i = stagingPositions.Count;
				int row = Player.me.id == 0 ? board.length + 1 + i / board.width : -2 - i / board.width;
				BoardTileRender tile = CreateTile("Stage" + boardEntity.type, i % board.width, row, stagingRoot.transform);
				tile.SetBaseState(BoardTileRender.GetMyBaseState());
				stagingTileRenders.Add(tile);
				stagingPositions[boardEntity.type] = tile.transform.position + Vector3.up * BoardEntityRender.FLOOR_OFFSET;
			}
		}

		foreach(BoardEntity boardEntity in board.entities) {
			BoardEntityRender boardEntityRender = Instantiate(boardEntityPrefab);
			boardEntityRender.gameObject.name = "Entity" + boardEntity.GetUId();
			boardEntityRender.transform.SetParent(transform);
			// Awake must run before Init, as it hides the labels Init shows.
			boardEntityRender.gameObject.SetActive(true);
			Vector3 stagingPosition;
			if(boardEntity.owner == Player.me && stagingPositions.TryGetValue(boardEntity.type, out stagingPosition)) {
				boardEntityRender.SetSelectionPosition(stagingPosition);
			}
			boardEntityRender.Init(boardEntity);
			boardEntityRenders[boardEntity] = boardEntityRender;
			createdObjects.Add(boardEntityRender.gameObject);
		}

		for(int x = 0; x < board.width; x++) {
			CreateLabel(((char)('A' + x)).ToString(), x, -1);
		}
		for(int y = 0; y < board.length; y++) {
			CreateLabel((board.length - y).ToString(), -1, y);
		}
	}

	BoardTileRender CreateTile(string name, int x, int y, Transform parent) {
		BoardTileRender tile = Instantiate(boardTilePrefab);
		tile.gameObject.name = name;
		tile.transform.SetParent(parent);
		tile.transform.position = new Vector3(x * TILE_SIZE, 0f, -y * TILE_SIZE);
		tile.gameObject.SetActive(true);
		createdObjects.Add(tile.gameObject);
		return tile;
	}

	void CreateLabel(string text, int x, int y) {
		BoardAxisLabelRender label = Instantiate(boardAxisLabelPrefab);
		label.gameObject.name = "Label" + text;
		label.transform.SetParent(transform);
		label.transform.position = new Vector3(x * TILE_SIZE, 0f, -y * TILE_SIZE);
		label.gameObject.SetActive(true);
		label.Init(text);
		createdObjects.Add(label.gameObject);
	}

	public void Clear() {
		StopAllCoroutines();
		GameUIManager.instance.OnSelectedBoardEntity(null);
		foreach(GameObject createdObject in createdObjects) {
			Destroy(createdObject);
		}
		createdObjects.Clear();
		boardTileRenders = new BoardTileRender[0, 0];
		stagingTileRenders.Clear();
		boardEntityRenders.Clear();
		stagingRoot = null;
	}

	public BoardTileRender GetBoardTileRenderByPosition(BoardPosition boardPosition) {
		return boardTileRenders[boardPosition.x, boardPosition.y];
	}

	public BoardEntityRender GetBoardEntityRenderByEntity(BoardEntity boardEntity) {
		BoardEntityRender boardEntityRender;
		boardEntityRenders.TryGetValue(boardEntity, out boardEntityRender);
		return boardEntityRender;
	}

	public void ClearAllBoardTileRenderStates() {
		foreach(BoardTileRender tile in boardTileRenders) {
			ClearStates(tile);
		}
		stagingTileRenders.ForEach(ClearStates);
	}

	void ClearStates(BoardTileRender tile) {
		tile.SetHoverState(BoardTileRender.HoverState.None);
		tile.SetSelectedState(BoardTileRender.SelectedState.Unselected);
		tile.SetPathState(BoardTileRender.PathState.None);
	}

	/// <summary>
	/// Plays each step, letting the model move the piece after its animation; a step onto an enemy
	/// plays the conflict. onDone runs after the last step.
	/// </summary>
	public void PlayTurnAction(TurnAction action, Action onDone) {
		StartCoroutine(PlayTurnActionCo(action, onDone));
	}

	IEnumerator PlayTurnActionCo(TurnAction action, Action onDone) {
		BoardEntityRender render = GetBoardEntityRenderByEntity(action.boardEntity);
		List<TurnActionMove> subMoves = action.subMoves;
		for(int i = 0; i < subMoves.Count; i++) {
			render.AnimateMove(subMoves[i].endPosition, i + 1 < subMoves.Count ? subMoves[i + 1].endPosition : null, i > 0 ? subMoves[i - 1].endPosition : null);
			yield return WaitForRenders(render);
			BoardEntity defender = Game.instance.ApplyTurnActionMove(action.boardEntity, subMoves[i]);
			render.CustomUpdate();
			render.UpdateVisibility();
			if(defender != null) {
				yield return PlayConflictCo(render, GetBoardEntityRenderByEntity(defender));
			}
		}
		onDone();
	}

	IEnumerator PlayConflictCo(BoardEntityRender attackerRender, BoardEntityRender defenderRender) {
		BoardEntity attacker = attackerRender.boardEntity;
		BoardEntity defender = defenderRender.boardEntity;
		if(defender.IsMinefield()) {
			// The minefield lifts its victim before both meet at the tile centre.
			attackerRender.AnimateIntoMinefield();
			yield return WaitForRenders(attackerRender);
			attackerRender.AnimateConflictPrep(MINEFIELD_CONFLICT);
			defenderRender.AnimateConflictPrep(MINEFIELD_CONFLICT);
		} else {
			attackerRender.AnimateConflictPrep(0);
			defenderRender.AnimateConflictPrep(1);
		}
		yield return WaitForRenders(attackerRender, defenderRender);
		Game.instance.ResolveConflict(attacker, defender);
		attackerRender.UpdateVisibility();
		defenderRender.UpdateVisibility();
		attackerRender.AnimateConflict(0);
		defenderRender.AnimateConflict(attacker.state == BoardEntity.State.DESTROYED ? 1 : 0);
		yield return WaitForRenders(attackerRender, defenderRender);
		attackerRender.AnimatePostConflict();
		defenderRender.AnimatePostConflict();
		yield return WaitForRenders(attackerRender, defenderRender);
		// One more frame so each explosion has gone back to its pool before its holder is hidden.
		yield return null;
		attackerRender.gameObject.SetActive(attacker.state != BoardEntity.State.DESTROYED);
		defenderRender.gameObject.SetActive(defender.state != BoardEntity.State.DESTROYED);
	}

	IEnumerator WaitForRenders(params BoardEntityRender[] renders) {
		while(Array.Exists(renders, (BoardEntityRender render) => render.isAnimating)) {
			yield return null;
		}
	}
}
