using UnityEngine;

/// <summary>
/// The shaker a shake pet belongs to (LPSShakePet.PetShaker).
/// </summary>
public class LPSPetShaker : MonoBehaviour {
}
