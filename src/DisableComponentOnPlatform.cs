/*
 * At Awake, reads the flag for the running platform. If the flag is set, it destroys
 * componentToDisable and every entry in additionalComponents. Platforms without a case leave every
 * component in place.
 */
using UnityEngine;

public class DisableComponentOnPlatform : MonoBehaviour {

	public bool android;
	public bool iPhone;
	public bool OSXEditor;
	public bool OSXPLayer;
	public bool WebGL;
	public bool WindowsEditor;
	public bool WindowsPlayer;
	public Component componentToDisable;
	public Component[] additionalComponents;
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
			// Kongregate.isConnected; the plain WebGL flag applies only when both are false.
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
		
		if(doDisable){

			// componentToDisable is optional, and a null field is skipped.
			if(componentToDisable != null){
				Destroy(componentToDisable);
			}

			if(additionalComponents.Length > 0){

				for(int i = 0; i < additionalComponents.Length; i++){

					Destroy(additionalComponents[i]);
				}


			}
		}
	}

}
