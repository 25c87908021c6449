/*
 * Runs a confirmation popup for buying a limited-sale package of one ActiveType. Init hides the
 * popup and creates LimitedSaleProduct slots, passing each a null callback so that this class
 * handles clicks itself. Active(index) draws the slot for that package and stores its id and
 * price. For skin packages it also checks whether the player owns the hero. OnClick sends the
 * confirm button to a platform purchase request, toggles skin auto-equip, or closes the popup.
 * After a successful Gechard purchase, OnBuyGechardResult can equip the bought skin. Init must run
 * before Active.
 */
using UnityEngine;
using System.Collections.Generic;



public class PopupConfirmLimitedSale {
	private bool			_isActive				= false;
	
	
	private int					_currentIndex = -1;
	/// <summary>
	/// Active indexes this list directly by package index.
	/// </summary>
	private List<LimitedSaleProduct> _productList	= new List<LimitedSaleProduct>();
	
	
	
	private GameObject			_go					= null;  // Self
	
	
	// innner UI
	private int					_package_id			= -1;
	private UILabel				lbl_price			= null;
	private GameObject			_descGo				= null;
	/// <summary>
	/// Active resets this for skin packages, setting it false when the hero is not owned. The
	/// Bn_AutoEquip button toggles it, and OnBuyGechardResult reads it after a successful purchase.
	/// </summary>
	private bool				_skinAutoEquip		= true;


	PopupLimitedSale.ActiveType	_type				= PopupLimitedSale.ActiveType.Aira;
	
	
	// ############################### Init ####################################
	// #########################################################################
	public void Init( PopupLimitedSale.ActiveType type, GameObject go )
	{
		_go	= go;
		// The popup stays hidden until Active is called.
		_go.SetActive( false );

		_type = type;

		// These child paths are required. If one is missing, Find returns null and the next call
		// throws a NullReferenceException.
		lbl_price = _go.transform.Find("priceSlot/Label_price").GetComponent<UILabel>();
		_descGo	= _go.transform.Find("Label_Desc").gameObject;

		switch( _type )
		{
		case PopupLimitedSale.ActiveType.Aira:
			// Slots map to indexes by position: i=0 gives "Icon/slot_Package001", and so on up to
			// 003.
			for(int i = 0; i < 3; ++i)
			{
				string conStr = string.Format("Icon/slot_Package{0:000}", i+1 );
				LimitedSaleProduct _product	= new LimitedSaleProduct();
				_product.Init( i, _go.transform.Find( conStr ).gameObject, null );
				_productList.Add( _product );
			}
			break;

		case PopupLimitedSale.ActiveType.Gechard:
			// Each of the first three packages is parsed the same way as in DrawGechard, and its
			// kind picks one of three slot objects. Two packages of the same kind get wrappers
			// around the same GameObject.
			for(int i = 0; i < 3; ++i)
			{
				string conStr = string.Empty;

				LimitedSaleDataGechard.Package package = GameData._limitedSaleDataGechard.GetPackageFromIndex( i );

				HtPID.Name stringIdName = HtPID.GetGechardPackIdProductName( package.Id );
				string stringId = HtPID.GetPID( stringIdName );
				string[] sepStrings = stringId.Split(new char[]{'.'});
				string productName = sepStrings[sepStrings.Length - 1];
				if( BuildConfig._platform == BuildConfig.Platform.iPhone )
				{
					if ( stringIdName == HtPID.Name.gechardshady_foodcontract || 
						 stringIdName == HtPID.Name.gechardshady_piccontract    )
					{
						productName = sepStrings[sepStrings.Length-2];	
					}
				}

				string[] nameSepStrings = productName.Split(new char[]{'_'});

				// A package whose name has too few tokens gets no slot, and the list ends up
				// shorter.
				if( nameSepStrings.Length < 2 )
				{
					continue;
				}

				switch( nameSepStrings[1] )
				{
				case "gradepics":
				case "gradepica":
				case "expcherry":
					conStr = "Icon/slot_Package003_goods";
					break;
				case "foodcontract":
				case "piccontract":
					conStr = "Icon/slot_Package001_goods";
					break;
				case "skin":
					conStr = "Icon/slot_Package002_character";
					break;
				}

				LimitedSaleProduct _product	= new LimitedSaleProduct();
				_product.Init( i, _go.transform.Find( conStr ).gameObject, null );
				_productList.Add( _product );
			}
			break;
		}



		// Moves the popup and all of its children up one layer.
		NGUITools.SetLayer( _go, _go.layer + 1 );
  }
	
	public void Uninit()
	{
		lbl_price					= null;

		for(int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].Uninit();
		}
		_productList.Clear();

		_go							= null;
	}
	
	
	
	// ############################### Active ####################################
	// ###########################################################################
	public bool IsActive()
	{
		return _isActive;
	}
	
	
	public void Active(int index)
	{
		_currentIndex	= index;
		_isActive		= true;



		switch( _type )
		{
		case PopupLimitedSale.ActiveType.Aira:
			// The Aira type always shows the description. The slot's own price label and the
			// popup's price label both get set.
			_descGo.SetActive( true );
			LimitedSaleData.Package package_aira = GameData._limitedSaleData.GetPackageFromIndex( index );
			_productList[index].Active();
			_productList[index].DrawAira();
			_package_id = package_aira.Id;
			lbl_price.text = package_aira.Price;
			break;
		case PopupLimitedSale.ActiveType.Gechard:
			LimitedSaleDataGechard.Package package_gech = GameData._limitedSaleDataGechard.GetPackageFromIndex( index );
			_productList[index].Active();
			_productList[index].DrawGechard( true );
			_package_id = package_gech.Id;
			lbl_price.text = package_gech.Price;


			// The product name is parsed again here only to decide whether the description and the
			// auto-equip handling apply.
			HtPID.Name stringIdName = HtPID.GetGechardPackIdProductName( package_gech.Id );
			string stringId = HtPID.GetPID( stringIdName );
			string[] sepStrings = stringId.Split(new char[]{'.'});
			string productName = sepStrings[sepStrings.Length - 1];
			if( BuildConfig._platform == BuildConfig.Platform.iPhone )
			{
				if ( stringIdName == HtPID.Name.gechardshady_foodcontract || 
					 stringIdName == HtPID.Name.gechardshady_piccontract    )
				{
					productName = sepStrings[sepStrings.Length-2];	
				}
			}

			string[] nameSepStrings = productName.Split(new char[]{'_'});
			if( nameSepStrings.Length < 2 )
			{
				break;
			}
			switch( nameSepStrings[1] )
			{
			case "gradepics":
			case "gradepica":
			case "expcherry":
			case "foodcontract":
			case "piccontract":
				_descGo.SetActive( true );
				break;
			case "skin":
				_descGo.SetActive( false );

				{	// 보유하지 않은 영웅 정보 있는지 확인..
					// Scans the player's regular heroes for one whose person code matches the
					// skin's hero token.
					bool noHaveHero = true;
					uint selectedHeroPersonCode = System.Convert.ToUInt32(nameSepStrings[2]);
					for( int i = 0; i < GameData._heroData._regularHeroDataList.Count; ++i )
					{
						uint personCode = Util.GetHeroPersonCode( GameData._heroData._regularHeroDataList[i]._code );
						if( personCode == selectedHeroPersonCode )
						{
							noHaveHero = false;
							break;
						}
					}
					if( noHaveHero )
					{
						// For a hero that is not owned, auto-equip is turned off, its toggle is
						// hidden and message 304 names the hero. The return skips _go.SetActive,
						// so the popup stays hidden until OnResultMsgBox decides.
						_skinAutoEquip = false;

						if( _productList[index].GetObject() != null )
						{
							Transform btn_autoEquip = _productList[index].GetObject().transform.Find("Bn_AutoEquip");
							if( btn_autoEquip != null )
							{
								btn_autoEquip.gameObject.SetActive(false);
							}
						}
						{	// 보유 하지 않은 영웅이면 영웅 최소 등급 알림창 띄움..
							// The result of GetMinGrade is used as the "db_hero" key whose name
							// the message shows.
							int minGrade = TableData.GetMinGrade("db_hero", nameSepStrings[2], true );
							string heroName = TableData.GetStr( "db_hero", minGrade.ToString(), "name" );
							string[] st = {heroName};
							CommonUi._basicMsgBox.Activate(OnResultMsgBox, 304, st );
						}
						return;
					}
					else
					{
						_skinAutoEquip = true;
						if( _productList[index].GetObject() != null )
						{
							Transform btn_autoEquip = _productList[index].GetObject().transform.Find("Bn_AutoEquip");
							if( btn_autoEquip != null )
							{
								btn_autoEquip.gameObject.SetActive(true);
							}
						}
					}
				}
				break;
			}
			break;
		}
		_go.SetActive( _isActive );
	}
	

	private void OnResultMsgBox(BasicMsgBox.Button button, object customData01, object customData02)
	{
		// Button02 reveals the popup, which still holds the package drawn by Active. Any other
		// button closes it.
		if( button == BasicMsgBox.Button.Button02 )
		{
			_go.SetActive( true );
			return;
		}

		// 보유하지 않은 영웅이면 결제창 창 닫기
		Deactive();
	}


	

	public void Deactive()
	{
		_isActive	= false;

		for(int i = 0; i < _productList.Count; ++i)
		{
			_productList[i].Deactive();
		}

		_go.SetActive( _isActive );		
	}
	
	
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		// Clicks that arrive while the popup is inactive are ignored.
		if(!IsActive())		return;

		switch( uiObj.name )
		{
		case "Bn_Buy_Popup_Confirm":
			switch( _type )
			{
			case PopupLimitedSale.ActiveType.Aira:
				RequestBuyLimitedSaleAira();
				break;
			case PopupLimitedSale.ActiveType.Gechard:
				RequestBuyLimitedSaleGechard();
				break;
			}
			break;
		case "Bn_AutoEquip":
			_skinAutoEquip = !_skinAutoEquip;
			// The Sprite_check child mirrors the new auto-equip state.
			uiObj.transform.Find("Sprite_check").gameObject.SetActive( _skinAutoEquip );

			break;


		// Message-box buttons are caught here so they do not fall through to the closing default.
		case "Bn_MsgBox_01":
		case "Bn_MsgBox_02":
			break;
			
			
		// Any other named object closes the popup.
		default:
			Deactive();
			break;
		}
	}

	void RequestBuyLimitedSaleAira()
	{
		// Only Android and iPhone send a purchase request; other platforms do nothing.
		if( BuildConfig._platform == BuildConfig.Platform.Android )
		{
			HtPurchase_limited_sale_buy.Request_limited_sale_buy( HtPID.GetPackageIdProductName( _package_id ), OnBuyResult );
		}
		else if( BuildConfig._platform == BuildConfig.Platform.iPhone )
		{
			HtPurchaseIOS.RequestProductBuy(HtPID.GetPackageIdProductName( _package_id ), OnBuyResult);
		}
	}

	void RequestBuyLimitedSaleGechard()
	{
		// EndDate is compared in UTC Unix seconds. At or after it, message 300 appears and
		// OnExitPopup closes the popup, with no request sent.
		long currentTimeBySecond = Util.GetUnixTimestampUtcNow();;
		if( currentTimeBySecond >= GameData._limitedSaleDataGechard.EndDate )
		{
			// 기간 만료 메시지
			CommonUi._basicMsgBox.Activate(OnExitPopup, 300);
			return;
		}


		if( Pj1._eventIconPage != null )
		{
			// The event icon page is locked before the request and unlocked in OnBuyGechardResult.
			Pj1._eventIconPage._isLock = true;
		}

		if( BuildConfig._platform == BuildConfig.Platform.Android )
		{
			HtPurchase_gechard_buy.Request_gechard_buy( HtPID.GetGechardPackIdProductName( _package_id ), OnBuyGechardResult );
		}
		else if( BuildConfig._platform == BuildConfig.Platform.iPhone )
		{
			HtPurchaseIOS.RequestProductBuy(HtPID.GetGechardPackIdProductName( _package_id ), OnBuyGechardResult);
		}
	}
	
	void OnExitPopup(BasicMsgBox.Button button, object customData01, object customData02)
	{
		Deactive();
	}
	
	


	void OnBuyResult( HtPurchase_limited_sale_buy.BuyResult result )
	{
	}

	void OnBuyGechardResult( HtPurchase_gechard_buy.BuyResult result, uint skinEquipPersonId, int skinEquipId )
	{
		if( Pj1._eventIconPage != null )
		{
			// The unlock happens on every result, failures included.
			Pj1._eventIconPage._isLock = false;
		}

		if( result == HtPurchase_gechard_buy.BuyResult.Success )
		{
			// 지급후 스킨이 있다면 장착시킴.
			if( skinEquipPersonId != 0 && skinEquipId != 0 && _skinAutoEquip )
			{
				// Equipping happens only on success, with both ids nonzero and auto-equip on.
				// userHeroId stays 0 if no owned hero matches the person id, and then nothing is
				// sent.
				uint userHeroId = 0;
				for( int i = 0; i < GameData._heroData._regularHeroDataList.Count; ++i )
				{
					uint personCode = Util.GetHeroPersonCode( GameData._heroData._regularHeroDataList[i]._code );
					if( personCode == skinEquipPersonId )
					{
						userHeroId = GameData._heroData._regularHeroDataList[i]._id;
						break;
					}
				}
				if( userHeroId != 0 )
				{
					// The server request is followed by a local _clothesIndex update, so the camp
					// page, if it is the current page, refreshes with the new skin.
					Pj1.RequestWww( "hero_skin_equip", Protocol.SkinEquip.MakeInput(userHeroId, skinEquipId) );

					HeroData.Hero heroData = GameData._heroData.GetHeroDataFromPersonCode( skinEquipPersonId );
					if( heroData != null )
					{
						heroData._clothesIndex = skinEquipId;

						if( Pj1._gameMgr._stageMgr != null && Pj1._gameMgr._stageMgr._curStage != null && Pj1._gameMgr._stageMgr._curStage._curPage != null )
						{
							CampMainPage camp = Pj1._gameMgr._stageMgr._curStage._curPage as CampMainPage;
							if( camp != null )
							{
								camp.Refresh();
							}
						}
					}
				}
			}
		}
	}
	
}
