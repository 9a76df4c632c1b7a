// Stand-in for the Standard Assets Blur image effect: keeps its settings and passes the frame through
// Graphics.Blit when the camera renders.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
        [Range(0, 10)] public int iterations = 3;
        [Range(0.0f, 1.0f)] public float blurSpread = 0.6f;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
        }
    }
}
