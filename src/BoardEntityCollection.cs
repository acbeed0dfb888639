/*
 * Pairs a board entity type with a count of that type.
 */
using System;

public class BoardEntityCollection
{
	public BoardEntity.Type boardEntityType;
	public int quantity;
}
