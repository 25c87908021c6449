/*
 * Runs timed callbacks. TimeCbData holds a handler, its argument, the Time.time at which to fire
 * and a key for bulk removal, and TimeCbMgr keeps these in one static list. Update must be called
 * regularly for anything to fire: it runs and removes every entry that is due. Clear drops entries
 * by key and ClearAll drops them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeCbData
{
    public delegate void TimeCbHandler(object param);

    public TimeCbHandler _timeCbHandler;
    public object _callBackParam;            //콜백 인자
    public float _callBackTime;				//콜 시점 시간(현재시간+딜레이 시간)
    public object _clearKey;				//clear할 key(기본은 현재 씬 객체)

    public TimeCbData(TimeCbHandler timeCbHandler, object callBackParam, float callBackTime, object clearKey)
    {
        _timeCbHandler = timeCbHandler;
        _callBackParam = callBackParam;
        _callBackTime = callBackTime;
        _clearKey = clearKey;
    }
}

internal class TimeCbMgr
{
    private static List<TimeCbData> _timeCbDataList = new List<TimeCbData>();
	
	public static void Add(TimeCbData timeCbData)
	{
		_timeCbDataList.Add(timeCbData);
	}

	public static void Update()
	{
		//콜백 호출
		float curTime = Time.time;
		
		// Walks backwards so removals don't skip entries. Entries due in the same call fire in
		// reverse order of adding, and a time already past fires on the next Update.
		for( int i = _timeCbDataList.Count - 1; i >= 0; i-- )
		{
			TimeCbData data = _timeCbDataList[i];
			
			if( data._callBackTime <= curTime )
			{
				data._timeCbHandler(data._callBackParam); //콜백 호출
				_timeCbDataList.Remove(data);
				// A handler may clear other entries. If the list shrank below i, i is reset to the
				// count, so the next step starts again from the last element.
				if( i > _timeCbDataList.Count )
					i = _timeCbDataList.Count;
			}
		}
	}

	public static void Clear( object clearKey )
	{
        for (int i = _timeCbDataList.Count - 1; i >= 0; i--)
        {
            TimeCbData data = _timeCbDataList[i];

            // Keys are compared by reference, so two equal boxed values, such as two boxed 5s, do
            // not match.
            if (data._clearKey == clearKey)
            {
                _timeCbDataList.Remove(data);
            }
        }
    }
    
    public static void ClearAll()
    {
        _timeCbDataList.Clear();
    }
}
