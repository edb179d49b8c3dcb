/*
 * Runs each rendered image through the assigned material with a full-screen Blit before it reaches
 * the output.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Posteffect : MonoBehaviour {

	public Material effect;



	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, effect);
	}
}
