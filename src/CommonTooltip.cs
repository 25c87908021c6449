/*
 * Provides a shared popup container that hosts content frames such as rank, unit, hero, item,
 * picture, card, wanted and troop views. Init clones a common or book template under a parent,
 * positions it and puts it on a layer above the open popups. It then registers a click handler and
 * records the tooltip in CommonUi._commonTooltipList under its object. A caller then uses a
 * SetFrame method, which stores the frame, initialises it with this tooltip, names the object
 * after the frame kind and activates it. OnClick closes the tooltip through CommonUi.TooltipRemove
 * on background, close-button or frame-specific clicks, and forwards some clicks to
 * _onClickMethodHandler. Uninit tears down every frame that is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class CommonTooltip {
	
	public delegate void OnClickMethodHandler(GameObject uiObj);
	/// <summary>
	/// Set by callers to receive item-button clicks and all default-case clicks when a picture or
	/// card frame is present.
	/// </summary>
	public OnClickMethodHandler _onClickMethodHandler;
	
	public delegate void OnCloseHandler(CommonTooltip tooltip);
	public OnCloseHandler _onCloseHandler;
	
	/// <summary>
	/// Set by the hero and wanted frame setters; when it is false, clicks on hero buttons leave the
	/// tooltip open.
	/// </summary>
	private bool _tooltipRemoveWhen_Bn_Hero_clicked = true;
	/// <summary>
	/// When false, clicks on item slots never close an item tooltip.
	/// </summary>
	public bool _useOppositeSideAdditionalView = true;
	
	private bool _isActive;
	public bool IsActive() { return _isActive; }
	private GameObject _tooltipGo;
	
	private CommonUnit _iFrameUnitInfo;
	private CommonHeroInfo _iFrameHeroInfo;
	private CommonItemInfo _iFrameItemInfo;
	private CommonRankInfo _iFrameRankInfo;
	private CommonPictureInfo _iFramePictureInfo;
	private CommonCardInfo _iFrameCardInfo;
	private CommonWantedInfo _iFrameWantedInfo;
	private CommonTroopInfo _iFrameTroopInfo;

	public CommonTooltip() {}
	/// <summary>
	/// The layer is the parent's layer plus one more than the open common popup count, plus
	/// _layerOffset. For example, with GetCommonPopupCount returning 2, the layer is the parent's
	/// layer + 3 + _layerOffset, so each new tooltip sits above those already open.
	/// </summary>
	public void Init(GameObject tooltipParent, Vector3 pos, bool useOppositeSideAdditionalView = true, bool isBook = false) {
		
		_useOppositeSideAdditionalView = useOppositeSideAdditionalView;
		
		_tooltipGo = Util.AddUiObj(tooltipParent, isBook ? CommonUi._tooltipBook : CommonUi._tooltipCommon, true);	
		
		_tooltipGo.transform.localPosition = pos;
		
		NGUITools.SetLayer(_tooltipGo, tooltipParent.layer + (CommonUi.GetCommonPopupCount()+1) + CommonUi._layerOffset);
		
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
		CommonUi._commonTooltipList.Add(_tooltipGo, this);
	}
	/// <summary>
	/// Each frame is uninitialised and cleared only if it was set, so this works whatever mix of
	/// SetFrame calls preceded it. The tooltip is removed from CommonUi before its object is
	/// destroyed.
	/// </summary>
	public virtual void Uninit() {

		_isActive = false;
		
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);
		
		_onClickMethodHandler = null;
		_onCloseHandler = null;
		
		if ( _iFrameRankInfo != null ) {
			_iFrameRankInfo.Uninit();
			_iFrameRankInfo = null;
		}
		if ( _iFrameUnitInfo != null ) {
			_iFrameUnitInfo.Uninit();
			_iFrameUnitInfo = null;
		}
		if( _iFrameHeroInfo != null ) {
			_iFrameHeroInfo.Uninit();
			_iFrameHeroInfo = null;
		}
		if( _iFrameItemInfo != null ) {
			_iFrameItemInfo.Uninit();
			_iFrameItemInfo = null;
		}
		if( _iFramePictureInfo != null ) {
			_iFramePictureInfo.Uninit();
			_iFramePictureInfo = null;
		}
		if( _iFrameCardInfo != null ) {
			_iFrameCardInfo.Uninit();
			_iFrameCardInfo = null;
		}	
		if( _iFrameWantedInfo != null ) {
			_iFrameWantedInfo.Uninit();
			_iFrameWantedInfo = null;
		}	
		if( _iFrameTroopInfo != null ) {
			_iFrameTroopInfo.Uninit();
			_iFrameTroopInfo = null;
		}
		if( _tooltipGo != null ) {
			CommonUi.TooltipRemove(_tooltipGo, false);
		}	
		
		GameObject.Destroy (_tooltipGo);
		_tooltipGo = null;
	}
	
	public void SetTooltipGo(GameObject go) {
		_tooltipGo = go;
	}
	/// <summary>
	/// Frames call this during their Init to find the object they build their content under.
	/// </summary>
	public virtual GameObject GetTooltipGo() { 
		return _tooltipGo; 
	}
	
	public virtual void Active() {
		
		_isActive = true;
		_tooltipGo.SetActive(true);
	}
	public virtual void Deactive() {
		
		_isActive = false;
		_tooltipGo.SetActive(false);
	}
	
	/// <summary>
	/// The frame's Init runs before Active, so _isActive stays false and clicks are ignored until
	/// the content is built. Every SetFrame variant below follows the same store, Init, name and
	/// Active order.
	/// </summary>
	public void SetFrame(CommonRankInfo iFrameRankInfo) {
		
		_iFrameRankInfo = iFrameRankInfo;
		_iFrameRankInfo.Init(this);

		_tooltipGo.name = string.Format("{0}", "RankInfo");
		
		Active ();
	}

	public void SetFrame(CommonUnit iFrameUnitInfo, string targetId, string name = null, string level = null, bool isReverse = false, bool isCompare = false, bool tooltipRemoveWhen_Bn_Hero_clicked = true) {
		
		_iFrameUnitInfo = iFrameUnitInfo;
		_iFrameUnitInfo.Init(this, null, null, targetId, name, level, isReverse, isCompare, tooltipRemoveWhen_Bn_Hero_clicked);
		
		_tooltipGo.name = string.Format("{0}", "UnitInfo");
		Active ();
	}

	public void SetFrame(CommonUnit iFrameUnitInfo, TeamData.Team team, XmlNode teamNode = null, bool isReverse = false, bool isCompare = false, bool tooltipRemoveWhen_Bn_Hero_clicked = true) {
				
		_iFrameUnitInfo = iFrameUnitInfo;
		_iFrameUnitInfo.Init(this, team, teamNode, isReverse, isCompare, tooltipRemoveWhen_Bn_Hero_clicked);
		
		_tooltipGo.name = string.Format("{0}", "UnitInfo");
		Active ();
	}
	
	public void SetFrame(CommonUnit iFrameUnitInfo, XmlNode resNode, string unitId, string name, string level, bool isReverse = false, bool isCompare = false, bool tooltipRemoveWhen_Bn_Hero_clicked = true) {

		_iFrameUnitInfo = iFrameUnitInfo;
		_iFrameUnitInfo.Init(this, resNode, unitId, name, level, isReverse, isCompare, tooltipRemoveWhen_Bn_Hero_clicked);
		
		_tooltipGo.name = string.Format("{0}", "UnitInfo");
		Active ();
	}
	
	public void SetFrameUnitInfoParameterData(CommonUnit iFrameUnitInfo, int teamIndex, TeamData.Team team, List<HeroData.Hero> heroList, List<ItemData.Item> itemList, string popupName, string popupUnitName, bool isReverse = false, bool isCompare = false, bool tooltipRemoveWhen_Bn_Hero_clicked = true) {
		
		_iFrameUnitInfo = iFrameUnitInfo;
		_iFrameUnitInfo.InitParameterData(this, teamIndex, team, heroList, itemList, popupName, popupUnitName, isReverse, isCompare, tooltipRemoveWhen_Bn_Hero_clicked);

		_tooltipGo.name = string.Format("{0}", "UnitInfo");
		Active ();
	}

	public void SetFrameHeroInfo(CommonHeroInfo iFrameHeroInfo, XmlNode heroInfo, List<XmlNode> itemList, bool tooltipRemoveWhen_Bn_Hero_clicked = true, bool isReverse = false) {
		
		_iFrameHeroInfo = iFrameHeroInfo;
		_iFrameHeroInfo.Init(this, heroInfo, itemList, isReverse);
		
		_tooltipGo.name = string.Format("{0}", "HeroInfo");
		
		_tooltipRemoveWhen_Bn_Hero_clicked = tooltipRemoveWhen_Bn_Hero_clicked;

		Active ();
	}
	public void SetFrameHeroInfo(CommonHeroInfo iFrameHeroInfo, HeroData.Hero hero, bool tooltipRemoveWhen_Bn_Hero_clicked = true) {
		
		_iFrameHeroInfo = iFrameHeroInfo;
		_iFrameHeroInfo.Init(this, hero);
		
		_tooltipGo.name = string.Format("{0}", "HeroInfo");
		
		_tooltipRemoveWhen_Bn_Hero_clicked = tooltipRemoveWhen_Bn_Hero_clicked;
		
		Active ();
	}
	public void SetFrameHeroInfoWithItem(CommonHeroInfo iFrameHeroInfo, HeroData.Hero hero, List<ItemData.Item> itemList = null, bool tooltipRemoveWhen_Bn_Hero_clicked = true, bool isReverse = false) {
		
		_iFrameHeroInfo = iFrameHeroInfo;
		_iFrameHeroInfo.Init(this, hero, itemList, isReverse);
		
		_tooltipGo.name = string.Format("{0}", "HeroInfo");
		
		_tooltipRemoveWhen_Bn_Hero_clicked = tooltipRemoveWhen_Bn_Hero_clicked;

		Active ();
	}

	public void SetFrameItemInfo(CommonItemInfo iFrameItemInfo, ItemData.Item itemData, string heroThumb = null, string btnName1 = null, string btnName2 = null, string btnName3 = null, string btnName4 = null, CommonItemInfo.OnClickHandler handler1 = null, CommonItemInfo.OnClickHandler handler2 = null, CommonItemInfo.OnClickHandler handler3 = null, CommonItemInfo.OnClickHandler handler4 = null) {
		
		_iFrameItemInfo = iFrameItemInfo;
		_iFrameItemInfo.Init(this, itemData, heroThumb, btnName1, btnName2, btnName3, btnName4, handler1, handler2, handler3, handler4);
		
		_tooltipGo.name = string.Format("{0}", "ItemInfo");
		Active ();
	}
	public void SetFramePictureInfo(CommonPictureInfo iFramePictureInfo, XmlNode heroNode, PictureData.HeroPic heroPic) {
		
		_iFramePictureInfo = iFramePictureInfo;
		_iFramePictureInfo.Init(this, heroNode, heroPic);
		
		_tooltipGo.name = string.Format("{0}", "PictureInfo");
		
		Active ();
	}
	public void SetFramePictureInfo(CommonPictureInfo iFramePictureInfo, XmlNode heroNode, string heropicCode) {
		
		_iFramePictureInfo = iFramePictureInfo;
		_iFramePictureInfo.Init(this, heroNode, heropicCode);
		
		_tooltipGo.name = string.Format("{0}", "PictureInfo");
		
		Active ();
	}
	public void SetFrameCardInfo(CommonCardInfo iFrameCardInfo, UInt32 cardCode, string btnFst = null, string btnScd = null, CommonCardInfo.OnBtnHandler btnFstHandler = null, CommonCardInfo.OnBtnHandler btnScdHandler = null) {
		
		_iFrameCardInfo = iFrameCardInfo;
		_iFrameCardInfo.Init(this, cardCode, btnFst, btnScd, btnFstHandler, btnScdHandler);
		
		_tooltipGo.name = string.Format("{0}", "CardInfo");
		Active ();
	}

	public void SetFrameWantedInfo(CommonWantedInfo iFrameWantedInfo, HeroData.Hero hero, bool tooltipRemoveWhen_Bn_Hero_clicked = true, bool reverse = false) {

		_iFrameWantedInfo = iFrameWantedInfo;
		_iFrameWantedInfo.Init(this, hero, reverse);

		_tooltipGo.name = string.Format("{0}", "WantedInfo");
		_tooltipRemoveWhen_Bn_Hero_clicked = tooltipRemoveWhen_Bn_Hero_clicked;
		
		Active();
	}

	public void SetFrameTroopInfo(CommonTroopInfo iFrameTroopInfo, XmlDocument outputDoc, string userId, string userName, string userLevel, bool isCompare = false) {
		
		_iFrameTroopInfo = iFrameTroopInfo;
		_iFrameTroopInfo.Init(this, outputDoc, userId, userName, userLevel, isCompare);
		
		_tooltipGo.name = string.Format("{0}", "TroopInfo");
		Active ();
	}
	
	public CommonItemInfo GetItemFrame() {
		return _iFrameItemInfo; 
	}
	
	public virtual void OnClick(GameObject uiObj) {
		
		// The object may already be gone while this handler is still registered; Uninit then
		// unregisters the handler so it is not called again.
		if ( _tooltipGo == null ) {
			Uninit();
			return;
		}
		
		if ( ! IsActive () ) {
			return;
		}
		
		// Item clicks whose parent name is no longer than "ItemSlot_00" (11 characters) are
		// dropped here. For example, a parent named "ItemSlot_03" stops the click, while a longer
		// parent name lets it continue.
		if ( uiObj.name.Contains("Item_") ) {
			if ( uiObj.transform.parent.name.Length <= ("ItemSlot_" + "00").Length ) {
				return;
			}
		}
		
		// Only a background-tagged object that is a direct child of this tooltip closes it.
		if ( uiObj.transform.parent.gameObject == _tooltipGo ) {	
			if ( uiObj.tag.Equals("BG") ) {
				CommonUi.TooltipRemove(_tooltipGo, true);
				return;
			}
		}
		
		switch ( uiObj.name ) {
		case "Bn_Tooltip_Close":
			// Every tooltip receives the same click, so the close button must be this tooltip's
			// own, or one close would remove all open tooltips.
			if ( uiObj == _tooltipGo.transform.Find("Bn_Tooltip_Close").gameObject ) {
				CommonUi.TooltipRemove(_tooltipGo, true);
			}
			break;
		default:
			// Each frame that is set gets its own check in turn, so a tooltip holding more than
			// one frame can run several of these handlers for a single click.
			if ( _iFrameUnitInfo != null ) {	
				ClickWhenUnitInfo(uiObj);
			} 
			if ( _iFrameHeroInfo != null ) {			
				ClickWhenHeroInfo(uiObj);
			} 
			if ( _iFrameItemInfo != null ) {			
				ClickWhenItemInfo(uiObj);
			} 
			if ( _iFramePictureInfo != null ) {			
				ClickWhenPictureInfo(uiObj);
			} 
			if ( _iFrameCardInfo != null ) {			
				ClickWhenCardInfo(uiObj);
			} 
			if ( _iFrameWantedInfo != null ) {			
				ClickWhenWantedInfo(uiObj);
			} 
			if ( _iFrameTroopInfo != null ) {			
				ClickWhenTroopInfo(uiObj);
			}
			break;
		}
	}
		
	private void ClickWhenUnitInfo(GameObject uiObj) {
		
		if ( uiObj.name.Contains("Bn_Info") ) {	
			CommonUi.TooltipRemove(_tooltipGo, true);
			return;
		}
	}
	private void ClickWhenHeroInfo(GameObject uiObj) {
		
		if ( _tooltipRemoveWhen_Bn_Hero_clicked ) {
			if ( uiObj.name.Contains("Bn_Hero_") ) {	
				CommonUi.TooltipRemove(_tooltipGo, true);
				return;
			}
		}
	}
	/// <summary>
	/// The item buttons B1 to B4 are forwarded first, whatever happens after. A slot click then
	/// closes the tooltip only if the parent name is at most 11 characters and contains
	/// "ItemSlot_". For example, "ItemSlot_05" closes it, while a longer name such as
	/// "ItemSlot_Hero_1" (15 characters) returns without closing.
	/// </summary>
	private void ClickWhenItemInfo(GameObject uiObj) {

		if ( uiObj.name.Contains("Bn_B1") || uiObj.name.Contains("Bn_B2") || uiObj.name.Contains("Bn_B3") || uiObj.name.Contains("Bn_B4") ) {	
			if ( _onClickMethodHandler != null ) {
				_onClickMethodHandler(uiObj);
			}
		}
			
		if ( ! _useOppositeSideAdditionalView ) {
			return;
		}

		if ( uiObj.transform.parent.name.Length > ("ItemSlot_" + "00").Length ) {
			return;
		}

		if ( uiObj.transform.parent.name.Contains("ItemSlot_") ) {			
			CommonUi.TooltipRemove(_tooltipGo, true);
			return;
		}
	}
	
	private void ClickWhenEqItemInfo(GameObject uiObj) {
		
		if ( uiObj.transform.parent.name.Contains("ItemSlot_") ) {	
			if ( uiObj.transform.parent.name.Length > ("ItemSlot_" + "0").Length ) {
				CommonUi.TooltipRemove(_tooltipGo, true);
				return;
			}
		}
	}
	private void ClickWhenSkillInfo(GameObject uiObj) {

		if ( ! _useOppositeSideAdditionalView ) {
			return;
		}

		if ( uiObj.name.Contains("Bn_Skill_") ) {
			CommonUi.TooltipRemove(_tooltipGo, true);
			return;
		}
	}
	/// <summary>
	/// Every click that reaches the default case is forwarded to the handler, with no filtering by
	/// name; the card variant below behaves the same way.
	/// </summary>
	private void ClickWhenPictureInfo(GameObject uiObj) {
		if ( _onClickMethodHandler != null ) {
			_onClickMethodHandler(uiObj);
		}
	}
	private void ClickWhenCardInfo(GameObject uiObj) {
		if ( _onClickMethodHandler != null ) {
			_onClickMethodHandler(uiObj);
		}
	}
	private void ClickWhenWearableHero(GameObject uiObj) {
		if ( _onClickMethodHandler != null ) {
			_onClickMethodHandler(uiObj);
		}
	}
	private void ClickWhenWantedInfo(GameObject uiObj) {
		
		if ( _tooltipRemoveWhen_Bn_Hero_clicked ) {
			if ( uiObj.name.Contains("Bn_Hero_") ) {	
				CommonUi.TooltipRemove(_tooltipGo, true);
				return;
			}
		}
	}
	/// <summary>
	/// Any clicked name containing "Bn_Info" closes a troop tooltip, matching the unit-info rule
	/// above.
	/// </summary>
	private void ClickWhenTroopInfo(GameObject uiObj) {
		
		if ( uiObj.name.Contains("Bn_Info") ) {	
			CommonUi.TooltipRemove(_tooltipGo, true);
			return;
		}
	}
}
