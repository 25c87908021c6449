// Stand-in for the UnityEngine editor attributes the scripts carry.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	// Not an engine type: marks a component that a query does not add to a blank placeholder
	// (NGUI's buttons): an object is touchable only where a prefab or the game's code put one.
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class NotMadeOnQueryAttribute : Attribute
	{
	}
}
