/*
 * Keeps a duplicate-free list of back buttons and, when Escape is pressed, clicks the one active
 * button on top, unless the waiting popup is showing or the stage manager reports a change in
 * progress.
 */
using UnityEngine;

using System.Collections.Generic;

public class BackButtonMgr {
	List<BackButton> _backBtnList = new List<BackButton>();
	
	public BackButtonMgr() { }

	public void AddBackBtn(BackButton btn) {
		if (!_backBtnList.Contains(btn)) {
			_backBtnList.Add(btn);
		}
	}

	public void DelBackBtn(BackButton btn) {
		if (_backBtnList.Contains(btn)) {
			_backBtnList.Remove(btn);
		}
	}

    public void Update() {

		if(CommonUi._waitingPopup.activeSelf == true)
		{
			return;
		}
		
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (Pj1._gameMgr._stageMgr.IsChange() == false) {		
				if (CommonUi._waitingPopup.activeSelf == true) {
					return;
				}	
                OnClickBackBtn();
            }
        }
    }

	void OnClickBackBtn() {
		BackButton contentBackBtn = null;
		for (int i = 0; i < _backBtnList.Count; i++) {						
			if(_backBtnList[i].gameObject.activeInHierarchy) {
				if (contentBackBtn == null) {
					contentBackBtn = _backBtnList[i];
				} else if (contentBackBtn != _backBtnList[i]) {
					// Highest Layer wins and equal Layer falls back to higher Depth; full ties
					// keep the earlier entry, so (Layer 1, Depth 3) loses to (1, 5) and both lose
					// to (2, 0).
					if(_backBtnList[i].Layer > contentBackBtn.Layer){
						contentBackBtn = _backBtnList[i];
					} else if(_backBtnList[i].Layer == contentBackBtn.Layer && _backBtnList[i].Depth > contentBackBtn.Depth){
						contentBackBtn = _backBtnList[i];
					}
				}
			}
		}
		if (contentBackBtn != null) {
			contentBackBtn.Click();
		}
	}
}
