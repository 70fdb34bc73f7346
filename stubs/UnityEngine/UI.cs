// Stand-in for Unity's engine: rendering, audio, UI and TextMeshPro components (state only, nothing is drawn).
using System;
using System.Reflection;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public string sortingLayerName { get; set; } = "Default";
    }

    public class Canvas : Component
    {
        public string sortingLayerName { get; set; } = "Default";
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1;
    }

    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        public Color color { get; set; } = Color.white;

        public void SetNativeSize()
        {
            // Unity would resize the rect to the sprite's pixel size; there is no art or rect to size here.
        }
    }

    /// <summary>A scene stores a button's call as target + method name; Press is what a click does.</summary>
    public class Button : Component
    {
        public Object target;
        public string methodName;

        public void Press()
        {
            if (!target || string.IsNullOrEmpty(methodName)) return;
            if (target is GameObject g) { g.SendMessage(methodName); return; }
            var m = Engine.FindMethod(target.GetType(), methodName)
                ?? throw new MissingMethodException(target.GetType().Name, methodName);
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text { get; set; } = "";
        public UnityEngine.Color color { get; set; } = UnityEngine.Color.white;
    }
}
