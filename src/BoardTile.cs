/*
 * Each tile keeps a fixed board position and six tables keyed by piece; ResetAI clears all six at
 * once, so entries left from an earlier scoring pass are gone before the tables are filled again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One square of the board; the ai* tables hold AILogic's scores per moving piece for this tile.
/// </summary>
public class BoardTile {

	public BoardPosition position;

	/// <summary>
	/// Unlike the other five tables, this one maps a piece to a whole TurnAction rather than to a
	/// float score.
	/// </summary>
	public Dictionary<BoardEntity, TurnAction> aiBlackHolesUsedPosition = new Dictionary<BoardEntity, TurnAction>();
	public Dictionary<BoardEntity, float> aiEstimatedDefence = new Dictionary<BoardEntity, float>();
	public Dictionary<BoardEntity, float> aiSubsequentDanger = new Dictionary<BoardEntity, float>();
	public Dictionary<BoardEntity, float> aiSubsequentAttackingPotential = new Dictionary<BoardEntity, float>();
	public Dictionary<BoardEntity, float> aiAttackingPower = new Dictionary<BoardEntity, float>();
	public Dictionary<BoardEntity, float> aiDefendingPower = new Dictionary<BoardEntity, float>();

	public BoardTile(int x, int y) {
		position = new BoardPosition(x, y);
	}

	public void ResetAI() {
		aiBlackHolesUsedPosition.Clear();
		aiEstimatedDefence.Clear();
		aiSubsequentDanger.Clear();
		aiSubsequentAttackingPotential.Clear();
		aiAttackingPower.Clear();
		aiDefendingPower.Clear();
	}
}
