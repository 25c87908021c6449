/*
 * Registers this button with Pj1._backBtnMgr when it wakes or is enabled, and removes it when it
 * is disabled or destroyed. This keeps the manager's set of buttons matched to the ones that are
 * currently active. While registered, the manager can read the button's Layer and Depth, and call
 * Click to pass the click to Pj1._gameMgr.
 */
using UnityEngine;

public class BackButton : MonoBehaviour 
{
	public UISprite sprt_bg;

	UIImageButton _ui_imgBtn;
	UIButton _ui_btn;

	/// <summary>
	/// Caches whichever NGUI button components exist on this object; a missing component leaves its
	/// field null.
	/// </summary>
	void Awake()
	{
		if ( GetComponent< UIImageButton >() != null )
		{
			_ui_imgBtn = GetComponent< UIImageButton >();
		}
		if ( GetComponent< UIButton >() != null )
		{
			_ui_btn = GetComponent< UIButton >();
		}
		Pj1._backBtnMgr.AddBackBtn(this);
	}
	
	void OnEnable()
	{
		Pj1._backBtnMgr.AddBackBtn(this);
	}

	void OnDestroy()
	{
		Pj1._backBtnMgr.DelBackBtn(this);
		Clear();
	}

	void OnDisable()
	{
		Pj1._backBtnMgr.DelBackBtn(this);
	}

	public void Clear()
	{
		sprt_bg = null;
		_ui_imgBtn = null;
		_ui_btn = null;
	}

	public int Layer
	{
		get	{ return gameObject.layer; }
	}

	public int Depth
	{
		// Returns the background sprite's depth, or 0 when sprt_bg is unset, for example after
		// Clear.
		get
		{
			int depth = 0;

			if ( sprt_bg != null )
			{
				depth = sprt_bg.depth;
			}

			return depth;
		}
	}

	/// <summary>
	/// Walks the subtree recursively and returns the smallest UIWidget depth found. A node with no
	/// widget counts as 0, so widgets at depths 5 and 3 under a widget-less root give 0, not 3.
	/// </summary>
	int GetMinDepth(Transform trsf)
	{
		int depth = 0;

		if ( trsf.GetComponent< UIWidget >() != null )
		{
			depth = trsf.GetComponent< UIWidget >().depth;
		}

		for ( int i = 0; i < trsf.childCount; i++ )
		{
			int childDepth = GetMinDepth(trsf.GetChild(i));
			
			if ( depth > childDepth )
				depth = childDepth;
		}
		
		return depth;
	}

	public void Click()
	{
		Pj1._gameMgr.OnClick( gameObject );
	}
}
