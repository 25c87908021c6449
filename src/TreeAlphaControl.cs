/*
 * Fades two groups of objects in, one after the other. Start makes both groups transparent. Update
 * raises the first group's alpha to 1 over _firstAlphaTime, then the second group's over
 * _secondAlphaTime. Skip jumps both groups straight to opaque, and IsEnd reports true once both
 * fades are done or skipped.
 */
using UnityEngine;

public class TreeAlphaControl : MonoBehaviour
{
	private enum GROUP_STEP
	{
		idle = 0,
		first,
		second,
	}

	public GameObject[] _firstObjectGroup;
	public float _firstAlphaTime = 3.0f;
	public GameObject[] _secondObjectGroup;
	public float _secondAlphaTime = 3.0f;

	private float _timer = 0.0f;
	private GROUP_STEP _step = GROUP_STEP.first;
	
	public bool IsEnd()
	{
		return (_step == GROUP_STEP.idle);
	}

	public void Skip()
	{
		ProcessAlpha(_firstObjectGroup, 1.0f);
		ProcessAlpha(_secondObjectGroup, 1.0f);
		_step = GROUP_STEP.idle;
		_timer = 0.0f;
	}

	private void Start()
	{
		ProcessAlpha(_firstObjectGroup, 0.0f);
		ProcessAlpha(_secondObjectGroup, 0.0f);
		_step = GROUP_STEP.first;
	}

	private void Update()
	{
		switch (_step)
		{
		case GROUP_STEP.first:
			{
				_timer += Time.deltaTime;
				if (_timer >= _firstAlphaTime)
				{
					// Clamping makes the last alpha exactly 1 and lets the equality test below end
					// the step. For example, with 3 s, 1.5 s in gives alpha 0.5.
					_timer = _firstAlphaTime;
				}
				float alpha = _timer / _firstAlphaTime;
				
				ProcessAlpha(_firstObjectGroup, alpha);
				
				if (_timer == _firstAlphaTime)
				{
					_step = GROUP_STEP.second;
					_timer = 0.0f;
				}
			}
			break;
		case GROUP_STEP.second:
			{
				_timer += Time.deltaTime;
				if (_timer >= _secondAlphaTime)
				{
					_timer = _secondAlphaTime;
				}
				float alpha = _timer / _secondAlphaTime;
				
				ProcessAlpha(_secondObjectGroup, alpha);
				
				if (_timer == _secondAlphaTime)
				{
					_step = GROUP_STEP.idle;
					_timer = 0.0f;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Tries the tk2d sprite color first, then the Spine skeleton alpha, then the material's
	/// _Color. Objects with none of these can only be hidden or shown, so any alpha below 1
	/// deactivates them.
	/// </summary>
	private void ProcessAlpha(GameObject[] objectGroup, float alpha)
	{
		for (int i = 0; i < objectGroup.Length; ++i)
		{
			GameObject go = objectGroup[i];
			if (go == null)
			{
				continue;
			}
			tk2dSprite sprite = go.GetComponent<tk2dSprite>();
			if (sprite != null)
			{
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
			}
			else
			{
				SkeletonAnimation skelAni = go.GetComponent<SkeletonAnimation>();
				if (skelAni != null)
				{
					skelAni.skeleton.A = alpha;
				}
				else
				{
					MeshFilter meshFilter = go.GetComponent<MeshFilter>();
					if (meshFilter != null && go.renderer != null && go.renderer.sharedMaterial != null)
					{
						// This writes to the shared material, so every renderer using it changes
						// too, and its tint is reset to white.
						go.renderer.sharedMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
					}
					else if (alpha != 1.0f)
					{
						go.SetActive(false);
					}
					else
					{
						go.SetActive(true);
					}
				}
			}
		}
	}
}
