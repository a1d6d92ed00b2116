// Stand-in for the Revit API's elements (Autodesk.Revit.DB): Revit is a CAD host and is not rebuilt.
// Only the members that the MXF Export add-in calls, and constructors to build a small model. Units are feet.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public Level(Document document, string name, double elevation) : base(document)
        {
            Name = name;
            Elevation = elevation;
        }

        public string Name { get; private set; }

        public double Elevation { get; private set; }
    }

    public class View : Element
    {
        private readonly HashSet<ElementId> hidden = new HashSet<ElementId>();

        public View(Document document) : base(document) { }

        /// <summary>
        /// The ids are added without any transaction or check, unlike Revit, which throws when
        /// changed outside a transaction or when an element cannot be hidden.
        /// </summary>
        public void HideElements(ICollection<ElementId> elementIds) { hidden.UnionWith(elementIds); }

        internal bool IsHidden(Element element) { return hidden.Contains(element.Id); }
    }

    public class ViewPlan : View
    {
        public ViewPlan(Document document, Level genLevel) : base(document) { GenLevel = genLevel; }

        /// <summary>
        /// This is always false in this stub, unlike Revit, where template views report true.
        /// </summary>
        public bool IsTemplate { get; private set; }

        public Level GenLevel { get; private set; }
    }

    public class Material : Element
    {
        public Material(Document document) : base(document) { }
    }

    public enum MaterialFunctionAssignment { Structure, Finish1 }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; private set; }

        public MaterialFunctionAssignment Function { get; private set; }

        public ElementId MaterialId { get; private set; }
    }

    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> layers;

        private CompoundStructure(IList<CompoundStructureLayer> layers) { this.layers = layers.ToList(); }

        /// <summary>
        /// The layers from the exterior (first) to the interior (last).
        /// </summary>
        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) { return new CompoundStructure(layers); }

        public IList<CompoundStructureLayer> GetLayers() { return layers.ToList(); }

        internal double Width { get { return layers.Sum(layer => layer.Width); } }
    }

    public class HostObjAttributes : ElementType
    {
        private readonly CompoundStructure structure;

        protected HostObjAttributes(Document document, CompoundStructure structure) : base(document) { this.structure = structure; }

        /// <summary>
        /// Null when the type has no layers.
        /// </summary>
        public CompoundStructure GetCompoundStructure() { return structure; }
    }

    public class WallType : HostObjAttributes
    {
        /// <summary>
        /// function: 0 interior, 1 exterior, 2 foundation, 3 retaining, 4 soffit, 5 core-shaft.
        /// </summary>
        public WallType(Document document, int function, CompoundStructure structure) : this(document, function, structure.Width, structure) { }

        /// <summary>
        /// A type with no layers, of the given width.
        /// </summary>
        public WallType(Document document, int function, double width) : this(document, function, width, null) { }

        private WallType(Document document, int function, double width, CompoundStructure structure) : base(document, structure)
        {
            Width = width;
            parameters[BuiltInParameter.FUNCTION_PARAM] = new Parameter(StorageType.Integer, function);
        }

        internal double Width { get; private set; }
    }

    public class Wall : Element
    {
        private readonly double height;

        public Wall(Document document, Line line, WallType wallType, Level level, double height) : base(document)
        {
            Location = new LocationCurve(line);
            WallType = wallType;
            LevelId = level.Id;
            this.height = height;
        }

        public WallType WallType { get; private set; }

        public double Width { get { return WallType.Width; } }

        /// <summary>
        /// The setter stands in for changing the side; in Revit this property is read-only and
        /// Flip() changes it.
        /// </summary>
        public bool Flipped { get; set; }

        public StructuralWallUsage StructuralUsage { get; set; }

        public override ElementId GetTypeId() { return WallType.Id; }

        /// <summary>
        /// A box from the location line up by the height, Width/2 either side of the line. Faces: the long face
        /// on the side that Z x (end - start) points to, the other long face, the start and end faces, bottom, top.
        /// </summary>
        public override GeometryElement get_Geometry(Options options)
        {
            Curve line = ((LocationCurve)Location).Curve;
            XYZ start = line.GetEndPoint(0);
            XYZ end = line.GetEndPoint(1);
            XYZ along = (end - start).Normalize();
            XYZ side = new XYZ(-along.Y, along.X, 0);
            XYZ up = new XYZ(0, 0, height);
            XYZ a = start + side * (Width / 2), b = end + side * (Width / 2);
            XYZ c = end - side * (Width / 2), d = start - side * (Width / 2);
            ElementId none = new ElementId(-1);

            Solid solid = new Solid();
            solid.Faces.Append(new PlanarFace(side, none, a, b, b + up, a + up));
            solid.Faces.Append(new PlanarFace(side * -1, none, d, c, c + up, d + up));
            solid.Faces.Append(new PlanarFace(along * -1, none, d, a, a + up, d + up));
            solid.Faces.Append(new PlanarFace(along, none, b, c, c + up, b + up));
            solid.Faces.Append(new PlanarFace(new XYZ(0, 0, -1), none, a, d, c, b));
            solid.Faces.Append(new PlanarFace(new XYZ(0, 0, 1), none, a + up, b + up, c + up, d + up));
            return new GeometryElement(solid);
        }
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document) : base(document) { }

        /// <summary>
        /// A type with the Double parameters DOOR_WIDTH and DOOR_HEIGHT.
        /// </summary>
        public FamilySymbol(Document document, double width, double height) : base(document)
        {
            parameters[BuiltInParameter.DOOR_WIDTH] = new Parameter(StorageType.Double, width);
            parameters[BuiltInParameter.DOOR_HEIGHT] = new Parameter(StorageType.Double, height);
        }
    }

    public class FamilyInstance : Element
    {
        private readonly BoundingBoxXYZ boundingBox;

        /// <summary>
        /// An instance at location, on its host's level; its geometry has no solid.
        /// </summary>
        public FamilyInstance(Document document, BuiltInCategory category, FamilySymbol symbol, Element host, XYZ location, BoundingBoxXYZ boundingBox = null) : base(document)
        {
            Category = new Category(category);
            Symbol = symbol;
            Host = host;
            Location = new LocationPoint(location);
            this.boundingBox = boundingBox;
            if (host != null)
            {
                LevelId = host.LevelId;
            }
        }

        public FamilySymbol Symbol { get; private set; }

        public Element Host { get; private set; }

        /// <summary>
        /// The box given at construction; null in a view that hides the instance, as in Revit.
        /// </summary>
        public override BoundingBoxXYZ get_BoundingBox(View view) { return view != null && view.IsHidden(this) ? null : boundingBox; }
    }

    public class RoofType : HostObjAttributes
    {
        public RoofType(Document document, CompoundStructure structure) : base(document, structure) { }
    }

    public class RoofBase : Element
    {
        protected RoofBase(Document document, Level level, RoofType roofType) : base(document)
        {
            Category = new Category(BuiltInCategory.OST_Roofs);
            LevelId = level.Id;
            RoofType = roofType;
        }

        public RoofType RoofType { get; private set; }
    }

    public class FootPrintRoof : RoofBase
    {
        private readonly XYZ[] footprint;

        /// <summary>
        /// A flat roof over the footprint, a closed polygon at its level, counter-clockwise seen from above.
        /// </summary>
        public FootPrintRoof(Document document, Level level, RoofType roofType, IList<XYZ> footprint) : base(document, level, roofType)
        {
            this.footprint = footprint.ToArray();
        }

        /// <summary>
        /// A slab as thick as the type's layers: a face for each side, then the bottom (the material
        /// of the last layer), then the top (the material of the first layer).
        /// </summary>
        public override GeometryElement get_Geometry(Options options)
        {
            IList<CompoundStructureLayer> layers = RoofType.GetCompoundStructure().GetLayers();
            XYZ up = new XYZ(0, 0, layers.Sum(layer => layer.Width));

            Solid solid = new Solid();
            for (int i = 0; i < footprint.Length; i++)
            {
                XYZ a = footprint[i];
                XYZ b = footprint[(i + 1) % footprint.Length];
                XYZ outward = new XYZ(b.Y - a.Y, a.X - b.X, 0).Normalize();
                solid.Faces.Append(new PlanarFace(outward, new ElementId(-1), a, b, b + up, a + up));
            }
            solid.Faces.Append(new PlanarFace(new XYZ(0, 0, -1), layers.Last().MaterialId, footprint.Reverse().ToArray()));
            solid.Faces.Append(new PlanarFace(new XYZ(0, 0, 1), layers.First().MaterialId, footprint.Select(p => p + up).ToArray()));
            return new GeometryElement(solid);
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralWallUsage { NonBearing, Bearing, Shear, Combined }
}
