/*
 * Manages one product slot in a limited-sale UI, built on a slot GameObject that is passed in.
 * Init looks up child widgets by name and stores the click callback. DrawAira or DrawGechard then
 * fill the slot's label, picture and price, using the package at this slot's index in GameData.
 * Active and Deactive show or hide the slot, and Deactive also destroys any hero models that
 * DrawGechard spawned. OnClick forwards clicks on the buy button to the stored callback, passing
 * the slot index. Init must run before every other method, and Uninit drops the references it set
 * up.
 */
using UnityEngine;

public class LimitedSaleProduct {
	private bool		_isActive			= false;
	/// <summary>
	/// Stays -1 until Init runs. It is both the package index used for GameData lookups and the
	/// value passed to the click callback.
	/// </summary>
	private int			_index				= -1;
	private GameObject	_go					= null;  // Self
	/// <summary>
	/// OnClick forwards clicks from this object only, and the price label is searched for beneath
	/// it.
	/// </summary>
	private GameObject	_btn_buy			= null;

	
  UILabel				lbl_product			= null;
	UILabel				lbl_price			= null;
	UITexture			txur_pack			= null;
	
	public delegate void OnClickEvent( int index );
	OnClickEvent		_onClickEvent;


	
	public GameObject GetObject()
	{
		return _go;
	}
	
	// ############################### Init ####################################
	// #########################################################################
	public void Init( int index, GameObject go, OnClickEvent onClickEvent )
	{
		// Each child lookup is optional, so a slot prefab that lacks a widget leaves that field
		// null. The Draw methods check lbl_price for null but not lbl_product.
		_index	= index;
    _go     = go;

		if( _go.transform.Find("Label_text_001") != null )
		{
			lbl_product = _go.transform.Find("Label_text_001").GetComponent<UILabel>();
		}
		if( _go.transform.Find("Bn_buy") != null )
		{
			_btn_buy = _go.transform.Find("Bn_buy").gameObject;
		}
		if( _go.transform.Find("Sprite_Hero") != null )
		{
			txur_pack = _go.transform.Find("Sprite_Hero").GetComponent<UITexture>();
		}
		// The price label is searched for only under the buy button, so a slot with no Bn_buy
		// child gets no price text.
		if( _btn_buy != null && _btn_buy.transform.Find("Label_price") != null )
		{
			lbl_price = _btn_buy.transform.Find("Label_price").GetComponent<UILabel>();
		}


		_onClickEvent = onClickEvent;
  }

	/// <summary>
	/// After Uninit, _go is null, so Init must run again before the slot is shown, hidden or drawn.
	/// </summary>
	public void Uninit()
	{
		lbl_product				= null;
		lbl_price				= null;
		_onClickEvent			= null;
		_btn_buy				= null;

		_go						= null;
	}



	// ############################### Properties ####################################
	// ###############################################################################
	public int Index
	{
		get {return _index;}
	}


	// ############################### Active ####################################
	// ###########################################################################
	public bool IsActive()
	{
		return _isActive;
	}


	public void Active()
	{
		_isActive	= true;
		// Active only makes the slot visible. Its contents come from a separate DrawAira or
		// DrawGechard call.
		_go.SetActive( _isActive );

	}


	public void Deactive()
	{
		// The two hero_sample nodes hold the 3D models that DrawGechard spawns in popup mode.
		// Clearing them here means the next popup draw does not stack a second model on top of the
		// old one.
		_isActive	= false;

		if( _go.transform.Find("hero_sample_001") != null )
		{
			Transform hero_sample = _go.transform.Find("hero_sample_001");
			// Object.Destroy takes effect at the end of the frame, so childCount does not shrink
			// during this loop and every child gets visited.
			for(int i = 0; i < hero_sample.childCount; ++i)
			{
				Object.Destroy( hero_sample.GetChild(i).gameObject );
			}
		}

		if( _go.transform.Find("hero_sample_002") != null )
		{
			Transform hero_sample = _go.transform.Find("hero_sample_002");
			for(int i = 0; i < hero_sample.childCount; ++i)
			{
				Object.Destroy( hero_sample.GetChild(i).gameObject );
			}
		}

		_go.SetActive( _isActive );		
	}


	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		// Clicks from any other object are ignored, and nothing is raised when Init was given a
		// null callback.
		if( _btn_buy != null && uiObj==_btn_buy )
		{
			if( _onClickEvent != null )
			{
				_onClickEvent.Invoke( _index );
			}
		}
	}

	/// <summary>
	/// Builds one text line per prize in the package found at _index in GameData._limitedSaleData,
	/// then writes the price. A package with PrizeCount 0 leaves the label empty.
	/// </summary>
	public void DrawAira() 
	{
		string productStr = string.Empty;

		LimitedSaleData.Package package = GameData._limitedSaleData.GetPackageFromIndex( _index );
		
		for(int i = 0; i < package.PrizeCount; ++i)
		{
			string tempStr = string.Empty;
			CommonPrize prizeData = package.GetPrize(i);
			// Each prize goes down one of four branches: item, picture, grade picture, or
			// everything else. Only the last two kinds of branch add a count to the text.
			if( prizeData.IsItem )
			{
				switch( prizeData.Type )
				{
				case CommonPrize.CommonType.Item_Ran:			tempStr = TextMacro.TextUI.Text_랜덤아이템;													break;
				case CommonPrize.CommonType.Item_하급:			tempStr = string.Format("{0} {1}", TextMacro.TextUI.Text_하급, TextMacro.TextUI.Text_장비);		break;
				case CommonPrize.CommonType.Item_일반:			tempStr = string.Format("{0} {1}", TextMacro.TextUI.Text_일반, TextMacro.TextUI.Text_장비);		break;
				case CommonPrize.CommonType.Item_마법:			tempStr = string.Format("{0} {1}", TextMacro.TextUI.Text_마법, TextMacro.TextUI.Text_장비);		break;
				case CommonPrize.CommonType.Item_희귀:			tempStr = string.Format("{0} {1}", TextMacro.TextUI.Text_희귀, TextMacro.TextUI.Text_장비);		break;
				case CommonPrize.CommonType.Item_전설:			tempStr = string.Format("{0} {1}", TextMacro.TextUI.Text_전설, TextMacro.TextUI.Text_장비);		break;
				case CommonPrize.CommonType.Item_신물:			tempStr = string.Format("{0} {1}", TextMacro.TextUI.Text_신물, TextMacro.TextUI.Text_장비);		break;
				

				// These types format the "msg_prize_item_grade_above" table string with a grade
				// word. The first group above joins the grade word and the equipment word instead.
				case CommonPrize.CommonType.Item_하급이상:		tempStr = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above"), TextMacro.TextUI.Text_하급 ); 	break;
				case CommonPrize.CommonType.Item_일반이상:		tempStr = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above"), TextMacro.TextUI.Text_일반 ); 	break;
				case CommonPrize.CommonType.Item_마법이상:		tempStr = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above"), TextMacro.TextUI.Text_마법 ); 	break;
				case CommonPrize.CommonType.Item_희귀이상:		tempStr = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above"), TextMacro.TextUI.Text_희귀 ); 	break;
				case CommonPrize.CommonType.Item_전설이상:		tempStr = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above"), TextMacro.TextUI.Text_전설 ); 	break;
				case CommonPrize.CommonType.Item_신물이상:		tempStr = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above"), TextMacro.TextUI.Text_신물 ); 	break;
				
				// For Item_Fixed, param1 is an item key, and its name attribute is read through
				// ItemUtil.
				case CommonPrize.CommonType.Item_Fixed:			tempStr = ItemUtil.GetStrValue(prizeData.GetParam(CommonPrize.ParamType.param1).ToString(), ItemUtil.DbAtrbBase.name);			break;
				}
			}
			else if( prizeData.IsPicture )
			{
				switch( prizeData.Type )
				{
				// A picture type that is not listed leaves tempStr empty, so only the count suffix
				// can appear.
				case CommonPrize.CommonType.Pic_Ran:			tempStr = TextMacro.TextUI.Text_랜덤그림;	break;
				case CommonPrize.CommonType.Pic_Normal:			tempStr = TableData.GetStr("db_text_ui", "title_picture_normal");	break;
				case CommonPrize.CommonType.Pic_Advanced:		tempStr = TableData.GetStr("db_text_ui", "title_picture_premium");	break;
				
				case CommonPrize.CommonType.Pic_E:				tempStr = string.Format(TableData.GetStr("db_text_ui", "fixing_grade_picture"), "E");	break;
				case CommonPrize.CommonType.Pic_D:				tempStr = string.Format(TableData.GetStr("db_text_ui", "fixing_grade_picture"), "D");	break;
				case CommonPrize.CommonType.Pic_C:				tempStr = string.Format(TableData.GetStr("db_text_ui", "fixing_grade_picture"), "C");	break;
				case CommonPrize.CommonType.Pic_B:				tempStr = string.Format(TableData.GetStr("db_text_ui", "fixing_grade_picture"), "B");	break;
				case CommonPrize.CommonType.Pic_A:				tempStr = string.Format(TableData.GetStr("db_text_ui", "fixing_grade_picture"), "A");	break;
				case CommonPrize.CommonType.Pic_S:				tempStr = string.Format(TableData.GetStr("db_text_ui", "fixing_grade_picture"), "S");	break;
				case CommonPrize.CommonType.Pic_Fixed:	
					// For Pic_Fixed, param1 is used as the row key in "db_hero".
					tempStr = TableData.GetStr("db_hero", prizeData.GetParam(CommonPrize.ParamType.param1).ToString(), "name");
					break;
				}

				// The count is shown only when it is above 1. With count 3 the line is "<name> 3";
				// with count 1 it is the name alone.
				if( prizeData.GetParam(CommonPrize.ParamType.count)  > 1  )
				{
					tempStr = tempStr + " " + prizeData.GetParam(CommonPrize.ParamType.count);
				}
			}
			else if( prizeData.IsGradePicture )
			{
				switch( prizeData.Type )
				{
				case CommonPrize.CommonType.GradePic_GradeE:	tempStr = string.Format(TableData.GetStr("db_text_ui", "gradeup_picture"), "E");	break;
				case CommonPrize.CommonType.GradePic_GradeD:	tempStr = string.Format(TableData.GetStr("db_text_ui", "gradeup_picture"), "D");	break;
				case CommonPrize.CommonType.GradePic_GradeC:	tempStr = string.Format(TableData.GetStr("db_text_ui", "gradeup_picture"), "C");	break;
				case CommonPrize.CommonType.GradePic_GradeB:	tempStr = string.Format(TableData.GetStr("db_text_ui", "gradeup_picture"), "B");	break;
				case CommonPrize.CommonType.GradePic_GradeA:	tempStr = string.Format(TableData.GetStr("db_text_ui", "gradeup_picture"), "A");	break;
				case CommonPrize.CommonType.GradePic_GradeS:	tempStr = string.Format(TableData.GetStr("db_text_ui", "gradeup_picture"), "S");	break;
				}

				if( prizeData.GetParam(CommonPrize.ParamType.count)  > 1  )
				{
					tempStr = tempStr + " " + prizeData.GetParam(CommonPrize.ParamType.count);
				}
			}
			else
			{
				// Currency-like prizes always show the count, even 1, with group separators from
				// the current culture. A count of 3000 gives "<name> 3,000". An unlisted type
				// asserts and leaves the name empty.
				switch( prizeData.Type )
				{
				case CommonPrize.CommonType.Gold:				tempStr = TextMacro.TextUI.Text_금화;		break;
				case CommonPrize.CommonType.Silver:				tempStr = TextMacro.TextUI.Text_은화;		break;
				case CommonPrize.CommonType.Food:				tempStr = TextMacro.TextUI.Text_식량;						break;
				case CommonPrize.CommonType.Fpoint:				tempStr = TextMacro.TextUI.Text_우정포인트;	break;
				case CommonPrize.CommonType.Stone:				tempStr = TextMacro.TextUI.Text_연마석;		break;
				case CommonPrize.CommonType.Cherry_Ran:			tempStr = CherryUtil.GetCherryName(10);		break;
				case CommonPrize.CommonType.Cherry_Str:			tempStr = CherryUtil.GetCherryName(1);		break;
				case CommonPrize.CommonType.Cherry_Spd:			tempStr = CherryUtil.GetCherryName(2);		break;
				case CommonPrize.CommonType.Cherry_Spr:			tempStr = CherryUtil.GetCherryName(3);		break;
				case CommonPrize.CommonType.Cherry_Int:			tempStr = CherryUtil.GetCherryName(4);		break;
				case CommonPrize.CommonType.Cherry_Vit:			tempStr = CherryUtil.GetCherryName(5);		break;
				case CommonPrize.CommonType.Cherry_Exp:			tempStr = CherryUtil.GetCherryName(6);		break;
				default:
					Util.Assert( false, "Error : Wrong message prize type" );
					break;
				}
				tempStr = string.Format("{0} {1:N0}", tempStr, prizeData.GetParam(CommonPrize.ParamType.count) );

			}
			// Joins the lines with "\n", so prizes A, B and C become "A\nB\nC". If the first line
			// is empty, the next line replaces it instead of following a newline.
			if( productStr != string.Empty )
			{
				productStr = string.Format("{0}\n{1}", productStr, tempStr);
			}
			else
			{
				productStr = tempStr;
			}
		}

		lbl_product.text = productStr;
		if( lbl_price != null )
		{
			lbl_price.text = package.Price;
		}
	}

	/// <summary>
	/// Works out the product kind from the store product ID string of the package found at _index
	/// in GameData._limitedSaleDataGechard, not from a prize list. popup chooses between the
	/// detailed popup layout and the compact one.
	/// </summary>
	public void DrawGechard( bool popup = false ) 
	{
		{	// 스킨L 아이콘 숨기기
			// The skin icon is hidden first and shown again only in the non-popup skin case, so a
			// reused slot does not keep it from an earlier draw.
			Transform sprit_Skin = _go.transform.Find("sprit_Skin");
			if( sprit_Skin != null )
			{
				sprit_Skin.gameObject.SetActive(false);
			}
		}


		string productStr = string.Empty;
		string iconName = string.Empty;
		
		LimitedSaleDataGechard.Package package = GameData._limitedSaleDataGechard.GetPackageFromIndex( _index );


		// Maps the package Id to a product-name enum, then to a dot-separated PID. The last
		// segment is taken as the product name.
		HtPID.Name stringIdName = HtPID.GetGechardPackIdProductName( package.Id );
		string stringId = HtPID.GetPID( stringIdName );
		string[] sepStrings = stringId.Split(new char[]{'.'});
		string productName = sepStrings[sepStrings.Length - 1];
		// On iPhone, the two contract products take their name from the second-to-last segment
		// instead.
		if( BuildConfig._platform == BuildConfig.Platform.iPhone )
		{
			if ( stringIdName == HtPID.Name.gechardshady_foodcontract || 
				 stringIdName == HtPID.Name.gechardshady_piccontract    )
			{
				productName = sepStrings[sepStrings.Length-2];	
			}
		}
		
		// Splits the name on '_'. Token 1 is the kind; for skins, tokens 2 and 3 are the hero key
		// and skin number. For example, "a.b.p_skin_7_2" gives ["p","skin","7","2"].
		string[] nameSepStrings = productName.Split(new char[]{'_'});
		
		// With fewer than two tokens the method returns here, and the label, picture, price and
		// buy buttons keep whatever they held before.
		if( nameSepStrings.Length < 2 )
		{
			return;
		}

		{	// 악덕상인 구매 버튼 관련
			Transform btn_buy = _go.transform.Find("Bn_buy");
			if( btn_buy != null )
			{
				// The normal buy button, the disabled buy button and the sold-out sprite follow
				// package.SoldOut, so only one buy state is visible at a time.
				btn_buy.gameObject.SetActive( !package.SoldOut );
			}

			Transform btn_buy_dis = _go.transform.Find("Bn_buy_dis");
			if( btn_buy_dis != null )
			{
				btn_buy_dis.gameObject.SetActive( package.SoldOut );
			}

			Transform sprit_SoldOut = _go.transform.Find("sprit_SoldOut");
			if( sprit_SoldOut != null )
			{
				sprit_SoldOut.gameObject.SetActive( package.SoldOut );
			}
		}
		
		// Each kind sets the label text and a shop icon name. A kind that is not listed leaves the
		// label empty and the picture unchanged.
		switch( nameSepStrings[1] )
		{
		case "gradepics":
			productStr	= string.Format(TableData.GetStr("db_text_ui", "gradeup_picture"), "S");
			iconName	= "001";
			break;
		case "gradepica":
			productStr	= string.Format(TableData.GetStr("db_text_ui", "gradeup_picture"), "A");
			iconName	= "002";
			break;
		case "expcherry":
			productStr	= string.Format("{0} x 3,000", CherryUtil.GetCherryName(6) );
			iconName	= "003";
			break;
		case "foodcontract":
			productStr	= TableData.GetStr("db_text_ui", "gechild_shady_deals_food_contract");
			iconName	= "005";

			// In popup mode, two extra description labels are filled with the longer texts.
			if( popup )
			{
				// 팝업때는 정보가 좀더 나와야 해서 변경한다..
				{
					Transform desc = _go.transform.Find("Label_text_002");
					if( desc != null )
					{
						desc.GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", "gechild_shady_deals_food_popup");
					}
				}
				{
					Transform desc2 = _go.transform.Find("Label_text_003");
					if( desc2 != null )
					{
						desc2.GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", "gechild_shady_deals_food_popup2");
					}
				}
			}


			break;
		case "piccontract":
			productStr	= TableData.GetStr("db_text_ui", "gechild_shady_deals_picture_contract");
			iconName	= "006";

			if( popup )
			{
				// 팝업때는 정보가 좀더 나와야 해서 변경한다..
				{
					Transform desc = _go.transform.Find("Label_text_002");
					if( desc != null )
					{
						desc.GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", "gechild_shady_deals_picture_popup");
					}
				}
				{
					Transform desc2 = _go.transform.Find("Label_text_003");
					if( desc2 != null )
					{
						desc2.GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", "gechild_shady_deals_picture_popup2");
					}
				}
			}
			break;
		case "skin":
			// A skin needs at least four tokens. Otherwise productStr stays empty and no picture
			// is set.
			if( nameSepStrings.Length > 3 )
			{
				// The skin picture is drawn straight into txur_pack, so iconName is cleared to
				// stop SetRandomShopPicture from overwriting it further down.
				string productKey = TableData.MakeKey(nameSepStrings[2], nameSepStrings[3]);
				productStr	= TableData.GetStr("db_hero_skin", productKey, "text");
				iconName	= string.Empty;
				// Convert.ToInt32 throws a FormatException if the skin token is not numeric.
				Util.SetHeroSkinPicture(txur_pack, System.Convert.ToInt32(nameSepStrings[3]), string.Format("heropic{0}", Util.GetThreeFiguresNoStr(nameSepStrings[2])), UIDrawCall.Clipping.None );
				// Two models are spawned: hero_sample_002 gets the skin number and hero_sample_001
				// gets 0. Each model is placed one layer above its parent. Deactive destroys them.
				if( popup )	// 팝업때는 3D모델을 보여줌..
				{
					Transform sample_002 = _go.transform.Find("hero_sample_002");
					if( sample_002 != null )
					{
						GameObject pParent	= sample_002.gameObject;
						GameObject pClone	= Pj1._gameMgr.PopHeroModelFromHeroPersonCode( pParent, nameSepStrings[2], System.Convert.ToInt32(nameSepStrings[3]), false, false, false );
						UiUtil.SetUiLayer(pClone.transform, pParent.layer+1);
					}
					Transform sample_001 = _go.transform.Find("hero_sample_001");
					if( sample_001 != null )
					{
						GameObject pParent	= sample_001.gameObject;
						GameObject pClone	= Pj1._gameMgr.PopHeroModelFromHeroPersonCode( pParent, nameSepStrings[2], 0, false, false, false );
						UiUtil.SetUiLayer(pClone.transform, pParent.layer+1);
					}

				}
				else		// 이벤트 페이지에서는 2D모델을 보여줌.. 
				{
					{	// 스킨L 아이콘 보이기
						Transform sprit_Skin = _go.transform.Find("sprit_Skin");
						if( sprit_Skin != null )
						{
							sprit_Skin.gameObject.SetActive(true);
						}
					}
				}
			}
			break;
		}
		// The label and price are written on every path that gets past the token check. The
		// picture changes only when a kind set an icon name.
		lbl_product.text = productStr;
		if( iconName != string.Empty )
		{
			Util.SetRandomShopPicture(txur_pack, iconName);
		}
		if( lbl_price != null )
		{
			lbl_price.text = package.Price;
		}
	}
}
