// Stand-in for the Revit API (Autodesk.Revit.DB): Revit is a CAD host and is not rebuilt.
// It holds the members that the MXF Export add-in calls, and constructors to build a small model.
// Elements register themselves in their Document; there are no transactions. Units are feet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }

        public int IntegerValue { get; private set; }

        public override bool Equals(object obj) { return obj is ElementId other && other.IntegerValue == IntegerValue; }

        public override int GetHashCode() { return IntegerValue; }

        public static bool operator ==(ElementId a, ElementId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }

        public static bool operator !=(ElementId a, ElementId b) { return !(a == b); }
    }

    public class ElementSet
    {
    }

    public class Document
    {
        private readonly List<Element> elements = new List<Element>();

        public Document(string pathName) { PathName = pathName; }

        public string PathName { get; private set; }

        public Creation.Document Create { get; } = new Creation.Document();

        public Settings Settings { get; } = new Settings();

        public View ActiveView { get; set; }

        public Element GetElement(ElementId id)
        {
            int index = id.IntegerValue - 1;
            return index >= 0 && index < elements.Count ? elements[index] : null;
        }

        internal IEnumerable<Element> Elements { get { return elements; } }

        internal ElementId Add(Element element)
        {
            elements.Add(element);
            return new ElementId(elements.Count);
        }
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Categories
    {
        public Category this[BuiltInCategory category] { get { return new Category(category); } }
    }

    public enum BuiltInCategory { OST_Doors, OST_Windows, OST_Roofs, OST_StructuralFraming }

    public class Category
    {
        internal Category(BuiltInCategory category)
        {
            BuiltInCategory = category;
            // Category names are made by splitting the enum name at its capitals, so here they are
            // always English. Revit's category names follow the language of the installed Revit.
            Name = Regex.Replace(category.ToString().Substring(4), "(\\B[A-Z])", " $1"); // OST_StructuralFraming: "Structural Framing"
        }

        internal BuiltInCategory BuiltInCategory { get; private set; }

        public string Name { get; private set; }
    }

    public enum BuiltInParameter { DOOR_WIDTH, DOOR_HEIGHT, FUNCTION_PARAM }

    public enum StorageType { None, Integer, Double, String }

    public class Parameter
    {
        private readonly double value;

        internal Parameter(StorageType storageType, double value)
        {
            StorageType = storageType;
            this.value = value;
        }

        public StorageType StorageType { get; private set; }

        public double AsDouble() { return StorageType == StorageType.Double ? value : 0; }

        public int AsInteger() { return StorageType == StorageType.Integer ? (int)value : 0; }
    }

    public class Element
    {
        protected readonly Dictionary<BuiltInParameter, Parameter> parameters = new Dictionary<BuiltInParameter, Parameter>();

        protected Element(Document document)
        {
            Document = document;
            Id = document.Add(this);
            UniqueId = Guid.NewGuid().ToString();
            LevelId = new ElementId(-1);
        }

        public Document Document { get; private set; }

        public ElementId Id { get; private set; }

        public string UniqueId { get; private set; }

        public ElementId LevelId { get; protected set; }

        public Location Location { get; protected set; }

        public Category Category { get; protected set; }

        public virtual ElementId GetTypeId() { return new ElementId(-1); }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            Parameter parameter;
            parameters.TryGetValue(parameterId, out parameter);
            return parameter;
        }

        public virtual GeometryElement get_Geometry(Options options) { return new GeometryElement(); }

        public virtual BoundingBoxXYZ get_BoundingBox(View view) { return null; }
    }

    public class ElementType : Element
    {
        protected ElementType(Document document) : base(document) { }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;
        private readonly bool inverted;

        public ElementClassFilter(Type type, bool inverted = false)
        {
            this.type = type;
            this.inverted = inverted;
        }

        internal override bool Passes(Element element) { return type.IsInstanceOfType(element) != inverted; }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;

        public ElementCategoryFilter(BuiltInCategory category) { this.category = category; }

        internal override bool Passes(Element element) { return element.Category != null && element.Category.BuiltInCategory == category; }
    }

    public class LogicalAndFilter : ElementFilter
    {
        private readonly ElementFilter first, second;

        public LogicalAndFilter(ElementFilter first, ElementFilter second) { this.first = first; this.second = second; }

        internal override bool Passes(Element element) { return first.Passes(element) && second.Passes(element); }
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly ElementFilter first, second;

        public LogicalOrFilter(ElementFilter first, ElementFilter second) { this.first = first; this.second = second; }

        internal override bool Passes(Element element) { return first.Passes(element) || second.Passes(element); }
    }

    public class FilteredElementCollector
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document) { elements = document.Elements; }

        public FilteredElementCollector OfClass(Type type) { return WherePasses(new ElementClassFilter(type)); }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            elements = elements.Where(filter.Passes);
            return this;
        }

        /// <summary>
        /// With no filter applied, this returns every element of the document. Revit throws
        /// InvalidOperationException when an unfiltered collector is iterated or extracted.
        /// </summary>
        public IList<Element> ToElements() { return elements.ToList(); }
    }
}
