using UnityEngine;

public class HtDestroyer : MonoBehaviour 
{
    public float _targetTime;
    

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
        // Compared with Time.time, so the object is destroyed on the first frame at or after
        // _targetTime.
        if ( Time.time >= _targetTime )
        {
            Destroy( gameObject );
        }    
	}
}
