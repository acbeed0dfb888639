/*
 * Checks the JSON helpers: JSONWrapper writing single values, lists, enum lists and positions to
 * text and reading them back, Turn's own serialization, and JSONMapper copying only [JSON]-marked
 * fields and properties. The last two tests feed broken or hand-written text to confirm that reads
 * fall back to the caller's default instead of failing.
 */
using System.Collections;
using System.Collections.Generic;
using Xunit;

public class JsonTests {
	public class Crew {
		[JSON] public string name;
		[JSON] public int rank;
	}

	/// <summary>
	/// Mixes fields and properties, a nested Crew and a list of them, enums and one unmarked field
	/// so each member kind is covered; missing and Reserves are left null to test absent values.
	/// </summary>
	public class Ship {
		[JSON] public string name;
		[JSON] public float speed;
		[JSON] public Crew captain;
		[JSON] public Crew missing;
		[JSON] public List<Crew> crew;
		[JSON] public int Hull { get; set; }
		[JSON] public string Flag { get; set; }
		[JSON] public List<Crew> Reserves { get; set; }
		[JSON] public BoardEntity.State State { get; set; }
		[JSON] public TurnAction.Type kind;
		public int unmarked;
	}

	[Fact]
	public void WrapperRoundTripsValuesListsAndEnumLists() {
		JSONWrapper json = new JSONWrapper();
		json.Put("i", 42);
		// A value past int range checks that longs survive intact.
		json.Put("l", 1234567890123L);
		json.Put("f", 2.5f);
		json.Put("b", true);
		// The string holds quotes, an ampersand, a backslash and a newline to exercise escaping.
		json.Put("s", "say \"hi\" & go\\\n");
		json.Put("ints", new List<int> { 3, 1, 2 });
		json.PutEnumList("types", new List<TurnAction.Type> { TurnAction.Type.REVEAL_ENTITY, TurnAction.Type.MOVE });
		json.Put("pos", new BoardPosition(3, -4));

		JSONWrapper back = new JSONWrapper(json.ConvertToJSON());
		Assert.True(back.IsValid());
		Assert.Equal(42, back.GetInt("i"));
		Assert.Equal(1234567890123L, back.GetLong("l", 0));
		Assert.Equal(2.5f, back.GetFloat("f", 0));
		Assert.True(back.GetBool("b", false));
		Assert.Equal("say \"hi\" & go\\\n", back.GetString("s"));
		List<int> ints = null;
		Assert.True(back.Get("ints", ref ints));
		Assert.Equal(new[] { 3, 1, 2 }, ints);
		List<TurnAction.Type> types = null;
		Assert.True(back.GetEnumList("types", ref types));
		Assert.Equal(new[] { TurnAction.Type.REVEAL_ENTITY, TurnAction.Type.MOVE }, types);
		Assert.True(back.Get<BoardPosition>("pos") == new BoardPosition(3, -4));
	}

	[Fact]
	public void TurnRoundTripsItsActionsAndSteps() {
		Turn turn = new Turn { playerId = 1 };
		TurnAction action = new TurnAction { type = TurnAction.Type.REVEAL_ENTITY, boardEntityId = 7, startPosition = new BoardPosition(2, 6) };
		action.subMoves.Add(new TurnActionMove { endPosition = new BoardPosition(2, 5) });
		action.subMoves.Add(new TurnActionMove { endPosition = new BoardPosition(4, 5), blackHoleUId = 12, transShipId = 3, isRetreat = true });
		turn.actions.Add(action);
		// An action with only an id checks that an empty sub-move list and a null target survive.
		turn.actions.Add(new TurnAction { boardEntityId = 2 });

		Turn back = new Turn();
		back.PopulateFromJSON(new JSONWrapper(turn.ConvertToJSON()));
		// Comparing ToString output checks the whole turn at once before single fields are
		// checked.
		Assert.Equal(turn.ToString(), back.ToString());
		TurnAction a = back.actions[0];
		Assert.True(a.startPosition == new BoardPosition(2, 6));
		Assert.Null(a.targetPosition);
		Assert.Equal(12, a.subMoves[1].blackHoleUId);
		Assert.Equal(3, a.subMoves[1].transShipId);
		Assert.True(a.subMoves[1].isRetreat);
		Assert.False(a.subMoves[0].isRetreat);
		Assert.Empty(back.actions[1].subMoves);
	}

	[Fact]
	public void MapperCopiesOnlyMarkedMembers() {
		Ship ship = new Ship { name = "Nova", speed = 1.5f, captain = new Crew { name = "Kim", rank = 3 }, crew = new List<Crew> { new Crew { name = "Lee", rank = 1 } }, Hull = 9, Flag = "red", State = BoardEntity.State.REVEALED, kind = TurnAction.Type.REVEAL_ENTITY, unmarked = 4 };
		Hashtable table = JSONMapper.ToJSON(ship);
		// Neither the unmarked field nor the null member becomes a key.
		Assert.False(table.Contains("unmarked"));
		Assert.False(table.Contains("missing"));

		Ship back = JSONMapper.FromJSON<Ship>(table);
		Assert.Equal("Nova", back.name);
		Assert.Equal(1.5f, back.speed);
		Assert.Equal(9, back.Hull);
		Assert.Equal("red", back.Flag);
		Assert.Null(back.Reserves);
		Assert.Equal(BoardEntity.State.REVEALED, back.State);
		Assert.Equal(TurnAction.Type.REVEAL_ENTITY, back.kind);
		Assert.Equal("Kim", back.captain.name);
		Assert.Equal(3, back.captain.rank);
		Assert.Null(back.missing);
		Assert.Equal("Lee", Assert.Single(back.crew).name);
		// unmarked is not copied back, so it keeps the default 0.
		Assert.Equal(0, back.unmarked);
	}

	[Fact]
	public void WrapperOfBrokenTextIsInvalid() {
		// The closing brace is missing, so the text cannot be parsed.
		JSONWrapper json = new JSONWrapper("{\"a\":1");
		Assert.False(json.IsValid());
		// An invalid wrapper still answers reads with the given default, and GetJson gives null.
		Assert.Equal(5, json.GetInt("a", 5));
		Assert.Null(json.GetJson("a"));
	}

	[Fact]
	public void WrapperFallsBackOnUnreadableValues() {
		JSONWrapper json = new JSONWrapper("{\"n\":3.5,\"t\":\"JUMP\",\"list\":[\"MOVE\",\"JUMP\",\"REVEAL_ENTITY\"],\"s\":\"a &amp; b\",\"z\":null}");
		// 3.5 is no int, so the default -1 comes back; JUMP is no TurnAction.Type, so GetEnum
		// gives its default and GetEnumList drops that entry and keeps the rest in order.
		Assert.Equal(-1, json.GetInt("n", -1));
		Assert.Equal(TurnAction.Type.REVEAL_ENTITY, json.GetEnum("t", TurnAction.Type.REVEAL_ENTITY));
		List<TurnAction.Type> types = null;
		json.GetEnumList("list", ref types);
		Assert.Equal(new[] { TurnAction.Type.MOVE, TurnAction.Type.REVEAL_ENTITY }, types);
		// The stored &amp; is decoded back to &.
		Assert.Equal("a & b", json.GetString("s"));
		// A missing key returns the given default.
		Assert.Equal("none", json.GetString("missing", "none"));
		// An explicit null reads as the default.
		Assert.Equal(7, json.GetInt("z", 7));
		Assert.True(json.GetBool("z", true));
		Assert.Equal(8L, json.GetLong("z", 8));
		Assert.Equal(0.5f, json.GetFloat("z", 0.5f));
	}
}
