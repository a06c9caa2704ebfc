/*
 * Keeps one of choices active and the rest inactive. Choose picks a random index, since
 * Random.Range excludes its upper bound, and ChooseNext moves to the following index.
 */
using UnityEngine;

public class EnableRandom : MonoBehaviour {

	public GameObject[] choices;
	int which;
	void Start () {
	
		Choose();

	}

	public void Choose(){

		which = Random.Range(0, choices.Length);

		for(int i = 0; i < choices.Length; i++){

			if(i == which){

				MyUtils.Log("activating "+choices[i].name, false);

				choices[i].SetActive(true);
			}else{

				choices[i].SetActive(false);
			}


		}


	}

	public void ChooseNext(){

		which++;

		// For example, with 3 choices, which goes from 2 to 3 and wraps back to 0.
		if(which == choices.Length){
			which = 0;
		}

		for(int i = 0; i < choices.Length; i++){
			
			if(i == which){

				MyUtils.Log("activating "+choices[i].name, false);

				choices[i].SetActive(true);
			}else{
				
				choices[i].SetActive(false);
			}
			
		}

		
	}



}
