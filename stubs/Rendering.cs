// Stand-in for UnityEngine's rendering, sound and animation classes (Camera, Renderer, Material,
// Texture, Font, LineRenderer, ParticleSystem, Animation, Animator, AudioSource...): written for this
// project. Nothing is drawn or played; each keeps the values the scripts set and read, and the
// camera projects points between the world and the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		public Material() { }
		public Material(Shader shader) { }
		public Texture mainTexture { get; set; }
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// A font whose glyphs are all blank boxes of one size.
	public class Font : Object
	{
		public Material material { get; set; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			info.index = ch;
			info.width = 10;
			info.vert = new Rect(0, 0, 10, -12);
			info.uv = new Rect(0, 0, 1, 1);
			return true;
		}
	}

	public class GUISkin : Object { }

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
	}
	public class MeshRenderer : Renderer { }

	public class CanvasRenderer : Component
	{
		public float alpha { get; private set; } = 1f;
		public void SetAlpha(float value) { alpha = value; }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public void SetColors(Color start, Color end) { }
		public void SetWidth(float start, float end) { }
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Light : Behaviour { }

	// A perspective camera (60 degrees of vertical field) looking along its transform's forward.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineLoop.SceneObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float Focal { get { return Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 local = new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, Focal);
			return new Ray(transform.position, transform.rotation * local);
		}

		// Screen pixels (y up) and the distance in front of the camera in z.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			if (local.z <= 0.0001f) return new Vector3(-1, -1, local.z);
			return new Vector3(Screen.width * 0.5f + local.x * Focal / local.z, Screen.height * 0.5f + local.y * Focal / local.z, local.z);
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		float m_startTime = -1f;
		public void Play() { m_startTime = Time.time; }
		public bool isPlaying { get { return m_startTime >= 0 && Time.time - m_startTime < duration; } }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }
	public enum PlayMode { StopAll = 4 }

	public class AnimationState
	{
		public WrapMode wrapMode { get; set; }
		public float length = 1f;
	}

	// Plays named clips of a fixed length; a Loop clip plays until another is played.
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		AnimationState m_playing;
		float m_startTime;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!m_states.TryGetValue(name, out s)) { s = new AnimationState(); m_states[name] = s; }
				return s;
			}
		}
		public bool Play(string animation, PlayMode mode)
		{
			m_playing = this[animation];
			m_startTime = Time.time;
			return true;
		}
		public bool isPlaying
		{
			get { return m_playing != null && (m_playing.wrapMode == WrapMode.Loop || Time.time - m_startTime < m_playing.length); }
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public void SetInteger(string name, int value) { m_parameters[name] = value; }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioListener : Behaviour { }

	// Plays nothing; the clip, volume and isPlaying follow the calls (a clip ends after its length
	// unless it loops).
	public class AudioSource : Behaviour
	{
		float m_startTime = -1f, m_volume = 1f;
		public AudioClip clip { get; set; }
		// As in the engine, the volume stays between 0 and 1.
		public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
		public bool loop { get; set; }
		public AudioClip lastOneShot { get; private set; }
		public void Play() { m_startTime = Time.time; }
		public void Stop() { m_startTime = -1f; }
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
		public bool isPlaying
		{
			get { return clip != null && m_startTime >= 0 && (loop || Time.time - m_startTime < clip.length); }
		}
	}
}
