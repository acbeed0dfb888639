/*
 * Plain data record pairing an acting entity, a move, its target and a priority.
 */
using UnityEngine;

public class AIOffensiveMove {

    public BoardEntity actingEntity;
    public TurnActionMove move;
    public BoardEntity targetEntity;
    public float priority;

}
