/*
 * One step of a turn: a typed action on a board entity, with start and target positions and a
 * chain of sub-moves, serialized under the short keys t, bE, sP, tP and sM.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurnAction : IJSONEncodable, IJSONEntity {

	public enum Type { MOVE, PROCESS_CONFLICTS, RESOLVE_FIGHTER_VICTORY, ACTIVATE_ENTITY, REVEAL_ENTITY}

	public Type type;

	public int boardEntityId;
	public int boardEntity2UId;

	public BoardPosition startPosition;
	public BoardPosition targetPosition;

	public List<TurnActionMove> subMoves = new List<TurnActionMove>();

	public BoardEntity boardEntity;
	public float aiWeight;

	#region constructors 

	public TurnAction() {

	}

	/// <summary>
	/// Makes a new subMoves list holding the same TurnActionMove objects, so editing the clone's
	/// list leaves the source's list alone. aiWeight is not copied.
	/// </summary>
	public TurnAction Clone() {
		TurnAction ret = new TurnAction();
		ret.type = type;
		ret.boardEntityId = boardEntityId;
		ret.boardEntity2UId = boardEntity2UId;
		ret.startPosition = startPosition;
		ret.targetPosition = targetPosition;
		ret.subMoves = new List<TurnActionMove>(subMoves);
		ret.boardEntity = boardEntity;
		return ret;
	}

	#endregion

	#region Interface

	public bool IsEmpty()
	{
		return subMoves.Count == 0;
	}

	#endregion

	#region IJSONEntity

	public virtual void PopulateFromJSON(JSONWrapper json)
	{
		// type falls back to MOVE when "t" gives none.
		type = json.GetEnum<Type>("t", Type.MOVE);
		boardEntityId = json.GetInt("bE");
		startPosition = json.Get<BoardPosition>("sP");
		targetPosition = json.Get<BoardPosition>("tP");
		subMoves.Clear();
		subMoves = json.GetList<TurnActionMove>("sM");
	}

	#endregion


	#region IJSONEncodable

	/// <summary>
	/// boardEntity2UId, boardEntity and aiWeight are not written, so they are lost across a save
	/// and load.
	/// </summary>
	public virtual string ConvertToJSON() {
		JSONWrapper tmpJson = new JSONWrapper();
		tmpJson.Put("t", type.ToString());
		tmpJson.Put("bE", boardEntityId);
		tmpJson.Put("sP", startPosition);
		tmpJson.Put("tP", targetPosition);
		tmpJson.Put("sM", subMoves);
		return tmpJson.ConvertToJSON();
	}

	#endregion
}
