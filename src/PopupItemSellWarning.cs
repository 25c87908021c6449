/*
 * Shows a confirmation popup with one item's icon, grade, slot frame, required level and upgrade
 * level before that item is sold. Init must run first to locate the child nodes under the given
 * parent, Active fills them from an item and shows the popup, and Deactive hides it and drops the
 * item. The item stays held between Active and Deactive, so the owner can read it back with
 * GetItemData when the player confirms.
 */
using UnityEngine;

public class PopupItemSellWarning {
	bool _isActive;
	
	Transform trsf_popup;
	GameObject lightGo;
	GameObject levelGo;
	GameObject levelMaxGo;
	UILabel lbl_warning;
	UILabel lbl_req_level;
	UILabel lbl_item_level;
	UISprite sprt_grade;
	UISprite sprt_level_bg;
	UISprite sprt_slot;
	UISprite sprt_slot_light;
	UITexture txur_item;
	
	/// <summary>
	/// Set by Active and cleared by Deactive and Uninit; GetItemData asserts whenever it is null.
	/// </summary>
	ItemData.Item _itemData;
	
	public void Init( GameObject parentGo )
	{
		trsf_popup = parentGo.transform.Find("Anchor/Popup_Warning");
		// The popup starts hidden and only Active shows it; the warning text is loaded once here
		// rather than on each activation.
		trsf_popup.gameObject.SetActive(false);
		
		Util.SetLayer(trsf_popup, parentGo.layer+3);
		
		lightGo = trsf_popup.Find("Sprite_Bg/Item/Sprite_SlotLight_001").gameObject ;
		levelGo = trsf_popup.Find("Sprite_Bg/Item/Level").gameObject ;
		levelMaxGo = trsf_popup.Find("Sprite_Bg/Item/Level_Max").gameObject ;
		
		lbl_warning = trsf_popup.Find("Label_Msg").GetComponent<UILabel>();
		lbl_warning.text = TableData.GetStr("db_popupString", "102", "text");
		lbl_req_level = trsf_popup.Find("Sprite_Bg/Item/Label_ReqLevel").GetComponent<UILabel>() ;
		lbl_item_level = trsf_popup.Find("Sprite_Bg/Item/Level/Label_Level").GetComponent<UILabel>() ;
		
		sprt_grade = trsf_popup.Find("Sprite_Bg/Item/Sprite_Grade").GetComponent<UISprite>() ;
		sprt_level_bg = trsf_popup.Find("Sprite_Bg/Item/Level/Sprite_Level").GetComponent<UISprite>() ;
		sprt_slot = trsf_popup.Find("Sprite_Bg/Item/Sprite_Slot").GetComponent<UISprite>() ;
		sprt_slot_light = lightGo.GetComponent<UISprite>() ;
		txur_item = trsf_popup.Find("Sprite_Bg/Item/Texture_Item").GetComponent<UITexture>() ;
	}
	
	public void Uninit()
	{
		_itemData = null ;
		
		lbl_warning = null ;
		lbl_req_level = null ;
		lbl_item_level = null ;
		
		sprt_grade = null ;
		sprt_level_bg = null ;
		sprt_slot = null ;
		sprt_slot_light = null ;
		txur_item = null ;
		
		lightGo = null ;
		levelGo = null ;
		levelMaxGo = null ;
		
		trsf_popup = null ;
	}
	
	public bool IsActive()
    {
		return _isActive ;
	}
    
	public void Active( ItemData.Item itemData )
    {
		_isActive = true ;
		_itemData = itemData ;
		
		string reqLv = string.Format( "Lv {0}", ItemUtil.GetStrValue( itemData._code.ToString(), ItemUtil.DbAtrbBase.reqLv)) ;
		var gradeSpriteName = ItemUtil.GetItemGradeSpriteName( itemData._code, 0 ) ;
		var slotSpriteName = ItemUtil.GetItemGradeSlotName( itemData._code) ;
		
		lbl_req_level.text = reqLv ;
		sprt_grade.spriteName = gradeSpriteName ;
		sprt_slot.spriteName = slotSpriteName ;
		
		ItemUtil.SetItemFrameLight( sprt_slot_light, itemData._grade );
		
		// Levels 1 to 12 show the numeric badge, exactly 13 shows the max badge instead, and 0 or
		// anything above 13 shows neither; e.g. level 13 hides levelGo and shows levelMaxGo.
		bool enableLevel = (itemData._level > 0 && itemData._level < 13) ;
		bool enableLevel_Max = (itemData._level == 13) ;
		
		// The number label is only rewritten when its badge will be visible, so a hidden badge may
		// keep an earlier item's text.
		if( enableLevel )
		{
			lbl_item_level.text = itemData._level.ToString() ;
		}
		
		ItemUtil.SetItemLvBg( sprt_level_bg, itemData._level );
		
		levelGo.SetActive( enableLevel ) ;
		levelMaxGo.SetActive( enableLevel_Max ) ;
		
		ItemUtil.SetItemIconFromCode( txur_item, itemData._code.ToString() );
		ItemUtil.SetItemTxurColor( txur_item, itemData._code );
		
		trsf_popup.gameObject.SetActive(_isActive);
	}
	
	public void Deactive()
    {
		_isActive = false ;
		_itemData = null ;
		
		trsf_popup.gameObject.SetActive(_isActive);
	}
    
	public ItemData.Item GetItemData()
    {
        // Calling this outside an Active to Deactive window trips the assertion, and null is
        // returned after the assertion call.
        if(_itemData == null)
		    Util.Assert( false,"ItemSellWarning_itemData_null") ;	
		return _itemData ;
	}
}
