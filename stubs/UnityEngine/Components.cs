// Stand-in for the Unity engine's built-in components and assets (cameras, lights, renderers,
// meshes, canvases, sprites, audio): own code, written from the game's calls. Nothing is drawn or
// heard: components keep the values written to them, and an audio source plays for its clip's
// length.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60.0f;
        public float nearClipPlane = 0.3f;
        public int cullingMask = -1;

        // The first camera tagged MainCamera, else the first camera of the scene.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.tag == "MainCamera")
                    {
                        return c;
                    }
                    first = first ?? c;
                }
                return first;
            }
        }

        public static Camera current
        {
            get { return main; }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1.0f;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string property, Color value)
        {
            colors[property] = value;
        }

        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1.0f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Sprite : Object
    {
    }

    public class RenderTexture : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A blank clip of the given length in seconds (the host's placeholders).</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        private AudioClip() : this("", 1.0f)
        {
        }
    }

    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> playing = new List<AudioSource>();
        private float playedTime;
        public AudioClip clip;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            playedTime = 0.0f;
            isPlaying = clip != null;
            if (isPlaying && !playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        public void Stop()
        {
            isPlaying = false;
            playing.Remove(this);
        }

        // Stops each source that is not looping once its clip's length has played.
        internal static void Tick(float dt)
        {
            foreach (AudioSource s in playing.ToArray())
            {
                s.playedTime += dt;
                if (s.destroyed || (!s.loop && s.playedTime >= s.clip.length))
                {
                    s.Stop();
                }
            }
        }
    }
}
