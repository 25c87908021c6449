using System.Collections;
using UnityEngine;

/// <summary>
/// Holds a type tag and an untyped list of values for other code to read.
/// </summary>
public class Pj1Data : MonoBehaviour
{
	public enum Type
	{
		Invalid,
		ChSelItem,
	}
	public Type _type = Type.Invalid;

	public ArrayList _dataList = new ArrayList();

	void Start()
	{
	}

	void Update()
	{
	}
}
