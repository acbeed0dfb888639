using System.Collections.Generic;
using UnityEngine;

public class BoardEntity {

	public enum Type { LIGHT_FIGHTER, HEAVY_FIGHTER, SEARCHER, CARRIER, NEGASPHERE, BATTLE_CRUISER, DREADNOUGHT, DOOMSTAR, QUANTUM_SHIP, COMMAND_SHIP, MINEFIELD, BLACK_HOLE, LONG_LANCE }
	public enum State { SELECTION, HIDDEN, REVEALED, DESTROYED }
	public enum PowerType { ATTACK, DEFENCE }

	// Attack and defence per type.
	static readonly Dictionary<Type, int[]> powers = new Dictionary<Type, int[]> {
		{ Type.LIGHT_FIGHTER, new[]{2, 1} }, { Type.HEAVY_FIGHTER, new[]{3, 2} }, { Type.SEARCHER, new[]{1, 1} },
		{ Type.CARRIER, new[]{3, 4} }, { Type.NEGASPHERE, new[]{2, 5} }, { Type.BATTLE_CRUISER, new[]{5, 4} },
		{ Type.DREADNOUGHT, new[]{6, 6} }, { Type.DOOMSTAR, new[]{8, 7} }, { Type.QUANTUM_SHIP, new[]{4, 3} },
		{ Type.COMMAND_SHIP, new[]{1, 1} }, { Type.MINEFIELD, new[]{0, 999} }, { Type.BLACK_HOLE, new[]{0, 0} },
		{ Type.LONG_LANCE, new[]{0, 0} }
	};
	static readonly BoardPosition[] steps = { new BoardPosition(0, -1), new BoardPosition(0, 1), new BoardPosition(-1, 0), new BoardPosition(1, 0) };

	public int id;
	public Type type;
	public State state = State.SELECTION;
	public Player owner;
	public BoardPosition position;
	public BoardPosition direction;
	public BoardPosition preselectedPosition;
	// Set once an unseen fighter has shown itself by a two-tile step.
	public bool isKnownFighter;

	public float aiImmediateDanger;
	public float aiThreatToAI;
	public bool aiIsBeingIgnored;
	BoardPosition originalPosition;

	public BoardEntity(Type type, Player owner, int id) {
		this.type = type;
		this.owner = owner;
		this.id = id;
		direction = new BoardPosition(0, (owner != null && owner.id == 1) ? 1 : -1);
	}

	/// <summary>
	/// Unique on the board and never 0; black holes (no owner) count as a third side.
	/// </summary>
	public int GetUId() {
		return ((owner == null) ? 3 : owner.id + 1) * 1000 + id;
	}

	// Keeps the reference: PlaceBoardEntities removes the same object from its lists.
	public void SetPosition(BoardPosition position) {
		this.position = position;
	}

	public void StoreOriginalPosition() {
		originalPosition = position;
	}

	public void ResetToOriginalPosition() {
		position = originalPosition;
	}

	public void ResetAI() {
		aiImmediateDanger = 0;
		aiThreatToAI = 0;
		aiIsBeingIgnored = false;
	}

	public bool IsCommandShip() {
		return type == Type.COMMAND_SHIP;
	}

	public bool IsMinefield() {
		return type == Type.MINEFIELD;
	}

	public bool IsFighter() {
		return type == Type.LIGHT_FIGHTER || type == Type.HEAVY_FIGHTER;
	}

	public bool IsAlive() {
		return state != State.DESTROYED;
	}

	public bool CanMove() {
		return IsAlive() && position != null && type != Type.MINEFIELD && type != Type.BLACK_HOLE;
	}

	public bool CanPlayerSee(Player player) {
		return owner == null || owner == player || state == State.REVEALED || state == State.DESTROYED
			|| (player == Player.me && DevTools.isShowOppositionEntities);
	}

	public int GetPower(PowerType powerType) {
		return powers[type][(int)powerType];
	}

	/// <summary>
	/// The power the AI player may count on: the real one if it can see the piece, the strongest
	/// fighter's for a known fighter, else the average of the unseen pieces.
	/// </summary>
	public float EstimatePowerByAI(PowerType powerType, float average, Type attackerType) {
		if (CanPlayerSee(AILogic.aiPlayer)) {
			return GetPower(powerType);
		}
		if (isKnownFighter) {
			return powers[Type.HEAVY_FIGHTER][(int)powerType];
		}
		return average;
	}

	public string GetName() {
		string name = type.ToString().Replace('_', ' ').ToLowerInvariant();
		return System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(name);
	}

	public string GetPowerIconLabel() {
		if (type == Type.BLACK_HOLE) {
			return string.Empty;
		}
		return GetPower(PowerType.ATTACK) + "/" + GetPower(PowerType.DEFENCE);
	}

	public string GetAttackSFX() {
		return IsFighter() ? "Fighter_Attack" : "CapitalShip_Attack";
	}

	public string GetExplosionSFX() {
		return (IsFighter() || IsMinefield()) ? "Explosion_Small" : "Explosion_Large";
	}

	/// <summary>
	/// One-tile steps and fighters' two-tile steps from the start position (includeSteps), or the
	/// warps out of the black holes around a step's end (includeSteps false). A null sequence means
	/// the game's current action of this piece; its holes are not used again.
	/// </summary>
	public List<TurnActionMove> GetPossibleActionMoves(bool isRetreat = false, TurnAction sequence = null, BoardPosition fromPosition = null, bool includeSteps = true) {
		Game game = Game.instance;
		Board board = game.board;
		List<TurnActionMove> moves = new List<TurnActionMove>();
		if (!CanMove()) {
			return moves;
		}
		if (sequence == null && game.currentTurnAction != null && game.currentTurnAction.boardEntity == this) {
			sequence = game.currentTurnAction;
		}
		BoardPosition from = fromPosition ?? position;
		if (includeSteps) {
			AddSteps(moves, from, IsFighter(), isRetreat);
			return moves;
		}
		if (!IsEmpty(from)) {
			return moves;
		}
		foreach (BoardEntity hole in board.GetSurroundingBlackHoles(from)) {
			int uId = hole.GetUId();
			if (sequence != null && sequence.subMoves.Exists(m => m.blackHoleUId == uId)) {
				continue;
			}
			foreach (BoardPosition dir in Board.GetWarpDirections(hole.position, from)) {
				BoardPosition end = from + dir * 2;
				if (IsEmpty(from + dir) && IsFreeEnd(end)) {
					moves.Add(new TurnActionMove{ endPosition = end, blackHoleUId = uId, boardEntity = this, isRetreat = isRetreat });
				}
			}
		}
		return moves;
	}

	// On the board, not a black hole and not one of the owner's other pieces.
	bool IsFreeEnd(BoardPosition pos) {
		Board board = Game.instance.board;
		if (!board.IsOnBoard(pos)) {
			return false;
		}
		BoardEntity ent = board.GetBoardEntityByPosition(pos, this);
		return ent == null || (ent.owner != null && ent.owner != owner);
	}

	bool IsEmpty(BoardPosition pos) {
		return Game.instance.board.IsOnBoard(pos) && Game.instance.board.GetBoardEntityByPosition(pos, this) == null;
	}

	/// <summary>
	/// The straight one- and two-tile steps any unseen piece might make.
	/// </summary>
	public List<TurnActionMove> GetUnknownPossibleActionMoves() {
		List<TurnActionMove> moves = new List<TurnActionMove>();
		AddSteps(moves, position, true, false);
		return moves;
	}

	// One-tile steps, and two tiles straight over an empty tile when twoTiles.
	void AddSteps(List<TurnActionMove> moves, BoardPosition from, bool twoTiles, bool isRetreat) {
		foreach (BoardPosition step in steps) {
			BoardPosition end = from + step;
			if (!IsFreeEnd(end)) {
				continue;
			}
			moves.Add(new TurnActionMove{ endPosition = end, boardEntity = this, isRetreat = isRetreat });
			if (twoTiles && IsEmpty(end) && IsFreeEnd(end + step)) {
				moves.Add(new TurnActionMove{ endPosition = end + step, boardEntity = this, isRetreat = isRetreat });
			}
		}
	}

	/// <summary>
	/// A TurnAction for every first step and every prefix of a warp chain that follows it. The
	/// moves are the same from a trial position (isSubsequent).
	/// </summary>
	public List<TurnAction> GetAllPossibleMoveTurnActions(bool isSubsequent) {
		List<TurnAction> ret = new List<TurnAction>();
		foreach (TurnActionMove step in GetPossibleActionMoves()) {
			AddTurnActions(new List<TurnActionMove>(), step, ret);
		}
		return ret;
	}

	void AddTurnActions(List<TurnActionMove> previous, TurnActionMove move, List<TurnAction> ret) {
		TurnAction action = new TurnAction{ type = TurnAction.Type.MOVE, boardEntity = this, boardEntityId = id, startPosition = position, targetPosition = move.endPosition };
		action.subMoves.AddRange(previous);
		action.subMoves.Add(move);
		ret.Add(action);
		foreach (TurnActionMove warp in GetPossibleActionMoves(false, action, move.endPosition, false)) {
			AddTurnActions(action.subMoves, warp, ret);
		}
	}

	public override string ToString() {
		return type + " id:" + id + " owner:" + ((owner == null) ? "-" : owner.id.ToString()) + " pos:" + position + " " + state;
	}
}
