/*
 * Lists achievement identifiers as enum constants, implicitly numbered from zero in declaration
 * order.
 */
using UnityEngine;

public enum AchievementID
{
	CAMPAIGN_ADMIRAL,
	CAMPAIGN_NKUNG,
	CAMPAIGN_LONDI,
	CAMPAIGN_DANIEL,
	WIN_1_TURN,
	WIN_3_TURNS,
	WIN_5_TURNS,
	COMPLETE_PRIVATE,
	COMPLETE_SKIRMISH,
	DESTROY_DOOMSTAR,
	DESTROY_MINEFIELD,
	WIN_FIGHTER,
	WIN_DOOMSTAR,
	WIN_FLAWLESS
}
