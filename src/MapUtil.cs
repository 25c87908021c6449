using System;
using System.Collections.Generic;

/// <summary>
/// Map ids and story progress. A map id is "{episode}{chapter:00}{level}", as map_initialize,
/// map_clear and camp_initialize carry it: 1031 is episode 1, chapter 3, level 1. Level 0 is the
/// first (story) run of a normal chapter, 1 normal, 2 hard, 3 elite; 0 and 1 are one tier.
/// Progress runs through every episode at normal, then again at hard, then elite.
/// An episode's chapters 1..n are shared; after its branch the player follows one route, whose
/// chapters are route*10+1, route*10+2, ... (2111 and 2231 are routes 1 and 2 of episode 2).
/// </summary>
public static class MapUtil
{
	// Chapter nodes per story episode, and how many of them are shared before the branch.
	public static readonly int[] epNodeCountMax = { 7, 10, 12, 10 };
	static readonly int[] kSharedCount = { 7, 7, 6, 7 };
	static readonly int[] kRouteCount = { 0, 2, 3, 2 };

	public static string lastClearMapId = "0";
	// Map ids of the chosen routes, one per episode (the server's choice_maps).
	public static List<int> _choiceMapList = new List<int>();
	// Choice made in the story's choice popup, read when the map is cleared.
	public static int _story_Choices_Index = -1;

	public static void ClearMapData()
	{
		lastClearMapId = "0";
		_choiceMapList.Clear();
		_story_Choices_Index = -1;
	}

	public static string MakeMapId(uint epId, uint chId, int level)
	{
		return string.Format("{0}{1:00}{2}", epId, chId, level);
	}

	public static string MakeMapId(int epId, int chId, int level)
	{
		return MakeMapId((uint)epId, (uint)chId, level);
	}

	// "0" (nothing cleared) gives episode, chapter and level 0.
	public static int GetEpId_fromMapId(string mapId) { return Convert.ToInt32(mapId) / 1000; }
	public static int GetChId_fromMapId(string mapId) { return Convert.ToInt32(mapId) / 10 % 100; }
	public static int GetLevel_fromMapId(string mapId) { return Convert.ToInt32(mapId) % 10; }

	/// <summary>
	/// The episode's chapters in play order as epId*100+chapter: the shared ones, then the chosen
	/// route's (none before the choice is made). Empty for an episode that is not a story episode.
	/// </summary>
	public static List<int> GetMapList(uint epId)
	{
		List<int> list = new List<int>();
		if (epId < 1 || epId > epNodeCountMax.Length)
			return list;
		int route = GetRoute((int)epId);
		int count = route > 0 ? epNodeCountMax[epId - 1] : kSharedCount[epId - 1];
		for (int pos = 0; pos < count; ++pos)
			list.Add((int)epId * 100 + ChapterAt((int)epId, pos, route));
		return list;
	}

	public static int GetMapIndex(uint epId, uint chId)
	{
		return GetMapList(epId).IndexOf((int)(epId * 100 + chId));
	}

	public static int GetMapIndex(string mapId)
	{
		return GetMapIndex((uint)GetEpId_fromMapId(mapId), (uint)GetChId_fromMapId(mapId));
	}

	// chIndex is the 1-based node number.
	public static int GetChIdFromChIndex(uint epId, uint chIndex)
	{
		return GetMapList(epId)[(int)chIndex - 1] % 100;
	}

	/// <summary>
	/// The maps a story choice leads to after mapId: the first chapter of each route, when mapId is
	/// its episode's last shared chapter and no route is chosen yet. Otherwise empty.
	/// </summary>
	public static List<int> GetNextMapList(int mapId)
	{
		List<int> list = new List<int>();
		int epId = mapId / 1000;
		if (epId < 1 || epId > epNodeCountMax.Length || GetRoute(epId) != 0 || mapId / 10 % 100 != kSharedCount[epId - 1])
			return list;
		for (int route = 1; route <= kRouteCount[epId - 1]; ++route)
			list.Add(epId * 1000 + (route * 10 + 1) * 10 + mapId % 10);
		return list;
	}

	public static void SetBranch(int mapId)
	{
		_choiceMapList.RemoveAll(id => id / 1000 == mapId / 1000);
		_choiceMapList.Add(mapId);
	}

	// Position of a chosen map among GetNextMapList's entries; -1 for a map on no route.
	public static int GetChoiceIndex(int choiceMapId)
	{
		return choiceMapId / 100 % 10 - 1;
	}

	/// <summary>
	/// The map after mapId in progress order, at level 1 or above: the next chapter, else chapter 1
	/// of the next episode, else episode 1 at the next level. "0" gives the first map.
	/// </summary>
	public static string GetNextMapId(string mapId)
	{
		int epId = GetEpId_fromMapId(mapId);
		int chId = GetChId_fromMapId(mapId);
		int level = Math.Max(GetLevel_fromMapId(mapId), 1);
		if (epId < 1 || epId > epNodeCountMax.Length)
			return MakeMapId(1, 1, 1);
		int pos = Position(epId, chId) + 1;
		if (pos < epNodeCountMax[epId - 1])
			return MakeMapId(epId, ChapterAt(epId, pos, chId >= 10 ? chId / 10 : GetRoute(epId)), level);
		if (++epId > epNodeCountMax.Length)
		{
			epId = 1;
			++level;
		}
		return MakeMapId(epId, 1, level);
	}

	public static bool CheckClear(string mapId)
	{
		return CheckClear((uint)GetEpId_fromMapId(mapId), GetChId_fromMapId(mapId), GetLevel_fromMapId(mapId));
	}

	public static bool CheckClear(uint epId, int chId, int level)
	{
		int key = ProgressKey((int)epId, chId, level);
		return key >= 0 && key <= ProgressKey(GetEpId_fromMapId(lastClearMapId), GetChId_fromMapId(lastClearMapId), GetLevel_fromMapId(lastClearMapId));
	}

	// A map is open when it is cleared or is the next one to clear.
	public static bool CheckLock(uint epId, int chId, int level)
	{
		string next = GetNextMapId(lastClearMapId);
		int key = ProgressKey((int)epId, chId, level);
		return key < 0 || key > ProgressKey(GetEpId_fromMapId(next), GetChId_fromMapId(next), GetLevel_fromMapId(next));
	}

	public static bool CheckLock(int epId, int chId, int level)
	{
		return CheckLock((uint)epId, chId, level);
	}

	static int ProgressKey(int epId, int chId, int level)
	{
		if (epId < 1 || epId > epNodeCountMax.Length || chId < 1)
			return -1;
		return Math.Max(level, 1) * 10000 + epId * 100 + Position(epId, chId);
	}

	static int Position(int epId, int chId)
	{
		return chId < 10 ? chId - 1 : kSharedCount[epId - 1] + chId % 10 - 1;
	}

	static int ChapterAt(int epId, int pos, int route)
	{
		int shared = kSharedCount[epId - 1];
		return pos < shared ? pos + 1 : Math.Max(route, 1) * 10 + pos - shared + 1;
	}

	// Chosen route of an episode (1-based), 0 before the choice.
	static int GetRoute(int epId)
	{
		foreach (int id in _choiceMapList)
		{
			if (id / 1000 == epId)
				return id / 100 % 10;
		}
		return 0;
	}
}
