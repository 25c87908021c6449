/*
 * Keeps a list of timed events, each carrying rates or counts for silver, experience, food, arena
 * points and the wanted bonus. Each Is property reports its kind as active when its value is
 * nonzero and, if both start and end times are set, the current time lies between them.
 */
using System.Collections.Generic;

public class EventData
{
    private List<Event> _eventList = new List<Event>();

    public int Count
	{
        get { return _eventList.Count; }
	}

    public void Clear()
    {
        _eventList.Clear();
    }

    public void Add(Event e)
    {
        _eventList.Add(e);
    }

    public void Del(Event e)
    {
        // Removes only the first matching entry; a missing event is ignored.
        _eventList.Remove(e);
    }

    /// <summary>
    /// The index must be in range, or the list indexer throws ArgumentOutOfRangeException.
    /// </summary>
    public Event GetEvent(int index)
	{
		return _eventList[index];
	}

    public class Event
    {
	    public long start_time;
	    public long end_time;
	    public int exp_rate;
	    public int silver_rate;
        public int food_count;
        public int arenaPoint_count;
	    public int wanted_rate;
    
	    public bool IsStart
	    {
		    get
		    {
                // The event counts as started once the remaining span to start_time is zero or
                // negative seconds; IsEnd does the same with end_time.
                bool bStart = false;

                // 서버시간 보정 하지말고 클라이언트 시간으로 체크(시간차 발생시 이벤트 무시 방지)
                bStart = (Util.GetRemainingTimeSpan(start_time).TotalSeconds <= 0) ? true : false;
			    return bStart;
		    }
	    }

	    public bool IsEnd
	    {
		    get
		    {
                bool bEnd = false;

                // 서버시간 보정 하지말고 클라이언트 시간으로 체크(시간차 발생시 이벤트 무시 방지)
                bEnd = (Util.GetRemainingTimeSpan(end_time).TotalSeconds <= 0) ? true : false;
			    return bEnd;
		    }
	    }
    
	    public bool IsSilver
	    {
		    get
		    {
			    // The window check runs only when both times are nonzero. With start_time 0 and
			    // end_time 500, the window is ignored and only silver_rate decides.
			    if(start_time != 0 && end_time != 0)
			    {
				    if(!IsStart)
					    return false;

				    if(IsEnd)
					    return false;
			    }

                // Any nonzero rate, negative ones included, counts as active.
                return (silver_rate == 0) ? false : true;
		    }
	    }

	    public bool IsExp
	    {
		    get
		    {
			    if(start_time != 0 && end_time != 0)
			    {
				    if(!IsStart)
					    return false;

				    if(IsEnd)
					    return false;
			    }
                return (exp_rate == 0) ? false : true;
		    }
	    }
    
	    public bool IsFood
	    {
		    get
		    {
			    if(start_time != 0 && end_time != 0)
			    {
				    if(!IsStart)
					    return false;

				    if(IsEnd)
					    return false;
			    }
                return (food_count == 0) ? false : true;
		    }
	    }

        public bool IsArenaPoint
        {
            get
            {
                if (start_time != 0 && end_time != 0)
                {
                    if (!IsStart)
                        return false;

                    if (IsEnd)
                        return false;
                }
                return (arenaPoint_count == 0) ? false : true;
            }
        }

	    public bool IsWanted
	    {
		    get
		    {
			    if(start_time != 0 && end_time != 0)
			    {
				    if(!IsStart)
					    return false;

				    if(IsEnd)
					    return false;
			    }
                return (wanted_rate == 0) ? false : true;
		    }
	    }
    }
}
