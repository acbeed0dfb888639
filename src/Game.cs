using System.Collections;
using System.Collections.Generic;
using MiroRix.UI;
using UnityEngine;

/// <summary>
/// One game between Player.me (player 0) and the AI or a remote player (player 1): setup, turns,
/// conflicts and the end. GameRender plays each submitted action and calls back here.
/// </summary>
public class Game {

	public enum Mode { INTRO, FULL }
	public enum State { PLACEMENT, IN_PROGRESS, ENDED }

	public static Game instance;

	public GameSettings settings;
	// False for an online board: its remote side never moves here.
	public bool isAIGame;
	public Board board;
	public List<Player> players;
	public State state = State.PLACEMENT;
	public Player currentPlayer;
	// The turn being composed: one action of one piece.
	public Turn currentTurn;
	public TurnAction currentTurnAction;
	public bool isProcessingTurnAction;

	/// <summary>
	/// Builds the board and both fleets, lets the AI place its fleet and shows the board.
	/// </summary>
	public static Game Create(GameSettings settings, bool isAIGame = true) {
		settings.Populate();
		Game game = new Game();
		instance = game;
		game.settings = settings;
		game.isAIGame = isAIGame;
		game.players = new List<Player>{
			new Player{ id = 0, name = DoomstarUser.me.name },
			new Player{ id = 1, name = settings.ai.character.GetName(), ai = settings.ai }
		};
		Player.me = game.players[0];
		game.board = new Board(settings, game.players);
		AILogic.Init(game, game.players[1], game.players[0]);
		AILogic.PlaceBoardEntities();
		// Pieces Player.me does not place (the AI's fleet, black holes) are preselected.
		foreach (BoardEntity ent in game.board.entities) {
			if (ent.owner != Player.me) {
				ent.preselectedPosition = ent.position;
			}
		}
		GameRender.instance.Init(game);
		game.board.UpdatePlacementBoardEntityQuantities();
		if (game.isAIGame) {
			DoomstarUser.me.RecordStartAIGame();
			AILogic.TriggerDialogue(Lexicon.CharacterTextType.Hello);
		}
		return game;
	}

	public static void Quit() {
		GameRender.instance.Clear();
		AILogic.Clear();
		instance = null;
		Player.me = null;
	}

	public bool IsGameOver() {
		return state == State.ENDED;
	}

	public bool IsMyTurn() {
		return state == State.IN_PROGRESS && currentPlayer == Player.me;
	}

	/// <summary>
	/// Called when the last of Player.me's pieces is placed: every placed piece goes HIDDEN and
	/// player 0 moves.
	/// </summary>
	public void StartGame() {
		state = State.IN_PROGRESS;
		foreach (BoardEntity ent in board.entities) {
			if (ent.owner != null) {
				ent.state = BoardEntity.State.HIDDEN;
			}
		}
		RefreshRenders();
		StartTurn(players[0]);
	}

	public void ToggleEnemyVisibility(bool isVisible) {
		RefreshRenders();
	}

	void RefreshRenders() {
		foreach (BoardEntity ent in board.entities) {
			if (ent.IsAlive()) {
				GameRender.instance.GetBoardEntityRenderByEntity(ent).UpdateVisibility();
			}
		}
	}

	// One entry per piece of the player that has a step to make.
	public List<TurnAction> GetValidBoardEntitiesToAct(Player player) {
		List<TurnAction> ret = new List<TurnAction>();
		foreach (BoardEntity ent in board.GetBoardEntitiesByPlayer(player)) {
			if (ent.GetPossibleActionMoves().Count > 0) {
				ret.Add(new TurnAction{ type = TurnAction.Type.MOVE, boardEntity = ent, boardEntityId = ent.id, startPosition = ent.position });
			}
		}
		return ret;
	}

	public bool CanMoveBoardEntity(BoardEntity entity) {
		return state == State.IN_PROGRESS && entity.owner == currentPlayer && entity.GetPossibleActionMoves().Count > 0;
	}

	/// <summary>
	/// Records a step of the piece's action; the board changes only when the action is played.
	/// </summary>
	public void AddTurnActionMove(BoardEntity entity, TurnActionMove move) {
		if (currentTurnAction == null || currentTurnAction.boardEntity != entity) {
			currentTurn = new Turn{ playerId = entity.owner.id };
			currentTurnAction = new TurnAction{ type = TurnAction.Type.MOVE, boardEntity = entity, boardEntityId = entity.id, startPosition = entity.position };
			currentTurn.actions.Add(currentTurnAction);
		}
		move.boardEntity = entity;
		currentTurnAction.subMoves.Add(move);
		currentTurnAction.targetPosition = move.endPosition;
	}

	public void ClearCurrentTurnAction() {
		if (currentTurn != null) {
			currentTurn.ClearBoardSequence(null);
		}
		currentTurn = null;
		currentTurnAction = null;
		GameRender.instance.ClearAllBoardTileRenderStates();
	}

	public BoardPosition GetCurrentMoveLastSelectedPosition() {
		return (currentTurnAction == null) ? null : currentTurnAction.targetPosition;
	}

	public bool HasCurrentTurnSequenceUsedBlackHole(BoardEntity entity, BoardEntity blackHole) {
		return currentTurnAction != null && currentTurnAction.boardEntity == entity && currentTurnAction.subMoves.Exists(move => move.blackHoleUId == blackHole.GetUId());
	}

	/// <summary>
	/// Plays the current action through GameRender, after which it is no longer the one being
	/// chosen; with no action the turn passes.
	/// </summary>
	public void SubmitTurnAction() {
		if (currentTurnAction == null) {
			EndTurn();
			return;
		}
		TurnAction action = currentTurnAction;
		currentTurn = null;
		currentTurnAction = null;
		isProcessingTurnAction = true;
		GameRender.instance.ClearAllBoardTileRenderStates();
		GameRender.instance.PlayTurnAction(action, OnTurnActionPlayed);
	}

	void OnTurnActionPlayed() {
		isProcessingTurnAction = false;
		EndTurn();
	}

	/// <summary>
	/// Moves the piece to the step's end once its animation is over and faces it along the step;
	/// returns the enemy piece there, if any.
	/// </summary>
	public BoardEntity ApplyTurnActionMove(BoardEntity entity, TurnActionMove move) {
		BoardPosition from = entity.position;
		entity.direction = (move.endPosition - from).ToDirection();
		if (entity.IsFighter() && move.blackHoleUId == 0 && BoardPosition.OrthogonalDistance(from, move.endPosition) == 2 && entity.state == BoardEntity.State.HIDDEN) {
			entity.isKnownFighter = true;
		}
		BoardEntity defender = board.GetBoardEntityByPositionAndPlayer(move.endPosition, entity.owner.GetOpponent());
		entity.SetPosition(move.endPosition);
		return defender;
	}

	/// <summary>
	/// Reveals both pieces and compares attack with defence: the lower side is destroyed, both on a
	/// tie.
	/// </summary>
	public void ResolveConflict(BoardEntity attacker, BoardEntity defender) {
		attacker.state = BoardEntity.State.REVEALED;
		defender.state = BoardEntity.State.REVEALED;
		int attack = attacker.GetPower(BoardEntity.PowerType.ATTACK);
		int defence = defender.GetPower(BoardEntity.PowerType.DEFENCE);
		if (attack >= defence) {
			defender.state = BoardEntity.State.DESTROYED;
		}
		if (attack <= defence) {
			attacker.state = BoardEntity.State.DESTROYED;
		}
		attacker.owner.lastAffectedBoardEntity = attacker;
		defender.owner.lastAffectedBoardEntity = defender;
		if (!isAIGame) {
			return;
		}
		BoardEntity aiEntity = (attacker.owner == players[1]) ? attacker : defender;
		BoardEntity otherEntity = (aiEntity == attacker) ? defender : attacker;
		if (!otherEntity.IsAlive()) {
			AILogic.OnEntityCaptured();
		}
		AILogic.TriggerDialogue(aiEntity.IsAlive() ? Lexicon.CharacterTextType.ConflictWon : (otherEntity.IsAlive() ? Lexicon.CharacterTextType.ConflictLost : Lexicon.CharacterTextType.ConflictDrawn));
	}

	void EndTurn() {
		if (isAIGame && currentPlayer == players[1]) {
			AILogic.OnEndTurn();
		}
		bool isMyCommandLost = IsCommandShipLost(players[0]);
		bool isEnemyCommandLost = IsCommandShipLost(players[1]);
		if (isMyCommandLost && isEnemyCommandLost) {
			End(null, "Both command ships were destroyed.");
		} else if (isMyCommandLost) {
			End(players[1], "Your command ship was destroyed.");
		} else if (isEnemyCommandLost) {
			End(players[0], "The enemy command ship was destroyed.");
		} else {
			StartTurn(currentPlayer.GetOpponent());
		}
	}

	bool IsCommandShipLost(Player player) {
		return board.entities.Exists(ent => ent.owner == player && ent.IsCommandShip() && !ent.IsAlive());
	}

	void StartTurn(Player player) {
		currentPlayer = player;
		if (GetValidBoardEntitiesToAct(player).Count == 0) {
			End(player.GetOpponent(), player.IsMe() ? "You have nothing left that can move." : "The enemy has nothing left that can move.");
		} else if (player.IsMe() ? DevTools.isAIPlayMoves : isAIGame) {
			GameRender.instance.StartCoroutine(PlayAITurnCo(player));
		}
	}

	IEnumerator PlayAITurnCo(Player player) {
		isProcessingTurnAction = true;
		AILogic.aiPlayer = player;
		AILogic.aiOpponent = player.GetOpponent();
		yield return AILogic.CalculateTurnSequenceCo();
		isProcessingTurnAction = false;
		AILogic.ConfirmMove();
		AILogic.aiPlayer = players[1];
		AILogic.aiOpponent = players[0];
	}

	/// <summary>
	/// A null winner is a draw. Says the result, lets the AI speak and records the user's stats; a
	/// campaign win completes the scenario and processes its WIN triggers.
	/// </summary>
	void End(Player winner, string message) {
		state = State.ENDED;
		string title = (winner == null) ? "Draw" : (winner.IsMe() ? "Victory" : "Defeat");
		WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams{ title = title, message = message });
		if (!isAIGame) {
			return;
		}
		if (winner == null) {
			DoomstarUser.me.RecordDrawnAIGame();
			return;
		}
		AILogic.TriggerDialogue(winner.IsMe() ? Lexicon.CharacterTextType.Defeat : Lexicon.CharacterTextType.Victory);
		if (winner.IsMe()) {
			DoomstarUser.me.RecordWinAIGame();
			if (settings.scenario != null) {
				DoomstarUser.me.CompleteScenario(settings.scenario.id);
				foreach (Trigger trigger in settings.scenario.triggers) {
					if (trigger.type == Trigger.Type.WIN) {
						trigger.Process();
					}
				}
			}
		}
	}
}
