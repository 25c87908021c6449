/*
 * Keyboard test harness for a hero and several companion SmoothMoves animations. Arrow keys move
 * and walk _hero the same way a simple controller would, while letter keys start clips that mostly
 * queue a return to Idle. Some keys drive several objects in one frame: a hero action is paired
 * with a reaction on _heroS and with effect clips on _hitFx or _skillFx. Every referenced object
 * must therefore be assigned and hold the named clips.
 */
using UnityEngine;
using System.Net.Sockets;

using SmoothMoves;

public class Hero_action_test : MonoBehaviour
{
    public BoneAnimation _hero;
    public BoneAnimation _heroS;
    public BoneAnimation _hitFx;
    // 技能触发对象
    public BoneAnimation _skillFx;
    public BoneAnimation _testFxA;
    public BoneAnimation _testFxB;

    /// <summary>
    /// Movement rate in world units per second; it defaults to zero, so the hero plays Walk without
    /// moving until a value is set.
    /// </summary>
    public float speed;

    void Start()
    {
     
    }
	void Update()
	{
        if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.LeftArrow)
            || Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow))
        {
            _hero.CrossFade("Idle", 0.1f);
        }

		if (Input.GetKey (KeyCode.RightArrow)) 
		{
            // Opposite arrows held together fade to Idle and return early, which also skips every
            // letter key that frame.
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                _hero.CrossFade("Idle", 0.1f);
                return;
            }
            
			if (!_hero.IsPlaying("Walk")) 
			{
				_hero["Walk"].speed = 1;
				_hero.CrossFade("Walk", 0.1f);
			}
			
			_hero.mLocalTransform.position += new Vector3 (speed * Time.deltaTime, 0, 0);
		}
		if (Input.GetKey (KeyCode.LeftArrow)) 
		{
            if (Input.GetKey(KeyCode.RightArrow))
            {
                _hero.CrossFade("Idle", 0.1f);
                return;
            }
            
			if (!_hero.IsPlaying("Walk")) 
			{
				// A negative speed plays Walk backwards. It is applied only when Walk is not
				// already playing.
				_hero ["Walk"].speed = -1;
				_hero.CrossFade ("Walk", 0.1f);
			}
			
			_hero.mLocalTransform.position -= new Vector3 (speed * Time.deltaTime, 0, 0);
		}
		if (Input.GetKey (KeyCode.UpArrow)) 
		{
            if (Input.GetKey(KeyCode.DownArrow))
            {
                _hero.CrossFade("Idle", 0.1f);
                return;
            }

            if (!_hero.IsPlaying("Walk")) 
			{
				_hero["Walk"].speed = 1;
				_hero.CrossFade("Walk", 0.1f);
			}

			_hero.mLocalTransform.position += new Vector3 (0, speed * Time.deltaTime, 0);
		}
		if (Input.GetKey (KeyCode.DownArrow)) 
		{
            if (Input.GetKey(KeyCode.UpArrow))
            {
                _hero.CrossFade("Idle", 0.1f);
                return;
            }

            if (!_hero.IsPlaying("Walk")) 
			{
				_hero ["Walk"].speed = 1;
				_hero.CrossFade ("Walk", 0.1f);
			}
			
			_hero.mLocalTransform.position -= new Vector3 (0, speed * Time.deltaTime, 0);
		}

        if (Input.GetKeyDown(KeyCode.A))//攻击
		{
            // Play switches to Attack_F without blending, and PlayQueued makes Idle follow once it
            // ends. The Hit reaction on _heroS and the hit effect start in the same frame.
            _hero.Play("Attack_F");
            _hero.PlayQueued("Idle");
            _heroS.CrossFade("Hit", 0.1f);
            _heroS.PlayQueued("Idle");

        _hitFx.Play("Hit");

        }

        if(Input.GetKeyDown(KeyCode.S))//小技能
        {
            _hero.CrossFade("Attack_U", 0.1f);
            _hero.PlayQueued("Idle");
        }

        if (Input.GetKeyDown(KeyCode.D))//小技能
        {
            _hero.CrossFade("Attack_D", 0.1f);
            _hero.PlayQueued("Idle");
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
           _hero.CrossFade("Win", 0.1f);
            _hero.PlayQueued("Idle");
        }

        if (Input.GetKeyDown(KeyCode.Q))//受击
        {
            _hero.Play("Hit");
            _hero.PlayQueued("Idle");
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            // W cross-fades to Idle with nothing queued, so the current clip is simply blended
            // away.
            _hero.CrossFade("Idle", 0.1f);
        }
        if (Input.GetKeyDown(KeyCode.E))//躲闪
        {
            _hero.CrossFade("Dodge", 0.1f);
            _hero.PlayQueued("Idle");
        }




		if (Input.GetKeyDown (KeyCode.R)) 
		{
			// Nothing is queued after Tired, so the hero stays on that clip until another key
			// changes it.
			_hero.CrossFade ("Tired", 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.T)) 
		{
			// Death is followed by a queued Idle, so the hero returns to Idle once Death ends.
			_hero.Play("Death");
            _hero.PlayQueued("Idle");
        }

        if(Input.GetKeyDown(KeyCode.Y))
        {
            _hero.CrossFade("Skill", 0.1f);
            _hero.PlayQueued("Idle");
            // _heroS gets Hit_Skill and a queued Idle, while _hitFx and _skillFx only start their
            // effect clips with nothing queued after them.
            _heroS.CrossFade("Hit_Skill", 0.1f);
            _heroS.PlayQueued("Idle");

            _hitFx.Play("Hit_Skill");
            _skillFx.Play("Skill_effect");
        }

        if (Input.GetKeyDown(KeyCode.Z))
        {
            // Z affects only the two test effect objects, starting Idle on both in the same frame.
            _testFxA.Play("Idle");
            _testFxB.Play("Idle");
        }

    }
}
