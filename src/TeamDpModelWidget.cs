using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the hero models of one team on its deploy grid; each placed hero gets a model from the
/// hero model pool inside the grid frame Hero_{x}_{y}.
/// </summary>
public class TeamDpModelWidget
{
	public class DpHeroModel
	{
		public uint _heroId;
		public GameObject _heroModelFrame;
		public GameObject _heroModelGo;
	}

	Transform _rootTr;
	List<DpHeroModel> _dpHeroModelList = new List<DpHeroModel>();

	public void Init(Transform rootTr)
	{
		_rootTr = rootTr;
	}

	public void Uninit()
	{
		Clear();
		_rootTr = null;
	}

	public void Activate()
	{
		_rootTr.gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		Clear();
	}

	/// <summary>
	/// isMyTeam takes the clothes from the user's own heroes; another user's team uses the ones
	/// its deploy entries carry.
	/// </summary>
	public void Renew(TeamData.Team team, bool isMyTeam)
	{
		Clear();

		foreach (TeamData.Team.DpHero dpHero in team._dpHeroList)
		{
			DpHeroModel model = new DpHeroModel();
			model._heroId = dpHero._id;
			model._heroModelFrame = _rootTr.Find(string.Format("Hero_{0}_{1}", dpHero._pos._x, dpHero._pos._y)).gameObject;
			model._heroModelFrame.SetActive(true);

			int clothesIndex = isMyTeam ? GameData._heroData.GetHeroData(dpHero._id)._clothesIndex : dpHero._clothesIndex;
			model._heroModelGo = Pj1._gameMgr.PopHeroModel(model._heroModelFrame, dpHero._code.ToString(), clothesIndex);
			_dpHeroModelList.Add(model);
		}
	}

	public DpHeroModel GetDpHeroModel(uint heroId)
	{
		return _dpHeroModelList.Find(m => m._heroId == heroId);
	}

	void Clear()
	{
		foreach (DpHeroModel model in _dpHeroModelList)
		{
			Pj1._gameMgr.GiveBackHeroModel(model._heroModelGo);
		}
		_dpHeroModelList.Clear();
	}
}
