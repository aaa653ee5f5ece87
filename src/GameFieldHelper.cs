/*
 * Geometry on a closed polygon of vertices in the x/y plane, using an absolute tolerance of 0.0001
 * from CompareFloats. FindLastVertBeforePoint finds which edge a point lies on, through isOnLine,
 * isOnBox and isOnRange. _GetVerts builds a polygon from two edge points, an emitter point and the
 * field vertices between them. CalcArea gives a polygon's signed area.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class GameFieldHelper : Singleton<GameFieldHelper> {



    /// <summary>
    /// Shoelace formula over the closed polygon on x/y only; positive for clockwise order, as the
    /// field's outline runs. Example: square (0,0),(0,1),(1,1),(1,0) gives 1.
    /// </summary>
    public float CalcArea(List<Vector3> verts) {
        // The conversion to Vector2 drops z. Fewer than three vertices give 0, because the terms
        // cancel.
        if (verts.Count == 0) return 0;
        Vector2 startVert = verts[0];
        Vector2 prevVert = startVert;
        float area = 0;
        for (int i = 1; i < verts.Count; ++i) {
            Vector2 vert = verts[i];

            area = area + (vert.x * prevVert.y - prevVert.x * vert.y);

            prevVert = vert;
        }
        area = area + (startVert.x * prevVert.y - prevVert.x * startVert.y);

        return area / 2f;
    }

    public List<Vector3> _GetVerts(List<Vector3> gameField, int i1, Vector3 p1, int i2, Vector3 p2, Vector3 emitter, bool isOuterSpace) {

        // Signed angle from p1 to p2 around the emitter. The swaps below leave the turn from p1 to
        // p2 clockwise (a negative angle); points exactly opposite each other are ordered by edge
        // index instead.
        float angle = Vector2.SignedAngle(p1 - emitter, p2 - emitter);
        if (CompareFloats(angle, 180) || CompareFloats(angle, -180)) {
            if (i1 > i2) {
                var t = i2;
                i2 = i1;
                i1 = t;

                var v = p2;
                p2 = p1;
                p1 = v;
            }
        } else if (angle > 0) {
            var t = i2;
            i2 = i1;
            i1 = t;

            var v = p2;
            p2 = p1;
            p1 = v;
        }

        List<Vector3> res = new List<Vector3>();
        Debug.Log("isOut: " + isOuterSpace+" angle:  "+angle+" gf "+ gameField.Count+" "+ i1+ " "+ i2);
        // Outer space walks the field the other way: the polygon starts at p2 and takes vertices
        // i1+1 through i2 instead of i2+1 through i1.
        bool reverseDirection = isOuterSpace;

        int i = i1 + 1; int end = i2 + 1;
        if (reverseDirection) {
            i = i2 + 1;
            end = i1 + 1;
        }

        
        res.Add(reverseDirection ? p2 : p1);
        res.Add(emitter);
        res.Add(reverseDirection ? p1 : p2);
        // Example with four vertices, i1=0, i2=2, not reversed: the list gets p1, emitter, p2,
        // then vertex 3, wraps to vertex 0, and stops at 1. If i1 equals i2, no vertex is added
        // and the result is the triangle p1, emitter, p2.
        for (; end != i; end++) {
            if (end >= gameField.Count) {
                end = 0;
            }
            res.Add(gameField[end]);
        }

        

        return res;
    }

    public bool FindLastVertBeforePoint(List<Vector3> gameField, Vector2 p, ref int res) {
        // Returns the first matching edge in order, by its start index, and leaves res unchanged
        // when it returns false. gameField must be non-empty, or the closing-edge check indexes
        // -1.
        for (int i= 1; i<gameField.Count; i++ ){
            if (isOnLine(gameField[i - 1],gameField[i], p)) {
                res = i - 1;
                return true;
            }
        }
        if (isOnLine(gameField[gameField.Count-1], gameField[0], p)) {
            res = gameField.Count - 1;
            return true;
        }

        return false;
    }

    public bool isOnLine(Vector2 v1, Vector2 v2, Vector2 p) {
        // Treated as collinear when the direction v1→v2 and the direction p→v2 differ by at most
        // half a degree (Repeat maps exactly 180 to 0); the segment's bounding box then limits the
        // range.
        return Mathf.Abs(Mathf.Repeat(Vector2.Angle((v2 - v1).normalized, (v2 - p).normalized), 180)) <= 0.5f && isOnBox(v1, v2, p);
    }

    public bool isOnBox(Vector2 v1, Vector2 v2, Vector2 p) {
        return isOnRange(v1.x, v2.x, p.x) && isOnRange(v1.y, v2.y, p.y);
    }

    public bool isOnRange(float a, float b, float x) {
        var v1 = Mathf.Min(a, b);
        var v2 = Mathf.Max(a, b);
        // Both ends are inclusive within tolerance: for a=1, b=3, x=3.00005 passes and x=3.001
        // fails.
        return (x > v1 || CompareFloats(x, v1)) && (x < v2 || CompareFloats(x, v2));
    }

    

    public bool CompareFloats(float a, float x) {
        // Absolute tolerance: values 0.00005 apart compare equal, values 0.0002 apart do not.
        return Mathf.Abs(a - x) < 0.0001f;
    }
}
