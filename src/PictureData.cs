/*
 * Holds the player's hero pictures in a list, along with silver and gold pricing state, and
 * answers lookups over that list by id, by code and by grade. Stored ids and codes are strings and
 * are compared with the decimal text of the int arguments, so a stored value with leading zeros or
 * spaces never matches. Grade costs come from six per-grade fields picked by a grade number from 1
 * to 6. Whether a hero can be called is decided against the hero lists in GameData.
 */
using System;
using System.Collections.Generic;

public class PictureData
{
    public class HeroPic
    {
        public string id = string.Empty;
        public string code = string.Empty;
        public bool isGradePic = false;
        public bool canCall = false;

        public bool isNew = true;

        /// <summary>
        /// Field-by-field copy into a new object. HeroPic does not override equality, so the copy
        /// is a distinct key in _gradePicList even though its fields are equal.
        /// </summary>
        public HeroPic Copy()
        {
            HeroPic new_obj = new HeroPic();
            new_obj.isGradePic = isGradePic;
            new_obj.canCall = canCall;
            new_obj.isNew = isNew;
            new_obj.id = id;
            new_obj.code = code;
            return new_obj;
        }
    }

    public double next_time;
    public int interval;
    public int cost_silver;
    public int cost_gold;
    public double lastBuyGoldTime;
    public bool New { get; set; }

    private int _buyGoldTimeInterval = 0;
    public int buyGoldTimeInterval
    {
        get
        {
            return _buyGoldTimeInterval;
        }
        set
        {
            _buyGoldTimeInterval = value;
            // Each assignment adds the new interval to lastBuyGoldTime, so assigning twice adds it
            // twice. Set lastBuyGoldTime before this property, or the added offset is overwritten.
            lastBuyGoldTime += _buyGoldTimeInterval;
        }
    }


    public int cost_silver_grade_e_consume;
    public int cost_silver_grade_d_consume;
    public int cost_silver_grade_c_consume;
    public int cost_silver_grade_b_consume;
    public int cost_silver_grade_a_consume;
    public int cost_silver_grade_s_consume;
    public List<HeroPic> _heroPicList = new List<HeroPic>();
    /// <summary>
    /// Keyed by HeroPic reference, so a lookup needs the same instance that was added, not a copy.
    /// </summary>
    public Dictionary<HeroPic, int> _gradePicList = new Dictionary<HeroPic, int>();

    public bool _isRecieved = false; // websocket통신을 끊기 전에 받은 패키지인지 체크

    public void Remove(HeroPic pic)
    {
        Remove(pic.id);
    }

    public void Remove(string id)
    {
        for (int i = 0; i < _heroPicList.Count; i++)
        {
            if (_heroPicList[i].id == id)
            {
                // Only the first picture with the id is removed. The break ends the loop right
                // after RemoveAt, so no shifted index is visited.
                _heroPicList.RemoveAt(i);
                break;
            }
        }
    }

    public int GetCostGradeUp(uint heroCode)
    {
        // Keeps the last two decimal digits as the grade: 10203 becomes 3 and selects the C-grade
        // cost.
        heroCode %= 100;

        int kEGrade = 1;
        int kDGrade = 2;
        int kCGarde = 3;
        int kBGrade = 4;
        int kAGrade = 5;
        int kSGrade = 6;

        int retVal = 0;
        if (heroCode == kEGrade)
            retVal = cost_silver_grade_e_consume;
        else if (heroCode == kDGrade)
            retVal = cost_silver_grade_d_consume;
        else if (heroCode == kCGarde)
            retVal = cost_silver_grade_c_consume;
        else if (heroCode == kBGrade)
            retVal = cost_silver_grade_b_consume;
        else if (heroCode == kAGrade)
            retVal = cost_silver_grade_a_consume;
        else if (heroCode == kSGrade)
            retVal = cost_silver_grade_s_consume;
        else
            Util.Assert(false, string.Empty);
        // A remainder outside 1 to 6 fails the assertion and, if Util.Assert returns, yields 0.
        return retVal;
    }

    public int GetGradeCostGradeUp(int grade)
    {
        // Grades run from 1 (E) to 6 (S); any other value fails the assertion and, if Util.Assert
        // returns, gives 0.
        if (grade == 1)
            return cost_silver_grade_e_consume;
        else if (grade == 2)
            return cost_silver_grade_d_consume;
        else if (grade == 3)
            return cost_silver_grade_c_consume;
        else if (grade == 4)
            return cost_silver_grade_b_consume;
        else if (grade == 5)
            return cost_silver_grade_a_consume;
        else if (grade == 6)
            return cost_silver_grade_s_consume;
        else
            Util.Assert(false, string.Empty);
        return 0;
    }

    public string GetPicIdInPicList(string heroCode)
    {
        foreach (HeroPic pic in _heroPicList)
        {
            if (pic.code == heroCode)
            {
                return pic.id;
            }
        }

        // When no picture has that code the result is an empty id, not null.
        return string.Empty;
    }

    public int GetCount(int code, bool personCode = false)
    {
        int count = 0;

        for (int i = 0; i < _heroPicList.Count; i++)
        {
            if (!personCode)
            {
                if (_heroPicList[i].code == code.ToString())
                {
                    count++;
                }
            }
            else
            {
                // In person-code mode both codes go through Util.GetHeroPersonCode and the
                // resulting uints are compared, instead of the raw code strings.
                uint picCode = Util.GetHeroPersonCode(_heroPicList[i].code);
                uint heroCode = Util.GetHeroPersonCode(code.ToString());

                if (picCode == heroCode)
                {
                    count++;
                }
            }
        }

        return count;
    }

    public HeroPic GetHeroPic(int id)
    {
        for (int i = 0; i < _heroPicList.Count; i++)
        {
            // Returns the first picture whose stored id equals id.ToString(), or null when there
            // is none.
            if (_heroPicList[i].id == id.ToString())
            {
                return _heroPicList[i];
            }
        }

        return null;
    }

    public HeroPic GetHeroPicFromCode(int code)
    {
        for (int i = 0; i < _heroPicList.Count; i++)
        {
            if (_heroPicList[i].code == code.ToString())
            {
                return _heroPicList[i];
            }
        }

        return null;
    }

    public void SetNew(bool isNew = false)
    {
        for (int i = 0; i < _heroPicList.Count; i++)
        {
            _heroPicList[i].isNew = isNew;
        }
    }

    public bool IsNew(int code = -1)
    {
        // While a tutorial manager exists and the server tutorial step is below 2, no picture
        // counts as new, whatever the flags say.
        if (Pj1._tutorialMgr != null)
        {
            int serverStep = TutorialGlobalData._outGame_Tutorial_Server_Step;

            if (serverStep < 2)
                return false;
        }

        bool isNew = false;

        for (int i = 0; i < _heroPicList.Count; i++)
        {
            // A code of -1 means any picture; otherwise only pictures with exactly that code are
            // checked.
            if (code != -1)
            {
                if (_heroPicList[i].code == code.ToString() && _heroPicList[i].isNew == true)
                {
                    isNew = true;
                    break;
                }
            }
            else
            {
                if (_heroPicList[i].isNew == true)
                {
                    isNew = true;
                    break;
                }
            }
        }

        return isNew;
    }

    public bool CanCall(int code)
    {
        // Drops the last two digits so heroes compare by code / 100: 10203 and 10205 both become
        // 102.
        code /= 100;

        bool canCall = false;
        foreach(var hero in GameData._heroData._regularHeroDataList)
        {
            if (hero._code / 100 == code)
            {
                // Any hero in either list whose code / 100 is the same makes the call unavailable
                // at once.
                return false;
            }

            canCall = true;
        }

        foreach (var hero in GameData._heroData._irregularHeroDataList)
        {
            if (hero._code / 100 == code)
            {
                return false;
            }

            canCall = true;
        }

        // True only when at least one hero was examined and none matched; with both lists empty
        // the result is false.
        return canCall;
    }

    public bool CanCallFromId(int id)
    {
        // The id must be in _heroPicList. Otherwise GetHeroPic returns null and reading code
        // throws, and a non-numeric code makes Convert.ToInt32 throw FormatException.
        int code = Convert.ToInt32(GetHeroPic(id).code);

        bool canCall = CanCall(code);

        return canCall;
    }
}
