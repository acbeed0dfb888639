/*
 * Builds a character's localized line of a given kind. Names and taglines come straight from fixed
 * localization properties. Other kinds form a key from the character and the kind, pick a random
 * numbered variant when several exist, and fill in the player's name and the opponent's last
 * affected ship.
 */
using System.Collections.Generic;
using I2.Loc;

public class Lexicon {

	public enum CharacterTextType { Name, Tagline, Hello, Intro, Thinking, ConflictWon, ConflictLost, ConflictDrawn, Confused, Random, Victory, Defeat };
	/// <summary>
	/// Number of numbered variants per line kind.
	/// </summary>
	private static Dictionary<CharacterTextType, int> dialogueAmount = new Dictionary<CharacterTextType, int> {
		{ CharacterTextType.Hello, 3 },
		{ CharacterTextType.Intro, 3 },
		{ CharacterTextType.Thinking, 6 },
		{ CharacterTextType.ConflictWon, 3 },
		{ CharacterTextType.ConflictLost, 3 },
		{ CharacterTextType.ConflictDrawn, 3 },
		{ CharacterTextType.Confused, 3 },
		{ CharacterTextType.Random, 3 },
		{ CharacterTextType.Victory, 3 },
		{ CharacterTextType.Defeat, 3 }
	};

	public static string GetCharacterText(CharacterTextType type, AI.Character character) {
		// Localization keys count characters from 1, so enum value 0 maps to Character1.
		int characterIndex = (int)character + 1;

		string key = string.Empty;

		int amount = 1;
		// TryGetValue sets amount to 0 when the kind is not in the table, overriding the initial
		// 1, so such kinds use the key without a number.
		dialogueAmount.TryGetValue(type, out amount);

		switch(type) {
		case CharacterTextType.Name:
			switch(character) {
			case AI.Character.Admiral: 
				return ScriptLocalization.Character1.Name;
			case AI.Character.CaptainLondi: 
				return ScriptLocalization.Character2.Name;
			case AI.Character.Alien: 
				return ScriptLocalization.Character3.Name;
			case AI.Character.Daniel: 
				return ScriptLocalization.Character4.Name;
			}
			break;
		case CharacterTextType.Tagline:
			switch(character) {
			case AI.Character.Admiral: 
				return ScriptLocalization.Character1.Tagline;
			case AI.Character.CaptainLondi: 
				return ScriptLocalization.Character2.Tagline;
			case AI.Character.Alien: 
				return ScriptLocalization.Character3.Tagline;
			case AI.Character.Daniel: 
				return ScriptLocalization.Character4.Tagline;
			}
			break;
		case CharacterTextType.Intro:
			key += "Character" + characterIndex + "/Intro";
			break;
		case CharacterTextType.Hello:
			key += "Character" + characterIndex + "/Hello";
			break;
		case CharacterTextType.Thinking:
			key += "Character" + characterIndex + "/Thinking";
			break;
		case CharacterTextType.ConflictLost:
			key += "Character" + characterIndex + "/ConflictLost";
			break;
		case CharacterTextType.ConflictWon:
			key += "Character" + characterIndex + "/ConflictWon";
			break;
		case CharacterTextType.ConflictDrawn:
			key += "Character" + characterIndex + "/ConflictDrawn";
			break;
		case CharacterTextType.Confused:
			key += "Character" + characterIndex + "/Confused";
			break;
		case CharacterTextType.Random:
			key += "Character" + characterIndex + "/Random";
			break;
		case CharacterTextType.Victory:
			key += "Character" + characterIndex + "/Victory";
			break;
		case CharacterTextType.Defeat:
			key += "Character" + characterIndex + "/Defeat";
			break;
		}

		string dialogue = string.Empty;
		// Random.Range on ints excludes its upper bound, so variants 1 to amount are possible.
		// Example: Thinking for enum value 1 gives a key from Character2/Thinking1 to
		// Character2/Thinking6.
		if(amount > 1) {
			dialogue = ScriptLocalization.Get(key + UnityEngine.Random.Range(1, amount + 1));
		} else {
			dialogue = ScriptLocalization.Get(key);
		}
		dialogue = dialogue.Replace("<name>", Player.me.name);
		var boardEntity = Player.me.GetOpponent().lastAffectedBoardEntity;
		// The <ship> placeholder is filled only when the opponent has a last affected entity;
		// otherwise it stays in the text.
		if(boardEntity != null) {
			dialogue = dialogue.Replace("<ship>", boardEntity.GetName());
		}
		return dialogue;
	}
}
