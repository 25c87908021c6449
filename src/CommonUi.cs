/*
 * A static hub for shared UI pieces that other screens copy or toggle. Init must run once, after
 * _commonGo is assigned: it resolves the templates under "Anchor/..." and switches them off so
 * callers can clone them. Open tooltips live in _commonTooltipList, keyed by their root
 * GameObject. TooltipRemove and TooltipClear remove tooltips from it and restack the layers of
 * those left. SetItemTooltipInfo and SetTooltip fill item tooltip labels from the item tables.
 * ShowUserLevelUpPopup starts a timer that Update reads each call to fade out and hide the
 * level-up banner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Every member shown is static, so these fields are process-wide state shared by every caller.
/// </summary>
public class CommonUi{
	public enum PageSection { Popup = (int)UiUtil.LayerName.UI_2_1 }	// the layer PvpPrizePopup adds its popup on (20)
	public enum FadeLayer { Message_0 = 1 }	// handed to Util.FadeIn as its start delay in frames (default 1)
	public static GameObject _frameUi = null;
	public static GameObject _fadeInOutUi = null;
	/// <summary>
	/// Created on first use by SetDevExceptionPopup or SetDevErrorPopup, then reused by both.
	/// </summary>
	public static GameObject _errorPopup = null;
	
	public static GameObject _waitingPopup = null;

	public static BasicMsgBox _basicMsgBox = null;

	public static CommonTopUI _topUiOfCampPage = null;
	

	public static UnitEditFrame _unitEditFrame = null;
	
	/// <summary>
	/// Root for every path Init looks up, so it has to be assigned before Init runs.
	/// </summary>
	public static GameObject _commonGo = null;
	public static GameObject _prizeGo = null;
	public static GameObject _item = null;
	public static GameObject _card = null;
	public static GameObject _picture = null;
	public static GameObject _material = null;
	public static GameObject _marker = null;
	public static GameObject _goToShopGamble = null;
	public static GameObject _goToShopCash = null;
	public static GameObject _popupHorScroll = null;	//_commonGo를 chide로 두면 여기 포함 uniy 에서 자동으로 deactive됨
	
	/// <summary>
	/// _tooltipLeft and _tooltipRight are switched as a pair by ActiveTooltip and DeactiveTooltip.
	/// </summary>
	private static GameObject _tooltipLeft = null;
	private static GameObject _tooltipRight = null;
	
	/// <summary>
	/// Added to every layer TooltipRemove gives the remaining tooltips; TooltipClear resets it to
	/// 0.
	/// </summary>
	public static int _layerOffset = 0;
	
	/// <summary>
	/// Centre, left and right share y = -27, and left and right mirror each other on x (-316 and
	/// +316).
	/// </summary>
	public static Vector3 _tooltipCenterPos = new Vector3(0, -27, 0);
	public static Vector3 _tooltipLeftPos = new Vector3(-316, -27, 0);
	public static Vector3 _tooltipRightPos = new Vector3(316, -27, 0);
	
	/// <summary>
	/// These book positions are not mirrored: -310 on the left against 320 on the right.
	/// </summary>
	public static Vector3 _bookLeftPos = new Vector3( -310 , 0 ,0 );
	public static Vector3 _bookRightPos = new Vector3( 320 , 0 ,0 );
	
	/// <summary>
	/// Template that AddTooltip clones for each new tooltip.
	/// </summary>
	public static GameObject _tooltipCommon = null; // 장비 팝업 등
	public static GameObject _tooltipBook = null;
	
	//! 정보 팝업창 (틀)
	public static GameObject _iFrameRankInfoGo = null;
	public static GameObject _iFrameUnitInfoGo = null;
	public static GameObject _iFrameHeroInfoGo = null;
	public static GameObject _iFrameItemInfoGo = null;
	public static GameObject _iFramePictureInfoGo = null;
	public static GameObject _iFrameCardInfoGo = null;
	public static GameObject _iFrameWantedInfoGo = null;
	public static GameObject _iFrameTroopInfoGo_L = null; //! TROOP 정보 (좌측)
	public static GameObject _iFrameTroopInfoGo_R = null; //! TROOP 정보 (우측)
	
	//보상 설명
	public static GameObject _popupPrizeInfoGo = null;
	
	public static Dictionary< GameObject , GameObject > _btnTooltipDic = new Dictionary< GameObject , GameObject >();

	/// <summary>
	/// Registry of open tooltips keyed by their root GameObject. GetCommonPopupCount,
	/// SetPopupBgCollider, TooltipRemove and TooltipClear all read it.
	/// </summary>
	public static Dictionary< GameObject , CommonTooltip > _commonTooltipList = new Dictionary< GameObject , CommonTooltip >(); // 장비 팝업 등	
	
	/// <summary>
	/// Stores each template once and leaves it inactive, so clones start from a known state. Every
	/// path must exist under _commonGo, or .gameObject on the null Find result throws.
	/// </summary>
	public static void Init(){
		if(_commonGo == null ){
			// The lookups below dereference _commonGo, so they cannot work while it is null.
			Util.Assert(false,string.Empty);
		}
		
		Transform rootTr = _commonGo.transform;
		
		_tooltipCommon = rootTr.FindChild("Anchor/Tooltip_Common").gameObject;
		_tooltipBook = rootTr.FindChild("Anchor/Tooltip_Book").gameObject;
		
		_prizeGo = rootTr.FindChild("Anchor/Prize").gameObject;
		_prizeGo.SetActive(false);
		
		_popupHorScroll = rootTr.FindChild("Anchor/PopupHorizontalScroll").gameObject;
		_popupHorScroll.SetActive(false);
		
		//! INFO POPUP
		_iFrameRankInfoGo		=	rootTr.FindChild("Anchor/Tooltip_iFrame/RankInfo").gameObject;
		_iFrameUnitInfoGo		=	rootTr.FindChild("Anchor/Tooltip_iFrame/UnitInfo").gameObject;
		_iFrameHeroInfoGo		=	rootTr.FindChild("Anchor/Tooltip_iFrame/HeroInfo").gameObject;
		_iFrameItemInfoGo		=	rootTr.FindChild("Anchor/Tooltip_iFrame/ItemInfo").gameObject;
		_iFramePictureInfoGo	=	rootTr.FindChild("Anchor/Tooltip_iFrame/PictureInfo").gameObject;
		_iFrameCardInfoGo		=	rootTr.FindChild("Anchor/Tooltip_iFrame/CardInfo").gameObject;
		_iFrameWantedInfoGo		=	rootTr.FindChild("Anchor/Tooltip_iFrame/WantedInfo").gameObject;
		// Unlike the other info frames, the two troop frames are not deactivated here, so they
		// keep the active state set in the scene.
		_iFrameTroopInfoGo_L	=	rootTr.Find("Anchor/Tooltip_iFrame/TroopInfo_L").gameObject;
		_iFrameTroopInfoGo_R	=	rootTr.Find("Anchor/Tooltip_iFrame/TroopInfo_R").gameObject;
		
		_popupPrizeInfoGo		=	rootTr.FindChild("Anchor/Popup_PrizeInfo").gameObject;
		
		
		_tooltipCommon.SetActive(false);
		_tooltipBook.SetActive(false);
		_iFrameRankInfoGo.SetActive(false);
		_iFrameUnitInfoGo.SetActive(false);
		_iFrameHeroInfoGo.SetActive(false);
		_iFrameItemInfoGo.SetActive(false);
		_iFramePictureInfoGo.SetActive(false);
		_iFrameCardInfoGo.SetActive(false);
		_iFrameWantedInfoGo.SetActive(false);
		_popupPrizeInfoGo.SetActive(false);
		
		_item = _commonGo.transform.FindChild("Anchor/Item").gameObject;
		_card = _commonGo.transform.FindChild("Anchor/Card").gameObject;
		_picture = _commonGo.transform.FindChild("Anchor/Picture").gameObject;
		_material = _commonGo.transform.FindChild("Anchor/Material").gameObject;
		_marker = _commonGo.transform.FindChild("Anchor/Marker").gameObject;
		_goToShopGamble = _commonGo.transform.FindChild("Anchor/GoToShopGamble").gameObject;
		_goToShopCash = _commonGo.transform.FindChild("Anchor/GoToShopCash").gameObject;
		
		_item.SetActive(false);
		_card.SetActive(false);
		_picture.SetActive(false);
		_material.SetActive(false);
		_marker.SetActive(false);
		_goToShopGamble.SetActive(false);
		_goToShopCash.SetActive(false);
		
		_userLevelUpGo = rootTr.FindChild("Anchor/User_LvUp").gameObject;
		// The level-up banner is moved to layer 29 with its children, and stays hidden until
		// ShowUserLevelUpPopup.
		Util.SetLayer(_userLevelUpGo.transform, 29);
		_userLevelUpGo.SetActive(false);
	}
	
	/// <summary>
	/// Outside the DEV build config this does nothing, not even the log line.
	/// </summary>
	public static void SetDevExceptionPopup( System.Exception e ){
		if( BuildConfig._config == BuildConfig.Config.DEV ){
			if( _errorPopup == null ){
				// Util.AddUiPage is called with 27 and the exception popup prefab. The page is
				// hidden right away and shown only when there is something to report.
				_errorPopup = Util.AddUiPage( 27 , "UiPage/UI_Popup_Exception" , false , true , true , true );
				_errorPopup.SetActive(false);
			}
			
			if( _errorPopup != null ){
				string errorStr = e.ToString();
				Debug.LogError( errorStr );
				
				// GameObject.Find only returns active objects, so the popup is activated before
				// its label is looked up.
				_errorPopup.SetActive( true );
				UILabel uiLabel = GameObject.Find("InfoPopup/Label").GetComponent<UILabel>();
				uiLabel.text = string.Format( "Exception\n\n{0}" , errorStr );
			}
		}
	}
	
	/// <summary>
	/// Same flow as SetDevExceptionPopup, but it takes a plain message and uses an "Error" header.
	/// </summary>
	public static void SetDevErrorPopup( string errorStr ){
		if( BuildConfig._config == BuildConfig.Config.DEV ){
			if( _errorPopup == null ){
				_errorPopup = Util.AddUiPage( 27 , "UiPage/UI_Popup_Exception" , false , true , true , true );
				_errorPopup.SetActive(false);
			}
			
			if( _errorPopup != null ){
				Debug.LogError( errorStr );
				
				_errorPopup.SetActive( true );
				UILabel uiLabel = GameObject.Find("InfoPopup/Label").GetComponent<UILabel>();
				uiLabel.text = string.Format( "Error\n\n{0}" , errorStr );
			}
		}
	}
	
	/// <summary>
	/// Clones _tooltipCommon under tooltipParent and places it at the local position pos. The clone
	/// is not put into _commonTooltipList here.
	/// </summary>
	public static GameObject AddTooltip( GameObject tooltipParent, Vector3 pos ){
		GameObject tooltipGo = Util.AddUiObj( tooltipParent , _tooltipCommon , true );
		tooltipGo.transform.localPosition = pos;
		
		return tooltipGo;
	}
	
	/// <summary>
	/// Requires an "iFrame" child on tooltipGo. The given content is cloned under that child and
	/// the clone is returned.
	/// </summary>
	public static GameObject SetFrame( GameObject tooltipGo, GameObject frameContents ){
		return Util.AddUiObj( tooltipGo.transform.Find( "iFrame" ).gameObject, frameContents, true ) ;
	}
	
	public static int GetCommonPopupCount(){
		return _commonTooltipList.Count;
	}
	
	/// <summary>
	/// The keys are copied first because TooltipRemove deletes from the dictionary, and deleting
	/// while enumerating it would throw. Removal then runs from the last copied key back to the
	/// first.
	/// </summary>
	public static void TooltipClear(){		
		//차례대로 없앤다.
		List< GameObject > tooltipGoList = new List<GameObject>();
		foreach( KeyValuePair< GameObject , CommonTooltip > commonTooltip in _commonTooltipList ){
			tooltipGoList.Add( commonTooltip.Key );
		}
		
		for( int idx = tooltipGoList.Count - 1 ; idx >= 0 ; idx-- ){
			// Destroyed Unity objects compare equal to null, so those keys are skipped here and
			// dropped by the Clear below.
			if( tooltipGoList[ idx ] != null ){
				TooltipRemove( tooltipGoList[ idx ] );
			}
		}
		
		_commonTooltipList.Clear();
		
		_layerOffset = 0;
	}
	
	/// <summary>
	/// Keys that are not registered are ignored. For a registered key, the steps run in this order:
	/// close handler, Uninit (unless callUninit is false), unregister, then restack the rest.
	/// </summary>
	public static void TooltipRemove( GameObject goKey , bool callUninit = true ){
		if( IsTooltip( goKey ) ){
			if( _commonTooltipList[ goKey ]._onCloseHandler != null ){
				_commonTooltipList[ goKey ]._onCloseHandler( _commonTooltipList[ goKey ] );	
			}
			
			// The close handler receives the tooltip and may change the registry, so the entry is
			// checked again before Uninit.
			if( callUninit && _commonTooltipList.ContainsKey( goKey ) ){
				_commonTooltipList[ goKey ].Uninit();
			}
			
			//Tooltip Go 는 각각 Uninit 함수에서 파괴.
			
			_commonTooltipList.Remove( goKey );
			
			// Remaining tooltips are numbered upward from the parent layer of the removed one.
			// Example: parent layer 20, _layerOffset 0, two tooltips left → they get layers 21 and
			// 22.
			int layer = goKey.transform.parent.gameObject.layer;
			foreach( KeyValuePair< GameObject , CommonTooltip > commonTooltip in _commonTooltipList ){
				if( commonTooltip.Value.GetTooltipGo() == null ) continue;
				
				if( IsTooltip( commonTooltip.Value.GetTooltipGo() ) ){
					NGUITools.SetLayer( commonTooltip.Value.GetTooltipGo() , ++layer + _layerOffset );
				}
			}
	
		}
	}
	
	/// <summary>
	/// Removes only the first tooltip whose GameObject name matches. The loop must break at once
	/// because TooltipRemove changes the dictionary being enumerated.
	/// </summary>
	public static void TooltipRemove( string tooltipName ){
		foreach( KeyValuePair< GameObject , CommonTooltip > commonTooltip in _commonTooltipList ){
			if( commonTooltip.Key.name == tooltipName ){
				GameObject tempGo = commonTooltip.Key;
				TooltipRemove( tempGo );
				break;
			}
		}
	}
	
	public static bool IsTooltip( GameObject goKey ){
		return _commonTooltipList.ContainsKey( goKey );
	}
	
	/// <summary>
	/// Returns null both for a null argument and for a GameObject that is not registered.
	/// </summary>
	public static CommonTooltip GetTooltip( GameObject tooltipGo ){
		if( tooltipGo == null ) return null;
		
		if( IsTooltip( tooltipGo ) ){
			return _commonTooltipList[ tooltipGo ];
		}
		
		return null;
	}
	
	/// <summary>
	/// Unpacks the item into code, level and polish list, and forwards them with the same button
	/// text and colour.
	/// </summary>
	public static void SetItemTooltipInfo( Transform tooltipTr , ItemData.Item item , uint heroId = 0 ,
								   			string enableButtonText = null, string valueColor = "[ffffff]" ){
		SetItemTooltipInfo( tooltipTr , item._code , item._level , heroId , enableButtonText , valueColor , item.GetPolish() );
	}
	
	/// <summary>
	/// Despite its name, this toggles the "Sprite_Bg_Black" child on every registered tooltip. With
	/// no tooltips registered, nothing changes.
	/// </summary>
	public static void SetPopupBgCollider(){ //! -> 팝업이 1개일 경우 뒷배경이 보이고 1개  이상 일 경우 배경이 숨어야한다.
		
		foreach( KeyValuePair<GameObject , CommonTooltip> commonTooltip in _commonTooltipList ){
			
			bool isBgActive = ( _commonTooltipList.Count == 1 );

			if( commonTooltip.Key.transform.Find( "Sprite_Bg_Black" ) != null ){
				commonTooltip.Key.transform.Find( "Sprite_Bg_Black" ).gameObject.SetActive( isBgActive );
			}
		}


		
	}
	
	/// <summary>
	/// Reads the item's base row (keyed by code) and its upgrade row (keyed by code and level),
	/// then writes the results into whichever labels the tooltip has. A stat value is shown in
	/// valueColor only if it beats the same stat at level - 1; otherwise it is white.
	/// </summary>
	public static void SetItemTooltipInfo( Transform tooltipTr , uint itemCode , int itemLevel = 0 , uint heroId = 0 , 
								   string enableButtonText = null , string valueColor = "[ffffff]" , List< Polish > polishList = null ){
		
		string iaKey = TableData.MakeKey( itemCode.ToString() , itemLevel.ToString() );
		string preIaKey = string.Empty;
		
		// At level 0 there is no previous level, so preIaKey stays empty and every stat is shown
		// in white.
		if( itemLevel > 0 ){
			preIaKey = TableData.MakeKey( itemCode.ToString() , ( itemLevel - 1 ).ToString() );
		}
		
		string name = string.Empty;
		string mainType = string.Empty;
		string mainValue = string.Empty;	
		string subType = string.Empty;
		string sub = string.Empty;	
		int subValue = 0;
		string spcType = string.Empty;
		string spc = string.Empty;	
		int spcValue = 0;
		string reqLevel = string.Empty;
		string grade = string.Empty;	
		string itemType = string.Empty;

		string sbType2 = string.Empty;
		int sbValue2 = 0;
		string spcType2 = string.Empty;	
		int spcValue2 = 0;	
		
		string tempValueColor = valueColor;
		
		name = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.name );
		name = ItemUtil.GetItemNameLevelColor( name , itemLevel , itemCode );
		
		itemType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.type );
		
		grade = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.grade );
		grade = ItemUtil.GetItemGradeName( grade );
		
		reqLevel = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.reqLv );
		reqLevel = string.Format( "Lv{0}" , reqLevel );
		
		mainType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.mType );
		mainType = ItemUtil.GetAtrbTypeName( mainType );
		
		mainValue = ItemUtil.GetStrValue( iaKey , ItemUtil.DbAtrbUpgrade.main );
		
		subType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.sb1Type );
		subType = ItemUtil.GetAtrbTypeName( subType );
		
		subValue = ItemUtil.GetIntValue( iaKey , ItemUtil.DbAtrbUpgrade.sb1 );
		
		// Example: at level 3, sb1 is 12 and was 10 at level 2, so the value uses valueColor; at
		// 10 and 10 it would be white.
		if( preIaKey != string.Empty && subValue > ItemUtil.GetIntValue( preIaKey , ItemUtil.DbAtrbUpgrade.sb1 ) ){
			tempValueColor = valueColor;
		}else{
			tempValueColor = "[ffffff]";
		}
		
		// A resolved type name of "0" counts as "no such stat" and leaves the line out. Otherwise
		// the result looks like "[94684b]<type> [ffffff]+12", using NGUI colour tags.
		if( subType != "0" ){
			sub = string.Format( "{0}[94684b]{1} {3}+{2}" , sub , subType , subValue , tempValueColor );	
		}
		
		sbType2 = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.sb2Type );
		sbType2 = ItemUtil.GetAtrbTypeName( sbType2 );
		
		sbValue2 = ItemUtil.GetIntValue( iaKey , ItemUtil.DbAtrbUpgrade.sb2 );
		
		if( preIaKey != string.Empty && sbValue2 > ItemUtil.GetIntValue( preIaKey , ItemUtil.DbAtrbUpgrade.sb2 ) ){
			tempValueColor = valueColor;
		}else{
			tempValueColor = "[ffffff]";
		}
		
		if( sbType2 != "0" ){
			// The second sub stat goes on a new line; if the first was skipped, sub starts with
			// that newline.
			sub = string.Format( "{0}\n[94684b]{1} {3}+{2}" , sub , sbType2 , sbValue2 , tempValueColor );
		}
		
		spcType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.sp1Type );
		spcType = ItemUtil.GetAtrbTypeName( spcType );
		
		spcValue = ItemUtil.GetIntValue( iaKey , ItemUtil.DbAtrbUpgrade.sp1 );
		
		if( preIaKey != string.Empty && spcValue > ItemUtil.GetIntValue( preIaKey , ItemUtil.DbAtrbUpgrade.sp1 ) ){
			tempValueColor = valueColor;
		}else{
			tempValueColor = "[ffffff]";
		}
		
		if( spcType != "0" ){			
			spc = string.Format( "{0}[94684b]{1} {3}+{2}" , spc , spcType , spcValue , tempValueColor );	
		}
		
		spcType2 = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.sp2Type );
		spcType2 = ItemUtil.GetAtrbTypeName( spcType2 );
		
		spcValue2 = ItemUtil.GetIntValue( iaKey , ItemUtil.DbAtrbUpgrade.sp2 );
		
		if( preIaKey != string.Empty && spcValue2 > ItemUtil.GetIntValue( preIaKey , ItemUtil.DbAtrbUpgrade.sp2 ) ){
			tempValueColor = valueColor;
		}else{
			tempValueColor = "[ffffff]";
		}
		
		if( spcType2 != "0" ){			
			spc = string.Format( "{0}\n[94684b]{1} {3}+{2}" , spc , spcType2 , spcValue2 , tempValueColor );			
		}
		
		// Every label is optional and is filled only if present, so one method can serve tooltip
		// layouts that have different labels.
		if( tooltipTr.FindChild( "Label_Name" ) != null ){
			tooltipTr.FindChild( "Label_Name" ).GetComponent<UILabel>().text = name;
		}
		
		if( tooltipTr.FindChild( "Label_MainType" ) != null ){
			tooltipTr.FindChild( "Label_MainType" ).GetComponent<UILabel>().text = mainType;
		}
		
		if( tooltipTr.FindChild( "Label_MainValue" ) != null ){
			tooltipTr.FindChild( "Label_MainValue" ).GetComponent<UILabel>().text = mainValue;
		}
		
		if( tooltipTr.FindChild( "Label_Sub" ) != null ){
			tooltipTr.FindChild( "Label_Sub" ).GetComponent<UILabel>().text = sub;
		}
		
		if( tooltipTr.FindChild( "Label_Spc" ) != null ){
			tooltipTr.FindChild( "Label_Spc" ).GetComponent<UILabel>().text = spc;
		}
		
		if( tooltipTr.FindChild( "Label_Grade" ) != null ){
			tooltipTr.FindChild( "Label_Grade" ).GetComponent<UILabel>().text = grade;
		}
		
		if( tooltipTr.FindChild( "Label_Type" ) != null ){
			tooltipTr.FindChild( "Label_Type" ).GetComponent<UILabel>().text = ItemUtil.GetItemSubTypeName( itemCode.ToString() );
		}
		
		if( tooltipTr.FindChild( "Label_ReqLevel" ) != null ){
			tooltipTr.FindChild( "Label_ReqLevel" ).GetComponent<UILabel>().text = reqLevel;
		}
		
		if( tooltipTr.FindChild( "Label_Level" ) != null ){
			tooltipTr.FindChild( "Label_Level" ).GetComponent<UILabel>().text = string.Format( "+{0}" , itemLevel.ToString() );
		}
		
		if( polishList != null && tooltipTr.Find( "Polishing" ) != null ){
			UiUtil.SetPolishInfo( tooltipTr.Find( "Polishing" ).gameObject , polishList );
		}
		
		// A heroId of 0 hides the hero part. Otherwise the hero is looked up and its thumbnail
		// becomes "thumb" followed by its three-figure code string.
		Transform heroTr = tooltipTr.Find( "hero" );
		if( heroTr != null ){
			if( heroId != 0 ){
				heroTr.gameObject.SetActive( true );
				HeroData.Hero heroData = GameData._heroData.GetHeroData( heroId );
				
				heroTr.Find("Sprite_thumb").GetComponent<UISprite>().spriteName = string.Format( "thumb{0}" , Util.GetThreeFiguresHeroPersonCodeStr( heroData._code ) );
			}else{
				heroTr.gameObject.SetActive( false );
			}
		}
		
		
		// The first of the two button names found is used. The button is shown only when
		// enableButtonText is not null.
		GameObject enableButtonGo = null;
		if( tooltipTr.FindChild( "Bn_Tooltip_Item_1" ) != null ){
			enableButtonGo = tooltipTr.FindChild( "Bn_Tooltip_Item_1" ).gameObject;
		}else if( tooltipTr.FindChild( "Bn_Tooltip_Item_HeroThumb_1" ) != null ){
			enableButtonGo = tooltipTr.FindChild( "Bn_Tooltip_Item_HeroThumb_1" ).gameObject;
		}
		
		if( enableButtonGo != null ){
			if( enableButtonText != null ){
				enableButtonGo.transform.FindChild("Label").GetComponent<UILabel>().text = enableButtonText;
			}
			
			enableButtonGo.SetActive( enableButtonText != null );
		}
	}
	
	/// <summary>
	/// "Label_desc" is required here, since it is used without a null check; the card button is
	/// optional.
	/// </summary>
	public static void SetCardTooltipInfo( Transform tooltipTr , uint cardCode ,  string enableButtonText = null ){
		
		tooltipTr.Find("Label_desc").GetComponent<UILabel>().text = CardUtil.GetCardDesc( cardCode );
				
		GameObject enableButtonGo = null;
		if( tooltipTr.FindChild( "Bn_Tooltip_Card_1" ) != null ){
			enableButtonGo = tooltipTr.FindChild( "Bn_Tooltip_Card_1" ).gameObject;
		}
		
		if( enableButtonGo != null ){
			if( enableButtonText != null ){
				enableButtonGo.transform.FindChild("Label").GetComponent<UILabel>().text = enableButtonText;
			}
			
			enableButtonGo.SetActive( enableButtonText != null );
		}
	}
	
	public static void ActiveTooltip(){
		ActiveTooltipLeft();
		ActiveTooltipRight();
	}
	
	public static void DeactiveTooltip(){
		DeactiveTooltipLeft();
		DeactiveTooltipRight();
	}
	
	public static void ActiveTooltipLeft(){
		_tooltipLeft.SetActive( true );
	}
	
	public static void DeactiveTooltipLeft(){
		_tooltipLeft.SetActive( false );
	}
	
	public static void ActiveTooltipRight(){
		_tooltipRight.SetActive( true );
	}
	
	public static void DeactiveTooltipRight(){
		_tooltipRight.SetActive( false );
	}
	
	/// <summary>
	/// Fills the same item data as SetItemTooltipInfo, but without the level comparison and
	/// colouring. It also handles an item slot, a price and up to three labelled buttons. When
	/// isConfirm is true, the name label is left as it was and the price is blanked.
	/// </summary>
	public static void SetTooltip( Transform tooltipTr , uint itemCode , int itemLevel = 0 , uint heroId = 0 , 
								   string btnText1 = null , 
								   string btnText2 = null , 
								   string btnText3 = null , bool isConfirm = false ,
								   List< Polish > polishList = null ){
		
		string iaKey = TableData.MakeKey( itemCode.ToString() , itemLevel.ToString() );
		
		string name = string.Empty;
		string itemType = string.Empty;
		string itemSubType = string.Empty;
		string grade = string.Empty;
		string reqLevel = string.Empty;
		string mainType = string.Empty;
		string mainValue = string.Empty;
		string subType = string.Empty;
		string subValue = string.Empty;
		string subTypeEx = string.Empty;
		string subValueEx = string.Empty;
		string spcType = string.Empty;
		string spcValue = string.Empty;
		string spcTypeEx = string.Empty;
		string spcType2 = string.Empty;
		string spcValueEx = string.Empty;
		
		name = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.name );
		itemType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.type ); 
		itemSubType = ItemUtil.GetItemSubTypeName( itemCode.ToString() );
		grade = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.grade );
		grade = ItemUtil.GetItemGradeName( grade );
		
		reqLevel = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.reqLv );
		reqLevel = string.Format( "Lv{0}" , reqLevel );
		mainType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.mType );
		mainType = ItemUtil.GetAtrbTypeName( mainType );
		mainValue = ItemUtil.GetStrValue( iaKey , ItemUtil.DbAtrbUpgrade.main );
		subType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.sb1Type );
		subType = ItemUtil.GetAtrbTypeName( subType );
		subValue = ItemUtil.GetStrValue( iaKey , ItemUtil.DbAtrbUpgrade.sb1 );

		if( subType != "0" ){
			// Each entry has a leading space and the first ends in a newline. Sub stats "A" 5 and
			// "B" 3 give " A +5\n B +3".
			subTypeEx = string.Format( "{0} {1} +{2}\n" , subTypeEx , subType , subValue );	
		}
		
		spcType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.sb2Type );
		spcType = ItemUtil.GetAtrbTypeName( spcType );
		spcValue = ItemUtil.GetStrValue( iaKey , ItemUtil.DbAtrbUpgrade.sb2 );
		
		if( spcType != "0" ){
			subTypeEx = string.Format( "{0} {1} +{2}" , subTypeEx , spcType , spcValue );
		}
		
		// spcType and spcValue held the second sub stat above; they are overwritten here with the
		// first special stat.
		spcType = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.sp1Type );
		spcType = ItemUtil.GetAtrbTypeName( spcType );
		spcValue = ItemUtil.GetStrValue( iaKey , ItemUtil.DbAtrbUpgrade.sp1 );
		
		if( spcType != "0" ){			
			spcTypeEx = string.Format( "{0} {1} +{2}\n" , spcTypeEx , spcType , spcValue );	
		}
		
		spcType2 = ItemUtil.GetStrValue( itemCode.ToString() , ItemUtil.DbAtrbBase.sp2Type );
		spcType2 = ItemUtil.GetAtrbTypeName( spcType2 );
		spcValueEx = ItemUtil.GetStrValue( iaKey , ItemUtil.DbAtrbUpgrade.sp2 );
		
		if( spcType2 != "0" ){			
			spcTypeEx = string.Format( "{0} {1} +{2}" , spcTypeEx , spcType2 , spcValueEx );			
		}
		
		if( tooltipTr.FindChild( "Label_Name" ) != null && !isConfirm ){
			tooltipTr.FindChild( "Label_Name" ).GetComponent<UILabel>().text = ItemUtil.GetItemNameLevelColor( name , itemLevel , itemCode );

		}
		
		if( tooltipTr.FindChild( "Label_MainType" ) != null ){
			tooltipTr.FindChild( "Label_MainType" ).GetComponent<UILabel>().text = mainType;
		}
		
		if( tooltipTr.FindChild( "Label_MainValue" ) != null ){
			tooltipTr.FindChild( "Label_MainValue" ).GetComponent<UILabel>().text = mainValue;
		}
		
		if( tooltipTr.FindChild( "Label_Sub" ) != null ){
			tooltipTr.FindChild( "Label_Sub" ).GetComponent<UILabel>().text = subTypeEx;
		}
		
		if( tooltipTr.FindChild( "Label_Spc" ) != null ){
			tooltipTr.FindChild( "Label_Spc" ).GetComponent<UILabel>().text = spcTypeEx;
		}
		
		if( tooltipTr.FindChild( "Label_Grade" ) != null ){
			tooltipTr.FindChild( "Label_Grade" ).GetComponent<UILabel>().text = grade;
		}
		
		if( tooltipTr.FindChild( "Label_Type" ) != null ){
			tooltipTr.FindChild( "Label_Type" ).GetComponent<UILabel>().text = itemSubType;
		}
		
		if( tooltipTr.FindChild( "Label_ReqLevel" ) != null ){
			tooltipTr.FindChild( "Label_ReqLevel" ).GetComponent<UILabel>().text = reqLevel;
		}
		
		// The argument order must match the indices PostCreateItemData reads: the list, then the
		// code, then the level.
		if( tooltipTr.Find( "ItemSlot_0" ) != null ){
			List< CommonItem > commonItemList = new List<CommonItem>();
			ArrayList arrayList = new ArrayList();
			arrayList.Add( commonItemList );
			arrayList.Add( itemCode );
			arrayList.Add( itemLevel );
			
			CommonItem.CreatedBufferItem( tooltipTr.gameObject , commonItemList , null , null , PostCreateItemData , arrayList );
		}
		
		if( tooltipTr.Find( "Label_Price" ) != null ){
			if( isConfirm ){
				// In confirm mode, "Label_Price2" and "Sprite_Silver" must exist as well, since
				// they are used without null checks.
				tooltipTr.Find( "Label_Price" ).GetComponent<UILabel>().text = string.Empty;
				tooltipTr.Find( "Label_Price2" ).gameObject.SetActive( false );
				tooltipTr.Find( "Sprite_Silver" ).gameObject.SetActive( false );
			}else{
				long marketPriceTick = System.Convert.ToInt32( itemType );
				int itemReqLevel = ItemUtil.GetIntValue( itemCode.ToString() , ItemUtil.DbAtrbBase.reqLv );
				int itemGrade = ItemUtil.GetIntValue( itemCode.ToString() , ItemUtil.DbAtrbBase.grade );
				
				string price;
				// The price comes from the item's required level and grade alone, truncated to int
				// and formatted with commas.
				price = Util.GetComma( (int)HtCore.EvalItemPrice( itemReqLevel , itemGrade ) );
				
				tooltipTr.Find( "Label_Price" ).GetComponent<UILabel>().text = price;
			}
		}
		
		if( polishList != null && tooltipTr.Find( "Polishing" ) != null ){
			UiUtil.SetPolishInfo( tooltipTr.Find( "Polishing" ).gameObject , polishList );
		}
		
		// The grade and type texts have been set above; here both labels are coloured with the
		// grade colour for this code and level.
		if( tooltipTr.FindChild( "Label_Grade" ) != null ){
			tooltipTr.FindChild( "Label_Grade" ).GetComponent<UILabel>().color = ItemUtil.GetItemGradeNameColor( itemCode , itemLevel );
		}
		
		if( tooltipTr.FindChild( "Label_Type" ) != null ){
			tooltipTr.FindChild( "Label_Type" ).GetComponent<UILabel>().color = ItemUtil.GetItemGradeNameColor( itemCode , itemLevel );
		}
		
		// This branch looks up "Hero", not the "hero" child used by SetItemTooltipInfo, and also
		// fills a class label.
		Transform heroTr = tooltipTr.Find( "Hero" );
		if( heroTr != null ){
			if( heroId != 0 ){
				heroTr.gameObject.SetActive( true );
				HeroData.Hero heroData = GameData._heroData.GetHeroData( heroId );
				heroTr.Find("Sprite_Hero").GetComponent<UISprite>().spriteName = string.Format( "thumb{0}" , Util.GetThreeFiguresHeroPersonCodeStr( heroData._code ) );
				heroTr.Find("Label_class").GetComponent<UILabel>().text = heroData.GetClassString( heroData._classType );
			}else{
				heroTr.gameObject.SetActive( false );
			}
		}
		
		GameObject enableButtonGo1 = null;
		GameObject enableButtonGo2 = null;
		GameObject enableButtonGo3 = null;
		GameObject enableButtonGo4 = null;
		if( tooltipTr.FindChild( "Bn_B1" ) != null ){
			enableButtonGo1 = tooltipTr.FindChild( "Bn_B1" ).gameObject;
		}
		if( tooltipTr.FindChild( "Bn_B2" ) != null ){
			enableButtonGo2 = tooltipTr.FindChild( "Bn_B2" ).gameObject;
		}
		if( tooltipTr.FindChild( "Bn_B3" ) != null ){
			enableButtonGo3 = tooltipTr.FindChild( "Bn_B3" ).gameObject;
		}
		if( tooltipTr.FindChild( "Bn_B4" ) != null ){
			enableButtonGo4 = tooltipTr.FindChild( "Bn_B4" ).gameObject;
		}

		// Each button shows only if its text is not null. Example: btnText1 "Equip" with the
		// others null shows Bn_B1 alone, and Bn_B4 is always hidden.
		if( enableButtonGo1 != null && btnText1 != null ){
			enableButtonGo1.transform.FindChild("Label").GetComponent<UILabel>().text = btnText1;
		}
		if( enableButtonGo2 != null && btnText2 != null ){
			enableButtonGo2.transform.FindChild("Label").GetComponent<UILabel>().text = btnText2;
		}
		if( enableButtonGo3 != null && btnText3 != null ){
			enableButtonGo3.transform.FindChild("Label").GetComponent<UILabel>().text = btnText3;
		}
		
		if( enableButtonGo1 != null ){
			enableButtonGo1.SetActive( btnText1 != null );
		}
		if( enableButtonGo2 != null ){
			enableButtonGo2.SetActive( btnText2 != null );
		}
		if( enableButtonGo3 != null ){
			enableButtonGo3.SetActive( btnText3 != null );
		}
		
		if( enableButtonGo4 != null ){
			enableButtonGo4.SetActive( false );
		}
	}
	
	/// <summary>
	/// Callback for CommonItem.CreatedBufferItem that configures the first created item. Entry [1]
	/// must hold a boxed uint and entry [2] a boxed int, because unboxing to any other type throws
	/// InvalidCastException.
	/// </summary>
	private static void PostCreateItemData( ArrayList arrayList ){
		List< CommonItem > commonItemList = arrayList[0] as List< CommonItem >;
		commonItemList[0].SetItem( ( uint )arrayList[1] , false , ( int )arrayList[2] , 0 );
		commonItemList[0].DonSelete();
	}
	
	public static GameObject _userLevelUpGo = null;
	/// <summary>
	/// -1 means no banner is showing; otherwise it holds the Time.time at which
	/// ShowUserLevelUpPopup ran.
	/// </summary>
	private static float	_userLevelUpGoActiveTime	=	-1.0f;
	/// <summary>
	/// Does something only when Protocol.Common._isUserLevelUp is set, and clears that flag, so
	/// each level-up shows the banner once. Alpha is set back to 1 because Update may have left the
	/// panel partly faded.
	/// </summary>
	public static void ShowUserLevelUpPopup(){
		
		if( Protocol.Common._isUserLevelUp ){
			string userName = GameData._userData._userSid;
			string userLv = Protocol.Common._newUserLevel.ToString();
			
			_userLevelUpGoActiveTime = Time.time;
			_userLevelUpGo.SetActive( true );
			_userLevelUpGo.GetComponent< UIPanel >().alpha = 1.0f;
			
			_userLevelUpGo.transform.Find( "Label_User_Name" ).GetComponent< UILabel >().text = userName;
			_userLevelUpGo.transform.Find( "Label_User_Level" ).GetComponent< UILabel >().text = string.Format( "Lv {0}" , userLv );
			
			
			if( _userLevelUpGo.transform.Find( "Food_Charge/Label_Food_Charge" ).GetComponent< HtUILabelText >() == null ){ //! 피로도 -> 삭제된 항목.
				
			}
			
			Protocol.Common._isUserLevelUp = false;
		}
		
	}
	
	/// <summary>
	/// Has to be called every frame by its owner to run the banner timer. Example: at 6.0 s
	/// elapsed, alpha is 1 - (6.0 - 5.5) = 0.5.
	/// </summary>
	public static void Update(){		
		if( _userLevelUpGoActiveTime != -1.0f ){
			float elapsedTime = Time.time - _userLevelUpGoActiveTime;
			// 5.5초 정도 뒤에 페이드로 사라짐
			
			if( elapsedTime >= 5.5f ){
				if( elapsedTime < 6.5f ){
					_userLevelUpGo.GetComponent<UIPanel>().alpha = 1.0f - (elapsedTime - 5.5f);
				}else{
					// From 6.5 s on, the banner is hidden and the timer goes back to the idle
					// value, so later calls do nothing.
					_userLevelUpGo.SetActive( false );
					_userLevelUpGoActiveTime = -1;
				}
			}
		}
	}
}
