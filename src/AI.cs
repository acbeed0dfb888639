/*
 * Plain data for the AI opponent: tuning numbers with their defaults, the setup level and the
 * character, plus an extension that looks up a character's name in Lexicon.
 */
using UnityEngine;

/// <summary>
/// The AI opponent's settings. Character order is the campaign's order.
/// </summary>
public class AI {

	public enum SetupIntelligence { BASIC, GOOD, EXPERT }
	public enum Character { Admiral, Alien, CaptainLondi, Daniel }

	public float aggression = 1f;
	public float aggressionInc = 0.05f;
	public float maxPercentile = 0.25f;
	public float maxWeightDifference = 0.5f;
	public SetupIntelligence setupIntelligence;
	public Character character;
}

public static class AICharacterExt {

	public static string GetName(this AI.Character character) {
		return Lexicon.GetCharacterText(Lexicon.CharacterTextType.Name, character);
	}
}
