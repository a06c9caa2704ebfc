/*
 * Builds a table of cumulative XP thresholds and converts between XP totals and levels with it;
 * Setup must fill xpValues before GetXP is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class EloRewards : MonoBehaviour
{
	public static EloRewards instance;

	public List<int> xpValues;

	public int numLevels;
	public float baseXP;
	public float baseAdd;
	float nextAdd;
	public float powerCurve;

	void Awake()
	{
		instance = this;
	}

	public void Setup()
	{
		MyUtils.Log("setting up elo rewards - numlevels = " +  numLevels );

		xpValues = new List<int>();

		int curXP = 0;

		nextAdd = 0f;

		// Produces numLevels-1 thresholds; e.g. baseXP 10, baseAdd 5, powerCurve 1 gives 10, then
		// 10+15 = 25.
		for( int i = 1; i < numLevels; i++ )
		{
			curXP += (int)(baseXP + nextAdd);
			nextAdd += baseAdd;
			baseXP = Mathf.Pow( baseXP, powerCurve );

			xpValues.Add( curXP );
		}

		Persistent.instance.LoadStepFinished();
	}

	/// <summary>
	/// Returns 1 plus the index of the first threshold above xp: with [10,25], xp 0 gives 1, xp 10
	/// gives 2 and xp 30 gives 3.
	/// </summary>
	public int GetLevel( int xp )
	{
		if( xpValues.Count == 0 )
			return 0;

		for( int i = 0; i < xpValues.Count; i++ )
		{
			if( xpValues[i] > xp )
				return i+1;
		}

		// XP at or above the last threshold returns the top level, Count+1.
		return xpValues.Count+1;
	}

	/// <summary>
	/// Returns the XP needed to reach a level, so GetLevel(GetXP(n)) is n for n from 2 to Count+1;
	/// lower levels use the first threshold and higher ones the last.
	/// </summary>
	public int GetXP( int level )
	{
		if( level <= 2 )
		{
			return xpValues[0];
		}else{
			if( level-2 <= xpValues.Count-1 )
			{
				return xpValues[level-2];
			}
			else
			{
				return xpValues[xpValues.Count-1];
			}
		}
	}

	public bool LevelChanged( int oldXP, int newXP )
	{
		int oldLevel = GetLevel( oldXP );
		int newLevel = GetLevel( newXP );

		if( oldLevel != newLevel )
			return true;

		return false;
	}

}
