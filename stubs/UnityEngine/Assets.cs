// Stands in for the Unity engine (plain stand-in, no rendering): textures, audio (a device that logs what
// plays), particle systems, animation curves, canvases, materials, renderers and inspector attributes.
using System;

namespace UnityEngine {
	public enum TextureFormat { RGBA32 = 4 }

	public class Texture2D : Object {
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false) { this.width = width; this.height = height; }
		public void LoadRawTextureData(byte[] bytes) { }
		/// <summary>
		/// Ignores the bytes and keeps width and height, whereas Unity decodes the image and
		/// resizes the texture to fit it.
		/// </summary>
		public void LoadImage(byte[] bytes) { }
		public void Apply() { }
	}

	public class AudioClip : Object {
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public void Play() { if (clip != null) Debug.Log("[audio] " + name + " plays " + clip.name); }
		public void PlayOneShot(AudioClip clip) { if (clip != null) Debug.Log("[audio] " + name + " plays once " + clip.name); }
	}

	public class ParticleSystem : Component {
		public float duration = 1f;
		public void Play() { }
	}

	[Serializable]
	public struct Keyframe {
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// Linear interpolation between keys, holding the end values outside them.
	[Serializable]
	public class AnimationCurve {
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		/// <summary>
		/// Unity instead evaluates each segment as a Hermite curve through the keys' tangents,
		/// which this Keyframe lacks.
		/// </summary>
		public float Evaluate(float time) {
			var k = keys;
			if (k.Length == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			for (int i = 1; i < k.Length; i++)
				if (time <= k[i].time) return k[i - 1].value + (k[i].value - k[i - 1].value) * (time - k[i - 1].time) / (k[i].time - k[i - 1].time);
			return k[k.Length - 1].value;
		}
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
	}

	public class Material : Object {
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component {
		public Material material;
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
