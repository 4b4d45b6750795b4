/*
 * Contract for binding a render texture to a material, as a global value, or as the render target.
 */
using UnityEngine;

public interface IRenderTextureWrapperInterface
{
	
	void ApplyToMaterial(Material mat, string paramName);
	void ApplyToGlobal(string paramName);
	void SetAsDestination();

}
