/*
 * Shows the current wanted raid as a paper widget with a countdown label. SetWanted looks up the
 * raid for an episode and level, sets the boss thumbnail and starts the countdown. After that, the
 * game manager's per-second UnixTimeSecPass event refreshes the countdown through CoolTime.
 * PlayAppear and PlayDisappear start the open and close animations and set IsPlayingAnimator, so
 * CoolTime leaves the widget alone while they run. Their callbacks, PlayAppearIdle and
 * PlayDisappearIdle, then settle the final state. Init must run first, because every other method
 * uses the GameObject, label and animator it caches.
 */
using UnityEngine;
using System;

public class PublicWanted {

	/// <summary>
	/// Key returned by the effect manager for the open effect. A value of -1 means no effect is
	/// held, so Deactive destroys an effect only when a key is set.
	/// </summary>
	private int _fxIndexKey = -1;

	private bool _isActive = false;
	/// <summary>
	/// True while an open or close animation runs; CoolTime returns early while it is set.
	/// </summary>
	public bool IsPlayingAnimator { get; set; }

	private GameObject _go = null;
	private UILabel lbl_time = null;

	private RaidInfo _raid = null;
	private AnimatorPlayer _aniPlayer = null;

	public void Init(GameObject go) {
		_go = go;
		_go.SetActive(false);

		_aniPlayer = _go.GetComponent<AnimatorPlayer> ();

		lbl_time = _go.transform.Find("Label_Time").GetComponent<UILabel>();

		// OnGameEvent drives the countdown. Uninit undoes this registration.
		Pj1._gameMgr.RegisterGameEventHandler(this, OnGameEvent);
	}

	public void Uninit() {
		Pj1._gameMgr.UnregisterGameEventHandler(this);

		_raid = null;
		_aniPlayer = null;

		lbl_time = null;
		_go = null;
	}

	public bool IsActive() {
		return _isActive;
	}

	public void Active() {
		_isActive = true;
	}

	public void Deactive() {
		_isActive = false;
		this.IsPlayingAnimator = false;

		// The key is reset to -1 after the effect is destroyed, so a second Deactive does not
		// destroy the same key again.
		if (_fxIndexKey != -1) {
			Pj1._fxMgr.DestroyFx (_fxIndexKey);
		}
		_fxIndexKey = -1;
		
		_go.SetActive(false);
	}

	/// <summary>
	/// A null raid hides the widget. Otherwise the thumbnail is set, and Active runs before
	/// CoolTime, so CoolTime's first pass already sees the widget as active and shows the paper.
	/// </summary>
	public void SetWanted(int curEp, int curLv) {
		_raid = GameData._wantedData.GetRaid(curEp, curLv);

		if (_raid != null) {
			ViewWanted();
			Active();
			CoolTime();
		}
		else {
			Deactive();
		}
	}
	
	public RaidInfo GetRaidInfo() {
		return _raid;
	}

	/// <summary>
	/// Returns true only when it handles a per-second tick. It returns false when there is no raid,
	/// stage or page. It also returns false when the current page is the camp's episode page and
	/// that page is inactive; other pages leave _curEpPage null and do not block the tick.
	/// </summary>
	public bool OnGameEvent(Pj1.GameEvent gameEvent, System.Object eventData)	{
		if (_raid == null) {
			return false;
		}

		if (Pj1._gameMgr._stageMgr._curStage == null) {
			return false;
		}

		if (Pj1._gameMgr._stageMgr._curStage._curPage == null) {
			return false;
		}
		
		// 에피소드페이지에 적용
		Episode _curEpPage = null;
		if ((Pj1._gameMgr._stageMgr._curStage.GetStageType() == BaseStage.Type.Camp) && 
		    (Pj1._gameMgr._stageMgr._curStage._curPage.GetPageName() == "EpisodePage")) {
			_curEpPage = Pj1._gameMgr._stageMgr._curStage._curPage as Episode;
		}
		
		if (_curEpPage != null && _curEpPage.IsActive() == false) {
			return false;
		}

		switch (gameEvent)	{
		case Pj1.GameEvent.UnixTimeSecPass:
			if (IsActive() == false) {
				return false;
			}

			CoolTime();
			return true;
		}

		return false;
	}

	public void OnClick(GameObject uiObj) {
	}
	
	public void PlayAppear() {
		this.IsPlayingAnimator = true;
		_go.SetActive(true);

		// ps 퍼포스를 원점으로
		Vector3 originPos = _go.transform.Find("Sprite_Thum_Bg").position;

		_aniPlayer.AnimatorPlayCallback("UiAni_WantedPaper_Open", PlayAppearIdle, true);
		// The effect plays one layer above the widget. The returned key is kept so Deactive can
		// destroy this effect.
		_fxIndexKey = Pj1._fxMgr.PlayFx ("Effect/Fx_WantedOpen", originPos, (_go.layer + 1), -1f, null, true);

		Pj1._soundMgr.AddSound("sfx_wanted_start", false);
	}

	/// <summary>
	/// Called when the open animation ends. CoolTime also calls it to restore the idle pose when
	/// the camp UI is shown again.
	/// </summary>
	private void PlayAppearIdle() {
		_isActive = true;
		this.IsPlayingAnimator = false;

		_aniPlayer.AnimatorPlayCallback("UiAni_WantedPaper_OpenIdle", null, true);
	}

	public void PlayDisappear() {
		if (_raid == null) {
			Util.Assert(false, "_raid == null");
			return;
		}

		// The raid is removed from the wanted data at once, before the close animation starts.
		// PlayDisappearIdle clears the local state when the animation ends.
		GameData._wantedData.DelRaid(_raid.Ep, _raid.Lv);
		GameData._wantedData.DelDisappearRaid();

		_go.SetActive(true);

		this.IsPlayingAnimator = true;
		_aniPlayer.AnimatorPlayCallback("UiAni_WantedPaper_Close", PlayDisappearIdle, true);

		Pj1._soundMgr.AddSound("sfx_wanted_end", false);
	}

	private void PlayDisappearIdle() {
		// ps 퍼포스를 원점으로
		Vector3 originPos = _go.transform.Find("Sprite_Thum_Bg").position;

		// The close effect's key is not stored, so the Deactive below destroys only the open
		// effect, if one is held.
		Pj1._fxMgr.PlayFx ("Effect/Fx_WantedClose", originPos, (_go.layer + 1), -1f, null, true);
		_aniPlayer.AnimatorPlayCallback("UiAni_WantedPaper_CloseIdle", null, true);

		Deactive();
		// Clearing _raid after Deactive makes OnGameEvent and CoolTime ignore later ticks.
		_raid = null;
		this.IsPlayingAnimator = false;
	}
	
	/// <summary>
	/// Formats the remaining time as hh:mm:ss; for example, 3725 seconds gives "01:02:05".
	/// TimeSpan.Hours is only the hours component, so a full day or more appears without its days.
	/// </summary>
	private void CoolTime() {
		if (_raid == null) {
			return;
		}
		if (this.IsPlayingAnimator == true) {
			return;
		}
		
		TimeSpan time = Util.GetRemainingTimeSpan((long)_raid.date);
		
		if (time.TotalSeconds > 0) {
			string coolTime = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
			lbl_time.text = coolTime;
			
			// While the widget is active and idle, each tick shows the paper again and replays the
			// idle animation through PlayAppearIdle.
			if (IsActive() == true && this.IsPlayingAnimator == false) {
				// 캠프 페이지에서 UI가 재활성화됐을 경우
				_go.SetActive(true);
				PlayAppearIdle();
			}
		}
		else {
			// 유효시간 끝남 --> 삭제
			GameData._wantedData.DelRaid(_raid.Ep, _raid.Lv);
			// Once time runs out, the raid is deleted from the wanted data, and the widget is
			// hidden only if it is active and not animating.
			_raid = null;
			
			if (IsActive() == true && this.IsPlayingAnimator == false) {
				// 캠프 페이지에서 UI가 활성화됐을 경우
				Deactive();
			}
		}
	}
	
	private void ViewWanted() {
		UITexture td_boss = _go.transform.Find("Sprite_Boss").GetComponent<UITexture>();
		Util.SetHeroThumb(td_boss, GetWantedThumbName(), 0, UIDrawCall.Clipping.AlphaClip);
	}
	
	/// <summary>
	/// Builds an "episode_type" key; for example, Ep 2 and Type 3 give "2_3". The key is mapped to
	/// a thumbnail name padded to three digits, such as thumb087. A pair that is not listed returns
	/// string.Empty.
	/// </summary>
	private string GetWantedThumbName() {
		string wantedKey = string.Empty;
		
		string _epCurType = string.Format("{0}_{1}",_raid.Ep, _raid.Type);
		switch (_epCurType) {
		case "1_1":	wantedKey = string.Format ("thumb{0:000}", 87);	break;
		case "1_2":	wantedKey = string.Format ("thumb{0:000}", 68);	break;
		case "1_3":	wantedKey = string.Format ("thumb{0:000}", 545); break;
			
		case "2_1":	wantedKey = string.Format ("thumb{0:000}", 75);	break;
		case "2_2":	wantedKey = string.Format ("thumb{0:000}", 71);	break;
		case "2_3":	wantedKey = string.Format ("thumb{0:000}", 532); break;
			
		case "3_1":	wantedKey = string.Format ("thumb{0:000}", 90);	break;
		case "3_2":	wantedKey = string.Format ("thumb{0:000}", 51);	break;
		case "3_3":	wantedKey = string.Format ("thumb{0:000}", 533); break;
			
		case "4_1":	wantedKey = string.Format ("thumb{0:000}", 83);	break;
		case "4_2":	wantedKey = string.Format ("thumb{0:000}", 55);	break;
		case "4_3":	wantedKey = string.Format ("thumb{0:000}", 534); break;
		}
		
		return wantedKey;
	}
}
