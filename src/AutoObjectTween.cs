/*
 * Moves, rotates and scales the object from a start value to an end value each time it is enabled,
 * and each channel waits for its own delay. OnEnable resets the progress weights and starts three
 * delay coroutines that set the per-channel finish flags. Update then advances each released
 * channel and lerps it toward its target. A channel's On flag clears once the transform equals its
 * target, and when all are clear with auto-disable set, the component turns itself off.
 */
using UnityEngine;
using System.Collections;

public class AutoObjectTween : MonoBehaviour
{
	public bool _autoDisable = false;	
	public bool _autoTweenPosition = false;
	public Vector3 _fromPosition = Vector3.zero;
	public Vector3 _toPosition = Vector3.zero;
	public float _positionSpeed = 0.0f;
	public float _positionDelay = 0.0f; 
	
	public bool _autoTweenRotation = false;
	public Vector3 _fromRotation = Vector3.zero;
	public Vector3 _toRotation = Vector3.zero;
	public float _rotationSpeed = 0.0f;
	public float _rotationDelay = 0.0f; 
	
	public bool _autoTweenScale = false;
	public Vector3 _fromScale = Vector3.zero;
	public Vector3 _toScale = Vector3.zero;
	public float _scaleSpeed = 0.0f;
	public float _scaleDelay = 0.0f; 
	
	private float _weightPosition = 0.0f;
	private float _weightRotation = 0.0f;
	private float _weightScale = 0.0f;
	
	private bool TweenPositionOn = false;
	private bool TweenRotationOn = false;
	private bool TweenScaleOn = false;
	
	private bool _positionDelayFinish = false; 	
	private bool _rotationDelayFinish = false; 
	private bool _scaleDelayFinish = false; 
	
	
	void OnEnable()
	{
		_weightPosition = 0.0f;
		_weightRotation = 0.0f;
		_weightScale = 0.0f;
		
		if(_autoTweenPosition == true)
		{
			TweenPositionOn = true;		
		}
		
		if(_autoTweenRotation == true)
		{
			TweenRotationOn = true;
		}
		
		if(_autoTweenScale == true)
		{
			TweenScaleOn = true;
		}
		
		_positionDelayFinish = false;
		_rotationDelayFinish = false;
		_scaleDelayFinish = false;
		
		StartCoroutine(TweenPositionDelay());
		StartCoroutine(TweenRotationDelay());
		StartCoroutine(TweenScaleDelay());
	}
	
	void Update()
	{
		// A channel whose auto flag is off never sets its On flag, so it counts as finished here.
		if(TweenPositionOn == false && TweenScaleOn == false && TweenRotationOn == false && _autoDisable == true)
		{
			gameObject.GetComponent<AutoObjectTween>().enabled = false;
		}
		
		
		if(_autoTweenPosition == true && _positionDelayFinish == true)
		{
			// Speed is weight per second, so a tween lasts 1/speed seconds: at speed 2 the weight
			// reaches 1 after 0.5 s, and at speed 0 it never moves. Lerp clamps weights above 1,
			// so the final value equals the target exactly and the check below can pass.
			_weightPosition += Time.deltaTime * _positionSpeed;
			gameObject.transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, _weightPosition);
			
			if(gameObject.transform.localPosition == _toPosition)
			{
				TweenPositionOn = false;
			}
		}	
		
		if(_autoTweenRotation == true && _rotationDelayFinish == true)
		{	
			_weightRotation += Time.deltaTime * _rotationSpeed;
			// Interpolates raw Euler angles one component at a time and writes the world rotation,
			// unlike the local position and scale channels.
			gameObject.transform.eulerAngles = Vector3.Lerp(_fromRotation, _toRotation, _weightRotation); ;
			
			if(gameObject.transform.eulerAngles == _toRotation)
			{
				TweenRotationOn = false;
			}
		}	
		
		if(_autoTweenScale == true && _scaleDelayFinish == true)
		{
			_weightScale += Time.deltaTime * _scaleSpeed;
			gameObject.transform.localScale = Vector3.Lerp(_fromScale, _toScale, _weightScale);
			
			if(gameObject.transform.localScale == _toScale)
			{
				TweenScaleOn = false;
			}
		}		
	}
	
	/// <summary>
	/// With a delay of 0, the release still comes on a later frame, not in the enabling frame.
	/// </summary>
	IEnumerator TweenPositionDelay()
	{	
		yield return new WaitForSeconds(_positionDelay);
		_positionDelayFinish = true;
	}
	
	IEnumerator TweenRotationDelay()
	{
		yield return new WaitForSeconds(_rotationDelay);
		_rotationDelayFinish = true;		
	}
	
	IEnumerator TweenScaleDelay()
	{
		yield return new WaitForSeconds(_scaleDelay);
		_scaleDelayFinish = true;
	}
}
