using UnityEngine;

/// <summary>
/// A popup's background plane: a mesh the art draws; nothing the code reads.
/// </summary>
public class PlaneMeshObject : MonoBehaviour
{
}
