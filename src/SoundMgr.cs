using UnityEngine;

/// <summary>
/// Music and sound effects, with clips from Resources "Sounds/". Music plays only while the
/// "music_enabled" preference is 1, the default.
/// </summary>
public class SoundMgr : MonoSingleton<SoundMgr>
{
    private AudioSource music;
    private AudioSource effect;

    void Awake()
    {
        music = gameObject.AddComponent<AudioSource>();
        effect = gameObject.AddComponent<AudioSource>();
    }

    public void PlayMusic(string name, bool loop = true)
    {
        if (PlayerPrefs.GetInt("music_enabled", 1) != 1)
        {
            return;
        }

        music.clip = Resources.Load<AudioClip>("Sounds/" + name);
        music.loop = loop;
        music.Play();
    }

    public void StopMusic()
    {
        music.Pause();
    }

    public void ResumeMusic()
    {
        music.UnPause();
    }

    public void PlayAudio(string name)
    {
        effect.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
    }
}
