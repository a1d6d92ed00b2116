/*
 * A mutable float vector made from Revit XYZ points, with length, in-place normalizing, cross
 * product, subtraction and scaling; Matrix4 reads its X, Y and Z when transforming points.
 */
using System;
using Autodesk.Revit.DB;

namespace MXFExport
{
    /// <summary>
    /// A point or direction in 3D for the wall geometry (w is 1).
    /// </summary>
    public class Vector4
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        // constructors
        public Vector4(float x, float y, float z) { X = x; Y = y; Z = z; }
        /// <summary>
        /// Revit's doubles are narrowed to float, so only about seven significant digits survive.
        /// </summary>
        public Vector4(XYZ point) : this((float)point.X, (float)point.Y, (float)point.Z) { }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }

        /// <summary>
        /// Make the vector one unit long.
        /// </summary>
        public void Normalize()
        {
            // A zero vector has length 0, and the float divisions then give NaN components rather
            // than an exception.
            float length = Length();
            X /= length;
            Y /= length;
            Z /= length;
        }

        /// <summary>
        /// Right-handed: (1,0,0) x (0,1,0) gives (0,0,1).
        /// </summary>
        public Vector4 CrossProduct(Vector4 v) { return new Vector4(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X); }
        public static Vector4 CrossProduct(Vector4 a, Vector4 b) { return a.CrossProduct(b); }

        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector4 operator *(Vector4 v, float factor) { return new Vector4(v.X * factor, v.Y * factor, v.Z * factor); }
    }
}
