using UnityEngine;

// Builds the map's chunk meshes at run time; meshes are only drawn, so here it is a component that exists and can be enabled.
public class RuntimeBuilder : MonoBehaviour
{
}
