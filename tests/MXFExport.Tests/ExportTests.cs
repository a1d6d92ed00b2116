using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Xunit;

namespace MXFExport.Tests
{
    /// <summary>
    /// Small models in the Revit stand-in, exported by the add-in's own code, and the written files read back.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own random folder, which
        /// Dispose deletes with everything written into it.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly Document doc = new Document("House.rvt");
        private readonly Level ground;

        public ExportTests() { ground = new Level(doc, "Level 1", 0); }

        public void Dispose() { Directory.Delete(folder, true); }

        /// <summary>
        /// The command with what Execute sets, without its save dialog.
        /// </summary>
        private class Export : MXFExport
        {
            /// <summary>
            /// Fills the protected fields each from the one before: the application from the
            /// command data, its creator from the application.
            /// </summary>
            public Export(Document doc)
            {
                m_commandData = new ExternalCommandData(new UIApplication(doc));
                m_app = m_commandData.Application.Application;
                m_appCreator = m_app.Create;
                m_doc = doc;
            }
        }

        /// <summary>
        /// The base path "job" gives the job-&lt;level&gt;-&lt;kind&gt;.mxf names that Exported
        /// looks for.
        /// </summary>
        private void ExportLevels() { new Export(doc).ProcessLevels(Path.Combine(folder, "job")); }

        private XElement Exported(string level, string kind)
        {
            string file = Path.Combine(folder, "job-" + level + "-" + kind + ".mxf");
            // Null when the export wrote no such file, which the check on the second level's roof
            // relies on.
            return File.Exists(file) ? XElement.Load(file) : null;
        }

        private Wall AddWall(WallType type, Level level, double y, double length = 20)
        {
            // The wall runs along +x from 0 to length at the given y, on the level's elevation, 10
            // ft high.
            return new Wall(doc, Line.CreateBound(new XYZ(0, y, level.Elevation), new XYZ(length, y, level.Elevation)), type, level, 10);
        }

        private void AddRoof(Level level, params CompoundStructureLayer[] layers)
        {
            XYZ[] footprint = { new XYZ(0, 0, level.Elevation), new XYZ(20, 0, level.Elevation), new XYZ(20, 10, level.Elevation), new XYZ(0, 10, level.Elevation) };
            new FootPrintRoof(doc, level, new RoofType(doc, CompoundStructure.CreateSimpleCompoundStructure(layers)), footprint);
        }

        /// <summary>
        /// Adding 0 turns a negative zero into positive zero, so it compares and prints as 0.
        /// </summary>
        private static double Number(XElement element, string name) { return Math.Round((double)element.Attribute(name), 5) + 0; }

        /// <summary>
        /// The element's points as "x,y[,z] ...", rounded to 0.1 mm.
        /// </summary>
        private static string Points(XElement element)
        {
            // Only children with an X attribute count, so points are read alike from faces,
            // openings and positions; each coordinate is rounded, freed of negative zero and
            // written with the invariant culture, so the decimal sign is always a dot.
            return string.Join(" ", element.Elements().Where(p => p.Attribute("X") != null).Select(p => string.Join(",",
                new[] { "X", "Y", "Z" }.Where(a => p.Attribute(a) != null).Select(a => (Math.Round((double)p.Attribute(a), 4) + 0).ToString(CultureInfo.InvariantCulture)))));
        }

        [Fact]
        public void ExportWritesTheWallAndRoofFilesOfALevel()
        {
            AddWall(new WallType(doc, 0, 0.5), ground, 0);
            AddRoof(ground, new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish1, new Material(doc).Id),
                new CompoundStructureLayer(0.8, MaterialFunctionAssignment.Structure, new Material(doc).Id));

            ExportLevels();

            XElement wall = Exported("Level 1", "Wall").Element("Walls").Element("Wall");
            // The 20 by 10 ft wall gives a front face of 6.096 by 3.048 m.
            Assert.Equal("0,0 6.096,0 6.096,3.048 0,3.048", Points(wall.Element("Skin").Element("FrontFace")));
            XElement roof = Exported("Level 1", "Roof").Element("Building").Element("Roof");
            // The 0.1 ft finish over 0.8 ft of structure puts the top at 0.8 ft, 0.24384 m,
            // rounded here to 0.2438.
            Assert.Equal("0,0,0.2438 6.096,0,0.2438 6.096,3.048,0.2438 0,3.048,0.2438", Points(roof));
        }

        [Fact]
        public void TestCreateWallsWritesTwentyThousandWallsOfOneSkin()
        {
            // Needs no model: TestCreateWalls runs on a plain MXFExport and writes walls.mxf under
            // the given base path.
            new MXFExport().TestCreateWalls(Path.Combine(folder, "walls"));

            XElement walls = XElement.Load(Path.Combine(folder, "walls.mxf")).Element("Walls");
            Assert.Equal(20000, walls.Elements("Wall").Count(wall => wall.Elements("Skin").Count() == 1));
        }

        [Fact]
        public void EachLevelGetsOnlyItsOwnWallsAndRoofs()
        {
            Level upper = new Level(doc, "Level 2", 10);
            WallType type = new WallType(doc, 0, 0.5);
            AddWall(type, ground, 0);
            AddWall(type, upper, 0);
            AddRoof(ground, new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, new ElementId(-1)));

            ExportLevels();

            // Both walls lie on y 0 but on different levels, so each level's file places one wall;
            // the single ground-level roof leaves Level 2 with no roof file.
            Assert.Single(Exported("Level 1", "Wall").Element("Building").Elements("BuildingWall"));
            Assert.Single(Exported("Level 2", "Wall").Element("Building").Elements("BuildingWall"));
            Assert.Single(Exported("Level 1", "Roof").Element("Building").Elements("Roof"));
            Assert.Null(Exported("Level 2", "Roof"));
        }

        [Fact]
        public void WallTypeComesFromStructuralUsageAndFunction()
        {
            AddWall(new WallType(doc, 0, 0.5), ground, 0).StructuralUsage = StructuralWallUsage.NonBearing;
            AddWall(new WallType(doc, 1, 0.5), ground, 5).StructuralUsage = StructuralWallUsage.Bearing;
            AddWall(new WallType(doc, 3, 0.5), ground, 10).StructuralUsage = StructuralWallUsage.Combined;
            AddWall(new WallType(doc, 4, 0.5), ground, 15).StructuralUsage = StructuralWallUsage.Shear;

            ExportLevels();

            // Functions 0 and 3 are expected as Internal, 1 and 4 as External; Bearing and
            // Combined as Load Bearing, NonBearing and Shear as Non-Load Bearing; in the order the
            // walls were added.
            Assert.Equal(new[] { "Internal Non-Load Bearing", "External Load Bearing", "Internal Load Bearing", "External Non-Load Bearing" },
                Exported("Level 1", "Wall").Element("Walls").Elements("Wall").Select(wall => (string)wall.Attribute("Type")));
        }

        [Fact]
        public void SkinsFollowTheLayersInReverseOrderOrTheWallsWidth()
        {
            AddWall(new WallType(doc, 1, CompoundStructure.CreateSimpleCompoundStructure(new[] {
                new CompoundStructureLayer(0.3, MaterialFunctionAssignment.Finish1, new ElementId(-1)),
                new CompoundStructureLayer(0.6, MaterialFunctionAssignment.Structure, new ElementId(-1)),
                new CompoundStructureLayer(0.05, MaterialFunctionAssignment.Finish1, new ElementId(-1)) })), ground, 0);
            AddWall(new WallType(doc, 0, 0.4), ground, 10);

            ExportLevels();

            XElement[] walls = Exported("Level 1", "Wall").Element("Walls").Elements("Wall").ToArray();
            // 0.3 + 0.6 + 0.05 = 0.95 ft = 0.28956 m.
            Assert.Equal(0.28956, Number(walls[0], "OverallThickness"));
            // Skins run from the last layer to the first: 0.05, 0.6 and 0.3 ft.
            Assert.Equal(new[] { 0.01524, 0.18288, 0.09144 }, walls[0].Elements("Skin").Select(skin => Number(skin, "Thickness")));
            // Each front face's Z is the sum of the skins before it: 0, then 0.01524, then 0.01524
            // + 0.18288 = 0.19812.
            Assert.Equal(new[] { 0, 0.01524, 0.19812 }, walls[0].Elements("Skin").Select(skin => Number(skin.Element("FrontFace"), "Z")));
            // A type without layers gives one skin as thick as the wall: 0.4 ft = 0.12192 m.
            Assert.Equal(new[] { 0.12192 }, walls[1].Elements("Skin").Select(skin => Number(skin, "Thickness")));
        }

        [Fact]
        public void FlippedWallHasAMirroredProfileAndItsOriginShiftedByTheWidth()
        {
            WallType type = new WallType(doc, 0, 0.5);
            AddWall(type, ground, 0);
            AddWall(type, ground, 0).Flipped = true;

            ExportLevels();

            XElement file = Exported("Level 1", "Wall");
            XElement[] faces = file.Element("Walls").Elements("Wall").Select(wall => wall.Element("Skin").Element("FrontFace")).ToArray();
            Assert.Equal("0,0 6.096,0 6.096,3.048 0,3.048", Points(faces[0]));
            // The flipped wall's profile is the first one mirrored in x and listed in reverse
            // order.
            Assert.Equal("0,3.048 -6.096,3.048 -6.096,0 0,0", Points(faces[1]));
            XElement[] positions = file.Element("Building").Elements("BuildingWall").Select(wall => wall.Element("Position")).ToArray();
            // Origin is wrapped in a new element because Points reads child elements; the
            // unflipped origin lies half the 0.5 ft width off the line, 0.25 ft = 0.0762 m.
            Assert.Equal("0,0.0762,0", Points(new XElement("P", positions[0].Element("Origin"))));
            // The flipped origin is shifted a further full width: 0.75 ft = 0.2286 m.
            Assert.Equal("0,0.2286,0", Points(new XElement("P", positions[1].Element("Origin"))));
        }

        [Fact]
        public void DoorsAndWindowsAreInsertedWithTheirSizeAndPlace()
        {
            Wall wall = AddWall(new WallType(doc, 1, 0.5), ground, 0);
            new FamilyInstance(doc, BuiltInCategory.OST_Doors, new FamilySymbol(doc, 3, 7), wall, new XYZ(10, 0, 0));
            new FamilyInstance(doc, BuiltInCategory.OST_Windows, new FamilySymbol(doc), wall, new XYZ(14, 0, 3),
                new BoundingBoxXYZ { Min = new XYZ(12, -0.25, 3), Max = new XYZ(16, 0.25, 7) });
            // a window hidden in the active view is sized from its model box
            FamilyInstance hidden = new FamilyInstance(doc, BuiltInCategory.OST_Windows, new FamilySymbol(doc), wall, new XYZ(4, 0, 3),
                new BoundingBoxXYZ { Min = new XYZ(2, -0.25, 3), Max = new XYZ(6, 0.25, 7) });
            (doc.ActiveView = new View(doc)).HideElements(new[] { hidden.Id });

            ExportLevels();

            XElement exported = Exported("Level 1", "Wall").Element("Walls").Element("Wall");
            XElement door = exported.Element("DoorInsert");
            // Sized from the type's DOOR_WIDTH and DOOR_HEIGHT: 3 by 7 ft = 0.9144 by 2.1336 m.
            Assert.Equal("0.9144,2.1336 0,2.1336 0,0 0.9144,0", Points(door.Element("Door")));
            // The origin's x is the location less half the width, 10 - 1.5 = 8.5 ft = 2.5908 m;
            // the axes are the unit axes.
            Assert.Equal("2.5908,0,0 1,0,0 0,1,0 0,0,1", Points(door.Element("Position")));
            XElement[] windows = exported.Elements("WindowInsert").ToArray();
            // These types have no size parameters, so both windows, the hidden one too, take their
            // size from the 4 by 4 ft boxes: 1.2192 m.
            Assert.Equal(new[] { "1.2192,1.2192 0,1.2192 0,0 1.2192,0", "1.2192,1.2192 0,1.2192 0,0 1.2192,0" }, windows.Select(window => Points(window.Element("Window"))));
            // Each origin is the box's Min.X and Min.Z in wall coordinates: 12 and 3 ft give
            // 3.6576 and 0.9144; the hidden window's 2 ft gives 0.6096.
            Assert.Equal(new[] { "3.6576,0.9144,0", "0.6096,0.9144,0" }, windows.Select(window => Points(new XElement("P", window.Element("Position").Element("Origin")))));
        }

        [Fact]
        public void RoofsExportTheirTopFace()
        {
            // layers with materials: the top face, lowered by the layers above the structure core
            AddRoof(ground, new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Finish1, new Material(doc).Id),
                new CompoundStructureLayer(0.8, MaterialFunctionAssignment.Structure, new Material(doc).Id));
            // layers without: the upper of the two horizontal faces
            AddRoof(ground, new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, new ElementId(-1)));

            ExportLevels();

            // The first roof's 0.9 ft top less its 0.1 ft finish gives 0.8 ft = 0.24384 m; the
            // second is 0.5 ft = 0.1524 m; Distinct().Single() also requires every point of a roof
            // to share one height.
            Assert.Equal(new[] { 0.24384, 0.1524 }, Exported("Level 1", "Roof").Element("Building").Elements("Roof")
                .Select(roof => roof.Elements("Point").Select(point => Number(point, "Z")).Distinct().Single()));
        }
    }
}
