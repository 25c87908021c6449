/*
 * Tracks dispatch slots from a server XML reply. Slots in state 3 have their expected completion
 * time stored per slot id, and slots in state 4 or 5 are only counted. RefreshDispatchData
 * rebuilds both from scratch and RefreshCompleteTime adjusts one stored time. The two query
 * methods report whether any dispatch is done and when the latest stored one ends.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class DispatchData
{
    public void RefreshDispatchData(XmlDocument dispatchListOutputDoc)
    {
        // A null document, a missing root or a missing dispatch_list returns before the reset
        // below, so the earlier data stays in place.
        if (dispatchListOutputDoc == null) {
            return;
        }

        XmlNode elementRoot = dispatchListOutputDoc.DocumentElement;
        if (elementRoot == null) {
            return;
        }

        XmlNode dispatchList = elementRoot["dispatch_list"];
        if (dispatchList == null) {
            return;
        }

        _completeDispatchCnt = 0;
        _dispatchCompleteTimeDict.Clear();
        XmlNodeList slotNodeList = dispatchList.SelectNodes("./slot_list/slot");
        foreach (XmlNode node in slotNodeList) {
            uint dispatchSlotId = Convert.ToUInt32(node.Attributes["id"].Value);

            // Slots without a state attribute, or with a state other than 3, 4 or 5, are skipped.
            if (node.Attributes["state"] != null) {
                switch (node.Attributes["state"].Value) {
                case "3" :
                    if (node.Attributes["expected_complete_time"] != null) {
                        long expectedCompleteTime = Convert.ToInt64(node.Attributes["expected_complete_time"].Value);
                        Util.Assert(!_dispatchCompleteTimeDict.ContainsKey(dispatchSlotId), string.Empty);
                        _dispatchCompleteTimeDict.Add(dispatchSlotId, expectedCompleteTime);
                    }
                    break;

                case "4" :
                case "5" :
                    _completeDispatchCnt++;
                    break;
                }
            }
        }
    }

    public void RefreshCompleteTime(uint slotId, long completeTime)
    {
        // The assert requires a slot already stored from state 3; the indexer assignment then
        // replaces its time.
        Util.Assert (_dispatchCompleteTimeDict.ContainsKey (slotId), string.Empty);

        _dispatchCompleteTimeDict [slotId] = completeTime;
    }

    public bool IsCompleteDispatchExist()
    {
        if (_completeDispatchCnt > 0) {
            return true;
        }

        // A stored time counts as done once it is more than 3 seconds in the past. With a time of
        // 1000 and now at 1004, remaining is -4 and the method returns true; now at 1003 gives -3,
        // which does not.
        const int REMAINING_TIME = -3;
        long nowTime = Util.GetUnixTimestampUtcNow(true);
        var e = _dispatchCompleteTimeDict.Values.GetEnumerator();
        while(e.MoveNext()) {
            long expectedCompleteTime = e.Current;

            int remainingTime = (int)(expectedCompleteTime - nowTime);
            if (remainingTime < REMAINING_TIME) {
                return true;
            }
        }
        return false;
    }

    public long GetLastCompleteTime()
    {
        const long NO_DATA = 0;
        // Returns the largest stored time, or 0 when nothing is stored; because the search starts
        // at 0, times at or below 0 leave the result at 0.
        long lastCompleteTime = NO_DATA;

        if (_dispatchCompleteTimeDict.Count > NO_DATA) {

            var e = _dispatchCompleteTimeDict.Values.GetEnumerator();
            while(e.MoveNext()) {
                long expectedCompleteTime = e.Current;

                if(expectedCompleteTime > lastCompleteTime) {
                    lastCompleteTime = expectedCompleteTime;
                }
            }
        }

        return lastCompleteTime;
    }

    Dictionary<uint, long> _dispatchCompleteTimeDict = new Dictionary<uint, long>();
    int _completeDispatchCnt = 0;
}
