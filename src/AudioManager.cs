/*
 * Singleton that plays game audio on two AudioSources. The source on this object carries the main
 * background music and short sounds. A second, looping source added in Awake carries another
 * background track and hero voices. Clips are loaded by name from Resources under sgry/bgm and
 * sgry/sound.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private float lastoncliptime;
    private string lastonclipname;
	private AudioSource source;
	private AudioSource secsource;

	private static AudioManager _instance;

	public static AudioManager GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		// GetInstance returns null until this Awake runs; a later AudioManager replaces the
		// instance.
		_instance = this;

		source = GetComponent<AudioSource>();
		secsource = gameObject.AddComponent<AudioSource>();
		secsource.loop = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    public void PauseBGM()
    {
        source.Pause();
        secsource.Pause();
    }

    public void ContinueBGM()
    {
        source.UnPause();
        secsource.UnPause();
    }
    

    public void StopBGM()
    {
        source.Stop();
        secsource.Stop();
    }

    public void ChangeBGM(string bgmname)
    {
        if (source)
        {
            // Only a different clip name reloads the track, so asking again for the playing track
            // leaves it running. A new track starts after a one-second delay at volume 0.6.
            if (source.clip == null || source.clip.name != bgmname)
            {
                SetVolume(0.6f);
                AudioClip clip = Resources.Load("sgry/bgm/"+bgmname) as AudioClip;
                source.clip = clip;
                source.PlayDelayed(1);
            }   
        }
    }//bgm

    /// <summary>
    /// 在第二个音源上播放背景音乐
    /// </summary>
    /// <param name="bgmname"></param>
    public void ChangeSecBGM(string bgmname)
    {
        if (secsource)
        {
            AudioClip clip = Resources.Load("sgry/bgm/" + bgmname) as AudioClip;
            secsource.clip = clip;
            secsource.PlayDelayed(0);
        }
    }

    /// <summary>
    /// 播放英雄特殊声音
    /// </summary>
    /// <param name="sound"></param>
    public void PlayHeroSound(string sound)
    {
        AudioClip clip = GetSound("hero/"+sound);
        if (clip != null)
        {
            secsource.PlayOneShot(clip);            
        }
    }

    /// <summary>
    /// 获取声音剪辑
    /// </summary>
    /// <param name="soundname">声音名称拥有路径名</param>
    /// <returns></returns>
    public AudioClip GetSound(string soundname)
    {
        return Resources.Load("sgry/sound/" + soundname) as AudioClip;
    }
    

    //播放声音
    public void PlaySound(string soundname)
    {
        if (source)
        {
            bool canplay = false;
            // The same name within 0.02 seconds of its last play is skipped, e.g. calls at 1.00
            // and 1.01. A different name always plays.
            if (lastonclipname != soundname)
            {
                canplay = true;
            }else if (Time.time - lastoncliptime > 0.02f)
            {
                canplay = true;

            }
            if (canplay)
            {
                lastonclipname = soundname;
                lastoncliptime = Time.time;
            AudioClip clip = Resources.Load("sgry/sound/" + soundname) as AudioClip;
            if (clip != null)
            {
               source.PlayOneShot(clip);            
            }
            }
        }
    }//

    
    /// <summary>
    /// 调整音量
    /// </summary>
    /// <param name="v"></param>
	public void SetVolume(float v)
	{
		if (source)
		{
			// Only the first source's volume changes; secsource keeps its own.
			source.volume = v;
		}
		
	}//
}
