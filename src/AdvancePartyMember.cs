/*
 * Wraps the UI of one party slot. Init caches the slot's child widgets by hierarchy path. SetData
 * stores a hero code, level, class and clothes index, and Draw pushes those values into the label,
 * sprites and thumbnail. A slot is empty when its hero code is 0. Slots whose index is at or
 * beyond the expedition's member maximum show the disabled box and ignore clicks and arrows.
 * OnClick passes the slot index to the handler given at Init, so the owner decides what a click
 * does. Init must run before Draw, the Active calls or OnClick, because they all use the cached
 * objects.
 */
using UnityEngine;

public class AdvancePartyMember {
    public delegate void OnClickHandler(int index);
    OnClickHandler onClickHandler;

    /// <summary>
    /// Stays -1 until Init runs. Draw, OnClick and ActiveClickArrow compare it with MembersMax to
    /// decide whether the slot is usable.
    /// </summary>
    int index = -1;
    int level = 0;
    int classType = 0;
    /// <summary>
    /// A value of 0 means no hero; IsEmpty and Draw both test for it.
    /// </summary>
    int heroCode = 0;
    int clothesIndex = 0;

    GameObject go;
    GameObject infoGo;
    GameObject enableGo;
    GameObject disableGo;
    UILabel lbl_level;
    UISprite sprt_class;
    UISprite sprt_grade;
    UISprite sprt_grade_bg;
    UITexture txur_hero;

    /// <summary>
    /// Every looked-up path must exist under _go. If one is missing, reading .gameObject or
    /// GetComponent on the null result fails.
    /// </summary>
    public void Init(int _index, GameObject _go, OnClickHandler _onClickHandler) {
        index = _index;
        go = _go;
        go.SetActive(true);
        onClickHandler = _onClickHandler;

        infoGo = go.transform.Find("Info").gameObject;
        // Info stays hidden until Draw finds a hero in the slot.
        infoGo.SetActive(false);

        enableGo = go.transform.Find("Sprite_Box").gameObject;
        disableGo = go.transform.Find("Sprite_Box_Disable").gameObject;
        lbl_level = go.transform.Find("Info/Label_Lv").GetComponent<UILabel>();
        sprt_class = go.transform.Find("Info/Sprite_Class").GetComponent<UISprite>();
        sprt_grade = go.transform.Find("Info/Sprite_Grade").GetComponent<UISprite>();
        sprt_grade_bg = go.transform.Find("Info/Sprite_Grade_Bg").GetComponent<UISprite>();
        txur_hero = go.transform.Find("Sprite_Hero").GetComponent<UITexture>();

    }
    /// <summary>
    /// Drops the cached widget references and the click handler.
    /// </summary>
    public void Uninit() {
        onClickHandler = null;

        lbl_level = null;
        sprt_class = null;
        sprt_grade = null;
        sprt_grade_bg = null;
        txur_hero = null;

        infoGo = null;
        go = null;

    }

    public bool IsEmpty()
    {
        return heroCode == 0;
    }
    /// <summary>
    /// Only a clear (hero code 0) redraws at once. A nonzero code waits for an explicit Draw, which
    /// DrawMembers calls right after SetData.
    /// </summary>
    public void SetData(int _heroCode, int _level, int _classType, int _clothesIndex) {
        heroCode = _heroCode;
        clothesIndex = _clothesIndex;
        level = _level;
        classType = _classType;

        if (heroCode == 0) {
            Draw();
        }
    }
    public int GetHeroCode() {
        return heroCode;
    }

    public void Draw() {
        // The two boxes are always opposite. With MembersMax 3, slots 0 to 2 show the enabled box
        // and slot 3 onward the disabled one.
        enableGo.SetActive(index < GameData._expeditionData.MembersMax);
        disableGo.SetActive(index >= GameData._expeditionData.MembersMax);

        infoGo.SetActive(heroCode != 0);

        // Disabled slots are not refreshed here, so their label, sprites and texture keep whatever
        // they last held.
        if (index < GameData._expeditionData.MembersMax)
        {
            if (heroCode != 0)
            {
                string classSprtName = Util.GetHeroClassSpriteName(classType);
                string gradeSprtName = Util.GetHeroGradeSpriteName(heroCode.ToString());
                string gradeBgSprtName = Util.GetHeroGradeBgSpriteName(heroCode.ToString());

                lbl_level.text = string.Format("Lv{0}", level);
                sprt_class.spriteName = classSprtName;
                sprt_grade.spriteName = gradeSprtName;
                sprt_grade_bg.spriteName = gradeBgSprtName;

                Util.SetHeroThumb(txur_hero, (uint)heroCode, clothesIndex);
            }
            else
            {
                // Clearing both texture and material keeps the previous hero's thumbnail from
                // staying on an emptied slot.
                txur_hero.mainTexture = null;
                txur_hero.material = null;

                lbl_level.text = string.Empty;
                sprt_class.spriteName = string.Empty;
                sprt_grade.spriteName = string.Empty;
                sprt_grade_bg.spriteName = string.Empty;
            }
        }
    }

    /// <summary>
    /// The default false hides the arrow. Slots past the member maximum are never touched.
    /// </summary>
    public void ActiveClickArrow(bool act = false) {
        if (index < GameData._expeditionData.MembersMax)
        {
            go.transform.Find("Select_Arrow").gameObject.SetActive(act);
        }
    }
    /// <summary>
    /// Only occupied slots toggle their delete button.
    /// </summary>
    public void ActiveDeleteButton(bool act = false) {
        if (!IsEmpty()) {
            go.transform.Find("Bn_Delete").gameObject.SetActive(act);
        }
    }

    public void OnClick(GameObject uiObj) {
        // The click must be on the slot's root object itself. A click on any child object is a
        // different GameObject and does nothing here.
        if (index < GameData._expeditionData.MembersMax && uiObj == go) {
            if (onClickHandler != null) {
                onClickHandler(index);
            }
        }
    }

}
