/*
 * Shows two direction arrows at a branching node and takes the choice in two clicks. The first
 * click plays hover animations and arms a fade timer; the second records the choice and hides the
 * buttons. After both arrow animations finish, Update fades the old route down and the chosen
 * route up over _dailydungeonPathChangeTime. Then it writes _pathChoiceSelNo and _curPathId, which
 * IsEnd waits for. On a monster node that was neither won nor retried, Activate does nothing and
 * IsEnd returns true at once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 分岐先の方向ボタンを選択させるノードイベント。
/// </summary>
public class NePathChoice : NodeEvent
{
	// メンバ変数。
	private bool _isActive = false;
	/// <summary>
	/// Degrees in [0, 360), measured from the button's local +y toward +x by Atan2(x, y). For
	/// example, a target straight right gives 90, straight down gives 180 and straight left gives
	/// 270.
	/// </summary>
	private float _button01Angle = 0.0f;
	private float _button02Angle = 0.0f;
	/// <summary>
	/// It is -1 until the second click, then 1 or 2; minus one, it indexes the node id and
	/// next-node lists.
	/// </summary>
	private int _buttonChoice = -1;
	/// <summary>
	/// False until the first click; the next click is treated as the final choice.
	/// </summary>
	private bool _bPush = false;
	/// <summary>
	/// Counts down from _dailydungeonPathChangeTime; the fade runs only while it is above zero.
	/// </summary>
	private float _changeTimer = 0.0f;
	/// <summary>
	/// True only from the first click until the first fade frame, so ChangeNodeActivate runs once
	/// per node.
	/// </summary>
	private bool _changeStart = false;

	// public メソッド。
	public override string GetNodeEventType()
	{
		return ("NePathChoice");
	}

	public bool IsActive()
	{
		return (_isActive);
	}


	public override void Activate()
	{
		if (Pj1._dungeon._userMarkerData._curNode.GetNodeType() == DgNode.Type.Monster
			&& !Pj1._dungeon._userMarkerData._curNode._monsterNodeData._isWin
			&& !Pj1._dungeon._userMarkerData._curNode._monsterNodeData._isRetry)
		{
			// This returns before registering the click handler, so nothing is shown. _isActive
			// stays false.
			return;
		}
		_isActive = true;

		ArrayList nodeList = Pj1._dungeon.GetCurNode().GetNextDgNodeList();

		// Cleared so that IsEnd waits until Update commits a new choice.
		Pj1._dungeon._userMarkerData._pathChoiceSelNo = -1;


		Pj1._dungeon._pathSel01Button.SetActive(true);
		Pj1._dungeon._pathSel02Button.SetActive(true);
		Pj1._dungeon._pathShow01Go.SetActive(true);
		Pj1._dungeon._pathShow02Go.SetActive(true);

		Vector3 vCamPos = Pj1._dungeon._mapCamController.GetCamPos();
		Vector3 vCurPos = Pj1._dungeon.GetCurNode().GetPos() - vCamPos;
		// The button keeps its own z; only x and y follow the node.
		vCurPos.z = Pj1._dungeon._pathSel01Button.GetComponent<Transform>().position.z;
		Pj1._dungeon._pathSel01Button.GetComponent<Transform>().position = vCurPos;

		// Everything below assumes exactly two next nodes.
		Util.Assert(nodeList.Count == 2);

		// 01.
		DgNode curNode = nodeList[0] as DgNode;
		Vector3 vDgNode01Pos = curNode.GetPos() - vCamPos;
		vDgNode01Pos.z = Pj1._dungeon._pathSel01Button.GetComponent<Transform>().position.z;
		// The button was moved onto the current node just above, so this local point is the
		// direction from the current node to the branch.
		Vector3	v01DiffLoc = Pj1._dungeon._pathSel01Button.GetComponent<Transform>().InverseTransformPoint(vDgNode01Pos);
		_button01Angle = Mathf.Atan2(v01DiffLoc.x, v01DiffLoc.y) * Mathf.Rad2Deg;
		if (_button01Angle < 0.0f)
		{
			// Maps Atan2's (-180, 0) range into (180, 360); -90 becomes 270.
			_button01Angle = 360.0f + _button01Angle;
		}
		SkeletonAnimation playerSkeletonAnimation = Pj1._dungeon._pathShow01Go.GetComponent<SkeletonAnimation>();
		Ani.Play(playerSkeletonAnimation, AngleAnimation(_button01Angle, 0));
		// The arrow sits on the player marker, 100 units lower in z.
		Pj1._dungeon._pathShow01Go.transform.position = new Vector3(	Pj1._dungeon._userMarkerData._marker.transform.position.x,
																			Pj1._dungeon._userMarkerData._marker.transform.position.y,
																			Pj1._dungeon._userMarkerData._marker.transform.position.z - 100);

		Vector3 vC2_01 = vDgNode01Pos - vCurPos;

		vC2_01.Normalize();
		// The clickable button is pushed half a unit from the current node toward its branch.
		Pj1._dungeon._pathSel01Button.GetComponent<Transform>().position = vCurPos + vC2_01 * 0.5f;

		// 02.
		Pj1._dungeon._pathSel02Button.GetComponent<Transform>().position = vCurPos;
		DgNode curNode2 = nodeList[1] as DgNode;
		Vector3 vDgNode02Pos = curNode2.GetPos() - vCamPos;
		vDgNode02Pos.z = Pj1._dungeon._pathSel02Button.GetComponent<Transform>().position.z;
		Vector3	v02DiffLoc = Pj1._dungeon._pathSel02Button.GetComponent<Transform>().InverseTransformPoint(vDgNode02Pos);
		_button02Angle = Mathf.Atan2(v02DiffLoc.x, v02DiffLoc.y) * Mathf.Rad2Deg;
		if (_button02Angle < 0.0f)
		{
			_button02Angle = 360.0f + _button02Angle;
		}
		SkeletonAnimation buttonSkeletonAnimation = Pj1._dungeon._pathShow02Go.GetComponent<SkeletonAnimation>();
		Ani.Play(buttonSkeletonAnimation, AngleAnimation(_button02Angle, 0));
		Pj1._dungeon._pathShow02Go.transform.position = new Vector3(	Pj1._dungeon._userMarkerData._marker.transform.position.x,
																			Pj1._dungeon._userMarkerData._marker.transform.position.y,
																			Pj1._dungeon._userMarkerData._marker.transform.position.z - 100);

		Vector3 vC2_02 = vDgNode02Pos - vCurPos;

		vC2_02.Normalize();
		Pj1._dungeon._pathSel02Button.GetComponent<Transform>().position = vCurPos + vC2_02 * 0.5f;



		Pj1._gameMgr.RegisterUiBtnOnClickHandler(this, OnClick);
	}

	public override void Deactivate()
	{
		_isActive = false;

		Pj1._gameMgr.UnregisterUiBtnOnClickHandler(this);

		Pj1._dungeon._pathSel01Button.SetActive(false);
		Pj1._dungeon._pathSel02Button.SetActive(false);
		Pj1._dungeon._pathShow01Go.SetActive(false);
		Pj1._dungeon._pathShow02Go.SetActive(false);
		_buttonChoice = -1;
		_changeTimer = 0.0f;
		_bPush = false;
	}


	public override void Update()
	{
		SkeletonAnimation playerSkeletonAnimation01 = Pj1._dungeon._pathShow01Go.GetComponent<SkeletonAnimation>();
		SkeletonAnimation playerSkeletonAnimation02 = Pj1._dungeon._pathShow02Go.GetComponent<SkeletonAnimation>();

		// While nothing is chosen, the idle loop is restarted whenever the arrow is not playing.
		// The appear clip from Activate thus plays out before looping.
		if (_buttonChoice == -1)
		{
			if (Ani.IsPlaying(playerSkeletonAnimation01) == false)
			{
				Ani.PlayLoop(playerSkeletonAnimation01, AngleAnimation(_button01Angle, 1));
			}

			if (Ani.IsPlaying(playerSkeletonAnimation02) == false)
			{
				Ani.PlayLoop(playerSkeletonAnimation02, AngleAnimation(_button02Angle, 1));
			}
		}
		else
		{
			// The fade waits for both fadeout clips from the second click to finish. Once the
			// timer is set to 0, this block stops running.
			if(Ani.IsPlaying(playerSkeletonAnimation01) == false && Ani.IsPlaying(playerSkeletonAnimation02) == false && _changeTimer > 0.0f)
			{
				_changeTimer -= Time.deltaTime;
				// aTime falls from 1 to 0: with a 2 s change time, 0.5 s in gives 0.75.
				float aTime = _changeTimer / Pj1._dungeon._dungeonUi._cpDungeonPlayData._dailydungeonPathChangeTime;
				if (aTime < 0.0f)
				{
					aTime = 0.0f;
				}

				DgNode.NodeId nodeId = (DgNode.NodeId)Pj1._dungeon.GetCurNode()._myNodeIdList[_buttonChoice - 1];

				// When the chosen branch is already the current path, the choice is committed
				// immediately with no fade.
				if(nodeId._pathId == Pj1._dungeon._curPathId)
				{
					Pj1._dungeon._userMarkerData._pathChoiceSelNo = _buttonChoice;
					Pj1._dungeon._curPathId = nodeId._pathId;
					_changeTimer = 0.0f;
				}
				else
				{
					// The old route follows aTime down and the new one 1 − aTime up, both floored
					// at _dailydungeonPathAlpha. With floor 0.3 and aTime 0.75, the old alpha is
					// 0.75 and the new 0.3.
					float aChangeTime01 = aTime;
					if(aChangeTime01 < Pj1._dungeon._dungeonUi._cpDungeonPlayData._dailydungeonPathAlpha)
					{
						aChangeTime01 = Pj1._dungeon._dungeonUi._cpDungeonPlayData._dailydungeonPathAlpha;
					}

					float aChangeTime02 = 1.0f - aTime;
					if(aChangeTime02 < Pj1._dungeon._dungeonUi._cpDungeonPlayData._dailydungeonPathAlpha)
					{
						aChangeTime02 = Pj1._dungeon._dungeonUi._cpDungeonPlayData._dailydungeonPathAlpha;
					}

					// 残っているか削除する側を消していく。
					if(Pj1._dungeon._curPathId > 0 || Pj1._dungeon.GetCurNode()._dailyDataId._dailyId != -1)
					{
						DgNode tmpDgNode = (DgNode)Pj1._dungeon.GetCurNode().GetPrevNodeList()[0];
						for(;;)
						{
							ArrayList tmpPrevDgNodeList = tmpDgNode.GetPrevNodeList();
							if(tmpPrevDgNodeList.Count == 1)
							{
								tmpDgNode.ChangeNodeAlpha(aChangeTime01);
								if(_changeStart == true)
								{
									tmpDgNode.ChangeNodeActivate(false);
								}
							}
							if(tmpPrevDgNodeList.Count == 0)
							{
								break;
							}

							tmpDgNode = (DgNode)tmpPrevDgNodeList[0];
							if(tmpDgNode == Pj1._dungeon.GetCurNode())
							{
								break;
							}
							if(tmpDgNode._dailyDataId._dailyId != -1 && tmpDgNode._dailyDataId._dailyId == Pj1._dungeon.GetCurNode()._dailyDataId._dailyId)
							{
								break;
							}
						}
					}

					//　次を順番に表示する
					DgNode tmpDgNode2 = (DgNode)Pj1._dungeon.GetCurNode().GetNextDgNodeList()[_buttonChoice - 1];
					// The walk goes forward along first successors from the chosen branch, fading
					// each node in. It stops at a dead end, on returning to the current node, or
					// at a node sharing the current node's daily id.
					for(;;)
					{
						tmpDgNode2.ChangeNodeAlpha(aChangeTime02);

						if(_changeStart == true)
						{
							tmpDgNode2.ChangeNodeActivate(true);
						}

						ArrayList tmpNextDgNodeList = tmpDgNode2.GetNextDgNodeList();
						if (tmpNextDgNodeList.Count == 0)
						{
							break;
						}

						tmpDgNode2 = (DgNode)tmpDgNode2.GetNextDgNodeList()[0];
						if(tmpDgNode2 == Pj1._dungeon.GetCurNode())
						{
							break;
						}
						if(tmpDgNode2._dailyDataId._dailyId != -1 && tmpDgNode2._dailyDataId._dailyId == Pj1._dungeon.GetCurNode()._dailyDataId._dailyId)
						{
							break;
						}
					}


					_changeStart = false;
					// aTime is clamped to exactly 0 above, so this commit runs on the frame the
					// timer runs out.
					if(aTime == 0.0f)
					{
						Pj1._dungeon._userMarkerData._pathChoiceSelNo = _buttonChoice;
						Pj1._dungeon._curPathId = nodeId._pathId;
						_changeTimer = 0.0f;
					}
				}
			}
		}
	}


	public override void LateUpdate()
	{
	}


	public override bool IsEnd()
	{
		if (Pj1._dungeon._userMarkerData._curNode.GetNodeType() == DgNode.Type.Monster
			&& !Pj1._dungeon._userMarkerData._curNode._monsterNodeData._isWin
			&& !Pj1._dungeon._userMarkerData._curNode._monsterNodeData._isRetry)
		{
			return (true);
		}

		if (Pj1._dungeon._userMarkerData._pathChoiceSelNo != -1)
		{
			// Only buttons 1 and 2 exist, so any other committed value is rejected.
			Util.Assert(Pj1._dungeon._userMarkerData._pathChoiceSelNo == 1 || Pj1._dungeon._userMarkerData._pathChoiceSelNo == 2);
			return (true);
		}

		return (false);
	}

	/// <summary>
	/// First click: the clicked arrow plays state 5 and the other state 4, and the fade timer is
	/// armed. Any later click picks the branch.
	/// </summary>
	public void OnClick(GameObject uiObj)
	{
		if(_bPush == false)
		{
			switch (uiObj.name)
			{
			case "PathSel01Button":
			{
				SkeletonAnimation playerSkeletonAnimation01 = Pj1._dungeon._pathShow01Go.GetComponent<SkeletonAnimation>();
				Ani.Play(playerSkeletonAnimation01, AngleAnimation(_button01Angle, 5));
				SkeletonAnimation playerSkeletonAnimation02 = Pj1._dungeon._pathShow02Go.GetComponent<SkeletonAnimation>();
				Ani.Play(playerSkeletonAnimation02, AngleAnimation(_button02Angle, 4));

				_changeTimer = Pj1._dungeon._dungeonUi._cpDungeonPlayData._dailydungeonPathChangeTime;
				_changeStart = true;
				break;
			}
			case "PathSel02Button":
			{
				SkeletonAnimation playerSkeletonAnimation01 = Pj1._dungeon._pathShow01Go.GetComponent<SkeletonAnimation>();
				Ani.Play(playerSkeletonAnimation01, AngleAnimation(_button01Angle, 4));
				SkeletonAnimation playerSkeletonAnimation02 = Pj1._dungeon._pathShow02Go.GetComponent<SkeletonAnimation>();
				Ani.Play(playerSkeletonAnimation02, AngleAnimation(_button02Angle, 5));

				_changeTimer = Pj1._dungeon._dungeonUi._cpDungeonPlayData._dailydungeonPathChangeTime;
				_changeStart = true;
				break;
			}
			}
			// Set even when the clicked object is neither button, so the next click of any button
			// counts as the choice.
			_bPush = true;
		}
		else
		{
			switch (uiObj.name)
			{
			case "PathSel01Button":
				// The same button need not be clicked twice; whichever button is clicked second
				// decides.
				_buttonChoice = 1;

				SkeletonAnimation playerSkeletonAnimation01 = Pj1._dungeon._pathShow01Go.GetComponent<SkeletonAnimation>();
				Ani.Play(playerSkeletonAnimation01, AngleAnimation(_button01Angle, 3));
				SkeletonAnimation playerSkeletonAnimation02 = Pj1._dungeon._pathShow02Go.GetComponent<SkeletonAnimation>();
				Ani.Play(playerSkeletonAnimation02, AngleAnimation(_button02Angle, 2));

				// Both buttons are hidden here, so no further clicks reach this handler after a
				// choice.
				Pj1._dungeon._pathSel01Button.SetActive(false);
				Pj1._dungeon._pathSel02Button.SetActive(false);
				break;

			case "PathSel02Button":
				_buttonChoice = 2;

				SkeletonAnimation playerSkeletonAnimation03 = Pj1._dungeon._pathShow01Go.GetComponent<SkeletonAnimation>();
				Ani.Play(playerSkeletonAnimation03, AngleAnimation(_button01Angle, 2));
				SkeletonAnimation playerSkeletonAnimation04 = Pj1._dungeon._pathShow02Go.GetComponent<SkeletonAnimation>();
				Ani.Play(playerSkeletonAnimation04, AngleAnimation(_button02Angle, 3));

				Pj1._dungeon._pathSel01Button.SetActive(false);
				Pj1._dungeon._pathSel02Button.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// Maps an angle to a clip name by quadrant for each state: 0 Appear, 1 Idle, 2 Fadeout, 3
	/// Fadeout_Choice, 4 Hover, 5 HoverOut. An angle of exactly 90, 180 or 270 falls into the lower
	/// bucket, and anything above 270 gives LU. An unknown state returns "Empty".
	/// </summary>
	private string AngleAnimation(float angle, int state)
	{
		switch(state)
		{
		case 0:
			{
				if(angle <= 90.0f)					return ("Arrow_Appear_RU");
				if(angle > 90.0f && angle <= 180.0f)return ("Arrow_Appear_LD");
				if(angle > 180.0f && angle <= 270.0f)return ("Arrow_Appear_RD");
				return ("Arrow_Appear_LU");
			}
		case 1:
			{
				if(angle <= 90.0f)					return ("Arrow_Idle_RU");
				if(angle > 90.0f && angle <= 180.0f)return ("Arrow_Idle_RD");
				if(angle > 180.0f && angle <= 270.0f)return ("Arrow_Idle_LD");
				return ("Arrow_Idle_LU");
			}
		case 2:
			{
				if(angle <= 90.0f)					return ("Arrow_Fadeout_RU");
				if(angle > 90.0f && angle <= 180.0f)return ("Arrow_Fadeout_RD");
				if(angle > 180.0f && angle <= 270.0f)return ("Arrow_Fadeout_LD");
				return ("Arrow_Fadeout_LU");
			}
		case 3:
			{
				if(angle <= 90.0f)					return ("Arrow_Fadeout_Choice_RU");
				if(angle > 90.0f && angle <= 180.0f)return ("Arrow_Fadeout_Choice_RD");
				if(angle > 180.0f && angle <= 270.0f)return ("Arrow_Fadeout_Choice_LD");
				return ("Arrow_Fadeout_Choice_LU");
			}
		case 4:
			{
				if(angle <= 90.0f)					return ("Arrow_Hover_RU");
				if(angle > 90.0f && angle <= 180.0f)return ("Arrow_Hover_RD");
				if(angle > 180.0f && angle <= 270.0f)return ("Arrow_Hover_LD");
				return ("Arrow_Hover_LU");
			}
		case 5:
			{
				if(angle <= 90.0f)					return ("Arrow_HoverOut_RU");
				if(angle > 90.0f && angle <= 180.0f)return ("Arrow_HoverOut_RD");
				if(angle > 180.0f && angle <= 270.0f)return ("Arrow_HoverOut_LD");
				return ("Arrow_HoverOut_LU");
			}
		}
		return ("Empty");
	}
}
