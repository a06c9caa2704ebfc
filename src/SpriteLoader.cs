/*
 * At Start, loads the sprite named imageName from the bigtextures bundle into this object's
 * SpriteRenderer, doing nothing if either is missing.
 */
using UnityEngine;

public class SpriteLoader : MonoBehaviour 
{
    public string imageName;

    void Start()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        AssetBundle bundle = BundleLoader.instance.GetBundle("bigtextures");

        if(sr && bundle)
        {
            sr.sprite = bundle.LoadAsset<Sprite>(imageName);
        }
    }
}
