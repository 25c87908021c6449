using UnityEngine;

public class DeactivateScript : MonoBehaviour {
    // Use this for initialization
    void Start () {
	
    }
	
    // Update is called once per frame
    void Update () {
	
    }
	
    // Deactivate
    void Deactivate() {
        // Takes no arguments, so it can be called by SendMessage or an animation event.
        this.gameObject.SetActive (false);
    }
}
