/*
 * Plain data pairing a material with a tag for one block.
 */
using UnityEngine;

public class WallBlock
{
    public Material blockMaterial;
    public string blockTag;
}
