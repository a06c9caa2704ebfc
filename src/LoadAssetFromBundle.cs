/*
 * Coroutine that fetches an asset bundle from the cache or the url at the given version, loads one
 * asset of type T into Obj and unloads the bundle; Obj stays null until the coroutine completes.
 */
using UnityEngine;
using System.Collections;

class LoadAssetFromBundle : MonoBehaviour
{
    public Object Obj;

    public IEnumerator DownloadAssetBundle<T>( string asset, string url, int version ) where T : Object
    {
        Obj = null;
        while (!Caching.ready)
            yield return null;

        using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
        {
            yield return www;

            if( www.error != null )
            {
                throw new System.Exception("WWW download:" + www.error);
            }

            AssetBundle assetBundle = www.assetBundle;
            Obj = assetBundle.LoadAsset(asset, typeof(T)); 

            // Unload(false) frees the bundle but leaves the asset already loaded into Obj usable.
            assetBundle.Unload( false );
        } // memory is freed from the web stream (www.Dispose() gets called implicitly)
    }
}
