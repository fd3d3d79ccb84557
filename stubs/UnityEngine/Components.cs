// Stand-in for the Unity engine's cameras, lights, animators, sound, renderers and UI (UnityEngine,
// UnityEngine.UI): each only keeps the state it is given, so it can be read; nothing is drawn,
// animated or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Canvas : Behaviour { }

    /// <summary>Keeps the values and states it is given; the animations are missing art.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>The state last played.</summary>
        public string state { get; private set; }

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0; }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>How often it was played.</summary>
        public int playCount;

        public void Play() { playCount++; }
    }

    public class Texture : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        bool ownMaterial;

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                    sharedMaterial = new Material { name = sharedMaterial.name, mainTexture = sharedMaterial.mainTexture };
                ownMaterial = true;
                return sharedMaterial;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Button : Behaviour
    {
        /// <summary>The handler bound to the button.</summary>
        public Action onClick;
    }
}
