/*
 * Static registry of chapter data, keyed first by episode id and then by chapter id. AddChData
 * fills it, and GetEpisodeChTable and GetChData read it back, returning null for unknown ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class EpData
{
    public static void Init()
    {
    }

    public static void Clear()
    {
        _epTable.Clear();
    }

    public static void AddChData(uint epId, ChData chData)
    {
        const bool ADDED = true;

        // The inner table for an episode is created with its first chapter. A chapter id that is
        // already present fails the assert, and Dictionary.Add throws.
        if (!_epTable.ContainsKey(epId))
        {
            _epTable.Add(epId, new Dictionary<uint, ChData>());
        }
        Util.Assert(_epTable.ContainsKey(epId) == ADDED);

        Dictionary<uint, ChData> chDict = _epTable[epId];
        Util.Assert(!chDict.ContainsKey(chData._id));
        chDict.Add(chData._id, chData);
    }

    public static Dictionary<uint, ChData> GetEpisodeChTable(uint epId)
    {
        if (_epTable.ContainsKey(epId))
        {
            return _epTable[epId];
        }
        return null;
    }

    public static ChData GetChData(uint epId, uint chId)
    {
        Dictionary<uint, ChData> chDict = GetEpisodeChTable(epId);
        if (chDict != null && chDict.ContainsKey(chId))
        {
            return chDict[chId];
        }
        return null;
    }
      
    public static Dictionary<uint, Dictionary<uint, ChData>> _epTable = new Dictionary<uint, Dictionary<uint, ChData>>();
}

public class ChData
{
    public ChData()
    {
    }

    public uint _id;
    /// <summary>
    /// Food and level stay at -1 until they are set.
    /// </summary>
    public int _food = -1;
    public int _level = -1;
}
