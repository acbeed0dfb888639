/*
 * One player's turn, held as a list of TurnActions and serialized under "playerId" and
 * "sequences". ClearBoardSequence undoes actions by moving entities back to each action's start
 * position, either for one entity or for all of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Turn : IJSONEncodable, IJSONEntity {

	public int playerId;
	public List<TurnAction> actions = new List<TurnAction>();

	public float aiWeight;

	protected JSONWrapper baseJson;

	public Turn() {
		
	}

	/// <summary>
	/// With an entity, only its first matching action is undone and removed. With null, actions are
	/// undone from last to first, so RemoveAt indexes stay valid, and an entity moved by several
	/// actions ends at its earliest start position.
	/// </summary>
	public void ClearBoardSequence(BoardEntity entity) {
		Debug.Log("ClearBoardSequence - entity:" + entity + ", seqs:" + actions.Count);
		if (entity != null) {
			TurnAction turnAction = actions.Find(delegate(TurnAction obj) {return obj.boardEntityId == entity.id;});
			
			if (turnAction != null) {
				entity.SetPosition(turnAction.startPosition);
			}

			actions.Remove(turnAction);

		} else {
			for (int i = actions.Count - 1; i >= 0 ; i--) {
				BoardEntity sEntity = Game.instance.board.GetEntityById(playerId, actions[i].boardEntityId);
				sEntity.SetPosition(actions[i].startPosition);
				actions.RemoveAt(i);
			}
		}
		Debug.Log(" - post  seqs:" + actions.Count);
	}

	#region Interface

	public virtual void Clear()
	{
		playerId = -1;
		actions.Clear();
	}

	public bool IsEmpty()
	{
		return actions.Count == 0;
	}

	/// <summary>
	/// Counts the actions whose entity, looked up on the current board under this turn's playerId,
	/// is a fighter.
	/// </summary>
	public int GetFighterCount()
	{
		return actions.FindAll(delegate(TurnAction action) {
			BoardEntity boardEntity = Game.instance.board.GetEntityById(playerId, action.boardEntityId);
			return boardEntity.IsFighter();}).Count;
	}

	#endregion



	
	public override string ToString()
	{
		string ret = "P: " + playerId;
		foreach (TurnAction action in actions) {
			ret += string.Concat(", [", action.type,"] BoEnt:", action.boardEntityId, ", pos:");
			foreach (TurnActionMove subMove in action.subMoves) {
				ret += "-" + subMove;
			}
		}
		return ret;
	}

	#region IJSONEntity

	public virtual void PopulateFromJSON(JSONWrapper json)
	{
		playerId =  json.GetInt("playerId");
		actions = json.GetList<TurnAction>("sequences");
	}

	#endregion


	#region IJSONEncodable

	/// <summary>
	/// Builds a fresh baseJson on every call before CreateJSON fills it. Subclasses override
	/// CreateJSON to add keys.
	/// </summary>
	public string ConvertToJSON() {

		baseJson = new JSONWrapper();

		CreateJSON();
		
		return baseJson.ConvertToJSON();
	}

	protected virtual void CreateJSON() {
		baseJson.Put("playerId", playerId);
		baseJson.Put ("sequences", actions);
	}

	#endregion
}
