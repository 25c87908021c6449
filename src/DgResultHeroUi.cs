/*
 * Shows the post-battle result page for a team of heroes and animates each hero's gauges from a
 * pre-battle snapshot to the current values. Activate builds the page through Init, fills one
 * Hero_N slot per team member and registers click and game-event handlers. Update then steps
 * through a small state machine: a win pose after a short delay, a one-second HP/SP/EXP gauge
 * sweep with level-ups, then an idle state that can auto-close. Callers must fill _heroPreStatus
 * before Activate, because every slot reads its start values from there. Deactivate hides the
 * page, releases the hero models, runs the caller's handler and destroys the page through Uninit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DgResultHeroUi
{
	//////////////////////////////////////////////////////////////////////////////////
	// public

	public delegate void DeactivateHandler();

	public GameObject	_pageUi				= null;

	/// <summary>
	/// These layer values are passed to UiUtil.SetUiLayer, so the rebirth popup and the revive
	/// buttons can sit on separate layers from the basic page.
	/// </summary>
	public UiUtil.LayerName		_uiBasicLayer			= UiUtil.LayerName.UI_0_1;
	public UiUtil.LayerName		_skelHeroLayer			= UiUtil.LayerName.UI_0_1;
	public UiUtil.LayerName		_uiHeroLayer			= UiUtil.LayerName.UI_0_1;
	public UiUtil.LayerName		_rebirthPopupLayer		= UiUtil.LayerName.UI_0_2;
	public UiUtil.LayerName		_bnRebirthLayer			= UiUtil.LayerName.UI_0_3;

	public bool					IsActivate				() { return _isActive; }
	
	public void					Init					()
	{
		// The page is loaded fresh on every Activate, because Activate calls Init, and it stays
		// hidden until Activate shows it.
		_pageUi				= Util.AddUiPage((int)_uiBasicLayer, "UiPage/UI_Result_Hero", true, true, true, true);
		_pageUi.SetActive(false);

		_titleWinGo			= _pageUi.transform.Find("Anchor/Popup_ResultWin/Result_Win").gameObject;
		_titleLoseGo		= _pageUi.transform.Find("Anchor/Popup_ResultWin/Result_Lose").gameObject;
		_titleClearGo		= _pageUi.transform.Find("Anchor/Popup_ResultWin/Result_Clear").gameObject;

		_titleWinGo.SetActive(false);
		_titleLoseGo.SetActive(false);
		_titleClearGo.SetActive(false);

		_rebirthPopup		= _pageUi.transform.Find("Anchor/Popup_ResultWin/Pop_Rebirth_ask").gameObject;
		_rebirthPopup.SetActive(false);
		UiUtil.SetUiLayer(_rebirthPopup.transform, (int)_rebirthPopupLayer);

		{
			ArrayList colTable				= null;
			// Columns 0, 1 and 2 of this table row fill the popup message, the cancel button label
			// and the confirm button label, in that order.
			TableData.GetTableList("db_popupString", "122", out colTable);
			_rebirthPopup.transform.FindChild("Label").GetComponent<UILabel>().text				= colTable[0] as string;
			_rebirthPopup.transform.FindChild("Bn_cancle/Label").GetComponent<UILabel>().text	= colTable[1] as string;
			_rebirthPopup.transform.FindChild("Bn_rebirth_ok/Label").GetComponent<UILabel>().text	= colTable[2] as string;
		}
	}

	/// <summary>
	/// Destroys the page and any hero models still listed. When it is reached through Deactivate,
	/// the hero lists are already empty, so only the page and title references are released.
	/// </summary>
	public void					Uninit					()
	{
		_titleWinGo			= null;
		_titleLoseGo		= null;
		_titleClearGo		= null;

		GameObject.Destroy(_pageUi);
		_pageUi				= null;

		for (int i=0; i<_heroObjList.Count; ++i)
		{
			if (null != Pj1._battlePlayer)
				Pj1._battlePlayer._btStateRender.ReleaseGreyObject(_heroObjList[i]);

			GameObject.Destroy(_heroObjList[i]);
		}

		_heroObjList.Clear();
		_heroIdList.Clear();
	}

	/// <summary>
	/// True only when the current node has no next nodes, is a Monster node marked as boss, and
	/// _battle is Dungeon. It reads _battle, so Activate must assign _battle before calling it.
	/// </summary>
	private bool				isFinalDungeonBattle    ()
	{
		if(null != Pj1._dungeon && Pj1._dungeon.GetCurNode().GetNextDgNodeList().Count == 0 && Pj1._dungeon.GetCurNode().GetNodeType() == DgNode.Type.Monster
			&& Pj1._dungeon.GetCurNode()._monsterNodeData._isBoss && DgResultHeroUi.Battle.Dungeon == _battle)
			return true;

		return false;
	}

	/// <summary>
	/// Shows the result page. Callers may pass a team, a battle kind, a callback for Deactivate and
	/// the first animation step. For Dungeon battles the team argument is ignored.
	/// </summary>
	public void					Activate                ( TeamData.Team				team = null,
														  DgResultHeroUi.Battle			battle				        = DgResultHeroUi.Battle.Dungeon,
														  DeactivateHandler				deactivateHandler			= null,
														  DgResultHeroUi.ANIMATION_STEP step			            = ANIMATION_STEP.WINANI )
	{
		// Init reloads the page prefab and title objects every time, so each Activate starts from
		// a fresh page.
		Init();

		_autoTimer			= true;
		_battle				= battle;
		_deactivateHandler	= deactivateHandler;
		_isActive			= true;

		if( null != _pageUi ) _pageUi.SetActive( true );
		if( null != _rebirthPopup ) _rebirthPopup.SetActive( false );

		{
			int					i		= 0;
			// Probes Hero_0, Hero_1 and so on until a lookup fails, hiding every slot. Only the
			// slots filled below are shown again.
			while( null != _pageUi.transform.Find( string.Format("Anchor/Popup_ResultWin/Hero_{0}", i) ) )
			{
				_pageUi.transform.Find( string.Format("Anchor/Popup_ResultWin/Hero_{0}", i) ).gameObject.SetActive( false );
				++i;
			}
		}

		// A final-boss dungeon win shows the clear title whatever step was passed. Otherwise
		// LOSEANI shows the lose title and every other step shows the win title.
		if(isFinalDungeonBattle())
		{
			if( null != _titleClearGo )
			{
				_titleClearGo.SetActive( true );
			}
		}
		else if ( ANIMATION_STEP.LOSEANI == step )
		{
			if( null != _titleLoseGo )
			{
				_titleLoseGo.SetActive( true );
			}
		}
		else
		{
			if( null != _titleWinGo )
			{
				_titleWinGo.SetActive( true );
			}
		}
		
		_step				= step;
		Pj1._gameMgr.RegisterUiBtnOnClickHandler				( this, OnClick );
		Pj1._gameMgr.RegisterGameEventHandler					( this, OnGameEvent );

		_timer				= 0.0f;

		Util.RestorePlayTimeScale();

		TeamData.Team		teamData			= null;
		if(DgResultHeroUi.Battle.Dungeon == _battle)
		{
			// Dungeon results take the team from the dungeon's team id. Every other battle kind
			// uses the team argument.
			teamData			= GameData.GetTeam( GameData._dungeonData._teamId );
		}
		else
		{
			teamData			= team;
		}

		// Hero i goes into slot Hero_i, so the page must hold at least as many slots as the team
		// has heroes.
		for( int i=0; i<teamData._dpHeroList.Count; ++i )
		{
			Transform		ui				= _pageUi.transform.Find( string.Format("Anchor/Popup_ResultWin/Hero_{0}", i) );
			UiUtil.SetUiLayer(ui, (int)_uiHeroLayer);

			TeamData.Team.DpHero			dpHeroData		= teamData._dpHeroList[i];
			HeroData.Hero		heroData	= new HeroData.Hero();

			// Expedition heroes come from the expedition roster and all others from the hero
			// store. A missing hero ends the display at once.
			if(DgResultHeroUi.Battle.Expedition == _battle)
			{
				heroData				= GameData._expeditionData.GetMemberFromId( dpHeroData._id );
			}
			else
			{
				heroData				= GameData._heroData.GetHeroData( dpHeroData._id );
			}

			if( null == heroData )
			{
				Deactivate();
				return;
			}

			int				heroID			= (int)dpHeroData._id;
			_heroIdList.Add( heroID );

			PreStatus		preStatus		= null;
			// The snapshot must match on both id and code. The gauges start from these pre-battle
			// values and Update animates them towards the current hero data.
			foreach( PreStatus							curStatus in _heroPreStatus )
			{
				if( curStatus._id == dpHeroData._id && curStatus._code == heroData._code )
				{
					preStatus				= curStatus;
					break;
				}
			}

			if( null == preStatus ) Util.Assert( false, "" );

			GameObject						lv					= ui.Find( "Label_lv" ).gameObject;
			lv.SetActive( true );
			// A snapshot level above kMaxLevel is clamped in the snapshot itself, so the gauge
			// loop in Update also starts from the clamped level.
			if( preStatus._level >= HeroData.kMaxLevel )
			{
				preStatus._level	= HeroData.kMaxLevel;
			}
			lv.GetComponent<UILabel>().text	= string.Format("Lv. {0}", preStatus._level );
			ui.Find( "Slider_Hp" ).GetComponent<UISlider>().value			= (float)preStatus._hp / (float)preStatus._hpMax;
			// SP or MP is shown against a fixed scale of 100 and capped at full. For example, 150
			// shows as 1.0 and 40 shows as 0.4.
			ui.Find( "Slider_Sp" ).GetComponent<UISlider>().value			= Mathf.Min((float)preStatus._sp/100.0f, 1.0f);
			// Class types 1 and 2 use the SP sprite and label. Every other class uses the mana
			// versions.
			ui.Find( "Slider_Sp/Foreground" ).GetComponent<UISprite>().spriteName							= ( heroData._classType == 1 || heroData._classType == 2 ) ? "result_gage_spr" : "result_gage_mana";
			ui.Find( "Slider_Sp/Label_sp" ).GetComponent<UILabel>().text									= ( heroData._classType == 1 || heroData._classType == 2 ) ? "SP" : "MP";
			ui.Find( "Slider_Exp" ).GetComponent<UISlider>().value			= (float)preStatus._exp / (float)preStatus._nextExp;

			string							heroCode				= Util.GetThreeFiguresHeroPersonCodeStr( heroData._code );

			GameObject						heroObj					= Pj1._gameMgr.PopHeroModelFromHeroPersonCode( ui.gameObject, heroCode,
																										heroData._clothesIndex, false );
			// The model is stored at index i, matching _heroIdList and _heroTrList, so all three
			// lists can be indexed by slot number.
			_heroObjList.Add( heroObj );

			SkeletonAnimation				skelAni					= heroObj.GetComponent<SkeletonAnimation>();

			string							keyStr					= TableData.MakeKey( heroData._code.ToString() );
			string							heroName				= TableData.GetStr( "db_hero", keyStr, "name" );
			ui.Find("Label_Name").GetComponent<UILabel>().text	= heroName;

			Transform						slotPos					= ui.Find("Sprite_Hero");
			skelAni.transform.parent			= ui.transform;
			// The model takes the Sprite_Hero placeholder's position and scale, moved one unit
			// lower in z than the placeholder.
			skelAni.transform.localPosition		= new Vector3( slotPos.localPosition.x, slotPos.localPosition.y, slotPos.localPosition.z-1 );
			skelAni.transform.localScale		= slotPos.localScale;
			UiUtil.SetUiLayer(skelAni.transform, (int)_skelHeroLayer);
			skelAni.gameObject.SetActive( true );

			ui.Find("Label_lvup").gameObject.SetActive( false );

			GameObject						clearExp				= ui.FindChild("Sprite_Hero/ClearExp_Label").gameObject;
			clearExp.SetActive( false );

			_heroTrList.Add( skelAni );

			GameObject						heroReviveWin			= ui.FindChild("Sprite_Hero/WinHero_get_Rebirth").gameObject;
			heroReviveWin.SetActive( false );

			{
				// A negative gained EXP is clamped to 0 on the hero data itself, so the "Exp"
				// label and the gauge sweep never go backwards.
				if(heroData._get_exp < 0)
				{
					heroData._get_exp = 0;
				}

				// There are three cases. A final boss clear shows only the EXP gauge. A living
				// hero shows all three gauges. A dead hero is greyed and frozen, with no gauges.
				if(isFinalDungeonBattle())
				{
					Ani.Play( skelAni, "Idle" );
					ui.Find( "Bn_Rebirth" ).gameObject.SetActive( false );
					clearExp.GetComponent<UILabel>().text									= "Exp " + heroData._get_exp.ToString();
					clearExp.SetActive( true );

					ui.Find( "Slider_Hp" ).gameObject.SetActive( false );
					ui.Find( "Slider_Sp" ).gameObject.SetActive( false );
					ui.Find( "Slider_Exp" ).gameObject.SetActive( true );
				}
				else if( 0 < heroData._hp )
				{
					Ani.Play( skelAni, "Idle" );
					ui.Find( "Bn_Rebirth" ).gameObject.SetActive( false );
					clearExp.GetComponent<UILabel>().text									= "Exp " + heroData._get_exp.ToString();
					clearExp.SetActive( true );

					ui.Find( "Slider_Hp" ).gameObject.SetActive( true );
					ui.Find( "Slider_Sp" ).gameObject.SetActive( true );
					ui.Find( "Slider_Exp" ).gameObject.SetActive( true );
				}
				else
				{
					// The dead hero is registered for greying, then posed by playing Idle,
					// advancing the skeleton one update and stopping, which leaves a still first
					// frame.
					if( null != Pj1._battlePlayer ) Pj1._battlePlayer._btStateRender.AddGreyObject( heroObj );
					Ani.Play( skelAni, "Idle" );
					skelAni.Update();
					Ani.Stop( skelAni );

					// The revive button is offered only in Dungeon battles.
					if(DgResultHeroUi.Battle.Dungeon != _battle)
					{
						ui.Find( "Bn_Rebirth" ).gameObject.SetActive( false );
					}
					else
					{
						ui.Find( "Bn_Rebirth" ).gameObject.SetActive( true );
						UiUtil.SetUiLayer(ui.Find("Bn_Rebirth"), (int)_bnRebirthLayer);
					}

					ui.Find( "Slider_Hp" ).gameObject.SetActive( false );
					ui.Find( "Slider_Sp" ).gameObject.SetActive( false );
					ui.Find( "Slider_Exp" ).gameObject.SetActive( false );
				}
			}

			
			ui.gameObject.SetActive( true );
		}
		// The hero count drives the horizontal layout, for example three heroes are placed at
		// -200, 0 and 200.
		ProcessHeroPosition( teamData._dpHeroList.Count );

		// Hides the in-battle hero gauges and the battle UI so they do not show behind the result
		// page.
		if( null != Pj1._battlePlayer )
		{
			List<BtHero>		heroList		= Pj1._battlePlayer.GetHeroList();
			foreach( BtHero curBtHero in heroList )
			{
				curBtHero._btHeroUi.SetGaugeVisible( false );
			}

			if(null != Pj1._battlePlayer._newBattleUi)
			{
				Pj1._battlePlayer._newBattleUi.Deactivate();
			}
		}

		Pj1._soundMgr.AddSound( "evm_win", false );

		CommonUi.ShowUserLevelUpPopup();

		// The event icon page opens one layer above the result page, and only for the win step.
		// Dungeon wins also pass the EXP marker bonus.
		if( DgResultHeroUi.ANIMATION_STEP.WINANI == step )
		{
			if(Battle.Dungeon == battle)
			{
				Pj1._eventIconPage.Active(_pageUi.layer + 1, EventIconPage.View.Time_Exp, EventIconPage.MarkerBonus.MarkerBonus_Exp);
			}
			else
			{
				Pj1._eventIconPage.Active(_pageUi.layer + 1, EventIconPage.View.Time_Exp);
			}
		}

		Pj1._chatMgr.SetVisibleInstantly_MinShowType_false();
	}

	/// <summary>
	/// Calling it again while inactive returns at once, so the handler and the cleanup run only
	/// once per Activate.
	/// </summary>
	public void					Deactivate              ()
	{
		if( !_isActive ) return;
		if( _pageUi )		_pageUi.SetActive(false);
		if( _rebirthPopup ) _rebirthPopup.SetActive( false );

		if( _titleWinGo )		_titleWinGo.SetActive(false);
		if( _titleLoseGo )		_titleLoseGo.SetActive(false);
		if( _titleClearGo )		_titleClearGo.SetActive(false);

		_isActive			= false;

		Pj1._gameMgr.UnregisterUiBtnOnClickHandler				( this );
		Pj1._gameMgr.UnregisterGameEventHandler					( this );


		// Grey registration is released before each model is destroyed. This matches the
		// AddGreyObject call made for dead heroes in Activate.
		for( int i=0; i<_heroObjList.Count; ++i )
		{
			if( null != Pj1._battlePlayer ) Pj1._battlePlayer._btStateRender.ReleaseGreyObject( _heroObjList[i] );
			GameObject.Destroy( _heroObjList[i] );
		}
		_heroObjList.Clear();
		_heroIdList.Clear();
		_heroTrList.Clear();
		// The snapshots are cleared here, so the caller must fill _heroPreStatus again before the
		// next Activate.
		_heroPreStatus.Clear();

		// The caller's handler runs while the page still exists; Uninit destroys it afterwards.
		if( null != _deactivateHandler ) _deactivateHandler();

		if( null != Pj1._eventIconPage )		Pj1._eventIconPage.Deactive();

		Uninit();

		if( null != Pj1._chatMgr ) Pj1._chatMgr.SetVisibleInstantly( true );
	}

	public void					Update                  ()
	{
		if( !_isActive ) return;

		// Activate normally enters at WINANI. After 0.5 s it moves to GAUGEANI, and after the 1 s
		// gauge sweep it moves to IDLE. LOSEANI has no case here, so nothing advances from it.
		switch( _step )
		{
		case ANIMATION_STEP.IDLE:
			{
				// 자동결투. 여기서 타이머 돌려서 딱 멈춰준담에 다음으로 넘어간다
				if( null != Pj1._dungeon && null != Pj1._dungeon._dungeonUi )
				{
					// The timer runs only when auto play is on and no revive button has been
					// pressed. Expedition results and pending web requests pause it.
					if( true == GameData._userData._autoPlay && _autoTimer )
					{
						if(DgResultHeroUi.Battle.Expedition == _battle)							break;
						if( true == Pj1._gameMgr._isRequestWWW )								break;

						_timer += Time.deltaTime;

						if( _timer >= Pj1._dungeon._dungeonUi._cpDungeonPlayData._autoPlayBattleResultEndTimer )
						{
							_timer		= 0.0f;
							Deactivate();
						}
					}
				}
			}
			break;

		case ANIMATION_STEP.WINANI:
			{
				_timer += Time.deltaTime;
				if( _timer >= _battleWinAnimationStartTime )
				{
					for( int i=0; i<_heroIdList.Count; ++i )
					{
						int				heroID			= (int)_heroIdList[i];
						HeroData.Hero	heroData		= ( DgResultHeroUi.Battle.Expedition == _battle ) ? GameData._expeditionData.GetMemberFromId( (uint)heroID ) : GameData._heroData.GetHeroData( (uint)heroID );

						// Living heroes play Win and then Idle. On a Dungeon boss node every hero
						// plays it, including dead ones.
						if( 0 < heroData._hp || (((null != Pj1._dungeon)
							&& (Pj1._dungeon.GetCurNode().GetNodeType() == DgNode.Type.Monster)
							&& (Pj1._dungeon.GetCurNode()._monsterNodeData._isBoss)
							&& DgResultHeroUi.Battle.Dungeon == _battle)) )
						{
							Ani.Play( _heroTrList[i] as SkeletonAnimation, "Win", "Idle" );
						}
					}
					
					// The timer is reset so GAUGEANI measures its 1 s sweep from zero.
					_step		= DgResultHeroUi.ANIMATION_STEP.GAUGEANI;
					_timer		= 0.0f;
				}
			}
			break;

		case ANIMATION_STEP.GAUGEANI:
			{
				_timer += Time.deltaTime;
				if( _timer >= _gaugeAnimationTime )
				{
					// The timer is clamped to exactly _gaugeAnimationTime, so the equality test at
					// the end of this case is sure to match once the sweep ends.
					_timer	= _gaugeAnimationTime;
				}

				// inter runs from 0 to 1 over the sweep. At 0.5 s with a 1 s duration, inter is
				// 0.5.
				float		inter				= _timer / _gaugeAnimationTime;

				for( int i=0; i<_heroIdList.Count; ++i )
				{
					Transform		ui				= _pageUi.transform.Find( string.Format("Anchor/Popup_ResultWin/Hero_{0}", i) );

					int				heroID			= (int)_heroIdList[i];
					HeroData.Hero	heroData		= ( DgResultHeroUi.Battle.Expedition == _battle ) ? GameData._expeditionData.GetMemberFromId( (uint)heroID ) : GameData._heroData.GetHeroData( (uint)heroID );

					PreStatus		preStatus		= null;
					foreach( PreStatus							curStatus in _heroPreStatus )
					{
						if( (int)curStatus._id == heroID && curStatus._code == heroData._code )
						{
							preStatus				= curStatus;
							break;
						}
					}

					if( null == preStatus )
					{
						Deactivate();
						return;
					}


					// This interpolates linearly from the snapshot to the current value. For
					// example, with a pre-battle HP of 40 and a current HP of 100, HP shows as 70
					// at inter 0.5.
					float			curHp			= (float)preStatus._hp + ((float)heroData._hp - (float)preStatus._hp)*inter;
					float			curMaxHp		= (float)preStatus._hpMax + ((float)heroData._hpMax - (float)preStatus._hpMax)*inter;
					float			curMp			= (float)preStatus._sp + ((float)heroData._sp - (float)preStatus._sp)*inter;

					ui.Find( "Slider_Hp" ).GetComponent<UISlider>().value					= curHp / curMaxHp;
					ui.Find( "Slider_Sp" ).GetComponent<UISlider>().value					= Mathf.Min(curMp/100.0f, 1.0f);
					ui.Find( "Slider_Sp/Foreground" ).GetComponent<UISprite>().spriteName	= ( heroData._classType == 1 || heroData._classType == 2 ) ? "result_gage_spr" : "result_gage_mana";
					ui.Find( "Slider_Sp/Label_sp" ).GetComponent<UILabel>().text			= ( heroData._classType == 1 || heroData._classType == 2 ) ? "SP" : "MP";

					// EXP animates only for living heroes or for a final boss clear. Dead heroes
					// keep their hidden EXP gauge.
					if( 0 < heroData._hp || isFinalDungeonBattle())
					{
						// Gained EXP is added gradually on top of the snapshot's EXP within its
						// level, and the total is recomputed from scratch on every frame.
						int				curExp			= preStatus._exp + (int)(heroData._get_exp * inter);

						int				level			= preStatus._level;

						int				levelUpExp		= (int)HtCore.eval_hero_levelup_exp( preStatus._level );

						int				nowLevel		= level;
						// Each pass consumes one level's worth of EXP. For example, with 80 EXP,
						// 50 gained, inter 1 and a level-up cost of 100, the total is 130. That
						// gives one level-up with 30 left over, and the gauge then shows 30
						// divided by the next level's cost.
						while( true )
						{
							if( curExp >= levelUpExp )
							{
								curExp			-= levelUpExp;

								++nowLevel;
								// Above the global cap, the loop stops with a full gauge and shows
								// the cap level.
								if( HeroData.kMaxLevel < nowLevel )
								{
									nowLevel	= HeroData.kMaxLevel;

									ui.Find( "Slider_Exp" ).GetComponent<UISlider>().value	= 1.0f;

									ui.Find( "Label_lv" ).GetComponent<UILabel>().text		= string.Format("Lv. {0}", nowLevel );
									break;
								}

								// The hero's own maximum level also stops the loop with a full
								// gauge.
								if( nowLevel > heroData.GetMaxLevel() )
								{
									nowLevel	= heroData.GetMaxLevel();
								
									ui.Find( "Slider_Exp" ).GetComponent<UISlider>().value	= 1.0f;

									ui.Find( "Label_lv" ).GetComponent<UILabel>().text		= string.Format("Lv. {0}", nowLevel );
									break;
								}

								levelUpExp	= (int)HtCore.eval_hero_levelup_exp( nowLevel );

								ui.Find( "Slider_Exp" ).GetComponent<UISlider>().value	= 1.0f;

								GameObject			levelUpUi	= ui.Find("Label_lvup").gameObject;

								levelUpUi.SetActive( true );
								// The level-up label is placed one layer above its slot so it
								// draws over the slot's other widgets.
								levelUpUi.layer						= levelUpUi.transform.parent.gameObject.layer+1;

								ui.Find( "Label_lv" ).GetComponent<UILabel>().text		= string.Format("Lv. {0}", nowLevel );
								// The snapshot flag makes the Win pose and level-up voice play
								// once per hero, even though the loop repeats on every frame of
								// the sweep.
								if( false == preStatus._levelUpVoicePlayed )
								{
									Ani.Play( _heroTrList[i] as SkeletonAnimation, "Win", "Idle" );
									Util.AddCharacterSound( "mlv_satisfied", TableData.GetStr( "db_hero", heroData._code.ToString(), "character" ) );
									preStatus._levelUpVoicePlayed		= true;
								}
							}
							else
							{
								// When the remaining EXP is below the next cost, the gauge shows
								// progress within the current level and the loop ends.
								float			gaugeRate		= (float)curExp / (float)levelUpExp;
								ui.Find( "Slider_Exp" ).GetComponent<UISlider>().value	= gaugeRate;

								if( HeroData.kMaxLevel <= level )
								{
									level						= HeroData.kMaxLevel;
									ui.Find( "Label_lv" ).GetComponent<UILabel>().text		= string.Format("Lv. {0}", level );
								}
								break;
							}
						}
					}
				}
				
				// Reached only on the frame where the clamp above fired, so the sweep's final
				// values are drawn once before switching to IDLE.
				if( _timer == _gaugeAnimationTime )
				{
					_step			= DgResultHeroUi.ANIMATION_STEP.IDLE;
					_timer			= 0.0f;
				}
			}
			break;
		}
	}

	public void					OnClick                 ( GameObject                 uiObj )
	{
		// Clicks are ignored while a web request is pending.
		if( true == Pj1._gameMgr._isRequestWWW ) return;
		if( !_isActive ) return;

		switch( uiObj.name )
		{
		case "Bn_CloseResultWinPopup":
			{
				Deactivate();
			}
			break;
		case "Bn_Rebirth":
			{
				// Pressing any revive button turns off the IDLE auto-close timer, even if the
				// popup then declines to open.
				_autoTimer		= false;
				if( CommonUi._waitingPopup.activeSelf ) return;
				if( true == _reviveSend ) return;
				if( true == _rebirthPopup.activeSelf ) return;

				_rebirthPopup.SetActive( true );

				_rebirthPopup.transform.FindChild("gold_Label").GetComponent<UILabel>().text		= GameData._userData._gold.ToString();
				_rebirthPopup.transform.FindChild("Label_cost").GetComponent<UILabel>().text		= GameData._dungeonData._heroReviveGold.ToString();

				string						heroUiName		= uiObj.transform.parent.name;
				// The slot index comes from the button's parent name. For example, "Hero_2" minus
				// the 5-character "Hero_" prefix gives 2, which selects that slot's hero id.
				int							heroIndex		= Convert.ToInt32(  heroUiName.Substring("Hero_".Length) );
				Util.Print( heroIndex );
				_reviveHeroId		= (int)_heroIdList[heroIndex];
			}
			break;
		case "Bn_cancle":
			{
				_rebirthPopup.SetActive( false );
			}
			break;
		case "Bn_rebirth_ok":
			{
				if( CommonUi._waitingPopup.activeSelf ) return;
				if( true == _reviveSend ) return;

				_rebirthPopup.SetActive( false );

				// Without enough gold, the request is replaced by a message box. Its "Gold_Buy"
				// tag lets GoldPopupCallBack open the shop.
				if( GameData._dungeonData._heroReviveGold > GameData._userData._gold )
				{
					// 골드가 없다고 알려준다
					CommonUi._basicMsgBox.Activate( new BasicMsgBox.ResultHandler(GoldPopupCallBack), (int)BasicMsgBox.StrKind.Gold,null, null, "Gold_Buy");
					break;
				}

				// _reviveSend blocks repeated confirm or revive presses until OnGameEvent receives
				// the revive response and clears it.
				_reviveSend		= true;

				for( int i=0; i<_heroIdList.Count; ++i )
				{
					if( _reviveHeroId == (int)_heroIdList[i] )
					{
						Transform		ui			= _pageUi.transform.Find( string.Format("Anchor/Popup_ResultWin/Hero_{0}", i) );
						ui.Find("Bn_Rebirth").gameObject.SetActive( false );
					}
				}

				// The hero id and revive cost are sent as strings. The result arrives later
				// through OnGameEvent as a NodeReviveOutput event.
				Pj1.RequestWww( "node_revive", Protocol.NodeRevive.MakeInput( _reviveHeroId.ToString(), 
																		GameData._dungeonData._heroReviveGold.ToString() ), true );
			}
			break;
		}
	}

	/// <summary>
	/// Spreads the slots symmetrically around x = 0 in steps of _heroPosOffset. With 200, four
	/// heroes sit at -300, -100, 100 and 300. Layouts exist for one to five heroes.
	/// </summary>
	private void ProcessHeroPosition( int heroCount )
	{
		ArrayList				posList			= new ArrayList();

		switch( heroCount )
		{
		case 1:
			{
				posList.Add(0.0f);
			}
			break;
		case 2:
			{
				posList.Add(-(_heroPosOffset/2));
				posList.Add(_heroPosOffset/2);
			}
			break;
		case 3:
			{
				posList.Add(-_heroPosOffset);
				posList.Add(0.0f);
				posList.Add(_heroPosOffset);
			}
			break;
		case 4:
			{
				posList.Add(-(_heroPosOffset/2) - _heroPosOffset);
				posList.Add(-(_heroPosOffset/2));
				posList.Add((_heroPosOffset/2));
				posList.Add((_heroPosOffset/2) + _heroPosOffset);
			}
			break;
		case 5:
			{
				posList.Add(-(_heroPosOffset*2));
				posList.Add(-(_heroPosOffset));
				posList.Add(0.0f);
				posList.Add(_heroPosOffset);
				posList.Add(_heroPosOffset*2);
			}
			break;
		}

		for( int i=0; i<heroCount; ++i )
		{
			Transform		ui					= _pageUi.transform.Find( string.Format("Anchor/Popup_ResultWin/Hero_{0}", i) ).transform;

			float			value				= (float)posList[i];
			// Only x is changed. Each slot keeps the y and z values set in the prefab.
			ui.localPosition						= new Vector3(value, ui.localPosition.y, ui.localPosition.z);

		}

		posList.Clear();
	}

	/// <summary>
	/// Handles revive responses and returns true when the event was consumed. It returns false for
	/// other events or while the page is inactive.
	/// </summary>
	public bool					OnGameEvent             ( Pj1.GameEvent              gameEvent,
														  object                       eventData )
	{
		if( !_isActive ) return false;

		bool			result		= false;
		switch( gameEvent )
		{
		case Pj1.GameEvent.NodeReviveOutput:
		case Pj1.GameEvent.DailyDungeonReviveOutput:
			{
				_reviveSend = false;

				// The revive cost is subtracted from the local gold count when the response
				// arrives.
				GameData._userData._gold -= GameData._dungeonData._heroReviveGold;

				System.Xml.XmlDocument			doc				= eventData as System.Xml.XmlDocument;
				System.Xml.XmlNode				root			= doc.DocumentElement;
				// Each hero element in the response carries id, hp and hp_max attributes, plus sp
				// or mp. Only heroes shown on this page are updated.
				System.Xml.XmlNodeList			heroList		= root.SelectNodes(@"./heroes/hero");
				for( int i=0; i<heroList.Count; ++i )
				{
					System.Xml.XmlNode			curNode			= heroList[i];
					int							heroID			= Convert.ToInt32( curNode.Attributes["id"].Value );

					for( int j=0; j<_heroIdList.Count; ++j )
					{
						if( heroID == (int)_heroIdList[j] )
						{
							HeroData.Hero		heroData		= GameData._heroData.GetHeroData( (uint)heroID );
							int					hp				= Convert.ToInt32( curNode.Attributes["hp"].Value );;
							int					hpMax			= Convert.ToInt32( curNode.Attributes["hp_max"].Value );
							
							int					sp				= 0;
							// Class types 1 and 2 read "sp" when it is present. Otherwise "mp" is
							// used, and if neither exists the value stays 0 after the assert.
							if( ( heroData._classType == 1 || heroData._classType == 2 ) && curNode.Attributes["sp"] != null )
							{
								sp				= Convert.ToInt32( curNode.Attributes["sp"].Value );
							}
							else if( curNode.Attributes["mp"] != null )
							{
								sp				= Convert.ToInt32( curNode.Attributes["mp"].Value );
							}
							else
							{
								Util.Assert( false, "" );
							}

							// The stored hero data is overwritten, so later gauge sweeps and
							// Update's living-hero checks treat the hero as alive.
							heroData._hp				= hp;
							heroData._hpMax				= hpMax;
							heroData._sp				= sp;


							Transform			ui			= _pageUi.transform.Find( string.Format("Anchor/Popup_ResultWin/Hero_{0}", j) );
							ui.Find( "Slider_Hp" ).GetComponent<UISlider>().value					= (float)hp / (float)hpMax;
							ui.Find( "Slider_Sp" ).GetComponent<UISlider>().value					= Mathf.Min(sp/100.0f, 1.0f);
							ui.Find( "Slider_Sp/Foreground" ).GetComponent<UISprite>().spriteName	= ( heroData._classType == 1 || heroData._classType == 2 ) ? "result_gage_spr" : "result_gage_mana";

							GameObject			heroObj		= _heroObjList[j];
							SkeletonAnimation	skelAni		= heroObj.GetComponent<SkeletonAnimation>();
							
							skelAni.gameObject.SetActive( true );
							Ani.Play( skelAni, "Idle" );
							// Resets the skeleton tint to full white and releases grey
							// registration below, undoing the greyed look Activate gave the dead
							// hero.
							skelAni.skeleton.r					= 1f;
							skelAni.skeleton.g					= 1f;
							skelAni.skeleton.b					= 1f;

							ui.Find( "Slider_Hp" ).gameObject.SetActive( true );
							ui.Find( "Slider_Sp" ).gameObject.SetActive( true );
							ui.Find( "Slider_Exp" ).gameObject.SetActive( true );
							ui.Find( "Bn_Rebirth" ).gameObject.SetActive( false );


							GameObject		heroReviveWin		= ui.FindChild("Sprite_Hero/WinHero_get_Rebirth").gameObject;
							heroReviveWin.SetActive( true );
							Ani.Play( heroReviveWin.GetComponent<SkeletonAnimation>(), "revival" );

							if( null != Pj1._battlePlayer ) Pj1._battlePlayer._btStateRender.ReleaseGreyObject( heroObj );
						}
					}
				}

				// Refreshes the dungeon stat display and card deck after the hero data changes.
				Pj1._dungeon._dungeonUi._dgStatChangeAction.ReflashHeroData();
				Pj1._dungeon._dungeonUi._dgCardDeckAction.UpdateCardDeckState();

				result					= true;
			}
			break;
		}

		return result;
	}

	/////////////////////////////////////////////////////////////////////////////////
	// private
    public enum Battle
    {
        Dungeon = 0,
        PvP = 1,
        Wanted = 2,
        Dispatch = 3,
        Expedition = 4
    };

    /// <summary>
    /// Delay in seconds before the Win poses play. _gaugeAnimationTime below is the duration of the
    /// gauge sweep.
    /// </summary>
    private const float						_battleWinAnimationStartTime		= 0.5f;
    private Battle					_battle				        = Battle.Dungeon;
	private float					_gaugeAnimationTime					= 1.0f;

	private ANIMATION_STEP			_step						= ANIMATION_STEP.IDLE;
	private float					_timer									= 0.0f;


	/// <summary>
	/// Cleared by a revive button press so a player choosing to revive is not auto-closed. It is
	/// set again on each Activate.
	/// </summary>
	private bool					_autoTimer				        = true;
	private GameObject				_rebirthPopup						= null;
	private int						_reviveHeroId						= -1;

	/// <summary>
	/// Holds one SkeletonAnimation per slot, in the same order as _heroIdList, and is read in
	/// Update to play Win poses.
	/// </summary>
	private ArrayList				_heroTrList							= new ArrayList();
	private float					_heroPosOffset						= 200.0f;

	private ArrayList				_heroIdList							= new ArrayList();
	private List<GameObject>		_heroObjList						= new List<GameObject>();

	/// <summary>
	/// Pre-battle snapshots filled from outside before Activate. They are looked up by id and code
	/// and cleared by Deactivate.
	/// </summary>
	public List<PreStatus>			_heroPreStatus						= new List<PreStatus>();

	private SkeletonAnimation		_skeletonAnimation					= null;

    /// <summary>
    /// These are the result page's animation states, driven by Update.
    /// </summary>
    public enum ANIMATION_STEP
    {
        IDLE,
        WINANI,
        GAUGEANI,
        LOSEANI,
    };

	private bool					_isActive				        = false;
	/// <summary>
	/// True from a confirmed revive request until its response arrives.
	/// </summary>
	private bool					_reviveSend				        = false;

	private GameObject				_titleWinGo							= null;
	private GameObject				_titleLoseGo						= null;
	private GameObject				_titleClearGo						= null;
	private DeactivateHandler		_deactivateHandler					= null;



	/// <summary>
	/// A snapshot of a hero's stats taken before the battle. It supplies the start values the
	/// result gauges animate from.
	/// </summary>
	public class PreStatus
	{
		public uint					_id									= 0;
		public uint					_code								= 0;
		public int					_hp									= 100;
		public int					_hpMax								= 100;
		public int					_sp									= 0;
		public int					_exp								= -1;
		public int					_nextExp							= -1;
		public int					_level								= -1;

		/// <summary>
		/// Set the first time a level-up is shown during a sweep, so the voice and pose play only
		/// once per hero.
		/// </summary>
		public bool					_levelUpVoicePlayed					= false;

		public PreStatus( HeroData.Hero heroData )
		{
			_id					= heroData._id;
			_code				= heroData._code;

			_hp					= heroData._hp;
			_hpMax				= heroData._hpMax;
			_sp					= heroData._sp;

			_exp				= heroData._exp;
			_nextExp			= heroData._nextExp;
			_level				= heroData._level;
		}
	}

	/// <summary>
	/// Button01 does nothing. Button02 opens the cash shop one layer above the page, but only for
	/// the "Gold_Buy" tag passed when the not-enough-gold box was opened.
	/// </summary>
	private void GoldPopupCallBack( BasicMsgBox.Button button, object customData01, object customData02 )
	{
		if( BasicMsgBox.Button.Button01 == button )
		{
		}
		else if( BasicMsgBox.Button.Button02 == button )
		{
			string popupString = customData02 as string;
			if( popupString == "Gold_Buy" )
			{
				if( null != Pj1._dungeon._popupCashShop )
					Pj1._dungeon._popupCashShop.Active(_pageUi.layer + 1);	//상점을 열어준다
			}
		}
	}

}
