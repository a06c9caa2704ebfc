/*
 * Shows a random sprite on targetImage at Start and steps to the next one on each NextImage call,
 * wrapping to the first. Sprites come either from possibleSprites or, with useBundles, by name
 * from the bigtextures asset bundle.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomImage : MonoBehaviour 
{
    public Image targetImage;
    public Sprite[] possibleSprites;
    public string[] bundleNames;     // used if useBundles true
    public bool useBundles;
    public int currentIndex;

	void Start () 
    {
        // The index range comes from possibleSprites even in bundle mode, so bundleNames needs at
        // least as many entries as that array.
        currentIndex = Random.Range(0, possibleSprites.Length);

        if(useBundles)
        {
            AssetBundle bundle = BundleLoader.instance.GetBundle("bigtextures");
            // If the bundle is not available, the image keeps whatever sprite it already had.
            if(bundle)
            {
                targetImage.sprite = bundle.LoadAsset<Sprite>(bundleNames[currentIndex]);
            }
        }
        else
        {
            targetImage.sprite = possibleSprites[currentIndex];
        }
	}

    public void NextImage()
    {
        currentIndex++;

        // Wraps around, e.g. with four sprites an index of 3 advances to 0.
        if(currentIndex >= possibleSprites.Length)
        {
            currentIndex = 0;
        }

        if (useBundles)
        {
            targetImage.sprite = BundleLoader.instance.GetBundle("bigtextures").LoadAsset<Sprite>(bundleNames[currentIndex]);
        }
        else
        {
            targetImage.sprite = possibleSprites[currentIndex];
        }

      
    }
	
}
