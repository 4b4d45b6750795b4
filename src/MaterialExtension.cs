/*
 * Material extensions that set a texture, float or texture scale only when the material's shader
 * has the named property, leaving the material unchanged otherwise.
 */
using UnityEngine;

public static class MaterialExtension
{
    public static void TrySetTexture(this Material material, string prop, Texture tex)
    {
        if (material.HasProperty(prop))
            material.SetTexture(prop, tex);
    }

    public static void TrySetFloat(this Material material, string prop, float number)
    {
        if (material.HasProperty(prop))
            material.SetFloat(prop, number);
    }

    public static void TrySetTextureScale(this Material material, string prop, Vector2 scale)
    {
        if (material.HasProperty(prop))
            material.SetTextureScale(prop, scale);
    }
}
