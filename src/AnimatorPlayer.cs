/*
 * Plays Animator states and, through AnimatorPlayCallback, waits for a state to end before either
 * replaying it or firing a one-shot callback. The stored callback, loop mode and endEnabled flag
 * are shared by the coroutine and OnDisable. Both leave the Animator enabled only if endEnabled is
 * set.
 */
using UnityEngine;

public class AnimatorPlayer : MonoBehaviour {
	
	public delegate void EndHandler();

	public EndHandler endHandler;
	
	public enum Loop {
		Invalid, 
		Once, 
		Loop
	}
	
	public Animator ani;
	
	public bool endEnabled = false;
	public Loop setLoop = Loop.Invalid;
	
	void Awake()
	{
		ani = GetComponent<Animator> ();
	}
	
	void OnDisable()
	{
		ani.enabled = endEnabled;
	}
	
	public void AnimatorSetBool(string param, bool set)
	{
		if (!ani.enabled) {
			ani.enabled = true;
		}
		
		ani.SetBool( param, set );
	}
	
	public void AnimatorPlay(string name)
	{
		ani.enabled = true;
		
		ani.Play( name );
	}
	
	public void AnimatorPlayCallback(string name, EndHandler _endHandler = null, bool _endEnabled = false, Loop _setLoop = Loop.Invalid)
	{
		ani.enabled = true;
		
		endHandler	= _endHandler;
		endEnabled	= _endEnabled;
		setLoop		= _setLoop;
		
		// Stopping earlier coroutines keeps a previous call's wait from firing the newly stored
		// handler at the old time.
		StopAllCoroutines ();
		StartCoroutine (Play( name ));
	}
	
	System.Collections.IEnumerator Play(string name)
	{
		ani.Play( name );
		yield return null;
		// 같은 상태일 때 다음 상태가 같으면 넘어가버리는 문제 해결 //
		while (!ani.GetCurrentAnimatorStateInfo (0).IsName (name)) {
			yield return null;
		}
		// 지속 시간 구하기 //
		float time = ani.GetCurrentAnimatorStateInfo (0).length;
		yield return new WaitForSeconds (time);
		// 루프 체크 //
		if (setLoop == Loop.Loop) {
			StartCoroutine(Play (name));
		} else {
			// 콜백 실행 //
			if (endHandler != null) {
				endHandler ();
			}
			endHandler = null;
			ani.enabled = endEnabled;
		}
	}
}
