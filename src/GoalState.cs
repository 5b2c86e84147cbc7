/*
 * Goal states are Flags powers of two, so one value can combine several goals.
 */
using UnityEngine;

[System.Flags]
public enum GoalState
{
	none = 0,
	idle = 1,
	seekTarget = 2,
	attackTarget = 4,
	followPath = 8,
	patrolPath = 16,
	clearObject = 32,
	jumpBack = 64,
	retreat = 128
}
