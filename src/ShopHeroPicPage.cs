/*
 * A shop page where the player draws hero pictures in three kinds: a free one on a cooldown, one
 * paid in silver, and one paid in gold with 20% off while a timed window runs. Activate builds the
 * UI when needed and fills in prices, cooldown and discount. OnGameEvent refreshes those timers on
 * every second-pass event and handles the server's purchase reply. A purchase goes BuyHeroPic,
 * then the confirm box, then OnMsgBoxHandler, then RequestBuyHeroPic, then RecieveBuyHeroPic, then
 * OpenFxStart, then Complete after a delayed callback. _selectPic and resultPic carry the purchase
 * between these steps.
 */
using System;
using System.Xml;
using UnityEngine;

public class ShopHeroPicPage : BasePage
{
	/// <summary>
	/// Invaild is the value before any selection, and Max is never chosen on this page. OpenFxStart
	/// turns the chosen kind's number into the pack sprite name: Free=1 gives img_pic1, and High=3
	/// gives img_pic3.
	/// </summary>
	public enum PicType
	{		
		Invaild,
		Free,
		Normal,
		High,
		Max,
	}

	#region CodeAttribute
	private GameObject		_shopHeroPicPageGo = null;
	/// <summary>
	/// Set in BuyHeroPic and read later by RequestBuyHeroPic, RecieveBuyHeroPic and OpenFxStart.
	/// Those steps rely on it still naming the kind being bought.
	/// </summary>
	private PicType			_selectPic = PicType.Invaild;

	private GameObject		_btnItemOn	= null;
	private GameObject		_btnItemOff	= null;

	private Balloon			_balloon			= null;
	private GameObject		_freePicture		= null;
	private GameObject		_normalPicture		= null;
	private GameObject		_highPicture		= null;
	private GameObject		_backSprite			= null;
	private SkeletonAnimation	_picSkeletion		= null;

	/// <summary>
	/// Length of the NPC clip now playing. Update counts _picAnimationTimer up to it, then picks
	/// the next clip.
	/// </summary>
	private float			_picAnimationTime	= 0;
	private float			_picAnimationTimer	= 0;
	#endregion

	#region Page

	public override string GetPageName() { 
		return "ShopHeroPicPage";
	}

	public override void Init()
	{
		base.Init();

		// The page object is created hidden and shown only at the end of Activate, after its
		// labels are filled.
		_shopHeroPicPageGo	= Util.AddUiPage(14, "UiPage/UI_Shop_Picture", true, true, true, true);
		_shopHeroPicPageGo.SetActive(false);

		Transform pageTr = _shopHeroPicPageGo.transform;

		_btnItemOn			= pageTr.FindChild("Anchor/Tab_Bn/Bn_Picture_On").gameObject;
		_btnItemOff			= pageTr.FindChild("Anchor/Tab_Bn/Bn_Picture_Off").gameObject;

		_balloon			= pageTr.FindChild("Anchor/NPC/NPC_Talk").GetComponent<Balloon>();
		_freePicture		= pageTr.FindChild("Anchor/FreePicture").gameObject;
		_normalPicture		= pageTr.FindChild("Anchor/NormalPicture").gameObject;
		_highPicture		= pageTr.FindChild("Anchor/HighPicture").gameObject;
		_backSprite			= pageTr.FindChild("Anchor/Frame/Sprite_Bg").gameObject;
		_picSkeletion		= pageTr.FindChild("Anchor/NPC/NPC_puzzle").GetComponent<SkeletonAnimation>();
		// Starts with the standard idle clip's length, so the first clip choice in Update happens
		// after one full loop.
		_picAnimationTime	= Ani.GetDur(_picSkeletion, "puzzle_standard", 0);

		NGUITools.SetLayer(pageTr.FindChild("Anchor/NPC").gameObject, _shopHeroPicPageGo.layer+1);
	}

	public override void Uninit()
	{	
		// Deactivate ends by calling Uninit, which destroys the page object. Activate calls Init
		// again whenever _isInit is false, so each visit rebuilds the UI.
		if (!_isInit)
			return;
		
		base.Uninit();
		
		_balloon = null;

		UnityEngine.Object.Destroy(_shopHeroPicPageGo);
		_shopHeroPicPageGo = null;	
	}

	public override void Activate()
	{
		if (!_isInit)
			Init();

		base.Activate();

		#region Set Label
		// 총 비용
		_shopHeroPicPageGo.transform.Find("Anchor/NormalPicture/Bn_Get_NormalPic/Label").GetComponent<UILabel>().text
			= Util.GetComma(GameData._pictureData.cost_silver);

		// This full gold price is replaced by the discounted one when SetDiscount finds the
		// discount window open.
		_shopHeroPicPageGo.transform.Find("Anchor/HighPicture/Bn_Get_HighPic/Label").GetComponent<UILabel>().text
			= Util.GetComma(GameData._pictureData.cost_gold);

		// 무료 교환권
		FreePictureCooltime();

		// 할인
		SetDiscount(20, Util.GetRemainingTimeSpan((long)GameData._pictureData.lastBuyGoldTime));	
		#endregion

		_shopHeroPicPageGo.SetActive(true);

		CommonUi._topUiOfCampPage	.Active(_shopHeroPicPageGo.layer, TextMacro.TextUI.Text_그림상점);

		// 말풍 선택
		int speachRand = UnityEngine.Random.Range(1, 4);
		// Random.Range with int bounds excludes the upper bound, so one of picture_enter_1 to
		// picture_enter_3 is spoken.
		string speachStr = TableData.GetStr("db_npc", string.Format("picture_enter_{0}", speachRand));
		_balloon.SetSpeach(speachStr);

		// 그림 액티브
		ActivePic();

		// Misson
		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.PICTURE);

		Pj1._soundMgr.AddSound("mlv_yes_woman_1_ver1", false);
	}

	public override void Deactivate()
	{
		base.Deactivate();

		_shopHeroPicPageGo					.SetActive(false);
		CommonUi._topUiOfCampPage			.Deactive();
		CommonUi._basicMsgBox				.Deactivate();
		if (null != fxGo)
			GameObject.Destroy(fxGo);
		// fxGo is cleared even if it was already null, so no later handler touches a destroyed
		// effect.
		fxGo = null;

		// RecieveBuyHeroPic clears AvailableEsc while the draw effect plays. It is restored both
		// here and in Complete.
		AvailableEsc = true;
		Pj1._dailyQuestMgr.GetDailyQuestUi().Activate(DailyQuestUi.DQUITYPE.CAMP);

		Uninit();
	}


	public override void Update()
	{
		if(IsActive())
		{
			base.Update();
		}
		
		// 애니메이션
		_picAnimationTimer+=Time.deltaTime;
		// Each time the current clip's duration has passed, a roll of 0 to 99 picks the next clip.
		// Rolls 81 to 99 (19 in 100) play the alternate clip once, and the rest loop the standard
		// clip. The timer then waits for the chosen clip's duration. This runs whether or not the
		// page is active.
		if(_picAnimationTimer>=_picAnimationTime)
		{
			_picAnimationTimer=0.0f;
			int anirandom=UnityEngine.Random.Range(0,100);	
			if(anirandom>80)
			{
				Ani.Play(_picSkeletion, "puzzle_standard2");
				_picAnimationTime=Ani.GetDur(_picSkeletion, "puzzle_standard2");
			}
			else
			{
				Ani.PlayLoop(_picSkeletion, "puzzle_standard");
				_picAnimationTime=Ani.GetDur(_picSkeletion, "puzzle_standard");
			}
		}
	}
	
	public override bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		switch (gameEvent)
		{
		// Every second-pass tick refreshes the free cooldown and the discount badge. If the gold
		// picture is selected and a message box is open, the box's discount is refreshed too.
		case Pj1.GameEvent.AnimationTimeSecPass :
			FreePictureCooltime();
			// SetDiscount reads the picture panels directly, so it is guarded by the page object
			// that Uninit sets to null. FreePictureCooltime has its own guard.
			if (_shopHeroPicPageGo != null) {
				SetDiscount(20, Util.GetRemainingTimeSpan((long)GameData._pictureData.lastBuyGoldTime));
			}
			if (CommonUi._basicMsgBox.IsActive() && _selectPic==PicType.High) {
				CommonUi._basicMsgBox.SetDiscount(20, Util.GetRemainingTimeSpan((long)GameData._pictureData.lastBuyGoldTime));
			}			
			return true;
		case Pj1.GameEvent.ShopHeroPicOutput :
			RecieveBuyHeroPic(eventData as System.Xml.XmlDocument);
			return true;
		case Pj1.GameEvent.ServerTimeInfoOutput :
			if(IsActive()) {
				FreePictureCooltime();
			}
			return true;
		}
		// Events not listed above are reported as not handled.
		return false;
	}

	public override void OnClick(GameObject uiObj)
	{
		if(!IsActive())
			return;

		switch(uiObj.name)
		{
		// Close is refused while AvailableEsc is false, which is the case during the draw effect.
		case "Bn_Close" : 
			if (AvailableEsc)
				Close(); 
			break;
		case "Bn_Get_HighPic" : 
			BuyHeroPic(PicType.High); 
			break;
		case "Bn_Get_NormalPic" : 
			BuyHeroPic(PicType.Normal); 
			break;
		case "Bn_Get_FreePic" :
			BuyHeroPic(PicType.Free); 
			break;
			
		// The two tab buttons switch between the picture view and an empty view.
		case "Bn_Picture_Off" : 
			ActivePic(); 
			break;
		case "Bn_Quest_Off" :
			ActiveNone();
			break;
		case "Bn_Help":
			CommonUi._basicMsgBox.AtiveHelp(BasicMsgBox.Page.그림상점);
			break;
		}
	}
	#endregion

	#region Active UI
	void ActiveNone() {
		_btnItemOn					.SetActive(false);
		_btnItemOff					.SetActive(true);
		_freePicture				.SetActive(false);
		_normalPicture				.SetActive(false);
		_highPicture				.SetActive(false);
		_backSprite					.SetActive(false);
	}

	void ActivePic() {
		_btnItemOn					.SetActive(true);
		_btnItemOff					.SetActive(false);
		_freePicture				.SetActive(true);
		_normalPicture				.SetActive(true);
		_highPicture				.SetActive(true);		
		_backSprite					.SetActive(true);

	}
	#endregion

	#region Send
	/// <summary>
	/// Shows the Discount badge only while sp is positive. The badge holds the rate and the time
	/// left as mm:ss (hours are not shown), and the gold price label is rewritten with integer
	/// math. Example: cost_gold 300 at rate 20 gives 300*80/100 = 240. With no time left, the full
	/// price is restored.
	/// </summary>
	private void SetDiscount(int discountRate, TimeSpan sp)
	{
		Transform discountUiTr	= _highPicture.transform.Find("Discount");	
		UILabel priceLabel		= _highPicture.transform.Find("Bn_Get_HighPic/Label").GetComponent<UILabel>();
		
		discountUiTr.gameObject.SetActive(sp.TotalSeconds>0);
		if (sp.TotalSeconds>0) {
			string discountText	= string.Format("{0}%", discountRate);
			string remainText	= string.Format("{0:00}:{1:00}", sp.Minutes, sp.Seconds);
			
			discountUiTr	.Find("Label_Msg") .GetComponent<UILabel>().text = discountText;
			discountUiTr	.Find("Label_Time").GetComponent<UILabel>().text = remainText;
			
			priceLabel		.text	= Util.GetComma(GameData._pictureData.cost_gold*(100-discountRate)/100);
		}
		else {
			priceLabel		.text	= Util.GetComma(GameData._pictureData.cost_gold);
		}
	}


	/// <summary>
	/// First checks whether the player can afford the price. Free always passes, and silver is
	/// compared with cost_silver. Gold is compared with 80% of cost_gold, truncated, while the
	/// discount window runs, otherwise with the full price.
	/// </summary>
	void BuyHeroPic(PicType buyType)
	{
		bool buyOk = false;
		if (buyType==PicType.Free) {
			buyOk			= true;
		}
		else if (buyType==PicType.Normal) {
			buyOk			= GameData._userData._silver >= GameData._pictureData.cost_silver;
		}
		else if (buyType==PicType.High) {
			if (Util.GetRemainingTimeSpan((long)GameData._pictureData.lastBuyGoldTime).TotalSeconds>0) {
				// Example: cost_gold 250 gives (int)(200.0f) = 200.
				int price	= (int)(GameData._pictureData.cost_gold*0.8f);
				buyOk		= GameData._userData._gold >= price;
			}
			else {
				buyOk		= GameData._userData._gold >= GameData._pictureData.cost_gold;
			}
		}

		// The key string passed to the box ("Picture_Buy" here) comes back as data2 in
		// OnMsgBoxHandler and picks the follow-up action.
		if (buyOk) {
			_selectPic		= buyType;

			string		msgKindMsg	= string.Empty;
			GameObject	msgPicObj	= null;
			BasicMsgBox.Icon	msgCostKind	= BasicMsgBox.Icon.None;
			string		msgCost		= null;
			int			msgID		= 0;
 
			if (buyType==PicType.Free) {
				msgID				= 37;
				msgPicObj			= _shopHeroPicPageGo.transform.Find("Anchor/FreePicture/PictureItem").gameObject;
			}
			else if (buyType==PicType.Normal) {
				msgID				= 38;
				msgPicObj			= _shopHeroPicPageGo.transform.Find("Anchor/NormalPicture/PictureItem").gameObject;
				msgCostKind			= BasicMsgBox.Icon.Silver;
				msgCost				= GameData._pictureData.cost_silver.ToString();
			}
			else if (buyType==PicType.High) {
				msgID				= 39;
				msgPicObj			= _shopHeroPicPageGo.transform.Find("Anchor/HighPicture/PictureItem").gameObject;
				msgCostKind			= BasicMsgBox.Icon.Gold;
				if (Util.GetRemainingTimeSpan((long)GameData._pictureData.lastBuyGoldTime).TotalSeconds>0) {
					msgCost			= (GameData._pictureData.cost_gold*0.8f).ToString();
				}
				else {
					msgCost			= GameData._pictureData.cost_gold.ToString();
				}
			}
			else {
				Util.Assert(false, msgKindMsg);
			}

			// MsgBox
			CommonUi._basicMsgBox		.Activate(OnMsgBoxHandler, msgID, null, null, "Picture_Buy", msgCostKind, msgCost);
		}
		else {
			// When funds are short, the box's key sends confirmation to the matching ShopCashPage
			// tab. Free never reaches this branch.
			if (buyType==PicType.Normal) {
				CommonUi._basicMsgBox		.Activate(OnMsgBoxHandler, 35, null, null, "Silver_Buy", BasicMsgBox.Icon.Silver, GameData._pictureData.cost_silver.ToString());
			}
			else if (buyType==PicType.High) {
				CommonUi._basicMsgBox		.Activate(OnMsgBoxHandler, 36, null, null, "Gold_Buy",   BasicMsgBox.Icon.Gold,   GameData._pictureData.cost_gold.ToString());
			}
		}
	}

	/// <summary>
	/// Runs after the player confirms. Before sending the "heropic2_buy" request with the kind and
	/// price, it recomputes the price and checks funds again, because the discount window or
	/// balance can change while the box is open. The reply arrives later as a ShopHeroPicOutput
	/// event.
	/// </summary>
	private void RequestBuyHeroPic()
	{
		bool isOk		= false;
		// The price stays 0 for the free picture.
		int  price		= 0;

		if (_selectPic==PicType.Normal) {
			price		= GameData._pictureData.cost_silver;
		}
		else if (_selectPic==PicType.High) {
			price		= GameData._pictureData.cost_gold;
			if (Util.GetRemainingTimeSpan((long)GameData._pictureData.lastBuyGoldTime).TotalSeconds>0) {
				price	= (int)(price*0.8f);
			}
		}

		// 재화 확인
		if (_selectPic==PicType.Free) {
			isOk		= true;
		}
		else if (_selectPic==PicType.Normal) {
			isOk		= GameData._userData._silver >= price;
		}
		else if (_selectPic==PicType.High) {
			isOk		= GameData._userData._gold >= price;
		}

		// Send reqeust buy picture
		if (isOk) {
			Pj1			.RequestWww("heropic2_buy", Protocol.ShopHeroPic.MakeInput(_selectPic, price), true);
		}
		else {
			if (_selectPic==PicType.Normal) {
				// Unlike the boxes BuyHeroPic opens, these carry no cost icon or amount.
				CommonUi._basicMsgBox		.Activate(OnMsgBoxHandler, 35, null, (object)null, "Silver_Buy", BasicMsgBox.Icon.None);
			}
			else if (_selectPic==PicType.High) {
				CommonUi._basicMsgBox		.Activate(OnMsgBoxHandler, 36, null, (object)null, "Gold_Buy",   BasicMsgBox.Icon.None);
			}
		}
	}
	#endregion

	#region Receive
	/// <summary>
	/// Handles only a "success" result. Any other result string leaves all state and UI unchanged.
	/// </summary>
	private void RecieveBuyHeroPic(System.Xml.XmlDocument outputDoc) {
		XmlNode rootNode	= outputDoc.DocumentElement;
		string  result		= rootNode["result"].FirstChild.Value;

		// Success
		if (result == "success") {
			#region Receive User Info
			// Each child of <user> updates cached state. timepic restarts the free cooldown and
			// swaps the free button for the cooldown button, goldpic restarts the discount window,
			// and silver and gold overwrite the balances. Any other name hits the assertion.
			XmlNodeList userNodeList = rootNode["user"].ChildNodes;
			foreach(XmlNode userInfoNode in userNodeList)
			{
				switch(userInfoNode.Name)
				{
				case "timepic":
					string nextTime		= userInfoNode.Attributes["next_time"].Value;
					string interval		= userInfoNode.Attributes["interval"].Value;

					GameData._pictureData.next_time = System.Convert.ToDouble(nextTime);
					GameData._pictureData.interval	= System.Convert.ToInt32(interval);
					_shopHeroPicPageGo.transform.Find("Anchor/FreePicture/Bn_Cooltime"		).gameObject.SetActive(true);
					_shopHeroPicPageGo.transform.Find("Anchor/FreePicture/Bn_Get_FreePic"	).gameObject.SetActive(false);
					break;
				case "goldpic":
					string lastBuyGoldTime		= userInfoNode.Attributes["last_buy_time"].Value;
					string buyGoldTimeInterval	= userInfoNode.Attributes["interval"].Value;
					GameData._pictureData.lastBuyGoldTime			= System.Convert.ToDouble(lastBuyGoldTime);
					GameData._pictureData.buyGoldTimeInterval		= System.Convert.ToInt32(buyGoldTimeInterval);
					break;
				case "silver":
					GameData._userData._silver	= System.Convert.ToInt32(userInfoNode.InnerText);
					break;
				case "gold":
					GameData._userData._gold	= System.Convert.ToInt32(userInfoNode.InnerText);
					break;
				default:
					Util.Assert(false, string.Empty);
					break;
				}
				// The top bar's currency display is refreshed after every child, not only after
				// silver or gold.
				CommonUi._topUiOfCampPage.UpdateCash(null, null, null);
			}
			#endregion
			#region Receive Buy Picture Info
			// Only the first child of <heropic_buy> is read, so each reply adds one picture.
			XmlNode pictureNode	= rootNode["heropic_buy"].FirstChild;

			string id			= pictureNode.Attributes["id"].Value;
			string code			= pictureNode.Attributes["hero_code"].Value;
			
			PictureData.HeroPic buyHeroPic	= new PictureData.HeroPic();
			buyHeroPic.id		= id;
			buyHeroPic.code		= code;
			buyHeroPic.canCall	= Protocol.PicList.CheckCall(System.Convert.ToUInt32(code));
			
			GameData._pictureData._heroPicList.Add(buyHeroPic);
			// OpenFxStart and Complete read resultPic, and Complete clears it.
			resultPic			= buyHeroPic;
			#endregion
			// Check Mission
			Pj1._dailyQuestMgr.SuccessQuest(DailyQuestMgr.QUESTYPE.PIC_DRAW);
			// The last digit of the hero code decides extra quest credit. A code ending in 4 or
			// more counts for both PIC_EPIC and PIC_GET, one ending in 3 only for PIC_GET, and
			// lower digits count only for PIC_DRAW.
			string moon3000Text	= code.ToString().Substring(code.ToString().Length-1);
			int moon3000		= System.Convert.ToInt32(moon3000Text);

			if (moon3000 >= 4) {
				Pj1._dailyQuestMgr.SuccessQuest(DailyQuestMgr.QUESTYPE.PIC_EPIC);
			}
			if (moon3000 >= 3) {
				Pj1._dailyQuestMgr.SuccessQuest(DailyQuestMgr.QUESTYPE.PIC_GET);
			}

			#region MsgBox
			//Print box
			GameObject		msgPicObj		= null;
			BasicMsgBox.Icon	msgCostKind		= BasicMsgBox.Icon.None;
			string			msgCost			= null;
			if (_selectPic==PicType.Free) {
				msgPicObj					= _shopHeroPicPageGo.transform.Find("Anchor/FreePicture/PictureItem")	.gameObject;
			}
			else if (_selectPic==PicType.Normal) {
				msgPicObj					= _shopHeroPicPageGo.transform.Find("Anchor/NormalPicture/PictureItem")	.gameObject;
				msgCostKind					= BasicMsgBox.Icon.Silver;
				msgCost						= GameData._pictureData.cost_silver.ToString();
			}
			else if (_selectPic==PicType.High) {
				msgPicObj					= _shopHeroPicPageGo.transform.Find("Anchor/HighPicture/PictureItem")	.gameObject;
				msgCostKind					= BasicMsgBox.Icon.Gold;
				msgCost						= (GameData._pictureData.cost_gold*0.8f).ToString();
			}
			else {
				Util.Assert(false, string.Empty);
			}
			
			// The prize shown in the result box is built from the new picture's id and hero code.
			CommonPrize msgPrize			= new CommonPrize();
			msgPrize.Type					= CommonPrize.CommonType.Etc;
			msgPrize.Param1					= System.Convert.ToInt32(id);
			msgPrize.Param2					= System.Convert.ToInt32(code);
			
			// Registered under "BuyPic" with a 3.6 second startDelay and started by FxCallbackPlay
			// below. Its event callback is Complete.
			FxCallBack callback				= new FxCallBack();
			callback.startDelay				= 3.6f;
			callback.EventCallBack			= Complete;
			Pj1._gameMgr.FxCallbackAdd		("BuyPic", callback);
			
			if (_selectPic==PicType.Free) {
				CommonUi._basicMsgBox		.ActiveResultConfirm	(OnMsgBoxHandler, 201, null, null, "Ok", null, msgPrize, msgCostKind, msgCost);
				// The result box opens with its result UI switched off, and Complete switches it
				// on once the effect is done.
				CommonUi._basicMsgBox		.SetActResultConfirmUI	(false);	
			}
			else {
				CommonUi._basicMsgBox		.ActiveResultConfirm	(OnMsgBoxHandler, 202, null, null, "Picture_Buy", null, msgPrize, msgCostKind, msgCost);
				CommonUi._basicMsgBox		.SetActResultConfirmUI	(false);	
			}


			// OpenFxStart needs resultPic, which is set above. Esc then stays blocked until
			// Complete.
			OpenFxStart					();
			AvailableEsc					= false;

			Pj1._soundMgr.AddSound("sfx_portrait_draw", false);
			Pj1._gameMgr.FxCallbackPlay	("BuyPic");

			#endregion
		}	
	}
	#endregion

	/// <summary>
	/// fxGo is the spawned opening effect. OnMsgBoxHandler and Deactivate destroy it.
	/// </summary>
	GameObject fxGo;
	PictureData.HeroPic resultPic = null;
	/// <summary>
	/// Creates the opening effect under the message box's confirm object, places it on that
	/// object's "Picture" child one layer above the box page, and fills its sprite and name fields
	/// from resultPic and _selectPic. The grade sprite index is zero-based, so hero grade 3 gives
	/// grade_2. The front touch panel stays on until Complete.
	/// </summary>
	private void OpenFxStart()
	{
		GameObject fxGoOri = ResourcesBundle.Load("Effect/Fx_HeroPicOpenUi") as GameObject;
		fxGo		= Util.AddChild(CommonUi._basicMsgBox.GetConfirmObject(), fxGoOri, true);

		fxGo.transform.localScale		= Vector3.one;
		fxGo.transform.position			= CommonUi._basicMsgBox.GetConfirmObject().transform.Find("Picture").position;

		UiUtil.SetUiLayer				(fxGo.transform, CommonUi._basicMsgBox.GetPageGo().layer+1);

		string	heroNameText			= TableData.GetStr("db_hero", resultPic.code, "name");
		string	heroBgSpriteName		= Util.GetHeropicBgSpriteName(resultPic.code);
		string heroPackSpriteName 	= string.Format("img_pic{0}", (int)_selectPic);
		string	heroClassSpriteName		= Util.GetHeroClassSpriteName(TableData.GetInt("db_hero", resultPic.code, "class"));
		string	heroGradeSpriteName		= string.Format("grade_{0}", Util.GetHeroGrade(resultPic.code)-1);
		string	heroThumbSpriteName		= string.Format("heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr(resultPic.code));

		Fx_HeroPicOpenUi openFx = fxGo.GetComponent<Fx_HeroPicOpenUi>();
		openFx._heroPackSpriteName	= heroPackSpriteName;
		openFx._heroName			= heroNameText;
		openFx._heroThumbSpriteName	= heroThumbSpriteName;
		openFx._heroClassSpriteName	= heroClassSpriteName;
		openFx._heroGradeSpriteName	= heroGradeSpriteName;
		openFx._heroPicBgSpriteName = heroBgSpriteName;

		fxGo.SetActive(true);
		MostFrontTouchPanelForSkip.On();
	}
	
	/// <summary>
	/// Runs from the delayed BuyPic callback. It fills the result box with a Pic_Fixed prize for
	/// the drawn picture and shows the result UI, then clears resultPic and the callback and
	/// restores Esc and the touch panel.
	/// </summary>
	private void Complete()
	{
		CommonPrize prize			= new CommonPrize();
		prize.Type					= CommonPrize.CommonType.Pic_Fixed;
		prize.Param1					= System.Convert.ToInt32(resultPic.id);
		prize.Param2					= System.Convert.ToInt32(resultPic.code);
		CommonUi._basicMsgBox.SetResultConfirmDesc(prize);
		CommonUi._basicMsgBox.SetActResultConfirmUI(true);
		resultPic					= null;

		Pj1._gameMgr.FxCallbackClear("BuyPic", false);
		AvailableEsc				= true;

		MostFrontTouchPanelForSkip.Off();
	}




	/// <summary>
	/// Returns early when the page object does not exist, because Uninit destroys it between
	/// visits.
	/// </summary>
	private void FreePictureCooltime()
	{
		if(_shopHeroPicPageGo==null) {
			return;
		}

		System.DateTime freePicTime = Util.GetDateTime((long)GameData._pictureData.next_time);
		TimeSpan		sp			= freePicTime-Util.GetDateTimeNow();
		// Truncated to whole seconds, so less than one second left counts as 0 and the free
		// picture is already shown as available.
		int diffTime				= (int)sp.TotalSeconds;

		if(diffTime>0) 
		{
			// Example: 1 h 2 min 5 s left shows 01:02:05. Days are not shown.
			string time = string.Format("{0:00}:{1:00}:{2:00}", sp.Hours, sp.Minutes, sp.Seconds);
			_shopHeroPicPageGo.transform.Find("Anchor/FreePicture/Bn_Cooltime/Label").GetComponent<UILabel>().text = time;
			_shopHeroPicPageGo.transform.Find("Anchor/FreePicture/Bn_Cooltime"		).gameObject.SetActive(true);
			_shopHeroPicPageGo.transform.Find("Anchor/FreePicture/Bn_Get_FreePic"	).gameObject.SetActive(false);				
		}
		else 
		{
			_shopHeroPicPageGo.transform.Find("Anchor/FreePicture/Bn_Cooltime"		).gameObject.SetActive(false);
			_shopHeroPicPageGo.transform.Find("Anchor/FreePicture/Bn_Get_FreePic"	).gameObject.SetActive(true);
		}
	}
	
	public override void Close()
	{
		SetNextPage("CampMainPage");
	}

	/// <summary>
	/// Handles every box this page opens, and any button press first destroys the opening effect.
	/// Only Button02 acts. "Picture_Buy" sends the request, and "Silver_Buy" or "Gold_Buy" opens
	/// ShopCashPage on the matching tab, makes it the current page and records this page object as
	/// PreviousPage. The paid result box also uses "Picture_Buy", so confirming it requests another
	/// draw of the same kind. The free result box's "Ok" key matches nothing here.
	/// </summary>
	private void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
	{	
		// Destroy effect
		if(fxGo!=null) {
			GameObject.Destroy(fxGo);
		}
		fxGo = null;

		if(BasicMsgBox.Button.Button02==btn) {
			string KeyResult	= data2 as string;
			
			if (KeyResult=="Picture_Buy") {
				// Buy Hero Pic
				RequestBuyHeroPic();
			}
			else if (KeyResult=="Silver_Buy") {
				ShopCashPage shopCash		= Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
				shopCash					._tabPage = ShopCashPage.Tab.Silver;
				shopCash					.Activate();
				Pj1._gameMgr._stageMgr._curStage._curPage = shopCash;
				UiUtil.PreviousPage		= this._shopHeroPicPageGo;
			}
			else if (KeyResult=="Gold_Buy") {
				ShopCashPage shopCash		= Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
				shopCash					._tabPage = ShopCashPage.Tab.Gold;
				shopCash					.Activate();
				Pj1._gameMgr._stageMgr._curStage._curPage = shopCash;
				UiUtil.PreviousPage		= this._shopHeroPicPageGo;
			}
		}
	}
}
