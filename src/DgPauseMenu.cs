/*
 * Shows a dungeon pause page listing the prizes gathered so far in a horizontal scroll list, along
 * with the silver total and continue and back buttons. Init loads the page once and hides it, and
 * Uninit destroys it. Activate builds a new scroll list each time it runs and inserts one entry
 * per displayable prize. The list then calls ActiveScrollAttribute to fill an entry's icons from
 * that entry's index, and Deactivate releases the list again. _noRewardLabelShow is reset before
 * insertion and cleared whenever an entry is filled, and Activate reads it to choose which label
 * to show.
 */
using System;
using System.Collections;

using UnityEngine;

public class DgPauseMenuUi : DgPauseMenuUiBase {
	public	GameObject	_pageUi ;

	private	GameObject		_silverGo ;
	private	UILabel			_silverLabel ;

	public HtHorScrollList	_htHorScrollList ;

	private	GameObject	_itemAttributeBtn ;

	private	GameObject	_scrollUi;
	
	private	GameObject	_leftBtn;
	private	GameObject	_rightBtn;

	private	GameObject	_norewardLabelGo;
	private	GameObject	_infoLabelGo;

	private	ArrayList	_heroInfoTrList = new ArrayList();

	/// <summary>
	/// True until ActiveScrollAttribute fills an entry; Activate uses it to show either the
	/// no-reward label or the info label.
	/// </summary>
	private	bool		_noRewardLabelShow = true;

	public override void Init() {
		
		// The page is created once here, hidden at the end of Init and shown only by Activate.
		_pageUi = Util.AddUiPage (19, "UiPage/UI_Dungeon_pause_menu", true, true, true, true) ;
		_scrollUi = _pageUi.transform.FindChild("Anchor/Scroll View").gameObject ;

		_itemAttributeBtn = _pageUi.transform.FindChild("Anchor/Get_item/Item").gameObject ;
		// This hidden button is the template passed to InsertItem for every entry, and its
		// Background width sets the list spacing.
		_itemAttributeBtn.SetActive (false) ;

		_leftBtn  = _pageUi.transform.FindChild("Anchor/Frame/Bn_left").gameObject ;
		_rightBtn = _pageUi.transform.FindChild("Anchor/Frame/Bn_Right").gameObject ;
		
		// Paired with the unregister call in Uninit; button clicks arrive in OnClick.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler (this, new GameMgr.UiBtnOnClickHandler (OnClick));

		_silverGo = _pageUi.transform.FindChild("Anchor/get_silver").gameObject;
		_silverLabel = _silverGo.transform.FindChild("Label_silver").GetComponent<UILabel> ();

		_norewardLabelGo = _pageUi.transform.FindChild ("Anchor/noreward_label").gameObject;
		_infoLabelGo = _pageUi.transform.FindChild ("Anchor/Tx_back_info").gameObject;

		_pageUi.SetActive (false) ;
	}
	
	public override void Uninit() {
		
		_isActive = false;
		
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this) ;
		
		// The null check is needed because Deactivate may already have released and nulled the
		// list.
		if( _htHorScrollList != null ){
			_htHorScrollList.Uninit();
		}
		_htHorScrollList = null ;
        
		GameObject.Destroy(_pageUi) ;
		_pageUi = null ;
	}

    public override void Activate()
    {
        _isActive = true;

        _pageUi.SetActive(true);

        // A fresh list is built on every activation because Deactivate uninitialises and nulls the
        // previous one.
        _htHorScrollList = new HtHorScrollList();

        float btnWidth = _itemAttributeBtn.transform.FindChild("Background").GetComponent<UISprite>().width;
        // Entries are spaced one button width plus 30 apart; for example, a width of 120 gives a
        // spacing of 150.
        float spaceX = btnWidth + 30f;
        _htHorScrollList.Init(_scrollUi, _leftBtn, _rightBtn, new HtHorScrollList.ItemSelectionCb(ClickCallBack),
                              spaceX, btnWidth, -1.0f, -1.0f, 8);

        // Set after Init so the list can fill each entry's icons through ActiveScrollAttribute.
        _htHorScrollList._activeScrollAttribute = new HtHorScrollList.ActiveScrollAttribute(ActiveScrollAttribute);

        _silverLabel.text = GameData._dungeonData._totalSilver.ToString();

        // With no silver earned, the whole silver group is hidden rather than showing 0.
        if (GameData._dungeonData._totalSilver == 0)
        {
            _silverGo.SetActive(false);
        }
        else
        {
            _silverGo.SetActive(true);
        }
        // This has to run after the list is initialised, because it inserts into _htHorScrollList.
        ProcessInsertItemData();

        _norewardLabelGo.SetActive(_noRewardLabelShow);
        _infoLabelGo.SetActive(!_noRewardLabelShow);

        var dungeon = Pj1._dungeon;
        // The map is only stopped when the current state is the dice-cast waiting state; any other
        // or missing state gives null.
        var curState = dungeon._curState as DgDiceCastWaitingState;
        if (curState != null)
        {
            curState.GetMapViewer().StopPosition();
        }
    }
	
	/// <summary>
	/// The entry id is the prize index as a string, set by ProcessInsertItemData, so an id of "3"
	/// maps back to prize 3 in the same list. The branches are checked in the same order used for
	/// insertion: unsold item, hero picture, then cherry.
	/// </summary>
	void ActiveScrollAttribute( HtHorScrollListItem item ){

		int selIdx = Convert.ToInt32 (item._id);
		
		ArrayList heroItemList = GameData._dungeonData.GetAcqPrizeList();
		
		Prize heroItemData = heroItemList[selIdx] as Prize ;

		item._go.SetActive(true);

		// A sold item with a nonzero code fails this test and falls through to the hero-picture
		// and cherry checks.
		if (heroItemData._itemCode != 0 && !heroItemData._itemSelled)
		{	//このページで獲得したアイテム
			ItemData.Item item1 = new ItemData.Item ();
			item1._code = heroItemData._itemCode;
			item1._level = 0;
			int type = ItemUtil.GetItemType(item1 );
			UITexture itex = item._go.transform.FindChild("Node_Item_Sub").GetComponent<UITexture>();
			ItemUtil.SetItemIconFromType(itex, type);
			item._go.transform.FindChild("Node_Item_Sub").gameObject.SetActive(true);
			item._go.transform.FindChild("Node_Item").gameObject.SetActive(false);
			item._go.transform.FindChild("unknown_item").gameObject.SetActive(true);
			item._go.transform.FindChild("Background").gameObject.SetActive(true);
		}
		else if (heroItemData._heroPicCode != 0)
		{	//このページで獲得したヒーローの図鑑項目
			UISprite Img = item._go.transform.FindChild("Node_Item").GetComponent<UISprite>();
			Img.spriteName = "02_pic";
			item._go.transform.FindChild("Node_Item_Sub").gameObject.SetActive(false);
			item._go.transform.FindChild("Node_Item").gameObject.SetActive(true);
			item._go.transform.FindChild("unknown_item").gameObject.SetActive(true);
			item._go.transform.FindChild("Background").gameObject.SetActive(true);
		}
        else if(heroItemData.isCherry())
        {
            UISprite img = item._go.transform.FindChild("Node_Item").GetComponent<UISprite>();
            img.spriteName = "01_cherry";

            // In temple dungeons the unknown_item child sprite shows the specific cherry kind
            // instead of the generic cherry sprite.
            if (Pj1._dungeon.GetDungeonTypeName() == "temple")
            {
                item._go.transform.FindChild("Node_Item").gameObject.SetActive(false);
                item._go.transform.FindChild("Node_Item_Sub").gameObject.SetActive(false);
                item._go.transform.FindChild("unknown_item").gameObject.SetActive(true);
                item._go.transform.FindChild("Background").gameObject.SetActive(false);
                string cherryCode = string.Empty;
                // The first positive count wins, in the order int, spr, spd, str, vit, exp1. For
                // example, spr 2 and vit 5 gives "spr". If every count is zero, the code stays
                // empty.
                if(heroItemData._cherryIntCount > 0)
                {
                    cherryCode = "int";
                }
                else if(heroItemData._cherrySprCount > 0)
                {
                    cherryCode = "spr";
                }
                else if(heroItemData._cherrySpdCount > 0)
                {
                    cherryCode = "spd";
                }
                else if(heroItemData._cherryStrCount > 0)
                {
                    cherryCode = "str";
                }
                else if(heroItemData._cherryVitCount > 0)
                {
                    cherryCode = "vit";
                }
                else if(heroItemData._cherryExp1Count > 0)
                {
                    cherryCode = "exp";
                }
                item._go.transform.FindChild("unknown_item/unknown_item").GetComponent<UISprite>()
                    .spriteName = CherryUtil.GetCherrySpriteName(cherryCode);
            }

            item._go.transform.FindChild("Node_Item_Sub").gameObject.SetActive(false);
            item._go.transform.FindChild("Node_Item").gameObject.SetActive(true);
            item._go.transform.FindChild("unknown_item").gameObject.SetActive(true);
            item._go.transform.FindChild("Background").gameObject.SetActive(true);
        }

        // item is already dereferenced above, so this branch runs for every entry, and any filled
        // entry turns the no-reward label off.
        if (item != null)
        {
            _noRewardLabelShow = false;
        }
    }

	/// <summary>
	/// Only prizes that match one of the three display cases get an entry, so ids can skip numbers.
	/// For example, if only prizes 0 and 2 qualify, the ids are "0" and "2". The flag is reset
	/// first so each activation starts from no rewards shown.
	/// </summary>
	void ProcessInsertItemData(){
        _noRewardLabelShow = true;

		ArrayList heroItemList = GameData._dungeonData.GetAcqPrizeList();
		
		for (int i = 0; i < heroItemList.Count; ++i) {
			
			Prize heroItemData = heroItemList[i] as Prize ;
			HtHorScrollListItem item1 = null;

			if(heroItemData._itemCode != 0 && !heroItemData._itemSelled){

				item1 = _htHorScrollList.InsertItem( i.ToString(), _itemAttributeBtn, "Background",null,false,0,true,null);
			}
			else if(heroItemData._heroPicCode != 0){
				
				item1 = _htHorScrollList.InsertItem( i.ToString(), _itemAttributeBtn, "Background",null,false,0,true,null);
			}
			else if(heroItemData.isCherry())
            {
                item1 = _htHorScrollList.InsertItem(i.ToString(), _itemAttributeBtn, "Background", null, false, 0, true, null);
			}
		}
	}

	void ClickCallBack( int selItemIdx ){

	}
	
	/// <summary>
	/// Hides the page and releases the scroll list; the next Activate builds a new one.
	/// </summary>
	public override void Deactivate() {
		
		_isActive = false;
		
		_pageUi.SetActive(false) ;

		if( _htHorScrollList != null ){
			_htHorScrollList.Uninit() ;
	        _htHorScrollList = null ;
		}
	}
	
	public void OnClick( GameObject uiObj ){//UI上のボタンクリック

		// Clicks are ignored while the page is hidden, since this handler is registered for as
		// long as the menu exists.
		if( !_pageUi.activeInHierarchy ){
			return ;
		}

		switch( uiObj.name ){
		case "Bn_continue":

			// Continue only hides the menu.
			Deactivate();

			break ;
		case "Bn_back":

			// Back asks the current stage to move to the camp stage with "EpisodePage", without
			// deactivating this menu first.
			Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Camp,"EpisodePage");

			break ;
		}

	}

}

/// <summary>
/// Sets the lifecycle contract of Init, then Activate and Deactivate as needed, then Uninit.
/// Subclasses keep _isActive in step with these calls.
/// </summary>
public abstract class DgPauseMenuUiBase {
	
	protected bool							_isActive ;

	public abstract void Init() ;
	public abstract void Uninit() ;
	public abstract void Activate() ;
	public abstract void Deactivate() ;
	
	public bool isActive(){
		return _isActive ;
	}
}
