/*
 * Owns one battle UI page, created lazily on first access to _pageGo. It also tracks hero header
 * objects cloned from the page's hidden Anchor/Header template, each stored under a
 * caller-supplied key. Headers must be removed through RemoveHeroHeader before Clear or Uninit,
 * which assert the dictionary is empty.
 */
using System ;
using System.Collections.Generic ;
using UnityEngine ;

public class BattleUiMgr 
{
	public const string kHeaderUiNamePrefix = "Header_" ;
	
	private bool _init = false ;
	private GameObject _mainPage = null ;
	private Dictionary<System.Object, GameObject> _heroHeaderUiDict = new Dictionary<System.Object, GameObject>() ;
	
	/// <summary>
	/// Init runs only when no page exists yet, so callers may skip Init; calling Init directly
	/// again would add a second page.
	/// </summary>
	public GameObject _pageGo { get{ 
		if(_mainPage == null) Init() ;
		return _mainPage ; 
	} }
	
	// ======================================================
	public void Init()
	{
		_mainPage = Util.AddUiPage("UiPage/UI_BattleHero", true, true, true, true) ;
		_mainPage.SetActive(true) ;
		_mainPage.transform.Find("Anchor/Header").gameObject.SetActive(false) ;
	}
	
	public void Uninit()
	{
		Clear() ;
		
		GameObject.Destroy(_mainPage) ;
	}

	public void Clear()
	{
		Util.Assert(_heroHeaderUiDict.Count == 0, string.Empty) ;
		foreach(GameObject go in _heroHeaderUiDict.Values)
		{
			GameObject.Destroy(go) ;
		}
		_heroHeaderUiDict.Clear() ;
	}
	
	public void CreateHeroHeader(object key, uint heroIid)
	{
		Transform transform = _pageGo.transform ;
		GameObject go = Util.AddUiObj(transform.Find("Anchor").gameObject, transform.Find("Anchor/Header").gameObject, true) ;
		go.name = string.Format("{0}{1}", kHeaderUiNamePrefix, heroIid) ;
		// Add throws on a key already in use, so each key owns at most one header at a time.
		_heroHeaderUiDict.Add(key, go) ;
	}
	
	public void RemoveHeroHeader(object key)
	{
		// The indexer throws KeyNotFoundException for an unknown key, so removing the same header
		// twice fails here.
		GameObject.Destroy(_heroHeaderUiDict[key]) ;
		_heroHeaderUiDict.Remove(key) ;
	}
	public GameObject GetHeroHeader(object key)
	{
		return _heroHeaderUiDict[key] ;
	}
}
