/*
 * Wraps one instantiated entry of a horizontal scroll list. Init clones a prefab under a parent,
 * sizes its collider, hooks it into a scroll view and records it in a free record of the owning
 * list, while Uninit unloads the textures and materials of its UITexture children. Selection,
 * deploy, dispatch and expedition flags are each kept in a private bool and mirrored onto a named
 * child object's active state. The Reflash methods re-apply the stored flags, and ChangeProcess
 * re-applies all four, stops the container tween and resets the scale. Selection changes are
 * reported through the callback passed to Init.
 */
using UnityEngine;

public class HtHorScrollListItem
{
	public delegate void ItemSelectionCb(HtHorScrollListItem item, bool isSelected);

	public string _id = string.Empty;
    public float _selectionScale = 1f;
	public string _buttonName = string.Empty;

	public GameObject _go = null;
	public float _tweenScaleDurSec = 0f;
	public float _unselectionPixelWidth = 0f;
	public Vector3 _scale = Vector3.one;

	private bool		_isSelected = false;
	private bool		_isDeploy = false;
	private bool		_isDispatchMark = false;
	private bool		_isExpedition = false;
	
	private HtHorScrollList _htHorScrollList = null;

	private TweenScale _tweenScale = null;
	private ItemSelectionCb _itemSelectionCb = null;

	public float _positionX = 0f;

	/************************************************************************/

	public float GetPixelWidth()
	{
		// Returns the width measured from the prefab at the end of Init; it stays 0 until Init has
		// run.
		return _unselectionPixelWidth;
	}

	/// <summary>
	/// Init sets this to true; while it is false, SetSelection ignores every change.
	/// </summary>
	public bool CanSelect { get; set; }

	public bool GetSelect()
	{ return _isSelected; }

	/// <summary>
	/// Adds a disabled TweenScale to tr and, when recursively is set, to every descendant, so that
	/// PlayTweenScale can start them later.
	/// </summary>
	public void AddTweenScaleToSprite(Transform tr, Vector3 from, Vector3 to, float dur, bool recursively)
	{
		TweenScale tween = tr.gameObject.AddComponent<TweenScale>();
		if(tween != null)
		{
			tween.from = from;
			tween.to = to;
			tween.duration = dur;
			tween.ignoreTimeScale = false;
			tween.enabled = false;
		}

		if(recursively)
		{
			for(int ii = 0; ii < tr.childCount; ii++)
			{
				AddTweenScaleToSprite(tr.GetChild(ii), from, to, dur, recursively);
			}
		}
	}

	/// <summary>
	/// Starts the tween on tr and, when recursively is set, on each descendant that has one.
	/// Forward play tints the item's Sprite_Hero texture and Sprite_Slot sprite white, and reverse
	/// play tints them grey at 0.392 per channel. The tints are looked up on _go, not on tr, so
	/// they are set again for every tweened transform during the recursion.
	/// </summary>
	public void PlayTweenScale(Transform tr, bool isForward, bool recursively)
	{
		TweenScale tween = tr.GetComponent<TweenScale>();
		if(tween != null)
		{
			Transform trHair = _go.transform.Find("Sprite_Hero");
			UITexture uiText = null;
			if(trHair != null)
			{
				uiText = trHair.GetComponent<UITexture>();
			}

			Transform trSlot = _go.transform.FindChild("Sprite_Slot");
			UISprite uiSlotSprite = null;
			if(trSlot != null)
			{
				uiSlotSprite = trSlot.GetComponent<UISprite>();
			}

			// Re-enables the component that AddTweenScaleToSprite left disabled, before it is
			// played.
			tween.enabled = true;
			if(isForward)
			{
				tween.PlayForward();

				if(uiText != null)
				{
					uiText.color = Color.white;
				}
				if(uiSlotSprite != null)
				{
					uiSlotSprite.color = Color.white;
				}
			}
			else
			{
				tween.PlayReverse();

				if(uiText != null)
				{
					uiText.color = new Color(0.392f, 0.392f, 0.392f, 1f);
				}
				if(uiSlotSprite != null)
				{
					uiSlotSprite.color = new Color(0.392f, 0.392f, 0.392f, 1f);
				}
			}
			
		}
		
		if(recursively)
		{
			for(int ii = 0; ii < tr.childCount; ii++)
			{
				PlayTweenScale(tr.GetChild(ii), isForward, recursively);
			}
		}
	}

	// play tween for container object
	public void PlayTweenScaleToObject(Vector3 to, float dur)
	{
		// Keeps the tween that TweenScale.Begin returns so that ChangeProcess can disable it.
		_tweenScale = TweenScale.Begin(_go, dur, to);
	}
	
	/// <summary>
	/// Returns true only when the owning list hands out a free prefab record; otherwise no object
	/// is created, but the prefab width and the callback are still stored.
	/// </summary>
	public bool Init(HtHorScrollList htHorScroll, Transform parentTr, string buttonName, string itemId, GameObject prefab, string mainSpriteGoFindPath, ItemSelectionCb itemSelectionCb,
			float mainSpritePixelWidth, float itemIntervalPixel, float mainSpriteSelectionScalePixelWidth = -1f, float selectionScaleDurSec = -1f)
	{
        CanSelect = true;

		bool isCreated = false;

		_htHorScrollList = htHorScroll;
		_id = itemId;
		_buttonName = buttonName;
		
		HtHorScrollList.CREATE_PREFAB_DATA emptyUsePrefabList = _htHorScrollList.GetEmptyUsePrefabList();
		if(emptyUsePrefabList != null)
		{
			_go = Util.AddUiObj(parentTr.gameObject, prefab);
			emptyUsePrefabList._objData = _go;
			
			_go.name = buttonName;
			_go.SetActive(true);

			// The free record is linked both to the new object and to the current count of the
			// list's _uiHeroList.
			emptyUsePrefabList._linkIndex = _htHorScrollList._uiHeroList.Count;
			isCreated = true;
			
			Transform rawParentTr = parentTr;
			// Walks up from parentTr to the nearest ancestor with a UIPanel. If that panel also
			// holds a UIScrollView, a single UIDragScrollView is added to the item so that
			// dragging it scrolls the list. The walk stops at the first panel even when that panel
			// has no scroll view.
			for(;;)
			{
				Util.Assert(rawParentTr != null);

				if(rawParentTr.GetComponent<UIPanel>() != null)
				{
					if(rawParentTr.GetComponent<UIScrollView>() != null)
					{
						if(_go.GetComponent<UIDragScrollView>() == null)
						{
							_go.AddComponent<UIDragScrollView>();
						}
					}
					
					break;
				}
				rawParentTr = rawParentTr.parent;
			}

			// The collider width always works out to itemIntervalPixel. For example, a sprite 80
			// wide with an interval of 100 gives dx = 20 and a size of 80 + 20 = 100. When no
			// UISprite is found at the path, a UITexture at the same path is used instead.
			UISprite sprite = _go.transform.Find(mainSpriteGoFindPath).GetComponent<UISprite>();
			if(sprite != null)
			{
				float sca = mainSpritePixelWidth / sprite.width;
				
				BoxCollider bc = _go.GetComponent<BoxCollider>();
				if(bc != null)
				{
					float dx = itemIntervalPixel - sprite.width;
					bc.size = new Vector3(sprite.width + dx, sprite.height);
				}
			}
			else
			{
				UITexture tex = _go.transform.Find(mainSpriteGoFindPath).GetComponent<UITexture>();
				if(tex != null)
				{
					float sca = mainSpritePixelWidth / tex.width;
					
					BoxCollider bc = _go.GetComponent<BoxCollider>();
					if(bc != null)
					{
						float dx = itemIntervalPixel - tex.width;
						bc.size = new Vector3(tex.width + dx, tex.height);
					}
				}
			}

			// Lets the owning list apply its own attributes to the item once the object exists.
			if(_htHorScrollList._activeScrollAttribute != null)
			{
				_htHorScrollList._activeScrollAttribute(this);
			}
		}

		// The width comes from the prefab, not from the instance, as its widest sprite dimension.
		_unselectionPixelWidth = GetPixelWidth(prefab);

		_itemSelectionCb = itemSelectionCb;

		return isCreated;
	}
	
	/// <summary>
	/// Unloads the texture and material of each child UITexture through ResourcesBundle, then drops
	/// the reference to _go; the GameObject itself is not destroyed here.
	/// </summary>
	public void Uninit()
	{
		if(_go != null)
		{
			UITexture[] retUiTextures = _go.transform.GetComponentsInChildren<UITexture>();
			for(int ii = 0; ii < retUiTextures.Length; ii++)
			{
				if(retUiTextures[ii] != null)
				{
					if(retUiTextures[ii].mainTexture != null)
					{
						ResourcesBundle.UnloadAsset(retUiTextures[ii].mainTexture);
					}
					
					if(retUiTextures[ii].material != null)
					{
						ResourcesBundle.UnloadAsset(retUiTextures[ii].material);
					}
				}
			}

			_go = null;
		}
	}

	public float GetPixelWidth(GameObject obj)
	{
		float mainSpritePixelWidth = 0f;
		mainSpritePixelWidth = UiUtil.GetMaxSpriteDimensionWidth(obj.transform);

		return mainSpritePixelWidth;
	}

	public void SetLocalPosX(float localPosX)
	{
		if(_go != null)
		{
			Vector3 pos = _go.transform.localPosition;
			pos.x = localPosX;
			_go.transform.localPosition = pos;
		}
		// The position is recorded even when _go is null.
		_positionX = localPosX;
	}

	public bool IsSelected()
	{ return _isSelected; }
	
	/// <summary>
	/// Returns early when the state is unchanged, so the callback fires only on a real change; when
	/// CanSelect is false, the item keeps its current state.
	/// </summary>
	public void SetSelection(bool isSelected)
	{
		if(isSelected == _isSelected)
			return;

        if (!CanSelect)
            return;

		_isSelected = isSelected;
		
		if(_go != null)
		{
			// Prefers the Sprite_Slot_select child and looks for Sprite_Select only when that
			// child is missing; ReflashSelection uses the same order.
			Transform tr = _go.transform.FindChild("Sprite_Slot_select");
			if(tr != null)
			{
				tr.gameObject.SetActive(_isSelected);
			}
            else
            {
                tr = _go.transform.FindChild("Sprite_Select");
                if (tr != null)
                {
                    tr.gameObject.SetActive(_isSelected);
                }
            }
		}
		
		// Runs after the marker has been updated, so the callback sees the new state.
		if(_itemSelectionCb != null)
		{
			_itemSelectionCb(this, _isSelected);
		}
	}
	
	/// <summary>
	/// Unlike SetSelection, this method applies the flag even when it is unchanged, and that is
	/// what lets ReflashDeploy re-apply the stored value.
	/// </summary>
	public void SetDeploy(bool flag)
	{
		_isDeploy = flag;
		
		if(_go != null)
		{
			Transform tr = _go.transform.FindChild("Deploy");
			if(tr != null)
			{
				tr.gameObject.SetActive(_isDeploy);
			}
		}
	}
	
	public void SetDispatchMark(bool flag)
	{
		_isDispatchMark = flag;
		
		if(_go != null)
		{
			Transform tr = _go.transform.FindChild("Dispatch");
			if(tr != null)
			{
				tr.gameObject.SetActive(_isDispatchMark);
			}
		}
	}
	
	public void SetExpedition(bool flag)
	{
		_isExpedition = flag;
		
		if(_go != null)
		{
			Transform tr = _go.transform.FindChild("Expedition");
			if(tr != null)
			{
				tr.gameObject.SetActive(_isExpedition);
			}
		}
	}
	
	public void ReflashSelection()
	{
		if(_go != null)
		{
			Transform tr = _go.transform.FindChild("Sprite_Slot_select");
			if(tr != null)
			{
				tr.gameObject.SetActive(_isSelected);
			}
            else
            {
                tr = _go.transform.FindChild("Sprite_Select");
                if (tr != null)
                {
                    tr.gameObject.SetActive(_isSelected);
                }
            }
		}
	}
	
	public void ReflashDeploy()
	{
		SetDeploy(_isDeploy);
	}
	
	public void ReflashDispatchMark()
	{
		SetDispatchMark(_isDispatchMark);
	}
	
	public void ReflashExpedition()
	{
		SetExpedition(_isExpedition);
	}
	
	/// <summary>
	/// Brings every marker back in line with its stored flag, stops the container tween started by
	/// PlayTweenScaleToObject and snaps the object back to _scale, discarding any scale a running
	/// tween left behind.
	/// </summary>
	public void ChangeProcess()
	{
		ReflashSelection();
		ReflashDeploy();
		ReflashDispatchMark();
		ReflashExpedition();

		if(_tweenScale != null)
		{
			_tweenScale.enabled = false;
			_tweenScale = null;
		}

		if(_go != null)
		{
			_go.transform.localScale = _scale;
		}
	}
}
