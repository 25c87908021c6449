/*
 * Tracks quests and the slots they occupy. A quest whose _slot is not Invalid counts as in
 * progress, in either a Normal slot or a gold-bought Extra slot. Capacity is _normalSlotCount plus
 * one slot per entry in _extraSlotGlodList, and a new quest takes a free normal slot before an
 * extra one. GetNewIngSlotType and GetNewIngRequireGold both assert that IsIngSlotAvailable holds,
 * so callers check it first. The ArrayLists must hold Quest objects, boxed uint hero ids and boxed
 * int prices, because the loops and casts unbox to those types.
 */
using System;
using System.Collections;

public class QuestData
{
    public class Quest
    {
        public enum QuestType
        {
            Invalid,
            Normal,
            Train,
            Farming,
            Special,
        }


        public enum SlotType
        {
            Invalid,
            Normal,
            Extra,
        }


        public uint _code = 0;
        public QuestType _type = QuestType.Invalid;
        public int _region = 0;
        public int _maxHeroes = 0;
        public int _probBonus = 0;
        public int _durationMin = 0;
        public SlotType _slot = SlotType.Invalid;
        public float _completeTargetTime = 0.0f;
        public uint _leaderHeroId = 0;
        public float _questActionOccurTargetTime = 0.0f;
        /// <summary>
        /// Hero ids as boxed uint; the foreach loops below cast each element to uint and throw
        /// InvalidCastException on any other type.
        /// </summary>
        public ArrayList _heorIdList = new ArrayList();
        public ArrayList _questActionList = new ArrayList();
    }

    public float _updateAvailableTargetTime = 0f;
    public int _updateResetGold = 0;
    public Quest _lastCompleteQuestData = null;    // 가장최근에 종료된 퀘스트
    public int _normalSlotCount = 0;
    public int _questComplete5minGold = 0;
    public int _questCompleteMaxGold = 0;
    public ArrayList _extraSlotGlodList = new ArrayList();  // 추가 슬롯 골드 비용 index 0 : 첫번째 슬롯, 1: 두번째 ....
    public ArrayList _questDataList = new ArrayList();

    public Quest GetQuestDataFromQuestCode(uint questCode)
    {
        // Returns the first quest with the code, or null.
        foreach (Quest questData in _questDataList)
        {
            if (questData._code == questCode)
            {
                return questData;
            }
        }

        return null;
    }

    public Quest GetQuestDataFromRegion(int regionNo)
    {
        // Returns the first quest whose region matches; later quests in the same region are never
        // returned.
        foreach (Quest questData in _questDataList)
        {
            if (questData._region == regionNo)
            {
                return questData;
            }
        }

        return null;
    }

    public bool IsIngSlotAvailable()
    {
        int totalSlotCount = GetTotalIngCount();
        // Example: 3 normal slots and 2 gold prices give 5 slots, so a sixth quest in progress is
        // refused.
        if (totalSlotCount < _normalSlotCount + _extraSlotGlodList.Count)
        {
            return true;
        }

        return false;
    }

    public int GetTotalIngCount()
    {
        int ingCount = 0;
        foreach (Quest questData in _questDataList)
        {
            if (questData._slot != Quest.SlotType.Invalid)
            {
                ingCount++;
            }
        }

        return ingCount;
    }

    public int GetNormalIngCount()
    {
        int ingCount = 0;
        foreach (Quest questData in _questDataList)
        {
            if (questData._slot == Quest.SlotType.Normal)
            {
                ingCount++;
            }
        }

        return ingCount;
    }

    public int GetExtraIngCount()
    {
        int ingCount = 0;
        foreach (Quest questData in _questDataList)
        {
            if (questData._slot == Quest.SlotType.Extra)
            {
                ingCount++;
            }
        }

        return ingCount;
    }

    public Quest.SlotType GetNewIngSlotType()
    {
        bool retVal;

        retVal = IsIngSlotAvailable();
        Util.Assert(retVal == true, string.Empty);

        int normalIngCount = GetNormalIngCount();
        if (normalIngCount < _normalSlotCount)
        {
            return Quest.SlotType.Normal;
        }

        return Quest.SlotType.Extra;
    }

    public int GetNewIngRequireGold()
    {
        bool retVal;

        retVal = IsIngSlotAvailable();
        Util.Assert(retVal == true, string.Empty);

        int normalIngCount = GetNormalIngCount();
        if (normalIngCount < _normalSlotCount)
        {
            return 0;
        }

        int totalIngCount = GetTotalIngCount();
        // Assumes every normal slot is filled at this point: with 3 normal slots and 4 quests in
        // progress, extraIngCount is 1 and the price of the second extra slot is returned.
        int extraIngCount = totalIngCount - _normalSlotCount;
        if (extraIngCount < _extraSlotGlodList.Count)
        {
            return (int)_extraSlotGlodList[extraIngCount];
        }
        else
        {
            // More extra quests than priced slots fails the assertion and, if Util.Assert returns,
            // costs 0.
            Util.Assert(false, string.Empty);
            return 0;
        }
    }

    public ArrayList GetQuestDataList(Quest.SlotType slotType)
    {
        // Builds a new list on each call; passing Invalid returns the quests that are not in
        // progress.
        ArrayList outputList = new ArrayList();
        foreach (Quest questData in _questDataList)
        {
            if (questData._slot == slotType)
            {
                outputList.Add(questData);
            }
        }

        return outputList;
    }

    public ArrayList GetTotalQuestIngHeroIdList()
    {
        ArrayList outputList = new ArrayList();
        // Takes heroes from every quest in the list, slotted or not, and keeps duplicates.
        foreach (Quest questData in _questDataList)
        {
            foreach (uint heroId in questData._heorIdList)
            {
                outputList.Add(heroId);
            }
        }

        return outputList;
    }


    public bool IsQuestIngHero(uint heroId)
    {
        foreach (Quest questData in _questDataList)
        {
            foreach (uint questHeroId in questData._heorIdList)
            {
                if (questHeroId == heroId)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
