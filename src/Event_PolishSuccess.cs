/*
 * Plays a two-stage effect each time the object is enabled: the hammer effect shows for 1.75 s,
 * then the success effect shows for 1 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Event_PolishSuccess : MonoBehaviour {

	public GameObject _fxHammer;
	public GameObject _fxSuccess;

	void OnEnable () 
	{
		StartCoroutine (EventStart ());
	}

	IEnumerator EventStart ()
	{
		_fxHammer.SetActive(true);
		yield return new WaitForSeconds(1.75f);
		_fxHammer.SetActive(false);
		_fxSuccess.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		_fxSuccess.SetActive(false);

	}
}
