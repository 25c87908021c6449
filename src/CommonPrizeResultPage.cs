/*
 * Shows a result popup with a win, lose or clear title and a grid of prize icons. Callers run Init
 * once, queue prizes with AddPrizeData, then call ActiveResultTitle, which shows the title and
 * runs Draw to build one icon per supported prize. Activate makes the page visible. _prizeList and
 * _iconList stay index-aligned, which lets OnClickHandler map a clicked icon back to its prize and
 * open an item tooltip. Deactivate releases the icons and empties both lists so the page can be
 * filled again, and Uninit tears the page down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonPrizeResultPage
{
    public GameObject _pageGo;
    public GameObject _popupGo;
    public GameObject _pvpGo;
    public GameObject _prizeParent;
    public GameObject _prizeSample;

    GameObject _title_winGo;
    GameObject _title_loseGo;
    GameObject _tooltipParent;

    /// <summary>
    /// Queued prizes, emptied by Deactivate; after Draw each entry pairs with the icon at the same
    /// index.
    /// </summary>
    List<CommonPrize> _prizeList = new List<CommonPrize>();
    List<ResultPrizeIcon> _iconList = new List<ResultPrizeIcon>();

    public void Init()
    {
        // The page starts hidden (see the end of Init), and every object looked up below lives
        // inside this prefab.
        _pageGo = Util.AddUiPage(15, "UiPage/UI_Common_PrizeResult", true, true, true, true);
        _popupGo = _pageGo.transform.Find("Anchor/Popup_Result").gameObject;

        _pvpGo = _popupGo.transform.Find("PVP").gameObject;
        _pvpGo.SetActive(false);

        _title_winGo = _popupGo.transform.Find("Result_Win").gameObject;
        _title_loseGo = _popupGo.transform.Find("Result_Lose").gameObject;
        _title_winGo.SetActive(false);
        _title_loseGo.SetActive(false);
        // The titles sit on layer 16, apart from the rest of the page, until SetLayer moves them.
        Util.SetLayer(_title_winGo.transform, 16);
        Util.SetLayer(_title_loseGo.transform, 16);

        _tooltipParent = _pageGo.transform.Find("Anchor/Tooltips").gameObject;

        _prizeParent = _popupGo.transform.Find("Scroll View/scroll_view_item_parent").gameObject;
        _prizeSample = _popupGo.transform.Find("Item").gameObject;
        // The sample row is only a template for the Util.AddChild clones made in Draw, so it stays
        // hidden.
        _prizeSample.SetActive(false);

        _pageGo.SetActive(false);
    }

    public void Uninit()
    {
        // Deactivate runs first because it uses _pageGo and the title objects, which are cleared
        // below.
        Deactivate();

        _tooltipParent = null;
        _title_winGo = null;
        _title_loseGo = null;
        // Destroying the page root also removes the popup, titles and prize rows beneath it.
        UnityEngine.Object.Destroy(_pageGo);

        _pageGo = null;
        _popupGo = null;
        _pvpGo = null;
        _prizeParent = null;
        _prizeSample = null;
    }
    
    public void SetLayer(int layer)
    {
        NGUITools.SetLayer(_pageGo, layer);
        // NGUITools.SetLayer recurses into children, including the titles, so the title calls must
        // follow the page call; e.g. SetLayer(5) leaves the page on 5 and both titles on 6.
        NGUITools.SetLayer(_title_winGo, _pageGo.layer + 1);
        NGUITools.SetLayer(_title_loseGo, _pageGo.layer + 1);
    }

    public void Activate()
    {
        _pageGo.SetActive(true);
    }

    public void Deactivate()
    {
        _pageGo.SetActive(false);

        // Icons are uninitialised before the lists are emptied, and both lists are cleared
        // together so the next AddPrizeData and Draw cycle starts aligned.
        for (int i = 0; i < _iconList.Count; i++)
            _iconList[i].Uninit();

        _iconList.Clear();
        _prizeList.Clear();

        _title_winGo.SetActive(false);
        _title_loseGo.SetActive(false);
        // Result_Clear has no cached field, so it is found by path each time to hide it with the
        // other two titles.
        _popupGo.transform.Find("Result_Clear").gameObject.SetActive(false);
    }

    public bool IsActive()
    {
        return _pageGo.activeInHierarchy;
    }

    public void OnClick(GameObject uiObj)
    {
        // activeInHierarchy is false while the page or any parent is hidden, so clicks then reach
        // no icon.
        if (!IsActive())
            return;

        for (int i = 0; i < _iconList.Count; i++)
            _iconList[i].OnClick(uiObj);
    }

    public void ActiveResultTitle(string result)
    {
        // Only these three names have matching Result_ children under the popup.
        if (result != "Lose" &&
            result != "Win"  &&
            result != "Clear")
        {
            Util.Assert(false, "Error result title");
        }

        // Earlier titles are not hidden here; only Deactivate resets them.
        _popupGo.transform.Find("Result_" + result).gameObject.SetActive(true);

        // Draw runs here, so prizes must be added with AddPrizeData before the title is set.
        Draw();
    }

    public void AddPrizeData(CommonPrize prize)
    {
        _prizeList.Add(prize);
    }

    public void Draw()
    {
        // A prize whose type is outside 1..5 and is neither item nor picture gets no icon, and its
        // row is removed from _prizeList, so _iconList[i] and _prizeList[i] refer to the same
        // prize.
        for (int i = 0; i < _prizeList.Count; i++)
        {
            CommonPrize prize = _prizeList[i];

            // Each prize in the loop gets a row cloned from the sample under the scroll parent.
            GameObject itemObj = Util.AddChild(_prizeParent, _prizeSample);

            if ((int)prize.Type >= 1
             && (int)prize.Type <= 5)
            {
                CashPrizeIcon cash = new CashPrizeIcon();
                // Removed prizes are dropped before the next one is handled, so i equals the
                // icon's position in _iconList.
                cash.Init(i, itemObj, OnClickHandler);
                _iconList.Add(cash);
            }
            else if (prize.IsItem)
            {
                ItemPrizeIcon item = new ItemPrizeIcon();
                item.Init(i, itemObj, OnClickHandler);
                _iconList.Add(item);
            }
            else if (prize.IsPicture)
            {
                PicturePrizeIcon picture = new PicturePrizeIcon();
                picture.Init(i, itemObj, OnClickHandler);
                _iconList.Add(picture);
            }
            else
            {
                // Decrementing i retries the same index, which now holds the next prize.
                _prizeList.RemoveAt(i);
                i--;
            }
        }

        // Up to eight icons use hand-placed layouts, one per count: with 3 icons, icon i goes to
        // ItemSlot/ItemSlot_3/Slot_(i+1). With 0 icons nothing is placed.
        if (_iconList.Count <= 8)
        {
            for (int i = 0; i < _iconList.Count; i++)
            {
                string name = "ItemSlot/ItemSlot_" + _iconList.Count + "/Slot_" + (i + 1);
                _iconList[i].SetLocalPos(_popupGo.transform.Find(name).localPosition);
                _iconList[i].Draw(_prizeList[i]);
            }
        }
        else
        {
            // Beyond eight, the ItemSlot_8 layout gives the grid origin (Slot_1), the column step
            // (Slot_2 minus Slot_1 on x) and the line step (Slot_5 minus Slot_1 on y).
            Vector3 slot1 = _popupGo.transform.FindChild("ItemSlot/ItemSlot_8/Slot_1").localPosition;
            float posX = _popupGo.transform.FindChild("ItemSlot/ItemSlot_8/Slot_2").localPosition.x - slot1.x;
            float posY = _popupGo.transform.FindChild("ItemSlot/ItemSlot_8/Slot_5").localPosition.y - slot1.y;

            for (int i = 0; i < _iconList.Count; i++)
            {
                int col = 0;
                int row = 0;
                if (i > 0)
                {
                    // Four icons per line: col is the line and row the position within it. For
                    // example, i = 6 gives col 1, row 2, placed at slot1.x + 2*posX, slot1.y +
                    // posY.
                    col = i / 4;
                    row = i % 4;
                }

                Vector3 pos = new Vector3(slot1.x + (row * posX), slot1.y + (col * posY), slot1.z);
                _iconList[i].SetLocalPos(pos);
                _iconList[i].Draw(_prizeList[i]);
            }
        }
    }

    void OnClickHandler(int index)
    {
        // Only item prizes open a tooltip; cash and picture icons do nothing on click.
        ItemPrizeIcon prizeIcon = _iconList[index] as ItemPrizeIcon;
        if (prizeIcon != null)
        {
            // The index is used in both lists, which relies on their alignment; Param2 is read as
            // the code passed to GameData.GetEqItemData.
            ItemData.Item itemData = GameData.GetEqItemData((uint)_prizeList[index].Param2);
            
            // A new tooltip is made per click, parented to the page's tooltip node at the shared
            // center position. Its button uses the confirm text and closes through SelectCallBack.
            CommonTooltip tooltip = new CommonTooltip();
            tooltip.Init(_tooltipParent, CommonUi._tooltipCenterPos);
            tooltip.SetFrameItemInfo(new CommonItemInfo(),  // 이벤트 없음
                                itemData,
                                null,
                                null,
                                null,
                                TextMacro.TextUI.Text_확인,
                                null,
                                null,
                                null,
                                (x) => SelectCallBack(x),
                                null);
        }
    }

    void SelectCallBack(CommonTooltip select)
    {
        // The tooltip passed in is not used; CommonUi.TooltipClear is called regardless.
        CommonUi.TooltipClear();
    }
    
    public void SortCenterHorizontal(float width = 150.0f, float gap = 50.0f)
    {
        // Centers the _prizeParent children on x = 0 with a pitch of width + gap, leaving y and z
        // untouched. With the defaults the pitch is 200, so three children (midPoint 1) land at
        // -200, 0 and 200.
        int midPoint = _prizeParent.transform.childCount / 2;
        for (int i = 0; i < _prizeParent.transform.childCount; i++)
        {
            Vector3 pos = _prizeParent.transform.GetChild(i).transform.localPosition;

            if (_prizeParent.transform.childCount % 2 == 0)
            {
                // For an even count the children split around 0 with a half-pitch offset n. The
                // left half negates n and adds one pitch to m, so four children (midPoint 2, n =
                // 100) give -300, -100, 100 and 300.
                int isEven = 0;
                float n = (width + gap) / 2.0f;
                if (i < midPoint)
                {
                    isEven = 1;
                    n = n * -1;
                }
                float m = (i - midPoint + isEven) * (width + gap);
                pos.x = m + n;
            }
            else
            {
                pos.x = (i - midPoint) * (width + gap);
            }
            _prizeParent.transform.GetChild(i).transform.localPosition = pos;
        }        
    }
}
