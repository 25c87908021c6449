/*
 * Static helpers shared across the game: turning prize XML from the server into CommonPrize values
 * or into the player's GameData, sending PHP requests as a coroutine that leaves its result in
 * GameData._wwwText and GameData._wwwError, and instantiating and wiring UI pages. Page wiring
 * routes button messages to the game manager's OnClick and sets fonts, layers, scroll views, spine
 * feedback and popup sounds. The rest maps battle grid positions to screen space from a lazily
 * loaded coordinate table and formats numbers, times and sprite or material names. State lives in
 * static fields: cached scene objects, the loaded font, coordinate arrays, assertion logs and a
 * per-sound variant count cache. Util.Assert is the common failure path; on false it records a
 * short call trace and, in editor or DEV builds, logs it and raises a dev popup, after which the
 * caller carries on.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using TextMacro;
using System;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// All methods and fields here are static, so the state below is shared by every caller in the
/// process.
/// </summary>
public class Util
{
	/// <summary>
	/// Cached by GetUIMainBuffer on first use; pages added by AddUiPage and AttachUiPage are
	/// parented under it.
	/// </summary>
	public static GameObject         _uiPageBuffer = null;
	/// <summary>
	/// Cached by GetRoot; passed to UiUtil.ProcessScrollViewComponent whenever pages are set up.
	/// </summary>
	public static GameObject         _root         = null;
	
	//-> 디버깅을 위한 전투 로그.
    public static bool _exceptionFlag = false;
    /// <summary>
    /// Assert keeps at most two entries here: the first failure ever recorded and the most recent
    /// one; see the trim step in Assert.
    /// </summary>
    public static List<string> _assertList = new List<string>();
    public static List<string> _stageChangeList = new List<string>();
    public static List<string> _pageChangeList = new List<string>();
    public static List<string> _touchBtnList = new List<string>();
    public static string _customErrorLog = string.Empty;
    /// <summary>
    /// Running count of failed asserts; it numbers the Index prefix of each stored trace and only
    /// grows.
    /// </summary>
    public static int _assertCount = 0;
    public static string _dbBundleCrcCodeUrl = string.Empty;
    public static int _dbBundleCrcCode = 0;
	/// <summary>
	/// Compared by exact string equality in IsDevelopPhone; an entry matches only if it equals
	/// SystemInfo.deviceUniqueIdentifier character for character.
	/// </summary>
	public static string[] _passUdid = new string[]{
		 "556aef3c8209e516c972e9a1c0175284"
		,"7fa7b74e6ac894d867a19c4ad0144549" // 테스트 기기
		,"d5b3bceddb8262a2fc61ddf002e882de"
		,"5d839f16889932179756a3c96822650a"
		,"47f520d1f60e2808b9b6b2d110f6912d" // 갤럭시 S5
		,"9fa28471ef7cd33d97815aa03db555cd"
		,"115f646ac6f93fd31906db77dca7ee9c"	// 팀장님 아이폰6
	};

    private static string thisPlaySaveFolderName = null;

    /// <summary>
    /// When set, RequestWww adds an XDEBUG_SESSION_START field to every request form it builds.
    /// </summary>
    public static bool _serverDebug = false;

    /// <summary>
    /// Returns true only when this device's unique identifier appears in _passUdid; the scan stops
    /// at the first match.
    /// </summary>
    public static bool IsDevelopPhone()
    {
		string szUdid = SystemInfo.deviceUniqueIdentifier;
		for(int i = 0; i < _passUdid.Length; ++i)
		{
			if (szUdid == _passUdid[i])
				return true;
		}
		
        return false;
    }
    /// <summary>
    /// Does nothing when v is true. On false it builds a call trace, may display it, and files it
    /// into _assertList; nothing here stops the caller, so code after a failed check still runs
    /// unless it tests the condition itself.
    /// </summary>
    public static void Assert(bool v, string errMsg = "")
    {
        if (v == false)
        {
            if (Pj1._gameMgr != null
            && Pj1._gameMgr._stageMgr != null
            && Pj1._gameMgr._stageMgr._curStage != null
            && Pj1._gameMgr._stageMgr._curStage.GetStageType() != BaseStage.Type.Invalid
            && Pj1._gameMgr._stageMgr._curStage.GetStageType() != BaseStage.Type.Intro)
            {
            }

            // The walk starts at the innermost frame, which is Assert itself, and moves outward
            // through its callers.
            StackTrace callstack = new StackTrace();
            StackFrame[] callstackFrames = callstack.GetFrames();
            string assertlog = string.Empty;
            string displayText = string.Empty;
            int count = 0;
            // assertlog joins frames with " -> " on one line for the stored list, while
            // displayText puts each frame on its own line for the popup. Only the first frame
            // carries the Index prefix with the current _assertCount.
            foreach (StackFrame frame in callstackFrames)
            {
                if (assertlog != string.Empty)
                {
                    assertlog = string.Format("{0} -> {1}:{2}", assertlog, frame.GetMethod().ReflectedType.ToString(), frame.GetMethod().Name);
                    displayText = string.Format("{0}\n{1}:{2}", displayText, frame.GetMethod().ReflectedType.ToString(), frame.GetMethod().Name);
                }
                else
                {
                    assertlog = string.Format("Index{0}={1}:{2}", _assertCount, frame.GetMethod().ReflectedType.ToString(), frame.GetMethod().Name);
                    displayText = string.Format("Index{0}\n{1}:{2}", _assertCount, frame.GetMethod().ReflectedType.ToString(), frame.GetMethod().Name);
                }

                ++count;
                // Stops after six frames: count reaches 6 on the sixth, so Assert plus up to five
                // callers are recorded.
                if (count > 5)
                {
                    break;
                }
            }

            // Shown only on the Unity platform setting or in a DEV config; other builds only
            // record the failure in _assertList.
            if (BuildConfig._platform == BuildConfig.Platform.Unity || BuildConfig._config == BuildConfig.Config.DEV)
            {
                UnityEngine.Debug.LogError("Assertion Failed. " + errMsg);
                CommonUi.SetDevErrorPopup(string.Format("Assertion Failed. {0}\n{1}", errMsg, displayText));
            }

            // Trim rule: with two entries, index 1 is removed before adding, so index 0 keeps the
            // first failure and index 1 holds the latest. Trace of Count: 0 becomes 1, 1 becomes
            // 2, then it stays at 2.
            if (_assertList.Count > 1)
            {
                _assertList.RemoveAt(1);
            }

            _assertList.Add(string.Format("{0} : {1}", errMsg, assertlog));
            _assertCount++;
        }
    }

    /// <summary>
    /// Selects the message code that MsgBox passes to the basic message box.
    /// </summary>
    public enum MsgBoxBtnType
    {
        OK,
        Cancel_Purchase,
        OK_Mailbox,
    }

	/// <summary>
	/// Numbering: Global is 1 and the next four follow as 2 to 5; DEV is 100 and QA 101; the review
	/// entries are 200 and 201. GetCurrentServer returns only Global, Asia, DEV or QA.
	/// </summary>
	public enum Server
	{
		Global	= 1,
		Asia	,
		China	,
		Korea	,
		Japan	,

		DEV		= 100,
		QA		,

		REVIEW_IOS = 200,
		REVIEW_ANDROID = 201,
	}

	/// <summary>
	/// Chooses how AdjustOrthographicSize fits the view: RegularRatio changes camera orthographic
	/// sizes, FitToScreen scales the root transform along x.
	/// </summary>
	public enum ViewAdjustType
	{
		RegularRatio,
		FitToScreen,
	}

    /// <summary>
    /// Sentinel that GetUiDepth returns when a transform has no sprite, texture or label.
    /// </summary>
    private const int kInvalidUiDepth = int.MinValue;
    /// <summary>
    /// Scene path under which CreateGameObject places non-UI objects that are given no explicit
    /// parent.
    /// </summary>
    public const string kNoneUiObjParentPath = "Root/Main/Objs";

    /// <summary>
    /// Object found at kNoneUiObjParentPath, looked up by CreateGameObject once and then reused.
    /// </summary>
    public static GameObject kParentObject = null;

    /// <summary>
    /// Defaults to DEV; nothing in this class assigns it.
    /// </summary>
    public static Server _serverLocale = Server.DEV;

    /// <summary>
    /// Orders hero pictures by id, highest first; GetPrizeData uses it to rebuild the grade picture
    /// dictionary.
    /// </summary>
    private class GradeSort : IComparer<PictureData.HeroPic>
    {
        public GradeSort() {}

        int IComparer<PictureData.HeroPic>.Compare(PictureData.HeroPic r1, PictureData.HeroPic r2)
        {
            int ret = 0;

            // ids are strings, so this is a textual comparison; for the single-digit grade ids "1"
            // to "6" textual and numeric order agree. Comparing r2 to r1 gives descending order,
            // so "6" comes before "1".
            ret = r2.id.CompareTo(r1.id);

            return ret;
        }
    }

    /// <summary>
    /// Reads a prize node without touching user data and reduces it to one CommonPrize. The first
    /// present category wins in the order gold, silver, food, friend point, hero picture, grade
    /// picture, item, then cherries exp, int, spd, spr, str, vit. Scoch stone and cards are read
    /// but never chosen, and when nothing is present Type and params stay at the CommonPrize
    /// defaults.
    /// </summary>
    public static CommonPrize GetCommonPrize(XmlNode prizeNode)
    {
        int gold, silver, food, fpoint, scochStone, picid, heroCode, itemid, itemcode, itemlevel, cardCode,
            gradepictype, gradepiccount, cardCount, cherryexp, cherryvit, cherryint, cherryspr, cherryspd, cherrystr;
        // setData false keeps gold, items, pictures, cards and cherries out of the user's data.
        GetPrizeData(prizeNode, out gold, out silver, out food, out fpoint, out scochStone,
            out picid, out heroCode, out gradepictype, out gradepiccount,
            out itemid, out itemcode, out itemlevel, out cardCode, out cardCount, 
            out cherryexp, out cherryvit, out cherryint, out cherryspr, out cherryspd, out cherrystr, false);

        CommonPrize retData = new CommonPrize();

        // GetPrizeData uses -1 for absent, so any other value, including 0, selects that category.
        if (gold != -1)
        {
            retData.Type    = CommonPrize.CommonType.Gold;
            retData.Param1  = gold;
        }
        else if (silver != -1)
        {
            retData.Type    = CommonPrize.CommonType.Silver;
            retData.Param1  = silver;
        }
        else if (food != -1)
        {
            retData.Type    = CommonPrize.CommonType.Food;
            retData.Param1  = food;
        }
        else if (fpoint != -1)
        {
            retData.Type    = CommonPrize.CommonType.Fpoint;
            retData.Param1  = fpoint;
        }
        else if (picid != -1)
        {
            // With several heropic nodes, GetPrizeData leaves only the last node's id and hero
            // code in these variables.
            retData.Type    = CommonPrize.CommonType.Pic_Fixed;
            retData.Param1  = picid;
            retData.Param2  = heroCode;
        }
        else if (gradepictype != -1)
        {
            // Offsets from GradePic_GradeE by grade minus one: grade 1 gives GradePic_GradeE
            // itself, grade 3 gives GradePic_GradeE + 2.
            retData.Type    = CommonPrize.CommonType.GradePic_GradeE + (gradepictype -1);
            retData.Param1  = gradepictype;
            retData.Param2  = gradepiccount;
        }
        else if (itemid != -1)
        {
            retData.Type    = CommonPrize.CommonType.Item_Fixed;
            // Param1 carries the item code, not the item id, and Param2 the level.
            retData.Param1  = itemcode;
            retData.Param2  = itemlevel;
        }
        else if (cherryexp != -1)
        {
            retData.Type   = CommonPrize.CommonType.Cherry;
            // Param1 is the cherry type CherryUtil maps from the attribute name and Param2 the
            // amount; the same shape repeats for each cherry branch below.
            retData.Param1 = CherryUtil.GetCherryType("exp");                
            retData.Param2 = cherryexp;
        }
        else if (cherryint != -1)
        {
            retData.Type = CommonPrize.CommonType.Cherry;
            retData.Param1 = CherryUtil.GetCherryType("int");
            retData.Param2 = cherryint;
        }
        else if (cherryspd != -1)
        {
            retData.Type = CommonPrize.CommonType.Cherry;
            retData.Param1 = CherryUtil.GetCherryType("spd");
            retData.Param2 = cherryspd;
        }
        else if (cherryspr != -1)
        {
            retData.Type = CommonPrize.CommonType.Cherry;
            retData.Param1 = CherryUtil.GetCherryType("spr");
            retData.Param2 = cherryspr;
        }
        else if (cherrystr != -1)
        {
            retData.Type = CommonPrize.CommonType.Cherry;
            retData.Param1 = CherryUtil.GetCherryType("str");
            retData.Param2 = cherrystr;
        }
        else if (cherryvit != -1)
        {
            retData.Type = CommonPrize.CommonType.Cherry;
            retData.Param1 = CherryUtil.GetCherryType("vit");
            retData.Param2 = cherryvit;
        }

        return retData;
    }

    /// <summary>
    /// Builds one CommonPrize per reward found, unlike GetCommonPrize which keeps only one. Result
    /// order is currencies, card, cherries, item, hero pictures, grade picture. Only the first
    /// card, cherry, item and gradepic child is read, while every heropic child is. A missing code,
    /// grade, count or hero_code attribute makes the .Value access throw.
    /// </summary>
    public static List<CommonPrize> GetCommonPrizeList(XmlNode prizeNode)
    {
        List<CommonPrize> retData = new List<CommonPrize>();
        
        // Index order matters: the type is cast from i + 1, so gold becomes CommonType 1 and
        // scoch_stone 5, and the enum must keep that order.
        string[] commonPrizeType = new string[] {"gold", "silver", "food", "friend_point", "scoch_stone"};

        for (int i = 0; i < commonPrizeType.Length; i++)
        {
            if(prizeNode[commonPrizeType[i]] != null)
            {
                // Convert.ToInt32 parses the element text; empty or non-numeric text throws a
                // FormatException.
                int count = Convert.ToInt32(prizeNode[commonPrizeType[i]].InnerText);
                CommonPrize buf  = new CommonPrize();
                buf.Type         = (CommonPrize.CommonType)(i + 1);
                buf.AddParam(CommonPrize.ParamType.count, count);
                retData.Add(buf);
            }
        }
        if (prizeNode["card"] != null)
        {
            XmlNode temp    = prizeNode["card"];
            int code        = Convert.ToInt32(temp.Attributes["code"].Value);
            CommonPrize buf = new CommonPrize();
            buf.Type        = CommonPrize.CommonType.Card;
            buf.AddParam(CommonPrize.ParamType.code, code);
            retData.Add(buf);
        }
        if (prizeNode["cherry"] != null)
        {
            XmlNode node                   = prizeNode["cherry"];
            // Cast targets: str, spd, spr, int and vit at indexes 0 to 4 become 111 to 115, while
            // exp at index 5 becomes 5 + 116 = 121, outside that run.
            string[] attributeType         = new[] { "str", "spd", "spr", "int", "vit", "exp" };
            for (int i = 0; i < attributeType.Length; i++)
            {
                if (node.Attributes[attributeType[i]] != null)
                {
                    int        count       = Convert.ToInt32(node.Attributes[attributeType[i]].Value);
                    CommonPrize buf        = new CommonPrize();
                    buf.AddParam(CommonPrize.ParamType.count, count);
                    if (i < attributeType.Length - 1)
                        buf.Type           = (CommonPrize.CommonType)(i + 111);
                    else // i == attributeType.Length - 1
                        buf.Type = (CommonPrize.CommonType)(i + 116);
                    retData.Add(buf);
                }
            }
        }

        if (prizeNode["item"] != null)
        {
            XmlNode temp    = prizeNode["item"];
            int code        = Convert.ToInt32(temp.Attributes["code"].Value);
            CommonPrize buf = new CommonPrize();
            buf.Type        = CommonPrize.CommonType.Item_Fixed;
            buf.AddParam(CommonPrize.ParamType.code, code);
            retData.Add(buf);
        }

        // Each heropic child becomes its own Pic_Fixed entry carrying its hero_code; duplicates
        // are kept as separate entries.
        XmlNodeList heropicNodeList = prizeNode.SelectNodes("heropic");
        if(heropicNodeList.Count != 0)
            foreach (XmlNode heropicNode in heropicNodeList)
            {
                int code    = Convert.ToInt32(heropicNode.Attributes["hero_code"].Value);
                CommonPrize buf = new CommonPrize();
                buf.Type        = CommonPrize.CommonType.Pic_Fixed;
                buf.AddParam(CommonPrize.ParamType.code, code);
                retData.Add(buf);
            }

        if (prizeNode["gradepic"] != null)
        {
            XmlNode temp    = prizeNode["gradepic"];
            int grade       = Convert.ToInt32(temp.Attributes["grade"].Value);
            int count       = Convert.ToInt32(temp.Attributes["count"].Value);
            CommonPrize buf = new CommonPrize();
            // Grades 1 to 6 map to E, D, C, B, A, S; any other grade leaves Type at its default
            // but the entry is still added with its count.
            switch (grade)
            {
                case 1: buf.Type = CommonPrize.CommonType.GradePic_GradeE; break;
                case 2: buf.Type = CommonPrize.CommonType.GradePic_GradeD; break;
                case 3: buf.Type = CommonPrize.CommonType.GradePic_GradeC; break;
                case 4: buf.Type = CommonPrize.CommonType.GradePic_GradeB; break;
                case 5: buf.Type = CommonPrize.CommonType.GradePic_GradeA; break;
                case 6: buf.Type = CommonPrize.CommonType.GradePic_GradeS; break;
                default: break;
            }
            buf.AddParam(CommonPrize.ParamType.count, count);
            retData.Add(buf);
        }
        return retData;
    }
    /// <summary>
    /// prizeNode 에서 prize 데이터 추출.
    /// </summary>
    /// <param name="prizeNode"></param>
    /// <param name="gold"></param>
    /// <param name="silver"></param>
    /// <param name="food"></param>
    /// <param name="fpoint"></param>
    /// <param name="picid"></param>
    /// <param name="heroCode"></param>
    /// <param name="itemid"></param>
    /// <param name="itemcode"></param>
    /// <param name="itemlevel"></param>
    /// <param name="setData">직접 반영시키는 작업은 기존에 있던 보상을 얻고 다시 반영시켜줄 위험이 있으니 반영시켜 주지 마세요.</param>
    public static void GetPrizeData(XmlNode prizeNode,
                                    out int gold,
                                    out int silver,
                                    out int food,
                                    out int fpoint,
                                    out int scochStone,
                                    out int picid,
                                    out int heroCode,
                                    out int gradepictype,
                                    out int gradepiccount,
                                    out int itemid,
                                    out int itemcode,
                                    out int itemlevel,
                                    out int cardCode,
                                    out int cardCount,
                                    out int cherryexp,
                                    out int cherryvit,
                                    out int cherryint,
                                    out int cherryspr,
                                    out int cherryspd,
                                    out int cherrystr,
                                    bool setData = true)
    {
        // Every output starts at -1, meaning absent. Each section below overwrites its outputs per
        // node, so with repeated nodes the outputs hold the last node's values while setData
        // applies every node.
        cherrystr = cherryspd = cherryspr = cherryint =
        cherryvit = cherryexp = cardCount = cardCode = 
        itemlevel = itemcode = itemid = gradepiccount =
        gradepictype = heroCode = picid = scochStone =
        fpoint = food = silver = gold = -1;

        XmlNode goldNode            = prizeNode.SelectSingleNode("gold");
        // With setData the amount is added to the stored balance; without it only the out value is
        // filled. Silver, food, friend point and scoch stone follow the same pattern.
        if (goldNode != null)
        {
            gold = Convert.ToInt32(goldNode.InnerText);
            if (setData)
                GameData._userData._gold += gold;
        }

        XmlNode silverNode          = prizeNode.SelectSingleNode("silver");
        if (silverNode != null)
        {
            silver = Convert.ToInt32(silverNode.InnerText);
            if (setData)
                GameData._userData._silver += silver;
        }

        XmlNode foodNode            = prizeNode.SelectSingleNode("food");
        if (foodNode != null)
        {
            food = Convert.ToInt32(foodNode.InnerText);
            if (setData)
                GameData._userData._food += food;
        }

        XmlNode friendPointNode     = prizeNode.SelectSingleNode("friend_point");
        if (friendPointNode != null)
        {
            fpoint = Convert.ToInt32(friendPointNode.InnerText);
            if (setData)
                Friend._curFriendPoint += fpoint;
        }

        XmlNode scochStoneNode      = prizeNode.SelectSingleNode("scoch_stone");
        if (scochStoneNode != null)
        {
            scochStone = Convert.ToInt32(scochStoneNode.InnerText);
            if (setData)
                GameData._userData.ScochStone += scochStone;
        }

        XmlNodeList heropicNodeList = prizeNode.SelectNodes("heropic");
        if (heropicNodeList.Count > 0)
        {
            foreach (XmlNode heropicNode in heropicNodeList)
            {
                // id and hero_code are both required; each node appends a separate HeroPic, so the
                // same picture twice gives two entries.
                picid = Convert.ToInt32(heropicNode.Attributes["id"].Value);
                heroCode= Convert.ToInt32(heropicNode.Attributes["hero_code"].Value);

                if (setData)
                {
                    PictureData.HeroPic buf = new PictureData.HeroPic();
                    buf.id = picid.ToString();
                    buf.code = heroCode.ToString();
                    // canCall is looked up from the hero code at the moment the reward is applied.
                    buf.canCall = Protocol.PicList.CheckCall((uint)heroCode);

                    GameData._pictureData._heroPicList.Add(buf);
                }
            }
        }

        XmlNodeList gradepicNodeList = prizeNode.SelectNodes("gradepic");
        if (gradepicNodeList.Count > 0)
        {
            foreach (XmlNode gradepicNode in gradepicNodeList)
            {
                gradepictype = Convert.ToInt32(gradepicNode.Attributes["grade"].Value);
                gradepiccount = Convert.ToInt32(gradepicNode.Attributes["count"].Value);
                if (setData)
                {
                    // Grade pictures are keyed by the grade stored in id: an existing entry for
                    // that grade gets the count added, so 5 owned plus count 2 gives 7; otherwise
                    // a new grade entry starts at the count.
                    bool isNewPic = true;
                    foreach (KeyValuePair<PictureData.HeroPic, int> kvp in GameData._pictureData._gradePicList)
                    {
                        if (kvp.Key.id == gradepictype.ToString())
                        {
                            isNewPic = false;
                            // The break right after this write is needed: continuing the foreach
                            // after changing the dictionary would make the enumerator throw.
                            GameData._pictureData._gradePicList[kvp.Key] += gradepiccount;
                            break;
                        }
                    }

                    if (isNewPic)
                    {
                        PictureData.HeroPic newData = new PictureData.HeroPic();
                        newData.isGradePic = true;
                        newData.id = gradepictype.ToString();
                        GameData._pictureData._gradePicList.Add(newData, gradepiccount);
                    }
                }
            }

            // The whole grade picture dictionary is copied, cleared and refilled in GradeSort
            // order, highest grade id first. This runs whenever gradepic nodes exist, even when
            // setData is false.
            List<PictureData.HeroPic> tempSortData                    = new List<PictureData.HeroPic>();
            Dictionary<PictureData.HeroPic, int> tempSortValueData    = new Dictionary<PictureData.HeroPic, int>();
            foreach (KeyValuePair<PictureData.HeroPic, int> kvp in GameData._pictureData._gradePicList)
            {
                tempSortData.Add(kvp.Key);
                tempSortValueData.Add(kvp.Key, kvp.Value);
            }
            GameData._pictureData._gradePicList.Clear();
            if (tempSortData.Count > 0)
            {
                tempSortData.Sort(new GradeSort());
                for (int i = 0; i < tempSortData.Count; i++)
                {
                    GameData._pictureData._gradePicList.Add(tempSortData[i], tempSortValueData[tempSortData[i]]);
                }
            }
            tempSortData.Clear();
            tempSortValueData.Clear();
        }

        // Each item node needs id, code and level attributes; with setData an Item is added whose
        // grade comes from the item table by code and whose polish data is read from the same
        // node.
        XmlNodeList itemNodeList = prizeNode.SelectNodes("item");
        if (itemNodeList.Count > 0)
        {
            foreach (XmlNode node in itemNodeList)
            {
                itemid = Convert.ToInt32(node.Attributes["id"].Value);
                itemcode = Convert.ToInt32(node.Attributes["code"].Value);
                itemlevel = Convert.ToInt32(node.Attributes["level"].Value);

                if (setData)
                {
                    ItemData.Item item = new ItemData.Item();
                    item._id    = (uint)itemid;
                    item._code = (uint)itemcode;
                    item._level = itemlevel;
                    item._grade = ItemUtil.GetIntValue(item._code.ToString(), ItemUtil.DbAtrbBase.grade);
                    item.SetPolish(UiUtil.GetPolishDataFromXml(node));
                    GameData._itemData.Add(item);
                }
            }
        }

        XmlNodeList cardNodeList = prizeNode.SelectNodes("card");
        if (setData && cardNodeList.Count > 0)
        {
            foreach (XmlNode cardNode in cardNodeList)
            {
                // Card counts are merged into _cardCntTable only with setData.
                uint cardCodeValue = Convert.ToUInt32(cardNode.Attributes["code"].Value);
                int cardCountValue = Convert.ToInt32(cardNode.Attributes["count"].Value);

                // A code already in the table has the new count added to its stored count; a new
                // code starts at the given count.
                if (GameData._itemData._cardCntTable.ContainsKey(cardCodeValue))
                {
                    int cnt = (int)GameData._itemData._cardCntTable[cardCodeValue];
                    cnt += cardCountValue;
                    GameData._itemData._cardCntTable[cardCodeValue] = cnt;
                }
                else
                {
                    GameData._itemData._cardCntTable.Add(cardCodeValue, cardCountValue);
                }
            }
        }

        XmlNodeList cherryNodeList = prizeNode.SelectNodes("cherry");
        if (cherryNodeList.Count > 0)
        {
            foreach (XmlNode node in cherryNodeList)
            {
                // Every cherry attribute is handled alike: the out value is set, a new total is
                // computed from the current count in _cherryCntDict, and only with setData is it
                // stored through SetCherry. The exp attribute always counts toward Exp1.
                if (node.Attributes["exp"] != null)
                {
                    cherryexp = Convert.ToInt32(node.Attributes["exp"].Value);

                    uint totalCherryCnt = GameData._userData._cherryCntDict[GameData.Cherry.Exp1];
                    totalCherryCnt += (uint)cherryexp;
                    if (setData)
                        GameData._userData.SetCherry(GameData.Cherry.Exp1, totalCherryCnt);
                }
                if (node.Attributes["vit"] != null)
                {
                    cherryvit = Convert.ToInt32(node.Attributes["vit"].Value);

                    uint totalCherryCnt = GameData._userData._cherryCntDict[GameData.Cherry.Vit];
                    totalCherryCnt += (uint)cherryvit;
                    if (setData)
                        GameData._userData.SetCherry(GameData.Cherry.Vit, totalCherryCnt);
                }
                if (node.Attributes["int"] != null)
                {
                    cherryint = Convert.ToInt32(node.Attributes["int"].Value);

                    uint totalCherryCnt = GameData._userData._cherryCntDict[GameData.Cherry.Int];
                    totalCherryCnt += (uint)cherryint;
                    if (setData)
                        GameData._userData.SetCherry(GameData.Cherry.Int, totalCherryCnt);
                }
                if (node.Attributes["spr"] != null)
                {
                    cherryspr = Convert.ToInt32(node.Attributes["spr"].Value);

                    uint totalCherryCnt = GameData._userData._cherryCntDict[GameData.Cherry.Spr];
                    totalCherryCnt += (uint)cherryspr;
                    if (setData)
                        GameData._userData.SetCherry(GameData.Cherry.Spr, totalCherryCnt);
                }
                if (node.Attributes["spd"] != null)
                {
                    cherryspd = Convert.ToInt32(node.Attributes["spd"].Value);

                    uint totalCherryCnt = GameData._userData._cherryCntDict[GameData.Cherry.Spd];
                    totalCherryCnt += (uint)cherryspd;
                    if (setData)
                        GameData._userData.SetCherry(GameData.Cherry.Spd, totalCherryCnt);
                }
                if (node.Attributes["str"] != null)
                {
                    cherrystr = Convert.ToInt32(node.Attributes["str"].Value);

                    uint totalCherryCnt = GameData._userData._cherryCntDict[GameData.Cherry.Str];
                    totalCherryCnt += (uint)cherrystr;
                    if (setData)
                        GameData._userData.SetCherry(GameData.Cherry.Str, totalCherryCnt);
                }
            }
        }
    }

    /// <summary>
    /// DB에 정의된 스테이지 좌표 위치 테이블. 0 : ch01, 1 : ch02, 2 : ch03
    /// </summary>
    private static float[] _yList = null;
    /// <summary>
    /// Filled together with _yList by the first GetScrPos call; each array holds one value per grid
    /// row 0 to 2, and only _yList is tested to decide whether loading is needed.
    /// </summary>
    private static float[] _leftXList = null;
    private static float[] _rightXList = null;
    private static float[] _zList = null;

	/// <summary>
	/// Loaded by SetFont or GetCustomFont and then kept; later calls reuse whatever font was loaded
	/// first.
	/// </summary>
	private static Font CustomFont = null;
	
    /// <summary>
    /// Name of the PHP file of the most recent RequestWww call, including the .php suffix.
    /// </summary>
    public static string _lastGameWWWCalledPHP = string.Empty;

	/// <summary>
	/// Quadratic Bezier through vec[0], vec[1] and vec[2]: (1-t)² P0 + 2(1-t)t P1 + t² P2. At rate
	/// 0.5 the weights are 0.25, 0.5 and 0.25; rate 0 returns vec[0] and rate 1 returns vec[2]. vec
	/// needs at least three entries.
	/// </summary>
	public static Vector3 Make3PointBezier(Vector3[] vec, float rate)
	{
		float rateRev = 1 - rate;
		float rate2 = rate * rate;
		float rateRev2 = rateRev * rateRev;
		Vector3 r;
		r.x = vec[0].x * rateRev2 + vec[1].x * 2f * rateRev * rate + vec[2].x * rate2;
		r.y = vec[0].y * rateRev2 + vec[1].y * 2f * rateRev * rate + vec[2].y * rate2;
		r.z = vec[0].z * rateRev2 + vec[1].z * 2f * rateRev * rate + vec[2].z * rate2;
		return r;
	}

	/// <summary>
	/// Returns the SHA-1 digest of the UTF-8 bytes of the input as lowercase hexadecimal.
	/// </summary>
	public static string ShaSum(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		// encrypt bytes
		SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
		byte[] hashBytes = sha.ComputeHash(bytes);
		
		// Convert the encrypted bytes back to a string (base 16)
		string hashString = string.Empty;
		
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// PadLeft keeps two digits per byte, so byte 0x0a becomes "0a" rather than "a"; the 20
			// digest bytes give the 40 characters asserted below.
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		
		Util.Assert(hashString.Length == 40, string.Empty);

		return hashString;
	}
	
	public static void SaveProtocolForDebug(XmlDocument protocolDoc, string protocolName, bool attachPostTimeStr = true)
	{
	}

	public static void SaveTxtForDebug(string text, string fileName, bool attachPostTimeStr = true)
	{
	}

	/// <summary>
	/// Coroutine: callers start it, wait for it to finish, then read GameData._wwwText for the
	/// response body or GameData._wwwError for a failure. Both are cleared first so a previous
	/// call's result cannot be mistaken for this one. The waiting popup is hidden at the end on
	/// every path.
	/// </summary>
	public static IEnumerator RequestWww(string phpFilename, XmlDocument inputProtocol, bool showWaitingPopup)
	{
		GameData._wwwError  = string.Empty;
		GameData._wwwText   = string.Empty;

		//오프라인 테스트를 위한 코드. 서버 통신하는 부분에 씁니다.
        bool isOfflineTest = false;
        if (isOfflineTest == false)
        {
            string url = string.Empty;
            // RELEASE builds pick between the QA and live address by BuildConfig._isQA; other
            // builds use the server chosen on the dev page. Every URL has the form
            // address/phpFilename.php.
            if (BuildConfig._config == BuildConfig.Config.RELEASE)
            {
                if (BuildConfig._isQA)
                {
                    url = string.Format("{0}/{1}.php", ServerIP._qaServerAddress, phpFilename);
                }
                else
                {
                    url = string.Format("{0}/{1}.php", ServerIP._serverAddress,   phpFilename);
                }
            }
            else
            {
                switch (DevPage._server)
                {
                    case DevPage.Server.Release : url = string.Format("{0}/{1}.php", ServerIP._qaServerAddress,         phpFilename); break;
				    case DevPage.Server.Review_iOS : url = string.Format("{0}/{1}.php", ServerIP._reviewiOSServerAddress, phpFilename); break;
				    case DevPage.Server.Review_Android : url = string.Format("{0}/{1}.php", ServerIP._reviewAndroidServerAddress, phpFilename); break;
				    case DevPage.Server.Test    : url = string.Format("{0}/{1}.php", ServerIP._testServerAddress,   phpFilename); break;
				    case DevPage.Server.Dev     : url = string.Format("{0}/{1}.php", ServerIP._devServerAddress,    phpFilename); break;
                    case DevPage.Server.Fentemex : url = string.Format("{0}/{1}.php", ServerIP._rimbaudServerAddress,phpFilename); break;
                    case DevPage.Server.Velmevex  :   url = string.Format("{0}/{1}.php", ServerIP._jkkwonServerAddress,   phpFilename); break;
                    case DevPage.Server.DevVelmevex: url = string.Format("{0}/{1}.php", ServerIP._devJkkwonServerAddress, phpFilename); break;
                    default:
                        Util.Assert(false, string.Empty);
                        break;
				}
            }

            //zip 프로토콜 
            bool isZipProtocol = false;
            // Only these four battle-end calls send a compressed body; every other call sends the
            // XML as plain text.
            if (phpFilename == "pvp_battle_end"
                || phpFilename == "expedition_battle_end"
				|| phpFilename == "node_battle_end"
				|| phpFilename == "raid_battle_end")
            {
                isZipProtocol = true;
            }
            
			string inputStream = inputProtocol.OuterXml;

            //set zip stream for send protocol
            if (isZipProtocol)
            {
                // The XML is encoded as UTF-8, gzipped into memory, and the compressed bytes are
                // sent as Base64 text. Finish must run before ms.ToArray so the gzip trailer is in
                // the buffer.
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                GZipOutputStream outStream = new GZipOutputStream(ms);

                UTF8Encoding ue = new UTF8Encoding();
                byte[] normalBytes = ue.GetBytes(inputStream);

                outStream.Write(normalBytes, 0, normalBytes.Length);
                outStream.Flush();
                outStream.Finish();

                inputStream = Convert.ToBase64String(ms.ToArray());

                //zip file 로 로그저장 확인용
                Util.SaveTxtForDebug(inputStream, phpFilename, true);
				HtLog.Log(inputStream);
            }
			
			WWWForm form = new WWWForm();
			
			// The request travels in one form field named input, holding either the plain XML or
			// the Base64 gzip text.
			form.AddField("input", inputStream, Encoding.UTF8);

            #region 서버 디버깅을 위한 코드.
            if (_serverDebug)
            {
                form.AddField("XDEBUG_SESSION_START", "historia", Encoding.UTF8);
            }
            #endregion 서버 디버깅을 위한 코드.

            //협의에 의해 php이름 Log에 담지 않기로.

            _lastGameWWWCalledPHP = phpFilename + ".php";

			// A WWW built with a form sends a POST; yielding it suspends the coroutine until the
			// response or an error arrives.
			WWW www = new WWW(url, form);

			yield return www;
			
			// On success the response text is stored and Pj1._phpName and Pj1._inputProtocol are
			// cleared; on failure those two are left as they were and only the error is stored.
			if (www.error == null)
			{
                GameData._wwwText = www.text;

				GameData._wwwError = string.Empty;

				Pj1._phpName = string.Empty;
				Pj1._inputProtocol = null;
			}
			else
			{
                GameData._wwwText   = string.Empty;
				GameData._wwwError  = www.error;
			}
		}//if (isOfflineTest == false)
		else 
		{
            string xmlFinename = string.Empty;
            // Maps each supported call name to its canned response asset under Test/.
            switch (phpFilename)
            {
                case "member_signup": xmlFinename = "member_signup_output"; break;
                case "member_login": xmlFinename = "member_login_output"; break;
                case "username_register": xmlFinename = "username_register_output"; break;
                case "symbol_select": xmlFinename = "symbol_select_output"; break;
                case "camp_initialize": xmlFinename = "camp_initialize_output"; break;
                case "quest_list": xmlFinename = "quest_list_output"; break;
                case "chapter_list": xmlFinename = "chapter_list_output"; break;
                case "map_initialize": xmlFinename = "map_initialize_output"; break;
                case "node_battle": xmlFinename = "node_battle_output"; break;
                case "node_item": xmlFinename = "node_item_output"; break;
                case "node_card": xmlFinename = "node_card_output"; break;
                case "hero_equip": xmlFinename = "hero_equip_output"; break;
                case "hero_list": xmlFinename = "hero_list_output"; break;
                case "hero_update": xmlFinename = "hero_update_output"; break;
                case "item_list": xmlFinename = "item_list_output"; break;
                default:
                    Util.Assert(false, string.Empty);
                    break;
            }

            TextAsset xmlText = ResourcesBundle.Load("Test/" + xmlFinename, typeof(TextAsset)) as TextAsset;
			GameData._wwwText   = xmlText.text;
			GameData._wwwError  = string.Empty;
        }

        // Runs after either branch, so the waiting popup is hidden only once the result fields are
        // set.
        if (CommonUi._waitingPopup != null)
            CommonUi._waitingPopup.SetActive(false);
	}

	/// <summary>
	/// Convenience overload that takes a battle position's _x and _y.
	/// </summary>
	public static Vector3 GetScrPos(BtPos pos, float xyScale = 1.0f)
	{
		return GetScrPos(pos._x, pos._y, xyScale);
	}

	/// <summary>
	/// posX는 -1이면 요정이 필드 앞에 위치할 때이다. 필드의 구성은 범위는 0~6이고 x의 변위는 6이다.
	/// posY는 0 : 앞줄. 1 : 중간줄. 2 : 뒷줄
	/// </summary>
	public static Vector3 GetScrPos(int posX, int posY, float xyScale = 1.0f)
	{
		// The first call parses the coordinate asset: dungeon/battle/grid rows row_0 to row_2 each
		// supply y, x_left, x_right and z, read with the invariant culture so a device locale with
		// comma decimals does not change the parse.
		if (_yList == null)
		{
			TextAsset db = ResourcesBundle.Load("coordinate", typeof(TextAsset)) as TextAsset;

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(db.text);

			XmlNode rootNode = xmlDocument.DocumentElement;
			XmlNode dungeonNode = rootNode["dungeon"];
			XmlNode stageNode = dungeonNode["battle"];
			XmlNode gridNode = stageNode["grid"];
			XmlNode row0Node = gridNode["row_0"];
			XmlNode row1Node = gridNode["row_1"];
			XmlNode row2Node = gridNode["row_2"];

			_yList      = new float[] { Convert.ToSingle(row0Node.Attributes["y"].Value, System.Globalization.CultureInfo.InvariantCulture),      Convert.ToSingle(row1Node.Attributes["y"].Value, System.Globalization.CultureInfo.InvariantCulture),      Convert.ToSingle(row2Node.Attributes["y"].Value, System.Globalization.CultureInfo.InvariantCulture) };
			_leftXList  = new float[] { Convert.ToSingle(row0Node.Attributes["x_left"].Value, System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(row1Node.Attributes["x_left"].Value, System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(row2Node.Attributes["x_left"].Value, System.Globalization.CultureInfo.InvariantCulture) };
			_rightXList = new float[] { Convert.ToSingle(row0Node.Attributes["x_right"].Value, System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(row1Node.Attributes["x_right"].Value, System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(row2Node.Attributes["x_right"].Value, System.Globalization.CultureInfo.InvariantCulture) };
			_zList      = new float[] { Convert.ToSingle(row0Node.Attributes["z"].Value, System.Globalization.CultureInfo.InvariantCulture),       Convert.ToSingle(row1Node.Attributes["z"].Value, System.Globalization.CultureInfo.InvariantCulture),      Convert.ToSingle(row2Node.Attributes["z"].Value, System.Globalization.CultureInfo.InvariantCulture) };
		}


		Vector3 scrPos = new Vector3();

		// Ranges checked here are posX -1 to 7 and posY -1 to 2.
		Util.Assert(-1 <= posX && posX <= 7, string.Empty);
		Util.Assert(-1 <= posY && posY <= 2, string.Empty);

		// posY -1 places the object in front of row 0: x uses row 0's spacing, y is fixed at 0.25,
		// and z moves one row-step further by adding row 0 minus row 1. Example: z of 2 for row 0
		// and 3 for row 1 gives 2 + (2 - 3) = 1.
		if (posY == -1)
		{
			float xGap = (_rightXList[0] - _leftXList[0]) / 6;
			scrPos.x = _leftXList[0] + (xGap * posX);
			scrPos.y = 0.25f;
			scrPos.z = _zList[0];
			scrPos.z += _zList[0] - _zList[1];
		}
		else
		{
			// Each row spans x_left to x_right in six steps, so posX 0 is the left edge and 6 the
			// right edge. Example: x_left -3 and x_right 3 give xGap 1, and posX 2 lands at -1.
			float xGap = (_rightXList[posY] - _leftXList[posY]) / 6;
			scrPos.x = _leftXList[posY] + (xGap * posX);
			scrPos.y = _yList[posY];
			scrPos.z = _zList[posY];
		}

        // Only x and y are scaled, first by xyScale and then by the global screen scale factors; z
        // stays as loaded.
        scrPos.x *= xyScale;
        scrPos.y *= xyScale;
		scrPos.x *= GameData._xScale;
		scrPos.y *= GameData._yScale;

		return scrPos;
	}
	
	/// <summary>
	/// info 내용을 체크하고 싶을 때마다 가지고 다녀서 유니티 ui 로그 윈도우에 출력하는 용도의 함수이다. MonoBehavior.Print나 Debug.Print를 오버라이드.
	/// </summary>
	/// <param name="info"></param>
	public static void Print(object info)
	{
	}
	
	/// <summary>
	/// Keeps the object's current world z and changes only x and y.
	/// </summary>
	public static void SetPos(GameObject gobj, float x, float y)
	{
		Vector3 pos = new Vector3(x, y, gobj.transform.position.z);
		SetPos(gobj, pos);
	}
	
	public static void SetPos(GameObject gobj, float x, float y, float z)
	{
		Vector3 pos = new Vector3(x, y, z);
		SetPos(gobj, pos);
	}
	
	/// <summary>
	/// Sets the world position, not the local one.
	/// </summary>
	public static void SetPos(GameObject gobj, Vector3 newPos)
	{
		gobj.transform.position = newPos;
	}

	/// <summary>
	/// Routes this one button message to the game manager's OnClick; unlike RegisterUIButtonMessage
	/// it does not touch the trigger or any children.
	/// </summary>
	public static void Register_GameMgr_OnClick(UIButtonMessage uiBtnMsg)
	{
		uiBtnMsg.target = Pj1._gameMgr.gameObject;
		uiBtnMsg.functionName = "OnClick";
	}

	/// <summary>
	/// Walks the whole hierarchy below uiObj depth first and points every button message on objects
	/// carrying a UIButton, UIImageButton or UIButtonMessage at the game manager's OnClick. It
	/// returns at once when there is no game manager yet, leaving everything untouched.
	/// </summary>
	public static void RegisterUIButtonMessage(GameObject uiObj)
	{
        if (Pj1._gameMgr == null)
            return;
        
		if (uiObj.GetComponent<UIButton>() != null
		||	uiObj.GetComponent<UIImageButton>() != null
		||	uiObj.GetComponent<UIButtonMessage>() != null)
		{
			UIButtonMessage[] uiBtnMsg = uiObj.GetComponents<UIButtonMessage>();
			// A button with no message component gets one added, so every button found reports to
			// the game manager.
			if (uiBtnMsg.Length == 0)
			{
				uiObj.AddComponent<UIButtonMessage>();
				uiBtnMsg = uiObj.GetComponents<UIButtonMessage>();
			}
			
			for (int i = 0; i < uiBtnMsg.Length; ++i)
			{
				uiBtnMsg[i].target = Pj1._gameMgr.gameObject;

				// Click, press and release keep their trigger but all call OnClick; any other
				// trigger is rewritten to a click.
				switch (uiBtnMsg[i].trigger)
				{
					case UIButtonMessage.Trigger.OnClick :    uiBtnMsg[i].functionName = "OnClick";    break;
					case UIButtonMessage.Trigger.OnPress :    uiBtnMsg[i].functionName = "OnClick";    break;
					case UIButtonMessage.Trigger.OnRelease :  uiBtnMsg[i].functionName = "OnClick";    break;
					default:
                        uiBtnMsg[i].functionName = "OnClick";
						uiBtnMsg[i].trigger = UIButtonMessage.Trigger.OnClick;
						break;
				}
			}
		}

		Transform parentTr = uiObj.GetComponent<Transform>();

		for (int i = 0; i < parentTr.childCount; ++i)
		{
			RegisterUIButtonMessage(parentTr.GetChild(i).gameObject);
		}
	}
	
	/// <summary>
	/// layer index에 해당하는 카메라를 접근하고 리턴한다.
	/// </summary>
	/// <returns></returns>
	public static GameObject GetLayerCamGo(int layerIdx)
	{
		// Maps a layer index to a camera object name: -1 is the main camera, -2 the UI background
		// camera, 10 the popup camera, and 0 to 9 are Camera_0 to Camera_9. GameObject.Find
		// returns null when no active object has that name.
		string objectName = string.Empty;
		switch (layerIdx)
		{
			case  -1: objectName = "Main Camera";     break; // 씬에 설정된 카메라인데
			case  -2: objectName = "Camera_UI_Bg";    break; // background를 표시해주어야 할 것이다.
			case  10: objectName = "Camera_Popup";    break;
			case   0: objectName = "Camera_0";        break;
			case   1: objectName = "Camera_1";        break;
			case   2: objectName = "Camera_2";        break;
			case   3: objectName = "Camera_3";        break;
			case   4: objectName = "Camera_4";        break;
			case   5: objectName = "Camera_5";        break;
			case   6: objectName = "Camera_6";        break;
			case   7: objectName = "Camera_7";        break;
			case   8: objectName = "Camera_8";        break;
			case   9: objectName = "Camera_9";        break;
			default : Util.Assert(false, string.Empty); break;
		}
		
		GameObject Cam = GameObject.Find(objectName);
		return Cam;
	}

    /// <summary>
    /// Instantiates the prefab with no default parenting, attaches it under parent with a zeroed
    /// local transform, then registers its button messages. Unlike AddChild it skips font and spine
    /// setup.
    /// </summary>
    public static GameObject AddChildInButton(GameObject parent, GameObject prefab, bool resetLayerAsParent)
    {
        GameObject tgtObj = CreateGameObject(prefab, null, true);
        if (tgtObj != null && parent != null)
        {
            Transform tgtTr = tgtObj.transform;
            tgtTr.parent = parent.transform;

            tgtTr.localPosition = Vector3.zero;
            tgtTr.localRotation = Quaternion.identity;
            tgtTr.localScale = Vector3.one;
        }

        RegisterUIButtonMessage(tgtObj);

        if (resetLayerAsParent)
            SetLayer(tgtObj.transform, parent.layer);

        return tgtObj;
    }

    /// <summary>
    /// Instantiates with direct set, so CreateGameObject skips its own parenting, then places the
    /// copy at the parent's origin with identity rotation and unit scale. Font, the parent's layer
    /// when requested, and spine feedback are applied afterwards. With a null parent the object
    /// stays at the scene root.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab, bool resetLayerAsParent = true)
    {
        GameObject tgtObj = CreateGameObject(prefab, null, true);
		if (tgtObj != null && parent != null)
		{
			Transform tgtTr = tgtObj.transform;
			tgtTr.parent = parent.transform;

			tgtTr.localPosition = Vector3.zero;
			tgtTr.localRotation = Quaternion.identity;
			tgtTr.localScale = Vector3.one;
		}

        // The font is applied to the new instance.
        if (tgtObj != null)
            SetFont(tgtObj.transform);

        if (resetLayerAsParent && tgtObj != null && parent != null)
            SetLayer(tgtObj.transform, parent.layer);

        if (tgtObj != null)
            SpineFeedBack.SetSpineFeedBack(tgtObj);

        return tgtObj;
    }

    /// <summary>
    /// Same as the string overload, then sets the UI layer of the whole page; an index of 0 is
    /// treated as layer 9.
    /// </summary>
    public static GameObject AddUiPage(int resetLayerIdx, string pagePath, bool resetUiMsgHandler = true, bool scrollViewSearch = true, bool spineSearch = true, bool popupSoundSearch = true)
    {
        GameObject ret = AddUiPage(pagePath, resetUiMsgHandler, true, true, true);
        if (resetLayerIdx == 0)
        {
            UiUtil.SetUiLayer(ret.transform, 9);
        }
        else
        {
            UiUtil.SetUiLayer(ret.transform, resetLayerIdx);
        }

        return ret;
    }

    /// <summary>
    /// Loads the prefab, adds it under the Pages buffer and hides it. Then, each behind its flag,
    /// it routes buttons, sets fonts, prepares scroll views against the scene root, adds spine
    /// feedback and attaches popup sounds.
    /// </summary>
    public static GameObject AddUiPage(string pagePath, bool resetUiMsgHandler = true, bool scrollViewSearch = true, bool spineSearch = true, bool popupSoundSearch = true)
    {
		HtLog.Log(string.Format("Util.AddUiPage {0}", pagePath));

        GameObject prefab = ResourcesBundle.Load(pagePath) as GameObject;
        Util.Assert(prefab != null, string.Empty);

        GameObject addedPage = AddChild(Util.GetUIMainBuffer(), prefab, false);
        Util.Assert(addedPage != null, string.Empty);        
		// Hidden straight away; the page shows only once a caller activates it.
		addedPage.SetActive(false);

        if (resetUiMsgHandler)
		{
			HtLog.Log("    Util.RegisterUIButtonMessage");
            RegisterUIButtonMessage(addedPage);
		}

        if (addedPage.transform != null)
		{
			HtLog.Log("    SetFont");
			SetFont(addedPage.transform);
		}

        if (scrollViewSearch && addedPage.transform != null)
		{
			HtLog.Log("    UiUtil.ProcessScrollViewComponent");
			UiUtil.ProcessScrollViewComponent(addedPage.transform, Util.GetRoot());
		}

        if (spineSearch)
		{
			HtLog.Log("    SpineFeedBack.SetSpineFeedBack");
			SpineFeedBack.SetSpineFeedBack(addedPage);
		}
		
        if (popupSoundSearch)
		{
			HtLog.Log("    SetPopupSound");
			SetPopupSound(addedPage.transform);
		}
			
		HtLog.Log("    DONE");
        return addedPage;
    }

	/// <summary>
	/// Chooses a font by language: the codes at index 0 and 3 of kLanguageTextCodeString load
	/// sapphireIIM, while other codes load SourceHanSans-Bold_All and fall back to sapphireIIM. The
	/// font is cached in CustomFont, so the language at the first call decides it.
	/// </summary>
	public static void SetFont(Transform tr)
	{
        if ((Pj1._languageCode == OptionConfig.kLanguageTextCodeString[0]) || Pj1._languageCode == OptionConfig.kLanguageTextCodeString[3])
        {
			if (CustomFont == null)
			{
				CustomFont = ResourcesBundle.Load("Lobby/sapphireIIM", typeof(Font)) as Font;
			}
        }
        else if (Pj1._languageCode == OptionConfig.kLanguageTextCodeString[4])
        {
            if (CustomFont == null)
            {
                CustomFont = ResourcesBundle.Load("CustomFont/SourceHanSans-Bold_All", typeof(Font)) as Font;
                if (CustomFont == null)
                {
                    CustomFont = ResourcesBundle.Load("Lobby/sapphireIIM", typeof(Font)) as Font;
                }
            }
        }
        else
        {
            if (CustomFont == null)
            {
                CustomFont = ResourcesBundle.Load("CustomFont/SourceHanSans-Bold_All", typeof(Font)) as Font;
				if (CustomFont == null)
				{
					CustomFont = ResourcesBundle.Load("Lobby/sapphireIIM", typeof(Font)) as Font;
				}
            }
        }

		// Labels with no font get the custom font, labels already on a TrueType font are switched
		// to it, and labels using a bitmap font keep theirs. GetComponentsInChildren with true
		// also reaches inactive children.
		if (CustomFont != null)
		{
            UILabel lab = tr.GetComponent<UILabel>();
            if (lab != null)
            {
            	if (lab.bitmapFont == null && lab.trueTypeFont == null)
            	{
            		lab.trueTypeFont = CustomFont;
            	}
                
            	if (lab.trueTypeFont != null)
            		lab.trueTypeFont = CustomFont;
            }
        
            UILabel[] uiLabs = tr.GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < uiLabs.Length; ++i)
            {
                if (uiLabs[i].bitmapFont == null && uiLabs[i].trueTypeFont == null)
                {
            		uiLabs[i].trueTypeFont = CustomFont;
            	}
                    
                if (uiLabs[i].trueTypeFont != null)
            		uiLabs[i].trueTypeFont = CustomFont;
        	}
		}
	}

    /// <summary>
    /// Same selection and caching as SetFont, returning the font instead of applying it; the result
    /// is null if neither asset loads.
    /// </summary>
    public static Font GetCustomFont()
    {
        if ((Pj1._languageCode == OptionConfig.kLanguageTextCodeString[0]) || Pj1._languageCode == OptionConfig.kLanguageTextCodeString[3])
        {
            if (CustomFont == null)
            {
                CustomFont = ResourcesBundle.Load("Lobby/sapphireIIM", typeof(Font)) as Font;
            }
        }
        else if (Pj1._languageCode == OptionConfig.kLanguageTextCodeString[4])
        {
            if (CustomFont == null)
            {
                CustomFont = ResourcesBundle.Load("CustomFont/SourceHanSans-Bold_All", typeof(Font)) as Font;
                if (CustomFont == null)
                {
                    CustomFont = ResourcesBundle.Load("Lobby/sapphireIIM", typeof(Font)) as Font;
                }
            }
        }
        else
        {
            if (CustomFont == null)
            {
                CustomFont = ResourcesBundle.Load("CustomFont/SourceHanSans-Bold_All", typeof(Font)) as Font;
                if (CustomFont == null)
                {
                    CustomFont = ResourcesBundle.Load("Lobby/sapphireIIM", typeof(Font)) as Font;
                }
            }
        }

        return CustomFont;
    }
	
	/// <summary>
	/// Adds HtPopupSound to each large box_tooltip or frame_com_pattern sprite found. The size
	/// check is width and height both over 400.
	/// </summary>
	public static void SetPopupSound(Transform tr)
	{
		UISprite[] uiSprites = tr.GetComponentsInChildren<UISprite>(true);
        if (uiSprites != null)
        {
            List<Transform> popupTrList = new List<Transform>();
            for (int i = 0; i < uiSprites.Length; ++i)
            {
                switch (uiSprites[i].spriteName)
                {
                    case "box_tooltip":
                    case "frame_com_pattern":
                        if (uiSprites[i].width > 400
                        && uiSprites[i].height > 400)
                        {
                            uiSprites[i].gameObject.AddComponent<HtPopupSound>();
                            popupTrList.Add(uiSprites[i].transform);
                        }
                        break;
                }
            }

            // This second pass keeps only the outermost popup enabled: a sprite with an
            // HtPopupSound on any ancestor has its own component disabled. It runs after every
            // component is added, so hierarchy order does not affect the outcome.
            for (int i = 0; i < popupTrList.Count; ++i)
            {
                for (Transform parentTr = popupTrList[i].parent; parentTr != null; parentTr = parentTr.parent)
                {

                    if (parentTr.GetComponent<HtPopupSound>() != null)
                    {
                        popupTrList[i].GetComponent<HtPopupSound>().enabled = false;
                        break;
                    }
                }
            }
		}
	}

	/// <summary>
	/// Finds the page container by absolute scene path and caches it; a failed find is retried next
	/// call, since only a non-null result sticks.
	/// </summary>
	public static GameObject GetUIMainBuffer()
	{
		if (_uiPageBuffer == null)
		{
			_uiPageBuffer = GameObject.Find("/Root/UI Root (2D)/Pages");
		}
		
		return _uiPageBuffer;
	}

	public static GameObject GetRoot()
	{
		if (_root == null)
		{
			_root = GameObject.Find("Root");
		}

		return _root;
	}

	/// <summary>
	/// Reparents an existing page under the Pages buffer without instantiating it; unlike AddUiPage
	/// it does not hide the page, change layers or add popup sounds.
	/// </summary>
	public static void AttachUiPage(GameObject page, bool resetUiMsgHandler = true)
	{
		page.transform.parent = Util.GetUIMainBuffer().transform;

		if (resetUiMsgHandler)
			RegisterUIButtonMessage(page);

		Util.SetFont(page.transform);
		UiUtil.ProcessScrollViewComponent(page.transform, Util.GetRoot());
		SpineFeedBack.SetSpineFeedBack(page);
	}

	/// <summary>
	/// Thin wrapper over AddChild with the same defaults.
	/// </summary>
	public static GameObject AddUiObj(GameObject parent, GameObject prefab, bool resetLayerAsParent = true)
	{
        return AddChild(parent, prefab, resetLayerAsParent);
	}

    /// <summary>
    /// Adds baseDepth to every sprite, texture and label depth in the subtree, so 10 shifts depths
    /// 0 and 3 to 10 and 13 while keeping their relative order. Calling it twice shifts twice.
    /// </summary>
    public static void SetUiObjDepth(Transform tr, int baseDepth)
    {
        UISprite sprCom = tr.GetComponent<UISprite>();
        if (sprCom != null)
        {
            sprCom.depth += baseDepth;
        }

        UITexture texCom = tr.GetComponent<UITexture>();
        if (texCom != null)
        {
            texCom.depth += baseDepth;
        }

        UILabel labCom = tr.GetComponent<UILabel>();
        if (labCom != null)
        {
            labCom.depth += baseDepth;
        }

        for (int i = 0; i < tr.childCount; ++i)
        {
            Transform childTr = tr.GetChild(i);
            SetUiObjDepth(childTr, baseDepth);
        }
    }

    /// <summary>
    /// Checks only this transform, in the order sprite, texture, label, and returns the first depth
    /// found, else kInvalidUiDepth.
    /// </summary>
    public static int GetUiDepth(Transform tr)
    {
        UISprite sprCom = tr.GetComponent<UISprite>();
        if (sprCom != null)
        {
            return sprCom.depth;
        }

        UITexture texCom = tr.GetComponent<UITexture>();
        if (texCom != null)
        {
            return texCom.depth;
        }

        UILabel labCom = tr.GetComponent<UILabel>();
        if (labCom != null)
        {
            return labCom.depth;
        }
        return kInvalidUiDepth;
    }

	/// <summary>
	/// Converts the game's layer index to a Unity layer number through Pj1's table; an index
	/// missing from the table throws KeyNotFoundException.
	/// </summary>
	public static void SetLayerAsLayerIdx(Transform tr, int layerIdx)
	{
		SetLayer(tr, Pj1._layerIdxToUnityLayerNoDict[layerIdx]);
	}

    /// <summary>
    /// Sets the layer on the whole subtree, not just the root.
    /// </summary>
    public static void SetLayer(Transform tr, int unityLayerNo)
    {
        tr.gameObject.layer = unityLayerNo;
        for (int i = 0; i < tr.childCount; ++i)
        {
            Transform childTr = tr.GetChild(i);
            SetLayer(childTr, unityLayerNo);
        }
    }

    /// <summary>
    /// Adds raiseAmount to each object's own layer throughout the subtree, so children on different
    /// layers keep their spacing; Unity layers run from 0 to 31.
    /// </summary>
    public static void RaiseLayer(Transform tr, int raiseAmount)
    {
        tr.gameObject.layer += raiseAmount;
        for (int i = 0; i < tr.childCount; ++i)
        {
            Transform childTr = tr.GetChild(i);
            RaiseLayer(childTr, raiseAmount);
        }
    }
	
	
	/// <summary>
	/// 숫자가 9이하이면 01, 02, 03, ... 09 형식으로 문자열을 리턴한다. 아니면 그 숫자 형식 그대로 리턴한다. 따라서 음수가 10보다 크면 정상적으로 두자리까지 표시함. (리턴값은 string)
	/// </summary>
	public static string GetTwoFiguresNoStr(string noStr)
	{
		// Convert.ToInt32 throws on empty or non-numeric text.
		return GetTwoFiguresNoStr(Convert.ToInt32(noStr));
	}

	 
	
	/// <summary>
	/// 숫자가 9이하이면 01, 02, 03, ... 09 형식으로 문자열을 리턴한다. 아니면 그 숫자 형식 그대로 리턴한다. 따라서 음수가 10보다 크면 정상적으로 두자리까지 표시함. (리턴값은 string)
	/// </summary>
	public static string GetTwoFiguresNoStr(int no)
	{
		// Example: 7 gives "07", 10 gives "10" and 123 gives "123"; the assert fires for
		// negatives.
		if (no < 10)
		{
			Util.Assert(no >= 0, string.Empty);
			return "0" + no;
		}
		
		return no.ToString();
	}
	
	/// <summary>
	/// noStr은 hero const.xml에서 code에 해당하는 것이다.
	/// </summary>
	public static string GetThreeFiguresNoStr(string noStr)
	{
		return GetThreeFiguresNoStr(Convert.ToUInt32(noStr));
	}

    /// <summary>
    /// 영웅의 16진수 코드값. 즉 heroCode에 해당하는 것을 thumb001 포맷으로 리턴합니다.
    /// </summary>
    public static string GetThreeFiguresHeroPersonCodeStr(uint heroCode)
    {
        // Passes the code as text with isPersonCode false, so it is first cut down to a person
        // code.
        return GetThreeFiguresHeroPersonCodeStr(heroCode.ToString());
    }

	public static string GetThreeFiguresHeroPersonCodeStr(string heroCode, bool isPersonCode = false)
	{
        // A full hero code drops its last two digits: 503 becomes person code 5 and then "005".
        // With isPersonCode true the value is formatted as given.
        uint processedCode = Convert.ToUInt32(heroCode);
        if (!isPersonCode)
        {
            processedCode = GetHeroPersonCode(heroCode);
        }

		return GetThreeFiguresNoStr(processedCode.ToString());
	}

    public static int ConvertPersonCodeToCode(int personCode)
    {
        // Reverse of GetHeroPersonCode at SS grade: 2001 becomes 200100 plus the numeric value of
        // Define.Grade.SS.
        return personCode * 100 + (int)Define.Grade.SS;
    }
	
    /// <summary>
    /// 숫자가 99이하이면 001, 002, 003, ... 099 형식으로 문자열을 리턴한다. 그보다 크면 999 이상인 경우는 확인해 보아야 함. (리턴값은 string)
    /// </summary>
    public static string GetThreeFiguresNoStr(uint no)
    {
        // Example: 7 gives "007", 42 gives "042" and 999 gives "999"; values of 1000 or more
        // assert and are returned unpadded. The no >= 0 check always holds for a uint.
        if (no < 10)
        {
            Util.Assert(no >= 0, string.Empty);
            return "00" + no;
        }
        else if (no < 100)
        {
            return "0" + no;
        }
        else
        {
            Util.Assert(no < 1000, string.Empty);
            return no.ToString();
        }
    }

    /// <summary>
    /// Resolves a slash-separated path such as "Panel/Button/Label" one segment at a time among
    /// direct children. At each level it takes the first child with the matching name and never
    /// tries a later sibling of the same name. Returns null as soon as a segment is missing.
    /// </summary>
    public static Transform FindChild(Transform tr, string childPath)
    {
        string myTarget = childPath;
        string forwardTarget = null;

        int delimiterIdx = childPath.IndexOf("/");
        if (delimiterIdx != -1)
        {
            // A leading slash would give an empty first segment, which this rejects.
            Util.Assert(delimiterIdx > 0, string.Empty);

            myTarget = childPath.Substring(0, delimiterIdx);
            forwardTarget = childPath.Substring(delimiterIdx + 1);
        }

        for (int i = 0; i < tr.childCount; ++i)
        {
            Transform child = tr.GetChild(i);
            if (child.gameObject.name == myTarget)
            {
                if (forwardTarget != null)
                {
                    Util.Assert(forwardTarget.Length > 0, string.Empty);
                    return FindChild(child, forwardTarget);
                }
                else
                {
                    return child;
                }
            }
        }
        return null;
    }
	
    /// <summary>
    /// Returns null for a null original; otherwise instantiates, rebuilds shaders and sets world
    /// position and rotation, with no parenting and no spine feedback.
    /// </summary>
    public static GameObject CreateGameObject(UnityEngine.Object original, Vector3 pos, Quaternion rot)
    {
        if (original == null)
        {
            return null;
        }
        GameObject ret = UnityEngine.Object.Instantiate(original) as GameObject;
        ResourcesBundle.RebuildShader(ret);
		ret.transform.position = pos;
		ret.transform.rotation = rot;

        return ret;
    }

	/// <summary>
	/// Instantiates and rebuilds shaders; with direct it returns right there. Otherwise, with no
	/// parent given, the object goes under the shared non-UI container, and with a parent it is
	/// reparented directly. Any exception is caught and a new empty GameObject is returned instead
	/// of propagating.
	/// </summary>
	public static GameObject CreateGameObject(UnityEngine.Object original, GameObject parentObject = null, bool direct = false)
	{
		try
		{
			GameObject ret = UnityEngine.Object.Instantiate(original) as GameObject;

			ResourcesBundle.RebuildShader(ret);

            if (direct)
                return ret;

			if (parentObject == null)
			{
				Transform retTr = ret.transform;
				// Local values are saved before reparenting and written back after, because
				// setting transform.parent keeps world placement and would otherwise change them.
				Vector3 localPos = retTr.localPosition;
				Quaternion localRot = retTr.localRotation;
				Vector3 localScale = retTr.localScale;

                if (kParentObject == null)
                    kParentObject = GameObject.Find(kNoneUiObjParentPath);
                GameObject parent = kParentObject;
				if (parent != null)
				{
                    retTr.parent = parent.transform;
					retTr.localPosition = localPos;
					retTr.localRotation = localRot;
					retTr.localScale = localScale;
				}
			}
			else
			{
				Transform retTr = ret.transform;
				retTr.parent = parentObject.transform;
			}

            //스파인 피드백 체크후 달기.
            SpineFeedBack.SetSpineFeedBack(ret);

			return ret;
		}
		catch
		{
			return new GameObject();
		}
	}

	/// <summary>
	/// Unless the keep flags are set, the child lands at the parent's origin with identity rotation
	/// and unit scale; its whole subtree always takes the parent's layer. Returns child so calls
	/// can be chained.
	/// </summary>
	public static GameObject SetParent(GameObject parent, GameObject child, bool keepLocalPos = false, bool keepLocalRot = false, bool keepLocalScale = false)
	{
		Transform childTr = child.transform;
		Vector3 localPos = childTr.localPosition;
		Quaternion localRot = childTr.localRotation;
		Vector3 localScale = childTr.localScale;

		childTr.parent = parent.transform;
		childTr.localPosition = keepLocalPos ? localPos : Vector3.zero;
		childTr.localRotation = keepLocalRot ? localRot : Quaternion.identity;
		childTr.localScale = keepLocalScale ? localScale : Vector3.one;
		SetLayer(childTr, parent.layer);
		
		return child;
	}
    /// <summary>
    /// Moves child under the non-UI container, searched by path on every call, keeping its local
    /// values; it does not use the cached kParentObject.
    /// </summary>
    public static void SetParentGameObject(GameObject child)
    {
        Transform childTr = child.transform;
        Vector3 localPos = childTr.localPosition;
        Quaternion localRot = childTr.localRotation;
        Vector3 localScale = childTr.localScale;

        GameObject parent = GameObject.Find(kNoneUiObjParentPath);
        childTr.parent = parent.transform;
        childTr.localPosition = localPos;
        childTr.localRotation = localRot;
        childTr.localScale = localScale;
    }
	/// <summary>
	/// totalSec초가 넘으면 mmm:ss형식을 리턴한다.
	/// </summary>
	public static string GetMinSecStr(int totalSec)
	{
		// Minutes are not capped at 60: 125 gives "2:05" and 3725 gives "62:05".
		int totalMin = totalSec / 60;
		int totalSecRound = totalSec % 60;

		string retStr = string.Format("{0}:{1}", totalMin, GetTwoFiguresNoStr(totalSecRound));
		return retStr;
	}

	/// <summary>
	///  totalMin분이 넘으면 hh.h형식을 리턴한다.
	/// </summary>
	public static string GetHourMinStr(int totalMin)
	{
		// Example: 125 gives "2h 5m", while 45 gives "45m" because zero hours are omitted. Minutes
		// are not zero-padded.
		int hourAmt = totalMin / 60;
		int minAmt = totalMin % 60;

		string retStr = (hourAmt > 0) ? string.Format("{0}h {1}m", hourAmt, minAmt) : string.Format("{0}m", minAmt);
		return retStr;
	}

	public static string GetSuitableTimeStr(int totalSec)
	{
		// Up to and including one hour uses m:ss, so 3600 gives "60:00"; above that seconds are
		// dropped, so 3725 becomes 62 minutes and then "1h 2m".
		if (totalSec <= 3600)
		{
			return GetMinSecStr(totalSec);
		}
		else
		{
			int totalMin = totalSec / 60;
			return GetHourMinStr(totalMin);
		}
	}

	public static string GetHourMinSecStr(int totalSec)
	{
		// Example: 3725 gives 1 hour with 125 seconds left, then 2 minutes and 5 seconds,
		// formatted "01:02:05". Hours are not capped at 24.
		int oldSec = totalSec;
		int hourAmt = oldSec / 3600;
		oldSec -= hourAmt * 3600;
		int minAmt = oldSec / 60;
		oldSec -= minAmt * 60;
		Util.Assert(minAmt < 60, string.Empty);
		int secAmt = oldSec;
		Util.Assert(secAmt < 60, string.Empty);

		string retStr = string.Format("{0}:{1}:{2}", GetTwoFiguresNoStr(hourAmt), GetTwoFiguresNoStr(minAmt), GetTwoFiguresNoStr(secAmt));
		return retStr;
	}
	
	/// <summary>
	/// Parses an integer that may carry a fractional part. Empty text shows a dev popup and returns
	/// 0; text with a dot logs an error and keeps only the part before it, so "12.7" gives 12
	/// without rounding.
	/// </summary>
	public static int ToInt32(string intStr)
	{
		if(intStr.Length == 0)
		{
            CommonUi.SetDevErrorPopup("intStr.Length == 0");
			return 0;
		}
		if (intStr.Contains("."))
		{
			UnityEngine.Debug.LogError(string.Format("intStr.Contains(\".\") == true. {0}", intStr));
			return Convert.ToInt32(intStr.Substring(0, intStr.IndexOf(".")));			
		}
		else
			return Convert.ToInt32(intStr);
	}

	/// <summary>
	/// 요정 썸네일 이미지파일 이름 얻는 함수.
	/// </summary>
	public static string GetHeroThumbSpriteName(uint heroCode, bool isPersonCode = false)
	{
		// Example: hero code 503, not a person code, gives "thumb005".
		string heroThumbSpriteName = string.Format("thumb{0}", GetThreeFiguresHeroPersonCodeStr(heroCode.ToString(), isPersonCode));
		return heroThumbSpriteName;
	}

	public static string GetHeroClassSpriteName(string classStrKr)
	{
		// Accepts either the numeric class id as text or a class name; 기사 and 전사 both map to
		// icon_knite. Unknown input asserts and returns an empty string.
		switch (classStrKr)
		{
			case "1" : case "기사" : case "전사" : return "icon_knite";
			case "2" : case "궁수" :               return "icon_archer";
			case "3" : case "법사" :               return "icon_magic";
			case "4" : case "보조" :               return "icon_support";
			default : Util.Assert(false, string.Empty); return string.Empty;
		}
	}

    public static string GetHeroClassSpriteName(int code)
    {
        string ret = string.Empty;
        switch (code)
        {
            case 1: ret = GetHeroClassSpriteName("기사"); break;
            case 2: ret = GetHeroClassSpriteName("궁수"); break;
            case 3: ret = GetHeroClassSpriteName("법사"); break;
            case 4: ret = GetHeroClassSpriteName("보조"); break;
            default:
                Util.Assert(false, string.Empty);
                break;
        }
        return ret;
    }

    /// <summary>
    /// Returns localized class names from TextUI; unknown codes assert and return an empty string.
    /// </summary>
    public static string GetHeroClassName(int code)
    {
        string ret = string.Empty;
        switch (code)
        {
            case 1: ret = TextUI.Text_기사; break;
            case 2: ret = TextUI.Text_궁수; break;
            case 3: ret = TextUI.Text_법사; break;
            case 4: ret = TextUI.Text_보조; break;
            default:
                Util.Assert(false, string.Empty);
                break;
        }
        return ret;
    }

	/// <summary>
	/// 요정의 단계값으로 요정의 단계 스프라이트 이름(해당하는 알파벳)을 얻는다. S값에 따라 파일 이름이 중간에 비어있는 상태이므로
	/// (ex.) 6단계는 book_g_s, 7단계는 book_g_ss가 된다.
	/// </summary>
	public static string GetHeroGradeSpriteName(string heroCode)
	{
        // Only the last character counts as the grade: "200107" gives "7" and "book_g_ss". Unknown
        // grades assert and return "1".
        string grade = heroCode.Substring(heroCode.Length - 1);
		switch (grade)
		{
			case "1" : return "book_g_e";
			case "2" : return "book_g_d";
			case "3" : return "book_g_c";
			case "4" : return "book_g_b";
			case "5" : return "book_g_a";
			case "6" : return "book_g_s";
			case "7" : return "book_g_ss";
			default: Util.Assert(false, string.Empty); return "1";
		}
	}

    /// <summary>
    /// Several grades share an icon: 1 and 2 both give icon_grade_D, 3 and 4 both give
    /// icon_grade_B.
    /// </summary>
    public static string GetHeroGradeBgSpriteName(string heroCode)
    {
        string grade = heroCode.Substring(heroCode.Length - 1);
        switch (grade)
        {
            case "1": return "icon_grade_D";
            case "2": return "icon_grade_D";
            case "3": return "icon_grade_B";
            case "4": return "icon_grade_B";
            case "5": return "icon_grade_A";
            case "6": return "icon_grade_S";
            case "7": return "icon_grade_SS";
            default: Util.Assert(false, string.Empty); return "1";
        }
    }

    /// <summary>
    /// Grades 1 to 3 share stroke_C_001 and grades 5 to 7 share stroke_SS_001.
    /// </summary>
    public static string GetHeroGradeBackGroundSpriteName(string heroCode)
    {
        string grade = heroCode.Substring(heroCode.Length - 1);
        switch (grade)
        {
            case "1": return "stroke_C_001";
            case "2": return "stroke_C_001";
            case "3": return "stroke_C_001";
            case "4": return "stroke_B_001";
            case "5": return "stroke_SS_001";
            case "6": return "stroke_SS_001";
            case "7": return "stroke_SS_001";
            default: Util.Assert(false, string.Empty); return "1";
        }
    }

    public static string GetHeropicBgSpriteName(string heroCode)
    {
        // The background index is the grade minus one, so grade 4 gives "picture_bg3".
        int grade = GetHeroGrade(heroCode);
        string result = string.Format("picture_bg{0}", (grade - 1));
        return result;
    }

    public static int GetHeroGrade(int heroCode)
    {
        // The grade is the last decimal digit: 200104 gives 4.
        int grade = heroCode % 10;
        return grade;
    }

    public static int GetHeroGrade(string heroCode)
    {
        string grade = heroCode.Substring(heroCode.Length - 1);
        return Convert.ToInt32(grade);
    }

    public static int GetHeroLevelupExp(int curLevel)
    {
        // Cost grows with the square of the next level: level 1 needs 100 + 100 × 2 × 2 = 500, and
        // level 9 needs 100 + 100 × 100 = 10100.
        int nextLevel = curLevel + 1;
        return 100 + (100 * nextLevel * nextLevel);
    }

	/// <summary>
	/// 체리 이 필요한 경험치 양.
	/// </summary>
	public static int GetCherryExp(GameData.Cherry expCherry)
	{
		// Each exp cherry tier is worth ten times the previous one: 1000, 10000, 100000.
		switch (expCherry)
		{
			case GameData.Cherry.Exp1 : return 1000;
			case GameData.Cherry.Exp2 : return 10000;
			case GameData.Cherry.Exp3 : return 100000;
			default: Util.Assert(false, string.Empty); return 0;
		}
	}

	/// <summary>
	/// unixTime : 1292605370 형식의 정수값
	/// converted : 2013-07-23 15:52:14 형식의 문자열. 체크하고 싶을 때 단위는 1/10,000,000초. 즉 1초에 천만만큼 증가한다.
	/// </summary>
	public static DateTime GetDateTime(long unixTime)
	{
		// Adds the seconds to the epoch and converts to local time; the base has unspecified kind,
		// which ToLocalTime treats as UTC. Example: 86400 gives exactly one day after the epoch,
		// shown in local time.
		DateTime based = new DateTime(1970, 1, 1);
		based = based.AddSeconds(unixTime).ToLocalTime();
		
		return based;
	}
	
	/// <summary>
	/// unixTime : 1292605370 형식의 정수값
	/// converted : 2013-07-23 15:52:14 형식의 문자열. 체크하고 싶을 때 단위는 1/10,000,000초. 즉 1초에 천만만큼 증가한다.
	/// </summary>
	public static DateTime GetDateTime(string unixTimeStr)
	{
		long unixTime = System.Convert.ToInt64(unixTimeStr);
		return GetDateTime(unixTime);
	}

	private static readonly DateTime kUnixTimestampBase = new DateTime(1970, 1, 1);
	public static long GetUnixTimestampUtcNow(bool svTimeOffsetApply = true)
	{
		// Whole seconds since the Unix epoch from the UTC clock, truncated by the cast, plus the
		// server time offset when user data exists and the flag allows it; without user data the
		// device value is returned as is.
		long unixTimestamp = (long)(System.DateTime.UtcNow.Subtract(kUnixTimestampBase)).TotalSeconds;
		
		if (GameData._userData != null && svTimeOffsetApply)
		{
			return unixTimestamp + GameData._userData.TimeOffset;
		}
		
		return unixTimestamp;
	}

	public static DateTime GetDateTimeNow()
	{
		// Device local time shifted by the server offset; GameData._userData must already be set.
		DateTime now = System.DateTime.Now.AddSeconds(GameData._userData.TimeOffset);
		return now;
	}

    public static TimeSpan GetRemainingTimeSpan(long unixTime)
    {
        DateTime dateTime = GetDateTime(unixTime);
        // Positive while unixTime is still ahead of the offset-adjusted now, negative once it has
        // passed.
        TimeSpan remainingTime = dateTime - Util.GetDateTimeNow();
        return remainingTime;
    }

	/// <summary>
	/// unixTime : 1292605370 형식의 정수값
	/// unixTime을 기초로 남은 시간을 구한다.
	/// </summary>
	public static string GetRemainingTime(string unixTime)
	{
		DateTime dateTime = GetDateTime(unixTime);
		TimeSpan remainingTime = dateTime - Util.GetDateTimeNow();
		
		string retDate = null;
		
		// Shows only the largest unit: days alone, else hours and minutes, else minutes. Under one
		// minute or after the time has passed none matches and null is returned, so callers must
		// handle null.
		if (remainingTime.Days > 0)
			retDate = string.Format("{0}{1}", remainingTime.Days, TextUI.Text_일);
		else if (remainingTime.Hours > 0)
			retDate = string.Format("{0}{1} {2}{3}", remainingTime.Hours, TextUI.Text_시간, remainingTime.Minutes, TextUI.Text_분);
		else if (remainingTime.Minutes > 0)
			retDate = string.Format("{0}{1}", remainingTime.Minutes, TextUI.Text_분);

		return retDate;
	}
	
	public static string GetRemainingTimeSimple(string unixTime)
	{
		DateTime dateTime = GetDateTime(unixTime);
		TimeSpan remainingTime = dateTime - Util.GetDateTimeNow();
		
		string retDate = null;
		
		// Returns null once no whole second remains; leading units that are zero are written as
		// 00.
		if (remainingTime.Hours > 0)
			retDate = string.Format("{0}:{1}:{2}", GetTwoFiguresNoStr(remainingTime.Hours), GetTwoFiguresNoStr(remainingTime.Minutes), GetTwoFiguresNoStr(remainingTime.Seconds));
		else if (remainingTime.Minutes > 0)
			retDate = string.Format("00:{0}:{1}", GetTwoFiguresNoStr(remainingTime.Minutes), GetTwoFiguresNoStr(remainingTime.Seconds));
		else if (remainingTime.Seconds > 0)
			retDate = string.Format("00:00:{0}", GetTwoFiguresNoStr(remainingTime.Seconds));
		
		return retDate;
	}

	/// <summary>
	/// unixTime : 1292605370 형식의 정수값
	/// unixTime을 기초로 경과된 시간을 구한다.
	/// </summary>
	public static string GetTimeString(string unixTime)
	{
		DateTime dateTime = GetDateTime(unixTime);
		// Elapsed time since unixTime: whole days alone once at least a day has passed, otherwise
		// hours and minutes even when both are zero.
		TimeSpan remainingTime = Util.GetDateTimeNow() - dateTime;
		
		string retDate = string.Empty;
		
		if (remainingTime.Days > 0)
			retDate = string.Format("{0}{1}", remainingTime.Days, TextUI.Text_일);
		else
			retDate = string.Format("{0}{1} {2}{3}", remainingTime.Hours, TextUI.Text_시간, remainingTime.Minutes, TextUI.Text_분);
		
		return retDate;
	}

	public static string GetRankGradeSpriteName(string grade)
	{
		string gradeSpriteName = string.Empty;
		// Example: "3" gives "rank3_gold", while "0" gives "0" itself.
		switch (grade)
		{
			case "0": gradeSpriteName = string.Format("{0}", grade); break;
			case "1": gradeSpriteName = string.Format("rank{0}_bronze", grade); break;
			case "2": gradeSpriteName = string.Format("rank{0}_silver", grade); break;
			case "3": gradeSpriteName = string.Format("rank{0}_gold", grade); break;
			case "4": gradeSpriteName = string.Format("rank{0}_platium", grade); break;
			case "5": gradeSpriteName = string.Format("rank{0}_dia", grade); break;
			case "6": gradeSpriteName = string.Format("rank{0}_master", grade); break;
			case "7": gradeSpriteName = string.Format("rank{0}_champion", grade); break;
			default: Util.Assert(false, string.Empty); break;
		}
		
		return gradeSpriteName;
	}
	
	/// <summary>
	/// Returns Korean rank names written directly here rather than TextUI strings; unknown grades
	/// assert and return an empty string.
	/// </summary>
	public static string GetRankName(string grade)
	{
		string rankName = string.Empty;
		switch (grade)
		{
			case "1": rankName = "브론즈"; break;
			case "2": rankName = "실버"; break;
			case "3": rankName = "골드"; break;
			case "4": rankName = "플래티넘"; break;
			case "5": rankName = "다이아몬드"; break;
			case "6": rankName = "마스터"; break;
			case "7": rankName = "챔피언"; break;
			default: Util.Assert(false, string.Empty); break;
		}
		
		return rankName;
	}

    /// <summary>
    /// control 0 gives a plain face, (diceParam % 6) + 1, so 20 gives 3. control 1 to 6 weights the
    /// faces: 6 for the controlled face, 3 for its neighbours and 2 for the rest, total 18, and
    /// diceParam % 18 picks along the running sum.
    /// </summary>
    public static int GetExtractDice(int diceParam, int control = 0)
    {
		int diceNo = 1;

        if (control == 0)
        {
            diceNo = (diceParam % 6) + 1;
        }
        else
        {
            // Size 8 leaves slots 0 and 7 as padding so control 1 and 6 can write their outer
            // neighbour within range; only slots 1 to 6 are summed.
            int[] diceData = new int[8];
            for (int i = 1; i < 7; ++i)
            {
                diceData[i] = 2;
            }

            diceData[control] = 6;
            diceData[control - 1] = 3;
            diceData[control + 1] = 3;
            // At either edge one neighbour falls into padding, so a second face gets weight 3 to
            // keep the total at 18: face 4 for control 6 and face 3 for control 1.
            if (control == 6)
            {
                diceData[4] = 3;
            }

            if (control == 1)
            {
                diceData[3] = 3;
            }

            int total = 0;
            for (int i = 1; i < 7; ++i)
            {
                total += diceData[i];
            }

            int randNo = diceParam % total;


            // Trace for control 3, weights 2, 3, 6, 3, 2, 2: diceParam 20 gives randNo 2; after
            // face 1 the sum is 2, not above 2, and after face 2 it is 5, so face 2 is chosen.
            total = 0;
            for (int i = 1; i < 7; ++i)
            {
                total += diceData[i];
                if (randNo < total)
                {
                    diceNo = i;
                    break;
                }
            }
        }

		return diceNo;
	}

	/// <summary>
	/// Reads two characters per number, so "0305" fills the list with 3 and 5. An odd-length string
	/// throws when it reaches the last pair.
	/// </summary>
	public static void GetMarkerDiceList(string diceNoListStr, ArrayList arrayList)
	{
		arrayList.Clear();
		
		for (int i = 0; i < diceNoListStr.Length; i += 2)
		{
			string numStr = diceNoListStr[i].ToString() + diceNoListStr[i + 1].ToString();
			int diceNo = Convert.ToInt32(numStr);
			arrayList.Add(diceNo);
		}
	}
	
	// 요정의 고유 코드를 gCode로 받아서 PersonCode로 만든다 
	// ex) 200101 -> 2001
	public static uint GetHeroPersonCode(string code)
	{
		// Drops the last two characters: "200101" gives 2001. Codes shorter than two characters
		// throw.
		string ret = code.Substring(0, code.Length-2);
		return Convert.ToUInt32(ret); 
	}
	
	// ex) 200101 -> 2001
	public static uint GetHeroPersonCode(uint code)
	{
		return (code / 100);
	}

	public static string GetComma(int number)
	{
		return GetComma(number.ToString());
	}

	/// <summary>
	/// Inserts a comma every three digits from the right, moving finished groups into retStr. Trace
	/// for "1234567": the first pass leaves ",567" with buffer "1234", the second ",234,567" with
	/// buffer "1", giving "1,234,567". Strings of three or fewer characters come back unchanged.
	/// </summary>
	public static string GetComma(string number)
	{			
		string retStr = string.Empty;
		string buffer = number;
		while(buffer.Length > 3)
		{
			buffer = buffer.Insert(buffer.Length-3, ",");
			retStr = buffer.Substring(buffer.Length-4) + retStr;
			buffer = buffer.Substring(0, buffer.Length-4);
		}
		retStr = buffer + retStr;
		
		return retStr;
	}

	public static void SetFrameRate(int frame)
	{
		Application.targetFrameRate = frame;
	}

	/// <summary>
	/// Cuts the string at each delimiter. Empty pieces between adjacent delimiters are kept, but a
	/// trailing delimiter adds no empty piece: "a,,b" gives a, empty, b, while "a," gives only a.
	/// An empty source returns an empty list. Each cut resumes one character past the delimiter.
	/// </summary>
	public static List<string> Split(string srcStr, string splitChar)
	{
		List<string> list = new List<string>();
		string remainStr = srcStr;
		while (remainStr.Length > 0)
		{
			int delimiterIdx = remainStr.IndexOf(splitChar);
			if (delimiterIdx >= 0)
			{
				string piece = remainStr.Substring(0, delimiterIdx);
				list.Add(piece);
				remainStr = remainStr.Substring(delimiterIdx + 1);
			}
			else
			{
				if (remainStr.Length > 0)
				{
					list.Add(remainStr);
					remainStr = string.Empty;
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Sets alpha on sprites and textures throughout the subtree; labels are left as they are.
	/// </summary>
	public static void SetAlpha(Transform tr, float alpha)
	{
		if (tr.GetComponent<UISprite>() != null)
		{
			tr.GetComponent<UISprite>().alpha = alpha;
		}
		
		if (tr.GetComponent<UITexture>() != null)
		{
			tr.GetComponent<UITexture>().alpha = alpha;
		}
		
		for (int i = 0; i < tr.childCount; ++i)
		{
			SetAlpha(tr.GetChild(i), alpha);
		}
	}

	/// <summary>
	/// Builds a writable file path per platform; any exception yields an empty string.
	/// </summary>
	public static string PathForDocumentFiles(string filename)
	{
		try
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// iOS: trims the last five characters of persistentDataPath, cuts at the last
				// slash, and appends Documents before the file name.
				string path = Application.persistentDataPath.Substring(0, Application.persistentDataPath.Length - 5);

				path = path.Substring(0, path.LastIndexOf('/'));
				return Path.Combine(Path.Combine(path, "Documents"), filename);
			}
            else if (Application.platform == RuntimePlatform.Android)
            {
                string path = Application.persistentDataPath;

                // Android: uses the parent of persistentDataPath, unless its only slash is the
                // leading one, in which case the path itself is kept.
                if (path.LastIndexOf('/') != 0)
                {
                    path = path.Substring(0, path.LastIndexOf('/'));
                    return Path.Combine(path, filename);
                }
                else
                    return Path.Combine(path, filename);
            }
			else
			{
				// Other platforms put the file in the parent directory of the data folder.
				string path = Application.dataPath;
				path = path.Substring(0, path.LastIndexOf('/'));
				return Path.Combine(path, filename);
			}
		}
		catch
		{
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Clamps cur into min..max; if min exceeds max the result is min.
	/// </summary>
	public static float MinMax(float min, float cur, float max)
	{
		return Math.Max(min, Math.Min(cur, max));
	}
	public static int Random(int min, int max)
	{
		// UnityEngine.Random.Range with ints excludes the upper bound, so max + 1 makes max
		// reachable: Random(1, 3) yields 1, 2 or 3. Mathf.Min keeps the result at most max.
		int ret = UnityEngine.Random.Range(min, max+1);
		ret = Mathf.Min(ret, max);
		return ret;
	}

    /// <summary>
    /// 화면을 하얀색으로 변화시킨다.
    /// </summary>
	public static void FadeOut()
	{
		CommonUi._fadeInOutUi.GetComponent<HtFadeInOut>().FadeOut();
	}

    /// <summary>
    /// 변화 중이던 상태(FadeOut 중이던)를 원상태로 바꿔 놓는다.
    /// </summary>
    public static void FadeCancle()
    {
        CommonUi._fadeInOutUi.GetComponent<HtFadeInOut>().FadeCancle();
    }
	
    /// <summary>
    /// 인자값들은 v4 컷신 인트로에서 설정했던 값들이다. (fadeInStartTime = 1.0f, fadeInDur = 1.0f, fadeDelayTime = 0.0f)
	/// 화면을 검정색으로 전환시키는 함수이다.
    /// </summary>
	public static void FadeIn(int fadeInStartDelayFrameCnt = 1, float fadeInDur = 0.5f, float fadeDelayTime = 0.0f)
	{
		CommonUi._fadeInOutUi.GetComponent<HtFadeInOut>().FadeIn(fadeInStartDelayFrameCnt, fadeInDur, fadeDelayTime);
	}

    /// <summary>
    /// Turns a character trait into a sound name and picks a random variant: "mlv_skill_ready" with
    /// "man_young" becomes "mlv_skill_ready_man_1", then "_ver" plus a number from 1 to the cached
    /// maximum. Unknown traits return an empty string.
    /// </summary>
    public static string ComposeHeroCharacterSoundName(string soundNamePrefix, string heroCharacter)
    {
        string characterSndNameStr = string.Empty;
        switch (heroCharacter)
        {
            case "man_young": { characterSndNameStr = "man_1"; break; }
            case "man_dignity": { characterSndNameStr = "man_2"; break; }
            case "man_calm": { characterSndNameStr = "man_3"; break; }
            case "man_old": { characterSndNameStr = "man_4"; break; }
            case "man_dirty": { characterSndNameStr = "man_5"; break; }
            case "man_dumb": { characterSndNameStr = "man_6"; break; }
            case "woman_energy": { characterSndNameStr = "woman_1"; break; }
            case "woman_calm": { characterSndNameStr = "woman_2"; break; }
            case "woman_sexy": { characterSndNameStr = "woman_3"; break; }
            case "woman_dignity": { characterSndNameStr = "woman_4"; break; }
            case "woman_nomal": { characterSndNameStr = "woman_5"; break; }
            default: { break; };
        }

        if (characterSndNameStr.Length == 0)
            return string.Empty;

        string soundName = string.Format("{0}_{1}", soundNamePrefix, characterSndNameStr);
        // The maximum is found once per sound name: it starts at 2 and rises while _ver3, _ver4
        // and so on exist, stopping at the first missing one. Example: ver3 present and ver4
        // missing gives 3.
        if (!_heroCharSndCntMaxDict.ContainsKey(soundName))
        {
            //파일수가 많아지면 새로운 함수로 얻어야 한다.
            _heroCharSndCntMaxDict[soundName] = 2;
            for (int i = 3; ; ++i)
            {
                if (Pj1._soundMgr._soundFactory.SearchAudioRes(string.Format("{0}_ver{1}", soundName, i), false) != null)
                {
                    _heroCharSndCntMaxDict[soundName] = i;
                }
                else
                {
                    break;
                }
            }
        }

        string resultName = string.Format("{0}_ver{1}", soundName, Random(1, _heroCharSndCntMaxDict[soundName]));
        return resultName;
    }

	/// <summary>
	/// 함수명처럼 소리를 추가하는 용도가 아니라, 소리 목록에 추가해주는 용도이다.
	/// </summary>
    public static void AddCharacterSound(string soundNamePrefix, string character)
    {
        // Registers the chosen variant with the sound manager only for a known trait; because the
        // variant is random, repeated calls may add different variants.
        string soundName = ComposeHeroCharacterSoundName(soundNamePrefix, character);
        if (soundName.Length > 0)
            Pj1._soundMgr.AddSound(soundName, false);
    }

    public static string ComposeSkillUseVoiceSoundName(int heroClass, string heroCharacter)
    {
        string resultStr = null;
        // Knights and archers use the skill-ready prefix; every other class uses the magic-ready
        // prefix.
        if (heroClass == (int)Define.Class.Knite || heroClass == (int)Define.Class.Archer)
        {
            resultStr = ComposeHeroCharacterSoundName("mlv_skill_ready", heroCharacter);
        }
        else
        {
            resultStr = ComposeHeroCharacterSoundName("mlv_magic_ready", heroCharacter);
        }

        return resultStr;
    }

    /// <summary>
    /// Highest _ver number found per composed sound name; filled by ComposeHeroCharacterSoundName
    /// and not cleared in this class.
    /// </summary>
    private static Dictionary<string, int> _heroCharSndCntMaxDict = new Dictionary<string,int>();

    /// <summary>
    /// Appends the codes of item table rows whose step equals step and whose sType is in the list,
    /// then sorts the whole list, including anything already in it, highest first. Column positions
    /// are looked up by name for every row.
    /// </summary>
    public static void GetSpecialtyItemCodes(string step, List<string> specialtyItemSubTypeList, ref List<int> specialtyItemCodeList)
    {
        Table dbt = TableData.GetTable("db_itemBase");
        foreach (KeyValuePair<string, List<string>> kvp in dbt._rows)
        {
            List<string> rowData = kvp.Value;
            string itemStep = rowData[dbt._colNames.IndexOf("step")];
            string itemSubType = rowData[dbt._colNames.IndexOf("sType")];
            if (itemStep == step && specialtyItemSubTypeList.Contains(itemSubType))
            {
                specialtyItemCodeList.Add(Convert.ToInt32(rowData[dbt._colNames.IndexOf("code")]));
            }
        }

        // value가 큰 것부터 나오게 한다.
        specialtyItemCodeList.Sort();
        specialtyItemCodeList.Reverse();
    }

    /// <summary>
    /// Fills previewList up to maxPreviewListCnt by taking turns over the sub-types, skipping "0".
    /// Each turn takes the first code of that sub-type not yet in the list, which is the highest
    /// after GetSpecialtyItemCodes. Returns true when full and false as soon as a sub-type has no
    /// unused item left.
    /// </summary>
    public static bool GetSpecialtyPreviewItemCodes(List<string> specialtyItemSubTypeList, List<int> specialtyItemCodeList, ref List<int> previewList, int maxPreviewListCnt)
    {
        // 표시해야 할 아이템의 개수.
        int previewNeededCnt = maxPreviewListCnt;

        // Guards the endless loop below: if items are still needed but every sub-type is "0", no
        // turn could ever add one.
        if (previewList.Count < previewNeededCnt && !specialtyItemSubTypeList.Exists(s => s != "0"))
            return false;

        for (int i = 0; ; ++i)
        {
            // Wrapping the index cycles through the sub-types for as many rounds as needed. Trace:
            // sub-types A, 0, B with codes 305 (A), 304 (B), 203 (A) and a maximum of 3 add 305,
            // then 304, then 203 on the second round, and return true.
            if (i == specialtyItemSubTypeList.Count)
                i = 0;

            if (previewList.Count == previewNeededCnt)
            {
                break;
            }

            string subType = specialtyItemSubTypeList[i];

            if (subType == "0")
                continue;

            int j = 0;
            for (; j < specialtyItemCodeList.Count; ++j)
            {
                int itemCode = specialtyItemCodeList[j];
                string itemSubType = TableData.GetStr("db_itemBase", itemCode.ToString(), "sType");

                if (itemSubType == subType && !previewList.Contains(itemCode))
                {
                    previewList.Add(itemCode);
                    break;
                }
            }

            // 해당 서브타입의 아이템을 찾지 못하면 빠져나간다.
            if (j == specialtyItemCodeList.Count)
            {
                return false;
            }
        }

        return true;
    }

	/// <summary>
	/// Value that RestorePlayTimeScale applies; SetDefaultPlayTimeScale changes it without applying
	/// it.
	/// </summary>
	private static float _defaultPlayTimeScale = 1.0f;

	public static void SetDefaultPlayTimeScale(float timeScale)
	{
		_defaultPlayTimeScale = timeScale;
	}
    
    public static void SetPlayTimeScale(float timeScale)
    {
        // Applies the requested scale unless the dev play option supplies a positive override,
        // which then wins.
        Time.timeScale = timeScale;

        if (DevPlayOption.GetInstance()._useTimeScale && DevPlayOption.GetInstance()._timeScale > 0.0f)
        {
            Time.timeScale = DevPlayOption.GetInstance()._timeScale;
        }

    }
	
	public static void RestorePlayTimeScale()
	{
		Util.SetPlayTimeScale(_defaultPlayTimeScale);
	}

    public static void ApplicationQuit()
    {
        Application.Quit();
        // Set after requesting the quit so other code can check it; in the editor Application.Quit
        // is ignored.
        _applicationQuit = true;
    }
    public static bool _applicationQuit = false;

    /// <summary>
    /// Crops the texture vertically so it fills the widget without stretching. Example: a square
    /// widget showing a 256 × 512 texture gives ratio 0.5, so uvRect keeps height 0.5 from y 0.5,
    /// the top half. A ratio of 1 or more leaves uvRect as it is.
    /// </summary>
    public static void AdjustUvRectToRegularRatio(UITexture texture)
    {
        float heightWidthRatio = (float)texture.height / (float)texture.width;
        float newWidth = texture.mainTexture.width * heightWidthRatio;
        float height = texture.mainTexture.height;
        float ratio = newWidth / height;
        if (ratio < 1.0f)
        {
            Rect r = texture.uvRect;
            r.height = ratio;
            r.y = 1.0f - ratio;
            texture.uvRect = r;
        }
    }

    /// <summary>
    /// Joins names from the scene root down, giving for example "Root/Main/Objs".
    /// </summary>
    public static string GetGameObjectHierarchyPathName(GameObject go)
    {
        string pathName = go.name;
        if (go.transform.parent != null)
        {
            pathName = string.Format("{0}/{1}", GetGameObjectHierarchyPathName(go.transform.parent.gameObject), go.name);
        }

        return pathName;
    }

    public static void EnableActiveGoAnimator(Transform tr)
    {
        if (tr.GetComponent<Animator>() != null)
            tr.GetComponent<Animator>().enabled = true;

        for (int i = 0; i < tr.childCount; i++)
        {
            EnableActiveGoAnimator(tr.GetChild(i));
        }
    }

    /// <summary>
    /// Only objects that are active themselves have their animator switched off; inactive ones are
    /// skipped but their children are still visited. EnableActiveGoAnimator switches animators back
    /// on regardless of activity.
    /// </summary>
    public static void DisableActiveGoAnimator(Transform tr)
    {
		if (tr.gameObject.activeSelf
		&& tr.GetComponent<Animator>() != null)
            tr.GetComponent<Animator>().enabled = false;

        for (int i = 0; i < tr.childCount; i++)
        {
            DisableActiveGoAnimator(tr.GetChild(i));
        }
    }
	
	/// <summary>
	/// Requests the intro stage through the current stage; _moveToIntro_fromInGame records that
	/// this call was made.
	/// </summary>
	public static void MoveToIntro()
	{
		Pj1._gameMgr._stageMgr._curStage.SetNextStage(BaseStage.Type.Intro, string.Empty);
		_moveToIntro_fromInGame = true;
	}
	public static bool _moveToIntro_fromInGame = false;

	/// <summary>
	/// Adjusts the view for the screen aspect and returns the camera size scale, which stays 1
	/// unless the RegularRatio path rescales cameras.
	/// </summary>
	public static float AdjustOrthographicSize(Camera[] camera, Transform rootTr, bool curValueSet = false)
	{
		float sizeScale = 1.0f;

		float screenWidth = Screen.width;
		float screenHeight = Screen.height;

		ViewAdjustType viewAdjustType = ViewAdjustType.FitToScreen;
		if(BuildConfig._platform == BuildConfig.Platform.iPhone || BuildConfig._platform == BuildConfig.Platform.Unity)
		{
			if (GetIphonePlatform() == "4")
			{
				viewAdjustType = ViewAdjustType.FitToScreen;
			}
		}

		if (viewAdjustType == ViewAdjustType.RegularRatio)
		{
			// 아이폰5는 Uv좌표 조절하지 않는다.
			if (GetIphonePlatform() == "5")
			{
			}
			else
			{
				// 16:9의 비율에 속하지 않으면 크기 조정
				if ((screenWidth / screenHeight) < (16.0f / 9.0f))
				{
					// Screens narrower than 16:9 get a larger orthographic size: 1024 × 768 gives
					// fitHeights 576 and sizeScale 768 / 576 ≈ 1.33. With curValueSet the current
					// size is multiplied; otherwise the scale itself becomes the size.
					float fitHeights = screenWidth * (9.0f / 16.0f);
					sizeScale = screenHeight / fitHeights;

					for (int i = 0; i < camera.Length; ++i)
					{
						if (curValueSet)
						{
							float baseOrthographicSize = camera[i].orthographicSize;
							camera[i].orthographicSize = baseOrthographicSize * sizeScale;
						}
						else
						{
							camera[i].orthographicSize = sizeScale;
						}
					}
				}
			}
		}
		else if (viewAdjustType == ViewAdjustType.FitToScreen)
		{
			float scaleValue = Mathf.Min(screenWidth / 1280.0f, screenHeight / 720.0f);
			// The stored factor is the screen aspect over 16:9: a 1024 × 768 screen gives 1.333 /
			// 1.778 = 0.75, kept in GameData._xScale and applied to the root's x scale; GetScrPos
			// multiplies the same factor into positions.
			scaleValue = (screenWidth / screenHeight) / (16.0f/ 9.0f);
			
			GameData._xScale = scaleValue;
			
			Vector3 retScale = Vector3.one;
			retScale.x = GameData._xScale;
			rootTr.localScale = retScale;
		}
		
		return sizeScale;
	}

	/// <summary>
	/// Sets the material's _Grey property to 1 to grey the portrait, and ResetHeroThumbGray sets it
	/// back to 0; a texture without a material is left alone.
	/// </summary>
	public static void SetHeroThumbGray(UITexture targetTexture)
	{
		if(targetTexture.material == null)
			return;

		targetTexture.material.SetFloat("_Grey", 1f);
	}

	public static void ResetHeroThumbGray(UITexture targetTexture)
	{
		if(targetTexture.material == null)
			return;
		
		targetTexture.material.SetFloat("_Grey", 0f);
	}

	/// <summary>
	/// 초상화 텍스쳐를 uiTexture.material에 만든다.
	/// </summary>
    public static void SetHeroThumb(UITexture uiTexture, uint heroCode, int clothesIndex, bool isPersonCode = false, UIDrawCall.Clipping cliping = UIDrawCall.Clipping.AlphaClip)
	{
		SetHeroThumb(uiTexture, GetHeroThumbSpriteName(heroCode, isPersonCode), clothesIndex, cliping);
	}
		
	/// <summary>
	/// Loads a portrait material onto uiTexture. The existing shader name decides the clipping and
	/// overrides the parameter: AlphaClip and SoftClip prefixes pick those suffixes, any other
	/// shader picks none. clothesIndex 0 reads from HeroThumb/, other values from
	/// HeroThumb_Clothes_N/, and a missing material falls back to thumb001 with the same suffix.
	/// </summary>
	public static void SetHeroThumb(UITexture uiTexture, string heroThumbSpriteName, int clothesIndex, UIDrawCall.Clipping cliping  = UIDrawCall.Clipping.AlphaClip)
	{
        if (uiTexture == null)
            return;

        if (uiTexture.shader != null)
        {
            if (uiTexture.shader.name.StartsWith("AlphaClip"))
            {
				cliping = UIDrawCall.Clipping.AlphaClip;
            }
            else if (uiTexture.shader.name.StartsWith("SoftClip"))
            {
				cliping = UIDrawCall.Clipping.SoftClip;
            }
            else
            {
				cliping = UIDrawCall.Clipping.None;
            }
        }

		string fileExtention = string.Empty;
		if (cliping == UIDrawCall.Clipping.AlphaClip)
		{
			fileExtention = "_AlphaClip";
		}
		else if (cliping == UIDrawCall.Clipping.SoftClip)
		{
			fileExtention = "_SoftClip";
		}

		Material mtrl = null;
        try
        {
            switch (clothesIndex)
            {
                case 0:
                    mtrl = ResourcesBundle.Load(string.Format("HeroThumb/{0}{1}", heroThumbSpriteName, fileExtention), typeof(Material)) as Material;
                    break;
                default:
                    mtrl = ResourcesBundle.Load(string.Format("HeroThumb_Clothes_{0}/{1}{2}", clothesIndex, heroThumbSpriteName, fileExtention), typeof(Material)) as Material;
                    break;
            }
        }
        catch
        {
            // A load that throws leaves uiTexture unchanged.
            return;
        }

		if (mtrl == null)
		{
			mtrl = ResourcesBundle.Load(string.Format("HeroThumb/thumb001{0}", fileExtention), typeof(Material)) as Material;
		}
		uiTexture.material = mtrl;
		// The grey flag is cleared on every assignment, so a reused texture does not keep a greyed
		// look.
		uiTexture.mainTexture = uiTexture.material.GetTexture("_MainTex");
		uiTexture.material.SetFloat("_Grey", 0f);

		if (uiTexture.mainTexture != null)
		{
			AdjustUvRectToRegularRatio(uiTexture);
		}
		else
		{
			UnityEngine.Debug.LogError(string.Format("SetHeroThumb mainTexture is null. {0}", heroThumbSpriteName));
		}
	}
	
	public static void SetHeroPicture(UITexture uiTexture, string name, UIDrawCall.Clipping cliping = UIDrawCall.Clipping.AlphaClip)
	{
		if (uiTexture == null)
			return;
		
		// An empty name destroys the current material instance and clears the texture, leaving the
		// widget blank.
		if (name == string.Empty)
		{
			if (uiTexture.material != null)
			{
				UnityEngine.Object.Destroy(uiTexture.material);
				uiTexture.material = null;
			}
			uiTexture.mainTexture = null;
			return;
		}
		
		if (uiTexture.shader != null)
		{
			if (uiTexture.shader.name.StartsWith("AlphaClip"))
			{
				cliping = UIDrawCall.Clipping.AlphaClip;
			}
			else if (uiTexture.shader.name.StartsWith("SoftClip"))
			{
				cliping = UIDrawCall.Clipping.SoftClip;
			}
			else
			{
				cliping = UIDrawCall.Clipping.None;
			}
		}
		
		string fileExtention = string.Empty;
		if (cliping == UIDrawCall.Clipping.AlphaClip)
		{
			fileExtention = "_AlphaClip";
		}
		else if (cliping == UIDrawCall.Clipping.SoftClip)
		{
			fileExtention = "_SoftClip";
		}
		
		uiTexture.material = ResourcesBundle.Load(string.Format("Hero_Picture/{0}{1}", name, fileExtention), typeof(Material)) as Material;
		uiTexture.mainTexture = uiTexture.material.GetTexture("_MainTex");
	}
	
	public static void SetHeroSkinPicture(UITexture uiTexture, int type, int personCode, UIDrawCall.Clipping cliping)
	{
		// D3 pads the person code to three digits: 7 gives "heropic007".
		string name = String.Format("heropic{0:D3}", personCode);
		SetHeroSkinPicture(uiTexture, type, name, cliping);
	}

	public static void SetHeroSkinPicture(UITexture uiTexture, int type, string name, UIDrawCall.Clipping cliping)
	{
		if (uiTexture == null)
			return;
		
		if (name == string.Empty)
		{
			if (uiTexture.material != null)
			{
				UnityEngine.Object.Destroy(uiTexture.material);
				uiTexture.material = null;
			}
			uiTexture.mainTexture = null;
			return;
		}
		
		if (uiTexture.shader != null)
		{
			if (uiTexture.shader.name.StartsWith("AlphaClip"))
			{
				cliping = UIDrawCall.Clipping.AlphaClip;
			}
			else if (uiTexture.shader.name.StartsWith("SoftClip"))
			{
				cliping = UIDrawCall.Clipping.SoftClip;
			}
			else
			{
				cliping = UIDrawCall.Clipping.None;
			}
		}
		
		string fileExtention = string.Empty;
		if (cliping == UIDrawCall.Clipping.AlphaClip)
		{
			fileExtention = "_AlphaClip";
		}
		else if (cliping == UIDrawCall.Clipping.SoftClip)
		{
			fileExtention = "_SoftClip";
		}
		
		// The folder depends on type: type 2 reads from Hero_Picture_Clothes_2/.
		uiTexture.material = ResourcesBundle.Load(string.Format("Hero_Picture_Clothes_{0}/{1}{2}", type, name, fileExtention), typeof(Material)) as Material;
		uiTexture.mainTexture = uiTexture.material.GetTexture("_MainTex");
	}

	/// <summary>
	/// Random shop pictures use the name as given, with no clipping suffix.
	/// </summary>
	public static void SetRandomShopPicture(UITexture uiTexture, string name)
	{
		if (uiTexture == null)
			return;
		
		if (name == string.Empty)
		{
			if (uiTexture.material != null)
			{
				UnityEngine.Object.Destroy(uiTexture.material);
				uiTexture.material = null;
			}
			uiTexture.mainTexture = null;
			return;
		}
		
		uiTexture.material = ResourcesBundle.Load(string.Format("RandomShop_Picture/{0}", name), typeof(Material)) as Material;
		uiTexture.mainTexture = uiTexture.material.GetTexture("_MainTex");
	}

    public static void SetItemIcon(UITexture uiTexture, string image_code, UIDrawCall.Clipping cliping = UIDrawCall.Clipping.AlphaClip)
    {
        if (uiTexture == null)
            return;


        if (uiTexture.shader != null)
        {
            if (uiTexture.shader.name.StartsWith("AlphaClip"))
            {
                cliping = UIDrawCall.Clipping.AlphaClip;
            }
            else if (uiTexture.shader.name.StartsWith("SoftClip"))
            {
                cliping = UIDrawCall.Clipping.SoftClip;
            }
            else
            {
                cliping = UIDrawCall.Clipping.None;
            }
        }

        string fileExtention = string.Empty;
        if (cliping == UIDrawCall.Clipping.AlphaClip)
        {
            fileExtention = "_AlphaClip";
        }
        else if (cliping == UIDrawCall.Clipping.SoftClip)
        {
            fileExtention = "_SoftClip";
        }

        // A missing material sets material to null but leaves mainTexture as it was.
        uiTexture.material = ResourcesBundle.Load(string.Format("Item/{0}{1}", image_code, fileExtention), typeof(Material)) as Material;
        if (uiTexture.material != null)
            uiTexture.mainTexture = uiTexture.material.GetTexture("_MainTex");
    }

    public static void SetSkillIcon(UITexture uiTexture, string code)
    {
        if (uiTexture == null)
            return;

        // Null, "0" and empty codes all mean no skill and clear the icon.
        if (code == null || code == "0" || code == string.Empty)
        {
            ClearSkillIcon(uiTexture);
        }
        else
        {
            uiTexture.material = ResourcesBundle.Load(string.Format("SkillIcon/{0}", code), typeof(Material)) as Material;
            if (uiTexture.material != null)
                uiTexture.mainTexture = uiTexture.material.GetTexture("_MainTex");
        }
    }

    public static void ClearSkillIcon(UITexture uiTexture)
    {
        if (uiTexture == null)
            return;

        uiTexture.material = null;
        uiTexture.mainTexture = null;
    }

    public static string GetIphonePlatform()
    {
		// Matches exact pixel sizes in the current orientation only, so a 640 × 960 portrait
		// screen returns an empty string.
		if(Screen.width == 960 && Screen.height == 640)
		{
			return "4";
		}
		else if(Screen.width == 1136 && Screen.height == 640)
		{
			return "5";
		}
		else if(Screen.width == 1334 && Screen.height == 750)
		{
			return "6";
		}
		else if(Screen.width == 1920 && Screen.height == 1080)
		{
			return "6+";
		}

        return string.Empty;
    }

	public static string GetIPadPlatform()
	{
		if(Screen.width == 1024 && Screen.height == 768)
		{
			return "Ipad";
		}
		
		return string.Empty;
	}

    /// <summary>
    /// DEV config and QA builds get their own servers before any region check; otherwise the MCC
    /// region picks Asia for KR, CN, JP, HK, MO, SG, PH and IN, and Global for everything else.
    /// </summary>
    public static Server GetCurrentServer()
    {
        if (BuildConfig._config == BuildConfig.Config.DEV)
            return Server.DEV;
        else if(BuildConfig._isQA)
            return Server.QA;

		string serverMcc = OptionConfig.GetServerMCC();
		switch (serverMcc)
		{
		case "KR":	return Server.Asia;
		case "CN":	return Server.Asia;
		case "JP":	return Server.Asia;
		case "US":	return Server.Global;
		case "HK":
		case "MO":
		case "SG":
		case "PH":
		case "IN":	return Server.Asia;
		case "SE":
		case "IT":
		case "CA":
		case "AU":
		case "NZ":
		case "TR":
		case "AE":
		case "KW":
		case "NL":
		case "SA":	return Server.Global;
		default:		return Server.Global;
		}
    }

    /// <summary>
    /// Maps a server name to the MCC code used for it: Global gives SE and Asia gives HK, and
    /// unknown names give an empty string.
    /// </summary>
    public static string GetServerMCC(string serverName)
    {
        switch (serverName)
        {
		case "Korea":	return "KR";
		case "China":	return "CN";
		case "Japan":	return "JP";
		case "Global":	return "SE";
		case "Asia":	return "HK";
		default:		return string.Empty;
		}
    }

	/// <summary>
	/// 퍼스트트랙. 결제할 때 필요한 정보 보냄.
	/// </summary>
	public static void Partytrack_sendPayment(string pid)
	{
	}

	/// <summary>
	/// 퍼스트트랙. 결제할 때 필요한 정보 보냄.
	/// </summary>
	public static void IGAW_sendPayment(string pid)
	{
		// Reports a purchase to the AdBrix plugin on Android or iPhone only, sending the product
		// name HtPID resolves from pid; a null or empty pid sends nothing.
		if(pid != null && pid.Length > 0)
		{
			if(BuildConfig._platform == BuildConfig.Platform.Android)
				IgaworksUnityPluginAOS.Adbrix.buy(HtPID.GetNameFromPID(pid).ToString());
			else if(BuildConfig._platform == BuildConfig.Platform.iPhone)
				AdBrixPluginIOS.Buy(HtPID.GetNameFromPID(pid).ToString());
		}
	}

	public static void MsgBox(string msg, BasicMsgBox.ResultHandler resultHandler = null, MsgBoxBtnType msgBoxBtnType = MsgBoxBtnType.OK)
	{
		// The button type chooses the message code: OK 901, Cancel_Purchase 903, OK_Mailbox 904.
		int msgCode = 901;
		switch(msgBoxBtnType)
		{
		case MsgBoxBtnType.OK:
			msgCode = 901;
			break;
		case MsgBoxBtnType.Cancel_Purchase:
			msgCode = 903;
			break;
		case MsgBoxBtnType.OK_Mailbox:
			msgCode = 904;
			break;
		}

		// 스트링 아이디 대체 정보로 스트링 버퍼를 사용한다. \n을 넣으면 줄을 바꿀 수 있다.
		string[] strings = new string[1];
		strings[0] = msg;
		
        CommonUi._basicMsgBox.Activate(resultHandler, msgCode, strings);
	}

	/// <summary>
	/// Only ASCII A to Z after upper-casing counts, so digits and accented letters return false.
	/// </summary>
	public static bool IsAlphabet(char c)
	{
		c = char.ToUpper(c);
		if ('A' <= c && c <= 'Z')
			return true;

		return false;
	}
}
