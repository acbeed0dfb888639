/*
 * Drives a computer opponent: it places the AI's pieces at setup, then on each action scores every
 * reachable move of its pieces and submits one of the best. Init stores the game, both players and
 * the AI settings in static fields that the other methods read, so it has to run first, and Clear
 * drops those references. CalculateTurnSequence runs a coroutine that fills allPossibleTurnActions
 * sorted by weight, with ParsePersonality turning per-tile estimates into each weight. ConfirmMove
 * then picks at random among the top entries and submits the turn. currentAggression scales attack
 * weights; OnEndTurn changes it and OnEntityCaptured resets it to the configured value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds all of its state in static fields, so one AI player is driven at a time, namely the one
/// passed to Init.
/// </summary>
public class AILogic
{
	/// <summary>
	/// Cached by Init; ai supplies setupIntelligence, aggression, the percentile and weight limits,
	/// and the character used for dialogue.
	/// </summary>
	static Game game;
	static AI ai;
	public static Player aiPlayer;
	public static Player aiOpponent;

	/// <summary>
	/// Per-calculation working lists, rebuilt at the start of CalculateTurnSequenceCo.
	/// </summary>
	static List<BoardEntity> aiEntities;
	static List<TurnAction> validAiEntityActions;
	/// <summary>
	/// Rebuilt only while no turn is in progress, so later actions in the same turn reuse the list
	/// from the first calculation of that turn.
	/// </summary>
	static List<TurnAction> validOppEntityActions;
	static List<BoardEntity> oppEntities;
	/// <summary>
	/// Opponent entities the AI can neither see nor knows to be fighters; their power lists are
	/// averaged into the estimates used for hidden pieces.
	/// </summary>
	static List<BoardEntity> unknownOppEntities = new List<BoardEntity>();
	static List<int> unknownOppDefPowerList;
	static List<int> unknownOppAttPowerList;

	/// <summary>
	/// Every scored candidate move from the last calculation, sorted by descending aiWeight;
	/// ConfirmMove picks from its head.
	/// </summary>
	public static List<TurnAction> allPossibleTurnActions = new List<TurnAction>();
	/// <summary>
	/// The same actions grouped per entity, each list keeping the descending weight order.
	/// </summary>
	public static Dictionary<BoardEntity, List<TurnAction>> entityPossibleTurnActions = new Dictionary<BoardEntity, List<TurnAction>>();
	/// <summary>
	/// Multiplier on attack weights in ParsePersonality; starts at ai.aggression, changes in
	/// OnEndTurn and resets in OnEntityCaptured.
	/// </summary>
	public static float currentAggression = 0;

	/// <summary>
	/// AI entity count minus opponent count at the last calculation, e.g. 7 against 9 gives -2; a
	/// negative value raises the attack threshold, lowers attack weights and slows aggression
	/// growth.
	/// </summary>
	static int entityDifference;

	/// <summary>
	/// Also resets aggression to the configured starting value, so it has to run before any other
	/// method for a new game.
	/// </summary>
	public static void Init(Game game, Player aiPlayer, Player opponent)
	{
		AILogic.game = game;
		ai = game.settings.ai;
		AILogic.aiPlayer = aiPlayer;
		AILogic.aiOpponent = opponent;

		currentAggression = ai.aggression;
	}

	/// <summary>
	/// Wraps one text type in a list; returns what the chat box's Display returns, or 0 when the
	/// character has no text.
	/// </summary>
	public static float TriggerDialogue (Lexicon.CharacterTextType type, bool isTimed = true)
	{
		return TriggerDialogue(new List<Lexicon.CharacterTextType>{type}, isTimed);
	}

	public static float TriggerDialogue (List<Lexicon.CharacterTextType> types, bool isTimed = true)
	{
		List<string> texts = new List<string>();

		// Empty lookups are dropped, so nothing is displayed when every type has no text for this
		// character.
		for (int i = 0; i < types.Count; i++)
		{
			string text = Lexicon.GetCharacterText(types[i], ai.character);
			if (text.Length > 0) texts.Add(text);
		}

		if (texts.Count > 0) return GameUIManager.instance.player2Panel.chatBox.Display(texts, isTimed);

		return 0;
	}

	public static void ResetDialogue ()
	{
		GameUIManager.instance.player2Panel.chatBox.Reset();
	}

	/// <summary>
	/// Only the game and player references are dropped; the turn lists and aggression keep their
	/// values until the next Init or calculation.
	/// </summary>
	public static void Clear ()
	{
		game = null;
		aiPlayer = null;
		aiOpponent = null;
	}

	/// <summary>
	/// Places unplaced AI entities in a fixed order: command ship, minefields, then for expert
	/// setup doomstars and dreadnoughts, and finally the board places the rest at random. Each step
	/// removes used tiles from its row lists so later steps cannot pick them again.
	/// </summary>
	public static void PlaceBoardEntities ()
	{
		int rnd;
		// Only entities without a position are placed; this local list shadows the static
		// aiEntities.
		List<BoardEntity> aiEntities = game.board.GetBoardEntitiesByPlayer(aiPlayer).FindAll (delegate(BoardEntity ent) {
			return ent.position == null;
		});
		List<BoardPosition> selectionPositions = game.board.GetSelectionPositions(aiPlayer);

		// front and back row determination 
		int backRowPosY = (aiPlayer.id == 0) ? -999 : 999;
		// Player 0's back row is the largest y among its selection tiles and player 1's the
		// smallest; e.g. selection rows 0 to 2 for player 0 give back row 2 and front row 0.
		foreach (BoardPosition pos in selectionPositions)
		{
			if (aiPlayer.id == 0)
			{
				backRowPosY = Mathf.Max(backRowPosY, pos.y);
			}
			else
			{
				backRowPosY = Mathf.Min(backRowPosY, pos.y);
			}
		}
		List<BoardPosition> backRowPositions = selectionPositions.FindAll(delegate(BoardPosition pos)
		{
			return pos.y == backRowPosY;
		});

		// Starts from the opposite sentinel so the first tile always replaces it.
		int frontRowPosY = (aiPlayer.id == 0) ? 999 : -999;
		foreach (BoardPosition pos in selectionPositions)
		{
			if (aiPlayer.id == 0)
			{
				frontRowPosY = Mathf.Min(frontRowPosY, pos.y);
			}
			else
			{
				frontRowPosY = Mathf.Max(frontRowPosY, pos.y);
			}
		}
		List<BoardPosition> frontRowPositions = selectionPositions.FindAll(delegate(BoardPosition pos)
		{
			return pos.y == frontRowPosY;
		});

		// command ship
		BoardEntity commandShipEntity = aiEntities.Find(ent => ent.IsCommandShip());
		if (commandShipEntity != null)
		{
			switch (ai.setupIntelligence)
			{
			// Basic and good setups put the command ship on a random back-row tile.
			case AI.SetupIntelligence.BASIC:
			case AI.SetupIntelligence.GOOD:
				rnd = UnityEngine.Random.Range(0, backRowPositions.Count);
				commandShipEntity.SetPosition(backRowPositions[rnd]);
				backRowPositions.RemoveAt(rnd);
				break;
			case AI.SetupIntelligence.EXPERT:
				// Expert setup in INTRO or FULL mode may also use the front-row tile at column 2
				// for player 0 or width - 3 for player 1, so the chosen tile is removed from both
				// row lists.
				if (game.settings.mode == Game.Mode.INTRO || game.settings.mode == Game.Mode.FULL)
				{
					List<BoardPosition> availablePositions = new List<BoardPosition>(backRowPositions);
					if (aiPlayer.id == 0)
					{
						availablePositions.AddRange(frontRowPositions.FindAll(_pos => _pos.x == 2));
					}
					else if (aiPlayer.id == 1)
					{
						availablePositions.AddRange(frontRowPositions.FindAll(_pos => _pos.x == game.board.width - 3));
					}

					rnd = UnityEngine.Random.Range(0, availablePositions.Count);
					BoardPosition pos = availablePositions[rnd];
					commandShipEntity.SetPosition(pos);
					backRowPositions.Remove(pos);
					frontRowPositions.Remove(pos);
				}
				else
				{
					rnd = UnityEngine.Random.Range(0, backRowPositions.Count);
					commandShipEntity.SetPosition(backRowPositions[rnd]);
					backRowPositions.RemoveAt(rnd);
				}
				break;
			}

			// Keeps selectionPositions in step with the placed command ship.
			selectionPositions.Remove(commandShipEntity.position);
		}

		// minefield
		aiEntities.FindAll(ent => ent.IsMinefield()).ForEach(delegate(BoardEntity ent) {
			// Up to 51 tries (50 down to 0); if every try is rejected the minefield stays unplaced
			// and is left for RandomlyPlaceBoardEntities.
			for (int attempts = 50; attempts >= 0; attempts--)
			{
				rnd = UnityEngine.Random.Range(0, frontRowPositions.Count);
				BoardPosition pos = frontRowPositions[rnd];
				bool canPlace = true;

				// Expert setup rejects a front tile directly ahead of its own command ship: the
				// checked tile is one row toward the back, y + 1 for player 0 and y - 1 for player
				// 1.
				if (ai.setupIntelligence == AI.SetupIntelligence.EXPERT)
				{
					BoardPosition posToCheck = pos.Clone();

					if (aiPlayer.id == 0)
					{
						posToCheck.y++;
					}
					if (aiPlayer.id == 1)
					{
						posToCheck.y--;
					}

					BoardEntity entCheck = game.board.GetBoardEntityByPositionAndPlayer(posToCheck, aiPlayer);
					if (entCheck != null && entCheck.type == BoardEntity.Type.COMMAND_SHIP)
					{
						canPlace = false;
					}
				}

				if (canPlace)
				{
					ent.SetPosition(pos);
					frontRowPositions.Remove(pos);
					selectionPositions.Remove(ent.position);
					break;
				}
			}
		});

		// doomstar or dreadnought
		if (ai.setupIntelligence == AI.SetupIntelligence.EXPERT)
		{
			// Expert setup only: these take random remaining front-row tiles while any are left,
			// and the rest wait for the random placement.
			List<BoardEntity> otherEnts = aiEntities.FindAll(_ent => _ent.type == BoardEntity.Type.DOOMSTAR || _ent.type == BoardEntity.Type.DREADNOUGHT);
			for (int i = 0; i < otherEnts.Count; i++)
			{
				BoardEntity ent = otherEnts[i];
				if (frontRowPositions.Count > 0)
				{
					rnd = UnityEngine.Random.Range(0, frontRowPositions.Count);
					ent.SetPosition(frontRowPositions[rnd]);

					frontRowPositions.RemoveAt(rnd);
				}
			}
		}

		// place remaining entities randomly
		game.board.RandomlyPlaceBoardEntities(aiPlayer);
	}

	public static void CalculateTurnSequence ()
	{
		// Runs the calculation as a coroutine on the GameRender instance, so
		// allPossibleTurnActions is filled only once it finishes, over more than one frame.
		GameRender.instance.StartCoroutine(CalculateTurnSequenceCo());
	}

	public static IEnumerator CalculateTurnSequenceCo ()
	{
		Debug.Log("AILogic.CalculateTurnSequenceCo() - aggression:" + currentAggression);

		// A one in four chance to show a thinking line and pause 0.2 seconds before working.
		float rnd = UnityEngine.Random.Range(0f, 1f);
		if (rnd < 0.25f)
		{
			TriggerDialogue(Lexicon.CharacterTextType.Thinking);
			yield return new WaitForSeconds(0.2f);
		}

		Board board = Game.instance.board;

		aiEntities = board.GetBoardEntitiesByPlayer(aiPlayer);
		oppEntities = board.GetBoardEntitiesByPlayer(aiOpponent);
		// Stored for ParsePersonality and OnEndTurn.
		entityDifference = aiEntities.Count - oppEntities.Count;

		int len = 0, len2 = 0, len3 = 0;
		int i = 0, j = 0, k = 0, l = 0;

		// init flags 
		len = aiEntities.Count;
		// StoreOriginalPosition has to come first: the scoring below moves entities onto candidate
		// tiles and restores them with ResetToOriginalPosition.
		for (i = 0; i < len; i++)
		{
			aiEntities[i].StoreOriginalPosition();
			aiEntities[i].ResetAI();
		}

		// Clears the per-tile AI scratch data so values from the previous calculation do not leak
		// in.
		for (i = 0; i < board.width; i++)
		{
			for (j = 0; j < board.length; j++)
			{
				board.tiles[i, j].ResetAI();
			}
		}

		// unknown opponent entities
		unknownOppEntities.Clear();
		len = oppEntities.Count;
		for (i = 0; i < len; i++)
		{
			BoardEntity ent = oppEntities[i];
			if (!ent.CanPlayerSee(aiPlayer) && !ent.isKnownFighter)
			{
				unknownOppEntities.Add(ent);
			}
		}

		unknownOppDefPowerList = new List<int>();
		unknownOppAttPowerList = new List<int>();
		int totalUnknownOppAttPower = 0;
		int totalUnknownOppDefPower = 0;
		for (i = 0; i < unknownOppEntities.Count; i++)
		{
			BoardEntity ent = unknownOppEntities[i];
			int val = ent.GetPower(BoardEntity.PowerType.DEFENCE);
			unknownOppDefPowerList.Add(ent.GetPower(BoardEntity.PowerType.DEFENCE));
			totalUnknownOppDefPower += val;

			val = ent.GetPower(BoardEntity.PowerType.ATTACK);
			unknownOppAttPowerList.Add(val);
			totalUnknownOppAttPower += val;
		}

		// These averages stand in for hidden opponents in EstimatePowerByAI; e.g. hidden attack
		// powers 2, 4 and 6 average to 4.
		float avgUnknownAttPower = (float)totalUnknownOppAttPower / unknownOppAttPowerList.Count;
		float avgUnknownDefPower = (float)totalUnknownOppDefPower / unknownOppDefPowerList.Count;
		Debug.Log("--avgUnknownDefPower:" + avgUnknownDefPower);

		// possible moves by opponent
		if (Game.instance.currentTurn == null)
		{
			// Only recomputed when no turn is in progress; later calls in the same turn reuse the
			// list from the earlier call.
			validOppEntityActions = Game.instance.GetValidBoardEntitiesToAct(aiOpponent);
		}
		len = validOppEntityActions.Count;
		Debug.Log("---validOppEntityActions.Count:" + validOppEntityActions.Count);

		// Yields a frame between gathering opponent actions and AI actions.
		yield return null;

		// possible moves by ai
		validAiEntityActions = Game.instance.GetValidBoardEntitiesToAct(aiPlayer);

		Debug.Log("---validAiEntityActions.Count:" + validAiEntityActions.Count);

		// filter duplicate reveals that may have been picked up with different entities over the same tile
		validAiEntityActions.RemoveAll(delegate(TurnAction action) {
			// After this filter each remaining action only supplies its boardEntity; the candidate
			// moves come from GetAllPossibleMoveTurnActions.
			return action.type == TurnAction.Type.REVEAL_ENTITY || action.type == TurnAction.Type.ACTIVATE_ENTITY;
		});

		allPossibleTurnActions.Clear();

		// True when no action is queued yet this turn; it enables the fighter assist check and
		// skips the queued-friend adjustment.
		bool isFirstActionInTurn = (Game.instance.currentTurn == null || Game.instance.currentTurn.actions.Count == 0);

		len = validAiEntityActions.Count;
		for (i = 0; i < len; i++)
		{ // for each entity on the board, return all of their turn actions
			TurnAction turnAction = validAiEntityActions[i];
			List<TurnAction> turnActionMoves = turnAction.boardEntity.GetAllPossibleMoveTurnActions(false);

			BoardTile currentBoardTile = board.tiles[turnAction.boardEntity.position.x, turnAction.boardEntity.position.y];

			// calculate danger for current position
			len3 = validOppEntityActions.Count;
			// For every live opponent that can end on this entity's current tile, the highest
			// estimate is kept in aiImmediateDanger, and opponents above 0.1 get an aiThreatToAI
			// score, 200 times larger when the tile holds the command ship, which later adds to
			// the weight of attacking them.
			for (k = 0; k < len3; k++)
			{
				TurnAction oppAction = validOppEntityActions[k];

				if (!oppAction.boardEntity.IsAlive())
				{
					continue;
				}

				List<TurnActionMove> oppMoves = null;

				// Visible opponents and known fighters use their real moves; the rest use the move
				// set for unknown entities.
				if (oppAction.boardEntity.CanPlayerSee(aiPlayer) || oppAction.boardEntity.isKnownFighter)
				{
					oppMoves = oppAction.boardEntity.GetPossibleActionMoves(false);
				}
				else
				{
					oppMoves = oppAction.boardEntity.GetUnknownPossibleActionMoves();
				}

				for (l = oppMoves.Count - 1; l >= 0; l--)
				{
					if (oppMoves[l].endPosition == turnAction.boardEntity.position)
					{ // is current position under attack
						float danger = oppAction.boardEntity.EstimatePowerByAI(BoardEntity.PowerType.DEFENCE, avgUnknownDefPower, turnAction.boardEntity.type);
						if (danger > turnAction.boardEntity.aiImmediateDanger)
						{
							turnAction.boardEntity.aiImmediateDanger = danger;
						}

						if (danger > 0.1f)
						{
							float threat = danger * ((turnAction.boardEntity.IsCommandShip()) ? 200 : 1);
							if (threat > oppAction.boardEntity.aiThreatToAI)
							{
								oppAction.boardEntity.aiThreatToAI = threat;
							}
						}
					}
				}
			}

			// calculates effect of subsequent moves
			len2 = turnActionMoves.Count;
			for (j = 0; j < len2; j++)
			{ // for each entity's possible action moves, find all possible first moves
				TurnAction move = turnActionMoves[j];
				// The last sub-move's end is the destination that gets scored.
				TurnActionMove endActionMove = move.subMoves[move.subMoves.Count - 1];

				BoardTile targetBoardTile = board.tiles[endActionMove.endPosition.x, endActionMove.endPosition.y];

				// black hole check
				int currentMoveCount = move.subMoves.Count - 1;
				TurnAction blackHoleOldMove;
				// Keeps one move per entity per destination tile: a new move is kept only if its
				// sub-move count is not above the stored one's, replacing it in the list; e.g.
				// stored 3 sub-moves, new 4 gives 3 >= 3 and is skipped, new 3 gives 2 < 3 and
				// replaces it.
				if (targetBoardTile.aiBlackHolesUsedPosition.TryGetValue(turnAction.boardEntity, out blackHoleOldMove))
				{
					if (currentMoveCount >= blackHoleOldMove.subMoves.Count)
					{
						continue;
					}

					allPossibleTurnActions.Remove(blackHoleOldMove);
				}
				
				// ParsePersonality reads the move count back from this entry, so it has to hold
				// the move being scored.
				targetBoardTile.aiBlackHolesUsedPosition[turnAction.boardEntity] = move;

				int currentAttackingPower = turnAction.boardEntity.GetPower(BoardEntity.PowerType.ATTACK);
				int currentDefensivePower = turnAction.boardEntity.GetPower(BoardEntity.PowerType.DEFENCE);

				BoardEntity potentialAttackBoardEntity = board.GetBoardEntityByPositionAndPlayer(endActionMove.endPosition, aiOpponent);

				// skip CommandShip if it is attacking a position immediately, make it less likely for the command ship to kill itself
				if (potentialAttackBoardEntity != null && move.boardEntity.type == BoardEntity.Type.COMMAND_SHIP)
				{
					continue;
				}

				// Moves the entity onto the destination so the lookups below see it there;
				// ResetToOriginalPosition undoes this.
				endActionMove.boardEntity = turnAction.boardEntity;
				endActionMove.boardEntity.SetPosition(endActionMove.endPosition);

				// Clears this entity's entries on the tile so values from an earlier move to the
				// same tile do not carry over.
				targetBoardTile.aiEstimatedDefence[endActionMove.boardEntity] = 0;
				targetBoardTile.aiSubsequentDanger[endActionMove.boardEntity] = 0;
				targetBoardTile.aiSubsequentAttackingPotential[endActionMove.boardEntity] = 0;
				targetBoardTile.aiAttackingPower[endActionMove.boardEntity] = 0;
				targetBoardTile.aiDefendingPower[endActionMove.boardEntity] = 0;

				// calculate effect of moving here
				List<TurnAction> subsequentTurnActions = endActionMove.boardEntity.GetAllPossibleMoveTurnActions(true);
				len3 = subsequentTurnActions.Count;
				// Each opponent reachable from the destination overwrites
				// aiSubsequentAttackingPotential, so the stored value is that of the last one
				// found.
				for (k = 0; k < len3; k++)
				{
					TurnAction subsequentTurnAction = subsequentTurnActions[k];
					int len4 = subsequentTurnAction.subMoves.Count;
					for (l = 0; l < len4; l++)
					{
						BoardEntity subsequentTargetEntity = Game.instance.board.GetBoardEntityByPositionAndPlayer (subsequentTurnAction.subMoves[l].endPosition, aiOpponent);

						if (subsequentTargetEntity != null)
						{
							targetBoardTile.aiSubsequentAttackingPotential[endActionMove.boardEntity] = subsequentTargetEntity.EstimatePowerByAI(BoardEntity.PowerType.DEFENCE, avgUnknownDefPower, move.boardEntity.type);

							if (targetBoardTile.aiSubsequentAttackingPotential[endActionMove.boardEntity] >= 998)
							// 999 defence power ships are block boarding our entities
							{
								targetBoardTile.aiSubsequentAttackingPotential[endActionMove.boardEntity] = 0;
							}
						}
					}
				}

				// Estimated defence is only set when a live opponent sits on the destination;
				// otherwise it stays 0, which ParsePersonality treats as having no target.
				if (potentialAttackBoardEntity != null && potentialAttackBoardEntity.IsAlive() && potentialAttackBoardEntity.position == endActionMove.boardEntity.position)
				{
					targetBoardTile.aiEstimatedDefence[endActionMove.boardEntity] = potentialAttackBoardEntity.EstimatePowerByAI(BoardEntity.PowerType.DEFENCE, avgUnknownDefPower, move.boardEntity.type);
				}

				// calculate danger for moving here
				len3 = validOppEntityActions.Count;
				// aiSubsequentDanger takes the attack estimate of an opponent that can reach the
				// destination; when several can, the last one checked is kept.
				for (k = 0; k < len3; k++)
				{
					TurnAction oppAction = validOppEntityActions[k];

					if (!oppAction.boardEntity.IsAlive())
					{
						continue;
					}

					List<TurnActionMove> oppMoves = null;

					if (oppAction.boardEntity.CanPlayerSee(aiPlayer) || oppAction.boardEntity.isKnownFighter)
					{
						oppMoves = oppAction.boardEntity.GetPossibleActionMoves(false);
					}
					else
					{
						oppMoves = oppAction.boardEntity.GetUnknownPossibleActionMoves();
					}

					for (l = oppMoves.Count - 1; l >= 0; l--)
					{
						if (oppMoves[l].endPosition == endActionMove.boardEntity.position)
						{
							targetBoardTile.aiSubsequentDanger[endActionMove.boardEntity] = oppAction.boardEntity.EstimatePowerByAI(BoardEntity.PowerType.ATTACK, avgUnknownAttPower, move.boardEntity.type);
						}
					}
				}

				endActionMove.boardEntity.ResetToOriginalPosition();

				// On later actions in a turn, a friendly entity already queued onto the same tile
				// changes the count: if its attack beats the defender's defence this move adds no
				// attack, otherwise both attacks add up, e.g. 3 plus 4 gives 7.
				if (!isFirstActionInTurn)
				{
					// if do not need to count original attacking power (actions have been captured in actionsQueue)
					BoardEntity friendQueued = Game.instance.board.GetBoardEntityByPositionAndPlayer(endActionMove.endPosition, aiPlayer);
					BoardEntity enemyCurr = Game.instance.board.GetBoardEntityByPositionAndPlayer(endActionMove.endPosition, aiOpponent);
					if (friendQueued != null && friendQueued != endActionMove.boardEntity)
					{
						// assumes they will be the victorious ones, determines combined ai.score
						if (friendQueued.GetPower(BoardEntity.PowerType.ATTACK) > enemyCurr.GetPower(BoardEntity.PowerType.DEFENCE))
						{
							currentAttackingPower = 0;
						}
						else
						{
							currentAttackingPower += friendQueued.GetPower(BoardEntity.PowerType.ATTACK);
						}
					}
				}

				// Placed on the destination again so the peripheral check sees it there.
				endActionMove.boardEntity.SetPosition(endActionMove.endPosition);
				
				int assistAttackingPower = 0;

				// only applies on first turn in complete free choice
				if (isFirstActionInTurn && turnAction.boardEntity.IsFighter() && potentialAttackBoardEntity != null)
				{
					// check if peripheral support can aid this attack with a fighter
					turnAction.boardEntity.aiIsBeingIgnored = true;

					// len still holds validAiEntityActions.Count here; the strongest other fighter
					// able to end on the same tile adds its attack, e.g. fighters of 2 and 3 that
					// both reach it add 3.
					for (int p=0; p<len; p++){
						TurnAction peripheralAction = validAiEntityActions[p];
						if (peripheralAction.boardEntity != turnAction.boardEntity && peripheralAction.boardEntity.IsFighter()){
							List<TurnAction> peripheralMoves = peripheralAction.boardEntity.GetAllPossibleMoveTurnActions(false);

							for (int m=peripheralMoves.Count - 1; m>=0; m--){
								TurnAction peripheralMove = peripheralMoves[m];
								if (peripheralMove.subMoves[peripheralMove.subMoves.Count - 1].endPosition == endActionMove.endPosition){
									int peripheralAttack = peripheralAction.boardEntity.GetPower(BoardEntity.PowerType.ATTACK);
									if (peripheralAttack > assistAttackingPower){
										assistAttackingPower = peripheralAttack;
									}
								}
							}
						}
					}
					turnAction.boardEntity.aiIsBeingIgnored = false;
				}

				endActionMove.boardEntity.ResetToOriginalPosition();

				currentAttackingPower += assistAttackingPower;
				
				// calculate prospect of attacking
				targetBoardTile.aiAttackingPower[endActionMove.boardEntity] = currentAttackingPower;
				targetBoardTile.aiDefendingPower[endActionMove.boardEntity] = currentDefensivePower;

				if (turnAction.boardEntity.type == BoardEntity.Type.DOOMSTAR)
				{
					Debug.Log("DOOMSTARRRRRRRRRRR - targetBoardTile.aiAttackingProspect[move.boardEntity]:" + targetBoardTile.aiEstimatedDefence[endActionMove.boardEntity] + ", targetBoardTile.aiSubsequentDanger[move.boardEntity]:" + targetBoardTile.aiSubsequentDanger[endActionMove.boardEntity] + ", dir:" + (endActionMove.endPosition - endActionMove.boardEntity.position));
				}

				// The weight combines the tile estimates stored above with this entity's attack
				// and defence.
				move.aiWeight = ParsePersonality(aiPlayer.ai, endActionMove.boardEntity, currentAttackingPower, currentDefensivePower, targetBoardTile, potentialAttackBoardEntity);

				allPossibleTurnActions.Add(move);
			}
		}

		// sort entities by weight
		allPossibleTurnActions.Sort (delegate(TurnAction move1, TurnAction move2) {
			// Swapping the operands sorts the highest weight first.
			return move2.aiWeight.CompareTo(move1.aiWeight);
		});

		entityPossibleTurnActions.Clear();
		len = allPossibleTurnActions.Count;
		// Iterating the sorted list keeps each entity's list in descending weight order.
		for (i = 0; i < len; i++)
		{
			TurnAction act = allPossibleTurnActions[i];

			List<TurnAction> actions;
			if (entityPossibleTurnActions.TryGetValue(act.boardEntity, out actions))
			{
				actions.Add(act);
			}
			else
			{
				entityPossibleTurnActions.Add(act.boardEntity, new List<TurnAction>{act});
			}
		}
	}

	/// <summary>
	/// Reads the list left by the last CalculateTurnSequenceCo run and always submits the turn,
	/// with no moves added when the list is empty.
	/// </summary>
	public static void ConfirmMove ()
	{
		GameRender.instance.ClearAllBoardTileRenderStates();

		if (allPossibleTurnActions.Count > 0)
		{
			TurnAction highestWeightAction = allPossibleTurnActions[0];
			int count = allPossibleTurnActions.Count;

			// Candidates are the first round(count * maxPercentile) actions, e.g. 10 actions and
			// 0.3 give 3; the best action is included even when this rounds to 0 or 1.
			int percentileCount = Mathf.RoundToInt(count * ai.maxPercentile);
			Debug.Log("---totalTurns:" + count + ", ai.maxPercentile:" + ai.maxPercentile);
			Debug.Log("---percentileCount:" + percentileCount);
			List<TurnAction> validTurnActions = new List<TurnAction>{highestWeightAction};

			for (int i = 1; i < percentileCount && i < count; i++)
			{
				TurnAction compareTurn = allPossibleTurnActions[i];

				float weightDiff = highestWeightAction.aiWeight - compareTurn.aiWeight;
				// As the list is sorted, once one action falls more than maxWeightDifference below
				// the best, every later one does too.
				if (weightDiff > ai.maxWeightDifference)
				{ // cornered
					break;
				}
				
				validTurnActions.Add(compareTurn);
			}

			// Uniform random choice among the candidates.
			TurnAction selectedTurn = validTurnActions[UnityEngine.Random.Range(0, validTurnActions.Count)];

			Debug.Log("---selectedTurn.subMoves.Count:" + selectedTurn.subMoves.Count);
			for (int i = 0; i < selectedTurn.subMoves.Count; i++)
			{
				Game.instance.AddTurnActionMove(selectedTurn.boardEntity, selectedTurn.subMoves[i]);
			}
		}

		Game.instance.SubmitTurnAction();
	}

	/// <summary>
	/// A move with no estimated defender and no danger gets a spread-out score, any other gets an
	/// attack score scaled by danger and aggression, and an entity in danger or the command ship
	/// gets a defence bonus on top.
	/// </summary>
	private static float ParsePersonality (AI ai, BoardEntity boardEntity, float attackingPower, float defensivePower, BoardTile targetBoardTile, BoardEntity targetBoardEntity)
	{
		float value = 0;

		float targetEstimatedPlayerDefence = targetBoardTile.aiEstimatedDefence[boardEntity];
		float targetDanger = targetBoardTile.aiSubsequentDanger[boardEntity];
		float targetSubsequentAttackingPotential = targetBoardTile.aiSubsequentAttackingPotential[boardEntity];
		// The entry holds the move being scored, so this is its sub-move count minus one.
		int moveCount = targetBoardTile.aiBlackHolesUsedPosition[boardEntity].subMoves.Count - 1;
		bool isKnown = (targetBoardEntity != null) ? targetBoardEntity.CanPlayerSee(aiPlayer) : false;

		float power = attackingPower - targetEstimatedPlayerDefence;

		if (Mathf.Approximately(targetEstimatedPlayerDefence, 0) && Mathf.Approximately(targetDanger, 0))
		{ // if no target and safe, spread out
			// boardEntity is back at its original position here, so dir is the move vector;
			// positive y adds 0.7, no y change 0.3, negative y subtracts 0.2.
			BoardPosition dir = targetBoardTile.position - boardEntity.position;

			// move to the front if lacking targets and safe
			if (dir.y > 0)
			{
				value += 0.7f;
			}
			else if (dir.y == 0)
			{
				value += 0.3f;
			}
			else
			{
				value -= 0.2f;
			}

			if (attackingPower > 3)
			{ // bigger ships value black holes promotion more, higher value means more likely to consider lower positions, but it will evaluate if future attacks are promising
				value += moveCount / (10f / attackingPower);
			}

			// E.g. a positive-y move with attack 6, moveCount 2 and no follow-up target gives 0.7
			// + 2 / (10 / 6) + 6 / 3 = 0.7 + 1.2 + 2 = 3.9.
			value += targetSubsequentAttackingPotential * 0.2f;
			value += attackingPower / 3f;
		}
		else
		{ // if has target, then attack
			if (targetEstimatedPlayerDefence > 0.1f)
			{
				// When the AI has fewer entities an attack needs power strictly above zero; a
				// known target then scores 50 plus its defence, e.g. attack 5 on defence 3 gives
				// 53, an unseen one power / 3, about 0.67, and a shortfall 0.3.
				float threshold = (entityDifference < 0) ? 0.1f : 0f;
				// attacking
				value += (power >= threshold) ? ((isKnown) ? 50 + targetEstimatedPlayerDefence : power / 3) : 0.3f;

				if (boardEntity.type == BoardEntity.Type.NEGASPHERE)
				{ // negaspheres are weakest tradition attacker
					value -= 0.1f;
				}

				float attackingDif = attackingPower - targetEstimatedPlayerDefence;
				// Adds half of entityDifference plus one, e.g. attack 5, defence 3 and difference
				// 0 give 2 + 0.5 = 2.5, while difference -3 gives 2 - 1 = 1.
				attackingDif += (entityDifference + 1) / 2f;

				value += attackingDif;

				// Threat from the danger pass counts when the attack looks winning, or when an
				// unseen target's threat exceeds 50, which the command ship factor of 200 reaches
				// from a danger above 0.25.
				if (attackingDif > 0 || (!isKnown && targetBoardEntity.aiThreatToAI > 50))
				{ // factor in potential blocking targets, especially shields that are used for cover effectively
					value += targetBoardEntity.aiThreatToAI;
				}

				// if this is a minefield getting blocked by a shield, moved adjacent so it can reveal and move diagonally without eating a shield
				if (boardEntity.type == BoardEntity.Type.CARRIER && targetBoardEntity.state == BoardEntity.State.HIDDEN && targetBoardEntity.IsMinefield()){
					value += 10;
				}

				value += targetSubsequentAttackingPotential * 0.02f;
			}
			else
			{ // target AI potential, just go for it
				// With estimated defence at most 0.1 the weight comes only from follow-up targets,
				// scaled by attack / 6 and half the aggression.
				value += targetSubsequentAttackingPotential * (attackingPower / 6) * (currentAggression * 0.5f);
			}

			if (attackingPower > 3)
			{ // bigger ships value black holes promotion more, higher value means more likely to consider lower positions, but it will evaluate if future attacks are promising
				value += moveCount / (10f / attackingPower);
			}

			// if the target move can be attacked, consider how bad the result will be with this move
			if (targetDanger > 0)
			{ // already factored in determining attacking power as well as subsequent attack potential, don't want to weight
				// Scales by attack over danger: attack 4 against danger 8 halves the value and
				// against danger 2 doubles it; zero attack zeroes it.
				value *= attackingPower / targetDanger;
			}

			value *= currentAggression; // this has the bigger gap
		}
		
		// during defence phase
		if (boardEntity.GetPower (BoardEntity.PowerType.DEFENCE) < boardEntity.aiImmediateDanger ||
			boardEntity.IsCommandShip())
		{
			// Entered when defence is below immediate danger, and always for the command ship; a
			// command ship moving to a tile with danger at most 0.5 gains 100 times its immediate
			// danger, e.g. 1.5 gives 150, otherwise twice the danger is added.
			if (boardEntity.IsCommandShip() && targetBoardTile.aiSubsequentDanger[boardEntity] <= 0.5f)
			{ // if command ship is in danger and moving to a safe space, try to run
				value += boardEntity.aiImmediateDanger * 100;
			}
			else
			{
				value += boardEntity.aiImmediateDanger * 2;
			}
		}

		return value;
	}

	public static void OnEndTurn ()
	{
		// Uses entityDifference from the last calculation, e.g. aggressionInc 0.1 and difference
		// -3 give 0.1 - 0.25 = -0.15, so aggression can fall when the AI has fewer entities.
		currentAggression += ai.aggressionInc + entityDifference / 12f;
	}

	public static void OnEntityCaptured ()
	{
		// Any capture drops aggression back to the configured starting value.
		currentAggression = ai.aggression;
	}
}
