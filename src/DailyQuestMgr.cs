/*
 * Tracks the player's daily quests (one Thessia quest plus one quest per NPC type) and plays a
 * floating progress effect whenever a tracked sub-quest advances. Server data comes in through the
 * Reflash methods. They store state, expiry and prize fields and rebuild each quest's dictionary
 * of sub-quest code to counts, reading each entry's type code from the db_dailyQuest table.
 * SuccessQuest turns a server response name into a quest type code, advances matching counters of
 * in-progress quests, queues an effect per step and marks a quest COMPLETE once every counter
 * reaches its target. Update releases one queued effect per half second and destroys finished
 * ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class DailyQuestMgr
{
	// Quest codes of the picture shop: 303 gacha heroes, 302 and 304 the higher and lower grade gets (see Protocol/StageMapClearPrize).
	public static class QUESTYPE { public const int PIC_DRAW = 303, PIC_EPIC = 302, PIC_GET = 304; }
	/// <summary>
	/// Server state values are cast straight into this enum, so the numeric order NONE=0 through
	/// PRIZEACQUIRED=5 must match what the server sends. Only PROGRESS quests advance in
	/// SuccessQuest, and that method is the one place here that sets COMPLETE locally.
	/// </summary>
	public enum DAILYQUESTSTATE
	{
		NONE = 0,
		READY,
		PROGRESS,
		GIVEUP,
		COMPLETE,
		PRIZEACQUIRED
	};

	/// <summary>
	/// Progress of one sub-quest: _quest_type_code is the code SuccessQuest matches against, and
	/// the quest step is done when _current_count equals _complete_count.
	/// </summary>
	public class DailyQuestCompleteData
	{
		public int _quest_type_code;
		public int _complete_count;
		public int _current_count;
	}

	/// <summary>
	/// State of the single Thessia quest; unlike NpcQuest it also carries a level.
	/// </summary>
	public class ThessiaQuest
	{
		public int _level;
		public DAILYQUESTSTATE _state;
		public int _expired_date;
		public int _prizeType;
		public int _prizeParam;
		public int _prizeParam2;
		public Dictionary<int, DailyQuestCompleteData> _questData = new Dictionary<int, DailyQuestCompleteData>();	//<퀘스트코드, 데이타>

		public void Clear()
		{
			_level = 0;
			_state = DAILYQUESTSTATE.NONE;
			_expired_date = 0;
			_prizeType = 0;
			_prizeParam = 0;
			_prizeParam2 = 0;
			_questData.Clear();
		}
	}

	/// <summary>
	/// State of one NPC's quest, stored per NPC type in _npcQuestList.
	/// </summary>
	public class NpcQuest
	{
		public DAILYQUESTSTATE _state;
		public int _expired_date;
		public int _prizeType;
		public int _prizeParam;
		public int _prizeParam2;
		public Dictionary<int, DailyQuestCompleteData> _questData = new Dictionary<int, DailyQuestCompleteData>();	//<퀘스트코드, 데이타>

		public void Clear()
		{
			_state = DAILYQUESTSTATE.NONE;
			_expired_date = 0;
			_prizeType = 0;
			_prizeParam = 0;
			_prizeParam2 = 0;
			_questData.Clear();
		}
	}
	
	//성공 이펙트 UI
	public GameObject _successQuestTitle;
	/// <summary>
	/// Effect wrappers built by SuccessQuest, kept inactive here until Update starts them one at a
	/// time in insertion order.
	/// </summary>
	private List<GameObject> _successQuestQueue = new List<GameObject>();			//이펙트큐 데이타
	private Dictionary<float, GameObject> _successQuestPlay = new Dictionary<float, GameObject>();				//float-Time Object-효과물
	private float _successPlayTerm = 0.5f;											//재생 텀 시간 0.5초
	/// <summary>
	/// Countdown until the next queued effect may start; zero means the next one can start on the
	/// following Update.
	/// </summary>
	private float _successPlayTime;

	//Thessia Quest
	private ThessiaQuest _thessiaQuest = new ThessiaQuest();
	private DailyQuestUi _dailyQuestUi;

	//NPC Quest
	private Dictionary<int, NpcQuest> _npcQuestList = new Dictionary<int, NpcQuest>();							//NPC 퀘스트 List<NPCType, Quest>

	//====================================================================
	//	외부 함수
	//====================================================================
	#region Extern Function

	//겟, 셋 함수
	public DailyQuestUi GetDailyQuestUi() { return _dailyQuestUi; }
	public ThessiaQuest GetThessiaQuest() { return _thessiaQuest; }
	/// <summary>
	/// Returns null for an NPC type with no stored quest, so callers must check before reading
	/// fields.
	/// </summary>
	public NpcQuest GetNPCQuest(int npc)
	{
		if (!_npcQuestList.ContainsKey(npc)) return null;
		return _npcQuestList[npc];
	}

	//init, uninit
	public void Init()
	{
		// The loaded prefab is what SuccessQuest clones for every progress effect, so Init must
		// run before any quest can advance.
		_successQuestTitle = ResourcesBundle.Load("UiPage/Quiest_Progress_Text") as GameObject;
	}
	/// <summary>
	/// Tears down the UI first, then drops all sub-quest data and every NPC entry; Thessia state
	/// fields other than its sub-quests are left as they were.
	/// </summary>
	public void Uninit()
	{
		UninitQuestUi();

		_thessiaQuest._questData.Clear();
		foreach (KeyValuePair<int, NpcQuest> npcData in _npcQuestList)
		{
			npcData.Value._questData.Clear();
		}
		_npcQuestList.Clear();
	}

	//클리어 함수
	public void ClearThessiaQuest()
	{
		// ThessiaQuest.Clear resets level, state, expiry, prize fields and sub-quest entries
		// together.
		_thessiaQuest.Clear();
		_thessiaQuest._questData.Clear();
	}
	/// <summary>
	/// Resets each NPC quest before emptying the list, so any caller still holding an NpcQuest
	/// reference sees blank data.
	/// </summary>
	public void ClearNpcQuest()
	{
		foreach (KeyValuePair<int, NpcQuest> npcData in _npcQuestList)
		{
			npcData.Value.Clear();
			npcData.Value._questData.Clear();
		}
		_npcQuestList.Clear();
	}
	public void ClearQuest()
	{
		ClearThessiaQuest();
		ClearNpcQuest();
	}	

	//프로토콜 함수
	public void SendQuestInfo()
	{
		Pj1.RequestWww("quest_info", Protocol.QuestInfo.MakeInput(), true);
	}
	/// <summary>
	/// Sends the info request only when Util.GetRemainingTimeSimple returns null for the stored
	/// expiry value, and reports through the return value whether a request went out.
	/// </summary>
	public bool SendThessiaTimeRetryQuestInfo()
	{
		//age 로컬 시간 체크
		if (Util.GetRemainingTimeSimple(GetThessiaQuest()._expired_date.ToString()) != null) return false;

		Pj1.RequestWww("quest_info", Protocol.QuestInfo.MakeInput(), true);

		return true;
	}
	/// <summary>
	/// Same check as the Thessia version but on one NPC's expiry; an unknown NPC type returns false
	/// without sending.
	/// </summary>
	public bool SendNPCTimeRetryQuestInfo(int npc)
	{
		NpcQuest data = GetNPCQuest(npc);
		if (data == null) return false;

		//age 로컬 시간 체크
		if (Util.GetRemainingTimeSimple(data._expired_date.ToString()) != null) return false;

		Pj1.RequestWww("quest_info", Protocol.QuestInfo.MakeInput(), true);

		return true;
	}
	/// <summary>
	/// Sends unconditionally, with no expiry check, and always returns true.
	/// </summary>
	public bool SendNpcRetryQuestInfo()
	{
		Pj1.RequestWww("quest_info", Protocol.QuestInfo.MakeInput(), true);

		return true;
	}

	/// <summary>
	/// The request carries every sub-quest code (the dictionary keys) in the dictionary's
	/// enumeration order; with no entries an empty array is sent.
	/// </summary>
	public void SendThessiaQuestAccept()
	{
		//protocol 노드 생성
		int[] input_quests = new int[_thessiaQuest._questData.Count];
		int index = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
		{
			input_quests[index] = data.Key;
			index++;
		}
		Pj1.RequestWww("quest_thessia_accept", Protocol.QuestThessiaAccept.MakeInput(input_quests), true);
	}
	/// <summary>
	/// Builds the same code array as the accept request, only sent to the give-up endpoint.
	/// </summary>
	public void SendThessiaQuestGiveUp()
	{
		int[] input_quests = new int[_thessiaQuest._questData.Count];
		int index = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
		{
			input_quests[index] = data.Key;
			index++;
		}
		Pj1.RequestWww("quest_thessia_giveup", Protocol.QuestThessiaGiveUp.MakeInput(input_quests), true);
	}
	/// <summary>
	/// Builds the same code array again for the prize endpoint.
	/// </summary>
	public void SendThessiaQuestPrize()
	{
		int[] input_quests = new int[_thessiaQuest._questData.Count];
		int index = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
		{
			input_quests[index] = data.Key;
			index++;
		}
		Pj1.RequestWww("quest_thessia_prize", Protocol.QuestThessiaPrize.MakeInput(input_quests), true);
	}

	/// <summary>
	/// An NPC type with no stored quest sends nothing; otherwise the NPC type and its sub-quest
	/// codes go out together.
	/// </summary>
	public void SendNPCQuestAccept(int npcType)
	{
		if (!_npcQuestList.ContainsKey(npcType)) return;

		int[] input_quests = new int[_npcQuestList[npcType]._questData.Count];
		int index = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npcType]._questData)
		{
			input_quests[index] = data.Key;
			index++;
		}
		Pj1.RequestWww("quest_npc_accept", Protocol.QuestNpcAccept.MakeInput(npcType, input_quests), true);
	}
	public void SendNPCQuestGiveUp(int npcType)
	{
		if (!_npcQuestList.ContainsKey(npcType)) return;

		int[] input_quests = new int[_npcQuestList[npcType]._questData.Count];
		int index = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npcType]._questData)
		{
			input_quests[index] = data.Key;
			index++;
		}
		Pj1.RequestWww("quest_npc_giveup", Protocol.QuestNpcGiveUp.MakeInput(npcType, input_quests), true);
	}
	public void SendNPCQuestPrize(int npcType)
	{
		if (!_npcQuestList.ContainsKey(npcType)) return;

		int[] input_quests = new int[_npcQuestList[npcType]._questData.Count];
		int index = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npcType]._questData)
		{
			input_quests[index] = data.Key;
			index++;
		}
		Pj1.RequestWww("quest_npc_prize", Protocol.QuestNpcPrize.MakeInput(npcType, input_quests), true);
	}

	//값 넣어주는 함수 / Reflash는 뒷단에서 대입. 일반 Set계역 함수는 UI동작까지 체크함
	public void ReflashThessiaQuestState(int level, int state, int expired_date, int prizeType, int prizeParam, int prizeParam2)
	{
		// Only the header fields are overwritten; existing sub-quest entries stay until
		// ReflashThessiaQuestData replaces them one code at a time.
		_thessiaQuest._level = level;
		_thessiaQuest._state = (DAILYQUESTSTATE)state;
		_thessiaQuest._expired_date = expired_date;
		_thessiaQuest._prizeType = prizeType;
		_thessiaQuest._prizeParam = prizeParam;
		_thessiaQuest._prizeParam2 = prizeParam2;
	}
	/// <summary>
	/// Assumes InitQuestUi has run; with no UI object this call throws.
	/// </summary>
	public void ReflashThessiaQuestUi()
	{
		_dailyQuestUi.ReflashThessiaQuestInfo();
	}
	/// <summary>
	/// Replaces any entry with the same code, so a repeated code keeps only the latest counts and
	/// the entry moves to the end of enumeration order.
	/// </summary>
	public void ReflashThessiaQuestData(int code, int curCount, int comCount)
	{
		//데이타 넣기 - 키가 중복될 경우 새 값으로 교체
		if (_thessiaQuest._questData.ContainsKey(code)) _thessiaQuest._questData.Remove(code);

		DailyQuestCompleteData tmp = new DailyQuestCompleteData();
		tmp._current_count = curCount;
		tmp._complete_count = comCount;
		// The type code comes from the table's type column for this sub-quest code; a non-numeric
		// cell makes Convert.ToInt32 throw and no entry is added.
		tmp._quest_type_code = System.Convert.ToInt32(TableData.GetStr("db_dailyQuest", code.ToString(), "type"));
		_thessiaQuest._questData.Add(code, tmp);
	}

	/// <summary>
	/// Always builds a fresh NpcQuest, carrying over any existing sub-quest entries so a state
	/// refresh does not lose progress.
	/// </summary>
	public void ReflashNPCQuestState(int npcType, int state, int expired_date, int prizeType, int prizeParam, int prizeParam2)
	{
		NpcQuest tmpNpcQuest = new NpcQuest();
		tmpNpcQuest._state = (DAILYQUESTSTATE)state;
		tmpNpcQuest._expired_date = expired_date;
		tmpNpcQuest._prizeType = prizeType;
		tmpNpcQuest._prizeParam = prizeParam;
		tmpNpcQuest._prizeParam2 = prizeParam2;

		//현재 있으면 기존 데이타 카피
		if (_npcQuestList.ContainsKey(npcType))
		{
			//기존 세부 퀘스트 정보 카피
			foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npcType]._questData)
			{
				// The same DailyQuestCompleteData objects are moved over, so clearing the old
				// dictionary below does not affect them.
				tmpNpcQuest._questData.Add(data.Key, data.Value);
			}
			//제거 하고 새로 넣음
			_npcQuestList[npcType]._questData.Clear();
			_npcQuestList.Remove(npcType);
		}
		// The NPC entry has to exist before ReflashNPCQuestData can add sub-quests, so state must
		// be refreshed before data for a new NPC type.
		_npcQuestList.Add(npcType, tmpNpcQuest);
	}
	public void ReflashNPCQuestUi()
	{
		_dailyQuestUi.ReflashNpcQuestInfo();
	}
	/// <summary>
	/// Sub-quests for an NPC type that has no state entry yet are dropped silently.
	/// </summary>
	public void ReflashNPCQuestData(int npcType, int code, int curCount, int comCount)
	{
		if (!_npcQuestList.ContainsKey(npcType)) return;

		//데이타 넣기
		if (_npcQuestList[npcType]._questData.ContainsKey(code)) _npcQuestList[npcType]._questData.Remove(code);

		DailyQuestCompleteData tmp = new DailyQuestCompleteData();
		tmp._current_count = curCount;
		tmp._complete_count = comCount;
		tmp._quest_type_code = System.Convert.ToInt32(TableData.GetStr("db_dailyQuest", code.ToString(), "type"));
		_npcQuestList[npcType]._questData.Add(code, tmp);
	}

	//퀘스트 성공 조건 체크
	public void SuccessQuest(string type, XmlDocument outputDoc)
	{
		// Each server response name maps to one quest type code; names not listed here advance
		// nothing.
		switch (type)
		{
			case "pvp_battle_start_output":
				SuccessQuest(10201); //배틀 1회 이상 참여
				break;
			case "pic_consume_output":
				SuccessQuest(203); //영웅 파견 회수
				break;
			case "dispatch_complete_output":
				SuccessQuest(10301); //파견 임무 완료
				break;
			case "pvp_battle_end_output":
			{
				// PVP 배틀 결과 처리 전문에서 퀘스트 체크
				string strResult = string.Empty;

				// Requires a result element whose first child is a text node; a win additionally
				// requires node_battle_end/battle_result/result to exist, since InnerText is read
				// on it directly.
				XmlNode topNode = outputDoc.DocumentElement;
				XmlNode resultNode = topNode["result"];
				Util.Assert(resultNode != null, string.Empty);
				strResult = resultNode.FirstChild.Value;
				if (strResult == "success")
				{
					// Both PVP and node battle endings read the same path but feed different quest
					// codes (10202 versus 10002).
					XmlNode nodeBattleEnd = topNode.SelectSingleNode("node_battle_end/battle_result/result");
					if (nodeBattleEnd.InnerText == "win")
					{
						SuccessQuest(10202); //1승 하기
					}
				}
			}
			break;

			case "node_battle_end_output":
			{
				// 전투 결과 처리 전문에서 퀘스트 체크(노드 버전)
				string strResult = string.Empty;

				XmlNode topNode = outputDoc.DocumentElement;
				XmlNode resultNode = topNode["result"];
				Util.Assert(resultNode != null, string.Empty);
				strResult = resultNode.FirstChild.Value;
				if (strResult == "success")
				{
					XmlNode nodeBattleEnd = topNode.SelectSingleNode("node_battle_end/battle_result/result");
					if (nodeBattleEnd.InnerText == "win")
					{
						SuccessQuest(10002); //1승 하기
					}
				}
			}
			break;

			case "item_gamble_output":
				SuccessQuest(106); //골드 주머니 개수
				break;

			case "heropic2_buy_output":
				SuccessQuest(303); //루비 가챠 영웅 개수
				break;

			case "dailydungeon_cherry_acquire_output":			//데일리 던전 획득 퀘스트
				SuccessQuest(10101);
				break;

			case "quest_npc_prize_output":			//NPC 퀘스트 성공
				SuccessQuest(501);
				break;

			case "map_clear_output":			//영웅 획득 처리
			{
				XmlNode topNode = outputDoc.DocumentElement;
				// One SuccessQuest(301) call per pic element, so a clear that yields three heroes
				// can advance a matching counter up to three times.
				XmlNodeList heroList = topNode.SelectNodes("./heropic/pic");

				for (int i = 0; i < heroList.Count; ++i)
				{
					SuccessQuest(301); //영웅 더 얻기
				}
			}
			break;
		}
	}
	/// <summary>
	/// For each in-progress quest, advances at most one matching sub-quest per call: the first in
	/// enumeration order whose count is still below its target. Later entries with the same type
	/// code move only on later calls.
	/// </summary>
	public void SuccessQuest(int questCode)
	{
		//테시아 퀘스트
		if(_thessiaQuest._state == DAILYQUESTSTATE.PROGRESS)
		{
			// The dictionary is changed inside this loop, so the break after the change is
			// required; continuing the enumeration afterwards would throw.
			foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
			{
				if (data.Value._quest_type_code == questCode)
				{
					// Entries already at their target are skipped, so further events never push a
					// counter past _complete_count.
					if (data.Value._current_count < data.Value._complete_count)
					{
						//성공 처리
						DailyQuestCompleteData tmp = data.Value;
						// tmp refers to the stored object, so this increment already changes the
						// entry held in the dictionary.
						tmp._current_count++;

						//성공이펙트처리
						GameObject successEffect = Util.CreateGameObject(_successQuestTitle);
						Transform etNui = successEffect.transform;
						string strValue = string.Empty;
						// The table's com_string is used as a format string with the target count
						// as {0}. A (current/target) suffix follows, e.g. target 3 after the
						// second step shows " (2/3)". Once the target is reached the suffix
						// becomes " (Complete)" and the completion sound plays instead.
						if (TableData.GetStr("db_dailyQuest", data.Key.ToString(), "com_string") != string.Empty)
							strValue = string.Format(TableData.GetStr("db_dailyQuest", data.Key.ToString(), "com_string"), data.Value._complete_count);
						if (data.Value._current_count < data.Value._complete_count)	//스트링 포멧
							strValue = string.Format("{0} ({1}/{2})", strValue, data.Value._current_count, data.Value._complete_count);
						else
						{
							Pj1._soundMgr.AddSound("sfx_quest_complete", false);
							strValue = string.Format("{0} (Complete)", strValue);
						}
						successEffect.transform.FindChild("Label").GetComponent<UILabel>().text = strValue;


						GameObject puTrans = new GameObject("successTitle");
						Transform pPuTrans = puTrans.transform;
						// The wrapper sits at the origin of the main UI buffer with unit scale,
						// and the effect is attached under it so the whole group can later be
						// moved up as one.
						pPuTrans.parent = Util.GetUIMainBuffer().transform;		//버퍼에 들어감
						pPuTrans.localPosition = Vector3.zero;
						pPuTrans.localScale = Vector3.one;
						//붙이기
						etNui.parent = pPuTrans;
						etNui.localScale = Vector3.one;

						// Kept inactive so it stays hidden until Update takes it from the queue.
						puTrans.SetActive(false);
						UiUtil.SetUiLayer(pPuTrans, HWUI_LAYER.POPUP);		//팝업 레이어로 맞춤
						_successQuestQueue.Add(puTrans);

						//처리 데이타 변경
						_thessiaQuest._questData.Remove(data.Key);
						// The entry is removed and re-added under the same key, which moves it to
						// the end of the enumeration order used by the index getters.
						_thessiaQuest._questData.Add(data.Key, tmp);
						
						//중복 관련
						break;
					}
				}
			}

			//모든 퀘스트가 성공했는지 체크!!
			bool bComplete = true;
			// Every entry must have current equal to complete; with no entries at all the check
			// passes and the quest becomes COMPLETE.
			foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
			{
				if (data.Value._current_count != data.Value._complete_count)
					bComplete = false;
			}
			if (bComplete)
				_thessiaQuest._state = DAILYQUESTSTATE.COMPLETE;
		}


		//NPC 퀘스트
		Dictionary<int, NpcQuest> addCompleteList = new Dictionary<int, NpcQuest>();			//완료 SET용 리스트(문자열 Set)
		// Completed NPC quests are collected in addCompleteList and swapped in after this loop,
		// because replacing entries of _npcQuestList while enumerating it would throw.
		foreach (KeyValuePair<int, NpcQuest> npcData in _npcQuestList)
		{
			//체크
			if(npcData.Value._state == DAILYQUESTSTATE.PROGRESS)
			{
				// Same per-call rule as the Thessia loop: one matching entry advances, then the
				// loop breaks because the dictionary was modified.
				foreach (KeyValuePair<int, DailyQuestCompleteData> data in npcData.Value._questData)
				{
					if (data.Value._quest_type_code == questCode)
					{
						if (data.Value._current_count < data.Value._complete_count)
						{
							//성공 처리
							DailyQuestCompleteData tmp = data.Value;
							tmp._current_count++;

							//성공이펙트처리
							GameObject successEffect = Util.CreateGameObject(_successQuestTitle);
							Transform etNui = successEffect.transform;
							string strValue = string.Empty;
							if (TableData.GetStr("db_dailyQuest", data.Key.ToString(), "com_string") != string.Empty)
								strValue = string.Format(TableData.GetStr("db_dailyQuest", data.Key.ToString(), "com_string"), data.Value._complete_count);
							if (data.Value._current_count < data.Value._complete_count)	//스트링 포멧
								strValue = string.Format("{0} ({1}/{2})", strValue, data.Value._current_count, data.Value._complete_count);
							else
							{
								Pj1._soundMgr.AddSound("sfx_quest_complete", false);
								strValue = string.Format("{0} (Complete)", strValue);
							}
							successEffect.transform.FindChild("Label").GetComponent<UILabel>().text = strValue;


							GameObject puTrans = new GameObject("successTitle");
							Transform pPuTrans = puTrans.transform;
							pPuTrans.parent = Util.GetUIMainBuffer().transform;		//버퍼에 들어감
							pPuTrans.localPosition = Vector3.zero;
							pPuTrans.localScale = Vector3.one;
							//붙이기
							etNui.parent = pPuTrans;
							etNui.localScale = Vector3.one;

							puTrans.SetActive(false);
							UiUtil.SetUiLayer(pPuTrans, HWUI_LAYER.POPUP);		//팝업 레이어로 맞춤
							// Effects from NPC and Thessia quests share the same queue, so one
							// event that advances both produces two effects shown half a second
							// apart.
							_successQuestQueue.Add(puTrans);

							//처리 데이타 변경
							npcData.Value._questData.Remove(data.Key);
							npcData.Value._questData.Add(data.Key, tmp);

							//중복 관련
							break;
						}
					}
				}
				
				//모든 퀘스트가 성공했는지 체크!!
				bool bComplete = true;
				// As for Thessia, an NPC quest in progress with no sub-quests counts as complete.
				foreach (KeyValuePair<int, DailyQuestCompleteData> data in npcData.Value._questData)
				{
					if (data.Value._current_count != data.Value._complete_count)
						bComplete = false;
				}
				if (bComplete)
				{
					// A replacement object with COMPLETE state is built instead of setting the
					// state in place; the sub-quest objects are carried over unchanged.
					NpcQuest tmp = new NpcQuest();
					tmp._state = DAILYQUESTSTATE.COMPLETE;
					tmp._expired_date = npcData.Value._expired_date;
					tmp._prizeType = npcData.Value._prizeType;
					tmp._prizeParam = npcData.Value._prizeParam;
					tmp._prizeParam2 = npcData.Value._prizeParam2;
					foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npcData.Key]._questData)
					{
						tmp._questData.Add(data.Key, data.Value);
					}
					addCompleteList.Add(npcData.Key, tmp);
				}
			}
		}
		// The old entry's dictionary is cleared only after its contents were copied into the
		// replacement, so no progress is lost.
		foreach (KeyValuePair<int, NpcQuest> addData in addCompleteList)
		{
			//NPC 데이타 갱신
			_npcQuestList[addData.Key]._questData.Clear();
			_npcQuestList.Remove(addData.Key);
			_npcQuestList.Add(addData.Key, addData.Value);
		}
	}

	//Thessia Quest UI 문자열 전달
	public string GetThessiaSpeechStr()
	{
		// Uses the first sub-quest in enumeration order; this expects at least one entry to be
		// stored.
		Dictionary<int, DailyQuestCompleteData>.Enumerator first = _thessiaQuest._questData.GetEnumerator();
		first.MoveNext();
		return TableData.GetStr("db_dailyQuest", first.Current.Key.ToString(), "speech");
	}
	public string GetThessiaTitleStr()
	{
		Dictionary<int, DailyQuestCompleteData>.Enumerator first = _thessiaQuest._questData.GetEnumerator();
		first.MoveNext();
		return TableData.GetStr("db_dailyQuest", first.Current.Key.ToString(), "title");
	}
	public int GetThessiaQuestCount()
	{
		return _thessiaQuest._questData.Count;
	}
	public string GetThessiaQuestCompleteStr(int index)
	{
		// A count at or below index returns empty; a negative index never matches in the loop and
		// also falls through to empty.
		if (_thessiaQuest._questData.Count <= index) return string.Empty;

		int i=0;
		// Positions follow the dictionary's enumeration order, which SuccessQuest changes by
		// re-adding updated entries.
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
		{
			if (i == index)
				return TableData.GetStr("db_dailyQuest", data.Key.ToString(), "com_string");
			i++;
			}
		return string.Empty;
	}
	public DailyQuestCompleteData GetThessiaQuestCompleteData(int index)
	{
		if (_thessiaQuest._questData.Count <= index) return null;

		int i = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
		{
			if (i == index)
				return data.Value;
			i++;
		}
		return null;
	}
	public string GetThessiaQuestLinkPage(int index)
	{
		if (_thessiaQuest._questData.Count <= index) return string.Empty;

		int i = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
		{
			if (i == index)
				return TableData.GetStr("db_dailyQuest", data.Key.ToString(), "linkpage");
			i++;
		}
		return string.Empty;
	}
	public int GetThessiaQuestLinkTab(int index)
	{
		// -1 means no tab, both for an out-of-range index and for an empty linktab cell.
		if (_thessiaQuest._questData.Count <= index) return -1;

		int i = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _thessiaQuest._questData)
		{
			if (i == index)
			{
				//값 없으면 무시
				string linkpage = TableData.GetStr("db_dailyQuest", data.Key.ToString(), "linktab");
				// An empty cell returns -1 before conversion; any other non-numeric text would
				// make Convert.ToInt32 throw.
				if (linkpage == string.Empty || linkpage == string.Empty)
					return -1;

				return System.Convert.ToInt32(linkpage);
			}
			i++;
		}
		return -1;
	}

	//NPC Quest UI 메서드
	public string GetNPCSpeechStr(int npc)
	{
		if (!_npcQuestList.ContainsKey(npc)) return string.Empty;

		Dictionary<int, DailyQuestCompleteData>.Enumerator first = _npcQuestList[npc]._questData.GetEnumerator();
		first.MoveNext();
		return TableData.GetStr("db_dailyQuest", first.Current.Key.ToString(), "speech");
	}
	public string GetNPCTitleStr(int npc)
	{
		if (!_npcQuestList.ContainsKey(npc)) return string.Empty;

		Dictionary<int, DailyQuestCompleteData>.Enumerator first = _npcQuestList[npc]._questData.GetEnumerator();
		first.MoveNext();
		return TableData.GetStr("db_dailyQuest", first.Current.Key.ToString(), "title");
	}
	public string GetNPCQuestTime(int npc)
	{
		if (!_npcQuestList.ContainsKey(npc)) return string.Empty;
		return _npcQuestList[npc]._expired_date.ToString();
	}
	public int GetNPCQuestCount(int npc)
	{
		// -1 separates an unknown NPC type from a known NPC with zero sub-quests.
		if (!_npcQuestList.ContainsKey(npc)) return -1;
		return _npcQuestList[npc]._questData.Count;
	}
	public string GetNPCQuestCompleteStr(int npc, int index)
	{
		if (!_npcQuestList.ContainsKey(npc)) return string.Empty;
		if (_npcQuestList[npc]._questData.Count <= index) return string.Empty;

		int i = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npc]._questData)
		{
			if (i == index)
				return TableData.GetStr("db_dailyQuest", data.Key.ToString(), "com_string");
			i++;
		}
		return string.Empty;
	}
	public DailyQuestCompleteData GetNPCQueatCompleteData(int npc, int index)
	{
		if (!_npcQuestList.ContainsKey(npc)) return null;
		if (_npcQuestList[npc]._questData.Count <= index) return null;

		int i = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npc]._questData)
		{
			if (i == index)
				return data.Value;
			i++;
		}
		return null;
	}
	public string GetNPCQuestLinkPage(int npc, int index)
	{
		if (!_npcQuestList.ContainsKey(npc)) return string.Empty;
		if (_npcQuestList[npc]._questData.Count <= index) return string.Empty;

		int i = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npc]._questData)
		{
			if (i == index)
				return TableData.GetStr("db_dailyQuest", data.Key.ToString(), "linkpage");
			i++;
		}
		return string.Empty;
	}
	public int GetNPCQuestLinkTab(int npc, int index)
	{
		if (!_npcQuestList.ContainsKey(npc)) return -1;
		if (_npcQuestList[npc]._questData.Count <= index) return -1;

		int i = 0;
		foreach (KeyValuePair<int, DailyQuestCompleteData> data in _npcQuestList[npc]._questData)
		{
			if (i == index)
			{
				//값 없으면 무시
				string linkpage = TableData.GetStr("db_dailyQuest", data.Key.ToString(), "linktab");
				if (linkpage == string.Empty || linkpage == string.Empty)
					return -1;

				return System.Convert.ToInt32(linkpage);
			}
			i++;
		}
		return -1;
	}


	#endregion


	//퀘스트 UI
	public void InitQuestUi(GameObject campMainPg)
	{
		// Creates a new UI each call without releasing an existing one; UninitQuestUi is what
		// releases it.
		_dailyQuestUi = new DailyQuestUi();
		_dailyQuestUi.Init(this, campMainPg);
	}
	public void UninitQuestUi()
	{
		if(_dailyQuestUi != null)
		{
			_dailyQuestUi.Uninit();
			_dailyQuestUi = null;
		}
	}

	//====================================================================
	//	Update
	//====================================================================
	#region Update Function

	//Update 함수
	public void Update()
	{
		//넘버링 비활성화 중에는 작동 취소
		if (TutorialGlobalData._dailyQuestBtnDisable)
			return;

		// The tutorial flag above also freezes the effect queue, so queued effects wait until it
		// clears.
		if (_dailyQuestUi != null)
			_dailyQuestUi.Update();


		//성공효과
		for (int i = 0; i < _successQuestPlay.Count; i++)
		{
			// Each pass removes at most one finished effect and breaks, since removing inside the
			// foreach would invalidate the enumerator.
			foreach (KeyValuePair<float, GameObject> data in _successQuestPlay)
			{
				// An effect is finished when the time since its start key reaches the length of
				// the current state of layer 0 on the wrapper's first child.
				float time = data.Value.transform.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
				if (time <= Time.time - data.Key)
				{
					Object.Destroy(data.Value);
					_successQuestPlay.Remove(data.Key);
					break;
				}
			}
		}
		//재생 Off
		if (_successPlayTime == 0)
		{
			// One effect starts per 0.5 second term, so each Time.time key added below differs
			// from the others and Dictionary.Add does not hit a duplicate.
			if (_successQuestQueue.Count > 0)
			{
				foreach (KeyValuePair<float, GameObject> data in _successQuestPlay)
				{
					// Effects already on screen move up 30 units so the new one appears below
					// them, e.g. the third effect pushes the first up 60 in total.
					data.Value.transform.localPosition += new Vector3(0, 30, 0);
				}

				GameObject playObj = _successQuestQueue[0];
				playObj.SetActive(true);
				playObj.transform.GetChild(0).gameObject.SetActive(true);
				_successQuestQueue.Remove(playObj);
				_successQuestPlay.Add(Time.time, playObj);
				playObj.transform.GetChild(0).GetComponent<Animator>().Play("Quest_progress", 0);

				// Three effects queued in one call start about 0, 0.5 and 1.0 seconds apart,
				// allowing for frame timing.
				_successPlayTime = _successPlayTerm;
			}
		}
		else
		{	//재생중
			// The countdown is clamped at zero because the start branch above only runs when the
			// value is exactly zero.
			_successPlayTime -= Time.deltaTime;
			if (_successPlayTime <= 0)
				_successPlayTime = 0;
		}
	}

	#endregion
}
