/*
 * Moves an object along a looping path made of its children named 0, 1, 2 and so on, taking
 * _actionTime seconds per loop, and turns it left or right by direction of travel. Awake stores
 * the children's local positions and the object's start position; Update adds them together and
 * maps elapsed time onto a segment and a point within it.
 */
using UnityEngine;
using System.Collections;

public class ShipMoveComtrol : MonoBehaviour
{
	public float _actionTime	= 30.0f;	
	
	private float _timer			= 0.0f;
	private float _actionTimeList 	= 0.0f;	
	
	private ArrayList _positionList 		= new ArrayList();
	private Vector3 _oldPosition		= Vector3.zero;
	
    void Awake()
	{
		//액션 시간을 잰다.
		for(int ii=1; ii<transform.childCount; ii++)
		{
			Vector3 a = transform.FindChild(""+(ii-1)).transform.localPosition;
			Vector3 b = transform.FindChild(ii+"").transform.localPosition;
			_actionTimeList += Vector3.Distance(a, b);
		}
		
		//리스트에 오브젝트를 담는다.
		for(int ii=0; ii<transform.childCount; ii++)
		{
			_positionList.Add(transform.FindChild(ii+"").transform.localPosition);
		}

        _oldPosition = transform.localPosition;        
	}
	
	void Update ()
	{
		_timer += Time.deltaTime;
		if(_timer >= _actionTime)
			_timer = 0;
		
		//진행
		float length = (_timer/_actionTime);
		
		// Time is spread evenly over segments whatever their lengths: with 5 points and 30 s, t =
		// 12 s gives 0.4 of a loop, and 4 × 0.4 = 1.6 puts the object 60% of the way from point 1
		// to point 2.
		float length2 = ((_positionList.Count-1) * length);		
		int index = (int)length2;
		length2 -=  (int)length2;
		
		
		Vector3 start	= (Vector3)_oldPosition + (Vector3)_positionList[index];
		Vector3 end		= (Vector3)_oldPosition + (Vector3)_positionList[index+1];
	
		
		float allLength 	= Vector3.Distance(start, end);
		float nowLength 	= allLength * length2;
		
		Vector3 normalPos 	= Vector3.Normalize(end-start);	
		transform.localPosition = (start + (normalPos*nowLength));
		
		
		// Any leftward movement turns the object 180 degrees about Y; otherwise it faces forward.
		if(normalPos.x < 0 )	
			transform.localRotation = Quaternion.AngleAxis(180f, new Vector3(0, 1, 0));
		else
			transform.localRotation = Quaternion.AngleAxis(0.0f, new Vector3(0, 1, 0));
		
	}

	void Destroy()
	{
		_positionList.Clear();		
	}
}
