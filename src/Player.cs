using UnityEngine;

public class Player {

	// The human on this machine, player 0.
	public static Player me;

	public int id;
	public string name;
	public AI ai;
	// The player's piece in the last conflict; Lexicon fills <ship> from it.
	public BoardEntity lastAffectedBoardEntity;

	public bool IsMe() {
		return this == me;
	}

	public Player GetOpponent() {
		return Game.instance.players[1 - id];
	}
}
