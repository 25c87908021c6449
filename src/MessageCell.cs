/*
 * Renders one message as a row of a vertical scroll list, including its title, prize and remaining
 * time. Init creates the row object under a parent, caches its child objects by path and hides
 * every prize icon group. Draw then reads the MessageNormal fetched for the index, fills the
 * labels and turns on the one icon group that matches the prize type, if any group matches.
 * UpdateTime turns the message date into remaining-time text and reports expiry; Active calls it
 * before showing the row, and OnClick checks it before passing the index to the click handler.
 * Uninit drops the cached references and destroys the row object, so Init must run first and the
 * cell must not be used after Uninit.
 */
using UnityEngine;
using TextMacro;

public class MessageCell : VerticalScrollCell
{
    /// <summary>
    /// Receives the cell's Index, which Init set to the message index the row was built for.
    /// </summary>
    public delegate void OnClickHandler(int index);

    /// <summary>
    /// Called by OnClick only when the accept button is pressed and the message has not expired; it
    /// may be null, and that case is checked.
    /// </summary>
    OnClickHandler      _onClickHandler;
    /// <summary>
    /// Stored by Init and released by Uninit.
    /// </summary>
    AnimatorPlayer.EndHandler _onDeleteHandler;

    /// <summary>
    /// Row instance created by Init; GetGameObject returns it, Active and Deactive toggle it, and
    /// Uninit destroys it.
    /// </summary>
    GameObject  _go;
    // 아이콘 오브젝트
    GameObject  _isNew_go;
    /// <summary>
    /// Icon groups under Prize/Icon. Init hides all nine, and Draw enables at most one of them for
    /// the prize type.
    /// </summary>
    GameObject  _01_goods_go;
    GameObject  _02_pic_fixed_go;
    GameObject  _03_pic_grade_go;
    GameObject  _04_pic_shop_go;
    GameObject  _05_pic_ran_go;
    GameObject  _06_item_fixed_go;
    GameObject  _07_item_grade_go;
    GameObject  _08_item_grade_above_go;
    GameObject  _09_ran_go;
    // 기본 정보
    UILabel     lbl_title;
    UILabel     lbl_time;
    // 보상
    UILabel     lbl_name;
    /// <summary>
    /// Sprites inside the icon groups. Draw sets their spriteName to an atlas sprite name picked
    /// per prize type.
    /// </summary>
    UISprite    sprt_goods_icon;
    UISprite    sprt_pic_fixed_grade;
    UISprite    sprt_pic_grade_grade;
    UISprite    sprt_pic_shop_icon;
    UISprite    sprt_item_fixed_grade;
    UISprite    sprt_item_grade_icon;
    UISprite    sprt_item_grade_grade;
    UISprite    sprt_item_grade_above_grade;
    /// <summary>
    /// Textures for the fixed-picture and fixed-item groups. Uninit clears their mainTexture and
    /// material before dropping them.
    /// </summary>
    UITexture   txur_pic;
    UITexture   txur_item;
    // 애니메이션
    AnimatorPlayer  _player;

    /// <summary>
    /// Null when the message at the index is not a MessageNormal, because Init uses an as cast.
    /// UpdateTime then returns false and Draw asserts.
    /// </summary>
    MessageNormal   _messageData;

    /// <summary>
    /// Must run before any other member. Every child path below must exist in the prefab, because
    /// Find returns null and reading .gameObject or GetComponent on that null throws.
    /// </summary>
    public void Init(int index, GameObject go, GameObject parent, OnClickHandler onClickHandler = null, AnimatorPlayer.EndHandler onDeleteHandler = null)
    {
        this.Index = index;
        // The as cast yields null, not an exception, for other message types.
        this._messageData = GameData._messageData.GetMsg(index) as MessageNormal;
        this._onClickHandler = onClickHandler;
        this._onDeleteHandler = onDeleteHandler;
        // Every later Find runs on this new instance, not on the source prefab go.
        _go = Util.AddUiObj(parent, go, true);

        _isNew_go = _go.transform.Find("message_ani/Sprite_New").gameObject;
        _01_goods_go = _go.transform.Find("message_ani/Prize/Icon/001_goods").gameObject as GameObject;
        _02_pic_fixed_go = _go.transform.Find("message_ani/Prize/Icon/002_Picture_Fixed").gameObject as GameObject;
        _03_pic_grade_go = _go.transform.Find("message_ani/Prize/Icon/003_Picture_Grade").gameObject as GameObject;
        _04_pic_shop_go = _go.transform.Find("message_ani/Prize/Icon/004_Picture_Shop").gameObject as GameObject;
        _05_pic_ran_go = _go.transform.Find("message_ani/Prize/Icon/005_Picture_Ran").gameObject as GameObject;
        _06_item_fixed_go = _go.transform.Find("message_ani/Prize/Icon/006_Item_Fixed").gameObject as GameObject;
        _07_item_grade_go = _go.transform.Find("message_ani/Prize/Icon/007_Item_Grade").gameObject as GameObject;
        _08_item_grade_above_go = _go.transform.Find("message_ani/Prize/Icon/008_Item_Grade_Above").gameObject as GameObject;
        _09_ran_go = _go.transform.Find("message_ani/Prize/Icon/009_Item_Ran").gameObject as GameObject;
        // The animator lives on message_ani. OnClick reads its ani.enabled flag to ignore clicks,
        // and PlayAni drives it.
        _player = _go.transform.Find("message_ani").GetComponent<AnimatorPlayer>();

        lbl_title = _go.transform.Find("message_ani/Label_Title").GetComponent<UILabel>();
        lbl_time = _go.transform.Find("message_ani/Label_Time").GetComponent<UILabel>();
        lbl_name = _go.transform.Find("message_ani/Prize/Label_Name").GetComponent<UILabel>();
        sprt_goods_icon = _01_goods_go.transform.Find("sprite_Icon").GetComponent<UISprite>();
        sprt_pic_fixed_grade = _02_pic_fixed_go.transform.Find("sprite_Grade").GetComponent<UISprite>();
        sprt_pic_grade_grade = _03_pic_grade_go.transform.Find("sprite_Grade").GetComponent<UISprite>();
        sprt_pic_shop_icon = _04_pic_shop_go.transform.Find("sprite_Icon").GetComponent<UISprite>();
        sprt_item_fixed_grade = _06_item_fixed_go.transform.Find("sprite_Grade").GetComponent<UISprite>();
        sprt_item_grade_grade = _07_item_grade_go.transform.Find("sprite_Grade").GetComponent<UISprite>();
        sprt_item_grade_icon = _07_item_grade_go.transform.Find("sprite_Icon").GetComponent<UISprite>();
        sprt_item_grade_above_grade = _08_item_grade_above_go.transform.Find("sprite_Grade").GetComponent<UISprite>();
        txur_pic = _02_pic_fixed_go.transform.Find("Texture_character").GetComponent<UITexture>();
        txur_item = _06_item_fixed_go.transform.Find("Texture_Item").GetComponent<UITexture>();

        // The row's size comes from the root BoxCollider. For example, a collider of size (600,
        // 120, 1) gives width 600 and height 120.
        this.width = _go.GetComponent<BoxCollider>().size.x;
        this.height = _go.GetComponent<BoxCollider>().size.y;

        // Draw only ever enables groups and never disables one. This reset is what keeps a single
        // group visible, so Draw is expected once per Init.
        _01_goods_go.SetActive(false);
        _02_pic_fixed_go.SetActive(false);
        _03_pic_grade_go.SetActive(false);
        _04_pic_shop_go.SetActive(false);
        _05_pic_ran_go.SetActive(false);
        _06_item_fixed_go.SetActive(false);
        _07_item_grade_go.SetActive(false);
        _08_item_grade_above_go.SetActive(false);
        _09_ran_go.SetActive(false);
    }

    /// <summary>
    /// Clears the texture slots before dropping their references, then destroys the row last. Every
    /// cached field is nulled, so any later call that touches _go or a widget throws.
    /// </summary>
    public override void Uninit()
    {
        base.Uninit();
        _onClickHandler = null;
        _onDeleteHandler = null;

        sprt_goods_icon = null;
        sprt_pic_fixed_grade = null;
        sprt_pic_grade_grade = null;
        sprt_item_grade_icon = null;
        sprt_pic_shop_icon = null;
        sprt_item_fixed_grade = null;
        sprt_item_grade_grade = null;
        sprt_item_grade_above_grade = null;

        // These must run before txur_pic is set to null, or the texture and material would stay
        // assigned on the widget.
        txur_pic.mainTexture = null;
        txur_pic.material = null;
        txur_pic = null;

        txur_item.mainTexture = null;
        txur_item.material = null;
        txur_item = null;

        lbl_title = null;
        lbl_time = null;
        lbl_name = null;

        _player = null;
        _messageData = null;

        _isNew_go = null;
        _01_goods_go = null;
        _02_pic_fixed_go = null;
        _03_pic_grade_go = null;
        _04_pic_shop_go = null;
        _05_pic_ran_go = null;
        _06_item_fixed_go = null;
        _07_item_grade_go = null;
        _08_item_grade_above_go = null;
        _09_ran_go = null;
        // Destroy runs after all child references are released. _go is nulled so GetGameObject
        // returns null afterwards.
        GameObject.Destroy(_go);
        _go = null;
    }

    /// <summary>
    /// Refreshes the time label before the row becomes visible, so a reused row never shows stale
    /// remaining time.
    /// </summary>
    public override void Active()
    {
        base.Active();
        UpdateTime();
        _go.SetActive(true);
    }

    public override void Deactive()
    {
        base.Deactive();
        _go.SetActive(false);
    }

    public override GameObject GetGameObject()
    {
        return _go;
    }

    /// <summary>
    /// Ignores input while the cell is inactive or while the AnimatorPlayer's animator is enabled.
    /// The handler only fires for the accept button.
    /// </summary>
    public void OnClick(GameObject uiObj)
    {
        if (IsActive() == false)
            return;
        if (_player.ani.enabled == true)
            return;

        // The button is looked up again on every click and compared by reference with the object
        // that was clicked.
        if (uiObj == _go.transform.Find("message_ani/Bn_Accept").gameObject)
        {
            // UpdateTime returns false for a message that has not expired or that uses the
            // no-expiry date. An expired message only refreshes its label and sends no click.
            if (UpdateTime() == false)
            {
                if (_onClickHandler != null)
                {
                    _onClickHandler(this.Index);
                }
            }
        }
    }

    /// <summary>
    /// Builds the row from _messageData in one pass. The title comes from the msg title table, then
    /// one of four prize branches (item, picture, grade picture, goods) sets prizeName and enables
    /// one icon group, and lbl_name gets the final name.
    /// </summary>
    public void Draw()
    {
        if (_messageData == null)
            Util.Assert(false, "Message data null");
        // Names the object after the message. For example, Type X with Id 42 gives "message_X_42".
        _go.name = string.Format("message_{0}_{1}", _messageData.Type.ToString(), _messageData.Id);
        
        _isNew_go.SetActive(_messageData.New);

        string prizeName = string.Empty;

        // The title text is looked up by the title code. Only a {0} placeholder is filled, with
        // Param1; a text without {0} is used unchanged.
        string mainTitle = TableData.GetStr("db_msg_title", _messageData.Title.Code.ToString(), "text");
        if (mainTitle.Contains("{0}"))
        {
            mainTitle = string.Format(mainTitle, _messageData.Title.Param1);
        }
        lbl_title.text = mainTitle;

        // The Is* flags are tested in order. A prize that matches none of them falls through to
        // the goods branch.
        if (_messageData.Prize.IsItem)
        {
            // A random item uses its own group and a fixed name, and skips the grade switch
            // entirely.
            if (_messageData.Prize.Type == CommonPrize.CommonType.Item_Ran)
            {
                prizeName = TextUI.Text_랜덤아이템;
                _09_ran_go.SetActive(true);
            }
            else
            {
                // gradeIconName feeds the grade sprite, and atlasName feeds the icon sprite of the
                // Item_Grade group, which only the raid range below uses.
                string atlasName = string.Empty;
                string gradeIconName = string.Empty;
                switch (_messageData.Prize.Type)
                {
                    case CommonPrize.CommonType.Item_하급:
                    case CommonPrize.CommonType.Item_Ran:
                        gradeIconName = "ItemGrade_0";
                        prizeName = string.Format("{0} {1}", TextUI.Text_하급, TextUI.Text_장비);
                        break;
                    case CommonPrize.CommonType.Item_일반:
                        gradeIconName = "ItemGrade_1";
                        prizeName = string.Format("{0} {1}", TextUI.Text_일반, TextUI.Text_장비);
                        break;
                    case CommonPrize.CommonType.Item_마법:
                        gradeIconName = "ItemGrade_2";
                        prizeName = string.Format("{0} {1}", TextUI.Text_마법, TextUI.Text_장비);
                        break;
                    case CommonPrize.CommonType.Item_희귀:
                        gradeIconName = "ItemGrade_3";
                        prizeName = string.Format("{0} {1}", TextUI.Text_희귀, TextUI.Text_장비);
                        break;
                    case CommonPrize.CommonType.Item_전설:
                        gradeIconName = "ItemGrade_4";
                        prizeName = string.Format("{0} {1}", TextUI.Text_전설, TextUI.Text_장비);
                        break;
                    case CommonPrize.CommonType.Item_신물:
                        gradeIconName = "ItemGrade_5";
                        prizeName = string.Format("{0} {1}", TextUI.Text_신물, TextUI.Text_장비);
                        break;
                    case CommonPrize.CommonType.Item_하급이상:
                        gradeIconName = "ItemGradeAbove_0";
                        // The grade-above template from db_text_ui has the grade word inserted as
                        // {0}.
                        prizeName = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above", "text"), TextUI.Text_하급);
                        break;
                    case CommonPrize.CommonType.Item_일반이상:
                        gradeIconName = "ItemGradeAbove_1";
                        prizeName = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above", "text"), TextUI.Text_일반);
                        break;
                    case CommonPrize.CommonType.Item_마법이상:
                        gradeIconName = "ItemGradeAbove_2";
                        prizeName = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above", "text"), TextUI.Text_마법);
                        break;
                    case CommonPrize.CommonType.Item_희귀이상:
                        gradeIconName = "ItemGradeAbove_3";
                        prizeName = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above", "text"), TextUI.Text_희귀);
                        break;
                    case CommonPrize.CommonType.Item_전설이상:
                        gradeIconName = "ItemGradeAbove_4";
                        prizeName = string.Format(TableData.GetStr("db_text_ui", "msg_prize_item_grade_above", "text"), TextUI.Text_전설);
                        break;

                    // These cases pick both an icon sprite (atlasName) and a grade sprite, and
                    // take their display name from the db_advanced_arena table.
                    case CommonPrize.CommonType.Item_전설무기:
                        atlasName = "pvp_Offence";
                        gradeIconName = "ItemGrade_4";
                        prizeName = TableData.GetStr("db_advanced_arena", "reward_5", "text");
                        break;
                    case CommonPrize.CommonType.Item_신물무기:
                        atlasName = "pvp_Offence";
                        gradeIconName = "ItemGrade_5";
                        prizeName = TableData.GetStr("db_advanced_arena", "reward_6", "text");
                        break;
                    case CommonPrize.CommonType.Item_전설방어구:
                        atlasName = "pvpDefence";
                        gradeIconName = "ItemGrade_4";
                        prizeName = TableData.GetStr("db_advanced_arena", "reward_6", "text");
                        break;
                    case CommonPrize.CommonType.Item_신물방어구:
                        atlasName = "pvpDefence";
                        gradeIconName = "ItemGrade_5";
                        prizeName = TableData.GetStr("db_advanced_arena", "reward_7", "text");
                        break;
                    case CommonPrize.CommonType.Item_신물장신구:
                        atlasName = "pvp_accessory";
                        gradeIconName = "ItemGrade_5";
                        prizeName = TableData.GetStr("db_advanced_arena", "reward_8", "text");
                        break;

                    case CommonPrize.CommonType.Item_Fixed:
                        // The grade comes from the item data for the param1 code. For example,
                        // grade 3 gives the sprite name "ItemGrade_3", and the name comes from the
                        // same code.
                        int value = ItemUtil.GetIntValue(_messageData.Prize.GetParam(CommonPrize.ParamType.param1).ToString(), ItemUtil.DbAtrbBase.grade);
                        gradeIconName = string.Format("ItemGrade_{0}", value);
                        prizeName = ItemUtil.GetStrValue(_messageData.Prize.GetParam(CommonPrize.ParamType.param1).ToString(), ItemUtil.DbAtrbBase.name);
                        break;
                }

                // Picks the icon group by type. The range tests depend on the declared order of
                // CommonType values, so reordering the enum changes which group shows.
                if (_messageData.Prize.Type == CommonPrize.CommonType.Item_Fixed)
                {
                    sprt_item_fixed_grade.spriteName = gradeIconName;
                    ItemUtil.SetItemIconFromCode(txur_item, _messageData.Prize.GetParam(CommonPrize.ParamType.param1).ToString());
                    _06_item_fixed_go.SetActive(true);
                }
                // 하급 ~ 신물 
                else if (_messageData.Prize.Type >= CommonPrize.CommonType.Item_하급 && _messageData.Prize.Type <= CommonPrize.CommonType.Item_신물)
                {
                    sprt_item_grade_grade.spriteName = gradeIconName;
                    _07_item_grade_go.SetActive(true);
                }
                // 하급이상 ~ 신물이상 
                else if (_messageData.Prize.Type >= CommonPrize.CommonType.Item_하급이상 && _messageData.Prize.Type <= CommonPrize.CommonType.Item_신물이상)
                {
                    sprt_item_grade_above_grade.spriteName = gradeIconName;
                    _08_item_grade_above_go.SetActive(true);
                }
                // 레이드 이벤트 하급무기 ~ 신물 하급방어구 ~ 신물 
                else if (_messageData.Prize.Type >= CommonPrize.CommonType.Item_하급무기 && _messageData.Prize.Type <= CommonPrize.CommonType.Item_신물장신구)
                {
                    // Only this group's icon sprite is set from atlasName, and only the types in
                    // this range use it.
                    sprt_item_grade_icon.spriteName = atlasName;
                    sprt_item_grade_grade.spriteName = gradeIconName;
                    _07_item_grade_go.SetActive(true);
                }
            }
        }
        else if (_messageData.Prize.IsPicture)
        {
            // Random, shop-style and graded pictures each have their own group. A count above one
            // is appended after any of them.
            if (_messageData.Prize.Type == CommonPrize.CommonType.Pic_Ran)
            {
                prizeName = TextUI.Text_랜덤그림;
                _05_pic_ran_go.SetActive(true);
            }
            else if (_messageData.Prize.Type == CommonPrize.CommonType.Pic_Normal ||
                _messageData.Prize.Type == CommonPrize.CommonType.Pic_Advanced)
            {
                string iconName = string.Empty;

                // Advanced and Normal differ only in their title text key and shop icon sprite.
                if (_messageData.Prize.Type == CommonPrize.CommonType.Pic_Advanced)
                {
                    prizeName = TableData.GetStr("db_text_ui", "title_picture_premium", "text");
                    iconName = "picture_002_01";
                }
                else if (_messageData.Prize.Type == CommonPrize.CommonType.Pic_Normal)
                {
                    prizeName = TableData.GetStr("db_text_ui", "title_picture_normal", "text");
                    iconName = "picture_001_01";
                }

                sprt_pic_shop_icon.spriteName = iconName;
                _04_pic_shop_go.SetActive(true);
            }
            else
            {
                string gradeIconName = string.Empty;
                string gradeString = string.Empty;
                switch (_messageData.Prize.Type)
                {
                    case CommonPrize.CommonType.Pic_E:
                        gradeIconName = "grade_0";
                        gradeString = "E";
                        break;
                    case CommonPrize.CommonType.Pic_D:
                        gradeIconName = "grade_1";
                        gradeString = "D";
                        break;
                    case CommonPrize.CommonType.Pic_C:
                        gradeIconName = "grade_2";
                        gradeString = "C";
                        break;
                    case CommonPrize.CommonType.Pic_B:
                        gradeIconName = "grade_3";
                        gradeString = "B";
                        break;
                    case CommonPrize.CommonType.Pic_A:
                        gradeIconName = "grade_4";
                        gradeString = "A";
                        break;
                    case CommonPrize.CommonType.Pic_S:
                        gradeIconName = "grade_5";
                        gradeString = "S";
                        break;
                    case CommonPrize.CommonType.Pic_Fixed:
                        // The grade is looked up from the hero code. For example, grade 4 gives
                        // "grade_4"; gradeString stays empty for this case.
                        int grade = Util.GetHeroGrade(_messageData.Prize.GetParam(CommonPrize.ParamType.code));
                        gradeIconName = string.Format("grade_{0}", grade);
                        break;
                }

                if (_messageData.Prize.Type == CommonPrize.CommonType.Pic_Fixed)
                {
                    // A fixed picture shows the hero's name from db_hero and its thumbnail, loaded
                    // from the same code and clipped with AlphaClip.
                    prizeName = TableData.GetStr("db_hero", _messageData.Prize.GetParam(CommonPrize.ParamType.code).ToString(), "name");
                    Util.SetHeroThumb(txur_pic, (uint)_messageData.Prize.GetParam(CommonPrize.ParamType.code), 0, false, UIDrawCall.Clipping.AlphaClip);
                    sprt_pic_fixed_grade.spriteName = gradeIconName;
                    _02_pic_fixed_go.SetActive(true);
                }
                else if (_messageData.Prize.Type >= CommonPrize.CommonType.Pic_E || _messageData.Prize.Type <= CommonPrize.CommonType.Pic_S)
                {
                    // Graded pictures fill the fixing_grade_picture template with the letter. For
                    // example, Pic_B puts "B" into {0}.
                    prizeName = string.Format(TableData.GetStr("db_text_ui", "fixing_grade_picture", "text"), gradeString);
                    sprt_pic_grade_grade.spriteName = gradeIconName;
                    _03_pic_grade_go.SetActive(true);
                }
            }

            // A count is shown only when it is above one. For example, a count of 3 gives "name
            // 3", while a count of 1 leaves the name unchanged.
            if (_messageData.Prize.GetParam(CommonPrize.ParamType.count) > 1)
            {
                prizeName = string.Format("{0} {1}", prizeName, _messageData.Prize.GetParam(CommonPrize.ParamType.count));
            }
        }
        else if (_messageData.Prize.IsGradePicture)
        {
            // Same letter mapping as picture grades, but with gradeUp_ sprites. Every grade
            // picture shares the graded-picture group.
            string gradeIconName = string.Empty;
            string gradeString = string.Empty;
            switch (_messageData.Prize.Type)
            {
                case CommonPrize.CommonType.GradePic_GradeE:
                    gradeIconName = "gradeUp_0";
                    gradeString = "E";
                    break;
                case CommonPrize.CommonType.GradePic_GradeD:
                    gradeIconName = "gradeUp_1";
                    gradeString = "D";
                    break;
                case CommonPrize.CommonType.GradePic_GradeC:
                    gradeIconName = "gradeUp_2";
                    gradeString = "C";
                    break;
                case CommonPrize.CommonType.GradePic_GradeB:
                    gradeIconName = "gradeUp_3";
                    gradeString = "B";
                    break;
                case CommonPrize.CommonType.GradePic_GradeA:
                    gradeIconName = "gradeUp_4";
                    gradeString = "A";
                    break;
                case CommonPrize.CommonType.GradePic_GradeS:
                    gradeIconName = "gradeUp_5";
                    gradeString = "S";
                    break;
            }

            // A type not listed in the switch leaves gradeString and gradeIconName empty, so the
            // template gets an empty letter.
            prizeName = string.Format(TableData.GetStr("db_text_ui", "gradeup_picture", "text"), gradeString);
            sprt_pic_grade_grade.spriteName = gradeIconName;
            _03_pic_grade_go.SetActive(true);

            if (_messageData.Prize.GetParam(CommonPrize.ParamType.count) > 1)
            {
                prizeName = string.Format("{0} {1}", prizeName, _messageData.Prize.GetParam(CommonPrize.ParamType.count));
            }
        }
        else
        {
            string goodsIconName = string.Empty;

            // Each goods type maps to one icon sprite and one name. Cherry names come from
            // CherryUtil with the fixed numbers given here.
            switch (_messageData.Prize.Type)
            {
                case CommonPrize.CommonType.Card:
                    // A card prize uses its code param for both the sprite and the name.
                    int code = _messageData.Prize.GetParam(CommonPrize.ParamType.code);
                    goodsIconName = CardUtil.GetCardSpriteName((uint)code);
                    prizeName = CardUtil.GetCardName((uint)code);
                    break;
                case CommonPrize.CommonType.Gold:
                    goodsIconName = "icon_goldcoin";
                    prizeName = TextUI.Text_금화;
                    break;
                case CommonPrize.CommonType.Silver:
                    goodsIconName = "icon_silvercoin";
                    prizeName = TextUI.Text_은화;
                    break;
                case CommonPrize.CommonType.Food:
                    goodsIconName = "icon_food";
                    prizeName = TextUI.Text_식량;
                    break;
                case CommonPrize.CommonType.Fpoint:
                    goodsIconName = "icon_fspoint";
                    prizeName = TextUI.Text_우정포인트;
                    break;
                case CommonPrize.CommonType.Stone:
                    goodsIconName = "polish_stone";
                    prizeName = TextUI.Text_연마석;
                    break;
                case CommonPrize.CommonType.Cherry_Ran:
                    goodsIconName = "stat_0";
                    prizeName = CherryUtil.GetCherryName(10);
                    break;
                case CommonPrize.CommonType.Cherry_Str:
                    goodsIconName = "stat_1";
                    prizeName = CherryUtil.GetCherryName(1);
                    break;
                case CommonPrize.CommonType.Cherry_Spd:
                    goodsIconName = "stat_2";
                    prizeName = CherryUtil.GetCherryName(2);
                    break;
                case CommonPrize.CommonType.Cherry_Spr:
                    goodsIconName = "stat_3";
                    prizeName = CherryUtil.GetCherryName(3);
                    break;
                case CommonPrize.CommonType.Cherry_Int:
                    goodsIconName = "stat_4";
                    prizeName = CherryUtil.GetCherryName(4);
                    break;
                case CommonPrize.CommonType.Cherry_Vit:
                    goodsIconName = "stat_5";
                    prizeName = CherryUtil.GetCherryName(5);
                    break;
                case CommonPrize.CommonType.Cherry_Exp:
                    goodsIconName = "stat_6";
                    prizeName = CherryUtil.GetCherryName(6);
                    break;
                // An unknown type asserts, then still shows the goods group with an empty sprite
                // name and an empty prize name.
                default:
                    Util.Assert(false, "Error : Wrong message prize type");
                    break;
            }

            // Goods always show their count, formatted with N0 (group separators, no decimals).
            // For example, a count of 12000 becomes "Gold-text 12,000" under a culture that uses
            // commas, with the Text_금화 text in front.
            prizeName = string.Format("{0} {1:N0}", prizeName, _messageData.Prize.GetParam(CommonPrize.ParamType.count));
            sprt_goods_icon.spriteName = goodsIconName;
            _01_goods_go.SetActive(true);
        }

        lbl_name.text = prizeName;
    }
    
    /// <summary>
    /// Returns true only when the message has a real expiry and its remaining time is zero or less.
    /// It returns false for null data, for the no-expiry date, and while time remains; in each case
    /// it also updates lbl_time, except for null data.
    /// </summary>
    public bool UpdateTime()
    {
        if (_messageData == null)
            return false;

        // A message dated on the fixed year, month and day tested here counts as never expiring:
        // its time label is blanked and it never reports expiry.
        System.DateTime nonExpirationDate = Util.GetDateTime(_messageData.Date);
        if (nonExpirationDate.Year == 2038 &&
            nonExpirationDate.Month == 1 &&
            nonExpirationDate.Day == 1)
        {
            lbl_time.text = string.Empty;
            return false;
        }

        // Remaining time until the message date. Zero or negative means expired, and then lbl_time
        // keeps its old text.
        System.TimeSpan timeSpan = Util.GetRemainingTimeSpan(_messageData.Date);
        bool canDelete = true;
        if (timeSpan.TotalSeconds > 0)
        {
            string remainingTimeStr = string.Empty;
            // Only the two largest units are shown. For example, 1 day, 5 hours and 30 minutes
            // gives Days 1 and Hours 5, so the text is "1Text_일 5Text_시간 Text_남음" with the minutes
            // dropped.
            if (timeSpan.Days > 0)
            {
                remainingTimeStr = string.Format("{0}{1} {2}{3} {4}", timeSpan.Days, TextUI.Text_일, timeSpan.Hours, TextUI.Text_시간, TextUI.Text_남음);
            }
            else if (timeSpan.Hours > 0)
            {
                remainingTimeStr = string.Format("{0}{1} {2}", timeSpan.Hours, TextUI.Text_시간, TextUI.Text_남음);
            }
            else if (timeSpan.Minutes > 0)
            {
                remainingTimeStr = string.Format("{0}{1} {2}", timeSpan.Minutes, TextUI.Text_분, TextUI.Text_남음);
            }

            // Under one minute but above zero, no branch matches, so the label is set to an empty
            // string while the message still counts as not expired.
            lbl_time.text = remainingTimeStr;
            canDelete = false;
        }

        return canDelete;
    }

    /// <summary>
    /// Plays a named animation on the row's AnimatorPlayer. endHandler, which may be null, is
    /// passed through as the completion callback. OnClick ignores input while that animator is
    /// enabled.
    /// </summary>
    public void PlayAni(string aniName, AnimatorPlayer.EndHandler endHandler = null)
    {
        _player.AnimatorPlayCallback(aniName, endHandler);
    }
}
