// A stand-in for the game engine, written for this project from its callers: not the engine's code.
// UI state: graphics with their alpha fades, texts, images, buttons, canvas groups, the event system.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public sealed class CanvasRenderer
    {
        float from = 1f, to = 1f, duration;
        double start;
        bool unscaled;

        static double Now(bool unscaled) { return unscaled ? Time.unscaledExact : Time.timeExact; }

        public float GetAlpha()
        {
            if (duration <= 0) { return to; }
            return Mathf.Lerp(from, to, (float)((Now(unscaled) - start) / duration));
        }

        internal void Fade(float alpha, float time, bool ignoreTimeScale)
        {
            from = GetAlpha();
            to = alpha;
            duration = time;
            unscaled = ignoreTimeScale;
            start = Now(unscaled);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        readonly CanvasRenderer renderer = new CanvasRenderer();

        public CanvasRenderer canvasRenderer { get { return renderer; } }

        // Moves the renderer's alpha linearly to alpha over duration.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { renderer.Fade(alpha, duration, ignoreTimeScale); }
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic { }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class StandaloneInputModule : MonoBehaviour
    {
        public bool forceModuleActive;
    }
}
