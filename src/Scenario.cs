/*
 * Loads every scenario from the Scenarios text asset once, in the static constructor, which runs
 * before any member of the class is first used. The campaign list and the test list come from
 * separate keys, and only campaign scenarios get a back link from their game settings.
 */
using System.Collections.Generic;
using UnityEngine;

// A scenario of Resources/Scenarios.json; the campaign ones are listed in play order.
public class Scenario : IJSONEntity {

	public int id;
	public AI.Character character;
	public string titleText;
	public string introText;
	public List<Condition> conditions;
	public GameSettings gameSettings;
	public List<Trigger> triggers;

	private static List<Scenario> scenarios;
	public static List<Scenario> testScenarios;

	static Scenario() {
		var json = new JSONWrapper(Resources.Load<TextAsset>("Scenarios").text);
		scenarios = json.GetList<Scenario>("scenarios");
		testScenarios = json.GetList<Scenario>("testScenarios");
		// Only campaign games complete a scenario when won.
		foreach(var scenario in scenarios) {
			scenario.gameSettings.scenario = scenario;
		}
	}

	public static List<Scenario> GetScenariosByCharacter(AI.Character character) {
		// FindAll keeps the list's order, so the campaign order holds within one character.
		return scenarios.FindAll(s => s.character == character);
	}

	public void PopulateFromJSON(JSONWrapper json) {
		id = json.GetInt("id");
		character = json.GetEnum("character", AI.Character.Admiral);
		titleText = json.GetString("titleText");
		introText = json.GetString("introText");
		var ids = new List<int>();
		json.Get("conditions", ref ids);
		// The JSON stores conditions as a list of scenario ids, and each id becomes one Condition.
		conditions = ids.ConvertAll(i => new Condition{ scenarioId = i });
		gameSettings = json.Get<GameSettings>("gameSettings");
		var list = new List<JSONWrapper>();
		json.Get("triggers", ref list);
		triggers = list.ConvertAll(t => new Trigger{ type = t.GetEnum("type", Trigger.Type.WIN), resultType = t.GetEnum("resultType", Trigger.ResultType.RECORD_ACHIEVEMENT), int1 = t.GetInt("int1") });
	}
}
