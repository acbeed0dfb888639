/*
 * One hop within a TurnAction: where it ends, plus ids and a retreat flag, serialized under eP,
 * bHUId, tSId and iR. boardEntity is not serialized.
 */
using UnityEngine;

public class TurnActionMove : IJSONEncodable, IJSONEntity {

	public BoardPosition endPosition;
	public int blackHoleUId;
	public int transShipId;
	public bool isRetreat;
	public BoardEntity boardEntity;

	public TurnActionMove()
	{
		
	}

	#region IJSONEntity

	public virtual void PopulateFromJSON(JSONWrapper json)
	{
		endPosition = json.Get<BoardPosition>("eP");
		blackHoleUId = json.GetInt("bHUId");
		transShipId = json.GetInt("tSId");
		// iR defaults to false when absent.
		isRetreat = json.GetBool("iR", false);
	}

	#endregion


	#region IJSONEncodable

	public virtual string ConvertToJSON() {
		JSONWrapper tmpJson = new JSONWrapper();
		tmpJson.Put("eP", endPosition);
		tmpJson.Put("bHUId", blackHoleUId);
		tmpJson.Put("tSId", transShipId);
		tmpJson.Put("iR", isRetreat);
		return tmpJson.ConvertToJSON();
	}

	#endregion

	public override string ToString ()
	{
		return "SequenceMove[" + boardEntity + "] endPos:" + endPosition;
	}
}
