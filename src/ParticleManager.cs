/*
 * Points the particle system's material at the texture region of the block at a given position,
 * and tints it by that position's computed light.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
	public Material[] materials;
	public CubeBlock[] blocks;
	
	public void SetParticleInfo (Vector3i position)
	{
		const float divV = 13f;

		DataBlock block = Map.instance.GetBlock(position);
		float light = LightComputerUtils.ComputeLight(position, SunLightmap.instance, Map.instance) / divV;

		var faces = Face.GetFaceList(block.block);

		if(faces.Length > 0)
		{
			// Takes the second face when the block has two or more, otherwise the only one; the
			// texture scale below uses a sixth of its size.
			Rect faceRect = faces[Mathf.Min(1, faces.Length - 1)].rect;

			GetComponent<ParticleSystem>().GetComponent<Renderer>().material.mainTextureOffset = new Vector2(faceRect.x, faceRect.y);
			GetComponent<ParticleSystem>().GetComponent<Renderer>().material.mainTextureScale = new Vector2(faceRect.width / 6.0f, faceRect.height / 6.0f);
			GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor ("_Light", new Color (light, light, light, 1f));
		}
	}
	
	private Material GetMaterial(string blockId)
	{
		for(int i = 0; i < materials.Length; i++)
		{
			if(materials[i].name == blockId)
			{
				return materials[i];
			}
		}
		
		return materials[0];
	}
}
