/*
 * Holds the shop's regular item list with its refresh time and reset cost, plus a separate list of
 * lost items that can be bought back. Each list is replaced wholesale from XML nodes, with numbers
 * read from the nodes' attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class ShopItemData
{
    public class NormalItem
    {
        public uint _code = 0;
        public int _price = 0;
    }


    public class ItemNormalData
    {
        public float _itemStoreUpdateCooltimeTargetTime = 0;
        public List<NormalItem> _itemList = new List<NormalItem>();
        public int _resetGold = 0;

        public void ResetItemList(XmlNodeList itemNodeList)
        {
            // The list is cleared first, so a parse failure midway leaves it partly filled. A
            // missing attribute throws NullReferenceException on Value, and a bad number throws
            // FormatException.
            _itemList.Clear();
            foreach (XmlNode itemNode in itemNodeList)
            {
                NormalItem normalItem = new NormalItem();
                normalItem._code = Convert.ToUInt32(itemNode.Attributes["code"].Value);
                normalItem._price = Convert.ToInt32(itemNode.Attributes["price"].Value);
                _itemList.Add(normalItem);
            }
        }
    }


    public class LostItem
    {
        public uint _id = 0;
        public uint _code = 0;
        public int _price = 0;
        public ulong _getTime = 0;
    }


    public class ItemLostData
    {
        public List<LostItem> _itemList = new List<LostItem>();

        public void ResetItemList(XmlNodeList lostItemNodeList)
        {
            _itemList.Clear();
            foreach (XmlNode lostItemNode in lostItemNodeList)
            {
                LostItem lostItem = new LostItem();
                lostItem._id = Convert.ToUInt32(lostItemNode.Attributes["id"].Value);
                lostItem._code = Convert.ToUInt32(lostItemNode.Attributes["code"].Value);
                lostItem._price = Convert.ToInt32(lostItemNode.Attributes["price"].Value);
                // get_time is parsed as a 64-bit unsigned number, so a negative value throws
                // OverflowException.
                lostItem._getTime = Convert.ToUInt64(lostItemNode.Attributes["get_time"].Value);
                _itemList.Add(lostItem);
            }
        }


        public void RemoveItem(uint itemId)
        {
            foreach (LostItem item in _itemList)
            {
                if (item._id == itemId)
                {
                    if (_itemList.Remove(item) == false)
                    {
                        Util.Assert(false, string.Empty);
                    }
                    // Only the first item with the id is removed. Breaking right after Remove
                    // stops the foreach from moving on over the changed list, which would throw
                    // InvalidOperationException.
                    break;
                }
            }
        }
    }

    public ItemNormalData _itemNormalData = new ItemNormalData();
    public ItemLostData _itemLostData = new ItemLostData();
}
