// Stand-in for the Unity engine (not Unity's code): renderers, camera, animator, audio and UI, each
// keeping the state that the scripts set; nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material
    {
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Vector2 GetTextureOffset(string name) => offsets.GetValueOrDefault(name);

        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Fixed at 16:9 in this stub, whereas Unity derives a camera's aspect from the screen or
        /// target size.
        /// </summary>
        public float aspect = 16f / 9;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var eye = transform.position;
            return new Vector3((p.x - eye.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - eye.y) / (2 * orthographicSize) + 0.5f, p.z - eye.z);
        }
    }

    public class Canvas : Component
    {
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public bool GetBool(string name) => bools.GetValueOrDefault(name);

        public void SetBool(string name, bool value) => bools[name] = value;

        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>
    /// Plays one clip at a time; it counts as playing while its length of game time has not run out.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        private AudioClip playing;
        private float end, left;
        private bool paused;

        public bool isPlaying => playing != null && !paused && Time.time < end;

        public AudioClip playingClip => isPlaying ? playing : null;

        public void PlayOneShot(AudioClip oneShot)
        {
            playing = oneShot;
            paused = false;
            end = Time.time + oneShot.length;
        }

        public void Stop() => playing = null;

        public void Pause()
        {
            if (isPlaying)
            {
                paused = true;
                left = end - Time.time;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                end = Time.time + left;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class InputField : MonoBehaviour
    {
    }
}
