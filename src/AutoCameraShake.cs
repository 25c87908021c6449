/*
 * Each time the component is enabled, it waits _delayTime seconds and then plays the _aniName
 * state on the main camera's Animator, doing nothing if the camera or an enabled Animator is
 * missing.
 */
using UnityEngine;
using System.Collections;

public class AutoCameraShake : MonoBehaviour
{
	public string _aniName;
	public float _delayTime = 0.0f;

	void OnEnable()
	{
		StartCoroutine(PlayFx());
	}

	IEnumerator PlayFx()
	{
		yield return new WaitForSeconds(_delayTime);

		GameObject _mainCamera = Camera.main != null ? Camera.main.gameObject : null;

		if (_mainCamera != null)
		{
			Animator animator = _mainCamera.GetComponent<Animator>();
			if (animator != null && animator.enabled)
			{
				_mainCamera.GetComponent<Animator>().Play(_aniName);
			}
		}

	}
}
