using UnityEngine;

/// <summary>
/// Dresses the scene in the current environment theme: the camera background, the directional
/// light and the ground plane, plus the theme's ambience loop and jingle.
/// </summary>
public class AmbientEffectsManager : Singleton<AmbientEffectsManager>
{
	[SerializeField]
	private EnvironmentTheme defaultTheme;

	[SerializeField]
	private Camera backgroundCamera;

	[SerializeField]
	private Light directionalLight;

	[SerializeField]
	private Renderer groundPlane;

	/// <summary>
	/// The default theme until a transition or SetDefaultTheme changes it, so it is never null
	/// while a default theme is assigned.
	/// </summary>
	public EnvironmentTheme CurrentTheme { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		CurrentTheme = defaultTheme;
	}

	/// <summary>
	/// Switches back to the default theme at once, as the hero select does.
	/// </summary>
	public void SetDefaultTheme()
	{
		ApplyTheme(defaultTheme, 0f);
	}

	/// <summary>
	/// Fades colours and light to the new theme over the duration; the jingle and the ambience
	/// loop change at the start.
	/// </summary>
	public void TransitionToTheme(EnvironmentTheme theme, float duration)
	{
		ApplyTheme(theme, duration);
		if (Singleton<AudioManager>.Instance.AmbienceAudible && theme.Jingle != null)
		{
			Singleton<SoundEffectManager>.Instance.PlayMusic(theme.Jingle, false);
		}
	}

	private void ApplyTheme(EnvironmentTheme theme, float duration)
	{
		CurrentTheme = theme;

		// A zero duration lands on the end value within one frame, and replaces any fade still
		// running on the same target.
		CoAnimatorHelper.LerpBackgroundColorTo(backgroundCamera, theme.BackgroundColor, duration);
		if (directionalLight != null)
		{
			CoAnimatorHelper.LerpColorTo(directionalLight, theme.DirectionalLightColor, duration);
			CoAnimatorHelper.LerpIntensityTo(directionalLight, theme.DirecitonalLightIntensity, duration);
			CoAnimatorHelper.LerpRotationTo(directionalLight.transform, Quaternion.Euler(theme.LightAngle), duration, 0f, Ease.EaseInOutCubic, true);
		}
		if (groundPlane != null)
		{
			groundPlane.gameObject.SetActive(theme.GroundPlaneEnabled);
			if (theme.GroundPlaneEnabled)
			{
				groundPlane.sharedMaterial = theme.GroundPlaneMaterial;
			}
		}

		Singleton<AudioManager>.Instance.RefreshAmbience();
	}
}
