/*
 * Shows an opponent's troop panel inside a tooltip: name and level from the strings given to Init,
 * arena rank from the advanced arena's other-player info, and for each of three teams the leader's
 * thumbnail and grade and the team's summed power. A subclass must create _troopInfoGo and
 * _tooltipGo before calling base Init, which keeps the XML root, builds the rank view, registers
 * OnClick and draws. Clicking a unit button opens a CommonUnit tooltip for that team; Uninit
 * unregisters and destroys both objects.
 */
using System;
using System.Xml;
using UnityEngine;

public class CommonTroopInfo
{
	private bool isActive;

	private bool isCompare;

	private string userId;

	private string userName;

	private string userLevel;

	protected CommonTooltip _tooltip;

	protected GameObject _tooltipGo;

	protected GameObject _troopInfoGo;

	/// <summary>
	/// Root element of the Init document, passed on to each unit tooltip.
	/// </summary>
	private XmlNode resNode;

	private AdvancedArenaRank adv_rank;

	public CommonTroopInfo()
	{
	}

	private void Draw()
	{
		int rank;
		int point;
		int bestPoint;
		UILabel nameLabel = _troopInfoGo.transform.Find("Label_Name").GetComponent<UILabel>();
		nameLabel.text = string.Format("Lv{0} {1}", userLevel, userName);
		AdvancedArenaData.BaseInfo otherInfo = GameData._advancedArenaData.GetOtherInfo();
		int curTier = (int)otherInfo.CurTier;
		rank = otherInfo.Rank;
		point = otherInfo.Point;
		bestPoint = otherInfo.BestPoint;
		adv_rank.Draw(curTier, rank, point, bestPoint);
		// Three team slots, Bn_Unit_0 to Bn_Unit_2, each filled from GetOtherTeam with the same
		// index.
		for (int i = 0; i < 3; i++)
		{
			string infoPath = string.Format("Bn_Unit_{0}/Info", i);
			Transform infoTr = _troopInfoGo.transform.Find(infoPath);
			UILabel powerLabel = infoTr.Find("Label_Power").GetComponent<UILabel>();
			TeamData.Team otherTeam = GameData._advancedArenaData.GetOtherTeam(i);
			int totalPower = 0;
			for (int j = 0; j < otherTeam._dpHeroList.Count; j++)
			{
				uint heroId = otherTeam._dpHeroList[j]._id;
				HeroData.Hero heroData = GameData._advancedArenaData.GetOtherHeroData().GetHeroData(heroId);
				// Only the leader hero sets the slot's thumbnail and grade sprites; every hero's
				// power, counted with its items, adds to the total.
				if (otherTeam._dpHeroList[j]._id == otherTeam._leaderHeroId)
				{
					UITexture thumbTexture = infoTr.Find("Texture_Thumb").GetComponent<UITexture>();
					UISprite gradeSprite = infoTr.Find("Sprite_Grade").GetComponent<UISprite>();
					UISprite gradeBgSprite = infoTr.Find("Sprite_Grade_Bg").GetComponent<UISprite>();
					Util.SetHeroThumb(thumbTexture, heroData._code, heroData._clothesIndex, false, UIDrawCall.Clipping.AlphaClip);
					string heroGradeSpriteName = Util.GetHeroGradeSpriteName(heroData._code.ToString());
					string heroGradeBgSpriteName = Util.GetHeroGradeBgSpriteName(heroData._code.ToString());
					gradeSprite.spriteName = heroGradeSpriteName;
					gradeBgSprite.spriteName = heroGradeBgSpriteName;
				}
				totalPower = totalPower + heroData.GetTotalPower(GameData._advancedArenaData.GetOtherItemList(heroData._id));
			}
			powerLabel.text = string.Format("{0:N0}", totalPower);
		}
	}

	/// <summary>
	/// _troopInfoGo must already be set, since the rank view is found under it; this class itself
	/// never assigns it.
	/// </summary>
	public virtual void Init(CommonTooltip tooltip, XmlDocument outputDoc, string _userId, string _userName, string _userLevel, bool _isCompare = false)
	{
		this.resNode = outputDoc.DocumentElement;
		userId = _userId;
		userName = _userName;
		userLevel = _userLevel;
		isCompare = _isCompare;
		adv_rank = new AdvancedArenaRank();
		adv_rank.Init(_troopInfoGo.transform.Find("MyRank"));
		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));
		Active();
	}

	public void Uninit()
	{
		Deactive();
		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);
		resNode = null;
		if (adv_rank != null)
		{
			adv_rank.Uninit();
		}
		adv_rank = null;
		if (_troopInfoGo != null)
		{
			UnityEngine.Object.Destroy(_troopInfoGo);
		}
		_troopInfoGo = null;
		if (_tooltipGo != null)
		{
			UnityEngine.Object.Destroy(_tooltipGo);
		}
		_tooltipGo = null;
		_tooltip = null;
	}

	public void Active()
	{
		isActive = true;
		Draw();
		_troopInfoGo.SetActive(true);
	}

	public void Deactive()
	{
		isActive = false;
		_troopInfoGo.SetActive(false);
	}

	public bool IsActive()
	{
		return isActive;
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		if (!isActive)
		{
			return false;
		}
		return false;
	}

	public void OnClick(GameObject uiObj)
	{
		if (!this.isActive)
		{
			return;
		}
		string buttonName = uiObj.name;
		if (buttonName != null)
		{
			// Bn_Tooltip_Close does nothing here; a slot button and its info button open the same
			// team.
			if (!(buttonName == "Bn_Tooltip_Close"))
			{
				if (buttonName == "Bn_Unit_0" || buttonName == "Bn_UnitInfo_0")
				{
					UnitInfo(0);
					return;
				}
				if (buttonName == "Bn_Unit_1" || buttonName == "Bn_UnitInfo_1")
				{
					UnitInfo(1);
					return;
				}
				if (buttonName != "Bn_Unit_2" && buttonName != "Bn_UnitInfo_2")
				{
					return;
				}
				else
				{
					UnitInfo(2);
					return;
				}
			}
		}
	}

	public void UnitInfo(int index)
	{
		// Outside compare mode the new tooltip goes opposite this one: the left position maps to
		// the right, any other position to the left. In compare mode it reuses this tooltip's
		// position.
		Vector3 localPosition = _tooltipGo.transform.localPosition;
		if (!isCompare)
		{
			if (localPosition == CommonUi._tooltipLeftPos)
			{
				localPosition = CommonUi._tooltipRightPos;
			}
			else
			{
				localPosition = CommonUi._tooltipLeftPos;
			}
		}
		string unitId = GameData._advancedArenaData.GetOtherTeam(index)._id.ToString();
		CommonTooltip commonTooltip = new CommonTooltip();
		commonTooltip.Init(_tooltipGo.transform.parent.gameObject, localPosition, false, false);
		commonTooltip.SetFrame(new CommonUnit(), resNode, unitId, userName, userLevel, _tooltip._useOppositeSideAdditionalView, isCompare, true);
	}
}
