/*
 * Lazily finds or builds the one component of type T and caches it in a static field; a single
 * existing instance is reused and renamed, while none or several lead to a new object kept across
 * scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T> {
	protected static Singleton<T> mInstance
	{
		get
		{
			if (!_mInstance)
			{
				T[] objects = FindObjectsOfType(typeof(T)) as T[];

				if (objects.Length > 0)
				{
					if (objects.Length == 1)
					{
						_mInstance = objects[0];
						_mInstance.gameObject.name = typeof (T).Name;
	
						return _mInstance;
					}
					else
					{
						Debug.LogError("You have more than one " + typeof(T).Name + " in the scene. You only need 1, it's a singleton!");
						foreach(T instance in objects)
						{
							Destroy(instance.gameObject);
						}
					}
				}
	
				// Reached when no instance exists or after every duplicate was destroyed.
				GameObject go = new GameObject(typeof(T).Name, typeof(T));
				_mInstance = go.GetComponent(typeof(T)) as T;
	
				DontDestroyOnLoad(go);
			}

			return _mInstance;
		}
		set
		{
			_mInstance = value as T;
		}
	}

	private static T _mInstance;
}
