/*
 * Exposes two InputField arrays, inputs and outputs, to the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyGenerator : MonoBehaviour {
	public InputField[] inputs;
	public InputField[] outputs;
	// Use this for initialization
	void Start () {
		
	}

	public void Generate()
	{
	}
}
