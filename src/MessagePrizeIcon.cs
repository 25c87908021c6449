/*
 * Icons that display one CommonPrize inside an acquire popup, each wrapping a GameObject cloned
 * from a sample. The base class hides the object on Init and caches a name label. Active shows the
 * object and then calls Draw, Deactive hides it, and Uninit destroys it. Each subclass finds its
 * own child widgets in Init and fills them in Draw: goods and stat types get a sprite and a
 * counted name, items are read from the item table, hero pictures and portraits are chosen by
 * grade, and cards by id. Widgets are looked up by child path and stay null when the path is
 * missing.
 */
using UnityEngine;

public class MessagePrizeIcon
{
    protected GameObject _go;
    /// <summary>
    /// Mirrors the GameObject's active state as set through Active and Deactive.
    /// </summary>
    private bool _isActive;

    protected UILabel lbl_name;
    protected string prize_name;

    public virtual void Init(GameObject go)
    {
        _go = go;
		_go.SetActive(false);

		if(_go.transform.Find("effect") != null)
        {
            // Puts the effect child one layer above the icon's own layer.
            NGUITools.SetLayer(_go.transform.Find("effect").gameObject, _go.layer + 1);
        }

        if(_go.transform.Find("Label_name") != null)
        {
            lbl_name = _go.transform.Find("Label_name").GetComponent<UILabel>();
        }
    }

	public virtual void Uninit()
    {
        prize_name = null;
        lbl_name = null;

        GameObject.Destroy(_go);
        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// Shows the object first, then fills it through the subclass's Draw.
    /// </summary>
    public void Active(CommonPrize prize)
    {
        _isActive = true;
        _go.SetActive(_isActive);

        Draw(prize);
    }
    
	public void Deactive()
    {
        _isActive = false;
        _go.SetActive(_isActive);
    }
    
	/// <summary>
	/// Empty in the base, so subclasses that call it get no side effects from it.
	/// </summary>
	public virtual void Draw(CommonPrize prize)
    {

    }
}


public class MessagePrizeGoodsIcon : MessagePrizeIcon
{
    private UISprite sprt_icon;

    public override void Init(GameObject go)
    {
        base.Init(go);

        if(go.transform.Find("sprite_icon") != null)
        {
            sprt_icon = go.transform.Find("sprite_icon").GetComponent<UISprite>();
        }
    }

    public override void Uninit()
    {
        sprt_icon = null;
        base.Uninit();
    }

    public override void Draw(CommonPrize prize)
    {
        base.Draw(prize);

		// Chooses the icon sprite and base name from the prize type; an unlisted type asserts and
		// leaves spriteName empty.
		string spriteName = string.Empty;
		switch (prize.Type)
		{
			case CommonPrize.CommonType.Gold:
			{
				spriteName = "icon_goldcoin";
				prize_name = TextMacro.TextUI.Text_금화;
			}
			break;

			case CommonPrize.CommonType.Silver:
			{
				spriteName = "icon_silvercoin";
				prize_name = TextMacro.TextUI.Text_은화;
			}
			break;

			case CommonPrize.CommonType.Food:
			{
				spriteName = "icon_food";
				prize_name = TextMacro.TextUI.Text_식량;
			}
			break;

			case CommonPrize.CommonType.Fpoint:
			{
				spriteName = "icon_fspoint";
				prize_name = TextMacro.TextUI.Text_우정포인트;
			}
			break;
			
			case CommonPrize.CommonType.Stone:
			{
				spriteName = "polish_stone";
				prize_name = TextMacro.TextUI.Text_연마석;
			}
			break;

			// CherryType
			case CommonPrize.CommonType.Cherry_Ran:
			{
				spriteName = "stat_0";
				prize_name = CherryUtil.GetCherryName(10);
			}
			break;
			
			case CommonPrize.CommonType.Cherry_Str:
			{
				spriteName = "stat_1";
				prize_name = CherryUtil.GetCherryName(1);
			}
			break;

			case CommonPrize.CommonType.Cherry_Spd:
			{
				spriteName = "stat_2";
				prize_name = CherryUtil.GetCherryName(2);
			}
			break;
			
			case CommonPrize.CommonType.Cherry_Spr:
			{
				spriteName = "stat_3";
				prize_name = CherryUtil.GetCherryName(3);
			}
			break;

			case CommonPrize.CommonType.Cherry_Int:
			{
				spriteName = "stat_4";
				prize_name = CherryUtil.GetCherryName(4);
			}
			break;

			case CommonPrize.CommonType.Cherry_Vit:
			{
				spriteName = "stat_5";
				prize_name = CherryUtil.GetCherryName(5);
			}
			break;

			case CommonPrize.CommonType.Cherry_Exp:
			{
				spriteName = "stat_6";
				prize_name = CherryUtil.GetCherryName(6);
			}
			break;

			default:
			Util.Assert(false, "Error : Wrong message prize type");
			break;
		}

		// Appends the count with N0 grouping, e.g. a Gold prize with count 12000 shows the gold
		// text followed by " ×12,000", with the separator set by the current culture.
		prize_name = string.Format("{0} ×{1:N0}", prize_name, prize.GetParam(CommonPrize.ParamType.count));

		lbl_name.text = prize_name;
		sprt_icon.spriteName = spriteName;
    }
}

public class MessagePrizeItemIcon : MessagePrizeIcon
{
    private UISprite sprt_grade;
    private UITexture txur_item;
    private UILabel lbl_reqLv;

    public override void Init(GameObject go)
    {
        base.Init(go);

        if (go.transform.Find("sprite_grade") != null)
        {
            sprt_grade = go.transform.Find("sprite_grade").GetComponent<UISprite>();
        }

        if (go.transform.Find("Texture_Item") != null)
        {
            txur_item = go.transform.Find("Texture_Item").GetComponent<UITexture>();
        }

		if (go.transform.Find("Label_level") != null)
		{
			lbl_reqLv = go.transform.Find("Label_level").GetComponent<UILabel>();
		}
	}

    public override void Uninit()
    {
        txur_item.mainTexture = null; //필수다.
        txur_item.material = null;  //필수다.
        txur_item = null;
        
		sprt_grade = null;
        lbl_reqLv = null;
        base.Uninit();
    }

    public override void Draw(CommonPrize prize)
    {
        //아이템 코드
        _go.name = string.Format("Item_{0}", prize.GetParam(CommonPrize.ParamType.code)); 
        
        base.Draw(prize);

        // 아이템 등급
        int itemGradeLevel = ItemUtil.GetIntValue(prize.GetParam(CommonPrize.ParamType.code).ToString(), ItemUtil.DbAtrbBase.grade);

        // 아이템 레벨
        int iteReqLv = ItemUtil.GetIntValue(prize.GetParam(CommonPrize.ParamType.code).ToString(), ItemUtil.DbAtrbBase.reqLv);

        // 아이템 레벨 값
		string reqLv = string.Format("Lv {0}", iteReqLv);

		// 아이템 등급이미지 이름
		string itemGradeSpriteName = string.Format("ItemGrade_{0}", itemGradeLevel - 1);

		// 아이템 이름
		string itemName = ItemUtil.GetStrValue(prize.GetParam(CommonPrize.ParamType.code).ToString(), ItemUtil.DbAtrbBase.name);

		// value
		lbl_reqLv.text = reqLv;
		lbl_name.text = itemName;

		// sprite
		sprt_grade.spriteName = itemGradeSpriteName;
		ItemUtil.SetItemIconFromCode(txur_item, prize.GetParam(CommonPrize.ParamType.code).ToString());
	}
}

public class MessagePrizeHeroPicIcon : MessagePrizeIcon
{
    private UISprite sprt_bg;
    private UISprite sprt_grade;
    private UISprite sprt_class;
    private UITexture txur_pic;

	
    public override void Init(GameObject go)
    {
        base.Init(go);

        // Replaces the label the base found at "Label_name" with the one under Picture when it
        // exists, so Draw writes to the picture's label.
        if (go.transform.Find("Picture/Label_Name") != null)
        {
            lbl_name = go.transform.Find("Picture/Label_Name").GetComponent<UILabel>();
        }

        if (go.transform.Find("Picture/Sprite_Bg") != null)
        {
            sprt_bg = go.transform.Find("Picture/Sprite_Bg").GetComponent<UISprite>();
        }

        if (go.transform.Find("Picture/Sprite_Grade") != null)
        {
            sprt_grade = go.transform.Find("Picture/Sprite_Grade").GetComponent<UISprite>();
        }

        if (go.transform.Find("Picture/Sprite_Class") != null)
        {
            sprt_class = go.transform.Find("Picture/Sprite_Class").GetComponent<UISprite>();
        }

        if (go.transform.Find("Picture/Texture_Thumb") != null)
        {
            txur_pic = go.transform.Find("Picture/Texture_Thumb").GetComponent<UITexture>();
        }
    }

    public override void Uninit()
    {
        txur_pic.mainTexture = null;        
        txur_pic.material = null;
        txur_pic = null;

        sprt_grade = null;
        sprt_class = null;
        sprt_bg = null;
        base.Uninit();
    }

    public override void Draw(CommonPrize prize)
    {
        base.Draw(prize);
		
		// 히어로 픽처
		if (prize.Type >= CommonPrize.CommonType.GradePic_GradeE && prize.Type <= CommonPrize.CommonType.GradePic_GradeS)
		{
			//등급에 맞게 픽쳐 교체
			int gradeType = 0;
			switch (prize.Type)
			{
                // Maps E through S onto 0 through 5, e.g. GradeB gives "picture_bg_3" and
                // "gradeUp_3".
                case CommonPrize.CommonType.GradePic_GradeE: gradeType = 0; break;
                case CommonPrize.CommonType.GradePic_GradeD: gradeType = 1; break;
                case CommonPrize.CommonType.GradePic_GradeC: gradeType = 2; break;
                case CommonPrize.CommonType.GradePic_GradeB: gradeType = 3; break;
                case CommonPrize.CommonType.GradePic_GradeA: gradeType = 4; break;
                case CommonPrize.CommonType.GradePic_GradeS: gradeType = 5; break;
			}

            string spribg = string.Format("picture_bg_{0}", gradeType);
            string spriG = string.Format("gradeUp_{0}", gradeType);
            sprt_grade.spriteName = spriG;
            sprt_bg.spriteName = spribg;


            Vector3 pos = lbl_name.transform.localPosition;
            // The name label sits at x 0 when the class sprite is hidden and at x 16 when it is
            // shown.
            pos.x = 0;
            lbl_name.transform.localPosition = pos;
            lbl_name.text = TableData.GetStr("db_text_ui", "hero_gradeup_picture", "text");

            sprt_class.gameObject.SetActive(false);
            txur_pic.gameObject.SetActive(false);

		}
        else//히어로 이미지 
        {
			// Any other type is drawn as the hero given by the code param, with grade, name and
			// class read from tables; e.g. hero grade 4 gives "picture_bg3" and "grade_3".
			int heroGrade = Util.GetHeroGrade(prize.GetParam(CommonPrize.ParamType.code));

			string sprite = string.Format("picture_bg{0}", heroGrade - 1);

			string gradeSprite = string.Format("grade_{0}", heroGrade - 1);
			string heroName = TableData.GetStr("db_hero", prize.GetParam(CommonPrize.ParamType.code).ToString(), "name");
			string heroClass = TableData.GetStr("db_hero", prize.GetParam(CommonPrize.ParamType.code).ToString(), "class");
			string heroClassSpriteName = Util.GetHeroClassSpriteName(heroClass);

			sprt_class.gameObject.SetActive(true);
			txur_pic.gameObject.SetActive(true);

			Vector3 pos = lbl_name.transform.localPosition;
			pos.x = 16;
			lbl_name.transform.localPosition = pos;
			lbl_name.text = heroName;
			sprt_bg.spriteName = sprite;
			sprt_grade.spriteName = gradeSprite;
			sprt_class.spriteName = heroClassSpriteName;


			// The thumbnail key is "heropic" followed by the three-figure string built from the
			// code.
			string key = string.Format("heropic{0}", Util.GetThreeFiguresHeroPersonCodeStr((uint)prize.GetParam(CommonPrize.ParamType.code)));
			Util.SetHeroPicture(txur_pic, key, UIDrawCall.Clipping.None);

		}
    }
}

public class MessagePrizeCardIcon : MessagePrizeIcon
{
    private UISprite sprt_bg;
    private UILabel lbl_text;

    public override void Init(GameObject go)
    {
        base.Init(go);

        // Uses the label under Picture in place of the base's root Label_name when it exists.
        if (go.transform.Find("Picture/Label_Name") != null)
        {
            lbl_name = go.transform.Find("Picture/Label_Name").GetComponent<UILabel>();
        }

        if (go.transform.Find("Picture/Sprite_Bg") != null)
        {
            sprt_bg = go.transform.Find("Picture/Sprite_Bg").GetComponent<UISprite>();
        }

        if (go.transform.Find("Picture/Label_Text") != null)
        {
            lbl_text = go.transform.Find("Picture/Label_Text").GetComponent<UILabel>();
        }
    }

    public override void Uninit()
    {
        lbl_text = null;
        sprt_bg = null;
        base.Uninit();
    }

    public override void Draw(CommonPrize prize)
    {
        base.Draw(prize);

        // Only Card prizes fill the widgets; any other type leaves the icon as it was.
        if (prize.Type == CommonPrize.CommonType.Card)
        {
            int cardId = prize.GetParam(CommonPrize.ParamType.code);
            
			// The id goes after "card_0", e.g. id 5 gives "card_05" and id 12 gives "card_012".
			sprt_bg.spriteName = string.Format("card_0{0}", cardId);
			
			lbl_name.text = CardUtil.GetCardName((uint)cardId);

            lbl_text.text = CardUtil.GetCardDesc((uint)cardId);
		}
        
    }
}
