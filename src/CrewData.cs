using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds one crew's roster and battle record, and hands out the local player's opponents in a
/// seeded order.
/// </summary>
public class CrewData : MonoBehaviour
{
	public int crew_id;
	public string crew_name;
	public string tagline;
	public int elo; // total, not average, to allow tracking of weekly elo gain on server 
	public int size;
	public int max_size;
	public bool crew_private;
	public DateTime created;
	public List<CrewMember> members;
	public List<CrewMember> shuffledMembers;
	public string creator;

	public string defCrew;
	public DateTime defTime;
	public string offCrew;
	public DateTime offTime;

	public int defWins;
	public int offWins;

	public int skulls;

	public string prevDefCrew;
	public int prevDefResult;
	public int prevDefEloChange;
	public int prevDefWins;
	public int prevDefOpponentWins;
	public DateTime prevDefTime;

	public string prevOffCrew;
	public int prevOffResult;
	public int prevOffEloChange;
	public int prevOffWins;
	public int prevOffOpponentWins;
	public DateTime prevOffTime;

	bool shuffled;

	// Only called for the Local Player crew so call Player.instance stuff here
	void ShuffleCrew( bool offenseBattle )
	{
		shuffledMembers = new List<CrewMember>();

		// Seed the Random class with the sort seed stored on the client to use for sorting
		if( offenseBattle )
		{
			// Seeding from the stored sort seed makes the shuffle reproducible, so the same seed
			// always yields the same matchup order across sessions.
			UnityEngine.Random.seed = (int)Player.instance.offCrewSortSeed;
		}
		else
		{
			UnityEngine.Random.seed = (int)Player.instance.defCrewSortSeed;		
		}

		shuffledMembers = new List<CrewMember>();

		// Drawing from a copy leaves members untouched; each draw removes its pick, so no member
		// appears twice.
		List<CrewMember> shuffleHandle = new List<CrewMember>();
		for( int i = 0; i < members.Count; i++ )
		{
			shuffleHandle.Add( members[i] );
		}

		// Shuffle the list of crew members to create an order to drive match ups
		for( int i = 0; i < members.Count; i++ )
		{
			int index = UnityEngine.Random.Range( 0, shuffleHandle.Count );

			shuffledMembers.Add( shuffleHandle[index] );
			shuffleHandle.RemoveAt( index );
		}

		shuffled = true;
	}

	public CrewMember GetNextOpponent( bool offenseBattle )
	{
		// The shuffle runs once per instance, so the side passed on the first call fixes the order
		// for both sides.
		if( !shuffled )
		{
			ShuffleCrew( offenseBattle );
		}

		CrewMember nextOpponent = null;

		// Get the next match up based on the shuffled list and index on the Local Player object
		if( offenseBattle )
		{
			// An index past the end wraps to zero, so opponents repeat in the same order; an empty
			// crew returns null.
			if( shuffledMembers.Count > Player.instance.nextOffCrewIndex )
			{
				nextOpponent = shuffledMembers[Player.instance.nextOffCrewIndex];
			}
			else
			{
				// Handle crews with a single member, looping back to the first one
				Player.instance.nextOffCrewIndex = 0;

				if( shuffledMembers.Count > 0 )
					nextOpponent = shuffledMembers[Player.instance.nextOffCrewIndex];
			}
		}
		else
		{
			if( shuffledMembers.Count > Player.instance.nextDefCrewIndex )
			{
				nextOpponent = shuffledMembers[Player.instance.nextDefCrewIndex];
			}
			else
			{
				// Handle crews with a single member, looping back to the first one
				Player.instance.nextDefCrewIndex = 0;

				if( shuffledMembers.Count > 0 )
					nextOpponent = shuffledMembers[Player.instance.nextDefCrewIndex];
			}
		}

		return nextOpponent;
	}
}
