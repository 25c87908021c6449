/*
 * Loads string tables from binary database files into a static cache keyed by table name and reads
 * cells from them. Each Table keeps its column names in order and maps a row key to that row's
 * cells, so a cell is found by its column's index in _colNames. GetObj does the lookup, GetStr
 * turns the result into text, and GetInt, GetUInt, GetFloat and GetDouble parse that text. Name
 * and description columns of db_hero, db_itemBase and db_skill are read from the four text tables
 * that LoadTables loads, so those must be loaded first. File paths depend on Pj1._languageCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Table
{
    public List<string> _colNames = new List<string>();
    public Dictionary<string, List<string>> _rows = new Dictionary<string, List<string>>();

    public void Clear()
    {
        _colNames.Clear();
        foreach (List<string> rowsDataList in _rows.Values)
        {
            // Empties each row's cells but keeps the row keys. ContainsKey still finds them
            // afterwards, while any cell lookup fails the index check in GetObj.
            rowsDataList.Clear();
        }
    }
}


public class TableOverLabKey
{
    public List<string> _colNames = new List<string>();
    public MultiDictionary<string, List<string>> _rows = new MultiDictionary<string, List<string>>();

    public void Clear()
    {
        _colNames.Clear();
        _rows.Clear();
    }
}

public class TableMultiOverLabKey
{
    public List<string> _colNames = new List<string>();
    public List<string> _keyNames = new List<string>();
    public MultiDictionary<string, List<string>> _rows = new MultiDictionary<string, List<string>>();
    public void Clear()
    {
        _colNames.Clear();
        _rows.Clear();
        _keyNames.Clear();
    }
}

public class TableData
{
    // preload table
    public static Dictionary<string, Table> _tables = new Dictionary<string, Table>();
    public const string kHeroNameTextTableName = "db_text_hero_name";
    public const string kSkillNameTextTableName = "db_text_skill_name";
    public const string kSkillDescTextTableName = "db_text_skill_desc";
    public const string kItemNameTextTableName = "db_text_item_name";
    // Table, column and reply-node names some callers spell through these.
    public static class DB { public const string hero = "db_hero", text_ui = "db_text_ui"; }
    public static class DB_HeroFormat { public const string name = "name", character = "character"; }
    public static class DB_PopupStringFormat { public const string text = "text"; }
    public static class DB_AdvancedArenaFormat { public const string text = "text"; }
    public enum eTableID { db_hero }
    public enum eOutputNodeName { friend_recommend_list, friend_find }
    public enum HERO_CLASS { Magician = 3, Priest = 4 }    // the db_hero class numbers of HeroData.Class

    public static void LoadTables()
    {
        // 로비에서 아직 필요한 테이블만 로딩
        LoadCustomTable(kHeroNameTextTableName);
        LoadCustomTable(kSkillNameTextTableName);
        LoadCustomTable(kSkillDescTextTableName);
        LoadCustomTable(kItemNameTextTableName);

        GC.Collect();
        
    }

    public static void LoadCustomTable(string customTable, bool preLoad = false)
    {
        LoadTable(customTable, preLoad);
    }

    static void LoadTable(string tableName, bool preLoad = false)
    {
        string tableFilePath = string.Empty;

        tableFilePath = GetLangaugeDbPath(tableName);

		Table table = new Table();
		BinaryDBParser.BinaryKeyDBParser(tableName, tableFilePath, table);
        // Add throws ArgumentException if the name is already in the cache, so loading the same
        // table twice throws.
        _tables.Add(tableName, table);
    }

    // ***********************************************************************/
    // Public - API //

    /**
    @brief	table is exist in memory.
    */
    public static bool IsExist(string tableName)
    {
        if (_tables.ContainsKey(tableName) == false)
        {
            return false;
        }

        return true;
    }

    /**
    @brief	key is exist in table.
    */
    public static bool IsExist(string tableName, string key)
    {
        if (_tables.ContainsKey(tableName) == false)
        {
            return false;
        }

        Table table = _tables[tableName];
        if (table._rows.ContainsKey(key) == false)
        {
            return false;
        }

        return true;
    }

    /**
    @brief	columns is exist in table.
    */
    public static bool IsExist(string tableName, string key, string colName)
    {
        if (_tables.ContainsKey(tableName) == false)
        {
            return false;
        }

        Table table = _tables[tableName];
        if (table._rows.ContainsKey(key) == false)
        {
            return false;
        }

        // Only checks that the column name exists; a row with fewer cells than columns still
        // passes here, but GetObj rejects it.
        if (table._colNames.Contains(colName) == false)
        {
            return false;
        }

        return true;
    }

    private static object GetObj(string tableName, string key, string colName)
    {
        if (_tables.ContainsKey(tableName) == false)
        {
            // If Util.Assert returns, the indexer below throws KeyNotFoundException for the
            // missing table.
            Util.Assert(false, string.Format("Invalid tableName. tableName({0}), key({1}), colName({2})", tableName, key, colName));
        }

        Table table = _tables[tableName];

        // 북은 임시로 활성화 안된 값일 경우 null
        // 추후 단계도 완성되어 line select ui에서 빈값 체크하는 코드가 제거되면 지워야함.
        if (tableName == "db_book")
        {
            // For db_book, a numeric key above 17 returns null, so GetStr gives null; a
            // non-numeric key makes Convert.ToInt32 throw.
            if (Convert.ToInt32(key) > 17)
            {
                return null;
            }
        }

        // An empty column name reads the "text" column.
        if (colName == string.Empty)
            colName = "text";

        if (table._rows.ContainsKey(key) == false)
        {
            Util.Assert(false, string.Format("Invalid key. tableName({0}), key({1}), colName({2})", tableName, key, colName));
            // Failed lookups return the string "0", so the numeric getters read 0 instead of
            // failing to parse.
            return "0";
        }

        int colIndex = table._colNames.IndexOf(colName);
        if (colIndex == -1)
        {
            Util.Assert(false, string.Format("Invalid colName. tableName({0}), key({1}), colName({2})", tableName, key, colName));
            return "0";
        }

        List<string> rowList = table._rows[key];
        if (0 > colIndex || colIndex >= rowList.Count)
        {
            Util.Assert(false, string.Format("Invalid colIndex. tableName({0}), key({1}), colName({2})", tableName, key, colName));
            return "0";

        }
        // The cell is read before the redirects below, so db_hero, db_itemBase and db_skill rows
        // must pass the column checks for name and desc even though their text comes from the text
        // tables.
        object retObj = rowList[colIndex];

        // 언어가 한글이 아닌경우 영웅있는 db_hero 테이블에서는 이름을 가져오지 못하기 때문에 기존 hero 이름에 대한 (GetNameHero 함수) 처리 필요
        if (tableName == "db_hero" && colName == "name")
        {
            // Drops the last two characters of the key: hero key "10203" looks up "102" in the
            // hero name table.
            key = key.Remove(key.Length - 2, 2);

            return GetStr(kHeroNameTextTableName, key, "text");
        }

        if (tableName == "db_itemBase" && colName == "name")
        {
            return GetStr(kItemNameTextTableName, key, "text");
        }

        if (tableName == "db_skill" && colName == "name")
        {
            return GetStr(kSkillNameTextTableName, key, "text");
        }

        if (tableName == "db_skill" && colName == "desc")
        {
            return GetStr(kSkillDescTextTableName, key, "text");
        }
        
        return retObj;
    }

    public static string GetStr(string tableName, string key, string colName = "text")
    {
        string retStr = GetObj(tableName, key, colName) as string;

        // Turns the two-character sequence backslash-n stored in the data into a real line break.
        if (retStr != null)
            retStr = retStr.Replace(@"\n", "\n");

        // Null when GetObj returned null or a non-string object.
        return retStr;
    }

    public static void GetTableList(string tableName, string key, out ArrayList dataList)
    {
        bool retVal = true;

        dataList = new ArrayList();
        Util.Assert(_tables.ContainsKey(tableName) == retVal, string.Empty);
        Table table = _tables[tableName];

        if (table._rows.ContainsKey(key) == false)
        {
            Util.Assert(false, string.Empty);
        }

        // Starts at index 1, so the row's first cell is left out of the list.
        for (int i = 1; i < table._rows[key].Count; i++)
        {
            dataList.Add(table._rows[key][i]);
        }
    }

    public static void GetTableKeyList(string tableName, out ArrayList dataList)
    {
        bool retVal = true;

        dataList = new ArrayList();
        Util.Assert(_tables.ContainsKey(tableName) == retVal, string.Empty);
        Table table = _tables[tableName];

        foreach (var item in table._rows)
        {
            dataList.Add(item.Key);
        }
    }

    public static int GetInt(string tableName, string key, string colName)
    {
        string retStr = GetStr(tableName, key, colName);
        // An empty cell reads as 0; a null from GetStr, such as for a db_book key above 17, throws
        // NullReferenceException at Length.
        if (retStr.Length == 0)
            return 0;

        return Convert.ToInt32(retStr);
    }

    public static uint GetUInt(string tableName, string key, string colName)
    {
        string retStr = GetStr(tableName, key, colName);
        if (retStr.Length == 0)
            return 0;

        return Convert.ToUInt32(retStr);
    }

    public static float GetFloat(string tableName, string key, string colName)
    {
        string retStr = GetStr(tableName, key, colName);
        if (retStr.Length == 0)
            return 0;

        // Parsed with the invariant culture, so "1.5" reads the same in every locale; GetInt,
        // GetUInt and GetDouble use Convert's current-culture parsing.
        return Convert.ToSingle(retStr, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static double GetDouble(string tableName, string key, string colName)
    {
        string retStr = GetStr(tableName, key, colName);
        if (retStr.Length == 0)
            return 0;

        return Convert.ToDouble(retStr);
    }

    public static string MakeKey(string a, string b = null, string c = null)
    {
        Util.Assert(a != null, string.Empty);

        // Example: ("a","b","c") gives "a_b_c" and ("a","b") gives "a_b". Passing c without b
        // fails the assertion, and c is then dropped.
        string tableKey = a;
        if (b != null)
        {
            tableKey += "_" + b;
            if (c != null)
            {
                tableKey += "_" + c;
            }
        }
        else
        {
            Util.Assert(c == null, string.Empty);
        }

        return tableKey;
    }

    public static List<string> GetKeyList(string tableName, string colName, string colValue)
    {
        bool retVal = true;

        Util.Assert(_tables.ContainsKey(tableName) == retVal, string.Empty);
        Table table = _tables[tableName];

        HashSet<string> hashSet = new HashSet<string>();
        foreach (KeyValuePair<string, List<string>> keyValue in table._rows)
        {
            string key = keyValue.Key;
            List<string> valueList = keyValue.Value;

            // The column check runs once per row, so an empty table skips it; a row shorter than
            // the column index throws ArgumentOutOfRangeException.
            Util.Assert(table._colNames.Contains(colName) == retVal, string.Empty);
            string colValueInRow = valueList[table._colNames.IndexOf(colName)];

            // Row keys are already unique, so the set only collects them, and the returned order
            // follows HashSet enumeration.
            if (colValueInRow == colValue && hashSet.Contains(key) == false)
            {
                hashSet.Add(key);
            }
        }

        List<string> keyList = new List<string>();
        foreach (string key in hashSet)
        {
            keyList.Add(key);
        }

        return keyList;
    }

    public static Table GetTable(string tableName)
    {
        bool retVal = true;

        Util.Assert(_tables.ContainsKey(tableName) == retVal, string.Empty);
        Table table = _tables[tableName];

        return table;
    }

    public static int GetMinGrade(string tableName, string code, bool isPersonCode = false)
    {
        bool retBool = true;

        Util.Assert(_tables.ContainsKey(tableName) == retBool, string.Empty);
        Table table = _tables[tableName];

        if (isPersonCode == false)
        {
            // Without isPersonCode the last two digits are the grade and are cut off first, so
            // "10205", or "102" with isPersonCode, both start from "102".
            code = code.Substring(0, code.Length - 2);
        }

        int maxGrade = 7;

        for (int grade = 1; grade <= maxGrade; ++grade)
        {
            // Appends "0" and the single-digit grade, two characters that the Substring below
            // removes again: "102" tries "10201", then "10202", and so on up to "10207".
            code = string.Format("{0}0{1}", code, grade);
            if (table._rows.ContainsKey(code))
            {
                break;
            }

            code = code.Substring(0, code.Length - 2);
        }

        // The first existing key wins, so if "10202" is the lowest present the result is 10202; if
        // none of the seven exist, the stripped base 102 is returned.
        return Convert.ToInt32(code);
    }

    public static int GetMaxGrade(string tableName, string code)
    {
        bool retBool = true;

        Util.Assert(_tables.ContainsKey(tableName) == retBool, string.Empty);
        Table table = _tables[tableName];

        // Always strips the last two digits, so code must be a full graded code.
        code = code.Substring(0, code.Length - 2);
        int maxGrade = 7;
        int minGrade = 1;

        // Searches from grade 7 down, giving the highest existing graded key, or the stripped base
        // if none exists.
        for (int grade = maxGrade; grade >= minGrade; --grade)
        {
            code = string.Format("{0}0{1}", code, grade);
            if (table._rows.ContainsKey(code))
            {
                break;
            }

            code = code.Substring(0, code.Length - 2);
        }

        return Convert.ToInt32(code);
    }

    public static string GetLangaugeDbPath(string tableName)
    {
        // Korean, and the db_hero, db_itemBase and db_itemUpgrade tables in any language, read
        // from "Db/<name>"; other cases read a path such as "Db/en/db_text_hero_name_en".
        if (Pj1._languageCode == "ko" || tableName == "db_hero" || tableName == "db_itemBase" || tableName == "db_itemUpgrade")
        {
            return "Db/" + tableName;
        }
        else
        {
            return string.Format("Db/{0}/{1}_{2}", Pj1._languageCode, tableName, Pj1._languageCode);
        }
    }


    public static string GetPreLoadLangaugeDbPath(string tableName)
    {
        if (Pj1._languageCode == "ko")
        {
            // Same pattern under "Lobby/", but with no table exempt from the language folder.
            return "Lobby/" + tableName;
        }
        else
        {
            return string.Format("Lobby/{0}/{1}_{2}", Pj1._languageCode, tableName, Pj1._languageCode);
        }
    }
}
