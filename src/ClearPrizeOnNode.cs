/*
 * Shows the clear reward for one map on a prize widget. Init caches the widget's child transforms
 * and components and hides them all, and it must run before Draw, which reads those cached
 * references. Draw looks up the prize for the stored map id and fills in exactly one of four
 * sub-panels: equipment item, shop hero picture, graded hero picture, or goods. It then shows the
 * widget. Uninit drops every cached reference, so Draw cannot be called again until Init has run
 * once more.
 */
using UnityEngine;
using System;

public class ClearPrizeOnNode
{
    /// <summary>
    /// Key used by Draw to look up the prize in GameData._mapClearPrizeData; it is set in Init and
    /// cleared in Uninit.
    /// </summary>
    private string		_mapId;

    // transform
    private Transform	_trsf_prize;
    /// <summary>
    /// Each of these four sub-panels is hidden in Init, and each Draw activates only the one that
    /// matches the prize kind.
    /// </summary>
    private Transform	_trsf_goods;
    private Transform	_trsf_pic_grade;
    private Transform	_trsf_pic_shop;
    private Transform	_trsf_item;

    // component
    private UILabel		lbl_count;
	private UISprite	sprt_goods_icon;
	private UISprite 	sprt_pic_grade;
	private UISprite 	sprt_pic_shop;
	private UILabel 	lbl_item_reqLv;
	private UISprite 	sprt_item_grade;

    #region // common
    /// <summary>
    /// Each child is found by a fixed name under trsf_prize. If a child is missing, Find returns
    /// null and the chained GetComponent or SetActive call throws, so the prefab must contain all
    /// of these children.
    /// </summary>
    public void Init(Transform trsf_prize, string mapId)
    {
        _mapId = mapId;
        _trsf_prize = trsf_prize;
        // The root starts hidden, so nothing shows until Draw confirms that a prize exists for the
        // map.
        _trsf_prize.gameObject.SetActive(false);

        _trsf_goods		= _trsf_prize.Find("01_Goods");
        _trsf_pic_grade	= _trsf_prize.Find("02_HeroPic_Grade");
        _trsf_pic_shop	= _trsf_prize.Find("03_HeroPic_Shop");
        _trsf_item		= _trsf_prize.Find("04_Item");

        lbl_count			= _trsf_prize.Find("Label_Count").GetComponent<UILabel>();
        // Found under _trsf_item rather than the root, so _trsf_item must already be assigned at
        // this point.
        lbl_item_reqLv		= _trsf_item.Find("Label_ReqLv").GetComponent<UILabel>();
        sprt_goods_icon		= _trsf_goods		.Find("Sprite_Icon"	).GetComponent<UISprite>();
        sprt_pic_grade		= _trsf_pic_grade	.Find("Sprite_Grade").GetComponent<UISprite>();
        sprt_pic_shop		= _trsf_pic_shop	.Find("Sprite_HeroPic_Shop").GetComponent<UISprite>();
        sprt_item_grade		= _trsf_item		.Find("Sprite_Grade"	).GetComponent<UISprite>();

        _trsf_goods.		gameObject.SetActive(false);
        _trsf_pic_grade.	gameObject.SetActive(false);
        _trsf_pic_shop.		gameObject.SetActive(false);
        _trsf_item.			gameObject.SetActive(false);
        lbl_count.text = String.Empty;

        // Moves the shine effect one layer above the prize root, which puts it on a separate layer
        // from the rest of the widget.
        NGUITools.SetLayer(_trsf_prize.Find("Sprite_ShinyEffect").gameObject, _trsf_prize.gameObject.layer + 1);
    }

    /// <summary>
    /// Clears references only and leaves the scene objects as they are.
    /// </summary>
    public void Uninit()
    {
        _mapId = null;
        _trsf_prize			= null;
        _trsf_goods			= null;
        _trsf_pic_grade		= null;
        _trsf_pic_shop		= null;
        _trsf_item			= null;
        lbl_count			= null;
        lbl_item_reqLv		= null;
        sprt_goods_icon		= null;
        sprt_pic_grade		= null;
        sprt_pic_shop		= null;
        sprt_item_grade		= null;
    }
    #endregion

    public void Draw()
    {
        // If the map has no prize, the whole widget stays hidden and none of the sub-panels are
        // touched.
        if (GameData._mapClearPrizeData.ContainsPrize(_mapId) == false)
        {
            _trsf_prize.gameObject.SetActive(false);
            return;
        }

        CommonPrize prize = GameData._mapClearPrizeData.Get(_mapId);
        string prizeNameText = String.Empty;

        // The branches are checked in order: item, then picture, then everything else is treated
        // as goods.
        if (prize.IsItem)
        {
            string gradeSpriteName = String.Empty;

            // Each item type maps to a grade sprite from ItemGrade_0 to ItemGrade_5, plus a name
            // made of a grade word and an equipment word. For a type not in the switch, both the
            // sprite name and the name text stay empty.
            switch (prize.Type)
            {
                case CommonPrize.CommonType.Item_하급착렙:
                    gradeSpriteName = "ItemGrade_0";
                    prizeNameText = string.Format("{0}{1}", TextMacro.TextUI.Text_하급, TextMacro.TextUI.Text_장비);
                    break;

                case CommonPrize.CommonType.Item_일반착렙:
                    gradeSpriteName = "ItemGrade_1";
                    prizeNameText = string.Format("{0}{1}", TextMacro.TextUI.Text_일반, TextMacro.TextUI.Text_장비);
                    break;

                case CommonPrize.CommonType.Item_마법착렙:
                    gradeSpriteName = "ItemGrade_2";
                    prizeNameText = string.Format("{0}{1}", TextMacro.TextUI.Text_마법, TextMacro.TextUI.Text_장비);
                    break;

                case CommonPrize.CommonType.Item_희귀착렙:
                    gradeSpriteName = "ItemGrade_3";
                    prizeNameText = string.Format("{0}{1}", TextMacro.TextUI.Text_희귀, TextMacro.TextUI.Text_장비);
                    break;

                case CommonPrize.CommonType.Item_전설착렙:
                    gradeSpriteName = "ItemGrade_4";
                    prizeNameText = string.Format("{0}{1}", TextMacro.TextUI.Text_전설, TextMacro.TextUI.Text_장비);
                    break;

                case CommonPrize.CommonType.Item_신물착렙:
                    gradeSpriteName = "ItemGrade_5";
                    prizeNameText = string.Format("{0}{1}", TextMacro.TextUI.Text_신물, TextMacro.TextUI.Text_장비);
                    break;
            } // switch (prize.Type)

            // Puts the level from param1 in front of the name. For example, param1 = 10 with name
            // "X" gives "Lv10 X".
            prizeNameText = string.Format("Lv{0} {1}", prize.GetParam(CommonPrize.ParamType.param1), prizeNameText);
            sprt_item_grade.spriteName = gradeSpriteName;

            SetPrizeNameText(_trsf_item, prizeNameText);
            _trsf_item.gameObject.SetActive(true);
        }
        else if (prize.IsPicture)
        {
            // Shop pictures use a fixed picture sprite and a title read from the db_text_ui table,
            // while every other picture type is shown by grade letter.
            if ( prize.Type == CommonPrize.CommonType.Pic_Normal
            ||   prize.Type == CommonPrize.CommonType.Pic_Advanced)
            {
                string hero_shop_pic = string.Empty;

                if (prize.Type == CommonPrize.CommonType.Pic_Advanced)
                {
                    hero_shop_pic = "picture_002_01";
                    prizeNameText = TableData.GetStr("db_text_ui", "title_picture_premium", "text");
                }
                else if (prize.Type == CommonPrize.CommonType.Pic_Normal)
                {
                    hero_shop_pic = "picture_001_01";
                    prizeNameText = TableData.GetStr("db_text_ui", "title_picture_normal", "text");
                }

                sprt_pic_shop.spriteName = hero_shop_pic;
                SetPrizeNameText(_trsf_pic_shop, prizeNameText);
                _trsf_pic_shop.gameObject.SetActive(true);
            }
            else
            {
                string gradeSpriteName = String.Empty;

                // The six grades from E to S map in order to grade_0 through grade_5. The letter
                // is then inserted into the fixing_grade_picture format string read from the
                // table.
                switch (prize.Type)
                {
                    case CommonPrize.CommonType.Pic_E:  gradeSpriteName = "grade_0"; prizeNameText = "E"; break;
                    case CommonPrize.CommonType.Pic_D:  gradeSpriteName = "grade_1"; prizeNameText = "D"; break;
                    case CommonPrize.CommonType.Pic_C:  gradeSpriteName = "grade_2"; prizeNameText = "C"; break;
                    case CommonPrize.CommonType.Pic_B:  gradeSpriteName = "grade_3"; prizeNameText = "B"; break;
                    case CommonPrize.CommonType.Pic_A:  gradeSpriteName = "grade_4"; prizeNameText = "A"; break;
                    case CommonPrize.CommonType.Pic_S:  gradeSpriteName = "grade_5"; prizeNameText = "S"; break;
                }

                prizeNameText = string.Format(TableData.GetStr("db_text_ui", "fixing_grade_picture", "text"), prizeNameText);
                
                sprt_pic_grade.spriteName = gradeSpriteName;

                SetPrizeNameText(_trsf_pic_grade, prizeNameText);
                _trsf_pic_grade.gameObject.SetActive(true);
            }
        }
        else
        {
            string spriteName = String.Empty;

            // Covers currencies, stone and the seven cherry kinds, each with its own icon. Any
            // other type hits the assert and leaves the sprite name and name text empty.
            switch (prize.Type)
            {
                case CommonPrize.CommonType.Gold:	spriteName = "icon_goldcoin"; prizeNameText = TextMacro.TextUI.Text_금화; break;
				case CommonPrize.CommonType.Silver:	spriteName = "icon_silvercoin"; prizeNameText = TextMacro.TextUI.Text_은화; break;
				case CommonPrize.CommonType.Food:	spriteName = "icon_food"; prizeNameText = TextMacro.TextUI.Text_식량; break;
				case CommonPrize.CommonType.Fpoint:	spriteName = "icon_fspoint"; prizeNameText = TextMacro.TextUI.Text_우정포인트; break;
				case CommonPrize.CommonType.Stone:	spriteName = "polish_stone"; prizeNameText = TextMacro.TextUI.Text_연마석;break;

				case CommonPrize.CommonType.Cherry_Ran:	spriteName = "stat_0"; prizeNameText = CherryUtil.GetCherryName(CherryKind.Adv); break;
                case CommonPrize.CommonType.Cherry_Str: spriteName = "stat_1"; prizeNameText = CherryUtil.GetCherryName(CherryKind.Att); break;
                case CommonPrize.CommonType.Cherry_Spd: spriteName = "stat_2"; prizeNameText = CherryUtil.GetCherryName(CherryKind.Speed); break;
                case CommonPrize.CommonType.Cherry_Spr: spriteName = "stat_3"; prizeNameText = CherryUtil.GetCherryName(CherryKind.Def); break;
                case CommonPrize.CommonType.Cherry_Int: spriteName = "stat_4"; prizeNameText = CherryUtil.GetCherryName(CherryKind.Wizard); break;
                case CommonPrize.CommonType.Cherry_Vit: spriteName = "stat_5"; prizeNameText = CherryUtil.GetCherryName(CherryKind.Wisdom); break;
                case CommonPrize.CommonType.Cherry_Exp: spriteName = "stat_6"; prizeNameText = CherryUtil.GetCherryName(CherryKind.HP); break;

                default: Util.Assert(false, "Error : Wrong clearPrizeOnNode prize type"); break;
            }

            // Appends the count with a space. For example, Gold with count 500 gives the gold text
            // followed by " 500".
            prizeNameText = string.Format("{0} {1}", prizeNameText, prize.GetParam(CommonPrize.ParamType.count));

            sprt_goods_icon.spriteName = spriteName;
            // Resizes the icon to the native size of the sprite that was just assigned, because
            // the icons here may differ in size.
            sprt_goods_icon.MakePixelPerfect();
            SetPrizeNameText(_trsf_goods, prizeNameText);

            _trsf_goods.gameObject.SetActive(true);
        }

        // The root is activated only after its sub-panel has been filled in.
        _trsf_prize.gameObject.SetActive(true);
    }

    /// <summary>
    /// Expects trsf to contain children named Sprite_Name_BG and Label_Name. Both are looked up
    /// again on every call rather than cached.
    /// </summary>
    private void SetPrizeNameText(Transform trsf, string text)
    {
        UISprite spriteNameBG = trsf.Find("Sprite_Name_BG").GetComponent<UISprite>();
        UILabel labelName     = trsf.Find("Label_Name").GetComponent<UILabel>();
        labelName.text = text;
        // The font is applied after the text is set and before the label's width is read on the
        // next line.
        Util.SetFont(labelName.transform);
        // Sizes the name background to the label width plus a margin of 70. For example, a label
        // 130 wide gives a background 200 wide.
        spriteNameBG.width = labelName.width + 70;
    }
}
