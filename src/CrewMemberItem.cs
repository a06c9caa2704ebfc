/*
 * Row showing one crew member's alias, rank, rating, last activity and optional win record, with a
 * button that opens the member through CrewSceneManager.
 */
using System;
using UnityEngine;
using TMPro;
using GameBuilder;

public class CrewMemberItem : MonoBehaviour
{
	public CrewMember myMember;
	public TextMeshProUGUI crewName;
	public TextMeshProUGUI crewPriv;
	public TextMeshProUGUI crewTime;
	public TextMeshProUGUI crewWins;

    public TextMeshProUGUI crewElo;

    public bool away;

	public void Configure(CrewMember member)
	{
		myMember = member;
		crewName.text = member.alias;
        
		// Relies on privledgeNames being in the same order as the privledges enum.
		string privName = CrewMember.privledgeNames[(int)member.privledge];

        if (privName == "Quartermaster")
        {
            privName = "Q.M.";
        }

        crewPriv.text = privName;

        //tempElo reprenets the MMR difference calculation
        int tempElo = member.member_elo - 400;
        if (tempElo < 0) tempElo = 0;
        crewElo.text = tempElo + " <sprite=9>";

        // Activity is shown in the coarsest unit: over 4 days greyed out and marked away, 2 to 4
        // days as days, exactly 1 day, then hours and minutes, under 5 minutes as online,
        // otherwise minutes. For example 3 hours 12 minutes shows 3h 12m and 3 minutes shows
        // online.
        TimeSpan timeAgo = SystemTime.DeltaSpan(member.activity_time);

        int days = timeAgo.Days;
        int hours = timeAgo.Hours;
        int minutes = timeAgo.Minutes;

        if(days > 0)
        {
            if (days > 4)
            {
                crewTime.text = "<#555555>" + days + " days</color>";
                away = true;
            }
            else if (days > 1)
            {
                crewTime.text = days + " days";
            }
            else
            {
                crewTime.text = "1 day";
            }

        } else if(hours > 0)
        {
            crewTime.text = hours + "h " + minutes + "m";

        } else if(days == 0 && hours == 0 && minutes < 5)
        {
            crewTime.text = "<color=white>online</color>";

        } else
        {
            crewTime.text = minutes + " mins";
        }

        // The wins label is optional, so rows without it skip the record.
        if (crewWins)
        {
            crewWins.text = member.crew_win + " wins\n" + member.crew_lose + " losses";
        }
    }

    public void ViewMemberButton()
    {
        CrewSceneManager.instance.ShowMember(myMember);
    }
}
