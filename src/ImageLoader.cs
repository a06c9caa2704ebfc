/*
 * At Start, loads the sprite named imageName from an asset bundle obtained through BundleLoader
 * and assigns it to this object's Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageLoader : MonoBehaviour {

	public string imageName;
	public string bundleName = string.Empty;
	// Use this for initialization
	void Start () {

		// A null or empty bundleName uses the default bundle name.
		if(bundleName == null || bundleName == string.Empty){
			bundleName = "bigtextures";
		}

		Image image = GetComponent<Image>();

		AssetBundle assetBundle = BundleLoader.instance.GetBundle(bundleName);

		// When either the bundle or the Image is missing, nothing is assigned.
		if(assetBundle && image){

			image.sprite = assetBundle.LoadAsset<Sprite>(imageName);
		}

	}


}
