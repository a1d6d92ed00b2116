// Working replacement of the maker's LormeNixEA.MXF, which can't be had: written from the MXF Export
// add-in's calls, with only the members it uses. A document holds walls and buildings; MXFFactory writes
// it to a file. The maker's encryption can't be had either: the file is plain XML whatever the flag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using LormeNixEA.Geometry;

namespace LormeNixEA.MXF
{
    public class ObjectCollectionReadOnly<T> : IEnumerable<T>
    {
        protected readonly List<T> items = new List<T>();

        public int GetItemCount() { return items.Count; }

        public T GetItemAt(int index) { return items[index]; }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ObjectCollection<T> : ObjectCollectionReadOnly<T>
    {
        private readonly Func<T> create;

        /// <summary>
        /// create makes the items of CreateItem (none for a collection of points).
        /// </summary>
        public ObjectCollection(Func<T> create = null) { this.create = create; }

        public void AddItem(T item) { items.Add(item); }

        public T CreateItem()
        {
            T item = create();
            AddItem(item);
            return item;
        }
    }

    public class Document
    {
        internal Document()
        {
            Walls = new ObjectCollection<Wall>(() => new Wall());
            Buildings = new ObjectCollection<Building>(() => new Building(this));
        }

        public string BatchName { get; set; }

        public ObjectCollection<Wall> Walls { get; private set; }

        public ObjectCollection<Building> Buildings { get; private set; }
    }

    public class Building
    {
        internal Building(Document document) { Walls = new ObjectCollection<BuildingWall>(() => new BuildingWall(document)); }

        public string JobName { get; set; }

        public string Name { get; set; }

        public ObjectCollection<BuildingWall> Walls { get; private set; }

        public ObjectCollection<Surface> Roofs { get; } = new ObjectCollection<Surface>(() => new Surface());
    }

    /// <summary>
    /// A wall of the document placed in a building.
    /// </summary>
    public class BuildingWall
    {
        internal BuildingWall(Document document) { Position = new Position(document); }

        public Wall WallRef { get; set; }

        public Position Position { get; private set; }
    }

    /// <summary>
    /// A local system: its origin and the points at the ends of its three axes. The document it is made
    /// for is the maker's signature; here it is written where it is used.
    /// </summary>
    public class Position
    {
        public Position(Document document) { }

        public Point3d Origin { get; set; }

        public Point3d XAxis { get; set; }

        public Point3d YAxis { get; set; }

        public Point3d ZAxis { get; set; }
    }

    public class Wall
    {
        internal Wall() { }

        public string Type { get; set; }

        public float OverallThickness { get; set; }

        public ObjectCollection<Skin> Skins { get; } = new ObjectCollection<Skin>(() => new Skin());

        public ObjectCollection<DoorInsert> DoorInserts { get; } = new ObjectCollection<DoorInsert>(() => new DoorInsert());

        public ObjectCollection<WindowInsert> WindowInserts { get; } = new ObjectCollection<WindowInsert>(() => new WindowInsert());
    }

    public class Skin
    {
        internal Skin() { }

        public float Thickness { get; set; }

        public SkinFace FrontFace { get; } = new SkinFace();

        public SkinFace BackFace { get; } = new SkinFace();
    }

    /// <summary>
    /// A face of a skin: its profile, its depth Z, and the 1-based numbers of the profile's four corner points.
    /// </summary>
    public class SkinFace
    {
        internal SkinFace() { }

        public ObjectCollection<Point2d> Polygon { get; } = new ObjectCollection<Point2d>();

        public float Z { get; set; }

        public int LowerStart { get; set; }

        public int LowerEnd { get; set; }

        public int UpperStart { get; set; }

        public int UpperEnd { get; set; }
    }

    /// <summary>
    /// The opening of a door or a window. The document it is made for is the maker's signature;
    /// here it is written where it is inserted.
    /// </summary>
    public class Opening
    {
        protected Opening(Document document) { }

        public float Width { get; set; }

        public float Height { get; set; }

        public ObjectCollection<Point2d> Profile { get; set; }
    }

    public class Door : Opening
    {
        public Door(Document document) : base(document) { }
    }

    public class Window : Opening
    {
        public Window(Document document) : base(document) { }
    }

    public class DoorInsert
    {
        internal DoorInsert() { }

        public Door DoorRef { get; set; }

        public Position PositionRef { get; set; }
    }

    public class WindowInsert
    {
        internal WindowInsert() { }

        public Window WindowRef { get; set; }

        public Position PositionRef { get; set; }
    }

    public class Surface
    {
        internal Surface() { }

        public float VerticalOffset { get; set; }

        public ObjectCollection<Point3d> Polygon { get; } = new ObjectCollection<Point3d>();
    }

    public static class Utilities
    {
        /// <summary>
        /// Parses "x,y x,y ..." into a profile.
        /// </summary>
        public static ObjectCollection<Point2d> StringToProfile(string points)
        {
            ObjectCollection<Point2d> profile = new ObjectCollection<Point2d>();
            foreach (string point in points.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] xy = point.Split(',');
                profile.AddItem(new Point2d(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture)));
            }
            return profile;
        }
    }

    public static class MXFFactory
    {
        public static Document CreateDocument() { return new Document(); }

        /// <summary>
        /// Writes the whole document to the file as XML, indented when indent is set. The maker's
        /// encryption can't be had: the file is plain XML whatever encrypted says.
        /// </summary>
        public static void WriteDocumentToFile(string fileName, Document document, bool indent, bool encrypted)
        {
            Dictionary<Wall, int> wallIds = document.Walls.Select((wall, i) => new { wall, i }).ToDictionary(w => w.wall, w => w.i + 1);

            XElement root = new XElement("MXF", new XAttribute("BatchName", document.BatchName),
                new XElement("Walls", document.Walls.Select(wall => new XElement("Wall",
                    new XAttribute("Id", wallIds[wall]), new XAttribute("Type", wall.Type), new XAttribute("OverallThickness", wall.OverallThickness),
                    wall.Skins.Select(skin => new XElement("Skin", new XAttribute("Thickness", skin.Thickness),
                        Face("FrontFace", skin.FrontFace), Face("BackFace", skin.BackFace))),
                    wall.DoorInserts.Select(insert => Insert("DoorInsert", "Door", insert.DoorRef, insert.PositionRef)),
                    wall.WindowInserts.Select(insert => Insert("WindowInsert", "Window", insert.WindowRef, insert.PositionRef))))),
                document.Buildings.Select(building => new XElement("Building",
                    new XAttribute("JobName", building.JobName), new XAttribute("Name", building.Name),
                    building.Walls.Select(wall => new XElement("BuildingWall", new XAttribute("Wall", wallIds[wall.WallRef]), Place("Position", wall.Position))),
                    building.Roofs.Select(roof => new XElement("Roof", new XAttribute("VerticalOffset", roof.VerticalOffset),
                        roof.Polygon.Select(point => Point("Point", point)))))));

            root.Save(fileName, indent ? SaveOptions.None : SaveOptions.DisableFormatting);
        }

        private static XElement Face(string name, SkinFace face)
        {
            return new XElement(name, new XAttribute("Z", face.Z),
                new XAttribute("LowerStart", face.LowerStart), new XAttribute("LowerEnd", face.LowerEnd),
                new XAttribute("UpperStart", face.UpperStart), new XAttribute("UpperEnd", face.UpperEnd),
                face.Polygon.Select(Point));
        }

        private static XElement Insert(string name, string openingName, Opening opening, Position position)
        {
            return new XElement(name,
                new XElement(openingName, new XAttribute("Width", opening.Width), new XAttribute("Height", opening.Height), opening.Profile.Select(Point)),
                Place("Position", position));
        }

        private static XElement Place(string name, Position position)
        {
            return new XElement(name, Point("Origin", position.Origin), Point("XAxis", position.XAxis),
                Point("YAxis", position.YAxis), Point("ZAxis", position.ZAxis));
        }

        private static XElement Point(Point2d point)
        {
            return new XElement("Point", new XAttribute("X", point.X), new XAttribute("Y", point.Y));
        }

        private static XElement Point(string name, Point3d point)
        {
            return new XElement(name, new XAttribute("X", point.X), new XAttribute("Y", point.Y), new XAttribute("Z", point.Z));
        }
    }
}
