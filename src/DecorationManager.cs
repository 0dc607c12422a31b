using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the decorations that WallBuilder puts on new wall blocks.
/// </summary>
public class DecorationManager : MonoBehaviour
{
    public List<wallDecoration> wallDecorations = new List<wallDecoration>();
}
