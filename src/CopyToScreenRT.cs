using UnityEngine;

/// <summary>
/// <para>For camera rendered in RenderTexture:</para>
/// <para>When RT stack in camera series is resolved by another RT,</para>
/// <para>this script let it actually render into pointed RT.</para>
/// </summary>
[ExecuteInEditMode]
public class CopyToScreenRT : MonoBehaviour
{
    private RenderTexture activeRT = null;
    /// <summary>
    /// The active target is captured before rendering because under deferred shading it is the
    /// texture the camera should end up in.
    /// </summary>
    private void OnPreRender()
    {
        if (this.GetComponent<Camera>().actualRenderingPath
            == RenderingPath.DeferredShading)
        {
            this.activeRT = RenderTexture.active;
        }
        else
        {
            this.activeRT = null;
        }
    }


    private void OnRenderImage(RenderTexture src,
        RenderTexture dest)
    {
        if (this.GetComponent<Camera>().actualRenderingPath
            == RenderingPath.DeferredShading
            && this.activeRT)
        {
            // Blit is only done when formats match, such as when HDR is on for both.
            if (src.format == this.activeRT.format) // for HDR option
            {
                Graphics.Blit(src, this.activeRT);
            }
            else
            {
                Debug.LogWarning(
                    "Can't resolve texture because of different formats");
            }
        }

        // The image is always passed down the chain, whether or not the extra copy happened.
        Graphics.Blit(src, dest);
    }
}
