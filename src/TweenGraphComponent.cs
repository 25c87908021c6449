/*
 * Animates a UISprite's fillAmount toward targetValue / bestValue in steps of delay seconds over
 * roughly duration seconds. Setting isPlay, for example from the inspector, makes Update call
 * SetData(to, best) and Play. Awake finds the Sprite_Graph child and zeroes its fill before any
 * play.
 */
using UnityEngine;
using System.Collections;

public class TweenGraphComponent : MonoBehaviour
{
	public bool isPlay;
	public int to;
	public int best;
	
	private UISprite sprt_circle;
	private float current;
	private float target;
	private float variable_value;
	private float time;
	private float delay = 0.01f;
	private float duration = 0.2f;
	
	/// <summary>
	/// The animation starts from the sprite's current fill. For example, from a fill of 0 with a
	/// target of 3/4 = 0.75, there are 0.2 / 0.01 = 20 steps of 0.0375 each. A bestValue of 0 or
	/// less sets the target to 0.
	/// </summary>
	public void SetData(int targetValue, int bestValue)
    {
		current = sprt_circle.fillAmount;
		
		if(bestValue > 0)
		{
			target = (float)targetValue / (float)bestValue;
		}
		else
		{
			target  = 0.0f;
		}
		
		float amount = target - current;
        variable_value = amount / (duration / delay);
    }

	public void Play()
    {
		time = 0.0f;
        StartCoroutine("PlayEnumer");
    }
	
    // Mono ========================================================================================
	private void Awake()
	{
		if(sprt_circle == null)
		{
			if(transform.Find("Sprite_Graph") != null)
				sprt_circle = transform.Find("Sprite_Graph").GetComponent<UISprite>();
		}
		
		sprt_circle.fillAmount = 0.0f;
	}

	private void Start () 
	{
		;
	}

	private void OnDestroy()
	{
		StopCoroutine("PlayEnumer");
		sprt_circle = null;
	}

	private void Update()
	{
		if(isPlay)
		{
			isPlay = false;
			SetData(to,best);
			Play();
		}
	}
	
    private void Draw()
	{
		sprt_circle.fillAmount = current;
	}
	
    /// <summary>
    /// Each step advances time and fill and then starts a new coroutine after delay. Once time
    /// reaches duration, the fill snaps to the exact target and the chain ends.
    /// </summary>
    IEnumerator PlayEnumer()
    {
        time += delay;

        current += variable_value;

        if (time >= duration)
        {
            current = target;
            Draw();
            yield break;
        }
        Draw();
        
        yield return new WaitForSeconds(delay);

        StartCoroutine(PlayEnumer());
    }
}
