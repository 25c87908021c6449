/*
 * Stores the last attendance check time and a prize per day, and IsTimeToCheck decides whether a
 * new check is due.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttendanceCheckData {

	long last_check_time;
	
	int last_day;

	public int LastDay
	{
		get { return last_day; }
		set { last_day = value; }
	}

	Dictionary < int,CommonPrize > _attendancePrizeDic = new Dictionary < int, CommonPrize > ();

	public void SetLastCheckTime()
	{
		last_check_time = Util.GetUnixTimestampUtcNow();
	}

	public long LastCheckTime
	{
		get { return last_check_time; }
	}

	public int GetAttendancePrizeCount
	{
		get {
			return _attendancePrizeDic.Count;
		}
	}

	public void AddAttendancePrize(int day, CommonPrize prize)
	{
		// A later prize for the same day replaces the earlier one.
		_attendancePrizeDic[day] = prize;
	}
	
	public CommonPrize GetAttendancePrize(int day)
	{
		if (_attendancePrizeDic.ContainsKey(day))
		{
			return _attendancePrizeDic[day];
		}

		return null;
	}

	/// <summary>
	/// Requires either no tutorial manager or a cleared MapUtil.CheckClear(2U, 1, 1). A zero
	/// LastCheckTime always allows a check; otherwise the dates are compared year, then month, then
	/// day. For example, a last check on the 10th and today the 11th of the same month gives true,
	/// while the same day gives false.
	/// </summary>
	public bool IsTimeToCheck()
	{
		bool res = false;

		if(Pj1._tutorialMgr == null || MapUtil.CheckClear(2U, 1, 1))
		{
			if(LastCheckTime == 0)
			{
				res = true;
			}
			else
			{
				System.DateTime last_time = Util.GetDateTime(LastCheckTime);
				
				System.DateTime today_time = Util.GetDateTime(Util.GetUnixTimestampUtcNow());
				
				if(today_time.Year > last_time.Year)
				{
					res = true;
				}
				else if(today_time.Month > last_time.Month)
				{
					res = true;
				}
				else if(today_time.Day > last_time.Day)
				{
					res = true;
				}
			}
		}
		return res;
	}
}
