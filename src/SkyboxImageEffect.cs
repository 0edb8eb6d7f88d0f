using UnityEngine;

/// <summary>
/// Holds a material and declares an image-rendering hook that also runs in edit mode.
/// </summary>
[ExecuteInEditMode]
public class SkyboxImageEffect : MonoBehaviour
{
    public Material material;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
    }
}
