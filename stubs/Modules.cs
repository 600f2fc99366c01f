// Stand-in for Unity's UI, Audio and SceneManagement modules, TextMesh Pro (TMPro) and DOTween (DG.Tweening): the members src/ calls.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount = 1f;
        public Color color = new Color(1f, 1f, 1f);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex => 0;
    }

    /// <summary>One scene: a load, at the end of the frame, destroys what is not kept and has the host build it again.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.loadRequested = true;
        public static Scene GetActiveScene() => new Scene();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }
}

namespace DG.Tweening
{
    public enum Ease
    {
        InOutQuad,
        InOutQuart
    }

    /// <summary>Moves a transform to its end point over the duration, eased, in scaled time.</summary>
    public class Tweener
    {
        readonly Transform target;
        readonly Vector3 from, to;
        readonly float duration;
        float elapsed;
        Ease ease;

        internal Tweener(Transform target, Vector3 to, float duration)
        {
            this.target = target;
            from = target.position;
            this.to = to;
            this.duration = duration;
            Engine.tweens.Add(this);
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        internal bool Step(float deltaTime)
        {
            if (target.gameObject.destroyed) return false;
            elapsed = System.Math.Min(duration, elapsed + deltaTime);
            float t = elapsed / duration, power = ease == Ease.InOutQuad ? 2f : 4f;
            double eased = t < 0.5f ? System.Math.Pow(2 * t, power) / 2 : 1 - System.Math.Pow(2 - 2 * t, power) / 2;
            target.position = from + (to - from) * (float)eased;
            return elapsed < duration;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) => new Tweener(target, endValue, duration);
    }
}
