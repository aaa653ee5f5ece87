using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Draws a closed outline as a mesh and puts the object's edge collider along it.
/// </summary>
public class Draw2D : MonoBehaviour
{
    public List<Vector3> vertices = new List<Vector3>();

    public void CleanVertices()
    {
        vertices.Clear();
    }

    public void MakeMesh()
    {
        var mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = Triangulate();
        GetComponent<MeshFilter>().mesh = mesh;

        var points = vertices.Select(x => (Vector2)x).ToList();
        points.Add(vertices[0]);
        GetComponent<EdgeCollider2D>().points = points.ToArray();
    }

    /// <summary>
    /// Ear clipping, so concave outlines (after L-shaped cuts) fill right. Vertices in line with
    /// their neighbours (a straight cut leaves its emitter on the outline) give no triangle.
    /// </summary>
    int[] Triangulate()
    {
        var triangles = new List<int>();
        var left = Enumerable.Range(0, vertices.Count).ToList();
        float turn = Mathf.Sign(Singleton<GameFieldHelper>.instance.CalcArea(vertices));
        int i = 0, tries = 0;
        while (left.Count > 2 && tries++ < 2 * left.Count) {
            int a = left[(i + left.Count - 1) % left.Count], b = left[i % left.Count], c = left[(i + 1) % left.Count];
            float cross = Cross(vertices[a], vertices[b], vertices[c]);
            bool isFlat = Mathf.Abs(cross) < 1e-6f;
            if (isFlat || (cross * turn < 0 && !left.Any(p => p != a && p != b && p != c && Inside(vertices[p], vertices[a], vertices[b], vertices[c])))) {
                if (!isFlat) triangles.AddRange(new[] { a, b, c });
                left.Remove(b);
                tries = 0;
            } else {
                i++;
            }
            i %= left.Count;
        }
        return triangles.ToArray();
    }

    static float Cross(Vector2 a, Vector2 b, Vector2 c)
    {
        return (b.x - a.x) * (c.y - b.y) - (b.y - a.y) * (c.x - b.x);
    }

    static bool Inside(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
    {
        float ab = Cross(a, b, p), bc = Cross(b, c, p), ca = Cross(c, a, p);
        return (ab < 0 && bc < 0 && ca < 0) || (ab > 0 && bc > 0 && ca > 0);
    }
}
