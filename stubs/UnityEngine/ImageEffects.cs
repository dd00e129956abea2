// Stand-in for the Unity engine (UnityStandardAssets.ImageEffects): the camera image effects as plain
// MonoBehaviours holding their settings (nothing is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// These classes hold only their setting fields; the shader fields and OnRenderImage of the
    /// Unity Standard Assets versions are absent, so setting them changes no image.
    /// </summary>
    public class Twirl : MonoBehaviour
    {
        public Vector2 radius = new Vector2(0.3f, 0.3f);
        public float angle = 50f;
        public Vector2 center = new Vector2(0.5f, 0.5f);
    }

    public class Vortex : MonoBehaviour
    {
        public Vector2 radius = new Vector2(0.4f, 0.4f);
        public float angle = 50f;
        public Vector2 center = new Vector2(0.5f, 0.5f);
    }

    public class SepiaTone : MonoBehaviour { }

    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public enum AberrationMode { Simple = 0, Advanced = 1 }
        public AberrationMode mode = AberrationMode.Simple;
        public float intensity = 0.036f;
        public float chromaticAberration = 0.2f;
        public float axialAberration = 0.5f;
        public float blur = 0f;
        public float blurSpread = 0.75f;
        public float luminanceDependency = 0.25f;
        public float blurDistance = 2.5f;
    }

    public class Bloom : MonoBehaviour
    {
        public float bloomIntensity = 0.5f;
        public float bloomThreshold = 0.5f;
        public Color bloomThresholdColor = Color.white;
        public int bloomBlurIterations = 2;
        public float sepBlurSpread = 2.5f;
        public float lensflareIntensity = 0f;
        public float lensflareThreshold = 0.3f;
    }
}
