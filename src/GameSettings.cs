/*
 * Loads a game's set-up from JSON and expands it into flat lists of pieces. PopulateFromJSON keeps
 * each field's current value when its key is absent, replaces both fleets and the black holes
 * outright, and leaves scenario untouched. Populate must then run, as Game.Create does, before the
 * starting lists match the collections.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One game's set-up: board size, both fleets (p1 is Player.me, p2 the AI), black holes and the AI.
/// </summary>
public class GameSettings : IJSONEntity {

	public Game.Mode mode = Game.Mode.FULL;
	public int boardWidth = 6;
	public int boardLength = 8;
	public AI ai = new AI();
	public List<BoardEntityCollection> p1Entities = new List<BoardEntityCollection>();
	public List<BoardEntityCollection> p2Entities = new List<BoardEntityCollection>();
	public List<BoardPosition> blackHoles = new List<BoardPosition>();
	// The campaign scenario this game plays, null for other games.
	public Scenario scenario;

	public List<BoardEntity.Type> p1StartingEntities = new List<BoardEntity.Type>();
	public List<BoardEntity.Type> p2StartingEntities = new List<BoardEntity.Type>();

	/// <summary>
	/// Rebuilds the starting lists from the collections, one entry per piece.
	/// </summary>
	public void Populate() {
		p1StartingEntities = Expand(p1Entities);
		p2StartingEntities = Expand(p2Entities);
	}

	/// <summary>
	/// Each collection adds its type quantity times, in collection order: 2 of type A and then 1 of
	/// type B give A, A, B, and a zero or negative quantity adds nothing.
	/// </summary>
	static List<BoardEntity.Type> Expand(List<BoardEntityCollection> collections) {
		List<BoardEntity.Type> ret = new List<BoardEntity.Type>();
		foreach (BoardEntityCollection collection in collections) {
			for (int i = 0; i < collection.quantity; i++) {
				ret.Add(collection.boardEntityType);
			}
		}
		return ret;
	}

	public void PopulateFromJSON(JSONWrapper json) {
		mode = json.GetEnum("mode", mode);
		boardWidth = json.GetInt("boardWidth", boardWidth);
		boardLength = json.GetInt("boardLength", boardLength);
		JSONWrapper aiJson = json.GetJson("ai");
		// Without an ai object every AI field keeps its default; with one, each missing key keeps
		// only its own default.
		if (aiJson != null) {
			ai.character = aiJson.GetEnum("character", ai.character);
			ai.setupIntelligence = aiJson.GetEnum("setupIntelligence", ai.setupIntelligence);
			ai.aggression = aiJson.GetFloat("aggression", ai.aggression);
			ai.aggressionInc = aiJson.GetFloat("aggressionInc", ai.aggressionInc);
			ai.maxPercentile = aiJson.GetFloat("maxPercentile", ai.maxPercentile);
			ai.maxWeightDifference = aiJson.GetFloat("maxWeightDifference", ai.maxWeightDifference);
		}
		p1Entities = GetCollections(json, "p1Entities");
		p2Entities = GetCollections(json, "p2Entities");
		blackHoles = json.GetList<BoardPosition>("blackHoles") ?? new List<BoardPosition>();
	}

	static List<BoardEntityCollection> GetCollections(JSONWrapper json, string name) {
		List<BoardEntityCollection> ret = new List<BoardEntityCollection>();
		List<JSONWrapper> list = null;
		// When Get returns false the result is an empty list, so an omitted fleet gives that side
		// no pieces.
		if (json.Get(name, ref list)) {
			foreach (JSONWrapper item in list) {
				// An item with neither key becomes one LIGHT_FIGHTER.
				ret.Add(new BoardEntityCollection{ boardEntityType = item.GetEnum("boardEntityType", BoardEntity.Type.LIGHT_FIGHTER), quantity = item.GetInt("quantity", 1) });
			}
		}
		return ret;
	}
}
