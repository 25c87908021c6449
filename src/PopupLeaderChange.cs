/*
 * Shows a leader-picking popup for one team. Init binds one shared Leader display and five hero
 * cells to child objects of the page. Active fills them from a team and shows the page. On Bn_Ok,
 * OnClick passes the hero id that the shared Leader currently holds to the handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupLeaderChange
{
	public delegate void OnChangeHandle(uint id);
	private OnChangeHandle _onChangeHandler;
	private GameObject _pageGo;
	private Leader _leader;
	private List<LeaderChangeCell> _heroCellList;
	private bool _isActive;

	public void Init(GameObject pageGo, OnChangeHandle onChangeHandler)
	{
		_pageGo = pageGo;
		_pageGo.SetActive(false);
		NGUITools.SetLayer(_pageGo, 20);

		_onChangeHandler = onChangeHandler;

		_leader = new Leader();
		_leader.Init(_pageGo.transform.Find("Leader").gameObject);

		_heroCellList = new List<LeaderChangeCell>();
		for (var i = 0; i < 5; ++i)
		{
			string name = string.Format("Hero_{0}", i);
			LeaderChangeCell cell = new LeaderChangeCell();
			// Each cell gets _leader.View as its callback, so all five cells feed the one Leader
			// display whose Hero is read back on Bn_Ok.
			cell.Init(_pageGo.transform.Find(name).gameObject, _leader.View);
			_heroCellList.Add(cell);
		}
	}

	public void Uninit()
	{
		for (var i = 0; i < _heroCellList.Count; ++i)
		{
			_heroCellList[i].Uninit();
		}
		_heroCellList.Clear();

		_onChangeHandler = null;

		_leader.Uninit();
		_leader = null;

		_pageGo = null;
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public void Active(TeamData.Team team)
	{
		_isActive = true;

		// 리더 설정
		HeroData.Hero leaderHero = GameData._heroData.GetHeroData(team._leaderHeroId);
		_leader.View(leaderHero);

		for (var i = 0; i < _heroCellList.Count; ++i)
		{
			// Cells past the team's deployed heroes get id 0 and no leader flag. For example, with
			// 3 deployed heroes, cells 3 and 4 get (0, false).
			if ((team._dpHeroList.Count - 1) >= i)
			{
				_heroCellList[i].SetData(team._dpHeroList[i]._id, (team._leaderHeroId == team._dpHeroList[i]._id));
			}
			else
			{
				_heroCellList[i].SetData(0, false);
			}
			_heroCellList[i].Draw();
		}

		_pageGo.SetActive(true);
	}

	public void Deactive()
	{
		_isActive = false;
		_pageGo.SetActive(false);
	}

	public void OnClick(GameObject uiObj)
	{
		if (IsActive() == false)
		{
			return;
		}

		switch (uiObj.name)
		{
		case "Bn_Ok":
			if (_onChangeHandler != null)
			{
				// Sends the hero the shared Leader shows at this moment, which may differ from the
				// team's leader when the popup opened.
				_onChangeHandler(_leader.Hero._id);
			}
			Deactive();
			break;
		case "Bn_Cancel":
			Deactive();
			break;
		}

		// The active check ran before the switch, so cells still get this click even after Ok or
		// Cancel deactivated the page.
		for (var i = 0; i < _heroCellList.Count; ++i)
		{
			_heroCellList[i].OnClick(uiObj);
		}
	}
}
