using UnityEngine;

public class HtDeactivator : MonoBehaviour 
{
    public float _targetTime;
    

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
        // _targetTime is an absolute Time.time value, not a delay; a value already past turns the
        // object off on the first frame.
        if ( Time.time >= _targetTime )
        {
            gameObject.SetActive( false );
            // Removing the component leaves the object inactive without checking again.
            Destroy( this );
        }    
	}
}
