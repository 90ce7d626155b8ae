using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sound player: sound effects and background music, by their resource path, played through
/// AudioSources of one persistent object. The music and sound settings of GlobalData apply.
/// </summary>
public class AudioController : MonoBehaviour
{
	// The music of battles, by kind; the config table may name others ("battleBGM", "bossBGM").
	public static string BATTLE_BGM { get { return Game.GetConfigValue<string>("battleBGM", "Sounds/SFX Master/ogg/Music/Battle Music"); } }
	public static string BOSS_BGM { get { return Game.GetConfigValue<string>("bossBGM", "Sounds/SFX Master/ogg/Music/Boss Battle Music"); } }
	public const string HUNTING_BGM = "Sounds/SFX Master/ogg/Music/COOP Boss Battle Music";

	static AudioController instance;

	AudioSource bgmSource;
	List<AudioSource> effectSources = new List<AudioSource>();
	// Music changes waiting for their delay.
	List<Coroutine> pendingBGM = new List<Coroutine>();
	Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	static AudioController Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("AudioController");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AudioController>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		bgmSource = gameObject.AddComponent<AudioSource>();
		bgmSource.loop = true;
	}

	AudioClip Clip(string path)
	{
		if (string.IsNullOrEmpty(path))
			return null;
		AudioClip clip;
		if (!clips.TryGetValue(path, out clip) || clip == null)
		{
			clip = Resources.Load<AudioClip>(path);
			if (clip != null)
				clip.name = path;
			clips[path] = clip;
		}
		return clip;
	}

	AudioSource FreeSource()
	{
		foreach (AudioSource source in effectSources)
		{
			if (!source.isPlaying)
				return source;
		}
		AudioSource added = gameObject.AddComponent<AudioSource>();
		effectSources.Add(added);
		return added;
	}

	static bool SoundOn { get { return GlobalData.GetInstance().gameSetting.se; } }
	static bool MusicOn { get { return GlobalData.GetInstance().gameSetting.bgm; } }

	/// <summary>
	/// Plays a sound effect after delay seconds. With allowOverlap false the sound is not started
	/// again while it is still playing.
	/// </summary>
	public static void Play(string path, float delay = 0f, bool allowOverlap = true, float volume = 1f)
	{
		if (!SoundOn || string.IsNullOrEmpty(path))
			return;
		Instance.StartCoroutine(Instance.PlayAfter(path, delay, allowOverlap, volume));
	}

	IEnumerator PlayAfter(string path, float delay, bool allowOverlap, float volume)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		AudioClip clip = Clip(path);
		if (clip == null)
			yield break;
		if (!allowOverlap && effectSources.Exists(s => s.isPlaying && s.clip == clip))
			yield break;
		AudioSource source = FreeSource();
		source.clip = clip;
		source.volume = volume;
		source.loop = false;
		source.Play();
	}

	/// <summary>Plays a sound effect, stopping the same sound if it is already playing.</summary>
	public static void OverridePlay(string path)
	{
		StopSound(path);
		Play(path);
	}

	/// <summary>Stops every playing copy of a sound effect.</summary>
	public static void StopSound(string path)
	{
		if (instance == null)
			return;
		foreach (AudioSource source in instance.effectSources)
		{
			if (source.clip != null && source.clip.name == path)
				source.Stop();
		}
	}

	/// <summary>
	/// Plays background music (looping unless loop is false) after delay seconds; the music
	/// already playing stops. fadeTime is how long the change takes.
	/// </summary>
	public static void PlayBGM(string path, bool loop, float delay = 0f, float fadeTime = 0f)
	{
		Instance.pendingBGM.Add(Instance.StartCoroutine(Instance.PlayBGMAfter(path, loop, delay + fadeTime)));
	}

	/// <summary>The music of a stage's battle: the hunting, boss or normal battle music.</summary>
	public static void PlayBGM(StageInfo stageInfo, bool isBoss, bool restart)
	{
		string path = BATTLE_BGM;
		if (stageInfo != null && stageInfo.worldType == World.WorldType.HUNTING)
			path = HUNTING_BGM;
		else if (isBoss)
			path = BOSS_BGM;
		if (!restart && instance != null && instance.bgmSource.isPlaying && instance.bgmSource.clip != null && instance.bgmSource.clip.name == path)
			return;
		PlayBGM(path, true);
	}

	IEnumerator PlayBGMAfter(string path, bool loop, float delay)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		bgmSource.Stop();
		if (!MusicOn)
			yield break;
		AudioClip clip = Clip(path);
		if (clip == null)
			yield break;
		bgmSource.clip = clip;
		bgmSource.loop = loop;
		bgmSource.Play();
	}

	public static void StopBGM()
	{
		if (instance != null)
			instance.bgmSource.Stop();
	}

	/// <summary>Cancels the music changes still waiting for their delay.</summary>
	public static void StopBGM2()
	{
		if (instance == null)
			return;
		foreach (Coroutine pending in instance.pendingBGM)
		{
			if (pending != null)
				instance.StopCoroutine(pending);
		}
		instance.pendingBGM.Clear();
	}

	/// <summary>Stops the music pieces played as sound effects (jingles, from the Music folder).</summary>
	public static void StopBGMEffect()
	{
		if (instance == null)
			return;
		foreach (AudioSource source in instance.effectSources)
		{
			if (source.clip != null && source.clip.name.Contains("/Music/"))
				source.Stop();
		}
	}
}
