/*
 * Makes the current node bob. The user marker, the node's type object and every tile piece held by
 * the node's NodeControlComponent are pushed down along y, then eased back to where they started.
 * Activate records each object with its starting position. Update drives a timer up to _maxTime
 * and back down to zero, rebuilding every position from the stored start each frame. IsEnd reports
 * when the return pass reaches zero, and Deactivate drops the recorded list.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeDailyNodeMove : NodeEvent
{
	//--------------------------------
	private float _maxTime = 0.15f;
	/// <summary>
	/// Each phase lasts _maxTime seconds, so the whole bob takes about 0.3 s; _moveDistance is the
	/// depth in world units at the lowest point.
	/// </summary>
	private float _moveDistance = 0.15f;
	private float _timer;

	/// <summary>
	/// Pairs a moved GameObject with the position it had at Activate; every frame's offset is
	/// measured from that position.
	/// </summary>
	private class ControlObjectList
	{
		public GameObject obj;
		public Vector3 _oldPosition;
	}
	private List<ControlObjectList> _controlObjectList = new List<ControlObjectList>();

	private bool _upFlag;

	//--------------------------------

	public override string GetNodeEventType() { return "NeDailyNodeMove"; }
	
	// Activate.
	public override void Activate()
	{
		//@ 1. 控制するオブジェクトを抽出する
		ControlObjectList list = new ControlObjectList();
		list.obj = Pj1._dungeon._userMarkerData._marker;
		list._oldPosition = Pj1._dungeon._userMarkerData._marker.transform.position;
		_controlObjectList.Add( list );

		//-- もしマーカーより上にいる場合は紐付いている上物も移動させる
		if( Pj1._dungeon._userMarkerData._curNode._typeObjGo != null ){
			ControlObjectList itemlist = new ControlObjectList();
			itemlist.obj = Pj1._dungeon._userMarkerData._curNode._typeObjGo;
			itemlist._oldPosition = itemlist.obj.transform.position;
			_controlObjectList.Add( itemlist );
		}

		// Tile pieces are collected only when the node GameObject has a NodeControlComponent. Each
		// of the five instance dictionaries then adds all of its transforms.
		NodeControlComponent nodeControlComponent = Pj1._dungeon._userMarkerData._curNode.GetNodeGo().GetComponent<NodeControlComponent>();
		if( nodeControlComponent != null ){
			if( nodeControlComponent._tileData._tileInstance != null ){
				ControlObjectList tilelist = new ControlObjectList();
				tilelist.obj = nodeControlComponent._tileData._tileInstance.gameObject;
				tilelist._oldPosition = nodeControlComponent._tileData._tileInstance.position;
				_controlObjectList.Add( tilelist );
			}
			foreach( Transform obj in nodeControlComponent._tileData._tileSubInstances.Values ){
				ControlObjectList sublist = new ControlObjectList();
				sublist.obj = obj.gameObject;
				sublist._oldPosition = obj.position;
				_controlObjectList.Add( sublist );
			}
			foreach( Transform obj in nodeControlComponent._tileData._tileTkObjInstances.Values ){
				ControlObjectList tkobjlist = new ControlObjectList();
				tkobjlist.obj = obj.gameObject;
				tkobjlist._oldPosition = obj.position;
				_controlObjectList.Add( tkobjlist );
			}
			foreach( Transform obj in nodeControlComponent._tileData._upperTkObjInstances.Values ){
				ControlObjectList tkobjlist = new ControlObjectList();
				tkobjlist.obj = obj.gameObject;
				tkobjlist._oldPosition = obj.position;
				_controlObjectList.Add( tkobjlist );
			}
			foreach( Transform obj in nodeControlComponent._tileData._tileObjInstances.Values ){
				ControlObjectList objlist = new ControlObjectList();
				objlist.obj = obj.gameObject;
				objlist._oldPosition = obj.position;
				_controlObjectList.Add( objlist );
			}
			foreach( Transform obj in nodeControlComponent._tileData._upperObjInstances.Values ){
				ControlObjectList objlist = new ControlObjectList();
				objlist.obj = obj.gameObject;
				objlist._oldPosition = obj.position;
				_controlObjectList.Add( objlist );
			}
		}
		_timer = 0;
	}

	// Deactivate.
	public override void Deactivate()
	{
		_controlObjectList.Clear();
	}

	// Update.
	private bool isEnd = false;
	public override void Update()
	{
		if( isEnd ){ return; }
		//@ 2.イベントを再生する
		if( !_upFlag ){
			//-- 上にあげる
	        _timer += Time.deltaTime;
			if( _timer >= _maxTime ){ _timer = _maxTime; }
			float rate = _timer / _maxTime;
			// Eases out with exponent 0.6. For example, halfway (rate 0.5) gives 0.5^0.6 ≈ 0.66,
			// so the objects are already about 0.099 units down.
			float moveDistance = _moveDistance * Mathf.Pow( rate, 0.6f );
			for( int i=0; i<_controlObjectList.Count; i++ ){
				// Only y changes; x and z are kept from the stored start.
				_controlObjectList[i].obj.transform.position = new Vector3( _controlObjectList[i]._oldPosition.x, _controlObjectList[i]._oldPosition.y - moveDistance, _controlObjectList[i]._oldPosition.z );
			}
			//-- もどす
			if( _timer == _maxTime ){
				_upFlag = true;
			}
		}else{
			//-- もとにもどす
	        _timer -= Time.deltaTime;
			if( _timer < 0 ){ _timer = 0; }
			float rate = _timer / _maxTime;
			// The return pass uses the same easing run backwards, so descent and return mirror
			// each other.
			float moveDistance = _moveDistance * Mathf.Pow( rate, 0.6f );
			for( int i=0; i<_controlObjectList.Count; i++ ){
				// At rate 0 the offset is zero, so the last frame puts every object exactly back
				// on its stored position.
				_controlObjectList[i].obj.transform.position = new Vector3( _controlObjectList[i]._oldPosition.x, _controlObjectList[i]._oldPosition.y - moveDistance, _controlObjectList[i]._oldPosition.z );
			}
			if( _timer == 0 ){
				// Once this is set, Update returns at once and IsEnd reports true.
				isEnd = true;
			}
		}
	}

	// LateUpdate.
    public override void LateUpdate()
    {
    }

	// End判定.
	public override bool IsEnd()
	{
		return isEnd;
	}
}
