/*
 * Builds and plays out the target phase of a hero action from an XML action node. The static New_*
 * factories read the node's target elements and add TargetAct instances to a caller's list. Each
 * instance holds groups of hero, cell and wall nodes and a bit mask of marked field cells.
 * Activate picks the viewer animation, schedules each target's hit through
 * TargetActUtil.OnActionTarget, and records per-node hit and state times. Update then applies each
 * result once as its time passes, and Deactivate applies the held-back states and clears the field
 * marks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace HeroActPart
{
	//==============================================================================
	// 내용 : 타겟 액트
	//==============================================================================
	
	public class TargetAct : Base
	{
		/// <summary>
		/// Owning action. It supplies the acting hero, the skill code, the critical, counter,
		/// rampage and reflection flags, the action node, and the SP value applied at the first
		/// hit.
		/// </summary>
		public HeroAction	_parentAction = null;
		
		/// <summary>
		/// Index of the target element this act came from. It picks the viewer action node and the
		/// Patroclus motion for that step.
		/// </summary>
		int							_targetStep = 0;
		/// <summary>
		/// Position of this act among those made by one factory call. Only the act with index 0
		/// spends SP, and the index is also passed to the act-hero animation.
		/// </summary>
		int							_targetActIdx = 0;
		/// <summary>
		/// Groups of target nodes: Normal, Rampage and OneList use one group, and StepList uses one
		/// group per step. Activate walks the groups in order, so a guarded hero must directly
		/// follow the hero it pairs with.
		/// </summary>
		List<List<XmlNode>>			_targetNodesList = new List<List<XmlNode>>();
		/// <summary>
		/// Bit mask of field cells, where bit j*7+i stands for cell (i, j), with i in 0..6 and j in
		/// 0..2, as decoded in Deactivate.
		/// </summary>
		int							_range = 0;
		/// <summary>
		/// Extra seconds added to every target's pre-duration. Only New_Normal passes a non-zero
		/// value.
		/// </summary>
		float						_targetHitDelay = 0f;

		// 타겟들의 상태변화 적용 시점을 기록
		Dictionary<XmlNode, float>	_targetStateApplyTimeDict = new Dictionary<XmlNode, float>();
		/// <summary>
		/// Hit time per target node; Update applies each node's result once, in the frame whose
		/// window contains that time. Dictionary.Add throws on a repeated node, so a node can be
		/// scheduled only once per act.
		/// </summary>
		Dictionary<XmlNode, float>	_targetApplyHitTimeDict = new Dictionary<XmlNode, float>();

		// 액션 종료시간
		float						_firstHitTime = 0f;		// 액션 수행자와 보정의 시작시간
		/// <summary>
		/// Latest hit time among the act hero and all targets; the rest time is added to it to get
		/// _endTime.
		/// </summary>
		float						_finalHitTime = 0f;
		/// <summary>
		/// Time.time at the end of the previous Update, or at Activate. It is the lower bound of
		/// the half-open window [_prevTime, Time.time) that fires each scheduled time exactly once.
		/// </summary>
		float						_prevTime = 0f;
		/// <summary>
		/// The act may end after this time. It is _finalHitTime plus a 1 second rest, or with no
		/// rest for the two reflection exception types.
		/// </summary>
		float						_endTime = 0f;
		/// <summary>
		/// Set by Update once every hit has been applied and _endTime is reached; IsEnd returns it.
		/// </summary>
		bool						_isEnd = false;

		//==============================     
		// 함수      : 생성자
		//==============================  
		public TargetAct(HeroAction parentAction, int targetStep, int targetActIdx, List<List<XmlNode>> paramTargetNodesList, int range, float targetHitDelay = 0.0f)
		{
			_parentAction = parentAction;
			_targetStep = targetStep;
			_targetActIdx = targetActIdx;
			// A null list keeps the empty list made by the field initializer, so Activate then
			// schedules no targets.
			if(paramTargetNodesList != null)
			{
				_targetNodesList = paramTargetNodesList;
			}
			_range = range;
			_targetHitDelay = targetHitDelay;
		}
		
		//==============================     
		// 함수      : GetTargetNode
		//==============================  
		public static XmlNode GetTargetNode(XmlNode actionNode, int targetStep)
		{
			// Looks for the target element whose step attribute matches, e.g. step 2 builds the
			// XPath ./target[@step='2'].
			XmlNode targetNode = actionNode.SelectSingleNode(string.Format("./target[@step='{0}']", targetStep));

			// Only step 0 falls back to the first target element regardless of its step attribute,
			// so a single untagged target is read as step 0.
			if(targetStep == 0 && targetNode == null)
			{
				targetNode = actionNode.SelectSingleNode("./target");
			}

			return targetNode;
		}

		//==============================     
		// 함수      : New_Normal
		//==============================
		public static void New_Normal(HeroAction heroActObj, XmlNode actionNode, List<Base> targetActList, float targetHitDelay = 0f)
		{
			// Counts only the acts actually created, so a step with no child nodes leaves no gap
			// in the indices.
			int targetActIdx = 0;

			// target 을 순회하여
			for(int targetStep=0; true; targetStep++)
			{
				// target 을 찾고
				XmlNode targetNode = GetTargetNode(actionNode, targetStep);
				// The loop stops at the first missing step, and the assert requires the number of
				// target elements to equal that step. The steps must therefore run 0, 1, 2 with no
				// gaps: steps 0, 1 and 3 stop at 2 and fail the check.
				if(targetNode == null)
				{
					Util.Assert(actionNode.SelectNodes("./target").Count == targetStep, string.Empty);
					break;
				}

				// target 의 데이터 노드를 수집한다.
				int range = (targetNode.Attributes["range"] != null && targetNode.Attributes["range"].Value.Length > 0) ? System.Convert.ToInt32(targetNode.Attributes["range"].Value) : 0;
				List<List<XmlNode>> targetNodesList = new List<List<XmlNode>>();
				targetNodesList.Add(new List<XmlNode>());
				XmlNodeList xmlNodeList = targetNode.SelectNodes("./*");
				foreach(XmlNode node in xmlNodeList)
				{
					// target 의 데이터 엘리먼트 노드를 분류한다.
					Util.Assert(node.Name == "hero" || node.Name == "cell" || node.Name == "wall", string.Empty);
					targetNodesList[0].Add(node);
				}

				// targetNodesList 에 추가된 것이 있으면 생성
				if(targetNodesList[0].Count > 0)
				{
					// One act per non-empty step, each with its own range and the shared hit
					// delay.
					targetActList.Add(new TargetAct(heroActObj, targetStep, targetActIdx++, targetNodesList, range, targetHitDelay));
				}
			}
		}

		/// <summary>
		/// Makes one act per child node instead of one per step, so each target plays as its own
		/// act. The range is always 0, so these acts mark no cells.
		/// </summary>
		public static void New_Rampage(HeroAction heroActObj, XmlNode actionNode, List<Base> targetActList)
		{
			int targetActIdx = 0;
			
			// target 을 순회하여
			for(int targetStep=0; true; targetStep++)
			{
				// target 을 찾고
				XmlNode targetNode = GetTargetNode(actionNode, targetStep);
				if(targetNode == null)
				{
					Util.Assert(actionNode.SelectNodes("./target").Count == targetStep, string.Empty);
					break;
				}
				
				// target 의 데이터 노드를 수집한다.
				int range = 0;
				
				XmlNodeList xmlNodeList = targetNode.SelectNodes("./*");
				int last = xmlNodeList.Count - 1;
				for(int i=0; i<xmlNodeList.Count; i++)
				{
					XmlNode node = xmlNodeList[i];

					// target 의 데이터 엘리먼트 노드를 분류한다.
					Util.Assert(node.Name == "hero" || node.Name == "cell" || node.Name == "wall", string.Empty);

					List<List<XmlNode>> targetNodesList = new List<List<XmlNode>>();
					targetNodesList.Add(new List<XmlNode>());
					targetNodesList[0].Add(node);

					// A hero followed directly by a hero with guarded=1 goes into the same act,
					// and i skips the guard. Example: children hero A, guarded hero B and cell C
					// give two acts, [A, B] and [C]. Indices keep counting across steps.
					if(node.Name == "hero" && i < last)
					{
						XmlNode nextNode = xmlNodeList[i + 1];
						if(nextNode.Name == "hero" && nextNode.Attributes["guarded"] != null && nextNode.Attributes["guarded"].Value == "1")
						{
							targetNodesList[0].Add(nextNode);
							++i;
						}
					}

					targetActList.Add(new TargetAct(heroActObj, targetStep, targetActIdx++, targetNodesList, range));
				}
			}
		}

		/// <summary>
		/// Merges every step's children into one group of a single act with step 0 and index 0. The
		/// act is added even when no children were found.
		/// </summary>
		public static void New_OneList(HeroAction heroActObj, XmlNode actionNode, List<Base> targetActList)
		{
			List<List<XmlNode>> targetNodesList = new List<List<XmlNode>>();
			targetNodesList.Add(new List<XmlNode>());
			int range = 0;
			
			// target 을 순회하여
			for(int targetStep=0; true; targetStep++)
			{
				// target 을 찾고
				XmlNode targetNode = GetTargetNode(actionNode, targetStep);
				if(targetNode == null)
				{
					Util.Assert(actionNode.SelectNodes("./target").Count == targetStep, string.Empty);
					break;
				}
				
				// target 의 데이터 노드를 수집한다.
				int stepRange = (targetNode.Attributes["range"] != null && targetNode.Attributes["range"].Value.Length > 0) ? System.Convert.ToInt32(targetNode.Attributes["range"].Value) : 0;
				// Step masks are OR-ed, so the act marks the union of all steps' cells, e.g.
				// 0b0011 | 0b0110 = 0b0111.
				range |= stepRange;
				
				XmlNodeList xmlNodeList = targetNode.SelectNodes("./*");
				foreach(XmlNode node in xmlNodeList)
				{
					// target 의 데이터 엘리먼트 노드를 분류한다.
					Util.Assert(node.Name == "hero" || node.Name == "cell" || node.Name == "wall", string.Empty);
					targetNodesList[0].Add(node);
				}
			}
			
			// targetNodesList 에 추가된 것이 있으면 생성
			targetActList.Add(new TargetAct(heroActObj, 0, 0, targetNodesList, range));
		}

		public static void New_StepList(HeroAction heroActObj, XmlNode actionNode, List<Base> targetActList)
		{
			List<List<XmlNode>> targetNodesList = new List<List<XmlNode>>();
			int range = 0;
			
			// target 을 순회하여
			for(int targetStep=0; true; targetStep++)
			{
				// This step's group is added before the lookup, so targetNodesList[targetStep]
				// exists when the step's children are added; group index equals step.
				targetNodesList.Add(new List<XmlNode>());

				// target 을 찾고
				XmlNode targetNode = GetTargetNode(actionNode, targetStep);
				if(targetNode == null)
				{
					Util.Assert(actionNode.SelectNodes("./target").Count == targetStep, string.Empty);
					break;
				}
				
				// target 의 데이터 노드를 수집한다.
				int stepRange = (targetNode.Attributes["range"] != null && targetNode.Attributes["range"].Value.Length > 0) ? System.Convert.ToInt32(targetNode.Attributes["range"].Value) : 0;
				range |= stepRange;
				
				XmlNodeList xmlNodeList = targetNode.SelectNodes("./*");
				foreach(XmlNode node in xmlNodeList)
				{
					// target 의 데이터 엘리먼트 노드를 분류한다.
					Util.Assert(node.Name == "hero" || node.Name == "cell" || node.Name == "wall", string.Empty);
					targetNodesList[targetStep].Add(node);
				}
			}
			
			// targetNodesList 에 추가된 것이 있으면 생성
			targetActList.Add(new TargetAct(heroActObj, 0, 0, targetNodesList, range));
		}

		//==============================     
		// 함수      : GetHeroActPartType
		//==============================  
		public override HeroActPartType GetHeroActPartType()
		{
			return HeroActPartType.TargetAct;
		}

		/// <summary>
		/// Applies a hero node's HP result at the moment its hit is scheduled. Cells and walls are
		/// ignored here; walls get their HP in ApplyHit_Target.
		/// </summary>
		void ApplyHitResultHp(XmlNode targetEntityNode)
		{
			if(targetEntityNode.Name == "hero")
			{
				BtHero targetHero = Pj1._battlePlayer.GetHero(targetEntityNode.Attributes["iid"].Value);
				targetHero.ApplyHitResultHp(targetEntityNode);
			}
		}
		
		//==============================     
		// 함수      : Activate
		//==============================  
		public override void Activate()
		{
			base.Activate();
			
			// member
			BtHero actionHero = _parentAction._btHero;
			
			// A skill code of 0 means a plain attack.
			bool isSkillAction = _parentAction._skillCode != 0;
			bool isReflection = _parentAction._isReflection;

			///////////////////////////////////////////////////////
			// 액션 혹은 스킬시 필요한 영웅의 정보
			///////////////////////////////////////////////////////
			
			// 마지막 액션 타겟 스케줄링 하는 곳에서 셋팅
			ZalraVan.SkillStartFxBegin._actHeroIid = actionHero._iid;
			// Static fields read by the skill start effect. The target list is cleared here and
			// refilled with each hero target's iid as the branches below schedule them.
			ZalraVan.SkillStartFxBegin._targetHeroIidList.Clear();
			ZalraVan.SkillStartFxBegin._actHeroCode = actionHero._heroCode;
			ZalraVan.SkillStartFxBegin._actHeroSkillCode = _parentAction._skillCode;
			///////////////////////////////////////////////////////

			// 스킬 사용 할 때 sp 변화
			if(_targetActIdx == 0 && isSkillAction)
			{
				// SP is spent once per action, by the act with index 0. The action node's sp
				// attribute wins over mp; with neither, -1 makes SpConsumption use its per-class
				// cost.
				int resultSp = -1;
				if(_parentAction != null && _parentAction._actionNode != null)
				{
					if(_parentAction._actionNode.Attributes["sp"] != null)
					{
						resultSp = System.Convert.ToInt32(_parentAction._actionNode.Attributes["sp"].Value);
					}
					else if(_parentAction._actionNode.Attributes["mp"] != null)
					{
						resultSp = System.Convert.ToInt32(_parentAction._actionNode.Attributes["mp"].Value);
					}
				}
				TargetActUtil.SpConsumption(actionHero, resultSp);
			}
			
			//==============================================================================
			// 영웅의 기본 액션
			//==============================================================================
			BtUtil.HeroBasicInfo heroBasicInfo = BtUtil.GetHeroBasicInfo_ForFindViewerActionNode(_parentAction, actionHero, isSkillAction, _parentAction._skillCode);
			
			// 성격이 파트로클로스 이면서 스킬시...
			PatroclusUtil.PatroclusMotionType patroclusMotionType = PatroclusUtil.PatroclusMotionType.NotPatroclus;
			// For this person code during a skill, the motion type depends on the skill code and
			// this act's step.
			if(Util.GetHeroPersonCode(actionHero._heroCode.ToString()) == 34 /* 파트로클로스 */ &&
			   isSkillAction)
			{
				patroclusMotionType = PatroclusUtil.GetPatroclusMotionType(_parentAction._skillCode, _targetStep);
			}
			// Viewer action node for the hero's person, class, weapon, skill and step. Its
			// display_type and target_hero children drive the branches below.
			XmlNode actHeroViewerActNode = HtHeroActionViewer.FindViewerActionNode(heroBasicInfo.personCode, heroBasicInfo.classType, heroBasicInfo.armType, isSkillAction, _parentAction._skillCode.ToString(), _targetStep, _parentAction._isCounterAttack, true);
			

			// Hero components of all hero targets, allies and enemies alike. Only the count
			// matters, to tell whether there is exactly one.
			List<BtHeroCmpt> targetHeroCmptList = new List<BtHeroCmpt>();
			for(int i=0; i<_targetNodesList.Count; i++)
			{
				for(int j=0; j<_targetNodesList[i].Count; j++)
				{
					XmlNode targetEntityNode = _targetNodesList[i][j];
					if(targetEntityNode.Name == "hero")
					{
						BtHero targetHero = Pj1._battlePlayer.GetHero(targetEntityNode.Attributes["iid"].Value);
						targetHeroCmptList.Add(targetHero._heroCmpt); // 아군 적군 둘다 입력
					}
				}
			}
			// preDur is the lead-in before the attack; every hit time below is offset from it.
			float preDur = HtHeroActionViewer.OnActionPre(actionHero._classType, actionHero._heroCmpt, actHeroViewerActNode, _parentAction._isCritical, isReflection);

			TargetActUtil.TargetRelativePos targetRelativePos = TargetActUtil.TargetRelativePos.None;
			// A facing (Front, Up or Down) is computed only for a single hero target; zero or
			// several hero targets keep None.
			if(targetHeroCmptList.Count == 1)
			{
				targetRelativePos = TargetActUtil.GetTargetRelativePos(actionHero._heroCmpt._btPos, targetHeroCmptList[0]._btPos);
			}

			float hitTime = HtHeroActionViewer.OnActionActHero(preDur, actionHero._classType, actionHero._armType, TableData.GetStr("db_hero", actionHero._heroCode.ToString(), "character"), actionHero._heroCmpt, patroclusMotionType, actHeroViewerActNode, _targetActIdx, targetRelativePos, _range, _parentAction._isCritical, _parentAction._isRampage, _parentAction._isCounterAttack, isSkillAction, isReflection);
			
			// 사거리 마킹 연출의 지속 시간을 동적으로 계산하기 위해서 후방 지원가의 경우에는 데이터를 넣어 준다.
			bool isEnemyTarget = true;
			// Heroes of this class always mark in the supporter colour. For other classes the
			// enemy colour is used if any hero target is on another side. With no hero targets at
			// all, isAllyHeros stays true and the supporter colour is used.
			if(actionHero._classType == (int)CommonConstants.EN_CLASS_TYPE.ARROGANCE_BATTER)
			{
				isEnemyTarget = false;
			}
			else
			{
				bool isAllyHeros = true;
				for(int i=0; i<_targetNodesList.Count; i++)
				{
					for(int j=0; j<_targetNodesList[i].Count; j++)
					{
						XmlNode targetEntityNode = _targetNodesList[i][j];
						if(targetEntityNode.Name == "hero")
						{
							BtHero targetHero = Pj1._battlePlayer.GetHero(targetEntityNode.Attributes["iid"].Value);
							if(targetHero.GetSide() != _parentAction._btHero.GetSide())
							{
								isAllyHeros = false;
							}
						}
					}
				}
				isEnemyTarget = isAllyHeros == true ? false : true;
			}
			
			HtLog.LogWarning(string.Format("isEnemyTargetAction {0}", isEnemyTarget));
			// Shows the range mark at the act hero's hit time; a second mark trigger at _endTime
			// is added after all hits are scheduled.
			Pj1._btTriggerMgr.AddTrigger(new ZalraVan.FieldMark(hitTime, _range, isEnemyTarget == true ? BattleSetting.kSelectedTargetCellColor : BattleSetting.kSelectedTargetCellColor_Supporter, true));
			
			// Both bounds start at the viewer's target_hero hit time, and OnActionTarget then
			// widens them with each target's own hit time.
			_firstHitTime = TargetActUtil.GetHitTime(preDur, actHeroViewerActNode["target_hero"]);
			_finalHitTime = _firstHitTime;
			
			// 액션 타입
			string type = (actHeroViewerActNode.Attributes["display_type"] != null) ? actHeroViewerActNode.Attributes["display_type"].Value : string.Empty;
			
			// 타입 타입
			if(type == "Atk_GroupHit_GroupHit")
			{
				// Group-hit type: the first group uses the first target_hero node and every later
				// group the second, so exactly two nodes are required.
				XmlNodeList targetHeroNodeList = actHeroViewerActNode.SelectNodes("./target_hero");
				Util.Assert(targetHeroNodeList.Count == 2, string.Empty);
				
				int targetViewerIdx = 0;
				
				// 연출 데이터 타겟 히어로 폐지, 타겟 당 인덱스 0, 1가 사용 되게 고침
				for(int i=0; i<_targetNodesList.Count; i++)
				{
					XmlNode targetHeroNode = (i == 0) ? targetHeroNodeList[0] : targetHeroNodeList[1];
					
					int lastIdx = _targetNodesList[i].Count - 1;
					for(int j=0; j<_targetNodesList[i].Count; j++)
					{
						XmlNode targetEntityNode = _targetNodesList[i][j];
						if(targetEntityNode.Name == "hero")
						{
							ZalraVan.SkillStartFxBegin._targetHeroIidList.Add(targetEntityNode.Attributes["iid"].Value);
						}
						OnActionTarget(preDur + _targetHitDelay, targetEntityNode, targetHeroNode, targetRelativePos, targetViewerIdx);
						targetViewerIdx++;
						
						// A guarded hero right after the current node plays with the same viewer
						// node but kEventDamageDataDelay (0.3 s) later. j then skips it so it is
						// not played twice.
						if(j < lastIdx)
						{
							XmlNode nextNode = _targetNodesList[i][j + 1];
							if(nextNode.Name == "hero" && nextNode.Attributes["guarded"] != null && nextNode.Attributes["guarded"].Value == "1")
							{
								OnActionTarget(preDur + _targetHitDelay + TargetActUtil.kEventDamageDataDelay, nextNode, targetHeroNode, targetRelativePos, targetViewerIdx);
								targetViewerIdx++;
								++j;
							}
						}
					}					
				}
			}
			else if(type == "Atk_(Hit)+")
			{
				XmlNodeList targetHeroNodeList = actHeroViewerActNode.SelectNodes("./target_hero");
				Util.Assert(targetHeroNodeList.Count == 2, string.Empty);
				
				// Frames count at 30 per second. The gap between the two target_hero frames,
				// floored at 0, is the spacing between later targets: frames 10 and 25 give 0.5 s.
				float atk = System.Convert.ToSingle(targetHeroNodeList[0].SelectSingleNode("./ani").Attributes["frame"].Value);
				float atk2 = System.Convert.ToSingle(targetHeroNodeList[1].SelectSingleNode("./ani").Attributes["frame"].Value);
				float atkDer = (System.Math.Max(atk2 - atk, 0f)/30f);

				int targetViewerIdx = 0;

				for(int i=0; i<_targetNodesList.Count; i++)
				{
					int lastIdx = _targetNodesList[i].Count - 1;
					for(int j=0; j<_targetNodesList[i].Count; j++)
					{
						XmlNode targetEntityNode = _targetNodesList[i][j];
						// Only viewer index 0 uses the first target_hero node; all later indices
						// use the second.
						XmlNode targetHeroNode =  (targetViewerIdx == 0) ? targetHeroNodeList[0] : targetHeroNodeList[1];
						
						// Indices 0 and 1 hit with no delay, and later ones step by atkDer: with
						// 0.5 s, index 2 gets 0.5 s and index 3 gets 1.0 s. A guarded follow-up
						// also takes an index.
						float delay =  targetViewerIdx > 1 ? (targetViewerIdx-1) * atkDer : 0;
						if(targetEntityNode.Name == "hero")
						{
							ZalraVan.SkillStartFxBegin._targetHeroIidList.Add(targetEntityNode.Attributes["iid"].Value);
						}
						OnActionTarget(preDur + delay + _targetHitDelay, targetEntityNode, targetHeroNode, targetRelativePos, targetViewerIdx);
						targetViewerIdx++;

						if(j < lastIdx)
						{
							XmlNode nextNode = _targetNodesList[i][j + 1];
							if(nextNode.Name == "hero" && nextNode.Attributes["guarded"] != null && nextNode.Attributes["guarded"].Value == "1")
							{
								OnActionTarget(preDur + delay + _targetHitDelay + TargetActUtil.kEventDamageDataDelay, nextNode, targetHeroNode, targetRelativePos, targetViewerIdx);
								targetViewerIdx++;
								++j;
							}
						}
					}
				}
			}
			else if(type == "(Atk_Hit)+")
			{
				// Repeated attack-and-hit type: every hit after the first uses the viewer node of
				// step 1.
				XmlNode viewerHeroActNode2 = HtHeroActionViewer.FindViewerActionNode(heroBasicInfo.personCode, heroBasicInfo.classType, heroBasicInfo.armType, isSkillAction, _parentAction._skillCode.ToString(), 1, _parentAction._isCounterAttack, true);
				
				// atk_interval_frame / 30 is the time between successive attacks: 15 frames give
				// 0.5 s, so viewer index 2 hits 1.0 s after the first.
				float atkDer = (System.Convert.ToSingle(actHeroViewerActNode.Attributes["atk_interval_frame"].Value)/30f);
				int targetViewerIdx = 0;

				for(int i=0; i<_targetNodesList.Count; i++)
				{
					int lastIdx = _targetNodesList[i].Count - 1;
					for(int j=0; j<_targetNodesList[i].Count; j++)
					{
						XmlNode targetEntityNode  = _targetNodesList[i][j];
						XmlNode viewerHeroActNode = (targetViewerIdx == 0) ? actHeroViewerActNode : viewerHeroActNode2;
						XmlNode viewerTargetActNode = viewerHeroActNode["target_hero"];
						
						float delay = atkDer * targetViewerIdx;
						
						// The first attack animation was started above; each later target replays
						// the act-hero animation at its own delay.
						if(targetViewerIdx > 0)
						{			
							HtHeroActionViewer.OnActionActHero(preDur + delay, actionHero._classType, actionHero._armType, TableData.GetStr("db_hero", actionHero._heroCode.ToString(), "character"), actionHero._heroCmpt, patroclusMotionType, viewerHeroActNode, targetViewerIdx, targetRelativePos, _range, _parentAction._isCritical, _parentAction._isRampage, _parentAction._isCounterAttack, isSkillAction, isReflection);
						}
						
						if(targetEntityNode.Name == "hero")
						{
							ZalraVan.SkillStartFxBegin._targetHeroIidList.Add(targetEntityNode.Attributes["iid"].Value);
						}

						OnActionTarget(preDur + delay + _targetHitDelay, targetEntityNode, viewerTargetActNode, targetRelativePos, targetViewerIdx);
						targetViewerIdx++;
						
						if(j < lastIdx)
						{
							XmlNode nextNode = _targetNodesList[i][j + 1];
							if(nextNode.Name == "hero" && nextNode.Attributes["guarded"] != null && nextNode.Attributes["guarded"].Value == "1")
							{
								XmlNode viewerTargetActNode2 = viewerTargetActNode ;
								OnActionTarget(preDur + delay + _targetHitDelay + TargetActUtil.kEventDamageDataDelay, nextNode, viewerTargetActNode2, targetRelativePos, targetViewerIdx);
								targetViewerIdx++;
								++j;
							}
						}
					}
				}
			}
			else
			{
				// 액션은 암살자 방식, 타겟은 단일 타겟 방식...
				XmlNode targetHeroNode = actHeroViewerActNode["target_hero"];
					
				//각 타겟에게 수행
				int targetViewerIdx = 0;

				// Every target uses the same target_hero node and the same start time; only
				// guarded follow-ups get the extra 0.3 s.
				for(int i=0; i<_targetNodesList.Count; i++)
				{

					int lastIdx = _targetNodesList[i].Count - 1;
					for(int j=0; j<_targetNodesList[i].Count; j++)
					{
						XmlNode targetEntityNode = _targetNodesList[i][j];
						if(targetEntityNode.Name == "hero")
						{
							ZalraVan.SkillStartFxBegin._targetHeroIidList.Add(targetEntityNode.Attributes["iid"].Value);
						}
						OnActionTarget(preDur + _targetHitDelay, targetEntityNode, targetHeroNode, targetRelativePos, targetViewerIdx);
						targetViewerIdx++;
						if(j < lastIdx)
						{
							XmlNode nextNode = _targetNodesList[i][j + 1];
							if(nextNode.Name == "hero" && nextNode.Attributes["guarded"] != null && nextNode.Attributes["guarded"].Value == "1")
							{
								OnActionTarget(preDur + _targetHitDelay + TargetActUtil.kEventDamageDataDelay, nextNode, targetHeroNode, targetRelativePos, targetViewerIdx);
								targetViewerIdx++;
								++j;
							}
						}
					}
				}

			}
			
			// 대기 시간 적용
			// 연출이 폐지되었다면
			// 연출 및 엔진에서 이벤트 보정시간 때문에 대기 시간에 반영되는 것을 회피 한다.
			float restTime = 1.0f;
			// restTime drops to 0 if any hero target has either reflection exception type, so the
			// act can end right at its last hit.
			for(int i=0; i<_targetNodesList.Count; i++)
			{
				for(int j=0; j<_targetNodesList[i].Count; j++)
				{
					XmlNode targetEntityNode = _targetNodesList[i][j];
					if(targetEntityNode.Name == "hero")
					{
						BtUtil.TargetHeroActionExceptionType targetHeroActionExceptionType = BtUtil.GetTargetHeroActionExceptionType(targetEntityNode);
						if(targetHeroActionExceptionType == BtUtil.TargetHeroActionExceptionType.NoneData_Reflection_PerseusActionAvailable ||
							targetHeroActionExceptionType == BtUtil.TargetHeroActionExceptionType.NoneData_Reflection_PerseusActionUnavailable)
						{
							restTime = 0.0f;
						}
					}
				}
			}
			_endTime = _finalHitTime + restTime;
			
			Pj1._btTriggerMgr.AddTrigger(new ZalraVan.FieldMark(_endTime, _range, true));
			
			// baseObj member
			float curTime = Time.time;
			// Starts the first Update window at the activation time.
			_prevTime = curTime;
			_isEnd = false;
		}

		/// <summary>
		/// Schedules one target. The util call returns its hit time, which the assert requires to
		/// be positive. The HP result is applied at once, and the node's hit time and any state
		/// time are recorded for Update.
		/// </summary>
		void OnActionTarget(float preDur, XmlNode targetEntityNode, XmlNode viewerTargetHeroNode, TargetActUtil.TargetRelativePos targetRelativePos, int targetIdx)
		{
			float hitTime = TargetActUtil.OnActionTarget(this, preDur, targetEntityNode, viewerTargetHeroNode, targetRelativePos, targetIdx);
			Util.Assert(hitTime > 0, string.Empty);
			
			ApplyHitResultHp(targetEntityNode);
			
			// 타겟 적용 시간
			_targetApplyHitTimeDict.Add(targetEntityNode, hitTime);
			
			// 상태변화 적용 시간 기록
			RegisterTargetStateApplyTime(targetEntityNode, hitTime);
			
			// 종료 시간 보정
			_firstHitTime = System.Math.Min(_firstHitTime, hitTime);
			_finalHitTime = System.Math.Max(_finalHitTime, hitTime);
		}
		
		/// <summary>
		/// Only hero nodes with a state attribute get an entry. If the node also has damage,
		/// damage_ex or evade, the time is -1: Update skips it, and Deactivate applies it instead
		/// of the hit.
		/// </summary>
		void RegisterTargetStateApplyTime(XmlNode targetEntityNode, float hitTime)
		{
			// 상태변화 적용 시간
			if(targetEntityNode.Name == "hero" && targetEntityNode.Attributes["state"] != null)
			{
				// Requires each node to be registered once; Dictionary.Add would also throw on a
				// repeat.
				Util.Assert(_targetStateApplyTimeDict.ContainsKey(targetEntityNode) == false, string.Empty);
				
				float applyTime = hitTime;
				if(targetEntityNode.Attributes["damage"] != null || targetEntityNode.Attributes["damage_ex"] != null || targetEntityNode.Attributes["evade"] != null)
				{
					applyTime = -1f;
				}
				_targetStateApplyTimeDict.Add(targetEntityNode, applyTime);
			}
		}


		/// <summary>
		/// Runs once per target node, when Update's window passes its hit time. Heroes get their
		/// remaining hit results with the act hero and _endTime; cells need nothing.
		/// </summary>
		void ApplyHit_Target(XmlNode targetEntityNode)
		{
			///////////////////////////////////////////////////////
			// 타겟(유닛, 영웅)
			///////////////////////////////////////////////////////
			if(targetEntityNode.Name == "hero")
			{
				BtHero targetHero = Pj1._battlePlayer.GetHero(targetEntityNode.Attributes["iid"].Value);
				targetHero.ApplyHitResultEtc(_parentAction._btHero, targetEntityNode, _endTime);
			}
			///////////////////////////////////////////////////////
			// 맵(셀)
			///////////////////////////////////////////////////////
			else if(targetEntityNode.Name == "cell")
			{
				// 없는 자료임
			}
			///////////////////////////////////////////////////////
			// 맵(벽)
			///////////////////////////////////////////////////////
			else if(targetEntityNode.Name == "wall")
			{
				int resultHp = Util.ToInt32(targetEntityNode.Attributes["hp"].Value);
				int damage = Util.ToInt32(targetEntityNode.Attributes["damage"].Value);
				// The wall's damage is negated before ApplyHpChange, e.g. 30 becomes -30, and hp
				// is passed as the resulting value.
				damage *= -1;
				
				BtWall targetWall = Pj1._battlePlayer.GetWall(targetEntityNode.Attributes["iid"].Value);
				targetWall.ApplyHpChange(damage, resultHp);
			}
		}

		// 액션 시전자에 대한 결과 적용
		void ApplyHit_ActionHero() 
		{
			// At the first hit time, sets the act hero's SP to the action's _sp. A value of -1
			// means none, and an equal value is left alone.
			if(_parentAction._btHero != null && _parentAction._sp != -1 && _parentAction._btHero._sp != _parentAction._sp)
			{
				_parentAction._btHero.SetSp(_parentAction._sp, false);
			}
		}
		
		//==============================     
		// 함수      : Deactivate
		//==============================  
		public override void Deactivate()
		{
			base.Deactivate();
			
			// Passing true applies only the -1 entries, the states held back for targets that took
			// damage or evaded.
			UpdateTargetStateApply(true); // baseObj 의 타겟을 순회한다. (상태적용시간을 가지고 있는 target 만 순회됨 - 상태가 적용 안된 타겟은 순회 처리에서 제외)

			// 사거리 지움
			int mask = 1;
			// Clears each marked cell, reading the mask row by row: j runs over 3 rows and i over
			// 7 columns. So bit 0 is (0,0), bit 6 is (6,0) and bit 7 is (0,1).
			for(int j=0; j<3; j++)
			{
				for(int i=0; i<7; i++)
				{
					if((_range & mask) > 0)
					{
						Pj1._battlePlayer._fieldMark.OffMark(new BtPos(i, j));
					}
					mask = mask << 1;
				}
			}
		}
		
		//==============================     
		// 함수      : Update
		//============================== 
		public override void Update()
		{
			//////////////////////// base 필수
			Util.Assert(_prevTime <= Time.time, string.Empty);
			// Stays true only if no target hit time, and not the act hero's first hit time, is
			// still at or after the current time.
			bool isCompleteTargetApply = true;
			//////////////////////// base 필수
			
			// 타겟 결과 적용 시간 도달 시 해당 타겟 결과 적용(반드시 적용 시간당 한번씩 적용 처리됨)
			Dictionary<XmlNode, float>.Enumerator enumerator = _targetApplyHitTimeDict.GetEnumerator(); 
			while(enumerator.MoveNext()) 
			{
				// Uses the half-open window [_prevTime, Time.time), so each time fires in exactly
				// one frame. Example: prev 1.00, now 1.02, hit 1.01 fires, and the next window
				// starts at 1.02 so it does not repeat. A hit exactly at now waits for the next
				// frame.
				if(_prevTime <= enumerator.Current.Value && enumerator.Current.Value < Time.time)
				{
					ApplyHit_Target(enumerator.Current.Key);
				}
				
				if(Time.time <= enumerator.Current.Value)
				{
					isCompleteTargetApply = false;
				}
			}
			
			// 액션 시전자에 대한 결과 적용
			if(_prevTime <= _firstHitTime && _firstHitTime < Time.time)
			{
				// The act hero's result uses the same window with _firstHitTime, the earliest hit.
				ApplyHit_ActionHero();
			}
			else if(Time.time <= _firstHitTime)
			{
				isCompleteTargetApply = false;
			}
			
			//////////////////////// base 필수
			// Target 상태변화
			UpdateTargetStateApply(false);
			// The act ends only when every hit is applied and the rest time after the last hit has
			// passed.
			if(isCompleteTargetApply == true && _endTime <= Time.time)
			{
				_isEnd = true;
			}
			
			// Advancing the window keeps each scheduled time from firing twice.
			_prevTime = Time.time;
			//////////////////////// base 필수
		}
		
		/// <summary>
		/// With false, applies states whose time falls in this frame's window and skips -1 entries;
		/// with true, applies only the -1 entries. Heroes that are no longer alive receive no
		/// state.
		/// </summary>
		void UpdateTargetStateApply(bool deactivateApply)
		{
			// 이전 시간과 현재 시간을 보간하여 상태적용을 수행한다.
			Dictionary<XmlNode, float>.Enumerator enumerator = _targetStateApplyTimeDict.GetEnumerator();
			while(enumerator.MoveNext())
			{
				float stateApplyTime = enumerator.Current.Value;
				if(
					(deactivateApply == true && stateApplyTime == -1f) ||
					(deactivateApply == false && stateApplyTime != -1f && _prevTime <= stateApplyTime && stateApplyTime < Time.time)
					)
				{
					XmlNode targetEntityNode = enumerator.Current.Key;
					Util.Assert(targetEntityNode.Name == "hero", string.Empty);
					
					BtHero targetHero = Pj1._battlePlayer.GetHero(targetEntityNode.Attributes["iid"].Value);
					// changed_turn_order_iid_list is passed as null when the attribute is missing.
					if(targetEntityNode.Attributes["state"] != null && targetHero.IsAlive() == true)
					{
						targetHero.ApplyState(targetEntityNode.Attributes["state"].Value,
						                      targetHero.GetStateSkillsInfoStr(targetEntityNode),
						                      (targetEntityNode.Attributes["changed_turn_order_iid_list"] != null) ? targetEntityNode.Attributes["changed_turn_order_iid_list"].Value : null,
						                      false);
					}
				}
			}
		}
		
		//==============================     
		// 함수      : IsEnd
		//==============================  
		public override bool IsEnd()
		{
			//////////////////////// base 필수
			bool verifyCondition = true;
			//////////////////////// base 필수
			
			Util.Assert(this.IsActive() == verifyCondition, string.Empty);
			
			// Only Update sets this flag; the assert above requires the act to be active.
			return _isEnd;
		}
	}
}
