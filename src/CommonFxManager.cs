/*
 * Keeps named sequences of FxCallBack steps and plays a sequence through coroutines. Before each
 * step it waits the step's startDelay, then runs EventCallBack, then waits the step's length
 * before moving on. loopIndex holds the position reached for each key. It is created alongside the
 * list by both FxCallbackAdd overloads and removed alongside it by the clear methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonFxManager : GameMgr
{
	private Dictionary<string, int> loopIndex = new Dictionary<string, int>();
	private Dictionary<string, List<FxCallBack>> callBackList = new Dictionary<string, List<FxCallBack>>();

	public void FxCallbackAdd(string key, FxCallBack fxCallback)
	{
		if( callBackList.ContainsKey(key) )
		{
			callBackList[key].Add(fxCallback);
		}
		else
		{
			List<FxCallBack> callBackListInfo = new List<FxCallBack>();
			callBackListInfo.Add(fxCallback);

			callBackList.Add(key, callBackListInfo);
			// The index is set only for a new key; appending to an existing key keeps its
			// position.
			loopIndex[key] = 0;
		}
	}

	public void FxCallbackAdd(string key, List<FxCallBack> fxCallback)
	{
		if( !callBackList.ContainsKey(key) )
		{
			callBackList.Add(key, fxCallback);
			loopIndex[key] = 0;
		}
		else
		{
			// Replacing an existing key's list keeps its loopIndex, so playback resumes at that
			// position in the new list. The caller's own list object is what gets stored.
			callBackList[key] = fxCallback;
		}
	}

	public List<FxCallBack> GetFxCallBack(string key)
	{
		if(callBackList.ContainsKey(key))
		{
			return callBackList[key];
		}
		return null;
	}

	public void FxCallbackClear()
	{
		callBackList.Clear();
		loopIndex.Clear();
	}

	public void FxCallbackClear(string key)
	{
		if(callBackList.ContainsKey(key))
		{
			callBackList.Remove(key);
			loopIndex.Remove(key);
		}
		else
		{
			Util.Assert(false, "not key callBackList");
		}
	}

	public int CallbackCount { get { return callBackList.Count; } }

	public void FxCallbackPlay(string key, List<FxCallBack> fxCallback)
	{
		if(fxCallback != null)
		{
			FxCallbackAdd(key, fxCallback);
		}

		if(callBackList.Count == 0)
		{
			Util.Assert(false);
		}
		else
		{
			// The key must already be registered, because PlayFxCallback reads loopIndex[key]
			// directly.
			StartCoroutine(PlayFxCallback(key));
		}
	}

	/// <summary>
	/// Example: steps (startDelay 0.5, length 1), (0, 2) and (0.2, 0) run at 0.5 s, 1.5 s and 3.7
	/// s. The last step ends the sequence without waiting its length. loopIndex stays at that last
	/// index, so playing the same key again runs only that step unless the key is cleared and
	/// re-added.
	/// </summary>
	IEnumerator PlayFxCallback(string key)
	{
		int index = loopIndex[key];

		if(index >= callBackList[key].Count)
			yield break;

		float startDelay = callBackList[key][index].startDelay;
		yield return new WaitForSeconds(startDelay);
		
		// If the list shrank during the delay, the last remaining step runs instead.
		if(index >= callBackList[key].Count) index = callBackList[key].Count -1;
		
		float length = callBackList[key][index].length;
		callBackList[key][index].EventCallBack();

		// A callback may clear its own key, and the sequence then stops here.
		if(!loopIndex.ContainsKey(key))
			yield break;

		if(index == callBackList[key].Count -1)
			yield break;

		yield return new WaitForSeconds(length);

		index ++;
		loopIndex[key] = index;

		if(!callBackList.ContainsKey(key))
			yield break;

		if(index >= callBackList[key].Count)
			yield break;

		yield return StartCoroutine(PlayFxCallback(key));
	}

	/// <summary>
	/// List&lt;FxCallBack&gt;.Enumerator is a struct, so each recursive call receives a copy that
	/// already holds the advanced position.
	/// </summary>
	IEnumerator PlayFxCallback(List<FxCallBack>.Enumerator cb)
	{
		if( !cb.MoveNext() )
			yield break;

		float startDelay = cb.Current.startDelay;
		yield return new WaitForSeconds(startDelay);
		float length = cb.Current.length;
		cb.Current.EventCallBack();

		yield return new WaitForSeconds(length);
		yield return StartCoroutine(PlayFxCallback(cb));
	}

	/// <summary>
	/// Runs the step at the key's current index once, then yields a single frame.
	/// </summary>
	IEnumerator PlayCallback(string key)
	{
		callBackList[key][loopIndex[key]].EventCallBack();
		yield return null;
	}
}

public class FxCallBack
{
	public delegate void FxEvent();
	public FxEvent EventCallBack = null;
	public float startDelay = 0.0f;
	public float length = 0.0f;

	public FxCallBack() { }

	/// <summary>
	/// This form leaves length at 0, so the following step starts right after its own startDelay.
	/// </summary>
	public FxCallBack(float paramStartDelay, FxEvent paramEventCallBack)
	{
		startDelay = paramStartDelay;
		EventCallBack = paramEventCallBack;
	}

	public FxCallBack(float paramStartDelay, float paramCblength, FxEvent paramEventCallBack)
	{
		startDelay = paramStartDelay;
		length = paramCblength;
		EventCallBack = paramEventCallBack;
	}
}
