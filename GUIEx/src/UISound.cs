using UnityEngine;

/// <summary>
/// Plays the interface sounds at the player's effects volume ("VolumeFX"). A sound given by name
/// is the clip of that name in Resources/sound.
/// </summary>
public static class UISound
{
	private const string SoundFolder = "sound/";

	public static void Play(string soundName)
	{
		Play(Resources.Load(SoundFolder + soundName) as AudioClip);
	}

	/// <summary>
	/// Plays at the main camera; a null clip plays nothing.
	/// </summary>
	public static void Play(AudioClip clip)
	{
		if (null == clip)
			return;

		Vector3 position = (null != Camera.main) ? Camera.main.transform.position : Vector3.zero;
		AudioSource.PlayClipAtPoint(clip, position, PlayerPrefs.GetFloat("VolumeFX", 1.0f));
	}
}
