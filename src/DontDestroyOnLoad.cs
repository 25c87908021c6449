using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
    void Awake()
    {
        // Keeps this component, and so its whole GameObject, alive across scene loads.
        DontDestroyOnLoad (this);
    }
}
