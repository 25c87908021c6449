/*
 * Shows a level label on the attached tk2d text mesh: the old level on enable, and the new one
 * once ChangeLevel runs.
 */
using UnityEngine;

public class MarkerLvUpTextEvent : MonoBehaviour
{
	public int _beforLevel;
	public int _afterLevel;


	void OnEnable()
	{
		this.gameObject.GetComponent<tk2dTextMesh>().text = "Lv."+_beforLevel.ToString();
	}

	public void ChangeLevel()
	{
		this.gameObject.GetComponent<tk2dTextMesh>().text = "Lv."+_afterLevel.ToString();
	}

}
