/*
 * One entry in a list of heroes to pick a leader from. SetData loads a hero by id from the normal
 * hero data and marks it selected if it is the leader. Draw fills the thumbnail, level, class,
 * grade and crown, or hides the entry when no hero was found. Every cell receives every click: the
 * clicked one becomes selected and reports its hero to the view handler, while the others
 * deselect, keeping one selection among the cells.
 */
using UnityEngine;

public class LeaderChangeCell
{
    public FormationEdit.OnViewHandler _onViewHandler;
    GameObject go;
    GameObject leaderIconGo;
    GameObject selectGo;

    bool _isSelect = false;
    bool _isLeader = false;
    HeroData.Hero _hero;

    UITexture txur_hero;
    UISprite sprt_class;
    UISprite sprt_grade;
    UISprite sprt_grade_bg;
    UILabel lbl_level;

    public void Init(GameObject _go, FormationEdit.OnViewHandler onViewHandler)
    {
        go = _go;
        _onViewHandler = onViewHandler;

        // Unlike FormationCell, every child is required here; a missing one throws in Init when
        // .gameObject or GetComponent is read from a null result.
        leaderIconGo = go.transform.Find("Sprite_King").gameObject;
        selectGo = go.transform.Find("Sprite_Select").gameObject;

        txur_hero = go.transform.FindChild("Sprite_HeroThum").GetComponent<UITexture>();
        sprt_class = go.transform.FindChild("Sprite_Class").GetComponent<UISprite>();
        sprt_grade = go.transform.FindChild("Sprite_Grade").GetComponent<UISprite>();
		sprt_grade_bg = go.transform.FindChild("Sprite_GradeBG").GetComponent<UISprite>();
        lbl_level = go.transform.FindChild("Label_Lv").GetComponent<UILabel>();
    }
    
    public void Uninit()
    {
        _onViewHandler = null;
        _isSelect = false;
        _isLeader = false;
        _hero = null;

        txur_hero = null;
        sprt_class = null;
        sprt_grade = null;
		sprt_grade_bg = null;
		lbl_level = null;

        leaderIconGo = null;
        selectGo = null;

        go = null;
    }

    public void Active()
    {
        go.SetActive(true);
    }

    public void Deactive()
    {
        go.SetActive(false);
    }

    public bool IsEmpty()
    {
        return (_hero == null);
    }

    public void SetData(uint heroId, bool isLeader = false)
    {
        _hero = GameData._heroData.GetHeroData(heroId);
        _isLeader = isLeader;
        // The leader starts out selected, so the list opens with the current leader highlighted.
        IsSelect = _isLeader;
    }

    public void Draw()
    {
        if (_hero != null)
        {
            string classSprite = Util.GetHeroClassSpriteName(_hero._classType);
            string gradeSprite = Util.GetHeroGradeSpriteName(_hero._code.ToString());
            string gradeBgSprite = Util.GetHeroGradeBgSpriteName(_hero._code.ToString());

            // Takes the hero code directly and uses alpha clipping, unlike the formation slots.
            Util.SetHeroThumb(txur_hero, _hero._code, _hero._clothesIndex, cliping: UIDrawCall.Clipping.AlphaClip);

            lbl_level.text = string.Format("Lv{0}", _hero._level);
            sprt_class.spriteName = classSprite;
            sprt_grade.spriteName = gradeSprite;
            sprt_grade_bg.spriteName = gradeBgSprite;
            leaderIconGo.SetActive(_isLeader);

            Active();
        }
        else
        {
            Deactive();
        }
    }

    public void OnClick(GameObject uiObj)
    {
        // Hidden cells ignore clicks and keep their selection state.
        if (!go.activeInHierarchy )
            return;

        // Only clicks on objects whose name contains "Hero_" affect selection; other buttons leave
        // it untouched.
        if (!uiObj.name.Contains("Hero_"))
            return;
        
        // Each cell compares the clicked object with its own root: a match selects this cell, and
        // every other visible cell deselects.
        if (uiObj == go)
        {
            if (_onViewHandler != null)
                _onViewHandler(_hero);

            IsSelect = true;
        }
        else
        {
            IsSelect = false;
        }
    }

    public bool IsSelect
    {
        get { return _isSelect; }
        set
        {
            _isSelect = value;
            selectGo.SetActive(_isSelect);
        }
    }
}
