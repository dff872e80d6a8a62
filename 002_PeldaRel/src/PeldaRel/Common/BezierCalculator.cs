using System;
using UnityEngine;

namespace PeldaRel.Common
{
    /// <summary>
    /// Calculates Bezier curves for various types of data including Vector3, float, Vector2, Quaternion, and Color.
    /// </summary>
    /// <remarks>
    /// A Bezier curve is a parametric curve used to model a smooth curve based on control points. The calculation
    /// can be performed for both cubic and quadratic cases. It is commonly used in computer graphics and animation.
    ///
    /// Usage:
    /// <code>
    /// Vector3[] points = { new Vector3(0f, 0f, 0f), new Vector3(5f, 10f, 0f),
    /// new Vector3(10f, 0f, 0f), new Vector3(15f, 10f, 0f) };
    /// Vector3 currentPoint = BezierCalculator.Bezier(t, points);
    /// </code>
    /// </remarks>
    internal class BezierCalculator
    {
        /// <summary>
        /// Calculates a point on a Bezier curve of type Vector3 using the supplied points and t parameter.
        /// </summary>
        /// <param name="t">The interpolation parameter, ranges from 0 to 1.</param>
        /// <param name="points">The control points for the Bezier curve.</param>
        /// <returns>The point on the Bezier curve of type Vector3.</returns>
        public static Vector3 Bezier(float t, Vector3[] points)
        {
            return BezierSecureInternal(t, points);
        }

        /// <summary>
        /// Calculates a point on a Bezier curve of type float using the supplied points and t parameter.
        /// </summary>
        /// <param name="t">The interpolation parameter, ranges from 0 to 1.</param>
        /// <param name="points">The control points for the Bezier curve.</param>
        /// <returns>The point on the Bezier curve of type float.</returns>
        public static float Bezier(float t, float[] points)
        {
            return BezierSecureInternal(t, points);
        }

        /// <summary>
        /// Calculates a point on a Bezier curve of type Vector2 using the supplied points and t parameter.
        /// </summary>
        /// <param name="t">The interpolation parameter, ranges from 0 to 1.</param>
        /// <param name="points">The control points for the Bezier curve.</param>
        /// <returns>The point on the Bezier curve of type Vector2.</returns>
        public static Vector2 Bezier(float t, Vector2[] points)
        {
            return BezierSecureInternal(t, points);
        }

        /// <summary>
        /// Calculates a point on a Bezier curve of type Quaternion using the supplied points and t parameter.
        /// </summary>
        /// <param name="t">The interpolation parameter, ranges from 0 to 1.</param>
        /// <param name="points">The control points for the Bezier curve.</param>
        /// <returns>The point on the Bezier curve of type Quaternion.</returns>
        public static Quaternion Bezier(float t, Quaternion[] points)
        {
            return BezierSecureInternal(t, points);
        }

        /// <summary>
        /// Calculates a point on a Bezier curve of type Color using the supplied points and t parameter.
        /// </summary>
        /// <param name="t">The interpolation parameter, ranges from 0 to 1.</param>
        /// <param name="points">The control points for the Bezier curve.</param>
        /// <returns>The point on the Bezier curve of type Color.</returns>
        public static Color Bezier(float t, Color[] points)
        {
            return BezierSecureInternal(t, points);
        }
        /// <summary>
        /// Calculates a point on a Bezier curve at the specified level using the supplied points and t parameter.
        /// </summary>
        /// <param name="t">The interpolation parameter, ranges from 0 to 1.</param>
        /// <param name="p0">The first point of the Bezier curve.</param>
        /// <param name="p1">The second point of the Bezier curve.</param>
        /// <param name="p2">The third point of the Bezier curve.</param>
        /// <param name="p3">The fourth point of the Bezier curve.</param>
        /// <param name="p4">The fifth point of the Bezier curve.</param>
        /// <typeparam name="T">The type of Bezier curve.</typeparam>
        /// <returns>The point on the Bezier curve at the specified level.</returns>
        public static T Bezier_level4<T>(float t, T p0, T p1, T p2, T p3, T p4) where T : struct
        {
            // Quartic Bernstein weights: g = (1-t)^4, 4(1-t)^3 t, 6(1-t)^2 t^2, 4(1-t) t^3, f =
            // t^4. At t = 0.5 they are 0.0625, 0.25, 0.375, 0.25, 0.0625, summing to 1, so the
            // result stays a weighted average of the points.
            float a, b, c, d, e, f, g;
            a = 1f - t;
            b = t * t;
            c = a * a;
            d = b * t;
            e = c * a;
            f = d * t;
            g = e * a;
            // The terms are added with +, and multiply returns dynamic, so T must support both
            // float * T and T + T at runtime. A missing operator is only found when this line
            // runs.
            return multiply(g, p0) + multiply(4f * e * t, p1) + multiply(6f * c * b, p2) + multiply(4f * a * d, p3) + multiply(f, p4);
        }


        /// <summary>
        /// Calculates a point on a Bezier curve at the specified level using the supplied points and t parameter.
        /// </summary>
        /// <param name="t">The interpolation parameter, ranges from 0 to 1.</param>
        /// <param name="p0">The first point of the Bezier curve.</param>
        /// <param name="p1">The second point of the Bezier curve.</param>
        /// <param name="p2">The third point of the Bezier curve.</param>
        /// <param name="p3">The fourth point of the Bezier curve.</param>
        /// <typeparam name="T">The type of Bezier curve.</typeparam>
        /// <returns>The point on the Bezier curve at the specified level.</returns>
        public static T Bezier_level3<T>(float t, T p0, T p1, T p2, T p3) where T : struct
        {
            // Cubic weights (1-t)^3, 3(1-t)^2 t, 3(1-t) t^2, t^3. At t = 0.5 these are 0.125,
            // 0.375, 0.375, 0.125. At t = 0 the result is p0 and at t = 1 it is p3.
            float a, b, c, d, e;
            a = 1f - t;
            b = t * t;
            c = a * a;
            d = b * t;
            e = c * a;
            return multiply(e, p0) + multiply(3f * c * t, p1) + multiply(3f * a * b, p2) + multiply(d, p3);
        }

        /// <summary>
        /// Calculates a point on a Bezier curve at the specified level using the supplied points and t parameter.
        /// </summary>
        /// <param name="t">The interpolation parameter, ranges from 0 to 1.</param>
        /// <param name="p0">The first point of the Bezier curve.</param>
        /// <param name="p1">The second point of the Bezier curve.</param>
        /// <param name="p2">The third point of the Bezier curve.</param>
        /// <typeparam name="T">The type of Bezier curve.</typeparam>
        /// <returns>The point on the Bezier curve at the specified level.</returns>
        public static T Bezier_level2<T>(float t, T p0, T p1, T p2) where T : struct
        {
            // Quadratic weights (1-t)^2, 2(1-t) t, t^2. At t = 0.5 they are 0.25, 0.5, 0.25, so
            // the middle point pulls the curve without being reached.
            float a, b, c;
            a = 1f - t;
            b = t * t;
            c = a * a;
            return multiply(c, p0) + multiply(2f * a * t, p1) + multiply(b, p2);
        }

        /// <summary>
        /// Multiplies a float by an object.
        /// </summary>
        /// <param name="a">The float to multiply.</param>
        /// <param name="b">The object to multiply item "a" with.</param>
        /// <returns>The result of the multiplication.</returns>
        private static dynamic multiply(float a, dynamic b)
        {
            // Dynamic dispatch picks the operator from the runtime type of b, which lets one
            // generic formula serve several struct types.
            return a * b;
        }

        private static T BezierSecureInternal<T>(float t, T[] points) where T : struct
        {
            // An empty or null array has no point to return, so it is rejected before any
            // interpolation.
            if (points == null || points.Length == 0)
                throw new ArgumentException("Points array cannot be null or empty.", nameof(points));

            // A single control point is a constant curve and is returned unchanged for any t.
            if (points.Length == 1)
                return points[0];

            return BezierInternal(t, points);
        }

        private static T BezierInternal<T>(float t, T[] points) where T : struct
        {
            // Five to two points use closed-form Bernstein weights; longer arrays first shrink by
            // one point per call (de Casteljau step) until five remain, so each branch below sees
            // exactly its own count. Quaternions have no float * or + operator, so with more than
            // two points they always take the de Casteljau steps down to two.
            if (typeof(T) == typeof(Quaternion) && points.Length > 2)
            {
            }
            else if (points.Length == 5)
            {
                return Bezier_level4(t, points[0], points[1], points[2], points[3], points[4]);
            }
            else if (points.Length == 4)
            {
                return Bezier_level3(t, points[0], points[1], points[2], points[3]);
            }
            else if (points.Length == 3)
            {
                return Bezier_level2(t, points[0], points[1], points[2]);
            }
            else if (points.Length == 2)
            {
                // Two points are a straight line, so plain interpolation replaces the Bezier
                // formula.
                return Lerp(points[0], points[1], t);
            }

            // Each new point lies between two neighbours at fraction t, so n points become n - 1.
            // For example, six points give five, which then take the level-four formula.
            T[] segmentPoints = new T[points.Length - 1];
            for (int i = 0; i < segmentPoints.Length; i++)
            {
                segmentPoints[i] = Lerp(points[i], points[i + 1], t);
            }

            if (segmentPoints.Length == 1)
            {
                return segmentPoints[0];
            }

            return BezierInternal(t, segmentPoints);
        }

        /// <summary>
        /// Each supported type is matched by exact runtime type. Boxing through object is needed
        /// because a generic T cannot be cast straight to a concrete struct.
        /// </summary>
        private static T Lerp<T>(T a, T b, float t) where T : struct
        {
            if (typeof(T) == typeof(Vector2))
            {
                // Unity's Lerp clamps t to 0..1, so values outside that range stop at the end
                // points on this path.
                return (T)(object)Vector2.Lerp((Vector2)(object)a, (Vector2)(object)b, t);
            }
            else if (typeof(T) == typeof(Vector3))
            {
                return (T)(object)Vector3.Lerp((Vector3)(object)a, (Vector3)(object)b, t);
            }
            else if (typeof(T) == typeof(Quaternion))
            {
                // Rotations use spherical interpolation so that intermediate quaternions stay unit
                // length.
                return (T)(object)Quaternion.Slerp((Quaternion)(object)a, (Quaternion)(object)b, t);
            }
            else if (typeof(T) == typeof(Color))
            {
                return (T)(object)Color.Lerp((Color)(object)a, (Color)(object)b, t);
            }
            else if (typeof(T) == typeof(int) || typeof(T) == typeof(float) || typeof(T) == typeof(double))
            {
                // Numbers are widened to double so that int, float and double share one formula.
                dynamic aValue = Convert.ToDouble(a);
                dynamic bValue = Convert.ToDouble(b);
                dynamic result = aValue + (bValue - aValue) * t;
                // For int, Convert.ChangeType rounds rather than truncates. For example, a = 0, b
                // = 3, t = 0.5 gives 1.5, which becomes 2.
                return (T)Convert.ChangeType(result, typeof(T));
            }
            else
            {
                // Any struct not listed above fails here, but only on the paths that reach Lerp,
                // which are two points or more than five.
                throw new NotSupportedException("Type not supported.");
            }
        }
    }
}
