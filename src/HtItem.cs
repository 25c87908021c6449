/*
 * Creates one item icon beside a slot from the shared Item template under CommonUi and routes UI
 * clicks to OnClick through the game manager. Init places the clone at the slot's world position
 * and copies the slot's tag and its parent's layer. It then clears the icons, layers them under
 * the slot sprite and gives the clone a unique name, which OnClick matches against. Uninit
 * unregisters the handler and destroys the object.
 */
using UnityEngine;

public class HtItem 
{
	private GameObject _itemGo = null;
	private string _itemGoName = string.Empty;

	//===============================================================================//
	//	구별하기위해서.
	private static int _htItemInstanceId = 0;
	//===============================================================================//	

	public void Init(GameObject posSlot)
	{
		//create item
		_itemGo = Util.AddUiObj(posSlot.transform.parent.gameObject, CommonUi._commonGo.transform.Find("Anchor/Item").gameObject);

		//tag 정하기. 어디서 호출되었는지 확인.
		_itemGo.tag = posSlot.tag;

		//set position
		_itemGo.transform.position = posSlot.transform.position;

		//set layer
		UiUtil.SetUiLayer(_itemGo.transform, _itemGo.transform.parent.gameObject.layer);

		//set item
		SetItem(_itemGo);
		
		//Depth Re-Adjustments
		DepthReadjustments(_itemGo, posSlot);
		
		// The static counter gives each instance a distinct name such as HtItem0, HtItem1, because
		// OnClick recognises its object only by name.
		_itemGoName = string.Format("HtItem{0}", _htItemInstanceId);
		_itemGo.name = _itemGoName;
		_htItemInstanceId++;
		_itemGo.SetActive(true);
		
		//Item Register OnClick
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
	}
		
	public void Uninit()
	{
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		
		_itemGoName = string.Empty;
		GameObject.Destroy(_itemGo);
		_itemGo = null;
	}
	
	public void SetItem(GameObject item, ItemData.Item itemData = null)
	{
		if( null != itemData)
		{
			// A null itemData shows the empty item, code 0.
			SetItemAsItemCode(item, itemData._code, itemData._level, itemData._isLocked);
		}
		else
		{
			SetItemAsItemCode(item, 0, 0, false);
		}
	}
	 
	/// <summary>
	/// Item code 0 means empty, and both sprites are then named "0". A locked item shows a generic
	/// icon chosen by the type value in the item table instead of its own sprite.
	/// </summary>
	public void SetItemAsItemCode(GameObject item, uint itemCode = 0, int itemLevel = 0, bool isLocked = false)
	{
		UISprite itemSprite		= item.transform.Find("Sprite_Item").GetComponent<UISprite>();
		UISprite gradeSprite	= item.transform.Find("Sprite_Grade").GetComponent<UISprite>();
		
		if(itemCode != 0)
		{
			gradeSprite.spriteName = ItemUtil.GetItemGradeSpriteName(itemCode, itemLevel);
			if(true == isLocked)
			{
				string type = ItemUtil.GetStrValue(itemCode.ToString(), ItemUtil.DbAtrbBase.type);
				itemSprite.spriteName = ItemUtil.GetItemSpriteNameAsType(System.Convert.ToInt32(type));
			}
			else
			{
				itemSprite.spriteName = ItemUtil.GetItemSpriteName( itemSprite, itemCode);
			}
			
		}
		else
		{
			itemSprite.spriteName = "0";
			gradeSprite.spriteName = "0";
		}

	}

	public void SetItemAsItemCode(uint itemCode = 0, int itemLevel = 0, bool isLocked = false)
	{
		SetItemAsItemCode(_itemGo, itemCode, itemLevel, isLocked);
	}
	
	// UiSlot의 자식 UiItem의 Depth값을 변경.
	private void DepthReadjustments(GameObject item, GameObject slot)
	{
		//UiSlot			
		UISprite slotSprite		= slot.GetComponent<UISprite>();
		
		//item			
		UISprite itemSprite		= item.transform.Find("Sprite_Item").GetComponent<UISprite>();
		UISprite gradeSprite	= item.transform.Find("Sprite_Grade").GetComponent<UISprite>();
		
		// Places both icons below the slot sprite: for example, a slot at depth 10 gives the item
		// sprite depth 9 and the grade sprite depth 8.
		int baseDepth = slotSprite.depth;
		itemSprite.depth	= baseDepth - 1;
		gradeSprite.depth	= baseDepth - 2;
	}
	
	public void OnClick(GameObject uiObj)
	{
		// The handler receives every registered UI click, so it filters by this item's generated
		// name.
		if(uiObj.name == _itemGoName)
		{
			Util.Print("Click");
		}
	}
}
