// Stand-in for the Unity engine: cameras, renderers, particles, colliders, canvas, animation and audio components (state only, nothing is drawn or played).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineHost.Live(typeof(Camera)))
					if (o is Camera c && c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		public float aspect { get; set; } = 16f / 9f;
		public float fieldOfView { get; set; } = 60f;
		public float farClipPlane { get; set; } = 1000f;
		public float orthographicSize { get; set; } = 5f;
		/// <summary>
		/// The ray starts at the given screen point with z set to zero and always points along
		/// world forward, whatever the camera's position, rotation, field of view or projection; in
		/// Unity the ray is cast from the camera through that screen point.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, 0f), Vector3.forward);
		/// <summary>
		/// This does nothing, so rendering is unchanged; in Unity, later renders of this camera use
		/// the replacement shader.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { }
	}

	public class Renderer : Component
	{
		Material[] mats = { new Material() };
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material material { get => mats.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }
		public Material[] materials { get => mats; set => mats = value ?? new Material[0]; }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Pause() => isPlaying = false;
		public void Stop() => isPlaying = false;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class SphereCollider : Collider
	{
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
		public int shortNameHash { get; internal set; }
		public int nameHash => shortNameHash;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
	}

	// Records what the game asks of it: the state played, triggers and parameters; nothing animates.
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly HashSet<int> triggers = new HashSet<int>();
		int stateHash;
		float stateTime;

		public float speed { get; set; } = 1f;
		public bool IsPlaying { get; private set; } = true;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char ch in name ?? "") h = (h ^ ch) * 16777619;
				return h;
			}
		}

		public void SetTrigger(string name) => triggers.Add(StringToHash(name));
		public void SetTrigger(int id) => triggers.Add(id);
		public void ResetTrigger(string name) => triggers.Remove(StringToHash(name));
		public void ResetTrigger(int id) => triggers.Remove(id);
		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;

		public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
		public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
		public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			stateHash = stateNameHash;
			stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			IsPlaying = true;
		}
		public void StopPlayback() => IsPlaying = false;

		/// <summary>
		/// The state info always reports a length of 1 and the normalized time given to the last
		/// Play, because nothing advances here; in Unity the normalized time grows as the state
		/// plays.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			new AnimatorStateInfo { fullPathHash = stateHash, shortNameHash = stateHash, normalizedTime = stateTime, length = 1f };
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length => clip.length;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public string playing { get; private set; }

		public AnimationState this[string name] => State(name);
		AnimationState State(string name)
		{
			if (!states.TryGetValue(name, out AnimationState s))
				states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
			return s;
		}
		public AnimationClip GetClip(string name) => State(name).clip;
		public bool Play() { isPlaying = true; playing = clip != null ? clip.name : ""; return true; }
		public bool Play(string animation) { isPlaying = true; playing = animation; State(animation); return true; }
		public void Stop() { isPlaying = false; playing = null; }
		public void Stop(string name) { if (playing == name) Stop(); }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Once set, isPlaying stays true until Stop is called; in Unity it turns false when a clip
		/// that does not loop reaches its end.
		/// </summary>
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
		/// <summary>
		/// This is empty, so nothing is played and isPlaying is unchanged; in Unity the clip plays
		/// once alongside the source's current clip.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
	}
}
