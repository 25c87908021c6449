/*
 * Lists the team's fallen heroes so the player can pick one to revive. Activate clones a hidden
 * sample entry for each hero whose hp is zero or less, names each clone with its team index, and
 * spaces the clones along x. OnClick maps a tapped clone back to the team list to get the hero id.
 * Deactivate destroys the clones, and the caller reads the choice once through
 * GetReviveHeroIdClear.
 */
using UnityEngine;
using System.Collections.Generic;

public class DgCardReviveUi
{
	private	GameObject			_reviveUi;

	private GameObject			_heroGo;
	private List<GameObject>	_heroReviveList = new List<GameObject>();

	private	float				_batchOffset   = 200.0f;

	private bool 				_isActive	= false;

	private	int					_reviveHeroId = -1;
	public int GetReviveHeroIdClear()
	{
		int ret = _reviveHeroId;
		_reviveHeroId = -1;
		return ret;
	}

	public bool isActive()
	{
		return _isActive;
	}
	// ----------------------------------------

	public void Init()
	{
		_reviveUi = Util.AddUiPage(10, "UiPage/UI_Dungeon_CardRebirth", true, true, true, true);	
				
		// The sample stays hidden and serves only as the template that Activate clones.
		_heroGo = _reviveUi.transform.FindChild("Anchor/hero_sample").gameObject;
		_heroGo.SetActive(false);

		_reviveUi.SetActive(false);
	}

	public void Uninit()
	{
		if(_isActive)
			Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		_isActive = false;

		UnityEngine.Object.Destroy(_reviveUi);
		_reviveUi = null;
	}

	public void Activate()
	{
		// Returning here stops a second call from cloning the fallen heroes into the list again.
		if(_isActive)
			return;

		_isActive = true;
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);

		_reviveUi.SetActive(true);
		
		TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
		for(int i = 0; i < team._dpHeroList.Count; ++i)
		{
			TeamData.Team.DpHero dpHero = team._dpHeroList[i];
			HeroData.Hero hero = GameData._heroData.GetHeroData(dpHero._id);
			
			if(hero._hp <= 0.0f)
			{
				GameObject heroObj = Util.AddUiObj(_reviveUi.transform.FindChild("Anchor").gameObject, _heroGo, true);
				
				string tetxure = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr(dpHero._code));
				Util.SetHeroThumb(heroObj.transform.FindChild("Sprite_hero").GetComponent<UITexture>(), tetxure, hero._clothesIndex, UIDrawCall.Clipping.AlphaClip);

				heroObj.transform.FindChild("Label_lv").GetComponent<UILabel>().text = "Lv. " + hero._level.ToString();

				string className = Util.GetHeroClassSpriteName(hero._classType);
				heroObj.transform.FindChild("Sprite_class").GetComponent<UISprite>().spriteName = className;
				
				heroObj.SetActive(true);	

				// The suffix is the index in the team's hero list, not in _heroReviveList, and
				// OnClick relies on this when it looks the hero up again.
				heroObj.name = "hero" + i.ToString();
				_heroReviveList.Add(heroObj);
			}
		}

		// Entries are centred on x = 0, _batchOffset apart, with the first on the right. With the
		// offset at 200, two heroes sit at 100 and -100, and four sit at 300, 100, -100 and -300.
		// No position is set here for zero or more than four entries.
		switch(_heroReviveList.Count)
		{
		case 1:
			_heroReviveList[0].transform.localPosition = new Vector3(0, 0, 0);
			break;
		case 2:
			_heroReviveList[0].transform.localPosition = new Vector3(_batchOffset*0.5f, 0, 0);
			_heroReviveList[1].transform.localPosition = new Vector3(-_batchOffset*0.5f, 0, 0);
			break;
		case 3:
			_heroReviveList[0].transform.localPosition = new Vector3(_batchOffset, 0, 0);
			_heroReviveList[1].transform.localPosition = new Vector3(0, 0, 0);
			_heroReviveList[2].transform.localPosition = new Vector3(-_batchOffset, 0, 0);
			break;
		case 4:
			_heroReviveList[0].transform.localPosition = new Vector3(_batchOffset*0.5f+_batchOffset, 0, 0);
			_heroReviveList[1].transform.localPosition = new Vector3(_batchOffset*0.5f, 0, 0);
			_heroReviveList[2].transform.localPosition = new Vector3(-_batchOffset*0.5f, 0, 0);
			_heroReviveList[3].transform.localPosition = new Vector3(-_batchOffset*0.5f-_batchOffset, 0, 0);
			break;
		}
	}

	public void Deactivate()
	{
		_isActive = false;

		// The clones are destroyed on every close, so the next Activate rebuilds the list from the
		// current hp values.
		for(int i = 0; i < _heroReviveList.Count; ++i)
		{
			UnityEngine.Object.Destroy(_heroReviveList[i]);
		}
		_heroReviveList.Clear();

		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

		_reviveUi.SetActive(false);
	}
	
	public void OnClick(GameObject uiObj)
	{
		if(_reviveUi.activeInHierarchy == false)
			return;

		switch(uiObj.gameObject.name)
		{
		case "Bn_Cancel":
			_reviveHeroId	= -1;
			Deactivate();
			break;
			
		default:
			if(uiObj.gameObject.name.StartsWith("hero"))
			{
				int idx = -1;
				idx = System.Convert.ToInt32(uiObj.gameObject.name.Substring("hero".Length));

				TeamData.Team team = GameData.GetTeam(GameData._dungeonData._teamId);
				// The team is looked up again here, so the parsed index must still match the team
				// list that Activate walked.
				TeamData.Team.DpHero dpHero = team._dpHeroList[idx];
				_reviveHeroId = (int)dpHero._id;

				Deactivate();
			}
			break;
		}
	}

	public void	Update()
	{
	}
}
