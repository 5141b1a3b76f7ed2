// Stand-in for Unity: placeholders for what draws or plays. They hold values only; each sound played
// writes one line to the console.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        public Color backgroundColor;
    }

    public class Material
    {
        public Color color;
    }

    public class Animator : Component
    {
        readonly Dictionary<int, float> parameters = new Dictionary<int, float>();

        public static int StringToHash(string name) => name.GetHashCode();
        public void SetBool(int id, bool value) => parameters[id] = value ? 1f : 0f;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public bool GetBool(int id) => GetFloat(id) != 0f;
        public float GetFloat(int id) => parameters.GetValueOrDefault(id);
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;

        /// <summary>
        /// Unlike Unity, where Play starts the assigned clip on this source, both methods here only
        /// write one console line and leave nothing playing.
        /// </summary>
        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip clip) => Debug.output($"sound {clip?.name} pitch={pitch:0.00} volume={volume:0.00}");
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Component
    {
        public float weight;
    }
}

namespace UnityEngine.Tilemaps
{
    public class TilemapRenderer : Component
    {
        public Material sharedMaterial;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAs : System.Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}
