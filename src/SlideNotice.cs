/*
 * Moves its object left each frame. Once x passes the target, it calls the finish callback and
 * snaps back to the start.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/SlideNotice")]
public class SlideNotice : MonoBehaviour
{
	public delegate void OnFinishEvent();
	public OnFinishEvent onFinishEvent;
	
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;
	public float speed = 100;
	void Start()
	{
	}
	
	void Update ()
	{
		Vector3 pos = this.transform.localPosition;
		// Dividing by the time scale cancels its effect on deltaTime. For example, speed 100 at
		// scale 0.5 moves about 200 units per second.
		pos.x -= speed * Time.deltaTime * (Time.timeScale == 0 ? 1 : 1/Time.timeScale);
		transform.localPosition = pos;
		
		if(pos.x < to.x)
		{
			if( onFinishEvent != null )
				onFinishEvent();
			transform.localPosition = from;
		}
	}
}
