/*
 * Keeps a single StartupManager across scenes and resets game state for a new run. The instance
 * property falls back to a scene search before any Awake has run. Awake destroys the GameObject of
 * any duplicate, and Reset resets the level, player, interface and save managers in that order.
 */
using UnityEngine;

public class StartupManager : MonoBehaviour
{
	private static StartupManager _instance;

	public static StartupManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType<StartupManager>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		if (instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else if (base.transform.root == base.transform)
		{
			UnityEngine.Object.DontDestroyOnLoad(this);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Reset()
	{
		Singleton<LevelDirector>.Instance.Reset(true);
		Singleton<PlayerManager>.Instance.Reset();
		Singleton<InterfaceManager>.Instance.Reset();
		Singleton<SaveManager>.Instance.ResetCoinsThisRun();
	}
}
