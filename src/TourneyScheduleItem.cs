/*
 * Fills one schedule row: the tourney start is turned into a span from now, added to the local
 * clock, and shown beside the title with the description below.
 */
using UnityEngine;

public class TourneyScheduleItem : MonoBehaviour
{
    public TMPro.TextMeshProUGUI titleText;
    public TMPro.TextMeshProUGUI descriptionText;

    public void Configure(TourneyData data)
    {
        data.Configure();

        System.TimeSpan ts = SystemTime.TimeTo(data.tourneyStartTime);        
        System.DateTime whenJoin = System.DateTime.Now.Add(ts);
        titleText.text = "Starting at <color=white>"+whenJoin.ToString("t")+" - <color=green>" + data.title + "</color>";
        descriptionText.text = data.description;
    }
}
