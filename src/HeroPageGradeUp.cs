/*
 * Drives a hero grade-up page. The player fills up to three material slots with pictures, and the
 * class totals their exp and silver cost, previews the resulting grade and stats, then sends a
 * "pic_consume" request and applies the server's answer. Init registers OnClick and OnGameEvent
 * with the game manager, Active opens the page for the hero that HeroPage returns, and Uninit
 * unregisters them. A change to the selection flows through SelectedPictures into
 * SelectPictureView (slot sprites, _totalExp, _costSilver), then GradeExpView (gauge,
 * _resultGrade), then GradeStatsView (before/after stats). A PicConsumeOutput event ends in
 * RecieveGradeUP, which updates inventory, user and hero data and queues timed effect callbacks
 * under a "GradeUp_{n}" key.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class HeroPageGradeUp
{
    /// <summary>
    /// Multiplier on the exp of a hero picture whose person code differs from the target hero's. At
    /// 1, such a picture gives the same exp as a matching one.
    /// </summary>
    private const float _otherHeropicExpRate = 1f;

    private bool 			_isActive				= false;

    /// <summary>
    /// Silver and exp summed over the selected slots by SelectPictureView. Both are rebuilt from
    /// zero on each view refresh and reset by Deactive.
    /// </summary>
    private int				_costSilver				= 0;
    private int				_totalExp				= 0;
    /// <summary>
    /// Grade the preview lands on, compared with the last two digits of the hero code. GradeExpView
    /// sets it and caps it at 7; AddPicture and GradeStatsView read it.
    /// </summary>
    private int				_resultGrade			= 0;

    private HeroPage		_heroPage				= null;
    private GameObject 			_gradeUpPageGo			= null;
    private GameObject		_lockPageGo				= null;
    private PopupPictureScroll _popupPictureScroll	= null;

    /// <summary>
    /// Material pictures in slot order, at most three. Slot i of the page shows element i, so
    /// removing one shifts later pictures down a slot.
    /// </summary>
    private List<PictureData.HeroPic>	_selectedPicList	= new List<PictureData.HeroPic>();
    /// <summary>
    /// Slot index parsed from the clicked Add button's parent name; it is only stored here.
    /// </summary>
    private int			_curPicIndex			= -1;

    private Fx_HeroGradeup	_fxGradeUp				= null;
    private FxHeroFinalStats	_fxHeroFinalStats		= null;

    /// <summary>
    /// Total power gained in the latest preview. GradeStatsView writes it, and SetStatUp shows it
    /// again after a successful grade-up.
    /// </summary>
    private int			_gradeUpTotalPower		= 0;

    /// <summary>
    /// Static counter that names effect callback groups "GradeUp_{n}". It rises after each played
    /// sequence, so n-1 names the latest one, and every instance of this class shares it.
    /// </summary>
    private static int  _fxInstanceKey      = 0;

    /// <summary>
    /// Hero values from the server response, held so the delayed GradeExpGageView callback can
    /// redraw the gauge with them.
    /// </summary>
    private uint		gradeExpView_Code		= 0;
    private float		gradeExpView_Exp		= 0;
    private float		gradeExpView_NextExp	= 0;

    public void				Init(HeroPage heroPage, GameObject gradeUpPageGo) 
    {
        _heroPage			= heroPage;
        _gradeUpPageGo		= gradeUpPageGo;
        _gradeUpPageGo.SetActive(false);

        // Lock overlay that ActiveLock shows when the hero is already at its maximum grade.
        _lockPageGo			= _gradeUpPageGo.transform.Find("Lock_GradeUp").gameObject;
        _lockPageGo.SetActive(false);
        
        _popupPictureScroll = new PopupPictureScroll();
        // The popup reports each picked picture back through SelectPicture.
        _popupPictureScroll.Init( new PopupPictureScroll.OnClickHandler(SelectPicture) );
		
		_fxGradeUp			= _gradeUpPageGo.transform.Find("Fx_HeroGradeup").GetComponent<Fx_HeroGradeup>();
		// Puts the effect object one layer above the page's own layer.
		NGUITools.SetLayer(_fxGradeUp.gameObject, _gradeUpPageGo.layer + 1);

		_fxHeroFinalStats	= new FxHeroFinalStats();
		_fxHeroFinalStats.Init();

		// From here the game manager forwards UI clicks and game events to this instance until
		// Uninit unregisters it.
		Pj1._gameMgr.RegisterUiBtnOnClickHandler( this, new GameMgr.UiBtnOnClickHandler(OnClick) );
		Pj1._gameMgr.RegisterGameEventHandler( this, new GameMgr.GameEventHandler(OnGameEvent) );
    }
    public void				Uninit() 
    {
		// Unregisters first, so no click or event reaches the helpers while they are being torn
		// down below.
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_fxHeroFinalStats.Uninit();
		_fxHeroFinalStats	= null;

        _popupPictureScroll.Uninit();
        _popupPictureScroll = null;

        _selectedPicList.Clear();

		_heroPage			= null;
		_lockPageGo			= null;
		_gradeUpPageGo		= null;
    }

    public bool				IsActive()
    {
        return _isActive;
    }

    public void				Active(List<PictureData.HeroPic> selectedPicList = null) 
    {
		// If the previous grade-up effect is still playing, its pending callbacks under the last
		// key are cleared and its visuals reset. This keeps a stale sequence from firing onto the
		// newly opened view.
		if( _fxGradeUp._isPlaying )
		{
			Pj1._gameMgr.FxCallbackClear( string.Format("GradeUp_{0}", _fxInstanceKey -1 ), false );
			_fxGradeUp.Clear();
			_fxGradeUp.gameObject.SetActive(false);
			_fxHeroFinalStats.Clear();
		}

        _isActive	= true;
		// Starts the preview at the hero's current grade, the last two digits of its code, e.g. 7
		// for a code ending in 07.
		_resultGrade = (int) (_heroPage.GetHero()._code % 100);

        if( selectedPicList != null )
        {
            // The caller's list is adopted, not copied, so later removals act on that same list.
            _selectedPicList = selectedPicList;
        } // if( selectedPicList != null )
        else
        {
            _selectedPicList = new List<PictureData.HeroPic>();
        } // if-else( selectedPicList != null )
        _gradeUpPageGo.transform.Find("Bn_Grade_Up").gameObject.SetActive( _selectedPicList.Count != 0 );
        _gradeUpPageGo.transform.Find("Bn_Grade_Disable").gameObject.SetActive( _selectedPicList.Count == 0 );

        SelectPictureView();
        // SelectedPictures runs the view again, trims any slot past the grade cap, and then
        // redraws the gauge.
        SelectedPictures( _selectedPicList );

        HeroData.Hero hero = _heroPage.GetHero();
		if( hero == null ) return;
        GradeExpView( hero._code, hero._gradeExp, hero._nextGradeExp );

		_gradeUpPageGo.SetActive(true);
        
        RefreshAddBtn();

        ActiveLock();
    }

    private void ActiveLock()
    {
        // The value from GetMaxGrade is compared directly with the hero code. A code at or above
        // it means no further grade-up, so the lock overlay covers the page.
        int replaceCode = TableData.GetMaxGrade("db_hero", _heroPage.GetHero()._code.ToString());
        bool isGradeMax = _heroPage.GetHero()._code >= replaceCode;
        _lockPageGo.SetActive( isGradeMax );
    }

    public void				Update() 
    {
        // The popup and stat effects are only ticked while the page is active.
        if( !IsActive() )
        {
            return;
        }

        if( _popupPictureScroll != null )
        {
            _popupPictureScroll.Update();
        }

		_fxHeroFinalStats.Update();
    }

    public void				Deactive() 
    {
        // Resets all selection state so the next Active starts empty. It then cancels callbacks
        // queued under the latest effect key and hides the effect.
        _isActive = false;

        _costSilver = 0;
        _totalExp = 0;
        _resultGrade = 0;
        _selectedPicList.Clear();

        _popupPictureScroll.Clear();
		_fxHeroFinalStats.Clear();

        _popupPictureScroll.Deactive();
        _gradeUpPageGo.SetActive(false);

		Pj1._gameMgr.FxCallbackClear( string.Format("GradeUp_{0}", _fxInstanceKey -1 ), false );

		_fxGradeUp.Clear();
        _fxGradeUp.gameObject.SetActive(false);
    }

    public bool				OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
    {
        if( !IsActive() )
        {
            return false;
        }

        // Only PicConsumeOutput is handled, and only while the page is active; true is returned
        // just for that event.
        switch( gameEvent )
        {
            case Pj1.GameEvent.PicConsumeOutput:

			  RecieveGradeUP(eventData as XmlDocument);
              RefreshAddBtn();
              return true;
        }

        return false;
    }

    public void				OnClick(GameObject uiObj) 
    {
        if( !IsActive() ) return;

        switch( uiObj.name )
        {
            case "Bn_Add":
                // Add does nothing while all three slots are filled.
                if( _selectedPicList.Count < 3 )
                {
                    // Slot parents are named Picture_0 to Picture_2, so the text after the
                    // 8-character prefix is the slot index, e.g. Picture_2 gives 2.
                    _curPicIndex = Convert.ToInt32( uiObj.transform.parent.name.Substring("Picture_".Length) );

                    AddPicture();
                }
				break;
            case "Bn_Delete":
                // Delete buttons sit one level deeper than Add buttons; see RemovePicture.
                RemovePicture( uiObj );
                RefreshAddBtn();
				break;
			case "Bn_Grade_Up":
				GradeUp();
				break;
			case "Bn_Help":
				CommonUi._basicMsgBox.AtiveHelp( BasicMsgBox.Page.등급강화 );
				break;
		}

        // Every click is also passed to the popup, which handles its own buttons whether or not a
        // case above matched.
        _popupPictureScroll.OnClick(uiObj);
    }

    private void			AddPicture()
    {
        // Refuses more material once the preview is capped at grade 7 and the hero's exp plus the
        // selected exp already reaches the next threshold. Message 107 is shown instead of the
        // popup.
        if( _resultGrade >= 7 && _heroPage.GetHero()._gradeExp + _totalExp >= _heroPage.GetHero()._nextGradeExp )
        {
            CommonUi._basicMsgBox.Activate( null, 107 );
            return;
        }
        // The popup gets the hero code and the current selection to build its picture list.
        _popupPictureScroll.Active( _heroPage.GetHero()._code, _selectedPicList );
    }

    private void			RemovePicture(GameObject uiObj)
    {
        // The Delete button's grandparent is the Picture_n slot, and its index maps straight to
        // the list position.
        int index = Convert.ToInt32(uiObj.transform.parent.parent.name.Substring("Picture_".Length));
        
        _selectedPicList.RemoveAt(index);

        SelectedPictures( _selectedPicList );
    }

    private void			SelectedPictures(List<PictureData.HeroPic> selectedPicList)
    {
        _selectedPicList = selectedPicList;

        // SelectPictureView returns the first slot that is not needed because the hero, one code
        // below its maximum, already reaches the next exp threshold with the earlier slots. That
        // slot is removed and the view rebuilt until it returns -1. E.g. exp 80 of 100 with 30
        // from slot 0 stops at slot 1, which is dropped.
        int exceedPage = -1;

        do
        {
            exceedPage = SelectPictureView();
            if( exceedPage >= 0 )
            {
                _selectedPicList.RemoveAt( exceedPage );
                SelectedPictures( _selectedPicList );
            }
        } while( exceedPage >= 0 );

        // With the trimmed list in place, the gauge preview uses the fresh _totalExp.
        GradeExpView(_heroPage.GetHero()._code, _heroPage.GetHero()._gradeExp, _heroPage.GetHero()._nextGradeExp);
    }

    private void			SelectPicture(PictureData.HeroPic pic)
    {
        Pj1._soundMgr.AddSound("sfx_footstep_chapter", false);
				
        // Adds the popup's pick, then trims and redraws. At three pictures the popup is closed,
        // since no slot is left.
        _selectedPicList.Add(pic);
        SelectedPictures( _selectedPicList );

        RefreshAddBtn();

        if( _selectedPicList.Count >= 3 )
        {
            _popupPictureScroll.Deactive();
        }
    }

    private int				SelectPictureView()
    {
        // Rebuilds all three slots from _selectedPicList, summing exp and cost from zero. It
        // returns -1 when every picture fits, or the index of the first surplus slot.
        int maxHeroCode = TableData.GetMaxGrade("db_hero", _heroPage.GetHero()._code.ToString());

        _totalExp = 0;
        _costSilver = 0;

        for( int i = 0; i < 3; i++)
        {
            string picsName = string.Format("Picture_{0}", i );
            GameObject	picGo	= _gradeUpPageGo.transform.Find( string.Format("{0}/Picture", picsName) ).gameObject;

            if( i < _selectedPicList.Count)
            {
                // Applies only when the hero code is one below its maximum. Exp from the slots
                // before i is already in _totalExp, so slot i is surplus once the threshold is met
                // without it.
                if( Mathf.Abs( maxHeroCode - _heroPage.GetHero()._code ) == 1 &&
                    _heroPage.GetHero()._gradeExp + _totalExp >= _heroPage.GetHero()._nextGradeExp )
                {
                    return i;
                }

                // Grade pictures use their numeric id. Id 3 picks sprites picture_bg_2 and
                // gradeUp_2, exp from evalExp(3) and cost from GetGradeCostGradeUp(3); no hero
                // thumbnail is shown.
                if( _selectedPicList[i].isGradePic )
                {
				    int picId = Convert.ToInt32( _selectedPicList[i].id );

				    string heroBgSpriteName = string.Format("picture_bg_{0}", picId-1);
				    string gradeSpriteName	= string.Format("gradeUp_{0}", picId-1);
				    picGo.transform.Find("Sprite_Bg").GetComponent<UISprite>().spriteName		= heroBgSpriteName;
				    picGo.transform.Find("Sprite_Grade").GetComponent<UISprite>().spriteName	= gradeSpriteName;
				
				    picGo.transform.Find("Sprite_Thumb").gameObject.SetActive(false);
				
				    float grade_exp = HtCore.evalExp(picId);
				    _totalExp += (int)(grade_exp);
				    picGo.transform.Find("Label_Exp").GetComponent<UILabel>().text			= string.Format("Exp {0}", Util.GetComma((int)grade_exp) );
				
				    picGo.SetActive(true);		

				    _costSilver += GameData._pictureData.GetGradeCostGradeUp(picId);
                }
			    else
				
                {
				    string key		= TableData.MakeKey( _selectedPicList[i].code );

				    // Hero pictures take their sprites and thumbnail from their code. The
				    // thumbnail goes through SetHeroPicture, and then its texture is loaded from
				    // the Hero_Picture resource path.
				    string heroBgSpriteName = Util.GetHeropicBgSpriteName( _selectedPicList[i].code );
				    string gradeSpriteName	= string.Format("grade_{0}", Util.GetHeroGrade(_selectedPicList[i].code)-1 );
				    string resourcePath		= string.Format("Hero_Picture/heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr( _selectedPicList[i].code ) );

				    picGo.transform.Find("Sprite_Bg").GetComponent<UISprite>().spriteName		= heroBgSpriteName;
				    picGo.transform.Find("Sprite_Grade").GetComponent<UISprite>().spriteName	= gradeSpriteName;
				
				    UITexture heroThumb	= picGo.transform.Find("Sprite_Thumb").GetComponent<UITexture>();
				    heroThumb.gameObject.SetActive(true);
				
				    Util.SetHeroPicture( heroThumb, string.Format("heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr( _selectedPicList[i].code )), UIDrawCall.Clipping.None );
				    heroThumb.mainTexture = ResourcesBundle.Load(resourcePath, typeof(Texture)) as Texture;

				    // The exp input is the last two digits of the picture's code, e.g. a code
				    // ending in 04 gives evalExp(4).
				    float grade_exp = HtCore.evalExp( Convert.ToInt32( _selectedPicList[i].code.Substring( _selectedPicList[i].code.Length -2 ) ) );
				
				    if( Util.GetHeroPersonCode( _heroPage.GetHero()._code.ToString() ) != Util.GetHeroPersonCode( _selectedPicList[i].code ) )
				    {
					    grade_exp *= _otherHeropicExpRate;
				    }
				    _totalExp += (int)(grade_exp);
				    picGo.transform.Find("Label_Exp").GetComponent<UILabel>().text			= string.Format("Exp {0}", Util.GetComma((int)grade_exp) );
				
				    picGo.SetActive(true);		

				    // Cost for a hero picture is looked up by its full code.
				    _costSilver += GameData._pictureData.GetCostGradeUp( Convert.ToUInt32( _selectedPicList[i].code ) );
                } // if-else( _selectedPicList[i].isGradePic )
            }
            else
            {
                // picture frame view
                picGo.SetActive(false);							
            }
        } // for(i)

        // With zero cost, as with an empty selection, the frame label shows the table prompt
        // instead of the exp total, and the cost label is left as it was.
        if( _costSilver > 0 )
        {
            _gradeUpPageGo.transform.Find("Bn_Grade_Up/Label_Cost").GetComponent<UILabel>().text		= _costSilver.ToString();
            _gradeUpPageGo.transform.Find("Frame/Label_Text").GetComponent<UILabel>().text				= string.Format("Exp {0}", _totalExp);
        }
        else
        {
            _gradeUpPageGo.transform.Find("Frame/Label_Text").GetComponent<UILabel>().text = TableData.GetStr("db_text_ui", "msg_enchant_grade", "text");
        }

        // The grade-up and disabled buttons swap with the selection count.
        _gradeUpPageGo.transform.Find("Bn_Grade_Up").gameObject.SetActive( _selectedPicList.Count != 0 );
        _gradeUpPageGo.transform.Find("Bn_Grade_Disable").gameObject.SetActive( _selectedPicList.Count == 0 );

        return -1;
    }

	private void			GradeUp()
	{
		if( _selectedPicList.Count == 0 || _selectedPicList == null )
		{
			return;
		}

		// Requests when silver covers _costSilver, or at tutorial server step 4 regardless of
		// silver. Otherwise message 13 offers a silver purchase and passes "SilverBuy", which
		// OnMsgBoxHandler checks.
		if( GameData._userData._silver >= _costSilver )
        	RequestGradeUp();
		else if( Pj1._tutorialMgr != null && 
            TutorialGlobalData._outGame_Tutorial_Server_Step.Equals( 4 ) )
            RequestGradeUp();
		else
			CommonUi._basicMsgBox.Activate( OnMsgBoxHandler, 13, null, null, "SilverBuy", BasicMsgBox.Icon.None, null, BasicMsgBox.Type.Basic );
	}

    private void			RequestGradeUp()
    {
		// Hides any effect left over from an earlier grade-up before the request goes out.
		_fxGradeUp.gameObject.SetActive(false);

		if( _heroPage == null )
			return;
		if( _heroPage.GetHero() == null )
			return;

        // At the tutorial step the request is sent without the checks below.
        if( Pj1._tutorialMgr != null && TutorialGlobalData._outGame_Tutorial_Server_Step.Equals( 4 ) )
        {
	        Pj1.RequestWww("pic_consume", Protocol.PicConsume.MakeInput( _heroPage.GetHero()._id, _costSilver, _selectedPicList ), showWaitingPopup: true );
	        return;
        }
		else

		if( _heroPage.GetHero()._id == ulong.MaxValue )
		{
			return;
		}

        // Any picture id of "-1" cancels the request without a message, as a hero id of
        // ulong.MaxValue does above.
        foreach( var selectedPicData in _selectedPicList )
        {
            if( selectedPicData.id.Equals("-1") )
            {
                return;
            }
        } // foreach( var selectedPicData in _selectedPicList )

        // The server answer arrives later as a PicConsumeOutput game event, which RecieveGradeUP
        // handles.
        Pj1.RequestWww("pic_consume", Protocol.PicConsume.MakeInput( _heroPage.GetHero()._id, _costSilver, _selectedPicList ), showWaitingPopup: true );
    }

    private void			RecieveGradeUP(XmlDocument outputDoc)
    {
        XmlNode root = outputDoc.DocumentElement;

        // Only a result text of "success" is handled; any other answer leaves the selection and
        // view unchanged.
        string result = ((XmlElement)root["result"]).FirstChild.Value;

        if( result.Equals("success") )
        {
			// Effect sprite names are taken from the selection here, before the loop below removes
			// the pictures and the list is cleared.
			SetFx();

            foreach(var pic in _selectedPicList)
            {
                // Hero pictures leave the inventory one by one. Grade pictures are counted in
                // _gradePicList, where one use decrements the matching entry and removes it at
                // zero.
                if( pic.isGradePic == false )
                {
                    GameData._pictureData.Remove( pic );
                    continue;
                } // if( pic.isGradePic == false )

                foreach(var gradePicData in GameData._pictureData._gradePicList)
                {
                    if( gradePicData.Key.id.Equals( pic.id ) )
                    {
                        GameData._pictureData._gradePicList[ gradePicData.Key ] = GameData._pictureData._gradePicList[ gradePicData.Key ] - 1;
	                    // process exception
	                    if( GameData._pictureData._gradePicList[ gradePicData.Key ] <= 0 )
	                    {
	                        GameData._pictureData._gradePicList.Remove( gradePicData.Key );
	                    }
                        // Leaves the loop right after the dictionary is changed, because a foreach
                        // over a Dictionary cannot go on once the collection is modified.
                        break;
                    } // if( gradePicData.Key.id.Equals( pic.id ) )
                } // foreach(var gradePicData in GameData._pictureData._gradePicList)
            } // foreach(var pic in _selectedPicList)
                
            if( _selectedPicList != null || _selectedPicList.Count > 0 )
            {
                _selectedPicList.Clear();
            }

            // Redraws with no selection, which hides the slots and resets _totalExp to 0, so the
            // delayed gauge redraw previews no extra exp.
            SelectPictureView();

            // user
            XmlNode userNode = root["user"];
            if(userNode != null)
            {
                // Silver is overwritten with the server's value, and the top bar is refreshed.
                GameData._userData._silver = Convert.ToInt32( userNode["silver"].InnerText );

                CommonUi._topUiOfCampPage.UpdateCash();
            }

            // hero
            XmlNode heroNode			= root["hero"];

            // Id, code, grade_exp and next_grade_exp are read from attributes of the hero node.
            uint heroId					= Convert.ToUInt32( heroNode.Attributes["id"].Value );

			uint heroCode				= Convert.ToUInt32( heroNode.Attributes["code"].Value );
			int gradeExp				= Convert.ToInt32( heroNode.Attributes["grade_exp"].Value );
			int nextGradeExp			= Convert.ToInt32( heroNode.Attributes["next_grade_exp"].Value );

			// get before hero_code from heroData
			bool successGradeup					= false;
			gradeExpView_Code					= heroCode;

			HeroData.Hero hero					= GameData._heroData.GetHeroData( heroId );
			TeamData.Team team					= GameData.GetTeam( GameData._teamData._aceTeamId );

			// update formation data, dp.
			for( int i = 0; i < team._dpHeroList.Count; ++i ) 
			{
				// The ace team's placed heroes carry their own _code, so a matching entry gets the
				// new code too.
				if( team._dpHeroList[i]._id == hero._id ) 
				{
					team._dpHeroList[i]._code	= heroCode;
				}
			}

			// A higher code than before means at least one grade was gained; an equal code means
			// exp only.
			if( heroCode > hero._code )
			{
				successGradeup					= true;
			}

			_fxGradeUp._gradeupSuccess				= successGradeup;
			
			hero._code				= heroCode;
			hero._gradeExp			= gradeExp;
			hero._nextGradeExp		= nextGradeExp;

            // The potential limit is reread from db_hero for the new code.
            hero._potentialLimit    = TableData.GetInt("db_hero", hero._code.ToString(), "potential");
			
			GameData._heroData.UpdateHeroData(hero);

			// process operation
			gradeExpView_Code		= heroCode;
			gradeExpView_Exp		= gradeExp;
			gradeExpView_NextExp	= nextGradeExp;

			if( successGradeup == true )
			{
				// On success, the hero list redraws for the new code and daily quest 204 is
				// credited.
				_heroPage._heroNaviPage._heroNaviScrollList.Draw( _heroPage.GetHero()._code );
                Pj1._dailyQuestMgr.SuccessQuest(204);
			}

			// Callbacks go under the current key. The gauge redraw from the stored gradeExpView
			// values runs at 0.8 and HeroPage.HeroUp at 2. A success adds the stat effect through
			// SetStatUp; otherwise Complete runs at 1.5.
			List<FxCallBack> cbList	= new List<FxCallBack>();
			cbList.Add( new FxCallBack(0.8f, new FxCallBack.FxEvent( GradeExpGageView ) ));
			cbList.Add( new FxCallBack(2f, new FxCallBack.FxEvent(_heroPage.HeroUp) )); 
			Pj1._gameMgr.FxCallbackAdd( string.Format("GradeUp_{0}", _fxInstanceKey), cbList );

            if( successGradeup == true )
            {
                SetStatUp();
            }
            else
            {
                Pj1._gameMgr.FxCallbackAdd( string.Format("GradeUp_{0}", _fxInstanceKey), new FxCallBack(1.5f, new FxCallBack.FxEvent(Complete) )); 
            }
			
			_fxGradeUp.Clear();
			_fxGradeUp.gameObject.SetActive(true);

			// Starts the sequence, then advances the key so the next grade-up uses a new group,
			// and Active or Deactive can cancel this one as key-1.
			Pj1._gameMgr.FxCallbackPlay( string.Format("GradeUp_{0}", _fxInstanceKey), null );

			++_fxInstanceKey;
        }
    }

    private void			SetFx()
    {
		// Builds background and thumbnail names for the three effect slots. Grade pictures get a
		// background only, hero pictures get both, and empty slots get empty strings.
		string[] heroBgSpriteName	= new string[3];
		string[] heroThumbSpriteName= new string[3];

		for( int i = 0; i < heroBgSpriteName.Length; ++i )
		{
			if( i < _selectedPicList.Count )
			{
				if( _selectedPicList[i].isGradePic )
				{
					int picId					= Convert.ToInt32( _selectedPicList[i].id );
					heroBgSpriteName[i]			= string.Format("picture_bg_{0}", picId-1);
					heroThumbSpriteName[i]		= string.Empty;
				}
				else
				{
					heroBgSpriteName[i]			= Util.GetHeropicBgSpriteName( _selectedPicList[i].code );
					heroThumbSpriteName[i]		= string.Format("heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr(_selectedPicList[i].code));
				}
			}
			else
			{
				heroBgSpriteName[i]				= string.Empty;
				heroThumbSpriteName[i]			= string.Empty;
			}
		}

		_fxGradeUp._heroPic0BgSpriteName				= heroBgSpriteName[0];
		_fxGradeUp._heroPic1BgSpriteName				= heroBgSpriteName[1];
		_fxGradeUp._heroPic2BgSpriteName				= heroBgSpriteName[2];

		_fxGradeUp._heroThumb0SpriteName				= heroThumbSpriteName[0];
		_fxGradeUp._heroThumb1SpriteName				= heroThumbSpriteName[1];
		_fxGradeUp._heroThumb2SpriteName				= heroThumbSpriteName[2];
    }

	private void			SetStatUp()
	{
		string[] statsArray	= new string[] { "str", "spd", "spr", "int", "vit", "potential" };

		for( int i = 0; i < statsArray.Length; ++i )
		{
			string statKey		= statsArray[i];

			// This runs after the hero code is updated, so the rows compared are db_hero at code-1
			// and at the new code. Only stats that rose are added, each with its gain.
			int beforeCode		= TableData.GetInt("db_hero", (_heroPage.GetHero()._code -1).ToString(), statKey );
			int afterCode		= TableData.GetInt("db_hero", _heroPage.GetHero()._code.ToString(), statKey );

			if( afterCode > beforeCode )
			{
				string statKeyText	= string.Empty;

				if( statKey == "str" ) statKeyText = TextMacro.TextUI.Text_힘;
				else if( statKey == "spd" ) statKeyText = TextMacro.TextUI.Text_민첩;
				else if( statKey == "spr" ) statKeyText = TextMacro.TextUI.Text_기력;
				else if( statKey == "int" ) statKeyText = TextMacro.TextUI.Text_지능;
				else if( statKey == "vit" ) statKeyText = TextMacro.TextUI.Text_체력;
				else if( statKey == "potential" ) statKeyText = TextMacro.TextUI.Text_잠재력;

				_fxHeroFinalStats.Add( _gradeUpPageGo.transform, statKeyText, afterCode - beforeCode );
			}
		}

		// The total power gain comes from the last preview that GradeStatsView computed before the
		// request.
		_fxHeroFinalStats.Add( _gradeUpPageGo.transform, TableData.GetStr("db_text_ui", "total_power", "text"), _gradeUpTotalPower );
			
		// The stat effect callback joins the current key's group with a 0.25 start delay and ends
		// in Complete.
		FxCallBack fxCb			= new FxCallBack();
		fxCb.startDelay			= 0.25f;
		fxCb.EventCallBack		= FxStatUp;
		Pj1._gameMgr.FxCallbackAdd( string.Format("GradeUp_{0}", _fxInstanceKey), fxCb );
	}

	private void			FxStatUp()
	{
		_fxHeroFinalStats.Play();

		Complete();
	}

	private void			Complete()
	{
		// Hides the effect and rechecks the max-grade lock, since the grade may now be at its
		// maximum.
		_fxGradeUp.gameObject.SetActive(false);
		ActiveLock();
	}

	private void			GradeExpGageView()
	{
		// Target of a delayed callback that takes no arguments, so it reads the values
		// RecieveGradeUP stored.
		GradeExpView( gradeExpView_Code, gradeExpView_Exp, gradeExpView_NextExp );
	}

    private void			GradeExpView(uint code, float grade_exp, float next_grade_exp)
    {
		string spriteName			= Util.GetHeroGradeSpriteName( code.ToString() );
		// The brackets are NGUI color tags: current exp in one color, then "/" and the threshold
		// in white.
		string expString			= string.Format("[be8836]{0}[ffffff]/{1}", grade_exp, next_grade_exp);
		float progressBarValue		= grade_exp / next_grade_exp;

		_gradeUpPageGo.transform.Find("Grade_Value/Grade_Gage/Sprite_Grade").GetComponent<UISprite>().spriteName		= spriteName;
		_gradeUpPageGo.transform.Find("Grade_Value/Grade_Gage/Label_Grade_Exp").GetComponent<UILabel>().text			= expString;
		_gradeUpPageGo.transform.Find("Grade_Value/Grade_Gage/ProgressBar_Grade").GetComponent<UIProgressBar>().value	= progressBarValue;

		UISprite preview1Sprite		= _gradeUpPageGo.transform.Find("Grade_Value/Grade_Gage/ProgressBar_Grade/PreviewBar_1").GetComponent<UISprite>();
		UISprite preview2Sprite		= _gradeUpPageGo.transform.Find("Grade_Value/Grade_Gage/ProgressBar_Grade/PreviewBar_2").GetComponent<UISprite>();

		int foregroundDepth		= _gradeUpPageGo.transform.Find("Grade_Value/Grade_Gage/ProgressBar_Grade/Foreground").GetComponent<UISprite>().depth;
		// Projected exp adds the selected exp to the hero's current exp within this grade.
		float totalExp			= grade_exp + _totalExp;

		// If the projection stays within this grade, preview bar 1 shows it behind the foreground
		// and the result is one grade up, which GradeStatsView turns into code+1.
		if( totalExp <= next_grade_exp )
		{
			preview1Sprite.fillAmount		= totalExp / next_grade_exp;
			preview2Sprite.fillAmount		= 0.0f;
			preview1Sprite.depth			= foregroundDepth - 1;
			preview2Sprite.depth			= foregroundDepth - 2;
			_resultGrade					= (int) (code % 100) + 1;
		}
		else
		{
			// Otherwise GetResultAddExp walks the grade thresholds to find the landing grade and
			// the exp left over into it.
			Dictionary<string, int> resultAddExp	= GetResultAddExp( (int)totalExp );
			int tempGrade							= resultAddExp["Grade"];
			int tempRemainExp						= resultAddExp["RemainExp"];
			int tempGradeUpExp						= resultAddExp["GradeUpExp"];

			int beforeGrade							= (int) (code % 100);
			_resultGrade							= tempGrade;

			// The two preview bars alternate per gained grade. An even gain puts a partial bar 1
			// on top of a full bar 2. An odd gain puts a partial bar 2 on top of a full bar 1, and
			// a single-grade gain places bar 1 behind the foreground.
			if( (tempGrade - beforeGrade) % 2 == 0 )
			{
				preview1Sprite.fillAmount			= (float)tempRemainExp / (float)tempGradeUpExp;
				preview2Sprite.fillAmount			= 1f;
				preview1Sprite.depth				= foregroundDepth + 2;
				preview2Sprite.depth				= foregroundDepth + 1;
			}
			else
			{
				preview1Sprite.fillAmount			= 1f;
				preview2Sprite.fillAmount			= (float)tempRemainExp / (float)tempGradeUpExp;

				if( tempGrade - beforeGrade == 1 )
				{
					preview1Sprite.depth			= foregroundDepth - 1;
				}
				else
				{
					preview1Sprite.depth			= foregroundDepth + 1;
				}

				preview2Sprite.depth				= foregroundDepth + 2;
			}
		}

		// The preview never goes past grade 7.
		if( _resultGrade > 7 )
		{
			_resultGrade							= 7;
		}

		GradeStatsView();
    }

    private Dictionary<string, int>		GetResultAddExp(int totalExp)
    {
        // Starts at the hero's current grade and subtracts each grade's evalGradeUpExp cost while
        // it fits. E.g. if grades 3 and 4 cost 100 and 120, a total of 250 from grade 3 ends at
        // grade 5 with 30 left; GradeUpExp is then the cost of grade 5.
        int grade		= (int) (_heroPage.GetHero()._code % 100);

        int remainExp	= totalExp;
        int gradeUpExp	= 0;
        // With a nextGradeExp of zero or less, the loop does not run and the grade stays as is.
        while( remainExp >= 0 && _heroPage.GetHero()._nextGradeExp > 0 )
        {
            gradeUpExp = (int) HtCore.evalGradeUpExp(grade);
            if( gradeUpExp > remainExp ) break;

            remainExp -= gradeUpExp;
            grade++;
        }

        Dictionary<string, int> dic = new Dictionary<string, int>();
        dic.Add("Grade", grade);
        dic.Add("RemainExp", remainExp);
        dic.Add("GradeUpExp", (int) HtCore.evalGradeUpExp(grade));
        
        return dic;
    }

    private void			GradeStatsView()
    {
        int maxHeroCode	= TableData.GetMaxGrade("db_hero", _heroPage.GetHero()._code.ToString());

        // Works on a copy so the preview grade never touches the real hero.
        HeroData.Hero tempHero	= _heroPage.GetHero().Copy();

        if( _heroPage.GetHero()._code < maxHeroCode )
        {
            // When the preview grade equals the current one, the next code is shown. Otherwise the
            // last two digits are replaced by _resultGrade, e.g. code 1203 with result 5 gives
            // 1205.
            if( _heroPage.GetHero()._code % 100 == _resultGrade )
            {
                tempHero._code			= _heroPage.GetHero()._code + 1;
            }
            else
            {
                tempHero._code			= _heroPage.GetHero()._code - (_heroPage.GetHero()._code % 100) + (uint)_resultGrade;
            }
        }

        if( _heroPage.GetHero()._code < maxHeroCode )
        {
            _gradeUpPageGo.transform.FindChild("Grade_Value/Label_Grade_Cur").GetComponent<UILabel>().text = _heroPage.GetHero().GetGrade();
            _gradeUpPageGo.transform.FindChild("Grade_Value/Label_Grade_Next").GetComponent<UILabel>().text = "[ffff33]" + tempHero.GetGrade();

            string[] heroCodeArray		= new string[] { _heroPage.GetHero()._code.ToString(), tempHero._code.ToString() };
            string[] statsArray			= new string[] { "str", "spd", "spr", "int", "vit", "potential" };
            string[] beforeAfterArray	= new string[] { "Before", "After" };

            for( int i = 0; i < beforeAfterArray.Length; ++i )
            {
                for( int j = 0; j < statsArray.Length; ++j )
                {
                    string statsKey			= statsArray[j];

                    // Label paths look like Grade_Value/Stats/After/Label_str_2; Before uses
                    // suffix 1 and After uses suffix 2.
                    string statsLabelPath	= string.Format("Grade_Value/Stats/{0}/Label_{1}_{2}", beforeAfterArray[i], statsKey, i+1);
                    string statsLabelText	= string.Empty;
							
                    // The first five stats show final computed values. The last one, potential, is
                    // the raw db_hero string for that code.
                    if(j < statsArray.Length - 1)
                    {
                        if( i == 0 )
                        {
                            statsLabelText	= _heroPage.GetHero().GetFinalStatValue( statsKey ).ToString();
                        }
                        else if( i == 1 )
                        {
                            statsLabelText	= "[ffff33]" + tempHero.GetFinalStatValue( statsKey ).ToString();
                        }
                    } 
                    else 
                    {
                        if( i == 0 )
                        {
                            statsLabelText	= TableData.GetStr("db_hero", heroCodeArray[i], statsKey );
                        }
                        else if( i == 1 )
                        {
                            statsLabelText	= "[ffff33]" + TableData.GetStr("db_hero", heroCodeArray[i], statsKey );
                        }
                    } // if-else(j < statsArray.Length)
			
                    _gradeUpPageGo.transform.FindChild(statsLabelPath).GetComponent<UILabel>().text = statsLabelText;
                }
            }
			
            _gradeUpPageGo.transform.FindChild("Grade_Value").gameObject.SetActive(true);
            _gradeUpPageGo.transform.FindChild("Grade_Value/Grade_Gage").gameObject.SetActive(true);
            _gradeUpPageGo.transform.FindChild("Grade_Max").gameObject.SetActive(false);

            // Power gain of the preview over the current hero, kept for SetStatUp.
            _gradeUpTotalPower		= tempHero.GetTotalPower() - _heroPage.GetHero().GetTotalPower();
			
			_gradeUpPageGo.transform.FindChild("Grade_Value/TotalPower/Label_power").GetComponent<UILabel>().text = "[ffff33]" + _gradeUpTotalPower.ToString();
        }
        else
        {
            // At maximum grade, only the current grade and stats are shown in the Grade_Max panel,
            // and the power label reads 0.
            _gradeUpPageGo.transform.FindChild("Grade_Max/Label_Grade_Cur").GetComponent<UILabel>().text = _heroPage.GetHero().GetGrade();

            string heroCodeText				= _heroPage.GetHero()._code.ToString();
            string[] statsArray				= new string[] { "str", "spd", "spr", "int", "vit", "potential" };

            for( int i = 0; i < statsArray.Length; ++i )
            {
                string statsKey				= statsArray[i];

                string statsLabelPath		= string.Format("Grade_Max/Stats/Label_{0}_1", statsKey);
                string statsLabelText		= string.Empty;

                if( i < statsArray.Length - 1)
                {
                    statsLabelText			= _heroPage.GetHero().GetFinalStatValue( statsKey ).ToString();
                }
                else
                {
                    statsLabelText			= "[ffff33]" + TableData.GetStr("db_hero", heroCodeText, statsKey );
                }
						
                _gradeUpPageGo.transform.FindChild(statsLabelPath).GetComponent<UILabel>().text = statsLabelText;
            }
			
            _gradeUpPageGo.transform.FindChild("Grade_Value").gameObject.SetActive(false);
            _gradeUpPageGo.transform.FindChild("Grade_Value/Grade_Gage").gameObject.SetActive(false);
            _gradeUpPageGo.transform.FindChild("Grade_Max").gameObject.SetActive(true);

			_gradeUpPageGo.transform.FindChild("Grade_Value/TotalPower/Label_power").GetComponent<UILabel>().text = "[ffff33]0";
        }
    }

    private void			OnMsgBoxHandler(BasicMsgBox.Button btn, object data1, object data2)
    {
        switch( btn )
        {
            case BasicMsgBox.Button.Close:
                // do nothing
                break;
            // Button02 with "SilverBuy" opens the silver tab of the cash shop. The previous page
            // and the hero page parameters are recorded before the hero navigation page is
            // deactivated.
            case BasicMsgBox.Button.Button02:
				string param		= data2 as string;

				switch( param )
				{
					case "SilverBuy":
						ShopCashPage shopCashPage	= Pj1._gameMgr._stageMgr._curStage._pageTable["ShopCashPage"] as ShopCashPage;
						shopCashPage._tabPage		= ShopCashPage.Tab.Silver;
						shopCashPage.Activate();
						Pj1._gameMgr._stageMgr._curStage._curPage = shopCashPage;
						
						UiUtil.PreviousPage			= _gradeUpPageGo;

						_heroPage._paramPage			= 2;
						_heroPage._paramHeroCode		= _heroPage.GetHero()._code;
						_heroPage._paramFilterId		= _heroPage._heroNaviPage._heroNaviFilterPopup.GetFilterId();
						_heroPage._heroNaviPage.Deactivate();
						break;
				}
                
                break;
        }
    }

    private void			RefreshAddBtn()
    {
        int picturesCount = GameData._pictureData.GetCount( (int)_heroPage.GetHero()._code, true );

        // Hides the Text_001 object and each slot's Add backlight.
        _gradeUpPageGo.transform.Find("Text_001").gameObject.SetActive( false );
        
        for( int i = 0; i < 3; i++)
        {
            string picsBackLightColliderName			= string.Format("Picture_{0}/Bn_Add/Backgroundlight", i);
            GameObject picsBackLightCollider	= _gradeUpPageGo.transform.Find( picsBackLightColliderName ).gameObject;

            picsBackLightCollider.SetActive( false);
        }
    }
}
