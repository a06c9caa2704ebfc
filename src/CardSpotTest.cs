/*
 * Test component that, once MoveTest runs, moves a card between two randomly chosen spots every
 * 0.3 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CardSpotTest : MonoBehaviour
{
    public Card cardPrefab;
    private List<CardSpot> cardSpots;

	void Start()
    {
        StartCoroutine(LateStart());
    }

    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(1f);
    }

    void Update()
    {
        
    }

    /// <summary>
    /// The from and to spots may be the same; an empty source is skipped, and the coroutine then
    /// starts itself again.
    /// </summary>
    IEnumerator MoveTest()
    {
        yield return new WaitForSeconds(0.3f);

        CardSpot fromSpot = cardSpots[Random.Range(0, cardSpots.Count)];

        CardSpot toSpot = cardSpots[Random.Range(0, cardSpots.Count)];

        if(!fromSpot.isEmpty())
        {
            CardSpots.instance.MoveCard(fromSpot, toSpot, false, false);
        }

        StartCoroutine(MoveTest());
    }
}
