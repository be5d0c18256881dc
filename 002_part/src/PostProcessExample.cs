/*
 * Passes the camera's rendered image through the assigned material; without a material the
 * component disables itself in Awake.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PostProcessExample : MonoBehaviour
{
	public Material PostProcessMat;

	void Awake()
	{
		if(PostProcessMat == null)
		{
			enabled = false;
			return;
		}
		PostProcessMat.mainTexture = PostProcessMat.mainTexture;
	}
	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(src, dest, PostProcessMat);
	}
}
