/*
 * Drives a SmoothMoves bone animation from the keyboard each frame. Arrow keys move the
 * animation's local transform at speed units per second and start the Walk clip, releasing an
 * arrow fades back to Idle, and letter keys cross-fade directly to named clips. All animation
 * state lives in chracterObj, and each frame's checks run in the order written.
 */
using UnityEngine;
using System.Net.Sockets;

using SmoothMoves;

public class Character_Ani : MonoBehaviour
{
	/// <summary>
	/// Must be assigned, and its clips must include every name used below; Update dereferences it
	/// with no null check.
	/// </summary>
	public BoneAnimation chracterObj;
	public float speed = 1;
    void Update()
	{
		if (Input.GetKeyUp (KeyCode.RightArrow) || Input.GetKeyUp (KeyCode.LeftArrow)
			|| Input.GetKeyUp (KeyCode.UpArrow) || Input.GetKeyUp (KeyCode.DownArrow)) 
		{
			chracterObj.CrossFade("Idle",0.1f);
		}


		if (Input.GetKey (KeyCode.RightArrow)) 
		{
            // Holding both horizontal arrows fades to Idle and leaves Update, so no later movement
            // or letter key is handled that frame.
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                chracterObj.CrossFade("Idle", 0.1f);

                return;
            }

			if (!chracterObj.IsPlaying ("Walk")) 
			{
				// Speed is set only when Walk is not already playing, so if the left branch starts
				// Walk at -1, the clip keeps playing backwards until Walk stops.
				chracterObj ["Walk"].speed = 1;
				chracterObj.CrossFade ("Walk", 0.1f);
			}
			
			// With speed 2 and a 0.02 s frame, x grows by 0.04; Right plus Up moves both axes in
			// one frame.
			chracterObj.mLocalTransform.position += new Vector3 (speed * Time.deltaTime, 0, 0);
		}
		if (Input.GetKey (KeyCode.LeftArrow)) 
		{
            if (Input.GetKey(KeyCode.RightArrow))
            {
                chracterObj.CrossFade("Idle", 0.1f);

                return;
            }

			if (!chracterObj.IsPlaying ("Walk")) 
			{
				chracterObj ["Walk"].speed = -1;
				chracterObj.CrossFade ("Walk", 0.1f);
			}
			
			chracterObj.mLocalTransform.position -= new Vector3 (speed * Time.deltaTime, 0, 0);
		}
		if (Input.GetKey (KeyCode.UpArrow)) 
		{
            if (Input.GetKey(KeyCode.DownArrow))
            {
                chracterObj.CrossFade("Idle", 0.1f);

                return;
            }

			if (!chracterObj.IsPlaying ("Walk")) 
			{
				chracterObj ["Walk"].speed = 1;
				chracterObj.CrossFade ("Walk", 0.1f);
			}
			
			chracterObj.mLocalTransform.position += new Vector3 (0, speed * Time.deltaTime, 0);
		}
		if (Input.GetKey (KeyCode.DownArrow)) 
		{
            if (Input.GetKey(KeyCode.UpArrow))
            {
                chracterObj.CrossFade("Idle", 0.1f);

                return;
            }

			if (!chracterObj.IsPlaying ("Walk")) 
			{
				chracterObj ["Walk"].speed = 1;
				chracterObj.CrossFade ("Walk", 0.1f);
			}
			
			chracterObj.mLocalTransform.position -= new Vector3 (0, speed * Time.deltaTime, 0);
		}

		// GetKeyDown is true only on the press frame, so holding a letter key does not restart its
		// clip.
		if (Input.GetKeyDown (KeyCode.A)) 
		{
			chracterObj.CrossFade ("Attack", 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.Q)) 
		{
			chracterObj.CrossFade ("Hit", 0.1f);
		}
        if (Input.GetKeyDown (KeyCode.Z))
        {
            chracterObj.CrossFade("Idle", 0.1f);

        }
        if (Input.GetKeyDown (KeyCode.W)) 
		{
			chracterObj.CrossFade ("Protect", 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.E)) 
		{
			chracterObj.CrossFade("Dodge", 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.R)) 
		{
			chracterObj.CrossFade("Tired", 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.T)) 
		{
			chracterObj.CrossFade("Death", 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.Y)) 
		{
			chracterObj.CrossFade("Win", 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.U)) 
		{
			chracterObj.CrossFade("Skill", 0.1f);
		}
		if (Input.GetKeyDown (KeyCode.X)) 
		{
			chracterObj.CrossFade("Camp", 0.1f);
		}
    }
}
