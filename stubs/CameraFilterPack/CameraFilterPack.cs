// Stand-ins for the two Camera Filter Pack effects that src/ uses and does not hold: the rewind's VHS
// effects, switched on and off with Behaviour.enabled. They pass the frame through Graphics.Blit.
using UnityEngine;

public class CameraFilterPack_TV_VHS_Rewind : MonoBehaviour
{
    void OnRenderImage(RenderTexture source, RenderTexture destination) => Graphics.Blit(source, destination);
}

public class CameraFilterPack_VHS_Tracking : MonoBehaviour
{
    void OnRenderImage(RenderTexture source, RenderTexture destination) => Graphics.Blit(source, destination);
}
