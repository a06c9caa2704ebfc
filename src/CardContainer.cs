/*
 * Builds a row of card spots as children from cardPrefab, including in edit mode, and links each
 * spot to the spots before and after it. Awake calls Regenerate, which destroys every existing
 * CardSpot child and then calls Generate.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CardContainer : MonoBehaviour {
    public GameObject cardPrefab;
    
    public Vector2[] cardPositions;
    public int[] addOrder;
    public int containerSize = 6;
    public int cardSpacing = 100;
    public float cardScale = 0.75f;
    
    private void Awake() {
        Regenerate();
    }

    public void Generate() {
        //generate the spots we need
        List<CardSpot> newSpots = new List<CardSpot>();
        cardPositions = new Vector2[containerSize];
        for (int i = 0; i < containerSize; i++) {
            cardPositions[i] = new Vector2();
            // Each spot's x comes from addOrder when it has an entry for that index, otherwise
            // from the index. For example, addOrder {2,0,1} with spacing 100 gives x values 200, 0
            // and 100.
            if (addOrder.Length > i) {
                cardPositions[i].x = addOrder[i] * cardSpacing;
            } else {
                cardPositions[i].x = i * cardSpacing;
            }

            cardPositions[i].y = 0;

            GameObject go = Instantiate(cardPrefab);
            go.transform.SetParent(transform);
            go.transform.localPosition = cardPositions[i];
            go.transform.localScale = Vector3.one * cardScale;
            newSpots.Add(go.GetComponent<CardSpot>());
        }
        for (int i = 0; i < newSpots.Count; i++) {
            // Neighbor links follow creation order, not x position. The ends get one neighbor
            // each, and a single spot gets none.
            if (i == 0) {
                if (newSpots.Count > 1) {
                    newSpots[i].neighbors.Add(newSpots[i + 1]);
                }
            } else if (i == newSpots.Count - 1) {
                newSpots[i].neighbors.Add(newSpots[i - 1]);
            } else {
                newSpots[i].neighbors.Add(newSpots[i - 1]);
                newSpots[i].neighbors.Add(newSpots[i + 1]);
            }
        }
    }

    public void Regenerate() {
        //clear any existing spots
        CardSpot[] spots = GetComponentsInChildren<CardSpot>();
        foreach (CardSpot spot in spots) {
            // DestroyImmediate is used because this also runs in edit mode.
            DestroyImmediate(spot.gameObject);
        }

        //generate new ones
        Generate();
    }
}
