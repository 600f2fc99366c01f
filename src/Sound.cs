using UnityEngine;

/// <summary>
/// One sound the AudioManager can play: its clip, base volume and pitch with their variance, and
/// the AudioSource made for it.
/// </summary>
[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public float volume = 1f;
    public float volumeVariance;
    public float pitch = 1f;
    public float pitchVariance;
    public bool loop;
    public AudioSource source;
}
