/*
 * Tracks which person codes the player has collected, per-episode prize attributes read from XML,
 * and the hero codes each collection entry needs from the "db_book_hero_collection" table.
 * IsCollectedPrize combines all three. SetNecessaryHeroCode must run first, or it finds nothing to
 * check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class BookData {

	List<int> collectedPersonCodeList = new List<int>();
	Dictionary < string,Dictionary < string, int > > collectedHeroInEpisode = new Dictionary < string, Dictionary < string, int > >();
	Dictionary < string,List<int> > necessaryHeroCode = new Dictionary < string, List<int> >();

	public int MaxHeroCount
	{
		get
		{
			// Counts the rows of the "db_book" table, not the codes collected so far.
			int maxcount = TableData.GetTable("db_book")._rows.Count;
			return maxcount;
		}
	}

	public void AddPersonCode(int personCode)
	{
		// Adds a code only once; each new code reports the updated count to
		// GooglePGS.CheckAchievement.
		Util.Assert(personCode > 0);
		
		if(!collectedPersonCodeList.Contains(personCode))
		{
			collectedPersonCodeList.Add(personCode);
			GooglePGS.CheckAchievement(collectedPersonCodeList.Count);
		}
	}
	
	public void SetPersonCodeList(string personCodesData)
	{
		// Comma-separated codes; an empty or non-numeric piece makes Convert.ToInt32 throw
		// FormatException.
		string[] personCodes = personCodesData.Split(new char[] {','});
		for(int i=0; i<personCodes.Length; i++)
		{
			AddPersonCode ( Convert.ToInt32(personCodes[i]) );
		}
	}
	
	public bool IsCollected(int personCode)
	{
		bool res = collectedPersonCodeList.Contains(personCode);
		return res;
	}

	public int CollectedCount
	{
		get { return collectedPersonCodeList.Count; }
	}

	public void ClearPersonCodeList()
	{
		collectedPersonCodeList.Clear();
	}

	public	void SetCollectedHeroInEpisode( XmlNode herobook_info)
	{
		XmlNodeList pageList = herobook_info.SelectNodes("page");
		
		foreach(XmlNode page in pageList)
		{
			// Attributes absent from a page are left out of its dictionary, so
			// GetCollectedEpisodeInfo reads them as 0. A repeated page id replaces the earlier
			// entry.
			Dictionary<string, int> atrInfoDic = new Dictionary<string, int>();
			if (page.Attributes["prize_acquired"] != null)
			{
				atrInfoDic["prize_acquired"] = System.Convert.ToInt32 (page.Attributes["prize_acquired"].Value);
			}
			if (page.Attributes["prize_gold"] != null)
			{
				atrInfoDic["prize_gold"] = System.Convert.ToInt32 (page.Attributes["prize_gold"].Value);
			}
			
			collectedHeroInEpisode[page.Attributes["id"].Value] = atrInfoDic;
		}
	}
	
	public	Dictionary < string,Dictionary < string, int > > GetCollectedHeroInEpisode()
	{
		return collectedHeroInEpisode;
	}
	
	public	Dictionary < string, int > GetCollectedHeroInEpisode(string episodeId)
	{
		if( collectedHeroInEpisode.ContainsKey(episodeId) )
		{
			return collectedHeroInEpisode[episodeId];
		}
		
		return null;
	}

	public int GetCollectedEpisodeInfo(string episodeId, string atrbKey)
	{
		int res = 0;
		Dictionary < string, int > atrbDic = GetCollectedHeroInEpisode(episodeId);
		if (atrbDic != null && atrbDic.ContainsKey(atrbKey))
		{
			res = atrbDic[atrbKey];
		}

		return res;
	}
	
	public	void ClearCollectedHeroInEpisode()
	{
		collectedHeroInEpisode.Clear();
	}

	/// <summary>
	/// Groups hero codes by the row's "id" column. It appends to any existing lists, so each call
	/// adds the table's codes again.
	/// </summary>
	public void SetNecessaryHeroCode()
	{
		Table table = TableData.GetTable("db_book_hero_collection");
		foreach( KeyValuePair<string, List<string>> row in table._rows){
			List<string> rowData = row.Value;
			int idIndex = table._colNames.IndexOf("id");
			int heroCodeIndex = table._colNames.IndexOf("hero_code");
			string id = rowData[idIndex];
			int heroCode = System.Convert.ToInt32(rowData[heroCodeIndex]);

			if( !necessaryHeroCode.ContainsKey(id) ){
				necessaryHeroCode[id] = new List<int>();
			}

			necessaryHeroCode[id].Add( heroCode );
		}
	}
	
	/// <summary>
	/// True for the first collection id whose every listed hero code is found in the collected
	/// person codes and whose "prize_acquired" is 0 or absent. For example, id "3" needing 101 and
	/// 102, both collected, with no prize_acquired, gives true. The loop uses one enumerator,
	/// advancing it once per entry.
	/// </summary>
	public bool IsCollectedPrize()
	{
		bool res = false;

		var temp = necessaryHeroCode.GetEnumerator();
		for(int i =0; i< necessaryHeroCode.Count; i++){
			temp.MoveNext();
			string key = temp.Current.Key;
			int collectCount = 0;
			for(int j=0; j<temp.Current.Value.Count; j++){
				int heroCode = temp.Current.Value[j];
				bool isCollected = IsCollected(heroCode);
				if(isCollected)
				{
					collectCount += 1;
				}
			}
			int collectedPrize = GetCollectedEpisodeInfo(key, "prize_acquired");
			if(collectedPrize == 0)
			{
				if(temp.Current.Value.Count == collectCount)
				{
					res = true;
					return res;
				}
			}
		}
		return res;
	}
}
