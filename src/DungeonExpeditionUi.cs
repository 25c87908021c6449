/*
 * Builds the dungeon HUD used on expeditions. It loads its own page instead of the base dungeon
 * page and shows gold, silver and stone counters. It also fills a horizontal scroll list with one
 * card per expedition member, showing HP, a skill gauge, level, class and thumbnail. Each card's
 * widgets are cached in _heroGuageList under the member's index, so CustomReflashUpdate can
 * refresh gauges without searching the hierarchy. Its Init, Update and Uninit do not call the base
 * versions, so the base class's action helpers are not set up, ticked or cleared here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DungeonExpeditionUi : DungeonUiBase
{
    private GameObject _goldGo;
    private GameObject _goldCountGo;
    private GameObject _stoneGo;
    private GameObject _stoneCountGo;
    private GameObject _diceGo;
    private GameObject _objectBtnMain;
    private GameObject _itemAttributeBtn;
    private GameObject _scrollUi;
    private GameObject _leftBtn;
    private GameObject _rightBtn;

    /// <summary>
    /// Keyed by member index in ProcessInsertHeroData, and CustomReflashUpdate reads the same keys.
    /// A member index that did not exist at Init throws KeyNotFoundException on refresh.
    /// </summary>
    private Dictionary<int, GuageHeroData> _heroGuageList = new Dictionary<int, GuageHeroData>();

    private HtHorScrollList _htHorScrollList = new HtHorScrollList();

    public DungeonExpeditionUi()
    {
    }

    /// <summary>
    /// Does not call base.Init. The page, chapter title and counters are bound here directly.
    /// </summary>
    public override void Init()
    {
        _pageUi = Util.AddUiPage(0, "UiPage/UI_Expedition_Dungeon", true, true, true, true);

        var anchor = _pageUi.transform.FindChild("Anchor");

        _nodeDropItemMainGo = anchor.FindChild("UpsideUI_NodeItem").gameObject;
        _diceGo = anchor.FindChild("Bn_dice").gameObject;
        _objectBtnMain = anchor.FindChild("Btn_Main").gameObject;

        _goldGo = _nodeDropItemMainGo.transform.FindChild("UpsideUI/Gold").gameObject;
        _goldCountGo = _goldGo.transform.FindChild("Label_Count").gameObject;
        _silverGo = _nodeDropItemMainGo.transform.FindChild("UpsideUI/Silver").gameObject;
        _silverCountGo = _silverGo.transform.FindChild("Label_Count").gameObject;
        _stoneGo = _nodeDropItemMainGo.transform.FindChild("UpsideUI/Stone").gameObject;
        _stoneCountGo = _stoneGo.transform.FindChild("Label_Count").gameObject;

        _chapterTitleGo = anchor.FindChild("Chapter_title").gameObject;
        _chapterTitleGo.SetActive(true);

        _chapterTitleGo.transform.FindChild("Chapter_title/Chapter_name").GetComponent<UILabel>().text = GameData._dungeonData._epName;
        _chapterTitleGo.transform.FindChild("Chapter_title/Chapter_Num").GetComponent<UILabel>().text = GameData._dungeonData._epTitle;

        anchor.FindChild("Btn_Main/Bn_Object").gameObject.SetActive(false);

        _scrollUi = anchor.FindChild("ScrollPos/scroll_view").gameObject;
        _itemAttributeBtn = anchor.FindChild("HeroSample").gameObject;
        _itemAttributeBtn.SetActive(false);

        _leftBtn = anchor.FindChild("Bn_herolist_left").gameObject;
        _rightBtn = anchor.FindChild("Bn_herolist_right").gameObject;

        // Card spacing is the thumbnail width plus 24. For example, a thumbnail 100 wide gives a
        // spacing of 124.
        float imgWidget = _itemAttributeBtn.transform.FindChild("Sprite_Hero").GetComponent<UITexture>().width;
        float space = imgWidget + 24;

        _htHorScrollList.Init(
            _scrollUi, _leftBtn, _rightBtn,
            ClickCallBack, space, imgWidget, -1, -1, 8);

        // Fills _heroGuageList, which CustomReflashUpdate depends on later.
        ProcessInsertHeroData();

        _dgUnitEditFrame = new UnitEditFrame();
        _dgUnitEditFrame.Init();

        UpdateBootyCount();

        _pageUi.SetActive(true);
    }

    /// <summary>
    /// Shows or hides the dice button, the hero scroll list with its two arrows, and the main
    /// button together.
    /// </summary>
    public override void CustomVisible(bool visible)
    {
        _diceGo.SetActive(visible);
        _scrollUi.SetActive(visible);
        _leftBtn.SetActive(visible);
        _rightBtn.SetActive(visible);
        _objectBtnMain.SetActive(visible);
    }

    /// <summary>
    /// The null check covers a repeated Uninit, because the scroll list is set to null after the
    /// first call.
    /// </summary>
    public override void Uninit()
    {
        if (_htHorScrollList != null)
            _htHorScrollList.Uninit();
        _htHorScrollList = null;
        _heroGuageList.Clear();

        if (_dgUnitEditFrame != null)
        {
            _dgUnitEditFrame.Uninit();
            _dgUnitEditFrame = null;
        }

        UnityEngine.Object.Destroy(_pageUi);
        _pageUi = null;
    }

    public override void Update()
    {
        // Only the scroll list is ticked here. This must not run after Uninit, which sets the list
        // to null.
        _htHorScrollList.Update();
    }

    /// <summary>
    /// Reads the current totals from user data, not from this dungeon's drops.
    /// </summary>
    public override void UpdateBootyCount()
    {
        _goldCountGo.GetComponent<UILabel>().text = GameData._userData._gold.ToString();
        _silverCountGo.GetComponent<UILabel>().text = GameData._userData._silver.ToString();
        _stoneCountGo.GetComponent<UILabel>().text = GameData._userData.ScochStone.ToString();
    }

    public override void CustomReflashUpdate()
    {
        // A member whose HP is -1 counts as unset and is filled to max. Unlike
        // ProcessInsertHeroData, this writes back to the member record.
        for (int i = 0; i < GameData._expeditionData.GetMembersCount(); i++)
        {
            HeroData.Hero heroData = GameData._expeditionData.GetMember(i);
            if (heroData._hp == -1)
            {
                heroData._hp = heroData._hpMax;
            }

            // For example, HP 30 of 120 gives 0.25.
            float hp = (float)heroData._hp / (float)heroData._hpMax;
            float sp = 0;
            // SP is out of 100, so 45 gives 0.45. Zero or negative SP stays at 0.
            if (heroData._sp > 0)
                sp = (float)heroData._sp / 100f;

            GuageHeroData guageHero = _heroGuageList[i];
            guageHero.hpSlider.value = hp;
            guageHero.smpSlider.value = sp;

            guageHero.levelLabel.text = string.Format("Lv{0}", heroData._level);

            // Grays the thumbnail once HP reaches zero. Nothing here restores it if HP rises
            // again.
            if (hp <= 0f)
            {
                Util.SetHeroThumbGray(guageHero.heroTexture);
            }
        }
    }

    /// <summary>
    /// Creates one scroll card per member in index order and caches its widgets.
    /// </summary>
    private void ProcessInsertHeroData()
    {
        for (int i = 0; i < GameData._expeditionData.GetMembersCount(); i++)
        {
            HeroData.Hero heroData = GameData._expeditionData.GetMember(i);

            GuageHeroData guageHero = new GuageHeroData();

            // Unset HP (-1) shows a full bar without changing the member record.
            float hp = heroData._hp == -1 ? 1f : (float)heroData._hp / (float)heroData._hpMax;
            float sp = 0;
            if (heroData._sp > 0)
                sp = (float)heroData._sp / 100f;

            // The gauges are computed before this swap, so they come from the expedition member.
            // The thumbnail, level and class come from the base hero record.
            heroData = GameData._heroData.GetHeroData(heroData._id); //원본 캐릭터데이터로 바꿈

            HtHorScrollListItem heroUnitScrollItem = _htHorScrollList.InsertItem(i.ToString(),
                                                _itemAttributeBtn, "Sprite_Hero", null, false, 0 ,true, null);
            heroUnitScrollItem.CanSelect = false;

            UISlider hpSlider = heroUnitScrollItem._go.transform.FindChild("Progress Bar_hp").GetComponent<UISlider>();
            UISlider spSlider = heroUnitScrollItem._go.transform.FindChild("Progress Bar_sp").GetComponent<UISlider>();
            UISlider mpSlider = heroUnitScrollItem._go.transform.FindChild("Progress Bar_mp").GetComponent<UISlider>();
            hpSlider.value = hp;
            guageHero.hpSlider = hpSlider;

            // Class types 1 and 2 show the SP bar, and any other class shows the MP bar. Both take
            // the same sp value, and smpSlider points at the visible bar so refreshes update it.
            if (heroData._classType == 1 || heroData._classType == 2)
            {
                spSlider.gameObject.SetActive(true);
                mpSlider.gameObject.SetActive(false);
                spSlider.value = sp;
                guageHero.smpSlider = spSlider;
            }
            else
            {
                mpSlider.gameObject.SetActive(true);
                spSlider.gameObject.SetActive(false);
                mpSlider.value = sp;
                guageHero.smpSlider = mpSlider;
            }

            UITexture thumbTexture = heroUnitScrollItem._go.transform.FindChild("Sprite_Hero").GetComponent<UITexture>();
            guageHero.heroTexture = thumbTexture;
            Util.SetHeroThumb(thumbTexture, heroData._code, heroData._clothesIndex, false, UIDrawCall.Clipping.AlphaClip);
            if (hp <= 0f)
            {
                Util.SetHeroThumbGray(guageHero.heroTexture);
            }

            UILabel levelLabel = heroUnitScrollItem._go.transform.Find("Label_Lv").GetComponent<UILabel>();
            UISprite classSprite = heroUnitScrollItem._go.transform.Find("Sprite_class").GetComponent<UISprite>();
            levelLabel.text = string.Format("Lv{0}", heroData._level);
            guageHero.levelLabel = levelLabel;
            classSprite.spriteName = Util.GetHeroClassSpriteName(heroData._classType);
            thumbTexture.color = new Color(1f, 1f, 1f, 1f);

            _heroGuageList.Add(i, guageHero);
        }
    }

    void ClickCallBack(int selItemIdx)
    {
    }

    /// <summary>
    /// Cached widgets of one card. smpSlider is whichever of the SP or MP bars is shown.
    /// </summary>
    private class GuageHeroData
    {
        public UISlider hpSlider;
        public UISlider smpSlider;
        public UILabel levelLabel;
        public UITexture heroTexture;
    }
}
