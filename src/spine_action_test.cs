/*
 * Drives Spine SkeletonAnimation objects from the keyboard. Arrow keys move the main character in
 * local space and switch its animation name between Walk and Idle. Letter keys set or queue
 * animations on track 0, and A and Z start coroutines that time an attack across the attacker, a
 * second character taking the hit and effect objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class spine_action_test : MonoBehaviour {
    public SkeletonAnimation _spineObj;
    public SkeletonAnimation _spineObjB;
    public SkeletonAnimation _effectObj;
    public SkeletonAnimation _effectObjB;
    public SkeletonAnimation _effectObjC;
    /// <summary>
    /// Units per second in local space, since each step is scaled by Time.deltaTime; speed 3 at 60
    /// frames per second moves about 0.05 per frame.
    /// </summary>
    public float speed;

    void Update() {
        // Release checks run before the held-key checks, so if one arrow is released while another
        // is still held, the later Walk assignment wins for that frame.
        if (Input.GetKeyUp(KeyCode.RightArrow) ||
            Input.GetKeyUp(KeyCode.LeftArrow) ||
            Input.GetKeyUp(KeyCode.UpArrow) ||
            Input.GetKeyUp(KeyCode.DownArrow)) {
            _spineObj.animationName = "Idle";
        }
        if (Input.GetKey(KeyCode.RightArrow)) {
            // Axes are added independently, so two held arrows move diagonally at about 1.41 times
            // speed.
            _spineObj.transform.localPosition += new Vector3(speed * Time.deltaTime, 0, 0);
            _spineObj.animationName = "Walk";
        }
        if (Input.GetKey(KeyCode.LeftArrow)) {
            _spineObj.transform.localPosition += new Vector3(speed * -Time.deltaTime, 0, 0);
            _spineObj.animationName = "Walk";
        }
        if (Input.GetKey(KeyCode.UpArrow)) {
            _spineObj.transform.localPosition += new Vector3(0, speed * Time.deltaTime, 0);
            _spineObj.animationName = "Walk";
        }
        if (Input.GetKey(KeyCode.DownArrow)) {
            _spineObj.transform.localPosition += new Vector3(0, -speed * Time.deltaTime, 0);
            _spineObj.animationName = "Walk";
        }

        // GetKey is true on every frame the key is held, so holding A starts a new AttackStart
        // coroutine each frame; the same holds for Z below.
        if (Input.GetKey(KeyCode.A)) {
            StartCoroutine(AttackStart());
        }
        
        if (Input.GetKey(KeyCode.S)) {            
            _spineObj.state.SetAnimation(0, "Talk", true);
        }
        if (Input.GetKey(KeyCode.D)) {
            _spineObj.state.SetAnimation(0, "Idle", true);
        }
        
        if (Input.GetKey(KeyCode.Q)) {            
            // SetAnimation replaces what track 0 is playing; the queued Idle then follows once the
            // one-shot Skill completes.
            _spineObj.state.SetAnimation(0, "Skill", false);
            _spineObj.state.AddAnimation(0, "Idle", true, 0.0f);            
        }
        
        if (Input.GetKey(KeyCode.W)) {
            _spineObj.state.SetAnimation(0, "Win", false);
            _spineObj.state.AddAnimation(0, "Idle", true, 0.0f);
        }
        
        if (Input.GetKey(KeyCode.E)) {
            _spineObj.state.SetAnimation(0, "Engage", false);
            _spineObj.state.AddAnimation(0, "Idle", true, 0.0f);
        } 
        
        if (Input.GetKey(KeyCode.R)) {
            _spineObj.state.SetAnimation(0, "Death", false);            
            _spineObj.state.AddAnimation(0, "Idle", true, 0.0f);
        }
        
        if (Input.GetKey(KeyCode.F)) {                        
            // Queues a six-step non-looping chain with no looping entry, so track 0 ends on Death.
            _spineObj.state.SetAnimation(0, "Hit", false);
            _spineObj.state.AddAnimation(0, "Attack_F", false, 0.0f);            
            _spineObj.state.AddAnimation(0, "Idle", false, 0.0f);
            _spineObj.state.AddAnimation(0, "Skill", false, 0.0f);
            _spineObj.state.AddAnimation(0, "Idle", false, 0.0f);
            _spineObj.state.AddAnimation(0, "Death", false, 0.0f);
        }
        
        
        if (Input.GetKey(KeyCode.Z)) {
            StartCoroutine(SkillStart());
        }
        
    }
    
    /// <summary>
    /// Effect starts at 0 seconds, the attacker swings at 0.2, and the target's hit and the third
    /// effect fire together at 0.5.
    /// </summary>
    IEnumerator SkillStart() {            
        _effectObj.state.SetAnimation(0, "Ani_Start", false);
        _effectObj.state.AddAnimation(0, "Idle", true, 0.0f);
        
        yield return new WaitForSeconds(0.2f);
        
        _spineObj.state.SetAnimation(0, "Attack_F", false);
        _spineObj.state.AddAnimation(0, "Idle", true, 0.0f);
        
        yield return new WaitForSeconds(0.3f);
        
        _spineObjB.state.SetAnimation(0, "Hit", false);
        _spineObjB.state.AddAnimation(0, "Idle", true, 0.0f);
        
        _effectObjC.state.SetAnimation(0, "Ani_Start", false);
        _effectObjC.state.AddAnimation(0, "Idle", true, 0.0f);
    }
    
    IEnumerator AttackStart() {
        _spineObj.state.SetAnimation(0, "Attack_F", false);
        _spineObj.state.AddAnimation(0, "Idle", true, 0.0f);
        
        // The hit reaction and second effect start 0.33 seconds after the swing begins.
        yield return new WaitForSeconds(0.33f);
        
        _spineObjB.state.SetAnimation(0, "Hit", false);
        _spineObjB.state.AddAnimation(0, "Idle", true, 0.0f);
        
        _effectObjB.state.SetAnimation(0, "Ani_Start", false);
        _effectObjB.state.AddAnimation(0, "Idle", true, 0.0f);
    }
}
