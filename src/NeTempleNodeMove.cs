/*
 * Makes the tile under the player marker dip and spring back. Activate records the world position
 * of the marker, the node's type object and every tile piece held by the node's
 * NodeControlComponent. Update then moves all of them down and back up by the same offset. The
 * event ends once the offset returns to zero, which leaves every object at its recorded position.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeTempleNodeMove : NodeEvent
{
	private bool isEnd = false;
	private float _timer;
	
	private bool _upFlag;
	
	/// <summary>
	/// Seconds for each half of the dip, so the full motion takes twice this.
	/// </summary>
	private float _maxTime = 0.15f;
	/// <summary>
	/// Largest downward offset in world units, reached at the bottom of the dip.
	/// </summary>
	private float _moveDistance = 0.15f;
	
	private List<ControlObjectList> _controlObjectList = new List<ControlObjectList>();
	
	/// <summary>
	/// Pairs an object with its world position at Activate, from which all later offsets are
	/// measured.
	/// </summary>
	private class ControlObjectList
	{
		public GameObject obj;
		public Vector3 _oldPosition;
	}
	
	public NeTempleNodeMove() : base()
	{
	}

	public override string GetNodeEventType()
	{
		return "NeDailyNodeMove";
	}

	public override void Activate()
	{
		ControlObjectList data = new ControlObjectList();
		data.obj = Pj1._dungeon._userMarkerData._marker;
		data._oldPosition = Pj1._dungeon._userMarkerData._marker.transform.position;
		_controlObjectList.Add(data);
		
		
		if (Pj1._dungeon._userMarkerData._curNode._typeObjGo != null)
		{
			ControlObjectList typeData = new ControlObjectList();
			typeData.obj = Pj1._dungeon._userMarkerData._curNode._typeObjGo;
			typeData._oldPosition = typeData.obj.transform.position;
			_controlObjectList.Add(typeData);
		}


		// Without a NodeControlComponent, only the marker and the type object move.
		NodeControlComponent nodeConCom = Pj1._dungeon._userMarkerData._curNode.GetNodeGo().GetComponent<NodeControlComponent>();
		if (nodeConCom != null)
		{
			if (nodeConCom._tileData._tileInstance != null)
			{
				ControlObjectList tileData = new ControlObjectList();
				tileData.obj = nodeConCom._tileData._tileInstance.gameObject;
				tileData._oldPosition = nodeConCom._tileData._tileInstance.position;
				_controlObjectList.Add(tileData);
			}
			
			foreach (Transform tf in nodeConCom._tileData._tileSubInstances.Values)
			{
				ControlObjectList tileSubData = new ControlObjectList();
				tileSubData.obj = tf.gameObject;
				tileSubData._oldPosition = tf.position;
				_controlObjectList.Add(tileSubData);
			}

			foreach (Transform tf in nodeConCom._tileData._tileTkObjInstances.Values)
			{
				ControlObjectList tileTkObj = new ControlObjectList();
				tileTkObj.obj = tf.gameObject;
				tileTkObj._oldPosition = tf.position;
				_controlObjectList.Add(tileTkObj);
			}

			foreach (Transform tf in nodeConCom._tileData._upperTkObjInstances.Values)
			{
				ControlObjectList upperTkObj = new ControlObjectList();
				upperTkObj.obj = tf.gameObject;
				upperTkObj._oldPosition = tf.position;
				_controlObjectList.Add(upperTkObj);
			}
			
			foreach (Transform tf in nodeConCom._tileData._tileObjInstances.Values)
			{
				ControlObjectList tileObj = new ControlObjectList();
				tileObj.obj = tf.gameObject;
				tileObj._oldPosition = tf.position;
				_controlObjectList.Add(tileObj);
			}
			
			foreach (Transform tf in nodeConCom._tileData._upperObjInstances.Values)
			{
				ControlObjectList upperObj = new ControlObjectList();
				upperObj.obj = tf.gameObject;
				upperObj._oldPosition = tf.position;
				_controlObjectList.Add(upperObj);
			}
		}
		
		

		
		_timer = 0;
	}

	public override void Deactivate()
	{
		_controlObjectList.Clear();
	}

	public override void Update()
	{
		
		if (isEnd) 
			return;
		
		if (!_upFlag)
		{
			_timer += Time.deltaTime;
			// The timer is clamped to _maxTime so the exact equality check below is reached and
			// the phase switches.
			if (_timer >= _maxTime)
			{
				_timer = _maxTime;
			}
			
			float currentRatio = ((_timer/_maxTime));
			// The offset follows ratio^0.6, so it moves fast at first and eases near the bottom.
			// For example, at half time 0.5^0.6 ≈ 0.66 gives about 0.099 of the 0.15 offset.
			float out_ypos = _moveDistance * Mathf.Pow(currentRatio, 0.6f);
			
			for (int i = 0; i < _controlObjectList.Count; i++)
			{
				// Only y changes. X and z are rewritten from the recorded position, so any other
				// movement of these objects during the dip is overridden.
				_controlObjectList[i].obj.transform.position = new Vector3(_controlObjectList[i]._oldPosition.x, _controlObjectList[i]._oldPosition.y-out_ypos, _controlObjectList[i]._oldPosition.z);
			}
			
			if (_timer == _maxTime)
			{
				_upFlag = true;
			}
		}
		else
		{
			_timer -= Time.deltaTime;
			// The timer counts back down and is clamped at 0, so the event ends with zero offset.
			if (_timer < 0)
			{
				_timer = 0;
			}
			
			float currentRatio = ((_timer/_maxTime));
			float out_ypos = _moveDistance * Mathf.Pow(currentRatio, 0.6f);

			for (int i = 0; i < _controlObjectList.Count; i++)
			{
				_controlObjectList[i].obj.transform.position = new Vector3(_controlObjectList[i]._oldPosition.x, _controlObjectList[i]._oldPosition.y-out_ypos, _controlObjectList[i]._oldPosition.z);
			}
			
			if (_timer == 0)
			{
				isEnd = true;
			}
		}
		
	}

	public override void LateUpdate()
	{
		
	}

	public override bool IsEnd()
	{
		return this.isEnd;
	}
}
