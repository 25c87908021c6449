/*
 * Fades the attached tk2d text mesh's alpha after a delay while keeping its RGB. Each enable
 * resets alpha to _fromAlphaValue, clears _changeOn and waits _delayTime. Update then steps alpha
 * toward _toAlphaValue at _changeSpeed per second until alpha reaches or passes that value.
 */
using UnityEngine;
using System.Collections;

public class Tk2DTextAlphaAnimation : MonoBehaviour
{
	public bool _changeOn;
	
	public float _fromAlphaValue;
	public float _toAlphaValue;
	public float _changeSpeed;

	public float _delayTime;

	private float _alphaValue;
	private float _colorR;
	private float _colorG;
	private float _colorB;


	void OnEnable()
	{
		_colorR = this.gameObject.GetComponent<tk2dTextMesh>().color.r;
		_colorG = this.gameObject.GetComponent<tk2dTextMesh>().color.g;
		_colorB = this.gameObject.GetComponent<tk2dTextMesh>().color.b;

		_changeOn = false;
		this.gameObject.GetComponent<tk2dTextMesh>().color = new Color(_colorR, _colorG, _colorB, _fromAlphaValue);
		_alphaValue = _fromAlphaValue;
		
		StartCoroutine(ChangeStart());
	}

	void Update()
	{
		// Alpha keeps the value of the step that crossed the target: at 0.98 with a 0.05 step it
		// ends at 1.03. Equal endpoints leave the colour as OnEnable set it.
		if(_changeOn && _fromAlphaValue < _toAlphaValue)
		{
			_alphaValue = _alphaValue + (Time.deltaTime * _changeSpeed);
			this.gameObject.GetComponent<tk2dTextMesh>().color = new Color(_colorR, _colorG, _colorB, _alphaValue);

			if(_alphaValue >= _toAlphaValue)
			{
				_changeOn = false;
			}
		}

		if(_changeOn && _fromAlphaValue > _toAlphaValue)
		{
			_alphaValue = _alphaValue - (Time.deltaTime * _changeSpeed);
			this.gameObject.GetComponent<tk2dTextMesh>().color = new Color(_colorR, _colorG, _colorB, _alphaValue);

			if(_alphaValue <= _toAlphaValue)
			{
				_changeOn = false;
			}
		}
	}
	
	IEnumerator ChangeStart()
	{
		yield return new WaitForSeconds(_delayTime);
		
		_changeOn = true;
	}
}
