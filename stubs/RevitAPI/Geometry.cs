// Stand-in for the Revit API's geometry (Autodesk.Revit.DB): Revit is a CAD host and is not rebuilt.
// Only the members that the MXF Export add-in calls. Units are feet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        public XYZ Normalize()
        {
            double length = Math.Sqrt(X * X + Y * Y + Z * Z);
            return new XYZ(X / length, Y / length, Z / length);
        }

        public static XYZ operator +(XYZ a, XYZ b) { return new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }

        public static XYZ operator -(XYZ a, XYZ b) { return new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }

        public static XYZ operator *(XYZ a, double scale) { return new XYZ(a.X * scale, a.Y * scale, a.Z * scale); }
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);

        public abstract IList<XYZ> Tessellate();
    }

    public class Line : Curve
    {
        private readonly XYZ[] ends;

        private Line(XYZ start, XYZ end) { ends = new[] { start, end }; }

        /// <summary>
        /// This makes a line of any length, even zero. Revit's CreateBound throws when the two
        /// points are closer than its short-curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ start, XYZ end) { return new Line(start, end); }

        public override XYZ GetEndPoint(int index) { return ends[index]; }

        public override IList<XYZ> Tessellate() { return ends.ToList(); }
    }

    public class Location
    {
    }

    public class LocationCurve : Location
    {
        internal LocationCurve(Curve curve) { Curve = curve; }

        public Curve Curve { get; private set; }
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point) { Point = point; }

        public XYZ Point { get; private set; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }
    }

    /// <summary>
    /// Only two of Revit's detail levels are here. Revit's enum also has Undefined and Coarse, and
    /// Medium is not its zero value, whereas a new Options in this stub starts at Medium.
    /// </summary>
    public enum ViewDetailLevel { Medium, Fine }

    public class Options
    {
        public ViewDetailLevel DetailLevel { get; set; }

        public bool ComputeReferences { get; set; }
    }

    public abstract class GeometryObject
    {
    }

    public class GeometryElement : IEnumerable<GeometryObject>
    {
        private readonly GeometryObject[] objects;

        internal GeometryElement(params GeometryObject[] objects) { this.objects = objects; }

        public IEnumerator<GeometryObject> GetEnumerator() { return ((IEnumerable<GeometryObject>)objects).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Solid : GeometryObject
    {
        internal Solid() { }

        public FaceArray Faces { get; } = new FaceArray();
    }

    public abstract class Face
    {
        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();

        public ElementId MaterialElementId { get; protected set; }
    }

    public class PlanarFace : Face
    {
        /// <summary>
        /// A face with one loop: a Line edge from each corner to the next, the last back to the first.
        /// </summary>
        internal PlanarFace(XYZ normal, ElementId materialId, params XYZ[] corners)
        {
            Normal = normal;
            MaterialElementId = materialId;
            EdgeArray loop = new EdgeArray();
            for (int i = 0; i < corners.Length; i++)
            {
                loop.Append(new Edge(Line.CreateBound(corners[i], corners[(i + 1) % corners.Length])));
            }
            EdgeLoops.Append(loop);
        }

        public XYZ Normal { get; private set; }
    }

    public class Edge
    {
        private readonly Curve curve;

        internal Edge(Curve curve) { this.curve = curve; }

        public IList<XYZ> Tessellate() { return curve.Tessellate(); }
    }

    public class FaceArray : RevitAPI.ApiArray<Face>
    {
    }

    public class EdgeArray : RevitAPI.ApiArray<Edge>
    {
    }

    public class EdgeArrayArray : RevitAPI.ApiArray<EdgeArray>
    {
    }
}

namespace RevitAPI
{
    /// <summary>
    /// The stand-in's own base of Revit's FaceArray, EdgeArray and EdgeArrayArray.
    /// </summary>
    public class ApiArray<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Size { get { return items.Count; } }

        public T this[int index] { get { return items[index]; } }

        public void Append(T item) { items.Add(item); }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
