/*
 * Throttles memory cleanup: every third ChangePage call forces a garbage collection and unloads
 * unused assets. DirectClear does this at once, and both reset the count.
 */
using UnityEngine;

public class PageMemoryReflash
{
	private static int _reflashMemoryCount = 0;
	private static int _reflashMemoryMaxCount = 3;

	public static void CountClear()
	{	
		_reflashMemoryCount = 0;
	}

	public static void ChangePage()
	{
		_reflashMemoryCount++;

		if( _reflashMemoryCount >= _reflashMemoryMaxCount )
		{
			System.GC.Collect();
			ResourcesBundle.UnloadUnusedAssets();
			_reflashMemoryCount = 0;
		}
	}

	public static void DirectClear()
	{
		System.GC.Collect();
		ResourcesBundle.UnloadUnusedAssets();
		_reflashMemoryCount = 0;	
	}
}
