/*
 * Draws a flat quad between two transforms as a line of set thickness. Start builds the mesh once.
 * Each FixedUpdate first moves the shared relativePos origin when the line's midpoint drifts too
 * far in y, then rewrites the vertices relative to that origin, while the object itself moves to
 * relativePos so the quad still meets both points.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class LiveLine : MonoBehaviour  
{
    public Transform point0;
    public Transform point1;
    public Material lineMat;
    /// <summary>
    /// Half-thickness: each end is offset by plus and minus width, so the quad is 2 × width across.
    /// </summary>
    public float width;

    /// <summary>
    /// Indices 0 and 1 lie on the positive side and 2 and 3 on the negative side; the triangle list
    /// depends on this layout.
    /// </summary>
    Vector3[] _vertices = new Vector3[4];
    Mesh lineMesh;
    MeshFilter lineMeshFilter;

    //Used for relative pos of mesh, fix the floating point precision in a aspect.
    public Vector3 relativePos;
    public float relativePosInterval;

    // Start is called before the first frame update
    void Start()
    {
        lineMeshFilter = gameObject.GetComponent<MeshFilter>();
        InitialLineMesh();
    }

    void FixedUpdate()
    {
        DynamicRelativePosAdjust();
        RefreshLineMesh();
    }

    void InitialLineMesh()
    {
  
        //find perpendicular vector in xOy plane
        Vector3 perpendicularLine = point0.position - point1.position;

        // Turns the direction (x, y, z) into (-y, x, 0): (3, 4, 0) becomes (-4, 3, 0), normalised
        // to (-0.8, 0.6, 0); coincident points give a zero vector and a zero-width quad.
        perpendicularLine.z = perpendicularLine.x;
        perpendicularLine.x = -perpendicularLine.y;
        perpendicularLine.y = perpendicularLine.z;
        perpendicularLine.z = 0;

        perpendicularLine = perpendicularLine.normalized;

        _vertices[0] = point0.position + perpendicularLine * width - relativePos;
        _vertices[2] = point0.position - perpendicularLine * width - relativePos;
        _vertices[1] = point1.position + perpendicularLine * width - relativePos;
        _vertices[3] = point1.position - perpendicularLine * width - relativePos;

        int[] triangles = new int[] { 2, 1, 0, 1, 2, 3 };

        //the last parameter in Vector2 will pass the width in Shader
        Vector2[] _uv = new Vector2[] {
        new Vector2(1, 0),
        new Vector2(1, 1),
        new Vector2(1, 0),
        new Vector2(1, 0),
        };

        lineMesh = new Mesh
        {
            vertices = _vertices,
            uv = _uv,
            triangles = triangles
        };
        lineMesh.RecalculateNormals();
        lineMeshFilter.mesh = lineMesh;
        gameObject.GetComponent<MeshRenderer>().material = lineMat;

    }

    void RefreshLineMesh()
    {

        //find perpendicular vector in xOy plane
        Vector3 perpendicularLine = point0.position - point1.position;

        perpendicularLine.z = perpendicularLine.x;
        perpendicularLine.x = -perpendicularLine.y;
        perpendicularLine.y = perpendicularLine.z;
        perpendicularLine.z = 0;

        perpendicularLine = perpendicularLine.normalized;

        _vertices[0] = point0.position + perpendicularLine * width - relativePos;
        _vertices[2] = point0.position - perpendicularLine * width - relativePos;
        _vertices[1] = point1.position + perpendicularLine * width - relativePos;
        _vertices[3] = point1.position - perpendicularLine * width - relativePos;

        // Reuses the mesh made in Start, so Start must run before any refresh.
        lineMesh.vertices = _vertices;
        lineMesh.RecalculateNormals();
        lineMeshFilter.mesh = lineMesh;
    }

    //fix the float point precison in a aspect.
    void DynamicRelativePosAdjust()
    {
        float y = ( point0.position.y + point1.position.y )/2;
        
        // Within the open band relativePos.y ± relativePosInterval the origin stays where it is.
        if (y < relativePos.y + relativePosInterval & y > relativePos.y - relativePosInterval)
        {
            return;
        }
        else
        {
            // Moves the origin by whole intervals toward y, with the cast truncating toward zero:
            // origin 0, interval 10 and y 25 give 20; y -25 gives -20.
            relativePos.y = (int)((y - relativePos.y) / relativePosInterval) * relativePosInterval + relativePos.y;
            transform.position = relativePos;
        }
    }

}
