using System.Collections.Generic;

// Met once the user has completed scenario scenarioId (every one while DevTools.isUnlockScenarios).
public class Condition {

	public int scenarioId;

	public static bool HasMetConditions(DoomstarUser user, List<Condition> conditions) {
		return conditions.TrueForAll(c => user.HasCompletedScenario(c.scenarioId));
	}
}
