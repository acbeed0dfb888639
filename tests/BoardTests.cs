/*
 * Builds a game scene through the host's Engine, Scene and Runner, drives it with script commands
 * such as click, drag, key, press and wait, and checks the board's renders, the turn state and the
 * HUD. Each test begins with StartGame, which resets the engine, gives PlayerPrefs a fresh file
 * and creates a game with fixed fleets. Place and PlaceAll put Player.me's pieces straight onto
 * the board and refresh their renders. Attack then sets up a fight for the heavy fighter at (0,6).
 * Render, At and Enemy find the renders and entities that the assertions read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;
using T = BoardEntity.Type;

// The board view and its input, driven through the host's scene, Input and camera.
public class BoardTests {

	/// <summary>
	/// Read afresh on every use, so it follows the current Game.instance, as after the second
	/// CreateGame in the first test.
	/// </summary>
	static Board board => Game.instance.board;

	// 6x8 board, a black hole at (4,4); Player.me: command ship, three light fighters, a heavy
	// fighter; the AI: command ship, a light fighter and a minefield.
	static void StartGame() {
		Engine.Reset();
		// A new file name for each test, so nothing saved by an earlier test or run is read back;
		// PlayerPrefs reloads its data whenever filePath changes.
		PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		Scene.Build();
		Runner.Run("wait 3");
		var settings = new GameSettings();
		// Five pieces for Player.me, exactly the five that PlaceAll puts down.
		settings.p1Entities = Fleet(T.COMMAND_SHIP, 1, T.LIGHT_FIGHTER, 3, T.HEAVY_FIGHTER, 1);
		settings.p2Entities = Fleet(T.COMMAND_SHIP, 1, T.LIGHT_FIGHTER, 1, T.MINEFIELD, 1);
		settings.blackHoles.Add(new BoardPosition(4, 4));
		SceneManager.instance.CreateGame(settings);
		Runner.Run("wait 1");
	}

	/// <summary>
	/// Always three (type, count) pairs, in the order given.
	/// </summary>
	static List<BoardEntityCollection> Fleet(T a, int n, T b, int m, T c, int k) {
		return new List<BoardEntityCollection> { new BoardEntityCollection { boardEntityType = a, quantity = n },
			new BoardEntityCollection { boardEntityType = b, quantity = m }, new BoardEntityCollection { boardEntityType = c, quantity = k } };
	}

	// Puts an enemy piece beside Player.me's heavy fighter at (0,6) and lets the fighter attack it.
	static BoardEntityRender Attack(T type) {
		// Enemy gives null if the opponent has no piece of that type; both calls here use types
		// from the AI fleet.
		var enemy = Enemy(type);
		enemy.SetPosition(new BoardPosition(1, 6));
		Render(enemy).CustomUpdate();
		// The first click selects the heavy fighter, the second plans a step onto the enemy's tile
		// and the repeat submits it, the same pattern the move test uses on (3,5).
		Runner.Run("click 0 6");
		Runner.Run("click 1 6");
		Runner.Run("click 1 6");
		return Render(enemy);
	}

	static void Place(T type, int x, int y) {
		// Takes the first unplaced piece of the type; index 0 throws once none is left, so light
		// fighters can be placed three times.
		var e = board.GetUnplacedSelectionEntities(Player.me, type)[0];
		Assert.True(board.PlaceEntityOnSelectionPosition(Player.me, e, new BoardPosition(x, y)));
		Render(e).CustomUpdate();
	}

	static void PlaceAll() {
		// All five of Player.me's pieces, on rows 6 and 7; the heavy fighter at (0,6) is the one
		// Attack and the turn tests rely on.
		Place(T.COMMAND_SHIP, 2, 7);
		Place(T.HEAVY_FIGHTER, 0, 6);
		Place(T.LIGHT_FIGHTER, 3, 6);
		Place(T.LIGHT_FIGHTER, 4, 6);
		Place(T.LIGHT_FIGHTER, 5, 6);
	}

	static BoardEntityRender Render(BoardEntity e) => GameRender.instance.GetBoardEntityRenderByEntity(e);
	static BoardEntity At(int x, int y) => board.GetBoardEntityByPosition(new BoardPosition(x, y));
	/// <summary>
	/// First opponent piece of the type; the black hole is the one entity with no owner.
	/// </summary>
	static BoardEntity Enemy(T type) => board.entities.Find(e => e.owner == Player.me.GetOpponent() && e.type == type);

	/// <summary>
	/// Matches a descendant's name exactly, so instantiated models must be looked up with their
	/// "(Clone)" suffix.
	/// </summary>
	static bool Shows(Component c, string child) => Array.Exists(c.GetComponentsInChildren<Transform>(), t => t.name == child);
	static bool Shows(int x, int y, string child) => Shows(GameRender.instance.GetBoardTileRenderByPosition(new BoardPosition(x, y)), child);

	[Fact]
	public void TheBoardShowsTilesStagedStacksPiecesAndLabels() {
		StartGame();
		// 48 tiles and three stacks.
		Assert.Equal(51, UnityEngine.Object.FindObjectsOfType<BoardTileRender>().Length);
		// Three light fighters is the only quantity of three in the fleets, so this looks for that
		// count in the engine dump.
		Assert.Contains("\"x3\"", Engine.Dump());
		// The board is 6 wide and 8 high, so the last column label is F and the last row label is
		// 8.
		Assert.Equal("F", Runner.Find("LabelF").GetComponent<BoardAxisLabelRender>().mainLbl.text);
		Assert.Equal("8", Runner.Find("Label8").GetComponent<BoardAxisLabelRender>().mainLbl.text);
		// Before placement, (0,7) shows Player.me's placement base; after PlaceAll it no longer
		// does.
		Assert.True(Shows(0, 7, "BaseP1Placement"));
		var enemy = Render(Enemy(T.LIGHT_FIGHTER));
		// The AI's light fighter starts with no ship base; once Player.me's pieces are placed and
		// a frame has run, it shows the UnknownShip model instead.
		Assert.Empty(enemy.GetComponentsInChildren<ShipBaseRender>());
		var hole = Render(board.entities.Find(e => e.owner == null)).GetComponentsInChildren<BlackHoleRender>()[0].planet;
		// One second later the planet's rotation has changed; only the y component of the
		// quaternion is compared.
		var before = hole.rotation;
		Runner.Run("wait 1");
		Assert.NotEqual(before.y, hole.rotation.y);

		PlaceAll();
		Runner.Step(1);
		Assert.True(Shows(enemy, "UnknownShip(Clone)"));
		Assert.Equal("1/1", Render(At(2, 7)).powerLbl.text);
		// All three light fighters are placed, so their stack is gone and Runner.Find throws for
		// its name.
		Assert.Throws<ArgumentException>(() => Runner.Find("StageLIGHT_FIGHTER"));
		Assert.False(Shows(0, 7, "BaseP1Placement"));

		// A long lance, on either side, gets its own model.
		Game.Quit();
		var settings = new GameSettings();
		// The same list serves both sides, so each side has a long lance; its model is checked on
		// Player.me's side.
		settings.p1Entities = settings.p2Entities = Fleet(T.COMMAND_SHIP, 1, T.LONG_LANCE, 1, T.LIGHT_FIGHTER, 1);
		SceneManager.instance.CreateGame(settings);
		Runner.Run("wait 1");
		Place(T.LONG_LANCE, 0, 7);
		Assert.True(Shows(Render(At(0, 7)), "LongLance(Clone)"));
	}

	[Fact]
	public void PiecesArePlacedByClickAndDragSwappedAndSentBack() {
		StartGame();
		// A stack dragged out while the command ship is still unplaced: no exception.
		var errors = new StringWriter();
		var stderr = Console.Error;
		Console.SetError(errors);
		try {
			Runner.Run("drag StageHEAVY_FIGHTER 4,6");
		} finally {
			Console.SetError(stderr);
		}
		Assert.Equal("", errors.ToString());
		// The heavy fighter lands at (4,6) although the command ship is still unplaced.
		Assert.Equal(T.HEAVY_FIGHTER, At(4, 6).type);
		Runner.Run("click StageCOMMAND_SHIP");
		Runner.Run("click 2 7");
		Assert.Equal(T.COMMAND_SHIP, At(2, 7).type);
		Runner.Run("drag StageLIGHT_FIGHTER 0,6");
		Assert.Equal(T.LIGHT_FIGHTER, At(0, 6).type);
		// (3,3) takes no piece, so the drop is refused and two of the three light fighters stay
		// unplaced.
		Runner.Run("drag StageLIGHT_FIGHTER 3,3");
		Assert.Null(At(3, 3));
		Assert.Equal(2, board.GetUnplacedSelectionEntities(Player.me, T.LIGHT_FIGHTER).Count);
		// Dragging a placed piece onto another placed piece swaps the two.
		Runner.Run("drag 0,6 2,7");
		Assert.Equal(T.LIGHT_FIGHTER, At(2, 7).type);
		Assert.Equal(T.COMMAND_SHIP, At(0, 6).type);
		// One click on the stack, then each click places the next fighter.
		Runner.Run("click StageLIGHT_FIGHTER");
		Runner.Run("click 1 6");
		Runner.Run("click 3 6");
		Assert.Equal(T.LIGHT_FIGHTER, At(3, 6).type);
		// That was the fifth and last piece, and the game has moved on to IN_PROGRESS.
		Assert.Equal(Game.State.IN_PROGRESS, Game.instance.state);
	}

	[Fact]
	public void MovesAreSelectedSteppedCancelledAndSubmitted() {
		StartGame();
		PlaceAll();
		var fighter = At(3, 6);
		Runner.Run("click 3 6");
		Assert.True(Shows(3, 6, "Selected"));
		// Selecting the light fighter at (3,6) marks (3,4), two rows away, as a valid path and
		// shows an arrow on (3,5).
		Assert.True(Shows(3, 4, "PathValid"));
		Assert.True(Shows(3, 5, "Arrow(-1,0)"));
		Runner.Run("click 3 5");
		// One click on (3,5) plans one sub-move, and (1,5) then becomes reachable from there.
		Assert.Single(Game.instance.currentTurnAction.subMoves);
		Assert.True(Shows(1, 5, "PathValid"));
		// With a piece selected, Escape drops the planned action and its path marks and opens no
		// window, unlike Escape with nothing selected in the next test.
		Runner.Run("key Escape");
		Assert.Null(Game.instance.currentTurnAction);
		Assert.False(Shows(1, 5, "PathValid"));
		Assert.Empty(MiroRix.UI.WindowManager.instance.GetCurrentWindows());

		// After the heavy fighter is selected from code, clicking (3,6) switches the selection to
		// the light fighter; the second click on (3,5) submits the move, which has played out
		// after 1.5 seconds.
		InputManager.instance.AutoSelectBoardEntity(At(0, 6));
		Assert.True(Shows(0, 5, "PathValid"));
		Runner.Run("click 3 6");
		Runner.Run("click 3 5");
		Runner.Run("click 3 5");
		Assert.True(Game.instance.isProcessingTurnAction);
		Runner.Run("wait 1.5");
		Assert.True(fighter.position == new BoardPosition(3, 5));
	}

	[Fact]
	public void NoBoardInputWhileAWindowIsOpenOrATurnIsPlaying() {
		StartGame();
		PlaceAll();
		// With nothing selected, Escape opens a window, and board clicks are ignored until
		// resumeBtn closes it and a second has passed.
		Runner.Run("key Escape");
		Runner.Run("click 3 6");
		Assert.False(Shows(3, 6, "Selected"));
		Runner.Run("press resumeBtn");
		Runner.Run("wait 1");
		Runner.Run("click 3 6");
		Assert.True(Shows(3, 6, "Selected"));
		Runner.Run("click 3 5");
		Runner.Run("click 3 5");
		// The move to (3,5) is still playing, so a click on (4,6) selects nothing.
		Runner.Run("click 4 6");
		Assert.False(Shows(4, 6, "Selected"));
	}

	[Fact]
	public void AnAttackTurnsBanksGlidesAndExplodesTheLoser() {
		StartGame();
		PlaceAll();
		var render = Render(At(0, 6));
		var hull = render.GetComponentsInChildren<ShipInstanceRender>()[0];
		var enemy = Attack(T.LIGHT_FIGHTER);
		bool banked = false, prepped = false, exploded = false;
		// 200 single-frame steps; each flag records whether its condition held on any frame.
		for(var i = 0; i < 200; i++) {
			Runner.Step(1);
			// A bank of the hull shows as a non-zero z in its local rotation quaternion.
			banked |= Mathf.Abs(hull.transform.localRotation.z) > 0.01f;
			// Sub-tile places: the attacker a third of a tile left of the centre, the defender right.
			prepped |= Mathf.Abs(render.transform.position.x - 5.3f * 2f / 3f) < 0.01f && Mathf.Abs(enemy.transform.position.x - 5.3f * 4f / 3f) < 0.01f;
			exploded |= enemy.GetComponentsInChildren<AssetManagerAutoReset>().Length > 0;
		}
		Assert.True(banked && prepped && exploded);
		// The defender is destroyed and hidden, and no explosion object remains on it, inactive
		// ones included.
		Assert.Equal(BoardEntity.State.DESTROYED, enemy.boardEntity.state);
		Assert.False(enemy.gameObject.activeSelf);
		Assert.Empty(enemy.GetComponentsInChildren<AssetManagerAutoReset>(true));
		// 5.3 is one tile's width and -31.8 is -6 × 5.3, so the winner ends on the defender's tile
		// (1,6), with its base facing +x, the direction it attacked.
		Assert.True(render.transform.position == new Vector3(5.3f, BoardEntityRender.FLOOR_OFFSET, -31.8f));
		Assert.True(render.GetComponentsInChildren<ShipBaseRender>()[0].transform.forward == Vector3.right);
	}

	[Fact]
	public void AMinefieldLiftsItsVictimBeforeDestroyingIt() {
		StartGame();
		PlaceAll();
		var render = Render(At(0, 6));
		Attack(T.MINEFIELD);
		var lifted = false;
		for(var i = 0; i < 200; i++) {
			Runner.Step(1);
			// A y above 5 on any frame counts as lifted.
			lifted |= render.transform.position.y > 5f;
		}
		Assert.True(lifted);
		// The victim is Player.me's own heavy fighter, which is destroyed and hidden after the
		// lift.
		Assert.Equal(BoardEntity.State.DESTROYED, render.boardEntity.state);
		Assert.False(render.gameObject.activeSelf);
	}

	[Fact]
	public void TheHudShowsTheSelectedPieceAndTheChatLines() {
		StartGame();
		var chat = GameUIManager.instance.player2Panel.chatBox;
		// The AI's chat bubble is visible from the start.
		Assert.True(chat.bubbleGrp.activeSelf);
		Runner.Run("click StageCOMMAND_SHIP");
		// Clicking a stack selects its piece for the HUD, and placing the piece hides the
		// selection group.
		Assert.Equal("Command Ship", GameUIManager.instance.selectedNameLbl.text);
		Assert.Equal("1/1", GameUIManager.instance.selectedPowerLbl.text);
		Runner.Run("click 2 7");
		Assert.False(GameUIManager.instance.selectedGrp.activeSelf);

		// The returned seconds serve as the later wait; after 2.1 seconds the chat shows a
		// different line, and after that further wait the bubble is closed.
		var seconds = AILogic.TriggerDialogue(new List<Lexicon.CharacterTextType> { Lexicon.CharacterTextType.Hello, Lexicon.CharacterTextType.Thinking });
		var first = chat.chatLbl.text;
		Runner.Run("wait 2.1");
		Assert.NotEqual(first, chat.chatLbl.text);
		Runner.Run("wait " + seconds);
		Assert.False(chat.bubbleGrp.activeSelf);
	}
}
