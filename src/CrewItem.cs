/*
 * List row for a crew, used both for joining and for picking an attack target; mode decides which
 * action its main button takes.
 */
using UnityEngine;
using TMPro;
using GameBuilder;

public class CrewItem : MonoBehaviour
{
	public enum modes { JOIN, ATTACK }
	public modes mode;

	public CrewData myCrew;
	public TextMeshProUGUI crewName;
	public TextMeshProUGUI crewCount;
	public TextMeshProUGUI crewElo;
	public TextMeshProUGUI buttonText;

	public void Configure(CrewData crew)
	{
		myCrew = crew;
		crewName.text = crew.crew_name;
		crewCount.text = crew.size + "/" + crew.max_size;
        // The rating is shown 400 lower and floored at zero: 1450 shows 1050, 300 shows 0.
        int tempElo = crew.elo - 400;
        if (tempElo < 0) tempElo = 0;
        crewElo.text = tempElo + "<sprite=6>";
	}

    public void JoinButton()
    {
        if (mode == modes.JOIN)
        {
            CrewSceneManager.instance.JoinCrew(myCrew);
            
             
        } else
        {
            CrewBattles.instance.AttackCrew(myCrew);
        }
    }

    public void ViewButton()
    {
        CrewSceneManager.instance.ViewCrew(myCrew.crew_name);
    }
}
