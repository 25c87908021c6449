/*
 * Caches one CommonPrize per map key, filled through Add and read back through Get. RecievedData
 * is a flag that callers set and read.
 */
using System;
using System.Collections.Generic;

//-----------------------------------------------------
/// 맵 클리어 보상 정보
//-----------------------------------------------------
public class MapClearPrizeData
{
	bool _recievedData = false;
	public bool RecievedData {
		get{ return _recievedData; }
		set { _recievedData = value; }
	}
	
	//------------------------------------------
	Dictionary<string , CommonPrize> _prizeData = new Dictionary<string, CommonPrize>();	// key : stage.level.diff
	
	public void Clear()
	{
		_prizeData.Clear();
	}
	public void Add(string mapId, CommonPrize prize)
	{
		// Adding an existing key overwrites its prize.
		_prizeData[mapId] = prize;
	}
	
	public CommonPrize Get(string mapId)
	{
		// Call ContainsPrize first. On a missing key this asserts, and if Util.Assert returns, the
		// dictionary indexer throws KeyNotFoundException.
		if(_prizeData.ContainsKey(mapId) == false)
		{
			Util.Assert( false, string.Format("KeyNotFound _prizeData ( mapId {0} )" , mapId) );
		}
		
		return _prizeData[mapId];
	}
	
	public Boolean ContainsPrize( string mapId )
	{
		return _prizeData.ContainsKey( mapId );
	}
}
