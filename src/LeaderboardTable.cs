/*
 * Builds a leaderboard as three parallel lists, ranks, scores and names, one index per row. They
 * are filled either from locally stored missions, with the player's own row inserted by score, or
 * from a server JSON ranking. Stored scores are full Elo; every shown score is that value minus
 * 400, floored at 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardTable : MonoBehaviour
{
	public enum types
	{
		ARENA,
		CREW,
		TOURNEY
	}

	public List<int> ranks;
	public List<int> scores;
	public List<string> names;
	public int maxEntries = 50;
	public types type;

	void Awake()
	{
		Clear();
	}

	public void Clear()
	{
		ranks = new List<int>();
		scores = new List<int>();
		names = new List<string>();
	}

	/// <summary>
	/// Highest scores are read from the end of localMissions and the player is placed by scanning
	/// from the start, so the list is expected in ascending eloScore order.
	/// </summary>
	public void PopulateFromLocal( bool topScores, List<MissionData> localMissions, int playerElo )
	{
		if( localMissions == null )
		{
			MyUtils.LogWarning( "Unable to populate leaderboard from local list - missions are null" );
			return;
		}

		if( ranks != null )
		{
			Clear();
		}

		int playerScore = playerElo;

		if( topScores )
		{
			MyUtils.Log( "populating leaderboard with local topscores" );

			int updatingRank = 1;

			bool placedPlayer = false;

			// Walks at most maxEntries missions downward from the last; the player row goes before
			// the first mission scoring below the player, so there can be maxEntries+1 rows, and a
			// player below all of them gets no row.
			for( int i = localMissions.Count-1; i >= localMissions.Count - maxEntries; i-- )
			{
				if( i < 0 ) // just cancel if the number of entries is less than max
					break;

				if( !placedPlayer )
				{
					int checkScore = localMissions[i].eloScore;

					if( checkScore < playerScore )
					{
						ranks.Add( updatingRank );
						updatingRank++;
						int tempScore = playerScore - 400;
			
						if( tempScore < 0 )
							tempScore = 0;

						scores.Add( tempScore );
						names.Add( Player.instance.playerName );
						placedPlayer = true;
					}
				}

				ranks.Add( updatingRank );
				updatingRank++;
				int tempScore2 = localMissions[i].eloScore - 400; //  local missions are stored with full score for next battle calculations

				if( tempScore2 < 0 )
					tempScore2 = 0;

				scores.Add( tempScore2 );
				names.Add( localMissions[i].opponentName );
			}
		}
		else
		{
			MyUtils.Log( "populating leaderboard with local scores" );
			int selectIndex = -1;

			int i;
			// selectIndex ends one before the first higher-scoring mission, floored at 0, or at
			// Count when none scores higher.
			for( i = 0; i < localMissions.Count; i++ )
			{
				if( playerScore < localMissions[i].eloScore )
				{
					selectIndex = i - 1;

					MyUtils.Log( "player index = " + selectIndex );

					if( selectIndex < 0 )
						selectIndex = 0;
					break;
				}
			}

			if( selectIndex == -1 )
				selectIndex = localMissions.Count;

			// Takes maxEntries/2 on each side: 100 missions, maxEntries 50 and the first higher
			// score at 60 give selectIndex 59, start 34, end 84.
			int startIndex = selectIndex - maxEntries/2;

			if( startIndex < 0 )
				startIndex = 0;

			int endIndex = selectIndex + maxEntries/2;

			if( endIndex > localMissions.Count )
				endIndex = localMissions.Count;

			MyUtils.Log( "player score = " + playerScore + " Player index = " + selectIndex + " start index = " + startIndex + " end index = " + endIndex );

			bool placedPlayer = false;

			int score;
	
			// Ranks count from the top of the whole list: with end 84 of 100, the first shown row
			// is rank 17.
			int displayRank = localMissions.Count - endIndex + 1;
			
			MyUtils.Log("local missions count = " + localMissions.Count + " player index = " + selectIndex + " displayRank = " + displayRank );
			for( int i2 = endIndex - 1; i2 >= startIndex; i2-- )
			{
				if( !placedPlayer )
				{
					int checkScore = localMissions[i2].eloScore;

					if( checkScore < playerScore )
					{
						ranks.Add( displayRank );
						displayRank++;
						score = playerScore - 400;
			
						if( score < 0 )
							score = 0;

						scores.Add( score );
						names.Add( Player.instance.displayName );
						placedPlayer = true;
					}
				}

				ranks.Add( displayRank );
				displayRank++;
				score = localMissions[i2].eloScore - 400; // Local missions are stored with full score for next battle calculations

				if( score < 0 )
					score = 0;

				scores.Add( score );
				names.Add( localMissions[i2].opponentDisplayName );
			}

			// some times the player may have zero score and be below the end index range
			if( !placedPlayer )
			{
				ranks.Add( displayRank );
				displayRank++;
				score = playerScore - 400;
	
				if( score < 0 )
					score = 0;
	
				scores.Add( score );
				names.Add( Player.instance.displayName );
				placedPlayer = true;
			}
		}
	}

	/// <summary>
	/// ARENA and TOURNEY rows accept rank and elo as numeric strings or JSON numbers and show alias
	/// unless it is JSON null, else name; CREW rows need both as numeric strings, as int.Parse
	/// throws otherwise, and show name.
	/// </summary>
	public void PopulateFromJSONList( JSONObject ranking )
	{
		if( ranks != null )
		{
			Clear();
		}

		if( type == types.ARENA || type == types.TOURNEY )
		{
			foreach( JSONObject card in ranking.list )
			{

				string rankString = card.GetField("rank").str;

				if( rankString != null && rankString != string.Empty )
				{
					int rank = int.Parse( rankString );
					ranks.Add( rank );
				}
				else
				{
					int rank = (int)card.GetField("rank").i;
					ranks.Add( rank );
				}

				int score = 0;
				string eloString = card.GetField( "elo" ).str;

				if( eloString != null && eloString != string.Empty )
				{
					score = int.Parse( card.GetField( "elo" ).str );
				}
				else
				{
					score = (int)card.GetField( "elo" ).i;
				}

				score -= 400; // in the DB we score the full elo of the opponent for future calculations, subtract 400 for leaderboard display 
				if( score < 0 )
					score = 0;
				scores.Add( score );

				if( card.GetField("alias").IsNull )
				{
					names.Add( card.GetField("name").str );
				}
				else
				{
					names.Add( card.GetField("alias").str );
				}
			}
		}
		else
		{
			foreach( JSONObject card in ranking.list )
			{
				int rank = int.Parse( card.GetField("rank").str );
				ranks.Add( rank );
				int score = int.Parse( card.GetField( "elo" ).str );
				score -= 400; // in the DB we score the full elo of the opponent for future calculations, subtract 400 for leaderboard display 
				if( score < 0 )
					score = 0;
				scores.Add( score );
				string name = card.GetField("name").str;
				names.Add( name );
			}
		}
	}
}
