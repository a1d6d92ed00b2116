// Working replacement of the maker's LormeNixEA.Geometry, which can't be had: written from the
// MXF Export add-in's calls, with only the members it uses.
using System;

namespace LormeNixEA.Geometry
{
    public class Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double DistanceTo(Point2d other) { return Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y)); }

        public override bool Equals(object obj) { return obj is Point2d other && other.X == X && other.Y == Y; }

        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
    }

    public class Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point3d(Point3d other) : this(other.X, other.Y, other.Z) { }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public override bool Equals(object obj) { return obj is Point3d other && other.X == X && other.Y == Y && other.Z == Z; }

        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }

        public static bool operator ==(Point3d a, Point3d b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }

        public static bool operator !=(Point3d a, Point3d b) { return !(a == b); }
    }
}
