using UnityEngine;

/// <summary>
/// An NPC's speech balloon: SetSpeach shows it with the given line on its label.
/// </summary>
public class Balloon : MonoBehaviour
{
	public void SetSpeach(string speach)
	{
		gameObject.SetActive(true);
		GetComponentInChildren<UILabel>().text = speach;
	}
}
