/*
 * Each enable snaps the object to the start position and restarts progress. Update then lerps
 * toward the finish at _spped weight per second and stays there once the weight passes 1.
 */
using UnityEngine;

public class Fx_ObjMove : MonoBehaviour 
{
	private float _weight = 0.0f;
	private Vector3 _refVaule = Vector3.zero;
	
	public Vector3 _startPosition = Vector3.zero;
	public Vector3 _finishPosition = Vector3.zero;
	public float _spped;
	
	void OnEnable()
	{
		_weight = 0.0f;
		gameObject.transform.localPosition = _startPosition;
	}
	
	void Update()
	{
		_weight += Time.deltaTime * _spped;
		gameObject.transform.localPosition = Vector3.Lerp(_startPosition, _finishPosition, _weight);
	}
}
