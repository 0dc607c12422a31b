using System.Collections.Generic;
using UnityEngine;

namespace SplitMesh
{
    /// <summary>
    /// Cuts its object in two by a world-space plane. Each piece is a copy of the object with its own
    /// closed mesh, a share of the mass by volume and the same velocity; the original is destroyed.
    /// </summary>
    public class SplitObject : MonoBehaviour
    {
        public MeshInfo MeshInfo { get; private set; }

        private void Awake()
        {
            MeshInfo = new MeshInfo(GetComponent<MeshFilter>().mesh);
        }

        /// <summary>
        /// piece0 is the part on the plane's negative side, piece1 the positive side. cutLength is the
        /// longest distance between two points where the plane crosses the mesh.
        /// </summary>
        public void Split(Plane plane, out GameObject piece0, out GameObject piece1, out float cutLength, out bool perfectKill)
        {
            Mesh mesh = GetComponent<MeshFilter>().mesh;
            Vector3[] vertices = mesh.vertices;
            int[] triangles = mesh.triangles;

            float[] dist = new float[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                dist[i] = plane.GetDistanceToPoint(transform.TransformPoint(vertices[i]));
            }

            // Triangle lists, three local points per triangle, and the cut segments in pairs.
            var negative = new List<Vector3>();
            var positive = new List<Vector3>();
            var cut = new List<Vector3>();
            for (int i = 0; i < triangles.Length; i += 3)
            {
                SplitTriangle(vertices, dist, triangles[i], triangles[i + 1], triangles[i + 2], negative, positive, cut);
            }

            // Caps close each piece: the negative piece's cap faces along the normal.
            AddCap(cut, negative, plane.normal);
            AddCap(cut, positive, -plane.normal);

            float volume0 = Volume(negative);
            float volume1 = Volume(positive);
            float share0 = volume0 + volume1 > 0 ? volume0 / (volume0 + volume1) : 0.5f;

            // A rope end held by this object is handed to the piece on its side, not copied.
            var ropeEnds = new List<Transform>();
            foreach (Transform child in transform)
            {
                if (child.tag.Equals("LineEnd"))
                {
                    ropeEnds.Add(child);
                }
            }
            ropeEnds.ForEach(end => end.parent = null);

            piece0 = MakePiece(negative, share0);
            piece1 = MakePiece(positive, 1 - share0);
            foreach (Transform end in ropeEnds)
            {
                end.parent = (plane.GetDistanceToPoint(end.position) < 0 ? piece0 : piece1).transform;
            }

            var cutWorld = cut.ConvertAll(p => transform.TransformPoint(p));
            cutLength = 0;
            for (int i = 0; i < cutWorld.Count; i++)
            {
                for (int j = i + 1; j < cutWorld.Count; j++)
                {
                    cutLength = Mathf.Max(cutLength, Vector3.Distance(cutWorld[i], cutWorld[j]));
                }
            }

            Enemy enemy = GetComponent<Enemy>();
            perfectKill = enemy != null && enemy.SplitPiece(piece0, piece1);
            Destroy(gameObject);
        }

        static void SplitTriangle(Vector3[] v, float[] d, int a, int b, int c,
            List<Vector3> negative, List<Vector3> positive, List<Vector3> cut)
        {
            int[] idx = { a, b, c };
            bool[] neg = { d[a] < 0, d[b] < 0, d[c] < 0 };
            if (neg[0] == neg[1] && neg[1] == neg[2])
            {
                (neg[0] ? negative : positive).AddRange(new[] { v[a], v[b], v[c] });
                return;
            }
            // k is the vertex alone on its side; k1 and k2 follow it in winding order.
            int k = neg[0] != neg[1] && neg[0] != neg[2] ? 0 : neg[1] != neg[0] && neg[1] != neg[2] ? 1 : 2;
            int k1 = idx[(k + 1) % 3], k2 = idx[(k + 2) % 3], lone = idx[k];
            Vector3 i1 = Vector3.Lerp(v[lone], v[k1], d[lone] / (d[lone] - d[k1]));
            Vector3 i2 = Vector3.Lerp(v[lone], v[k2], d[lone] / (d[lone] - d[k2]));
            List<Vector3> loneSide = neg[k] ? negative : positive;
            List<Vector3> pairSide = neg[k] ? positive : negative;
            loneSide.AddRange(new[] { v[lone], i1, i2 });
            pairSide.AddRange(new[] { i1, v[k1], v[k2], i1, v[k2], i2 });
            cut.Add(i1);
            cut.Add(i2);
        }

        /// <summary>
        /// Fans the cut segments from their centre, each triangle turned so its normal points along
        /// facing in world space.
        /// </summary>
        void AddCap(List<Vector3> cut, List<Vector3> side, Vector3 facing)
        {
            if (cut.Count == 0)
            {
                return;
            }
            Vector3 centre = Vector3.zero;
            foreach (Vector3 p in cut)
            {
                centre += p;
            }
            centre /= cut.Count;
            Vector3 a = transform.TransformPoint(centre);
            for (int i = 0; i < cut.Count; i += 2)
            {
                Vector3 normal = Vector3.Cross(transform.TransformPoint(cut[i]) - a, transform.TransformPoint(cut[i + 1]) - a);
                if (Vector3.Dot(normal, facing) >= 0)
                {
                    side.AddRange(new[] { centre, cut[i], cut[i + 1] });
                }
                else
                {
                    side.AddRange(new[] { centre, cut[i + 1], cut[i] });
                }
            }
        }

        static float Volume(List<Vector3> triangles)
        {
            float volume = 0;
            for (int i = 0; i < triangles.Count; i += 3)
            {
                volume += Vector3.Dot(triangles[i], Vector3.Cross(triangles[i + 1], triangles[i + 2])) / 6f;
            }
            return Mathf.Abs(volume);
        }

        GameObject MakePiece(List<Vector3> triangles, float share)
        {
            var mesh = new Mesh();
            mesh.vertices = triangles.ToArray();
            mesh.uv = new Vector2[triangles.Count];
            int[] indices = new int[triangles.Count];
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i] = i;
            }
            mesh.triangles = indices;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            GameObject piece = Instantiate(gameObject, transform.parent);
            piece.name = name;
            piece.GetComponent<MeshFilter>().mesh = mesh;
            piece.GetComponent<MeshCollider>().sharedMesh = mesh;
            piece.GetComponent<SplitObject>().MeshInfo = new MeshInfo(mesh);

            Rigidbody rigid = GetComponent<Rigidbody>();
            Rigidbody pieceRigid = piece.GetComponent<Rigidbody>();
            pieceRigid.velocity = rigid.velocity;
            pieceRigid.mass = rigid.mass * share;
            return piece;
        }
    }
}
