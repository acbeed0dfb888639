/*
 * Stores a trigger kind and a result. Process records the achievement whose id is held in int1
 * when the result is RECORD_ACHIEVEMENT.
 */
using UnityEngine;

public class Trigger {

	public enum Type {
		WIN
	}

	public enum ResultType {
		RECORD_ACHIEVEMENT
	}

	public Trigger.Type type;
	public Trigger.ResultType resultType;
	public int int1;

	public Trigger () {

	}

	public void Process () {
		switch (resultType) {
			case(Trigger.ResultType.RECORD_ACHIEVEMENT): {
				DoomstarAchievements.RecordAchievement((AchievementID)int1);
				break;
			}
		}
	}
}
