/*
 * Holds an integer grid position or offset on the board, with vector arithmetic, two distance
 * measures, value equality and JSON round-tripping through the "x" and "y" keys. The arithmetic
 * operators and helpers always return new instances rather than changing their operands.
 */
using System;
using UnityEngine;

public class BoardPosition : IJSONEntity, IJSONEncodable
{
	public int x;

	public int y;

	public BoardPosition()
	{
	}

	public BoardPosition(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Chebyshev distance, the larger axis gap. For example, (0,0) to (3,-2) gives a delta of
	/// (-3,2), so the distance is 3.
	/// </summary>
	public static int Distance(BoardPosition a, BoardPosition b)
	{
		BoardPosition delta = a - b;
		return Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y));
	}

	/// <summary>
	/// Manhattan distance, the sum of the axis gaps. The same pair (0,0) and (3,-2) gives 3+2=5.
	/// </summary>
	public static int OrthogonalDistance(BoardPosition a, BoardPosition b)
	{
		BoardPosition delta = a - b;
		return Mathf.Abs(delta.x) + Mathf.Abs(delta.y);
	}

	public static BoardPosition operator +(BoardPosition a, BoardPosition b)
	{
		return new BoardPosition(a.x + b.x, a.y + b.y);
	}

	public static BoardPosition operator -(BoardPosition a, BoardPosition b)
	{
		return new BoardPosition(a.x - b.x, a.y - b.y);
	}

	public static BoardPosition operator *(BoardPosition a, int b)
	{
		return new BoardPosition(a.x * b, a.y * b);
	}

	public static bool operator ==(BoardPosition a, BoardPosition b)
	{
		bool result;
		// Catches both-null and same-reference cases before any field is read.
		if (object.Equals(a, b))
		{
			result = true;
		}
		else if ((object)a == null || (object)b == null)
		{
			result = false;
		}
		else
		{
			result = (a.x == b.x && a.y == b.y);
		}
		return result;
	}

	public static bool operator !=(BoardPosition a, BoardPosition b)
	{
		return !(a == b);
	}

	/// <summary>
	/// Returns a negated copy and leaves this instance unchanged.
	/// </summary>
	public BoardPosition Reverse()
	{
		BoardPosition result = this.Clone();
		if (result.x != 0)
		{
			result.x = -result.x;
		}
		if (result.y != 0)
		{
			result.y = -result.y;
		}
		return result;
	}

	/// <summary>
	/// Clamps each axis of a copy to -1..1, so (5,-3) becomes (1,-1) and (0,2) becomes (0,1).
	/// </summary>
	public BoardPosition ToDirection()
	{
		BoardPosition result = this.Clone();
		if (result.x > 1)
		{
			result.x = 1;
		}
		if (result.x < -1)
		{
			result.x = -1;
		}
		if (result.y > 1)
		{
			result.y = 1;
		}
		if (result.y < -1)
		{
			result.y = -1;
		}
		return result;
	}

	public BoardPosition Clone()
	{
		return new BoardPosition
		{
			x = this.x,
			y = this.y
		};
	}

	public override string ToString()
	{
		return string.Concat(new object[]
		{
			"(",
			this.x,
			",",
			this.y,
			")"
		});
	}

	public virtual void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("x", ref this.x);
		json.Get("y", ref this.y);
	}

	/// <summary>
	/// Writes the same keys that PopulateFromJSON reads.
	/// </summary>
	public virtual string ConvertToJSON()
	{
		JSONWrapper json = new JSONWrapper();
		json.Put("x", this.x);
		json.Put("y", this.y);
		return json.ConvertToJSON();
	}
}
