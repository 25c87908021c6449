/*
 * Clicking this object's collider sends the configured message name to the target object.
 */
using UnityEngine;

public class BnSendMessage : MonoBehaviour 
{	
	public GameObject _targetObj;
	public string _message;
	
	void OnMouseDown()
	{
		_targetObj.SendMessage(_message);	
	}
}
