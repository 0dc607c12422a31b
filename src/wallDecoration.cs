using UnityEngine;

/// <summary>
/// Marks a decoration on a wall block, so DecorationManager can track it.
/// </summary>
public class wallDecoration : MonoBehaviour
{
}
