using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds. A clip is named by its path under Assets/Sounds without extension
/// ("UI/Purchase", "Battle/Ignite", "Music/battle") and comes from the sound bundle of its tag
/// ("sounds/ui", "sounds/battle", "sounds/music"). Clips the level loader preloads are kept in
/// preloadedClips; any other clip is loaded from its bundle when first played and kept too.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public class CachedSound
	{
		public AudioClip clip;
		public string tag;
	}

	public static SoundManager Instance;

	public Dictionary<string, CachedSound> preloadedClips = new Dictionary<string, CachedSound>();

	AudioSource effects;
	AudioSource music;
	readonly Dictionary<AudioClip, float> startedAt = new Dictionary<AudioClip, float>();
	readonly ConnectionCollector connections = new ConnectionCollector();

	void Awake()
	{
		Instance = this;
		effects = gameObject.AddComponent<AudioSource>();
		music = gameObject.AddComponent<AudioSource>();
		music.loop = true;
	}

	/// <summary>
	/// From now on the battle music plays while a battle is on and stops when it ends.
	/// </summary>
	public void Init(PrimalBody body)
	{
		connections.DisconnectAll();
		connections.add = GameController.instance.inBattle.Bind(inBattle =>
		{
			if (inBattle)
				PlayMusic("Music/battle");
			else
				music.Stop();
		});
	}

	public static void AddCachedSound(AudioClip clip, string path, string tag)
	{
		if (Instance != null)
			Instance.preloadedClips[path] = new CachedSound { clip = clip, tag = tag };
	}

	public static void PlaySoundUI(string name)
	{
		Play("UI/" + name, "ui", true);
	}

	/// <summary>
	/// With overlap false the sound is not started again while it still plays.
	/// </summary>
	public static void PlayBattleSound(string name, bool overlap = true)
	{
		Play("Battle/" + name, "battle", overlap);
	}

	/// <summary>
	/// Plays a clip by its full path; its folder names its bundle ("Battle/Death2": sounds/battle).
	/// </summary>
	public static void PlaySound(string path)
	{
		int slash = path.IndexOf('/');
		Play(path, slash > 0 ? path.Substring(0, slash).ToLowerInvariant() : "ui", true);
	}

	static void Play(string path, string tag, bool overlap)
	{
		if (Instance == null || string.IsNullOrEmpty(path))
			return;
		AudioClip clip = Instance.Clip(path, tag);
		if (clip == null)
			return;

		float started;
		if (!overlap && Instance.startedAt.TryGetValue(clip, out started) && Time.unscaledTime - started < clip.length)
			return;
		Instance.startedAt[clip] = Time.unscaledTime;
		Instance.effects.PlayOneShot(clip);
	}

	void PlayMusic(string path)
	{
		AudioClip clip = Clip(path, "music");
		if (clip == null || (music.isPlaying && music.clip == clip))
			return;
		music.clip = clip;
		music.Play();
	}

	/// <summary>
	/// The cached clip, else the clip from its bundle (none when a remote bundle is not in yet).
	/// </summary>
	AudioClip Clip(string path, string tag)
	{
		CachedSound sound;
		if (preloadedClips.TryGetValue(path, out sound))
			return sound.clip;

		string bundle = "sounds/" + tag;
		if (ServerController.instance.useRemoteBundles && WwwLoader.GetBundle("content/" + bundle + ".asset") == null)
			return null;
		AudioClip clip = InstanceLoader.RequestResource<AudioClip>(bundle, "Assets/Sounds/" + path + ".ogg");
		if (clip != null)
			AddCachedSound(clip, path, tag);
		return clip;
	}
}
