using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves an object to a cell over the seconds given in the third parameter.
/// </summary>
public class CnCmdObjectMove : CnCmd {
	// 이동시작 시간
	private float		_activeTime;
	
	// 이동에 걸리는 시간
	private float		_moveDur;
	
	// 오브젝트 트랜스폼.
	private Transform	_objectFrameTr;
	
	// 이동시작시 트랜스폼 위치
	private Vector3		_originPos;
	
	// 이동 종료시 트랜스폼 위치
	private Vector3		_targetPos;

	
	public CnCmdObjectMove( List<string> cmdNode , CinemaPlayer cinemaPlayer ) : base( cmdNode , cinemaPlayer) {
	}
	
	override public void Activate() {
		string objectId = GetActorId();
		string targetCell = GetParam(1);
		string dir = GetParam(2);
		string sDur = GetParam(3);
		
		// The first parameter must be "x,y". Without a comma this throws.
		int toCellX = System.Convert.ToInt32(targetCell.Substring( 0 , targetCell.IndexOf(",")));
		int toCellY = System.Convert.ToInt32(targetCell.Substring( targetCell.IndexOf(",")+1));
			
		
		_activeTime = Time.time;

		// 대상 오브젝트 트랜스폼 발견
		_objectFrameTr = _cinemaPlayer._bubbleMgr.GetObjectData(objectId).transform;
		
		// 위치시작초기화
		_originPos = _objectFrameTr.localPosition;

		// 목표 배치위치 획득
		_targetPos = Util.GetScrPos( toCellX , toCellY , 1f );		
		
		// dirx 설정이 있다면 방향 반대로 변경
		if( dir != null ) {
			Util.Assert( (dir=="1") || (dir=="-1") , string.Empty );
			Vector3 scl = _objectFrameTr.localScale;
			if( (dir=="1") && (scl.x<0) || (dir=="-1") && (scl.x>0) ) {
				scl.x *= -1;
				_objectFrameTr.localScale = scl;
			}
		}

		// 이동 시간 획득
		_moveDur = (float)System.Convert.ToDouble(sDur);
	}
		
	override public void Deactivate() {
		// 다음번 이동을 위해 위치 강제로 고정시키고
		_objectFrameTr.localPosition = _targetPos;
	}
	
	override public bool IsEnd() {
		float elapsed = (Time.time - _activeTime);
		if( elapsed >= _moveDur ) return true;
		return false;
	}
	
	override public void Update() {
		float elapsed = (Time.time - _activeTime);
		// A zero duration makes the ratio NaN or infinity before the cap.
		float ratio = Mathf.Min( elapsed / _moveDur , 1f);
		
		// 이동해야할 거리 , 정지 위치에서 시작 위치 뺌.
		Vector3 dist = _targetPos - _originPos;

		// 현재 위치 = 시작 위치 + 이동거리 * 속도%
		Vector3 curPos = _originPos + ( dist * ratio );
		_objectFrameTr.localPosition = curPos;
	}
}
