/*
 * Drives one slot of a formation grid. Init caches the slot's optional child widgets, and
 * assigning Hero fills them from the hero's data, shows or hides the "Hero" child, and resets the
 * click mode, leader crown and selection. The CanClick mode decides which selection arrow is lit
 * and whether the slot's collider takes touches. IsLeader and IsSelect toggle the crown, the
 * selection frame and the delete button. Each setter stores its value first and skips the visuals
 * while no object is bound, so the cell can still be reset after Uninit.
 */
using UnityEngine;
using static Pj1;

public class FormationCell
{
    GameObject go;
    GameObject go_arrow1;
    GameObject go_arrow2;
    BoxCollider box_slot;
    UILabel lbl_level;
    UISprite sprt_class;
    UISprite sprt_grade;
    UISprite sprt_gradeBg;
    UITexture txur_thumb;
    UISlider slider_hp;

    HeroData.Hero hero;
    bool isLeader = false;
    bool isSelect = false;
    bool showHp = false;
    /// <summary>
    /// Starts as 선택불가, the only mode that disables the slot collider and makes GetCanClick return
    /// false.
    /// </summary>
    Click canClick = Click.선택불가;

    public enum Click
    {
        Invalid,
        영웅추가,
        위치변경,
        리더변경,
        선택불가,
        영웅빼기,
    }

    public void Init(GameObject _go)
    {
        go = _go;
        // Runs before the child lookups. At this point it only touches the Hero child and the
        // crown, selection and delete objects, resetting the flags and hiding the hero part of the
        // slot.
        this.Hero = null;

        // Each child is optional; a missing one leaves its field null, and the setters skip it.
        if (go.transform.Find("Select_Arrow") != null)
            go_arrow1 = go.transform.Find("Select_Arrow").gameObject;
        if (go.transform.Find("Select_Arrow2") != null)
            go_arrow2 = go.transform.Find("Select_Arrow2").gameObject;
        if (go.transform.Find("Sprite_Slot") != null)
            box_slot = go.transform.Find("Sprite_Slot").GetComponent<BoxCollider>();
		if (go.transform.FindChild("Hero/Label_Lv") != null)
            lbl_level = go.transform.FindChild("Hero/Label_Lv").GetComponent<UILabel>();
		if (go.transform.FindChild("Hero/Sprite_Class") != null)
            sprt_class = go.transform.FindChild("Hero/Sprite_Class").GetComponent<UISprite>();
		if (go.transform.FindChild("Hero/Sprite_Grade") != null)
            sprt_grade = go.transform.FindChild("Hero/Sprite_Grade").GetComponent<UISprite>();
		if (go.transform.FindChild ("Hero/Sprite_GradeBG") != null)
			sprt_gradeBg = go.transform.FindChild ("Hero/Sprite_GradeBG").GetComponent<UISprite> ();
        if (go.transform.Find("Hero/Sprite_HeroThum") != null)
            txur_thumb = go.transform.Find("Hero/Sprite_HeroThum").GetComponent<UITexture>();
        if (go.transform.Find("Hero/Progress Bar") != null)
            slider_hp = go.transform.Find("Hero/Progress Bar").GetComponent<UISlider>();
    }

    public void Uninit()
    {
        this.Hero = null;

        lbl_level = null;
        sprt_class = null;
        sprt_grade = null;
		sprt_gradeBg = null;
        txur_thumb = null;
        slider_hp = null;

        box_slot = null;
        go_arrow1 = null;
        go_arrow2 = null;
        go = null;
    }

    public GameObject BnCellGo
    {
        // Looks the slot up on each call instead of using box_slot; FormationEdit compares this
        // object with the clicked one to find the cell.
        get { return go.transform.Find("Sprite_Slot").gameObject; }
    }

    public HeroData.Hero Hero
    {
        get { return hero; }
        set
        {
            hero = value;

            if (hero != null)
            {
                if (go == null)
                    return;

                if (txur_thumb != null)
                {
                    string res = Util.GetHeroThumbSpriteName(hero._code);
                    Util.SetHeroThumb(txur_thumb, res, hero._clothesIndex, cliping: UIDrawCall.Clipping.None);
                }
                if (lbl_level != null)
                    lbl_level.text = string.Format("Lv{0}", hero._level);
                if (sprt_class != null)
                    sprt_class.spriteName = Util.GetHeroClassSpriteName(hero._classType);
				if (sprt_grade != null)
                    sprt_grade.spriteName = Util.GetHeroGradeSpriteName(hero._code.ToString());
                if (sprt_gradeBg != null)
                    sprt_gradeBg.spriteName = Util.GetHeroGradeBgSpriteName(hero._code.ToString());
                if (slider_hp != null)
                {
                    // The bar's visibility follows ShowHp as it was when Hero was assigned, so
                    // ShowHp must be set before the hero for a change to appear.
                    slider_hp.gameObject.SetActive(showHp);
                    if (showHp)
                    {
                        // The cast keeps the fraction, e.g. 30 of 120 gives 0.25 for the slider.
                        float per = hero._hp / (float)hero._hpMax;
                        slider_hp.value = per;
                    }
                }
                // A filled cell becomes clickable in the neutral Invalid mode; an empty one is
                // locked.
                CanClick = Click.Invalid;
            }
            else
            {
                CanClick = Click.선택불가;
            }

            // Any hero change drops leader and selection state, so callers such as
            // FormationEdit.View set IsLeader again after assigning.
            IsLeader = false;
            IsSelect = false;

            if (go != null)
                go.transform.Find("Hero").gameObject.SetActive(hero != null);
        }
    }

    public Click CanClick
    {
        get { return canClick; }
        set
        {
            canClick = value;

            if (go == null)
                return;

            // Arrow1 marks add and move targets, and arrow2 marks leader-change targets; every
            // other mode leaves both off.
            if (go_arrow1 != null)
                go_arrow1.SetActive(canClick == Click.영웅추가 || canClick == Click.위치변경);
            if (go_arrow2 != null)
                go_arrow2.SetActive(canClick == Click.리더변경);
            if (box_slot != null)
                box_slot.enabled = canClick != Click.선택불가;
        }
    }

    public bool GetCanClick()
    {
        // Invalid and every mode except 선택불가 count as clickable.
        return (canClick != Click.선택불가);
    }

    public bool IsLeader
    {
        get { return isLeader; }
        set
        {
            isLeader = value;

            if (go == null)
                return;

            // The crown shows only while the slot holds a hero, even if isLeader is true.
            go.transform.Find("Hero/Sprite_King").gameObject.SetActive(hero != null && isLeader);
        }
    }

    public bool IsSelect
    {
        get { return isSelect; }
        set
        {
            isSelect = value;

            if (go == null)
                return;

            go.transform.Find("Sprite_Select").gameObject.SetActive(isSelect);
            go.transform.Find("Bn_Delete").gameObject.SetActive(isSelect);
        }
    }

    public bool ShowHp
    {
        get { return showHp; }
        // Only stores the flag; it takes effect at the next Hero assignment.
        set { showHp = value; }
    }
}
