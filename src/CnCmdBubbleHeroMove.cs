/*
 * Moves a bubble-manager hero's frame transform in a straight line from its local position to a
 * target over a duration. Activate picks the target and duration from the command name, can flip
 * the hero's facing, and records the start time. Update interpolates the position each frame, and
 * IsEnd reports when the duration has passed. Deactivate snaps the frame to the target and returns
 * the hero to Idle. For the field variant, Update and Deactivate also rewrite world x and z from
 * dungeon tile-map values.
 */
using UnityEngine;
using System.Collections.Generic;

public class CnCmdBubbleHeroMove : CnCmd {
	// 이동시작 시간
	private float		_activeTime;
	
	// 이동에 걸리는 시간
	private float		_walkDur = 1.0f;
	
	// 히어로 트랜스폼.
	private Transform	_heroFrameTr;
	
	// 이동시작시 트랜스폼 위치
	private Vector3		_originPos;
	
	// 이동 종료시 트랜스폼 위치
	private Vector3		_targetPos;

	
	public CnCmdBubbleHeroMove( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		string cmd = _cmdNode[_cinemaPlayer._cmdIndexOf];
		string heroId = _cmdNode[_cinemaPlayer._actorIdIndexOf];
		string cellx = GetParam(1);
		string dir = GetParam(2);
		
		// A command name matching no case leaves _targetPos at the zero vector and _walkDur at its
		// 1-second default.
		switch( cmd) {
		case "hero_move": // 이전위치에서 x만큼 이동
			// An "x,y" parameter is read as a cell pair and turned into a screen position.
			// Otherwise it is a float offset added to the marker's world x, so "2.5" targets 2.5
			// units right of the marker.
			if( cellx.Contains(",") ) { // x, y 좌표가 지정된 경우 해당 셀로 이동
				int moveCellX = System.Convert.ToInt32(cellx.Substring( 0 , cellx.IndexOf(",")));
				int moveCellY = System.Convert.ToInt32(cellx.Substring( cellx.IndexOf(",")+1));
				_targetPos = Util.GetScrPos( moveCellX , moveCellY , 1f );
			}
			else {
				_targetPos = _cinemaPlayer._bubbleMgr.GetMarkerGo().transform.position;
				_targetPos.x += System.Convert.ToSingle(cellx);
			}
			
			
			SkeletonAnimation ani1 = _cinemaPlayer._bubbleMgr.GetHeroData(heroId)._heroGo.transform.GetComponent<SkeletonAnimation>();
			Ani.Play( ani1 , "Walk" );
			// The move lasts exactly one play of the Walk clip.
			_walkDur =Ani.GetDur( ani1 , "Walk" );
			break;

		case "hero_move_on_cell": // x, y 좌표로 이동
			// This case needs a comma; without one IndexOf returns -1 and Substring throws.
			string val0 = cellx.Substring( 0 , cellx.IndexOf(","));
			string val1 = cellx.Substring( cellx.IndexOf(",")+1);
			
			int cellX = System.Convert.ToInt32(val0);
			int cellY = System.Convert.ToInt32(val1);
			
			_targetPos = Util.GetScrPos( cellX , cellY , 1f );			
			SkeletonAnimation ani2 = _cinemaPlayer._bubbleMgr.GetHeroData(heroId)._heroGo.transform.GetComponent<SkeletonAnimation>();
			Ani.Play( ani2 , "Walk" );
			_walkDur =Ani.GetDur( ani2 , "Walk" );
			break;

		case "hero_move_on_field": // x, y 좌표로 이동
			_targetPos = _cinemaPlayer._bubbleMgr.GetMarkerGo().transform.position;
			// Both offsets are added to the marker's world position, so "1,-0.5" means one right
			// and half down. The duration is a fixed half second, and no walk animation is
			// started.
			_targetPos.x += System.Convert.ToSingle(cellx.Substring( 0 , cellx.IndexOf(",")));
			_targetPos.y += System.Convert.ToSingle(cellx.Substring( cellx.IndexOf(",")+1));
			
			_walkDur = 0.5f;
			break;

		}
		
		
		
		// Update and IsEnd both measure elapsed time from this start time.
		_activeTime = Time.time;


		_heroFrameTr = _cinemaPlayer._bubbleMgr.GetHeroData(heroId)._frameGo.transform;
		// The lerp starts from the frame's local position at activation.
		_originPos = _heroFrameTr.localPosition;
		
		
		// dirx 설정이 있다면 방향 반대로 변경
		if( ( dir != string.Empty ) && ( dir != "0" ) ) {
			// Only "1" or "-1" are expected here. The frame's x scale sign is flipped only when it
			// differs from the requested sign; an empty parameter or "0" leaves facing unchanged.
			Util.Assert( (dir=="1") || (dir=="-1") , string.Empty );
			Vector3 scl = _heroFrameTr.localScale;
			if( (dir=="1") && (scl.x<0) || (dir=="-1") && (scl.x>0) ) {
				scl.x *= -1;
				_heroFrameTr.localScale = scl;
			}
		}
		
	}
		
	/// <summary>
	/// Snaps the frame to the exact target, so the next move starts there even if the last Update
	/// stopped short. For the field variant, world x and z are then recomputed the same way as in
	/// Update.
	/// </summary>
	override public void Deactivate() {
		// 다음번 이동을 위해 위치 강제로 고정시키고
		_heroFrameTr.localPosition = _targetPos;
		
		//z값 강제변경 필야
		
		if(_cmdNode[_cinemaPlayer._cmdIndexOf] == "hero_move_on_field")
		{
			//포지션 갱신
			Vector3 pos = _heroFrameTr.position;
			// As an example, with tile size 1, tile scale 0.98 (so fyscl is 1), maxTileX 10, x 2
			// and y -3: tempZ = (2 + 10*3)*0.001 = 0.032, which is negated to -0.032. Then 0.4 is
			// added if the frame is above the user marker in y and subtracted otherwise, giving
			// 0.368 or -0.432.
			float fyscl = 0.98f / Pj1._dungeon._tileMapMgr._tileScale;
			
			// World x is multiplied by the tile size and written back as the new x, and the z
			// formula uses this scaled value.
			float moveX = ((pos.x * Pj1._dungeon._tileMapMgr._tileMap._tileSize));
			float moveZ = (pos.y );
			
			float tempZ = (((moveX * fyscl)+ ((Pj1._dungeon._tileMapMgr._tileMap._maxTileX )* Mathf.Abs(moveZ * fyscl)))*0.001f);
			
			tempZ = -tempZ * fyscl;
			
			Vector3 myPosition = Pj1._dungeon._userMarkerData._marker.transform.position;
			
			if(myPosition.y < pos.y)
			 	tempZ = tempZ + 0.4f;
			else
				tempZ = tempZ - 0.4f;
			
			_heroFrameTr.position = new Vector3(moveX,pos.y,tempZ);
		}
		
		// 히어로 애니메이션 상태 바꾼다.
		string heroId = _cmdNode[_cinemaPlayer._actorIdIndexOf];
		SkeletonAnimation ani = _cinemaPlayer._bubbleMgr.GetHeroData(heroId)._heroGo.transform.GetComponent<SkeletonAnimation>();
		Ani.Play( ani , "Idle" );
	}
	
	/// <summary>
	/// Completion uses elapsed time rather than the last interpolated position; Deactivate supplies
	/// the exact final position.
	/// </summary>
	override public bool IsEnd() {
		float elapsed = (Time.time - _activeTime);
		if( elapsed >= _walkDur ) return true;
		return false;
	}
	
	override public void Update() {
		float elapsed = (Time.time - _activeTime);
		// The ratio is clamped to 1 so a late frame never overshoots. For example, 0.25 s into a
		// 0.5 s walk puts the frame halfway from origin to target.
		float ratio = Mathf.Min( elapsed / _walkDur , 1f);
		
		// 이동해야할 거리 , 정지 위치에서 시작 위치 뺌.
		Vector3 dist = _targetPos - _originPos;

		// 현재 위치 = 시작 위치 + 이동거리 * 속도%
		Vector3 curPos = _originPos + ( dist * ratio );
		_heroFrameTr.localPosition = curPos;
		
		//이동후 z값 강제조정
		if(_cmdNode[_cinemaPlayer._cmdIndexOf] == "hero_move_on_field")
		{
			// This is the same z recomputation as in Deactivate, run every frame so depth follows
			// the hero while it moves.
			Vector3 pos = _heroFrameTr.position;
			float fyscl = 0.98f / Pj1._dungeon._tileMapMgr._tileScale;
			
			float moveX = ((pos.x * Pj1._dungeon._tileMapMgr._tileMap._tileSize));
			float moveZ = (pos.y );
			
			float tempZ = (((moveX * fyscl)+ ((Pj1._dungeon._tileMapMgr._tileMap._maxTileX )* Mathf.Abs(moveZ * fyscl)))*0.001f);
			
			tempZ = -tempZ * fyscl;
			
			Vector3 myPosition = Pj1._dungeon._userMarkerData._marker.transform.position;
			
			if(myPosition.y < pos.y)
			 	tempZ = tempZ + 0.4f;
			else
				tempZ = tempZ - 0.4f;
			
			_heroFrameTr.position = new Vector3(moveX,pos.y,tempZ);
		}
	}
}
