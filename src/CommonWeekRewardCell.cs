/*
 * Builds one row of a weekly reward list from an XML reward node: it shows the score range and
 * fills each item slot with an item or an amount of silver. Init clones the template row, then
 * asks CommonItem to create the slot items, and gets called back in PostCreateItemData, which
 * fills the row through SetCell. The cell's size is taken from its background sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class CommonWeekRewardCell : VerticalScrollCell {

    private bool _isActive = false;
    private GameObject _rewardCellGo = null;
    private List<CommonItem> _rewardItemList = new List<CommonItem>();
    // Use this for initialization
    public void Init (GameObject addedItem, XmlNode rewardNode) {
        _rewardCellGo = Util.AddUiObj(addedItem.transform.parent.gameObject, addedItem);

        ArrayList nodelist = new ArrayList();
        // The reward node travels through CommonItem inside a one-element list and comes back as
        // arrayList[0] in PostCreateItemData.
        nodelist.Add(rewardNode);
        CommonItem.CreatedBufferItem(
            _rewardCellGo, _rewardItemList, null, ItemInfoView, PostCreateItemData, nodelist);

        // Each reward item gets a drag forwarder to the parent scroll view, so dragging on an item
        // still scrolls the list.
        for (int i = 0; i < _rewardItemList.Count; i++)
            _rewardItemList[i].GetItemObject().AddComponent<UIDragScrollView>().scrollView = _rewardCellGo.transform.parent.GetComponent<UIScrollView>();

        this.width = _rewardCellGo.transform.Find("Background").GetComponent<UISprite>().width;
        this.height = _rewardCellGo.transform.Find("Background").GetComponent<UISprite>().height;

        Active();
    }

    private void PostCreateItemData(ArrayList arrayList)
    {
        SetCell((XmlNode)arrayList[0]);
    }

    public override void Uninit()
    {
        foreach (CommonItem item in _rewardItemList)
        {
            item.Uninit();
        }

        _rewardItemList.Clear();

        GameObject.Destroy(_rewardCellGo);
        _rewardCellGo = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Active()
    {
        _isActive = true;
        _rewardCellGo.SetActive(true);
    }

    public void Deactive()
    {
        _isActive = false;
        _rewardCellGo.SetActive(false);
    }

    public override GameObject GetGameObject()
    {
        return _rewardCellGo;
    }

    public void SetPerfect()
    {
        _rewardCellGo.transform.Find("Label_Score").GetComponent<UILabel>().color = Color.yellow;
    }

    private void SetCell(XmlNode rewardNode)
    {
        // Slot i is paired with child node i of the reward. If the list is empty, the score label
        // is never written. The label text is the same on every pass, for example "100~199" when
        // both start_point and end_point exist, or just "100" without an end.
        for (int i = 0; i < _rewardItemList.Count; i++)
        {
            string rankingScore = rewardNode.Attributes["start_point"].Value;

            if (rewardNode.Attributes["end_point"] != null)
                rankingScore += "~" + rewardNode.Attributes["end_point"].Value;

            _rewardCellGo.transform.Find("Label_Score").GetComponent<UILabel>().text
                = rankingScore;

            XmlNode rewardItem = rewardNode.ChildNodes[i];

            // When there are fewer child nodes than slots, the remaining slots keep their
            // defaults.
            if (rewardItem == null)
                break;

            if (rewardItem.Name == "item")
            {
                uint itemCode = Convert.ToUInt32(rewardItem.Attributes["code"].Value);
                _rewardItemList[i].SetItem(itemCode);
                _rewardItemList[i]._isNewPopup = true;
            }
            else if (rewardItem.Name == "silver")
            {
                string rewardSilver = rewardItem.InnerText;

                _rewardCellGo.transform.Find(string.Format("ItemSlot_{0}/Silver/Label_Silver", i)).GetComponent<UILabel>().text
                    = rewardSilver;

                _rewardCellGo.transform.Find(string.Format("ItemSlot_{0}/Silver", i)).gameObject.SetActive(true);
            }
        }
    }

    private void ItemInfoView(CommonItem itemSelect)
    {
        if (itemSelect.IsEmpty())
        {
            itemSelect.DeselectedItem();
            return;
        }

        CommonTooltip tooltip = new CommonTooltip();
        // The tooltip is attached six levels up from the cell, so it lands outside the scroll
        // list.
        tooltip.Init(_rewardCellGo.transform.parent.parent.parent.parent.parent.parent.gameObject,
                    CommonUi._tooltipRightPos, true, false);

        tooltip.SetFrameItemInfo(
            new CommonItemInfo(), itemSelect.GetItemData());
    }
}
