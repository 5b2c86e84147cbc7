/*
 * Four boards; TOTAL_LEADERBOARDS equals 4, the count of the members before it.
 */
using UnityEngine;

public enum Leaderboard
{
	Coin, 
	Combo, 
	Score, 
	Time, 
	TOTAL_LEADERBOARDS
}
