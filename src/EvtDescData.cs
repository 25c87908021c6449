/*
 * Parses a space-separated event description, first token the name and the rest name:value pairs,
 * and serves the values as strings or integers with defaults.
 */
using System.Collections.Generic;

public class EvtDescData
{
    public string _evtName;
    private Dictionary<string, string> _evtDataDict = new Dictionary<string, string>();

    public EvtDescData(string evtDescStr)
    {
        List<string> parseNameValRst = Util.Split(evtDescStr, " ");
        _evtName = parseNameValRst[0];

        for (int i = 1; i < parseNameValRst.Count; i ++)
        {
            List<string> parseRst = Util.Split(parseNameValRst[i], ":");
            // Each pair is checked to split into exactly two parts, and each name to appear once.
            Util.Assert(parseRst.Count == 2, "");
            Util.Assert(!_evtDataDict.ContainsKey(parseRst[0]), "");
            _evtDataDict.Add(parseRst[0], parseRst[1]);
        }
    }

    public string GetStrData(string dataName, string defaultData = "")
    {
        if (_evtDataDict.ContainsKey(dataName))
        {
            return _evtDataDict[dataName];
        }

        return defaultData;
    }

    public int GetIntData(string dataName, int defaultData = 0)
    {
        // A missing name yields the default as text, which converts back to the same int; a
        // non-numeric stored value makes ToInt32 throw.
        return System.Convert.ToInt32(GetStrData(dataName, defaultData.ToString()));
    }
}
