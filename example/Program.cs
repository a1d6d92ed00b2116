using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace Example
{
    /// <summary>
    /// Does Revit's part and no more: opens a small house (House.rvt) in the Revit stand-in and runs
    /// the Export MXF command as Revit does when its button is clicked.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Document doc = new Document(Path.Combine(Environment.CurrentDirectory, "House.rvt"));
            Level ground = new Level(doc, "Level 1", 0);
            Level upper = new Level(doc, "Level 2", 10);

            // exterior walls of brick, concrete and gypsum; an interior wall of a single layer
            WallType exterior = new WallType(doc, 1, CompoundStructure.CreateSimpleCompoundStructure(new[] {
                new CompoundStructureLayer(0.3, MaterialFunctionAssignment.Finish1, new Material(doc).Id),
                new CompoundStructureLayer(0.6, MaterialFunctionAssignment.Structure, new Material(doc).Id),
                new CompoundStructureLayer(0.05, MaterialFunctionAssignment.Finish1, new Material(doc).Id) }));
            WallType interior = new WallType(doc, 0, 0.4);

            XYZ[] corners = { new XYZ(0, 0, 0), new XYZ(30, 0, 0), new XYZ(30, 20, 0), new XYZ(0, 20, 0) };
            Wall[] walls = new Wall[corners.Length];
            for (int i = 0; i < corners.Length; i++)
            {
                walls[i] = new Wall(doc, Line.CreateBound(corners[i], corners[(i + 1) % corners.Length]), exterior, ground, 10) { StructuralUsage = StructuralWallUsage.Bearing };
            }
            new Wall(doc, Line.CreateBound(new XYZ(15, 0, 0), new XYZ(15, 20, 0)), interior, ground, 10) { Flipped = true };

            new FamilyInstance(doc, BuiltInCategory.OST_Doors, new FamilySymbol(doc, 3, 7), walls[0], new XYZ(10, 0, 0));
            new FamilyInstance(doc, BuiltInCategory.OST_Windows, new FamilySymbol(doc, 4, 4), walls[1], new XYZ(30, 10, 3));

            // a flat roof of tiles on timber over the walls
            RoofType roofType = new RoofType(doc, CompoundStructure.CreateSimpleCompoundStructure(new[] {
                new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish1, new Material(doc).Id),
                new CompoundStructureLayer(0.8, MaterialFunctionAssignment.Structure, new Material(doc).Id) }));
            new FootPrintRoof(doc, upper, roofType, Array.ConvertAll(corners, p => p + new XYZ(0, 0, upper.Elevation)));

            string message = string.Empty;
            Result result = new MXFExport.MXFExport().Execute(new ExternalCommandData(new UIApplication(doc)), ref message, new ElementSet());
            Console.WriteLine(result);
        }
    }
}
