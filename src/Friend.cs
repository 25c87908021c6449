/*
 * Keeps the player's friend state in static fields that the whole game shares: three ArrayLists of
 * FriendData, one per FRIEND_TYPE, plus the friend-point balance and the timing for request-list
 * fetches. Every list operation takes a FRIEND_TYPE and uses a switch to pick one of the three
 * lists, so adding, removing, looking up, counting and sorting behave the same on each list.
 * Setting the friend points clamps the value and refreshes the camp page's top UI.
 * CanRequestFreqList throttles server calls for the request list against LastRecieveTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Friend
{
    /// <summary>
    /// One entry in any of the three lists. _nid is kept as a string, so the IsFriend overloads
    /// compare it either directly or against an int converted with ToString.
    /// </summary>
    public class FriendData
    {
        public string _nid = string.Empty;
        public string _sid = string.Empty;
        public int _person_code = -1;
        public int _level = -1;
        public string _last_login_date = string.Empty;
        public string _last_point_send = string.Empty;
        public int _clothes_index = 0;//스킨
        public int _adv_pvp_tier = 0;//PVP 티어
        public bool _has_received_point = false;
    }


    public enum FRIEND_TYPE
    {
        FRIEND = 0,
        FRIEND_REQ,
        FRIEND_FIND
    }

    /// <summary>
    /// Stored apart from the list sizes and not updated by any method here, so it can differ from
    /// GetFriendCount(FRIEND_TYPE.FRIEND).
    /// </summary>
    public static int _curFriendCount = 0;

    private static ArrayList _friendList = new ArrayList();
    private static ArrayList _friendRequestList = new ArrayList();
    private static ArrayList _friendFindList = new ArrayList();

    /// <summary>
    /// Backing value for _curFriendPoint; writing it directly skips both the clamp and the UI
    /// refresh.
    /// </summary>
    private static int _curFp = 0;

    public static int _maxFriendCount = 30;
    public static int _maxFriendPoint = 1000;

    /// <summary>
    /// The setter clamps the value into 0.._maxFriendPoint before storing it: with the default
    /// maximum, 1200 becomes 1000 and -5 becomes 0. It then pushes the new value to the top UI, so
    /// CommonUi._topUiOfCampPage must be set whenever it runs.
    /// </summary>
    public static int _curFriendPoint
    {
        get
        {
            return _curFp;
        }

        set
        {
            _curFp = value;

            if (_curFp > _maxFriendPoint)
                _curFp = _maxFriendPoint;
            else if (_curFp < 0)
                _curFp = 0;

            CommonUi._topUiOfCampPage.UpdateFriendPoint(-1);
            CommonUi._topUiOfCampPage.UpdateCashFx("Input_FPoint");
        }
    }

    /// <summary>
    /// Time of the last received request list, on the scale of Util.GetUnixTimestampUtcNow.
    /// CanRequestFreqList reads it, but only LastRecieveTime writes it.
    /// </summary>
    private static double lastFreqRecieveTime = 0;

    public static bool IsNewFriendReq
    {
        get;
        set;
    }

    public static double LastRecieveTime
    {
        get
        {
            return lastFreqRecieveTime;
        }

        set
        {
            lastFreqRecieveTime = value;
        }
    }

    /// <summary>
    /// Minimum gaps between request-list fetches, chosen by page name in CanRequestFreqList and
    /// compared in the same units as the timestamp difference.
    /// </summary>
    private static int frdRequestIntervalToCamp = 1800;
    private static int frdRequestIntervalToPage = 300;

    public static int FrdReqIntervalToCamp
    {
        get
        {
            return frdRequestIntervalToCamp;
        }

        set
        {
            frdRequestIntervalToCamp = value;
        }
    }

    public static int FrdReqIntervalToPage
    {
        get
        {
            return frdRequestIntervalToPage;
        }

        set
        {
            frdRequestIntervalToPage = value;
        }
    }

    /// <summary>
    /// Sends the request-list call and returns true once more than the page's interval has passed
    /// since LastRecieveTime. With the camp interval of 1800, a last receive at 1000 and now at
    /// 2900 gives 1900 &gt; 1800, so it sends; at 2500 the gap is 1500 and it returns false. Any
    /// other page name leaves the interval at 0, so any positive gap sends. This method does not
    /// move LastRecieveTime, so each call keeps sending until that is set again.
    /// </summary>
    public static bool CanRequestFreqList(string pageName)
	{
        bool ret = false;
        int nInterval = 0;

        if (pageName == "CampMainPage")
        {
            nInterval = frdRequestIntervalToCamp;
        }
        else if (pageName == "FriendsPage")
        {
            nInterval = frdRequestIntervalToPage;
        }

        if (Util.GetUnixTimestampUtcNow(true) - lastFreqRecieveTime > nInterval)
        {
            ret = true;
            Pj1.RequestWww("friend_request_list", Protocol.FriendRequestList.MakeInput(), true);
        }

        return ret;
	}

    /// <summary>
    /// Scans only the friend list. The as-cast skips entries that are not FriendData, and the int
    /// is matched against the stored string form.
    /// </summary>
    public static bool IsFriend(int nid)
    {
        for (int i = 0; i < _friendList.Count; i++)
        {
            FriendData data = _friendList[i] as FriendData;

            if ((data != null) && (data._nid == nid.ToString()))
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsFriendReq(int nid)
    {
        for (int i = 0; i < _friendRequestList.Count; i++)
        {
            FriendData data = _friendRequestList[i] as FriendData;

            if ((data != null) && (data._nid == nid.ToString()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Appends without checking for duplicates and returns the new entry's index. A type outside
    /// the enum returns -1 and leaves every list unchanged.
    /// </summary>
    public static int AddFriend(FriendData data, FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                _friendList.Add(data);
                return _friendList.Count - 1;
            case FRIEND_TYPE.FRIEND_REQ:
                _friendRequestList.Add(data);
                return _friendRequestList.Count - 1;
            case FRIEND_TYPE.FRIEND_FIND:
                _friendFindList.Add(data);
                return _friendFindList.Count - 1;
            default:
                return -1;
        }
    }

    /// <summary>
    /// ArrayList.Remove drops the first entry equal to data and does nothing if data is absent.
    /// </summary>
    public static void DeleteFriend(FriendData data, FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                _friendList.Remove(data);
                break;
            case FRIEND_TYPE.FRIEND_REQ:
                _friendRequestList.Remove(data);
                break;
            case FRIEND_TYPE.FRIEND_FIND:
                _friendFindList.Remove(data);
                break;
        }
    }

    /// <summary>
    /// An index at or past the end of the chosen list returns without any change.
    /// </summary>
    public static void DeleteFriend(int index, FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                if (index >= _friendList.Count) return;
                _friendList.Remove(_friendList[index]);
                break;
            case FRIEND_TYPE.FRIEND_REQ:
                if (index >= _friendRequestList.Count) return;
                _friendRequestList.Remove(_friendRequestList[index]);
                break;
            case FRIEND_TYPE.FRIEND_FIND:
                if (index >= _friendFindList.Count) return;
                _friendFindList.Remove(_friendFindList[index]);
                break;
        }
    }

    public static void Clear(FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                _friendList.Clear();
                break;
            case FRIEND_TYPE.FRIEND_REQ:
                _friendRequestList.Clear();
                break;
            case FRIEND_TYPE.FRIEND_FIND:
                _friendFindList.Clear();
                break;
        }
    }

    public static void AllClear()
    {
        _friendList.Clear();
        _friendRequestList.Clear();
        _friendFindList.Clear();
    }

    /// <summary>
    /// Returns the stored list itself, so changes the caller makes alter the shared state; returns
    /// null for an unknown type.
    /// </summary>
    public static ArrayList GetFriendList(FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                return _friendList;
            case FRIEND_TYPE.FRIEND_REQ:
                return _friendRequestList;
            case FRIEND_TYPE.FRIEND_FIND:
                return _friendFindList;
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns null for an index at or past the end of the chosen list, or for an unknown type. The
    /// cast expects every entry to be a FriendData.
    /// </summary>
    public static FriendData GetFriendData(int index, FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                if (index >= _friendList.Count) break;
                return (FriendData)_friendList[index];
            case FRIEND_TYPE.FRIEND_REQ:
                if (index >= _friendRequestList.Count) break;
                return (FriendData)_friendRequestList[index];
            case FRIEND_TYPE.FRIEND_FIND:
                if (index >= _friendFindList.Count) break;
                return (FriendData)_friendFindList[index];
        }

        return null;
    }

    /// <summary>
    /// Returns the position of the first matching entry, or -1 when data is absent or the type is
    /// unknown.
    /// </summary>
    public static int GetFriendIndex(FriendData data, FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                if (_friendList.Contains(data) == false) break;
                return _friendList.IndexOf(data);
            case FRIEND_TYPE.FRIEND_REQ:
                if (_friendRequestList.Contains(data) == false) break;
                return _friendRequestList.IndexOf(data);
            case FRIEND_TYPE.FRIEND_FIND:
                if (_friendFindList.Contains(data) == false) break;
                return _friendFindList.IndexOf(data);
        }

        return -1;
    }

    /// <summary>
    /// -1 marks an unknown type, which keeps it apart from an empty list's 0.
    /// </summary>
    public static int GetFriendCount(FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                return _friendList.Count;
            case FRIEND_TYPE.FRIEND_REQ:
                return _friendRequestList.Count;
            case FRIEND_TYPE.FRIEND_FIND:
                return _friendFindList.Count;
            default:
                return -1;
        }
    }

    public static bool IsFriend(string nid)
    {
        foreach (FriendData data in _friendList)
        {
            if (data._nid == nid) return true;
        }

        return false;
    }

    /// <summary>
    /// Orders entries by _last_login_date in descending string order, then by _level descending,
    /// then by _sid ascending. For example, with equal login strings, levels 30 and 12 put the
    /// level 30 entry first; if the levels also match, sid "a" comes before "b".
    /// </summary>
    private class FriendListSort : IComparer
    {
        int IComparer.Compare(object obj1, object obj2)
        {
            int ret = 0;
            FriendData data1 = obj1 as FriendData;
            FriendData data2 = obj2 as FriendData;

            // 접속한 순서대로
            ret = -data1._last_login_date.CompareTo(data2._last_login_date);
            if (ret == 0)
            {
                // 레벨 순서대로
                ret = -data1._level.CompareTo(data2._level);

                if (ret == 0)
                {
                    // sid
                    ret = data1._sid.CompareTo(data2._sid);
                }
            }

            return ret;
        }
    }

    /// <summary>
    /// Sorts the chosen list in place with FriendListSort, so indices returned earlier by AddFriend
    /// or GetFriendIndex may afterwards point to other entries.
    /// </summary>
    public static void Sort(FRIEND_TYPE type)
    {
        switch (type)
        {
            case FRIEND_TYPE.FRIEND:
                _friendList.Sort(new FriendListSort());
                break;
            case FRIEND_TYPE.FRIEND_REQ:
                _friendRequestList.Sort(new FriendListSort());
                break;
            case FRIEND_TYPE.FRIEND_FIND:
                _friendFindList.Sort(new FriendListSort());
                break;
        }
    }
}
