/*
 * Decides whether a crew member may delete a message post, alongside that member's rank, rating,
 * activity time and win/loss counts.
 */
using UnityEngine;
using System;

public class CrewMember : MonoBehaviour
{
	public enum privledges
	{
		MATE,
		QUARTERMASTER,
		CAPTAIN,
		ADMIRAL
	}
	public static string[] privledgeNames = new string[]{ "Mate", "Quartermaster", "Captain", "Admiral" };

	public privledges privledge;
	public string member_name;
	public string alias;
	public int member_elo;
	public DateTime activity_time;

	public int crew_win;
	public int crew_lose;
	public int crew_off_win;
	public int crew_off_lose;
	public int crew_def_win;
	public int crew_def_lose;

	/// <summary>
	/// A post may be deleted by its own sender, matched on member_name, or by a CAPTAIN or
	/// QUARTERMASTER; every other rank may delete only its own posts.
	/// </summary>
	public bool CanDeletePost( MessageData post )
	{
		bool ret = false;

		if( post.sender_name == member_name )
			ret = true;
		else if( privledge == privledges.CAPTAIN || 
				 privledge == privledges.QUARTERMASTER )
			ret = true;

		return ret;
	}
}
