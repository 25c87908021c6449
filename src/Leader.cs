/*
 * Shows one leader panel. View looks up a hero's name, leader skill, skill description and icons
 * in the hero and skill tables and writes them into child widgets, or empties them when the hero
 * is null. Active and Deactive only toggle the object. The shown hero is kept and exposed through
 * Hero, which LeaderChange reads when a change is confirmed. OnGameEvent and OnClick do nothing.
 */
using UnityEngine;
using static Pj1;

public class Leader
{
    bool _isActive = false;
    GameObject _go;
    HeroData.Hero _hero;

    public void Init(GameObject go)
    {
        _go = go;
    }

    public void Uninit()
    {
        _hero = null;
        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Active()
    {
        _isActive = true;
        _go.SetActive(true);
    }

    public void Deactive()
    {
        _isActive = false;
        _go.SetActive(false);
    }

    public HeroData.Hero Hero
    {
        get { return _hero; }
    }

    public bool OnGameEvent(GameEvent gameEvent, object eventData)
    {
        return false;
    }

    public void OnClick(GameObject uiObj)
    {

    }

    public void View(HeroData.Hero leader)
    {
        // Stored before drawing, so Hero returns the last value passed, even null.
        _hero = leader;

        // Children are looked up on each call instead of being cached in Init.
        UILabel lbl_name = _go.transform.Find("Label_Name").GetComponent<UILabel>();
        UILabel lbl_skillName = _go.transform.Find("Label_SkillName").GetComponent<UILabel>();
        UILabel lbl_option = _go.transform.Find("Label_Option").GetComponent<UILabel>();
        UITexture txur_lSkillIcon = _go.transform.Find("Sprite_LeaderSkill").GetComponent<UITexture>();
        UITexture txur_Thum = _go.transform.Find("Sprite_Thumb").GetComponent<UITexture>();

        if (txur_Thum != null)
        {
            if (leader != null)
            {
                string res = Util.GetHeroThumbSpriteName(leader._code);
                Util.SetHeroThumb(txur_Thum, res, leader._clothesIndex, cliping: UIDrawCall.Clipping.None);
            }
            else
            {
                // With no leader, the thumbnail's material is unloaded and both material and
                // texture are cleared, so no previous image stays.
                ResourcesBundle.UnloadAsset(txur_Thum.material);
                txur_Thum.material = null;
                txur_Thum.mainTexture = null;
            }
        }
        
        if (lbl_name != null)
        {
            if (leader != null)
                lbl_name.text = TableData.GetStr("db_hero", leader._code.ToString(), "name");
            else
                lbl_name.text = string.Empty;
        }

        if (lbl_skillName != null)
        {
            if (leader != null)
            {
                // The hero row's l_skill column holds the skill id; null, empty or "0" means no
                // leader skill.
                string skillId = TableData.GetStr("db_hero", leader._code.ToString(), "l_skill");
                if (skillId != null && 
                    skillId != string.Empty && 
                    skillId != string.Empty && 
                    skillId != "0")
                {
                    lbl_skillName.text = TableData.GetStr("db_skill", skillId, "name");
                }
                else
                {
                    // A hero without a leader skill shows the localized text_no_leader_skill line,
                    // while the description below is left empty.
                    lbl_skillName.text = TableData.GetStr("db_text_ui", "text_no_leader_skill", "text");
                }
            }
            else
            {
                lbl_skillName.text = string.Empty;
            }
        }

        if (lbl_option != null)
        {
            if (leader != null)
            {
                string skillId = TableData.GetStr("db_hero", leader._code.ToString(), "l_skill");
                if (skillId != null &&
                    skillId != string.Empty &&
                    skillId != string.Empty &&
                    skillId != "0")
                {
                    // The skill description goes through BattleUi.MakeNGUIColorText before
                    // display.
                    lbl_option.text = BattleUi.MakeNGUIColorText(TableData.GetStr("db_skill", skillId, "desc"));
                }
                else
                {
                    lbl_option.text = string.Empty;
                }
            }
            else
            {
                lbl_option.text = string.Empty;
            }
        }

        if (txur_lSkillIcon != null)
        {
            if (leader != null)
            {
                // The icon has its own l_skillicon column, checked with the same null, empty and
                // "0" rules; otherwise the icon is cleared.
                string skillIcon = TableData.GetStr("db_hero", leader._code.ToString(), "l_skillicon");
                if (skillIcon != null &&
                    skillIcon != string.Empty &&
                    skillIcon != string.Empty &&
                    skillIcon != "0")
                {
                    Util.SetSkillIcon(txur_lSkillIcon, skillIcon);
                }
                else
                {
                    Util.ClearSkillIcon(txur_lSkillIcon);
                }
            } 
            else
            {
                Util.ClearSkillIcon(txur_lSkillIcon);
            }
        }
    }
}
