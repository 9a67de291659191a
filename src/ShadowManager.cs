/*
 * Keeps the shadow mode in step with quality changes and with outside edits to the public Mode
 * field. Awake subscribes to QualityManager's quality event, which maps each level to a mode.
 * Update compares Mode with the last applied _mode every frame, so assigning Mode directly takes
 * effect on the next frame.
 */
using System;
using LootyDungeon;
using UnityEngine;

public class ShadowManager : Singleton<ShadowManager>
{
	private ShadowMode _mode;

	public ShadowMode Mode;

	[SerializeField]
	public Light _shadowCaster;

	public Light ShadowCaster
	{
		get
		{
			// Looked up on first access when no Light was assigned.
			if (_shadowCaster == null)
			{
				_shadowCaster = UnityEngine.Object.FindObjectOfType<Light>();
			}
			return _shadowCaster;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		QualityManager.OnSetQualityLevel += OnSetQualityLevel;
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (_mode != Mode)
		{
			SetShadowMode(Mode);
		}
	}

	private void OnSetQualityLevel(QualityLevel level)
	{
		// Any level not listed here leaves the current mode unchanged.
		switch (level)
		{
		case QualityLevel.Fast:
			SetShadowMode(ShadowMode.Off);
			break;
		case QualityLevel.Normal:
			SetShadowMode(ShadowMode.Fast);
			break;
		case QualityLevel.Extra:
			SetShadowMode(ShadowMode.Fast);
			break;
		}
	}

	public void SetShadowMode(ShadowMode mode)
	{
		// Writing both fields makes them equal, so Update does not apply the same mode again.
		_mode = mode;
		Mode = mode;
		switch (mode)
		{
		case ShadowMode.Off:
			FS_ShadowManager.Manager().Enabled = false;
			break;
		case ShadowMode.Fast:
			FS_ShadowManager.Manager().Enabled = false;
			break;
		case ShadowMode.Realtime:
			FS_ShadowManager.Manager().Enabled = false;
			break;
		}
	}
}
