/*
 * Shows a tooltip that lists prizes in the numbered slots of its template. Init clones the prize
 * popup, raises its layer above the open common popups, registers clicks and the tooltip with
 * CommonUi, and wraps slot_001, slot_002 and onward as hidden PrizeSlot objects. SetPrizeDataList
 * must be called before Active, which draws the prizes into the slots in order and centres them
 * horizontally. Deactive drops the prize list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupPrizeInfo : CommonTooltip
{
    private List<CommonPrize> _prizeList;
    private List<PrizeSlot> _slotList;

    public PopupPrizeInfo()
    {
    }

    public void Init(GameObject parent, Vector3 pos)
    {
        GameObject popupGo = Util.AddUiObj(parent, CommonUi._popupPrizeInfoGo);
        popupGo.transform.localPosition = pos;

        SetTooltipGo(popupGo);

        //layer setting
        NGUITools.SetLayer(popupGo, popupGo.layer + CommonUi.GetCommonPopupCount() + CommonUi._layerOffset);

        //pj1._gameMgr에 ui버튼 등록.
        Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, new GameMgr.UiBtnOnClickHandler(OnClick));

        CommonUi._commonTooltipList.Add(popupGo, this);

        _slotList = new List<PrizeSlot>();

        // Stops at the first missing number, so slots are picked up only while they run without
        // gaps from slot_001.
        for (int i = 0; i < popupGo.transform.Find("BoxInfo").childCount; i++)
        {
            string searchPath = string.Format("BoxInfo/slot_{0:000}", i + 1);
            if (popupGo.transform.Find(searchPath) == null)
                break;
            GameObject go = popupGo.transform.Find(searchPath).gameObject;

            PrizeSlot slot = new PrizeSlot(go);
            _slotList.Add(slot);
        }
    }

    public override void Uninit()
    {
        base.Uninit();

        _prizeList = null;

        for (int i = 0; i < _slotList.Count; i++)
        {
            _slotList[i].Uninit();
        }
        _slotList.Clear();
    }

    public override void Active()
    {
        base.Active();

        Draw();
    }

    public override void Deactive()
    {
        base.Deactive();

        _prizeList = null;
    }

    public override void OnClick(GameObject uiObj)
    {
        base.OnClick(uiObj);
    }

    public void SetPrizeDataList(List<CommonPrize> prizeList)
    {
        _prizeList = prizeList;
    }

    public void Draw()
    {
        // Prizes beyond the slot count are not drawn, and slots beyond the prize count are left in
        // whatever active state they already had.
        for (int i = 0; i < _prizeList.Count; i++)
        {
            if (i < _slotList.Count)
                _slotList[i].Draw(_prizeList[i]);
        }

        SortCenterHorizontal(132f);
    }

    /// <summary>
    /// Spreads the drawn slots symmetrically around x = 0 in steps of width + gap. With width 132
    /// and three prizes, half is 1 and x becomes -132, 0 and 132. With four prizes, half is 2 and
    /// the offset s of ±66 gives -198, -66, 66 and 198, so the centre falls between the two middle
    /// slots. Only x is changed.
    /// </summary>
    private void SortCenterHorizontal(float width, float gap = 0f)
    {
        int half = _prizeList.Count / 2;

        for (int i = 0; i < _prizeList.Count; i++)
        {
            if (i >= _slotList.Count)
                break;

            Vector3 pos = _slotList[i]._go.transform.localPosition;

            if (_prizeList.Count % 2 == 0)
            {
                int t = 0;
                float s = (width + gap) / 2.0f;

                if (i < half)
                {
                    t = 1;
                    s *= -1f;
                }

                float d = (i - half + t) * (width + gap);
                pos.x = d + s;
            }
            else
            {
                pos.x = (i - half) * (width + gap);
            }

            _slotList[i]._go.transform.localPosition = pos;
        }
    }

    private class PrizeSlot
    {
        public GameObject _go = null;

        public PrizeSlot(GameObject go)
        {
            _go = go;
            _go.SetActive(false);
        }

        public void Uninit()
        {
            _go = null;
        }

        public void Draw(CommonPrize prize)
        {
            _go.SetActive(true);

            UISprite iconSprite = _go.transform.Find("Sprite_Bg").GetComponent<UISprite>();
            UILabel nameLabel = _go.transform.Find("Label_name").GetComponent<UILabel>();
            UILabel numLabel = _go.transform.Find("Label_num").GetComponent<UILabel>();
            // Param1 is shown with group separators. The prize type picks the icon and the name,
            // and any type other than silver, gold or stone trips the assertion.
            numLabel.text = string.Format("{0:N0}", prize.Param1);

            switch (prize.Type)
            {
                case CommonPrize.CommonType.Silver:
                    iconSprite.spriteName = "icon_silvercoin";
                    nameLabel.text = TextMacro.TextUI.Text_은화;
                    break;
                case CommonPrize.CommonType.Gold:
                    iconSprite.spriteName = "icon_goldcoin";
                    nameLabel.text = TextMacro.TextUI.Text_금화;
                    break;
                case CommonPrize.CommonType.Stone:
                    iconSprite.spriteName = "polish_stone";
                    nameLabel.text = TextMacro.TextUI.Text_연마석;
                    break;
                default:
                    Util.Assert(false, "Not draw in PopupPrizeInfo");
                    break;
            }
        }
    }
}
