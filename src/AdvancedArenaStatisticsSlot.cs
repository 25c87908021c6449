/*
 * Drives one row of an arena statistics display. The row has a grade frame sprite, a hero
 * thumbnail and five statistic components: kills, damage inflicted, damage received, total heal
 * and action count. Init must run before DrawEmpty or Draw, because it looks up every child by a
 * fixed name and those methods use the stored references without checking them. Draw looks up the
 * statistics record for a team and hero in GameData._advancedArenaData and passes each value, with
 * the best count for the same key, to its component. DrawEmpty resets and hides the row, and
 * Uninit drops the references.
 */
using UnityEngine;

public class AdvancedArenaStatisticsSlot
{
    private Transform trsf_slot;
	private UISprite sprt_grade;
	private UITexture txur_thumb;
    /// <summary>
    /// Each of the five components is filled from the StatisticsKeys entry of the same name in
    /// Draw.
    /// </summary>
    private AdvancedArenaStatisticsCompnent comp_statistics_kills;
    private AdvancedArenaStatisticsCompnent comp_statistics_inflicted;
    private AdvancedArenaStatisticsCompnent comp_statistics_received;
    private AdvancedArenaStatisticsCompnent comp_statistics_heal;
    private AdvancedArenaStatisticsCompnent comp_statistics_action;
	
    public AdvancedArenaStatisticsSlot()
	{
		;
	}
	
    /// <summary>
    /// On a null transform this only asserts and leaves every field unset. Each Find path below
    /// must exist, because GetComponent is called straight on the Find result and a missing child
    /// throws.
    /// </summary>
    public void Init(Transform _trsf_slot)
    {
        if(_trsf_slot != null)
		{
			trsf_slot = _trsf_slot;
			trsf_slot.gameObject.SetActive(true);

			sprt_grade = trsf_slot.Find("Sprite_Grade").GetComponent<UISprite>();
			// The frame starts dimmed, black at half alpha, which is the same look DrawEmpty
			// restores.
			sprt_grade.color = Color.black;
			sprt_grade.alpha = 0.5f;

			txur_thumb = trsf_slot.Find("Texture_Thumb").GetComponent<UITexture>();
			comp_statistics_kills = trsf_slot.Find("KillCount").GetComponent<AdvancedArenaStatisticsCompnent>();
			comp_statistics_inflicted = trsf_slot.Find("InflictedDamage").GetComponent<AdvancedArenaStatisticsCompnent>();
			comp_statistics_received = trsf_slot.Find("ReceivedDamage").GetComponent<AdvancedArenaStatisticsCompnent>();
			comp_statistics_heal = trsf_slot.Find("TotalHeal").GetComponent<AdvancedArenaStatisticsCompnent>();
			comp_statistics_action = trsf_slot.Find("ActionCount").GetComponent<AdvancedArenaStatisticsCompnent>();
		}
		else
		{
			Util.Assert(false, "AdvancedArenaStatisticsSlot.cs/Init()/_trsf_slot ? null");
		}
    }

	/// <summary>
	/// The thumbnail's texture and material are cleared before its reference is dropped. The
	/// thumbnail is used without a null check, so this needs a successful Init first.
	/// </summary>
	public void Uninit()
	{
		sprt_grade = null;
		txur_thumb.mainTexture = null;
        txur_thumb.material = null;
        txur_thumb = null;
		comp_statistics_kills = null;
		comp_statistics_inflicted = null;
		comp_statistics_received = null;
		comp_statistics_heal = null;
		comp_statistics_action = null;
        trsf_slot = null;
	}

	public void DrawEmpty()
	{
		// Hero code 0 is passed to GetStrokeSprtName, so whatever grade Util.GetHeroGrade reports
		// for 0 selects the frame. Any grade outside 1 to 7 falls to the B frame.
		sprt_grade.spriteName = GetStrokeSprtName(0);
		sprt_grade.color = Color.black;
		sprt_grade.alpha = 0.5f;
        txur_thumb.mainTexture = null;
        txur_thumb.material = null;
		comp_statistics_kills.Empty();
		comp_statistics_inflicted.Empty();
		comp_statistics_received.Empty();
		comp_statistics_heal.Empty();
		comp_statistics_action.Empty();
		// The slot is hidden last, and Draw turns it back on before it fills it.
		trsf_slot.gameObject.SetActive(false);
	}

    public void Draw(string team, TeamData.Team.DpHero dh)
	{
		trsf_slot.gameObject.SetActive(true);
        // The hero code is turned into a string to key the lookup. A null result means no record
        // exists for this team and hero.
        AdvancedArenaData.BattleResultStatistics stats = GameData._advancedArenaData.GetStatistics(team, dh._code.ToString());
		Util.SetHeroThumb(txur_thumb, dh._code, dh._clothesIndex);
		sprt_grade.spriteName = GetStrokeSprtName(dh._code);
		sprt_grade.color = Color.white;
		sprt_grade.alpha = 1.0f;

		if(stats != null)
		{
            // All five values are set before any circle or count is drawn. Each call pairs the
            // hero's value with GetBestCount for the same key.
            comp_statistics_kills.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.KillCount], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.KillCount));
            comp_statistics_inflicted.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.InflictedDamage], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.InflictedDamage));
            comp_statistics_received.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.ReceivedDamage], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.ReceivedDamage));
            comp_statistics_heal.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.TotalHeal], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.TotalHeal));
            comp_statistics_action.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.ActionCount], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.ActionCount));
			comp_statistics_kills.DrawCircle();
			comp_statistics_inflicted.DrawCircle();
			comp_statistics_received.DrawCircle();
			comp_statistics_heal.DrawCircle();
			comp_statistics_action.DrawCircle();
			comp_statistics_kills.DrawCount();                              
			comp_statistics_inflicted.DrawCount();                          
			comp_statistics_received.DrawCount();                           
			comp_statistics_heal.DrawCount();                               
			comp_statistics_action.DrawCount();
		}
		else
		{
            // When there is no record, a fresh BattleResultStatistics tagged with this hero's code
            // stands in. Its statisticsData is read with the same five keys so the circles still
            // draw against the best counts.
            stats = new AdvancedArenaData.BattleResultStatistics();
            stats.HeroCode = (int)dh._code;
            comp_statistics_kills.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.KillCount], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.KillCount));
            comp_statistics_inflicted.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.InflictedDamage], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.InflictedDamage));
            comp_statistics_received.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.ReceivedDamage], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.ReceivedDamage));
            comp_statistics_heal.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.TotalHeal], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.TotalHeal));
            comp_statistics_action.SetValue(stats.statisticsData[AdvancedArenaData.StatisticsKeys.ActionCount], GameData._advancedArenaData.GetBestCount(AdvancedArenaData.StatisticsKeys.ActionCount));
			comp_statistics_kills.DrawCircle();
			comp_statistics_inflicted.DrawCircle();
			comp_statistics_received.DrawCircle();
			comp_statistics_heal.DrawCircle();
			comp_statistics_action.DrawCircle();
			// This branch empties the number labels instead of calling DrawCount, so a hero
			// without a record shows circles but no counts.
			comp_statistics_kills.Empty();
            comp_statistics_inflicted.Empty();
            comp_statistics_received.Empty();
            comp_statistics_heal.Empty();
            comp_statistics_action.Empty();
		}
	}
	
    // Private Function ============================================================================
	private string GetStrokeSprtName(uint heroCode)
	{
        string sprtName = string.Empty;
        int grade = Util.GetHeroGrade((int)heroCode);
        switch (grade)
        {
            case 7:
            case 6:
                {
                    sprtName = "strokeS_S_001";
                    break;
                }
            case 5:
                {
                    sprtName = "strokeS_A_001";
                    break;
                }
            case 4:
            case 3:
                {
                    sprtName = "strokeS_B_001";
                    break;
                }
            case 2:
            case 1:
                {
                    sprtName = "strokeS_D_001";
                    break;
                }
            default:
                {
                    sprtName = "strokeS_B_001";
                    break;
                }
        }
        return sprtName;
	}
}
