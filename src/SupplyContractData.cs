/*
 * Stores a supply contract's start and end times, whether it is active and whether today's reward
 * was taken, and reports the time left until the end time through Util.GetRemainingTimeSpan.
 */
using System;

public class SupplyContractData
{
	private Int64 startTime = 0;
	public Int64 StarTime
	{
		set {startTime = value;}
		get {return startTime;}
	}

	private Int64 endTime = 0;
	public Int64 EndTime
	{
		set {endTime = value;}
		get {return endTime;}
	}

	private bool today_acquire = false;
	public bool IsTodayAcquire
	{
		set {today_acquire = value;}
		get {return today_acquire;}
	}

	private bool isContract = false;
	public bool IsContract
	{
		set {isContract = value;}
		get {return isContract;}
	}

	public TimeSpan GetRemainTime() 
	{
		TimeSpan ts = Util.GetRemainingTimeSpan(endTime);

		return ts;
	}
}
