using UnityEngine;

namespace SplitMesh
{
    /// <summary>
    /// What the game reads of a mesh: centerPos is the centre of its bounds in local space.
    /// </summary>
    public class MeshInfo
    {
        public Vector3 centerPos;

        public MeshInfo(Mesh mesh)
        {
            centerPos = mesh.bounds.center;
        }
    }
}
