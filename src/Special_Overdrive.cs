/*
 * Removes the overdrive special the first time it is processed: stops its effects, refreshes the
 * card, detaches it and destroys the object 0.1 seconds later. When added, it only plays its self
 * effects.
 */
using UnityEngine;

public class Special_Overdrive : MonoBehaviour {
    Special mySpecial;

    public void ProcessSpecial () {
        MyUtils.Log("removing overdrive");
        mySpecial = GetComponent<Special>();
        mySpecial.StopEffects();
        mySpecial.myCard.RefreshIn(0f);
        mySpecial.myCard.RemoveSpecial(mySpecial, false);
        Destroy(gameObject, 0.1f);
    }

    public void OnSpecialAdded ()
    {
        GetComponent<Special>().PlaySelfEffects();
    }
}
