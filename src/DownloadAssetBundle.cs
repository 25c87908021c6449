/*
 * Loads an asset bundle named "<url><asset>.unity3d" at a given version through Unity's
 * cache-or-download path, registers it in ResourcesBundle._bundle under the asset name and marks
 * the cache entry used. A caller starts it with StartLoadBundle and polls GetProgress,
 * GetReconnect and IsEnd each frame. On failure an Ok popup appears, and its click restarts the
 * coroutine with the stored arguments. PreVersionCached does the same registration but reads the
 * result right after creating the request, without yielding.
 */
using UnityEngine;
using System.Collections;

public class DownloadAssetBundle : MonoBehaviour 
{
	string _bundleURL 	= string.Empty;
	string _assetName 	= string.Empty;
	uint _version 		= 0;
	
	float _progress = 0;
	bool _isEnd		= false;
	bool _reConnect	= false;

	public static bool IsVersionCached(string bundleURL, string assetName, uint version)
	{
		// Builds the same "<url><asset>.unity3d" key the download uses, so the cache check
		// matches; for example base "B/" and asset "Db" give "B/Db.unity3d".
		return Caching.IsVersionCached(string.Format("{0}{1}.unity3d", bundleURL, assetName), (int)version);	
	}
	
	public static bool PreVersionCached(string bundleURL, string assetName, uint version)
	{
		WWW www = WWW.LoadFromCacheOrDownload(string.Format("{0}{1}.unity3d", bundleURL, assetName), (int)version);
		if(www.error != null)
		{
			return false;
		}
		else
		{
			ResourcesBundle._bundle.Add(assetName, www.assetBundle);
			Caching.MarkAsUsed(string.Format("{0}{1}.unity3d", bundleURL, assetName), (int)version);
			www.Dispose();
			
			return true;
		}
	}
	
	public float GetProgress()
	{
		return _progress;
	}
	
	public bool GetReconnect()
	{
		return _reConnect;
	}
	
	public bool IsEnd()
	{
		return _isEnd;
	}
	
	public void StartLoadBundle(string bundleURL, string assetName, uint version)
	{
		_bundleURL 	= bundleURL;
		_assetName 	= assetName;
		_version	= version;
		StartCoroutine(DownloadAndCache(_bundleURL, _assetName, _version));
	}
	
	IEnumerator DownloadAndCache(string BundleURL, string AssetName, uint version)
	{
		_reConnect = false;
		// LoadFromCacheOrDownload needs Unity's cache to be initialised, so the coroutine waits a
		// frame at a time until it is.
		while (!Caching.ready)
		{
			yield return null;
		}				
		
		WWW www = WWW.LoadFromCacheOrDownload(BundleURL+AssetName+".unity3d", (int)version);
		
		if(www.error != null)
		{
			Pj1._titleMain._titlePopup.Active(TitlePopup.Select.Ok, Pj1._languageCode, OnClick);
			yield return null;
		}
		else
		{
			// Progress is copied every frame so GetProgress moves from 0 to 1 while the poller
			// draws it on the slider.
			while (!www.isDone)
			{
				_progress = www.progress;
				yield return null;
			}
			
			if(www.error != null)
			{

				Pj1._titleMain._titlePopup.Active(TitlePopup.Select.Ok, Pj1._languageCode, OnClick);
				yield return null;
			}
			else
			{
				_reConnect = false;
				ResourcesBundle._bundle.Add(AssetName, www.assetBundle);
				Caching.MarkAsUsed(string.Format("{0}.unity3d", BundleURL+AssetName), (int)_version);
				www.Dispose();
				
				// IsEnd turns true only on success, so after a failure the caller keeps polling
				// until a popup retry succeeds.
				_isEnd = true;
			}
		}
	}

	/// <summary>
	/// Popup callback: restarts the load with the values StartLoadBundle stored and closes the
	/// popup.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		_reConnect = true;
		StartCoroutine(DownloadAndCache(_bundleURL, _assetName, _version));
		Pj1._titleMain._titlePopup.Deactive();
	}
}
