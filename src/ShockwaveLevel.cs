using UnityEngine;

/// <summary>
/// A level's markers: items that fall out are dropped back between the two relocate points.
/// </summary>
public class ShockwaveLevel : MonoBehaviour
{
	public Transform itemRelocateA, itemRelocateB;
}
