// Stand-in for the Unity engine (UnityEngine): cameras, renderers, meshes, audio, colliders, text
// meshes and legacy animations. Nothing is drawn and no sound device is used: each keeps its
// state, and each sound started writes one log line.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;

        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public float GetScreenWidth() { return Screen.width; }
        public float GetScreenHeight() { return Screen.height; }

        // The enabled camera tagged MainCamera.
        public static Camera mainCamera
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera c = go ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled && go.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        // An orthographic camera looks along +z; a screen point becomes a ray from the near side.
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 c = transform.position;
            float x = c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect;
            float y = c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize;
            return new Ray(new Vector3(x, y, c.z), new Vector3(0, 0, 1));
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private bool ownMaterial;

        // The renderer's own copy of its material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        private Mesh own;
        public Mesh mesh { get { if (own == null) own = new Mesh(); return own; } set { own = value; } }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public int priority = 128;
        public bool loop, mute, bypassEffects, ignoreListenerVolume;
        public bool playOnAwake = true;
        private bool playing;
        private float startTime;

        // From Play until Stop, or until a clip that doesn't loop has run its length.
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
            Started(clip, 1);
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip oneShot) { Started(oneShot, 1); }

        private void Started(AudioClip c, float scale)
        {
            float heard = mute ? 0 : volume * scale * (ignoreListenerVolume ? 1 : AudioListener.volume);
            Engine.Log("Sound: " + (c == null ? "none" : c.name) + " at volume " + heard.ToString("0.00", CultureInfo.InvariantCulture));
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        // World bounds: the box moved with the object and scaled with it.
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    // Legacy animation clips are engine assets that are not written here: nothing plays.
    public class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }
    }
}
