/*
 * Base Unity component for generators that grow a tree at a map position.
 */
using UnityEngine;

public abstract class VoxelTree : MonoBehaviour
{
    public abstract void Generate(Map map, Vector3i pos);
	
}
