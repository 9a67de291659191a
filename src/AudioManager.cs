using UnityEngine;

/// <summary>
/// Holds the player's mute choices. Sounds off silences every effect and the ambience with it;
/// music off silences only the ambience loop of the current theme.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	// The options record of the loaded save; a change is written back into it so the next save
	// keeps it.
	private OptionsSaveDataV2 settings;

	public bool MutedByUser { get; private set; }

	public bool MutedAmbience { get; private set; }

	/// <summary>
	/// True while neither mute is on, so the ambience loop and the theme jingles may play.
	/// </summary>
	public bool AmbienceAudible
	{
		get
		{
			return !MutedByUser && !MutedAmbience;
		}
	}

	/// <summary>
	/// Checked by SoundEffectManager before any effect or UI sound plays.
	/// </summary>
	public bool MutedMaster
	{
		get
		{
			return MutedByUser;
		}
	}

	/// <summary>
	/// Runs while the save loads, before any theme has started its ambience, so it only takes the
	/// values; the first theme applied checks them before playing.
	/// </summary>
	public void LoadSettings(OptionsSaveDataV2 settings)
	{
		this.settings = settings;
		MutedByUser = settings.mutedSounds;
		MutedAmbience = settings.mutedMusic;
	}

	public void SetMutedByUser(bool muted)
	{
		MutedByUser = muted;
		if (settings != null)
		{
			settings.mutedSounds = muted;
		}
		RefreshAmbience();
	}

	public void SetMutedAmbience(bool muted)
	{
		MutedAmbience = muted;
		if (settings != null)
		{
			settings.mutedMusic = muted;
		}
		RefreshAmbience();
	}

	/// <summary>
	/// Stops the ambience loop while muted and brings back the current theme's loop once both
	/// mutes are off. Before any theme is set there is nothing to bring back.
	/// </summary>
	public void RefreshAmbience()
	{
		EnvironmentTheme theme = Singleton<AmbientEffectsManager>.Instance.CurrentTheme;
		if (!AmbienceAudible)
		{
			Singleton<SoundEffectManager>.Instance.PlayAmbientLoop(null);
		}
		else if (theme != null)
		{
			Singleton<SoundEffectManager>.Instance.PlayAmbientLoop(theme.AmbienceLoop);
		}
	}
}
