/*
 * At Start, plays the Animator state whose name hash equals stateID.
 */
using UnityEngine;

public class PlayAnimation : MonoBehaviour 
{
    private Animator myAnimator;
    public int stateID;
    
	void Start () 
    {
       myAnimator = GetComponent<Animator>();
       myAnimator.Play(stateID);
	}
	
	
}
