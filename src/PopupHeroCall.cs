/*
 * Runs the hero-summon popup: it shows a confirm box for one hero picture, sends the summon
 * request to the server, and plays the reveal effects when the reply comes back. Active(id) loads
 * the picture, opens a confirm box with a "Call" button and prepares a hidden hero model. Pressing
 * Call goes through OnMsgBoxHandler to RequestHeroCall. The reply reaches RecieveHeroCall through
 * OnGameEvent. On success a result box opens and four timed callbacks reveal the hero. Closing
 * that box with "Ok" tears down the effect objects and calls back into the owning PicturePage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
// using Holoville.HOTween;
// using Holoville.HOTween.Core;
// using Holoville.HOTween.Plugins;
using System.Xml;
// using UI;


public class PopupHeroCall
{
	/// <summary>
	/// Set only between Active and Deactive; OnGameEvent and OnClick check it, so server replies
	/// and button clicks are ignored while the popup is closed.
	/// </summary>
	bool _isActive;
	GameObject _pageGo;
	GameObject _heroGo;
	
	PicturePage _picturePage;
	PictureData.HeroPic pic;
	GameObject callGo;
	GameObject fxGo, fxBgGo;
	
	public void Init(GameObject pageGo, PicturePage picturePage)
	{
		_pageGo = pageGo;
		_pageGo.SetActive(false);
		// Lifts the page two layers above its prefab layer; the hero model is later placed one
		// layer above this page layer.
		NGUITools.SetLayer(_pageGo, _pageGo.layer + 2);
		_picturePage = picturePage;
	}
	
	public void Uninit()
	{
		_picturePage = null;
	    pic = null;
        UnityEngine.Object.Destroy(_heroGo);
        _heroGo = null;
        _pageGo = null;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	public void Active(int id)
	{
		_isActive = true;
		
		pic = GameData._pictureData.GetHeroPic(id);
		CommonUi._basicMsgBox.ActiveBasicConfirm(OnMsgBoxHandler, (int)Pj1.Text.영웅소환Pop, 
			new string[1]{TableData.GetStr("db_hero", pic.code, TableData.DB_HeroFormat.name)}, null, "Call", null,
			new CommonPrize {Type = CommonPrize.CommonType.Pic_Fixed, Param1 = Convert.ToInt32(pic.code)});
        GameObject picObj = _pageGo.transform.Find("Herocall/Picture").gameObject;
        UiUtil.SetPictureUI(picObj, Convert.ToInt32(pic.code));
        // The hero model is built under Herocall/Hero and named "Hero" so that AppearHero can find
        // it by the path "Hero/Hero". It starts hidden and is only shown during the reveal.
        _heroGo = Pj1._gameMgr.PopHeroModel(_pageGo.transform.Find("Herocall/Hero").gameObject, pic.code, 0, false, false, false, false);
		_heroGo.transform.localPosition = Vector3.zero;
		_heroGo.transform.localScale = new Vector3(300, 300, 1);
		_heroGo.layer = _pageGo.layer + 1;
		_heroGo.name = "Hero";
		_heroGo.SetActive(false);
	}
	
	
	public void Deactive()
	{
		_isActive = false;
        UnityEngine.Object.Destroy(_heroGo);
        _heroGo = null;
		// Closing the popup by any path clears the picture data's new flag.
		GameData._pictureData.SetNew(false);
	}
	
	
	public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData)
	{	
		if (!IsActive()) return false;
		switch (gameEvent)
		{
		case Pj1.GameEvent.HeroPicUseOutput: 
			RecieveHeroCall(eventData as XmlDocument);
			return true;
		}
		return false;
	}

	

    public void OnClick(GameObject uiObj)
    {
        if (!IsActive()) return;
        switch (uiObj.name)
        {
		case "Bn_Ok":
			Deactive();		// 완료
			_picturePage.CompleteHandler();		    
			break;
        }
    }
    
	void RequestHeroCall(string id)
    {
		// Top camp UI clicks stay off until the result box closes with "Ok", or until a failed
		// reply turns them back on.
		CommonUi._topUiOfCampPage.OnClickEvent = false;
        // Camp top-bar clicks are turned off just before sending. The reply comes back as the
        // HeroPicUseOutput game event.
        Pj1.RequestWww("heropic2_use", Protocol.HeroPicUse.MakeInput(id));
    }
	
    void RecieveHeroCall(XmlDocument outputDoc)
	{
        XmlNode root = outputDoc.DocumentElement;
        Util.Assert(root.Attributes.GetNamedItem("type").Value == "heropic2_use_output", string.Empty);
        
		// Any result text other than "success" is treated as failure: the popup closes and camp
		// clicks are turned back on.
		string result = root["result"].FirstChild.Value;
		if (result == "success")
		{
			XmlNode hero = root["hero"];
			int heroId = Convert.ToInt32(hero.Attributes["id"].Value);
			int heroCode = Convert.ToInt32(hero.Attributes["code"].Value);
			int level = Convert.ToInt32(hero.Attributes["level"].Value);
			int grade = Util.GetHeroGrade(heroCode);
			string heroName = TableData.GetStr("db_hero", heroCode.ToString(), TableData.DB_HeroFormat.name);
			string popText = TableData.GetStr("db_popupString", ((int)Pj1.Text.대장간가챠).ToString(), TableData.DB_PopupStringFormat.text);
			
			CommonUi._basicMsgBox.ActiveResultConfirm(OnMsgBoxHandler, (int)Pj1.Text.대장간가챠, new string[1] {heroName}, "Ok", null, null, 
				new CommonPrize {Type = CommonPrize.CommonType.Hero, Param1 = heroCode});
			CommonUi._basicMsgBox.SetActResultConfirmUI(false);
			
			// callGo is built from the Herocall object and attached to the result box's confirm
			// object, then moved onto its Picture slot. The hidden hero model travels with it.
			callGo = Util.AddChild(CommonUi._basicMsgBox.GetConfirmObject(), _pageGo.transform.Find("Herocall").gameObject, true);
			callGo.transform.localScale = Vector3.one;
			callGo.transform.position = CommonUi._basicMsgBox.GetConfirmObject().transform.Find("Picture").position;
			
		    // The four steps go to FxCallbackPlay under the "HeroCall" key in this order: start
		    // effect, show hero, back effect, finish. Complete clears the same key.
		    List<FxCallBack> callbacks = new List<FxCallBack>();
		    FxCallBack[] callback = new FxCallBack[]{
		    	new FxCallBack {length = 0.2f, EventCallBack = CallFxStart}, 
				new FxCallBack {startDelay = 1.7f, EventCallBack = AppearHero}, 
				new FxCallBack {startDelay = 0.2f, EventCallBack = AppearHeroFx}, 
		        new FxCallBack {startDelay = 1f, EventCallBack = Complete}
		    };        
		    foreach (var cb in callback)
		    {
		        callbacks.Add(cb);
		    }
		    Pj1._gameMgr.FxCallbackPlay("HeroCall", callbacks);
			Pj1._soundMgr.AddSound("sfx_hero_recall", false);
		}
		else
		{
			Deactive();
			CommonUi._topUiOfCampPage.OnClickEvent = true;
		}
	}
	
	/// <summary>
	/// One handler serves both boxes. data1 "Ok" is the result box's button label, and data2 "Call"
	/// is the confirm box's. A plain close always deactivates the popup, but only the result box's
	/// "Ok" runs cleanup and returns control to the PicturePage.
	/// </summary>
	void OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
	{
		if(btn == BasicMsgBox.Button.ButtonClosed)
		{
			Deactive();

			string flag1 = data1 as string;
			if(flag1 == "Ok")
			{
				_picturePage.CompleteHandler();	
				
				// The background effect is a child of callGo, yet it is destroyed first, and both
				// references are cleared so a later summon starts fresh.
				if(fxBgGo != null) GameObject.Destroy(fxBgGo);
				fxBgGo = null;
				if(callGo != null) GameObject.Destroy(callGo);
				callGo = null;
				
				CommonUi._topUiOfCampPage.OnClickEvent = true;
			}
			return;
		}
		
		if(btn == BasicMsgBox.Button.Button02)
		{
			string flag1 = data2 as string;
			if(flag1 == "Call")
			{
				RequestHeroCall(pic.id);
			}
			return;
		}
	}

	void CallFxStart()
	{
		// The effect is placed on the result box's Picture slot two layers above the message box
		// page. The top touch panel is switched on here and switched off again in Complete.
		GameObject fx = ResourcesBundle.Load("Effect/Fx_HeroSummons") as GameObject;
		fxGo = Util.CreateGameObject(fx, null, false);
		fxGo.transform.localScale = Vector3.one;
		fxGo.transform.position = CommonUi._basicMsgBox.GetConfirmObject().transform.Find("Picture").position;		
		UiUtil.SetUiLayer(fxGo.transform, CommonUi._basicMsgBox.GetPageGo().layer + 2);
		Pj1._soundMgr.AddSound("evm_satisfied", false);
		MostFrontTouchPanelForSkip.On();
	}
	
	void AppearHero()
	{
		CommonUi._basicMsgBox.SetResultConfirmDesc(new CommonPrize {Type = CommonPrize.CommonType.Hero, 
			Param1 = Convert.ToInt32(pic.code)});
		
		// 획득한 영웅 segment parent 및 layer 설정(fx에는 가려지지 않음)
		NGUITools.SetLayer(callGo.transform.Find("Hero/Hero").gameObject, 
			CommonUi._basicMsgBox.GetPageGo().layer + 1);
		// The model is set one layer above the message box page, below the summon effect's layer,
		// so the effect does not cover the hero.
		callGo.transform.Find("Hero/Hero").gameObject.SetActive(true);
		Ani.Play(callGo.transform.Find("Hero/Hero").GetComponent<SkeletonAnimation>(), "Win", "Idle", null);
		Util.AddCharacterSound("mlv_win", TableData.GetStr("db_hero", pic.code, TableData.DB_HeroFormat.character));
	}
	
	void AppearHeroFx()
	{
		GameObject fx = ResourcesBundle.Load("Effect/Fx_HeroBackEffect") as GameObject;
		// Parented to callGo, so it moves with the summoned hero and is destroyed with it.
		fxBgGo = Util.AddChild(callGo, fx, true);
		fxBgGo.transform.localScale = Vector3.one;
		fxBgGo.transform.position = CommonUi._basicMsgBox.GetConfirmObject().transform.Find("Picture").position;	
	}
	
	void Complete()
	{
		// Restores the result box buttons that RecieveHeroCall hid, so the player can only close
		// the box after the reveal finishes.
		CommonUi._basicMsgBox.SetActResultConfirmUI(true);
		
		GameObject.Destroy(fxGo);
		fxGo = null;
		Pj1._gameMgr.FxCallbackClear("HeroCall", false);		
		MostFrontTouchPanelForSkip.Off();
	}

}
