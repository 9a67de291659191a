/*
 * The first SingletonManager to wake becomes instance and, as a root object, survives scene loads;
 * later copies destroy their GameObject.
 */
using System;
using UnityEngine;

public class SingletonManager : MonoBehaviour
{
	public static SingletonManager instance;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		if (instance != this)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		else if (transform.root == transform)
		{
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
		}
	}
}
