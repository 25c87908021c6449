/*
 * Holds shop price data for markers, food, silver, gold packages and the entries stored in
 * _scochStoneList. The Add methods fill these from XML nodes or from the db_gold table and keep
 * them in public lists. None of the Add methods clears its list first, so entries accumulate
 * across calls. Price strings come from GetPriceStr: on iPhone builds it returns the platform's
 * localized price, and elsewhere it looks up a per-currency value in the db_product table. Food
 * purchase timing is kept in two fields exposed through properties.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class CashData
{
    /// <summary>
    /// _markerList keeps every parsed marker row in order. _markerDic keeps one Marker per code,
    /// the first one seen, and that Marker's periodGold gathers the gold for every period of the
    /// code.
    /// </summary>
    public List<Marker> _markerList = new List<Marker>();
    public Dictionary<string, Marker> _markerDic = new Dictionary<string, Marker>();
    public List<Cost> _foodList = new List<Cost>();
    public List<Cost> _silverList = new List<Cost>();
    public List<Gold> _goldList = new List<Gold>();
    public List<Cost> _scochStoneList = new List<Cost>();

    public class Marker
    {
        public string code = string.Empty;
        public string period = string.Empty;
        public string gold = string.Empty;
        /// <summary>
        /// Filled only on the Marker stored in _markerDic; it maps period text to gold parsed as an
        /// int.
        /// </summary>
        public Dictionary<string, int> periodGold = new Dictionary<string, int>();
    }
    
    public class Cost
    {
        public int type = -1;
        public int number = 0;
        public int gold = 0;
        /// <summary>
        /// Set by AddFood when the node has a friend_point attribute; gold then holds that amount
        /// instead of a gold price.
        /// </summary>
        public bool fpoint = false;
        public int bonus = 0;
    }

    public class Gold
    {
        /// <summary>
        /// Same lookup as the static GetPriceStr(HtPID.Name), but keyed by this entry's name_id
        /// string.
        /// </summary>
        public string price
        {
            get
            {
                string pId = HtPID.GetPID(name_id);
                string currencyCode = HtPID.GetPInfo(pId).currencyCode;
                if (BuildConfig._platform == BuildConfig.Platform.iPhone)
                {
                    return HtPID.GetPInfo(pId).localizedPrice;
                }
                return GetPriceStr(currencyCode, name_id);
            }
        }

        public int gold = 0;
        public int bonus = 0;
        public int index = -1;
        public string name_id = string.Empty;
    }

    /// <summary>
    /// Plain storage behind FoodBuyLastTime and FoodBuyInterval; nothing else in this class reads
    /// or changes them.
    /// </summary>
    long _foodBuyLastTime = 0;
    int _foodBuyInterval = 0;

    /// <summary>
    /// On iPhone builds the localized price from the product info is returned as is. On other
    /// platforms the currency code goes to the two-argument overload, which formats a table value.
    /// </summary>
    public static string GetPriceStr(HtPID.Name pName)
    {
        string pId = HtPID.GetPID(pName.ToString());
        string currencyCode = HtPID.GetPInfo(pId).currencyCode;
        if (BuildConfig._platform == BuildConfig.Platform.iPhone)
        {
            return HtPID.GetPInfo(pId).localizedPrice;
        }
        return GetPriceStr(currencyCode, pName.ToString());
    }

    public static string GetPriceStr(string currencyCode, string pName)
    {
        // Only KRW, USD, JPY, CNY and EUR are kept; any other code, for example GBP, is replaced
        // by USD, so the table is only read with one of these five column names.
        switch (currencyCode)
        {
            case "KRW":
                break;
            case "USD":
            	break;
            case "JPY":
            	break;
            case "CNY":
            	break;
            case "EUR":
            	break;
            default:
                currencyCode = "USD";
                break;
        }

        // Reads the price from the db_product row named pName, in the column named by the currency
        // code, then formats it with that currency.
        float pKrw = TableData.GetFloat("db_product", pName, currencyCode);
        string str = HtPID.SetCurrency(pKrw, currencyCode);
        return str;
    }

    public long FoodBuyLastTime
    {
        get { return _foodBuyLastTime; }
        set { _foodBuyLastTime = value; }
    }

    public int FoodBuyInterval
    {
        get { return _foodBuyInterval; }
        set { _foodBuyInterval = value; }
    }

    /// <summary>
    /// Each marker child needs code, period and gold attributes, and gold must parse as an int.
    /// </summary>
    public void AddMarker(XmlNode markerBuyNode)
    {
        XmlNodeList found = markerBuyNode.SelectNodes("marker");
        foreach (XmlNode node in found)
        {
            Marker marker = new Marker();

            marker.code = (string)node.Attributes["code"].Value;
            marker.period = node.Attributes["period"].Value;
            marker.gold = node.Attributes["gold"].Value;

            _markerList.Add(marker);

            // The first marker for a code becomes the dictionary entry, and later markers for that
            // code only add their period to its periodGold. A repeated period within one code
            // makes Dictionary.Add throw.
            if (_markerDic.ContainsKey(marker.code))
            {
                _markerDic[marker.code].periodGold.Add(marker.period, Convert.ToInt32(marker.gold));
            }
            else
            {
                marker.periodGold.Add(marker.period, Convert.ToInt32(marker.gold));
                _markerDic.Add(marker.code, marker);
            }
        }
    }

    /// <summary>
    /// The type, number and bonus_number attributes are required; gold and friend_point are
    /// optional and leave gold at 0 and fpoint false when absent.
    /// </summary>
    public void AddFood(XmlNode foodBuyNode)
    {
        XmlNodeList found = foodBuyNode.SelectNodes("food");
        foreach (XmlNode node in found)
        {
            Cost cost = new Cost();
            cost.type = Convert.ToInt32(node.Attributes["type"].Value);
            cost.number = Convert.ToInt32(node.Attributes["number"].Value);
            if (node.Attributes["gold"] != null) {
                cost.gold = Convert.ToInt32(node.Attributes["gold"].Value);
            }

            // Checked after gold, so when both attributes exist the friend_point value wins and
            // the cost is flagged as friend points.
            if (node.Attributes["friend_point"] != null) {
                cost.gold = Convert.ToInt32(node.Attributes["friend_point"].Value);
                cost.fpoint = true;
            }

            cost.bonus = Convert.ToInt32(node.Attributes["bonus_number"].Value);

            _foodList.Add(cost);
        }
    }

    /// <summary>
    /// Unlike food, every silver cost requires a gold attribute and never uses friend points.
    /// </summary>
    public void AddSilver(XmlNode silverBuyNode)
    {
        XmlNodeList found = silverBuyNode.SelectNodes("silver");
        foreach (XmlNode node in found)
        {
            Cost cost = new Cost();
            cost.type = Convert.ToInt32(node.Attributes["type"].Value);
            cost.number = Convert.ToInt32(node.Attributes["number"].Value);
            cost.gold = Convert.ToInt32(node.Attributes["gold"].Value);
            cost.bonus = Convert.ToInt32(node.Attributes["bonus_number"].Value);

            _silverList.Add(cost);
        }
    }

    /// <summary>
    /// Builds one Gold per db_gold row, finding each column by its header name, then appends one
    /// extra entry.
    /// </summary>
    public void AddGold()
    {
        Table dbTable = TableData.GetTable("db_gold");
        foreach (KeyValuePair<string, List<string>> item in dbTable._rows)
        {
            List<string> row = item.Value;
            Gold gold = new Gold();

            gold.index = Convert.ToInt32(row[dbTable._colNames.IndexOf("index")]);
            gold.gold = Convert.ToInt32(row[dbTable._colNames.IndexOf("gold")]);
            gold.bonus = Convert.ToInt32(row[dbTable._colNames.IndexOf("bonus")]);
            gold.name_id = row[dbTable._colNames.IndexOf("id")];

            _goldList.Add(gold);
        }

        // The extra entry takes the next index, so with 5 table rows it gets index 5. Its gold and
        // bonus stay 0, and its name_id comes from the specialpackage30 name, which its price
        // getter uses for the product lookup.
        Gold card = new Gold();
        card.index = _goldList.Count;
        card.name_id = HtPID.Name.specialpackage30.ToString();

        _goldList.Add(card);
    }

    /// <summary>
    /// Same attribute rules as AddSilver, but reads scoch_stone children.
    /// </summary>
    public void AddScochStone(XmlNode scochStoneBuyNode)
    {
        XmlNodeList found = scochStoneBuyNode.SelectNodes("scoch_stone");
        foreach (XmlNode node in found) {
            Cost cost = new Cost();
            cost.type = Convert.ToInt32(node.Attributes["type"].Value);
            cost.number = Convert.ToInt32(node.Attributes["number"].Value);
            cost.gold = Convert.ToInt32(node.Attributes["gold"].Value);
            cost.bonus = Convert.ToInt32(node.Attributes["bonus_number"].Value);

            _scochStoneList.Add(cost);
        }
    }
}
