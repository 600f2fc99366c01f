/*
 * Keeps one audio manager alive across scene loads. In Awake it gives every Sound its own
 * AudioSource, routed through the shared mixer group. Play finds a sound by name and randomises
 * its volume and pitch before playing.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    //Mixers are used (mainly) for sound effects and music and might get more complicated
    public AudioMixerGroup mixerGroup;
    public Sound[] sounds;
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        foreach (Sound m in sounds)
        {
            m.source = gameObject.AddComponent<AudioSource>();
            m.source.clip = m.clip;
            m.source.loop = m.loop;

            m.source.outputAudioMixerGroup = mixerGroup;
        }
    }

    void Start()
    {
        Play("Seagull");
    }

    public void Play(string sound)
    {
        // This takes the first sound with a matching name, so duplicates after it are never
        // played.
        Sound m = System.Array.Find(sounds, item => item.name == sound);
        if (m == null)
        {
            Debug.LogWarning("Sound: " + sound + " not found!");
            return;
        }
        //give the sounds a bit of variety
        m.source.volume = m.volume * (1f + Random.Range(-m.volumeVariance / 2f, m.volumeVariance / 2f));
        m.source.pitch = m.pitch * (1f + Random.Range(-m.pitchVariance / 2f, m.pitchVariance / 2f));
        m.source.Play();
    }
}
