/*
 * Shows three teams with a summed power label under each. It uses three AdvancedArenaUnit views
 * named Unit_0 to Unit_2 and labels named Power/Label_Power_0 to Power/Label_Power_2. Draw shows
 * the player's saved teams using the player's hero data. DrawOtherTeam shows a supplied team array
 * using the opponent hero and item lookups in GameData._advancedArenaData.
 */
using UnityEngine;

public class AdvancedArenaUnitView
{
	private Transform trsf_unitView;
	private GameObject go_empty;
	private UILabel[]  lbl_power;

	private AdvancedArenaUnit[] adv_unit;

	public AdvancedArenaUnitView()
	{
		;
	}

	public void Init(Transform _unitView)
	{
		if(_unitView != null)
		{
			trsf_unitView = _unitView;
			trsf_unitView.gameObject.SetActive(true);

			// The Empty child is optional, and go_empty stays null without it, which Draw checks.
			if(trsf_unitView.Find("Empty") != null)
			{
				go_empty = trsf_unitView.Find("Empty").gameObject;
			}

			lbl_power = new UILabel[3];
			for(int i = 0; i < lbl_power.Length; i++)
			{
				string subName = string.Format("Power/Label_Power_{0}", i);
				lbl_power[i] = trsf_unitView.Find(subName).GetComponent<UILabel>();
			}

			adv_unit = new AdvancedArenaUnit[3];
			for(int i = 0; i < adv_unit.Length; ++i)
			{
				string subName = string.Format("Unit_{0}", i);
				adv_unit[i] = new AdvancedArenaUnit();
				adv_unit[i].Init(i, trsf_unitView.Find(subName));
			}
		}
		else
		{
			Util.Assert(false, "AdvancedUnitView.cs/Init()/_unitView ? null");
		}
	}

	public void Uninit()
	{
		lbl_power = null;
		if(adv_unit != null)
		{
			for(int i = 0; i < adv_unit.Length; ++i)
			{
				adv_unit[i].Uninit();
			}
		}
		adv_unit = null;
		
		go_empty = null;

		trsf_unitView = null;
	}

	public void Draw()
	{
		bool isEmpty = GameData._advancedArenaData.Empty;
		if(go_empty != null)
		{
			go_empty.SetActive(isEmpty);
		}

		for(int i = 0; i < adv_unit.Length; ++i)
		{
			adv_unit[i].Draw();
		}

        // Power is summed per team and shown with "N0", which groups thousands in the current
        // culture, for example 12345 as 12,345. There are only three labels, so the team count
        // must not exceed 3.
        for (int i = 0; i < GameData._advancedArenaData.GetTeamCount; ++i)
		{
            TeamData.Team team = GameData._advancedArenaData.GetTeam(i);
			int totalPower = 0;
			for(int j = 0; j < team._dpHeroList.Count; ++j)
			{
				HeroData.Hero hero = GameData._heroData.GetHeroData(team._dpHeroList[j]._id);
				totalPower += hero.GetTotalPower();
			}
            lbl_power[i].text = ((int)totalPower).ToString("N0");
		}
	}

    /// <summary>
    /// Each of the three units indexes teamArr, so teamArr needs at least three teams. Each hero's
    /// power includes the item list fetched for that hero's id.
    /// </summary>
    public void DrawOtherTeam(TeamData.Team[] teamArr)
    {
        for(int i = 0; i < adv_unit.Length; ++i)
        {
            adv_unit[i].Draw(teamArr[i]);
        }

        for (int i = 0; i < teamArr.Length; ++i)
        {
            TeamData.Team team = teamArr[i];
            int totalPower = 0;
            for (int j = 0; j < team._dpHeroList.Count; ++j)
            {
                HeroData.Hero hero = GameData._advancedArenaData.GetOtherHero(team._dpHeroList[j]._id);
				totalPower += hero.GetTotalPower(GameData._advancedArenaData.GetOtherItemList(hero._id));
            }
            lbl_power[i].text = ((int)totalPower).ToString("N0");
        }
    }
}
