/*
 * Holds gamble prices and offers parsed from server XML: the item gamble slots and the card gamble
 * entries, plus fixed silver and gold costs kept as plain fields. ResetGambleItemList replaces the
 * item list and marks it as received. SetGambleCardList appends parsed cards, while
 * SetGambleRandomCard replaces the whole card list with one placeholder entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class GambleData
{
    public bool _isRecieveGambleItem = false;

    public const int kGambleItemSlotCnt = 5;
    public const int kGambleCardSlotCnt = 4;

    public List<GambleItem> _gambleItemList = new List<GambleItem>();
    public List<GambleCard> _gambleCardList = new List<GambleCard>();

    public int _1cardGambleSilver = 0;
    public int _5cardGambleSilver = 0;
    public int _10cardGambleSilver = 0;

    public int _dispatchRefreshGold = 0;
    public int _dispatch30minReductionGold = 0;
    public int _dispatchGiveupSilver = 0;
    public int _dispatchItemPrizeGold = 0;
    public int _pvpTodayRestCostGold = 0;
    public int _itemGambleUpdateCooltimeResetGold = 0;
    public long _itemGambleUpdateCooltimeTargetUnixTime = 0;

    public class GambleItem
    {
        public int _slot = 0;
        public int _type = 0;
        public int _silver = 0;
        public int _friendPoint = 0;
    }

    public class GambleCard
    {
        public uint code;
        public int cost;
    }

    /// <summary>
    /// The slot and type attributes are required. Silver and friend_point are optional and stay 0
    /// when missing. The received flag is set only after the whole loop finishes.
    /// </summary>
    public void ResetGambleItemList(XmlNodeList itemNodeList)
    {
        _gambleItemList.Clear();

        foreach (XmlNode itemNode in itemNodeList)
        {
            GambleItem item = new GambleItem();

            item._slot = Convert.ToInt32(itemNode.Attributes["slot"].Value);
            item._type = Convert.ToInt32(itemNode.Attributes["type"].Value);

            if (itemNode.Attributes["silver"] != null)
                item._silver = Convert.ToInt32(itemNode.Attributes["silver"].Value);

            if (itemNode.Attributes["friend_point"] != null)
                item._friendPoint = Convert.ToInt32(itemNode.Attributes["friend_point"].Value);

            _gambleItemList.Add(item);
        }
        _isRecieveGambleItem = true;
    }

    /// <summary>
    /// Appends to _gambleCardList without clearing it, so a second call keeps the earlier cards.
    /// Each card's cost comes from its silver attribute.
    /// </summary>
    public void SetGambleCardList(XmlNode buyGambleCardNode)
    {
        XmlNodeList cardNodeList = buyGambleCardNode.SelectNodes("card");

        foreach (XmlNode cardNode in cardNodeList)
        {
            GambleCard gCard = new GambleCard();
            gCard.code = Convert.ToUInt32(cardNode.Attributes["code"].Value);
            gCard.cost = Convert.ToInt32(cardNode.Attributes["silver"].Value);
            _gambleCardList.Add(gCard);
        }
    }

    /// <summary>
    /// Clears the list first, so afterwards it holds exactly one entry: code 0 and the node's
    /// silver price.
    /// </summary>
    public void SetGambleRandomCard(XmlNode randomCardNode)
    {
        _gambleCardList.Clear();

        int silver = Convert.ToInt32(randomCardNode.Attributes["silver"].Value);

        //1. 랜덤카드의 경우 임의로 0을 넣어줌
        GambleCard gCard = new GambleCard();
        gCard.code = (uint)0;
        gCard.cost = silver;
        _gambleCardList.Add(gCard);
    }
}
