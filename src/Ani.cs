/*
 * Wraps two animation systems, SmoothMoves BoneAnimation and Spine SkeletonAnimation, behind
 * static helpers that check a clip exists before touching it. A null object or an unknown clip
 * name then becomes a silent no-op or a fallback value instead of an exception. The Spine helpers
 * all drive one track, skip work while the state's TimeScale is 0, and decide looping from the
 * clip name. Two general helpers show or hide an effect object and restart its BoneAnimation.
 */
using UnityEngine;
using System;
using SmoothMoves;

public class Ani
{
	//-------------------------------------------------------------

	private const int		kSkelAniDefaultTrackIdx = 0;		// Spine.Animation 재생 트랙 인덱스

	//-------------------------------------------------------------
	// SmoothMoves
	//-------------------------------------------------------------
	

	public static bool IsExist(BoneAnimation boneAni, string aniName)
	{
		if ( boneAni == null )
		{		
			return false;
		}

		// The SmoothMoves wrappers below, except IsPlaying, go through this check, so a null
		// boneAni or an unknown clip name makes the call do nothing.
		return boneAni.animationData.AnimationClipNameExists(aniName);
	}

	public static void CrossFade(BoneAnimation boneAni, string aniName, float fadeLength)
	{
		if ( !IsExist(boneAni, aniName) )
		{
			return;
		}

		boneAni.CrossFade(aniName, fadeLength);
	}

	public static void Play(BoneAnimation boneAni, string aniName, string queuedAniName=null, string queuedAniName2=null)
	{
		if ( !IsExist(boneAni, aniName) )
		{
			return;
		}

		boneAni.Play(aniName);

		// The second queued name is only considered when the first is given; each queued clip is
		// checked on its own, so an unknown queued name is skipped while the others still queue.
		if ( queuedAniName != null )
		{
			PlayQueued(boneAni, queuedAniName);

			if ( queuedAniName2 != null )
			{
				PlayQueued(boneAni, queuedAniName2);
			}
		}
	}

	public static void PlayQueued(BoneAnimation boneAni, string aniName)
	{
		if ( !IsExist(boneAni, aniName) )
		{
			return;
		}

		boneAni.PlayQueued(aniName);
	}

	public static bool IsPlaying(BoneAnimation boneAni)
	{
		return boneAni.isPlaying;
	}

	/// <summary>
	/// Returns the duration of a animation of a BoneAnimation object
	/// </summary>
	public static float GetDur(BoneAnimation boneAni, string aniName, float defaultValue=0.0f)
	{
		if ( !IsExist(boneAni, aniName) )
		{
			return defaultValue;
		}

		AnimationState		aniState	= boneAni.animation[aniName];
		// Length is divided by playback speed so the result is in real seconds: a 3 s clip at
		// speed 2 reports 1.5 s.
		float 				dur			= aniState.length / aniState.speed; 

		return dur;
	}

	// 애니 이름만으로 루핑 애니인지 구분하기 
	private static bool IsLoopAni(string aniName)
	{
		// Looping is chosen by a case-sensitive prefix alone: "Idle" and "Idle_Loop" loop, while
		// "Attack" or "idle" play once.
		if ( aniName.StartsWith("Idle") )
		{
			return true;
		}

		return false;
	}

	//-------------------------------------------------------------
	// Spine
	//-------------------------------------------------------------

	public static bool IsExist(SkeletonAnimation aniObj, string aniName)
	{
		// Each link from the component down to the skeleton data is checked, so a
		// SkeletonAnimation whose state isn't built yet reports every clip as missing.
		if ( aniObj == null )
		{
			return false;
		}

		if ( aniObj.state == null )
		{
			return false;
		}

		if ( aniObj.state.Data == null )
		{
			return false;
		}

		if ( aniObj.state.Data.skeletonData == null )
		{
			return false;
		}
	
		for ( int i=0; i < aniObj.state.Data.skeletonData.animations.Count; ++i )
		{
			Spine.Animation		ani = aniObj.state.Data.skeletonData.animations[i];

			// Exact, case-sensitive name match; the first match ends the search.
			if ( ani.name == aniName )
			{
				return true;
			}
		}
		
		return false;
	}

	public static void CrossFade(SkeletonAnimation aniObj, string aniName, float fadeLength)
	{
		if ( !IsExist(aniObj, aniName) )
		{
			return;
		}

		// A TimeScale of 0 (paused, or no state at all, see GetTimeScale) leaves the current
		// animation untouched instead of switching.
		if ( GetTimeScale(aniObj) == 0.0f )
		{
			return;			 
		}

		aniObj.state.SetAnimation(kSkelAniDefaultTrackIdx, aniName, IsLoopAni(aniName));
	}

	/// <summary>
	/// Play the specified aniObj, aniName, and queuedAniName.
	/// </summary>
	/// <param name="aniObj">Ani object.</param>
	/// <param name="aniName">Ani name.</param>
	/// <param name="queuedAniName">Queued ani name.</param>
	public static bool Play(SkeletonAnimation aniObj, string aniName, string queuedAniName=null, string queuedAniName2=null)
	{
		if ( aniObj == null )
		{
			return false;
		}
		
		if ( !IsExist(aniObj, aniName) )
		{
			return false;
		}

		// A paused skeleton still returns true without changing anything, so false means only a
		// null object or an unknown clip.
		if ( GetTimeScale(aniObj) == 0.0f )
		{
			return true;			 
		}

		aniObj.state.SetAnimation(kSkelAniDefaultTrackIdx, aniName, IsLoopAni(aniName));

		if ( queuedAniName != null )
		{
			PlayQueued(aniObj, queuedAniName);

			if ( queuedAniName2 != null )
			{
				PlayQueued(aniObj, queuedAniName2);
			}

		}

		return true;
	}

	public static void PlayLoop(SkeletonAnimation aniObj, string aniName)
	{
		if ( !IsExist(aniObj, aniName) )
		{
			return;
		}

		if ( GetTimeScale(aniObj) == 0.0f )
		{
			return;			 
		}

		aniObj.state.SetAnimation(kSkelAniDefaultTrackIdx, aniName, true);
	}

	public static void PlayQueued(SkeletonAnimation aniObj, string aniName)
	{
		if ( !IsExist(aniObj, aniName) )
		{
			return;
		}

		if ( GetTimeScale(aniObj) == 0.0f )
		{
			return;			 
		}
		
		// Queued on track 0 behind the current entry with a delay of 0; looping again follows the
		// Idle prefix.
		aniObj.state.AddAnimation(kSkelAniDefaultTrackIdx, aniName, IsLoopAni(aniName), 0.0f);
	}

	public static void Stop(SkeletonAnimation aniObj)
	{
		// GetTimeScale returns 0 for a missing state, so this guard also keeps ClearTracks from
		// running on a null state; a paused skeleton keeps its tracks.
		if ( GetTimeScale(aniObj) == 0.0f )
		{
			return;			 
		}

		aniObj.state.ClearTracks();
	}

	public static bool IsPlaying(SkeletonAnimation aniObj)
	{
		// 재생 끝난 에니메이션은 Current 가 null 이 된다.
		if ( aniObj.state.GetCurrent(kSkelAniDefaultTrackIdx) != null )
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// True only when track 0's current entry is the named clip; a clip that is queued but not yet
	/// started does not count.
	/// </summary>
	public static bool IsPlaying(SkeletonAnimation aniObj, string aniName)
	{
		// 재생 끝난 에니메이션은 Current 가 null 이 된다.
		if ( aniObj.state.GetCurrent(kSkelAniDefaultTrackIdx) != null
		  && aniObj.state.GetCurrent(kSkelAniDefaultTrackIdx).Animation.Name == aniName )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Sets the TimeScale of the AnimationState.
	/// </summary>
	public static void SetTimeScale(SkeletonAnimation aniObj, float timeScale)
	{
		aniObj.state.TimeScale = timeScale;
	}

	/// <summary>
	/// Returns the TimeScale of the AnimationState.
	/// </summary>
	public static float GetTimeScale(SkeletonAnimation aniObj)
	{
		// Returning 0 for a missing state makes every Spine helper above treat an unbuilt skeleton
		// the same as a paused one.
		if ( aniObj.state != null )
		{
			return aniObj.state.TimeScale;
		}
		return 0;
	}

	public static float GetDur(SkeletonAnimation aniObj, string aniName, float defaultValue=0.0f)
	{
		if ( aniObj == null )
		{
			return defaultValue;
		}

		if ( !IsExist(aniObj, aniName) )
		{
			return defaultValue;
		}
			
		float	dur = 0.0f;

		// IsExist has already confirmed the name, so this scan finds it and returns the
		// animation's raw duration in seconds, not scaled by TimeScale, unlike the BoneAnimation
		// overload.
		for ( int i=0; i < aniObj.state.Data.skeletonData.animations.Count; ++i )
		{
			Spine.Animation		ani = aniObj.state.Data.skeletonData.animations[i];

			if ( ani.name == aniName )
			{
				dur = ani.duration;
				break;
			}
		}

		return dur;
	}

	//-------------------------------------------------------------
	// 범용
	//-------------------------------------------------------------

	/// FX 에니메이션이 깔린 트랜스폼 활성화 시키고 애니 재생
	public static void PlayFx(Transform fxTr)
	{
		// The object is activated first, then Stop followed by the parameterless Play restarts the
		// BoneAnimation from the beginning even if it was already running; objects without a
		// BoneAnimation are only activated.
		fxTr.gameObject.SetActive(true);

		BoneAnimation 	boneAni = fxTr.GetComponent<BoneAnimation>();
		if (boneAni != null)
		{
			boneAni.Stop();
			boneAni.Play();
		}
	}

	/// FX 에니메이션이 깔린 트랜스폼 비활성
	public static void StopFx(Transform fxTr)
	{
		// Only deactivates the object; the animation itself is not stopped here, and PlayFx
		// restarts it next time.
		fxTr.gameObject.SetActive(false);
	}
}
