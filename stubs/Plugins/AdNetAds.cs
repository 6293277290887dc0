// Stand-in for the house-ads banner component (AdNetAds): only whether it is shown.
using UnityEngine;

public class AdNetAds : MonoBehaviour
{
	public bool visible;
}
