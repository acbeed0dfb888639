/*
 * Tests board rules, turn flow and the AI on a small game that NewGame builds from scratch, with
 * the AI placing its own fleet at once. Arrange completes my setup so the game starts, lifts every
 * owned piece off and puts back only the listed ones, giving each test an exact position. Moves
 * are either listed with Ends as end-tile strings, or played with Play, which queues steps,
 * submits and steps the scene until the turn passes or the game ends. Until caps every such wait
 * at 900 steps and fails the test if the condition is still false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using MiroRix.UI;
using UnityEngine;
using Xunit;
using T = BoardEntity.Type;

// The game rules, turns and the AI, on the scene the host builds.
public class GameTests {

	/// <summary>
	/// Both are read from Game.instance on each use, so they follow whichever game was created
	/// last.
	/// </summary>
	static Board board => Game.instance.board;
	static Player ai => Game.instance.players[1];

	// 6x8 board, a black hole at (2,4). Player.me: command ship, light fighter, searcher, minefield;
	// the AI: command ship, light fighter, dreadnought, minefield.
	static GameSettings NewGame(AI.SetupIntelligence setup = AI.SetupIntelligence.BASIC, Scenario scenario = null) {
		Engine.Reset();
		PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		Scene.Build();
		Runner.Run("wait 3");
		// scenario stays null unless a test passes one, as the win-trigger test does.
		var settings = new GameSettings { scenario = scenario };
		settings.ai.setupIntelligence = setup;
		settings.p1Entities = Fleet(T.COMMAND_SHIP, T.LIGHT_FIGHTER, T.SEARCHER, T.MINEFIELD);
		settings.p2Entities = Fleet(T.COMMAND_SHIP, T.LIGHT_FIGHTER, T.DREADNOUGHT, T.MINEFIELD);
		// The hole is a board entity with no owner, which gives 4 + 4 + 1 = 9 entities and lets
		// Arrange skip it by filtering on owner.
		settings.blackHoles.Add(new BoardPosition(2, 4));
		SceneManager.instance.CreateGame(settings);
		Runner.Step(1);
		return settings;
	}

	static List<BoardEntityCollection> Fleet(params T[] types) {
		// One piece of each listed type, in the order given.
		return new List<BoardEntity.Type>(types).ConvertAll(t => new BoardEntityCollection { boardEntityType = t, quantity = 1 });
	}

	// Starts the game, then takes every piece off the board and puts the listed ones (mine, then the AI's) back.
	static void Arrange(params (Player owner, T type, int x, int y)[] pieces) {
		foreach(var e in board.GetUnplacedSelectionEntities(Player.me)) {
			board.PlaceEntityOnSelectionPosition(Player.me, e, board.GetSelectionPositions(Player.me)[0]);
		}
		// Only owned pieces are lifted, so the black hole keeps its tile.
		board.entities.FindAll(e => e.owner != null).ForEach(e => e.SetPosition(null));
		foreach(var p in pieces) {
			// Find takes the first piece of that owner and type; each fleet has one of each, so
			// listing a type twice for one owner would move the same piece.
			var e = board.entities.Find(x => x.owner == p.owner && x.type == p.type);
			e.SetPosition(new BoardPosition(p.x, p.y));
			// Each piece's render is updated right away so the scene matches its new position.
			GameRender.instance.GetBoardEntityRenderByEntity(e).CustomUpdate();
		}
	}

	static BoardEntity Get(Player owner, T type) => board.entities.Find(e => e.owner == owner && e.type == type);
	static BoardPosition P(int x, int y) => new BoardPosition(x, y);
	/// <summary>
	/// Results come back as "(x,y)" strings in the order GetPossibleActionMoves gives them; from
	/// sets the tile to search from, and passing steps as false is how the warp test lists a hole's
	/// exits.
	/// </summary>
	static List<string> Ends(BoardEntity e, BoardPosition from = null, bool steps = true) =>
		e.GetPossibleActionMoves(false, null, from, steps).ConvertAll(m => m.endPosition.ToString());

	static void Until(Func<bool> done) {
		// Stepping one frame at a time and asserting afterwards makes a turn that never ends fail
		// the test instead of hanging it.
		for(var i = 0; i < 900 && !done(); i++) {
			Runner.Step(1);
		}
		Assert.True(done());
	}

	// Plays my piece onto a tile and waits until my turn is over.
	static void Play(T type, params BoardPosition[] steps) {
		var e = Get(Player.me, type);
		foreach(var s in steps) {
			// Every step is added to this piece's current turn action before the whole action is
			// submitted.
			Game.instance.AddTurnActionMove(e, new TurnActionMove { endPosition = s });
		}
		Game.instance.SubmitTurnAction();
		// The wait also stops at game over, since the turn may not pass once the game has ended.
		Until(() => Game.instance.currentPlayer != Player.me || Game.instance.IsGameOver());
	}

	static string AlertTitle() => ((AlertWindow)WindowManager.instance.GetCurrentWindow()).titleLbl.text;
	static string Chat() => GameUIManager.instance.player2Panel.chatBox.chatLbl.text;

	[Fact]
	public void NewGameBuildsBothFleetsAndTheAIPlacesItsOwn() {
		NewGame();
		Assert.Equal(Game.State.PLACEMENT, Game.instance.state);
		Assert.Equal(9, board.entities.Count);
		Assert.Null(board.GetBoardEntityByPosition(P(2, 4)).owner);
		Assert.Same(Player.me, Game.instance.players[0]);
		var aiPieces = board.GetBoardEntitiesByPlayer(ai);
		// Under BASIC setup the AI uses only rows 0 and 1, on four distinct tiles, with its
		// command ship on row 0.
		Assert.All(aiPieces, e => Assert.InRange(e.position.y, 0, 1));
		Assert.Equal(4, new HashSet<string>(aiPieces.ConvertAll(e => e.position.ToString())).Count);
		Assert.Equal(0, Get(ai, T.COMMAND_SHIP).position.y);
		Assert.All(board.GetBoardEntitiesByPlayer(Player.me), e => Assert.Null(e.position));
		var name = Player.me.name;
		// The opening chat is one of three greetings that carry my name.
		Assert.Contains(Chat(), new[] { "At ease, " + name + ".", "Stand to, " + name + ".", "Begin, " + name + "." });
	}

	[Fact]
	public void ExpertSetupGuardsTheCommandShip() {
		var settings = NewGame(AI.SetupIntelligence.EXPERT);
		// Fifteen seeds check the expert rules for each random draw: command ship on row 0 or at
		// (3,1), dreadnought on row 1, and the minefield not on the row-1 tile in front of the
		// command ship.
		for(var seed = 0; seed < 15; seed++) {
			// Each pass quits the previous game before creating a new one with the same settings.
			Game.Quit();
			UnityEngine.Random.InitState(seed);
			SceneManager.instance.CreateGame(settings);
			var cmd = Get(ai, T.COMMAND_SHIP).position;
			Assert.True(cmd.y == 0 || cmd == P(3, 1));
			Assert.Equal(1, Get(ai, T.DREADNOUGHT).position.y);
			Assert.False(P(cmd.x, 1) == Get(ai, T.MINEFIELD).position);
		}
	}

	[Fact]
	public void SetupAcceptsOnlyFreeOwnSetupTilesThenStarts() {
		NewGame();
		var cmd = Get(Player.me, T.COMMAND_SHIP);
		var mine = Get(Player.me, T.MINEFIELD);
		// (0,1) is on the AI's side and null is no tile, so both are refused.
		Assert.False(board.PlaceEntityOnSelectionPosition(Player.me, cmd, P(0, 1)));
		Assert.False(board.PlaceEntityOnSelectionPosition(Player.me, cmd, null));
		Assert.True(board.PlaceEntityOnSelectionPosition(Player.me, cmd, P(0, 7)));
		// A tile already taken is refused.
		Assert.False(board.PlaceEntityOnSelectionPosition(Player.me, mine, P(0, 7)));
		// With false the call still returns true, but the minefield stays off the board.
		Assert.True(board.PlaceEntityOnSelectionPosition(Player.me, mine, P(1, 7), false));
		Assert.Null(mine.position);
		// Removing the command ship frees (0,7), so the two pieces can swap tiles.
		board.RemoveEntityOnPlacementTile(Player.me, cmd);
		Assert.True(board.PlaceEntityOnSelectionPosition(Player.me, mine, P(0, 7)));
		Assert.True(board.PlaceEntityOnSelectionPosition(Player.me, cmd, P(1, 7)));
		board.PlaceEntityOnSelectionPosition(Player.me, Get(Player.me, T.SEARCHER), P(2, 6));
		// The game starts only once the fourth piece is placed; it is then my turn and every owned
		// piece is HIDDEN.
		Assert.Equal(Game.State.PLACEMENT, Game.instance.state);
		board.PlaceEntityOnSelectionPosition(Player.me, Get(Player.me, T.LIGHT_FIGHTER), P(3, 6));
		Assert.Equal(Game.State.IN_PROGRESS, Game.instance.state);
		Assert.True(Game.instance.IsMyTurn());
		Assert.All(board.entities.FindAll(e => e.owner != null), e => Assert.Equal(BoardEntity.State.HIDDEN, e.state));
	}

	[Fact]
	public void StepsAreBlockedByOwnPiecesHolesAndEdges() {
		NewGame();
		Arrange((Player.me, T.LIGHT_FIGHTER, 2, 6), (Player.me, T.COMMAND_SHIP, 2, 7), (Player.me, T.SEARCHER, 3, 6),
			(ai, T.LIGHT_FIGHTER, 1, 6), (Player.me, T.MINEFIELD, 0, 0));
		// Up: one tile, not two onto the hole; left: the enemy (an attack), not past it.
		Assert.Equal(new[] { "(2,5)", "(1,6)" }, Ends(Get(Player.me, T.LIGHT_FIGHTER)));
		// The searcher at (3,6) can go up, down or right; left is my own fighter at (2,6).
		Assert.Equal(new[] { "(3,5)", "(3,7)", "(4,6)" }, Ends(Get(Player.me, T.SEARCHER)));
		// A minefield has no moves, and the game also reports that it cannot be moved.
		Assert.Empty(Ends(Get(Player.me, T.MINEFIELD)));
		Assert.False(Game.instance.CanMoveBoardEntity(Get(Player.me, T.MINEFIELD)));
	}

	[Fact]
	public void WarpsLeaveByTheHolesExitsOncePerSequence() {
		NewGame();
		Arrange((Player.me, T.SEARCHER, 3, 6), (Player.me, T.COMMAND_SHIP, 2, 6));
		var s = Get(Player.me, T.SEARCHER);
		var hole = board.GetBoardEntityByPosition(P(2, 4));
		// Same column as the hole: both sideways exits; diagonal: the sides away from it.
		Assert.Equal(new[] { "(4,5)", "(0,5)" }, Ends(s, P(2, 5), false));
		Assert.Equal(new[] { "(5,5)", "(3,7)" }, Ends(s, P(3, 5), false));
		// (3,7) touches no hole, so no warp is offered there.
		Assert.Empty(Ends(s, P(3, 7), false));
		// Once the step to (3,5) and then its warp are added, the hole counts as used for this
		// sequence and offers no second warp from (3,5).
		Game.instance.AddTurnActionMove(s, new TurnActionMove { endPosition = P(3, 5) });
		var warp = s.GetPossibleActionMoves(false, null, P(3, 5), false)[0];
		Assert.Equal(hole.GetUId(), warp.blackHoleUId);
		Game.instance.AddTurnActionMove(s, warp);
		Assert.True(Game.instance.HasCurrentTurnSequenceUsedBlackHole(s, hole));
		Assert.Empty(Ends(s, P(3, 5), false));
		Assert.Contains(s.GetAllPossibleMoveTurnActions(false), a => a.subMoves.Count == 2);
	}

	[Fact]
	public void AMoveIsRecordedThenPlayedAndCanBeUndone() {
		NewGame();
		Arrange((Player.me, T.LIGHT_FIGHTER, 1, 6), (Player.me, T.COMMAND_SHIP, 5, 7), (ai, T.LIGHT_FIGHTER, 1, 4), (ai, T.COMMAND_SHIP, 5, 0));
		var f = Get(Player.me, T.LIGHT_FIGHTER);
		// Adding a move only records it: the fighter stays at (1,6) until the turn is submitted.
		Game.instance.AddTurnActionMove(f, new TurnActionMove { endPosition = P(1, 5) });
		Assert.Equal("(1,6)", f.position.ToString());
		Game.instance.ClearCurrentTurnAction();
		Assert.Null(Game.instance.GetCurrentMoveLastSelectedPosition());
		// ClearBoardSequence puts a piece back on its action's startPosition, undoing a position
		// set by hand.
		var turn = new Turn { playerId = 0 };
		turn.actions.Add(new TurnAction { boardEntityId = f.id, startPosition = P(1, 6) });
		f.SetPosition(P(1, 5));
		turn.ClearBoardSequence(f);
		Assert.Equal("(1,6)", f.position.ToString());
		// Two tiles straight onto the enemy fighter: 2 attack beats 1 defence.
		Play(T.LIGHT_FIGHTER, P(1, 4));
		Assert.Equal("(1,4)", f.position.ToString());
		// Moving from row 6 to row 4 gives direction (0,-1); the attack reveals the fighter, marks
		// it a known fighter and records the destroyed enemy as the AI's last affected piece.
		Assert.Equal("(0,-1)", f.direction.ToString());
		Assert.True(f.isKnownFighter);
		Assert.Equal(BoardEntity.State.REVEALED, f.state);
		Assert.Equal(BoardEntity.State.DESTROYED, Get(ai, T.LIGHT_FIGHTER).state);
		Assert.Same(Get(ai, T.LIGHT_FIGHTER), ai.lastAffectedBoardEntity);
	}

	[Fact]
	public void ATieDestroysBothAndAMinefieldItsAttacker() {
		NewGame();
		Arrange((Player.me, T.LIGHT_FIGHTER, 1, 5), (Player.me, T.COMMAND_SHIP, 5, 7), (Player.me, T.SEARCHER, 4, 5),
			(ai, T.MINEFIELD, 1, 4), (ai, T.COMMAND_SHIP, 5, 0), (ai, T.LIGHT_FIGHTER, 4, 4));
		// Searcher 1 attack against a light fighter's 1 defence.
		Game.instance.ResolveConflict(Get(Player.me, T.SEARCHER), Get(ai, T.LIGHT_FIGHTER));
		Assert.False(Get(Player.me, T.SEARCHER).IsAlive());
		Assert.False(Get(ai, T.LIGHT_FIGHTER).IsAlive());
		// A tie shows one of three chat lines.
		Assert.Contains(Chat(), new[] { "Even trade.", "Both lost.", "Costly." });
		// Moving onto the AI's minefield destroys my fighter and reveals the minefield.
		Play(T.LIGHT_FIGHTER, P(1, 4));
		Assert.False(Get(Player.me, T.LIGHT_FIGHTER).IsAlive());
		Assert.Equal(BoardEntity.State.REVEALED, Get(ai, T.MINEFIELD).state);
	}

	[Fact]
	public void TheAIPlaysItsTurnAfterMine() {
		NewGame();
		Arrange((Player.me, T.SEARCHER, 0, 6), (Player.me, T.COMMAND_SHIP, 5, 7), (ai, T.LIGHT_FIGHTER, 3, 1), (ai, T.COMMAND_SHIP, 5, 0));
		// Aggression is read before my move to check that the AI's turn changes it.
		var start = AILogic.currentAggression;
		Play(T.SEARCHER, P(0, 5));
		Until(() => Game.instance.IsMyTurn() && !Game.instance.isProcessingTurnAction);
		// At least one of the AI's two pieces must have left its tile.
		Assert.False(Get(ai, T.LIGHT_FIGHTER).position == P(3, 1) && Get(ai, T.COMMAND_SHIP).position == P(5, 0));
		Assert.NotEqual(start, AILogic.currentAggression);
		// The AI's candidate actions are still there after its turn; only the ends are compared,
		// the first weight being at least the last.
		var weights = AILogic.allPossibleTurnActions.ConvertAll(a => a.aiWeight);
		Assert.NotEmpty(weights);
		Assert.True(weights[0] >= weights[weights.Count - 1]);
	}

	[Fact]
	public void TakingTheEnemyCommandShipWinsTheCampaignScenario() {
		// The WIN trigger records the Admiral campaign achievement, and id 4242 is checked against
		// saved progress at the end.
		var win = new Trigger { type = Trigger.Type.WIN, resultType = Trigger.ResultType.RECORD_ACHIEVEMENT, int1 = (int)AchievementID.CAMPAIGN_ADMIRAL };
		var scenario = new Scenario { id = 4242, triggers = new List<Trigger> { win } };
		NewGame(AI.SetupIntelligence.BASIC, scenario);
		Arrange((Player.me, T.LIGHT_FIGHTER, 1, 5), (Player.me, T.COMMAND_SHIP, 5, 7), (ai, T.COMMAND_SHIP, 1, 4));
		// On Steam, so that the WIN trigger's achievement is recorded.
		var settings = ResourceSingleton<DoomstarSettings>.Instance;
		var storage = Steamworks.SteamSettings.remoteStorageDir;
		// Steam storage goes to a new temp folder, and both settings are restored in finally even
		// if the move throws.
		Steamworks.SteamSettings.remoteStorageDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		settings.platformType = DoomstarSettings.PlatformType.Steam;
		try {
			Play(T.LIGHT_FIGHTER, P(1, 4));
		} finally {
			settings.platformType = DoomstarSettings.PlatformType.Itch;
			Steamworks.SteamSettings.remoteStorageDir = storage;
		}
		Steamworks.SteamUserStats.GetAchievement("CAMPAIGN_ADMIRAL", out bool achieved);
		Assert.True(achieved);
		Assert.Equal(Game.State.ENDED, Game.instance.state);
		// Two more steps pass before the result alert is read.
		Runner.Step(2);
		Assert.Equal("Victory", AlertTitle());
		Assert.Contains(Chat(), new[] { "Well fought.", "Earned.", "I yield." });
		Assert.True(DoomstarUser.me.HasCompletedScenario(4242));
	}

	[Fact]
	public void LosingTheCommandShipLosesAndBothAtOnceDraw() {
		NewGame();
		// My command ship attacking the dreadnought is lost, giving Defeat; attacking the enemy
		// command ship loses both at once, giving Draw.
		Arrange((Player.me, T.COMMAND_SHIP, 1, 5), (ai, T.DREADNOUGHT, 1, 4), (ai, T.COMMAND_SHIP, 5, 0));
		Play(T.COMMAND_SHIP, P(1, 4));
		Runner.Step(2);
		Assert.Equal("Defeat", AlertTitle());
		// NewGame resets the engine, so the second position starts from a new game.
		NewGame();
		Arrange((Player.me, T.COMMAND_SHIP, 1, 5), (ai, T.COMMAND_SHIP, 1, 4));
		Play(T.COMMAND_SHIP, P(1, 4));
		Runner.Step(2);
		Assert.Equal("Draw", AlertTitle());
	}

	[Fact]
	public void ASideWithNothingToMoveLoses() {
		NewGame();
		Arrange((Player.me, T.SEARCHER, 0, 6), (ai, T.MINEFIELD, 0, 0));
		Game.instance.SubmitTurnAction();
		Runner.Step(2);
		Assert.True(Game.instance.IsGameOver());
		Assert.Equal("Victory", AlertTitle());
	}
}
