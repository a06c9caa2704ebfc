/*
 * At Awake, picks the flag for the running platform and lets testOverride cancel it in test
 * builds. When disabling, it first activates enableAlt, then deactivates toDisable, or this
 * GameObject when toDisable is unset.
 */
using UnityEngine;

public class DisableOnPlatform : MonoBehaviour {

	public GameObject toDisable;
	public GameObject enableAlt;
	public bool testOverride;
	public bool android;
	public bool iPhone;
	public bool OSXEditor;
	public bool OSXPLayer;
	public bool WebGL;
	public bool WindowsEditor;
	public bool WindowsPlayer;
	public bool WebGLNormal;
	public bool WebGLKongregate;
	void Awake () {

		bool doDisable = false;

		switch(Application.platform){
		
		case RuntimePlatform.Android:
			doDisable = android;
			break;
		case RuntimePlatform.IPhonePlayer:
			doDisable = iPhone;
			break;
		case RuntimePlatform.OSXEditor:
			doDisable = OSXEditor;
			break;
		case RuntimePlatform.OSXPlayer:
			doDisable = OSXPLayer;
			break;
		case RuntimePlatform.WebGLPlayer:
			// On WebGL, the two host flags take over when either is set, chosen by
			// Kongregate.isConnected; otherwise the plain WebGL flag applies.
			if(WebGLNormal || WebGLKongregate){
				if(Kongregate.isConnected){
					doDisable = WebGLKongregate;
				}else{
					doDisable = WebGLNormal;
				}
			}else{
				doDisable = WebGL;
			}

			break;
		case RuntimePlatform.WindowsEditor:
			doDisable = WindowsEditor;
			break;
		case RuntimePlatform.WindowsPlayer:
			doDisable = WindowsPlayer;
			break;

		}

		// Runs after the switch so it cancels any platform choice, the WebGL ones included.
		if(testOverride && global.testBuild){
			doDisable = false;
		}

		if(doDisable){

			if(enableAlt){
				enableAlt.SetActive(true);
			}
			
			// Without a toDisable target, this script's own GameObject is hidden.
			if(toDisable != null){
				toDisable.SetActive(false);
			}else{
				gameObject.SetActive(false);
			}
		}
	}

}
