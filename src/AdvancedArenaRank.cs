/*
 * Fills a rank panel under a given transform with a tier icon, current and best points, and either
 * a tier-and-rank line or a level-and-name line. The no-argument Draw reads the player's own data
 * from GameData._advancedArenaData. The five-argument overload shows a user's level and name
 * instead of a ranking. Both overloads load a tier-specific effect prefab and attach it one layer
 * above the panel. Uninit destroys the stored effect and drops the references.
 */
using UnityEngine;

public class AdvancedArenaRank
{
    private Transform trsf_rank;

    private GameObject go_tier_effect = null;

    private UILabel lbl_point;
    private UILabel lbl_best_point;

    private UILabel lbl_rank;
    private UILabel lbl_name;

    private UISprite sprt_tier;

    public void Init(Transform _trsf_rank)
    {
        if (_trsf_rank == null)
        {
            Util.Assert(false, "AdvancedArenaRank.cs/Init()/_trsf_rank ? null");
            return;
        }

        trsf_rank = _trsf_rank;
        trsf_rank.gameObject.SetActive(true);

        lbl_point = trsf_rank.Find("LadderPoint/Label_Point").GetComponent<UILabel>();
        lbl_best_point = trsf_rank.Find("LadderPoint/Label_Best_Point").GetComponent<UILabel>();

        // The rank and name labels are optional in the prefab. A panel without Label_Rank can only
        // use the name overload, and one without Label_name only the ranking overload.
        if (trsf_rank.Find("Label_Rank") != null)
            lbl_rank = trsf_rank.Find("Label_Rank").GetComponent<UILabel>();

        if (trsf_rank.Find("Label_name") != null)
            lbl_name = trsf_rank.Find("Label_name").GetComponent<UILabel>();

        sprt_tier = trsf_rank.Find("Sprite_Tier").GetComponent<UISprite>();
    }

    public void Uninit()
    {
        lbl_best_point = null;
        lbl_point = null;
        lbl_rank = null;
        lbl_name = null;

        sprt_tier = null;
        // Only the reference is dropped; the panel itself belongs to whoever passed it to Init.
        trsf_rank = null;

        if (go_tier_effect != null)
            GameObject.Destroy(go_tier_effect);

        go_tier_effect = null;
    }

    public void Draw()
    {
        Draw((int)GameData._advancedArenaData.MyTier, GameData._advancedArenaData.Rank,
             GameData._advancedArenaData.Point, GameData._advancedArenaData.BestPoint);
    }

    public void Draw(int tier, int ranking, int point, int best_point)
    {
        string tierKey = string.Format("pvpClass_{0:D3}", tier);
        sprt_tier.spriteName = tierKey;

        // N0 groups thousands, for example 12345 shows as "12,345" with the current culture's
        // separator.
        lbl_point.text = string.Format("{0:N0}", point);
        lbl_best_point.text = string.Format("{0:N0}", best_point);

        // The title_ranker text holds a {0} for the ranking. The tier name from
        // "advanced_arena_league_N" goes in front of it, separated by a space.
        string num = TableData.GetStr("db_text_ui", "title_ranker", "text");
        num = string.Format(num, ranking);

        string tierText = string.Format("advanced_arena_league_{0}", tier);
        string tierName = TableData.GetStr("db_text_ui", tierText, "text");

        lbl_rank.text = string.Format("{0} {1}", tierName, num);

        // 승급 이펙트 처리(Tier마다 다른 이펙트를 적용 시킨다)
        string path = string.Format("UiPage/AdvancedArena/Tier_Effect_{0:D3}", tier);
        // The attached instance is kept in go_tier_effect so that Uninit can destroy it.
        GameObject uiObj = ResourcesBundle.Load(path) as GameObject;

        go_tier_effect = Util.AddChild(trsf_rank.gameObject, uiObj, true);
        go_tier_effect.SetActive(true);
        Util.SetLayer(go_tier_effect.transform, trsf_rank.gameObject.layer + 1);
    }

    public void Draw(int tier, int point, int best_point, string userName, int userLevel)
    {
        string tierKey = string.Format("pvpClass_{0:D3}", tier);
        sprt_tier.spriteName = tierKey;

        lbl_point.text = string.Format("{0:N0}", point);
        lbl_best_point.text = string.Format("{0:N0}", best_point);
        // Level 12 with name "Player" shows as "Lv12 Player".
        lbl_name.text = string.Format("Lv{0} {1}", userLevel, userName);

        // 승급 이펙트 처리(Tier마다 다른 이펙트를 적용 시킨다)
        string path = string.Format("UiPage/AdvancedArena/Tier_Effect_{0:D3}", tier);
        GameObject uiObj = ResourcesBundle.Load(path) as GameObject;

        go_tier_effect = Util.AddChild(trsf_rank.gameObject, uiObj, true);
        go_tier_effect.SetActive(true);
        Util.SetLayer(go_tier_effect.transform, trsf_rank.gameObject.layer + 1);
    }
}
