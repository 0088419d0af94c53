using System;
using UnityEngine;

/// <summary>
/// Defines a 3D line.
/// </summary>
[Serializable]
public struct Line3
{
    public Vector3[] points;

    /// <summary>
    /// All points start at Vector3.zero.
    /// </summary>
    public Line3(int points)
    {
        this.points = new Vector3[points];
    }

    /// <summary>
    /// A null or single-point array only logs a warning and is still stored. With one point, count
    /// is 0 and length is 0. With null, length, count and ToString throw.
    /// </summary>
    public Line3(params Vector3[] points)
    {
        if (points == null || points.Length == 1)
        {
            Debug.LogWarning("Line3 warning: points is null or 1point");
        }

        this.points = points;
    }

    /// <summary>
    /// Gets the direction between current index to next index.
    /// </summary>
    public Vector3 this[int index] { get { if (points != null && index < count) { return points[index + 1] - points[index]; } else throw new Exception("get_Line3 out of index [" + index + "]"); } }

    /// <summary>
    /// Gets the total length of the line.
    /// </summary>
    /// <value>The length.</value>
    public float length
    {
        get
        {
            float length_result = 0;
            // For points (0,0,0), (3,4,0), (3,4,2), the segment lengths are 5 and 2, so length is
            // 7.
            for (int i = 0; (i + 1) < points.Length; ++i)
            {
                length_result += (points[i + 1] - points[i]).magnitude;
            }
            return length_result;
        }
    }

    /// <summary>
    /// Gets the count of lines from points.
    /// Example:
    /// Each point has a direction so the total line is one less than the points.
    /// 
    /// points = point1, point2, poin3 
    /// count = 2
    /// 
    /// points = point1. point2
    /// count = 1
    /// </summary>
    public int count { get { return points.Length - 1; } }

    /// <summary>
    /// Set each vector point
    /// </summary>
    /// <param name="points">Points.</param>
    public void SetPoints(params Vector3[] points)
    {
        if (points == null || points.Length == 1)
        {
            Debug.LogWarning("Line3 warning: points is null or 1point");
        }

        this.points = points;
    }

    /// <summary>
    /// 3D line interpolation operation.
    /// </summary>
    /// <param name="line">Line.</param>
    /// <param name="amount">Amount [0.0-1.0].</param>
    public static Vector3 Lerp(Line3 line, float amount)
    {
        // Amount is a fraction of the total length. With length 7 and amount 0.5, the distance is
        // 3.5, which falls in the first segment at 3.5/5 = 0.7.
        return LerpLength(line, line.length * amount);
    }

    /// <summary>
    /// 3D line interpolation operation based on length.
    /// </summary>
    /// <param name="line">Line.</param>
    /// <param name="length">Length.</param>
    public static Vector3 LerpLength(Line3 line, float length)
    {
        // Walks the segments, subtracting each segment's length until the remaining distance fits
        // inside one. The result is then interpolated within that segment.
        for (int i = 0; (i + 1) < line.points.Length; ++i)
        {
            var t = (line.points[i + 1] - line.points[i]).magnitude;

            if (length > t)
            {
                length -= t;
            }
            else return Vector3.Lerp(line.points[i], line.points[i + 1], MathHelper.Clamp01(length / t));
        }

        // A distance beyond the total length returns the last point. An empty array returns
        // Vector3.zero.
        if (line.points != null && 0 < line.points.Length)
        {
            return line.points[line.points.Length - 1];
        }
        return Vector3.zero;
    }

    public override string ToString()
    {
        string s = "Line3:{0}";
        for (int i = 0; i < points.Length; ++i)
        {
            s += " [" + i + "]=" + points[i];
        }
        return s;
    }
}
