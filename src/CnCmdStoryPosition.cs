/*
 * Moves the dungeon map camera, and the user marker if param 4 asks for it, to a story point, then
 * ends once the optional timer runs out and the camera stops. "story_position" takes an "x,y"
 * offset from the cinema player's previous marker position. "story_position_node" takes a node
 * number. Param 3 sets the camera move duration until Deactivate restores it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CnCmdStoryPosition : CnCmd
{
	public CnCmdStoryPosition(List<string> cmdNode, CinemaPlayer cinemaPlayer) : base(cmdNode, cinemaPlayer)
	{
	}

	public override void Activate()
	{
		Util.Assert(!(Pj1._dungeon == null), string.Empty);
		string param = base.GetParam(1);
		string param2 = base.GetParam(2);
		// If this is empty or "0", the timer stays at 0, so Update ends the command on its first
		// call.
		if (param2 != string.Empty && param2 != "0")
		{
			this._timer = (float)Convert.ToDouble(param2);
		}
		// Saved before param 3 can change it, so Deactivate can put it back.
		this._preCameraSpeed = Pj1._dungeon._dungeonUi._cpDungeonPlayData._cameraMoveDuration;
		string param3 = base.GetParam(3);
		if (param3 != string.Empty)
		{
			Pj1._dungeon._dungeonUi._cpDungeonPlayData._cameraMoveDuration = (float)Convert.ToDouble(param3);
		}
		bool moveMarker = false;
		string param4 = base.GetParam(4);
		if (param4 != string.Empty && param4 != "0")
		{
			moveMarker = true;
		}
		if (base.GetCmd() == "story_position")
		{
			Vector2 position = this._cinemaPlayer._preMarkerPosition;
			Vector3 screenRateVector = Pj1._gameMgr.GetScreenRateVector();
			// The text must contain a comma, e.g. "2,-1" with a screen rate of (1.5, 1) adds 3 to
			// x and -1 to y.
			position.x += Convert.ToSingle(param.Substring(0, param.IndexOf(","))) * screenRateVector.x;
			position.y += Convert.ToSingle(param.Substring(param.IndexOf(",") + 1)) * screenRateVector.y;
			if (moveMarker)
			{
				if (Pj1._dungeon != null && Pj1._dungeon._tileMapMgr != null)
				{
					// With a tile map, x is multiplied by the tile size, and z is built from x and
					// |y| times the map's max tile x, scaled by 0.001.
					float scale = 0.98f / Pj1._dungeon._tileMapMgr._tileScale;
					float markerX = position.x * Pj1._dungeon._tileMapMgr._tileMap._tileSize;
					float depth = (markerX * scale + Pj1._dungeon._tileMapMgr._tileMap._maxTileX * Mathf.Abs(position.y * scale)) * 0.001f;
					Pj1._dungeon._userMarkerData._marker.transform.position = new Vector3(markerX, position.y, -depth * scale);
				}
				else
				{
					Pj1._dungeon._userMarkerData._marker.transform.position = position;
				}
			}
			// The camera aims 0.3 units above the point.
			Pj1._dungeon._mapCamController.MoveCamera(new Vector2(position.x, position.y + 0.3f));
		}
		else if (base.GetCmd() == "story_position_node")
		{
			DgNode.NodeId nodeId = new DgNode.NodeId(0, Convert.ToInt32(param));
			Vector3 pos = Pj1._dungeon.GetNode(nodeId).GetPos();
			if (moveMarker)
			{
				Pj1._dungeon._userMarkerData._marker.transform.position = pos;
			}
			Pj1._dungeon._mapCamController.MoveCamera(new Vector2(pos.x, pos.y));
		}
	}

	public override void Deactivate()
	{
		Pj1._dungeon._dungeonUi._cpDungeonPlayData._cameraMoveDuration = this._preCameraSpeed;
	}

	public override bool IsEnd()
	{
		// Both the timer and the camera movement must have finished.
		return this._isEnd && !Pj1._dungeon._mapCamController.IsMoving();
	}

	public override void Update()
	{
		if (this._timer > 0f)
		{
			this._timer -= Time.deltaTime;
			if (this._timer <= 0f)
			{
				this._isEnd = true;
				this._timer = 0f;
			}
		}
		else
		{
			this._isEnd = true;
		}
	}

	private float _timer;

	private float _distance;

	private float _preCameraSpeed;

	private bool _isEnd;
}
