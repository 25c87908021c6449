// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass: no Java here; calls are logged and answer default.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public T GetStatic<T>(string fieldName)
		{
			Debug.Log($"AndroidJavaClass {className}.{fieldName}");
			return default(T);
		}
		public void CallStatic(string methodName, params object[] args) => Debug.Log($"AndroidJavaClass {className}.{methodName}()");
	}
}
