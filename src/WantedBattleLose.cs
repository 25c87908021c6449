/*
 * Shows the lose popup after a raid battle. Active builds the raid's enemy team model under the
 * popup's Enemy node, shows the popup and plays the lose sound. The OK button closes this popup
 * and the whole battle result, then reactivates the current stage page. Init must run first.
 */
using UnityEngine;

public class WantedBattleLose {
    private bool _isActive = false;
    private GameObject _go;
    private GameObject _wantedGo;
	
	//-------------------------------------------------------------------------
	public void Init(GameObject go){
        _go = go;
        _go.SetActive(false);
        // With a starting layer L the popup tree moves to L+1. Because _go.layer is read again
        // afterwards, Result_Lose ends on L+2, the same layer ViewWantedGo gives the enemy model.
        NGUITools.SetLayer(_go, _go.layer+1);
        NGUITools.SetLayer(_go.transform.Find("Result_Lose").gameObject, _go.layer+1);
	}
	public void Uninit(){
		GameObject.Destroy(_wantedGo);
		_wantedGo = null;
		_go = null;
	}
	//------------------------------------------------------------------------
	public bool IsActive(){
		return _isActive;
	}
	public void Active(){
		_isActive = true;
		ViewWantedGo();
		_go.SetActive(true);
		Pj1._soundMgr.AddSound("evm_lose", false);
	}
    public void Deactive() {
        _isActive = false;
        GameObject.Destroy(_wantedGo);
        _wantedGo = null;
        _go.SetActive(false);
    }
	
    //[publiclib]    
    public void OnClick (GameObject uiObj) {
        if(IsActive() == false) return;
        switch ( uiObj.name ) {
            case "Bn_Ok" :
                Deactive();
                Wanted._wanted._wantedBattleResult.Deactive();
                Pj1._gameMgr._stageMgr._curStage._curPage.Activate();
                break;
        }
    }
	
	//-------------------------------------------------------------------------
	private void ViewWantedGo(){
        RaidInfo raid = Wanted._wanted._puclibWanted.GetRaidInfo();
        _wantedGo = GameData._wantedData.CreateWantedTeam(_go.transform.Find("Enemy").gameObject, raid.Ep, raid.Type);
        NGUITools.SetLayer(_wantedGo, _go.layer + 1);
	}
}
