using UnityEngine;

/// Used to set up a singleton on any monoBehavior
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	//its protected so inheriting classes can access it without
	//compiler complaining
	//also this ensures only one reference can be exposed to other classes
	protected static T instance;

	//default getter
	public static T Instance
	{
		get
		{
			if(instance == null)
			{
				// Lazily finds the first object of type T when nothing has registered yet; the
				// result is cached.
				instance = (T) FindObjectOfType(typeof(T));

				// Returns null after the warning, so callers must handle a missing instance.
				if (instance == null)
				{
					//This is really buggy in edit mode. It gets called like 5 times every time the code is changed.
					//Therefore this error is only visible when deliberately not in the scene...
					if (Application.isPlaying) {
						Debug.LogWarning("An instance of " + typeof(T) + 
						           " is needed in the scene, but there is none.");
					} else {
						Debug.LogWarning("A Singleton of " + typeof(T) + 
							" was not able to be called in edit mode. (Probably called during scene load)");
					}
				}
			}		
			return instance;
		}	
	}

	//ensures there is no duplicates
	//probably not the best way to do
	protected virtual void Awake()
	{
		// Only the first instance registered wins; later ones stay alive but are never returned
		// through Instance.
		if(instance == null)
		{
			instance = this as T;
		}
	}
}
