using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System.Diagnostics;
using System.Collections;

using LormeNixEA.Geometry;
using LormeNixEA.MXF;

using Wall = Autodesk.Revit.DB.Wall;

namespace MXFExport
{
    /// <summary>
    /// Revit opens and commits a transaction around Execute itself.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
    [Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
    public class MXFExport : IExternalCommand
    {
        // Counts for errors.
        private int FaceCount = 0;
        private int WallCount = 0;

        /// <summary>
        ///  MXF document.
        /// </summary>
        LormeNixEA.MXF.Document document = null;
        public LormeNixEA.MXF.Document MXFDoc
        {
            get { return document; }
            private set { document = value; }
        }

        /// <summary>
        ///  MXF building.
        /// </summary>
        LormeNixEA.MXF.Building building = null;
        public LormeNixEA.MXF.Building MXFBuilding
        {
            get { return building; }
            private set { building = value; }
        }

        // Default tolerance 
        private static bool WriteEncrypted = true;
        /// <summary>
        /// Used by AreVeryClose and by the tie tests in SetFacePoints and AdjustWallOrigin.
        /// </summary>
        private static float tolDistance = 0.001f;
        /// <summary>
        /// 1 ft = 0.3048 m. All exported lengths and positions are multiplied by this.
        /// </summary>
        private static float m_scaleFactor = 0.3048f; // convert from revit uses feet to meters

        private static float minSkinThickness = 0.164f; // don't export skin thiknesses < 0.5 inches

        // Doors and windows keyed by the unique id of their host wall
        private Hashtable doorsTable = new Hashtable();
        /// <summary>
        /// Filled once per ProcessLevels call, and read by CleanupProfile and ExportOpenings.
        /// </summary>
        private Hashtable windowsTable = new Hashtable();

        /// <summary>
        /// The trace file is opened when the command object is constructed, and closed at the end
        /// of ProcessLevels or TestCreateWalls.
        /// </summary>
        private LispTrace TraceFile = new LispTrace("c:\\MXFRevit.lsp");

        /// <summary>
        /// Composed into every 3D-to-2D transform by Compute3DTo2DMatrix.
        /// </summary>
        private Matrix4 m_scaleMatrix = new Matrix4(m_scaleFactor);

        protected ExternalCommandData m_commandData = null;

        /// <summary>
        /// Application creator links to API application.
        /// </summary>
        protected Autodesk.Revit.Creation.Application m_appCreator = null;

        // Accessors

        /// <summary>
        /// Application link to APPLICATION.
        /// </summary>
        protected Autodesk.Revit.ApplicationServices.Application m_app = null;

        /// <summary>
        /// Document creator links to API document.
        /// </summary>
        protected Autodesk.Revit.Creation.Document m_docCreator = null;

        /// <summary>
        /// Document link to Document.
        /// </summary>
        protected Autodesk.Revit.DB.Document m_doc = null;

        /// <summary>
        /// Set by ProcessWall to the chosen wall face. The bounds, origin and profile code read
        /// only this.
        /// </summary>
        protected List<List<Edge>> m_face = null;

        /********************************************************
         * The following variables are used to convert all geometry
         * to a 2D plane.
         * ******************************************************/
        /// <summary>
        /// Converts 3D points containing vertical wall (aligned with the Z axis) back to 2D (make points planar on some XY plane)
        /// </summary>
        private Matrix4 m_to2DMatrix = null;

        /// <summary>
        /// Mattrix to move wall all the way to XY orign (0,0)
        /// </summary>
        private Matrix4 m_moveToOriginMatrix = null;

        #region MXFExport
        /// <summary>
        /// Constructor of this class.
        /// </summary>
        public MXFExport()
        {
        }
        #endregion

        #region IExternalCommand Members
        public Autodesk.Revit.UI.Result Execute(
           Autodesk.Revit.UI.ExternalCommandData commandData,
           ref string message,
           Autodesk.Revit.DB.ElementSet elements)
        {
            m_commandData = commandData;

            m_appCreator = m_commandData.Application.Application.Create;
            m_docCreator = m_commandData.Application.ActiveUIDocument.Document.Create;
            m_app = commandData.Application.Application;
            m_doc = commandData.Application.ActiveUIDocument.Document;

            String name;

            // Cancelling the dialog returns Failed, and message is left unset.
            if (GetExportFileName(out name))
            {
                ProcessLevels(name);
                MessageBox.Show("Export to MXF is complete.", "MXF Export");

                return Autodesk.Revit.UI.Result.Succeeded;
            }
            else
            {
                return Autodesk.Revit.UI.Result.Failed;
            }
        }

        #region GUI
        private bool GetExportFileName(out string baseName)
        {
            baseName = String.Empty;
            bool bFileNameSupplied = false;

            // Get the Name of the Revit project
            string projectName = m_commandData.Application.ActiveUIDocument.Document.PathName;
            string DefaultFileName = System.IO.Path.GetFileNameWithoutExtension(projectName);
            string DefaultFolderName = string.Empty;
            // An unsaved project has an empty path, so no initial folder is set.
            if (projectName != string.Empty)
            {
                DefaultFolderName = System.IO.Path.GetDirectoryName(projectName);
            }

            // Preparing the dialog box that is just for receiving the name of the file
            SaveFileDialog dlg1 = new SaveFileDialog();
            dlg1.FileName = DefaultFileName;
            if (DefaultFolderName != string.Empty)
            {
                dlg1.InitialDirectory = DefaultFolderName;
            }
            dlg1.Title = "Export all Levels to LormeNix.";
            dlg1.Filter = "MXF(LormeNix Exchange Format)(*.mxf)|*.mxf";
            dlg1.RestoreDirectory = true;
            dlg1.OverwritePrompt = true;

            // showing the dialog
            DialogResult Result = dlg1.ShowDialog();

            // If result is OK, then continue, otherwise don't do anything
            if (Result == DialogResult.OK)
            {
                // parse filename to remove extension
                string pFileName = dlg1.FileName;
                // Only the lowercase extension is stripped. Example: "C:\a\Job.mxf" becomes
                // "C:\a\Job".
                if (pFileName.EndsWith(".mxf"))
                {
                    // remove ".mxf"
                    pFileName = pFileName.Remove((pFileName.Length - 4));
                }

                baseName = pFileName;
                bFileNameSupplied = true;
            }
            else if (Result == DialogResult.Cancel)
            {
                // the function must return false
                bFileNameSupplied = false;
            }

            // Any result other than OK returns false and leaves baseName empty.
            return bFileNameSupplied;
        }

        #endregion

        /// <summary>
        /// For each level export the walls, roofs.
        /// </summary>
        public void ProcessLevels(string jobName)
        {
            List<Level> levelsList = GetAllLevels();

            try
            {
                // Create Key/value pairs for doors and windows,
                // wall host keys and either door or windows list values
                CreateDoorHash();
                // The door and window tables are built once for all levels, before the per-level
                // loop.
                CreateWindowHash();

                // write walls and roofs for each level in the project
                string docName = string.Empty;
                for (int i = 0; i < levelsList.Count; i++)
                {
                    Level level = levelsList[i];

                    // Example: job "C:\a\Job" and level "Level 1" give "C:\a\Job-Level 1-Wall.mxf"
                    // and "C:\a\Job-Level 1-Roof.mxf".
                    String docNameBase = jobName + "-" + level.Name;  // add level name to existing job name

                    // A fresh document for each level and each kind, so wall and roof files never
                    // share content.
                    MXFDoc = MXFFactory.CreateDocument();
                    MXFDoc.BatchName = "batch name";
                    MXFBuilding = MXFDoc.Buildings.CreateItem();
                    MXFBuilding.JobName = jobName;
                    MXFBuilding.Name = "name";

                    ExportWalls(level);

                    docName = docNameBase + "-Wall.mxf";
                    // No file is written for a level without walls. Roofs follow the same rule
                    // below.
                    if (MXFBuilding.Walls.GetItemCount() > 0)
                    {
                        try
                        {
                            // A write failure is reported, and the loop goes on to the roofs and
                            // the next level.
                            MXFFactory.WriteDocumentToFile(docName, MXFDoc, true, WriteEncrypted);
                        }
                        catch (Exception e)
                        {
                            ErrorMsg(e.Message);
                        }
                    }

                    MXFDoc = MXFFactory.CreateDocument();
                    MXFDoc.BatchName = "batch name";
                    MXFBuilding = MXFDoc.Buildings.CreateItem();
                    MXFBuilding.JobName = jobName;
                    MXFBuilding.Name = "name";

                    ExportRoofs(level);

                    docName = docNameBase + "-Roof.mxf";
                    if (MXFBuilding.Roofs.GetItemCount() > 0)
                    {
                        try
                        {
                            MXFFactory.WriteDocumentToFile(docName, MXFDoc, true, WriteEncrypted);
                        }
                        catch (Exception e)
                        {
                            ErrorMsg(e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorMsg(e.Message);
            }

            // Closes the trace after all levels, also when the loop ended on an error.
            TraceFile.Close();
        }

        /// <summary>
        /// Get all levels in the document.
        /// </summary>
        /// <returns></returns>
        public List<Level> GetAllLevels()
        {
            List<Level> elements = new List<Level>();

            // Levels come in collector order, which sets the order the files are written.
            IList<Element> levels = new FilteredElementCollector(this.m_doc).OfClass(typeof(Level)).ToElements();

            foreach (Element e in levels)
            {
                elements.Add(e as Level);
            }

            return elements;
        }

        /// <summary>
        /// Export the walls on the given level.
        /// </summary>
        /// <param name="level"></param>
        private void ExportWalls(Level level)
        {
            // get all walls in the project
            IList<Element> elements = GetAllWalls();

            foreach (Wall wall in elements)
            {
                // Any exception for one wall is shown in a message box, and the loop continues
                // with the next wall.
                try
                {
                    Level wallLevel = wall.Document.GetElement(wall.LevelId) as Level;

                    // Levels are matched by name, so every wall in the project is scanned once per
                    // level.
                    if (wallLevel.Name == level.Name)
                    {
                        // Only walls whose location curve is a straight Line are exported. Other
                        // curve types give null and are skipped.
                        Line curve = (wall.Location as LocationCurve).Curve as Line;
                        if (curve != null)
                        {
                            XYZ p0 = curve.GetEndPoint(0) * m_scaleFactor;
                            XYZ p1 = curve.GetEndPoint(1) * m_scaleFactor;
                            // Overall thickness in meters. The skins compute their own thicknesses
                            // from the layer widths.
                            float thickness = (float)wall.Width * m_scaleFactor;
                            Vector4 xAxis = new Vector4(p1 - p0);
                            xAxis.Normalize();
                            // Worked example for a wall from (0,0,0) to (10,0,0) ft: xAxis
                            // (1,0,0), x × Z gives (0,-1,0), negated to yAxis (0,1,0), and x × y
                            // negated gives zAxis (0,0,-1).
                            Vector4 yAxis = Vector4.CrossProduct(xAxis, new Vector4(new XYZ(0d, 0d, 1d))); // Up is always Z axis
                            yAxis.Normalize();
                            yAxis *= -1;
                            Vector4 zAxis = Vector4.CrossProduct(xAxis, yAxis);
                            zAxis.Normalize();
                            zAxis *= -1;

                            // adjust if wall is flipped
                            float flipFactor = 1;
                            // A flipped wall reverses all three axes together, which keeps the
                            // frame consistent with the mirrored profile from FlipProfile.
                            if (wall.Flipped)
                            {
                                flipFactor = -1;
                                xAxis *= flipFactor;
                                zAxis *= flipFactor;
                                yAxis *= flipFactor;
                            }

                            List<Point2d> polygon = new List<Point2d>();
                            Point3d origin = new Point3d(p0.X, p0.Y, p0.Z);

                            // ProcessWall overwrites m_face and both 2D matrices. CleanupProfile
                            // and ExportOpenings read them, so they must run after it for the same
                            // wall.
                            if (ProcessWall(wall, yAxis, ref polygon, ref origin, ref thickness))
                            {
                                //
                                // Create the MXF objects
                                //
                                origin.Z -= (level.Elevation * m_scaleFactor); // adjust for level

                                // origin.Z has just been shifted by the level elevation, so walls
                                // sit relative to their level. Example: elevation 10 ft and origin
                                // Z 3.048 m give 0.
                                XYZ rvtPt0 = new XYZ(origin.X, origin.Y, origin.Z);
                                // Position axes are stored as points one unit away from the
                                // origin, not as bare directions.
                                XYZ rvtPt1 = rvtPt0 + new XYZ(xAxis.X, xAxis.Y, xAxis.Z);
                                XYZ rvtPt2 = rvtPt0 + new XYZ(zAxis.X, zAxis.Y, zAxis.Z);
                                XYZ rvtPt3 = rvtPt0 + new XYZ(yAxis.X, yAxis.Y, yAxis.Z);

                                LormeNixEA.MXF.Wall mxfWall = MXFDoc.Walls.CreateItem();
                                BuildingWall bldgWall = MXFBuilding.Walls.CreateItem();
                                bldgWall.WallRef = mxfWall;

                                // Door openings are removed from the outline before the skins copy
                                // it, and FlipProfile then mirrors the cleaned outline.
                                CleanupProfile(wall, ref polygon);  // make sure that the profile doesn't contains the opening
                                if (wall.Flipped)
                                {
                                    FlipProfile(ref polygon);
                                }

                                // create skins for each layer stored in this wall
                                CreateWallSkins(wall, mxfWall, polygon);

                                bldgWall.Position.Origin = new LormeNixEA.Geometry.Point3d(origin);
                                bldgWall.Position.XAxis = new LormeNixEA.Geometry.Point3d(rvtPt1.X, rvtPt1.Y, rvtPt1.Z);
                                bldgWall.Position.YAxis = new LormeNixEA.Geometry.Point3d(rvtPt3.X, rvtPt3.Y, rvtPt3.Z);
                                bldgWall.Position.ZAxis = new LormeNixEA.Geometry.Point3d(rvtPt2.X, rvtPt2.Y, rvtPt2.Z);
                                bldgWall.WallRef.OverallThickness = thickness;
                                bldgWall.WallRef.Type = GetWallType(wall);

                                // Export doors and windows
                                ExportOpenings(wall, mxfWall);
                            }
                        }
                    }
                    // Counts every wall reached without an exception, on any level.
                    WallCount++;
                }
                catch (Exception e)
                {
                    ErrorMsg(e.Message);
                }
            }
        }

        /// <summary>
        /// Iterate through the doors and create a hash table for ease
        /// of association to a host wall.
        /// </summary>
        private void CreateDoorHash()
        {
            BuiltInCategory bic = BuiltInCategory.OST_Doors;

            String s = m_commandData.Application.ActiveUIDocument.Document.Settings.Categories[bic].Name;
            IList<Element> filteredList = GetAllStandardFamilyInstancesForACategory(bic);
            foreach (FamilyInstance fi in filteredList)
            {
                // Instances without a host or a location are left out, so they never export as
                // openings.
                if (fi != null && fi.Host != null && fi.Location != null)
                {
                    // Instances are grouped by the host's UniqueId. The first instance creates the
                    // list.
                    ArrayList al = (ArrayList)doorsTable[fi.Host.UniqueId];
                    if (al == null)
                    {
                        al = new ArrayList();
                        al.Add(fi);
                        doorsTable.Add(fi.Host.UniqueId, al);
                    }
                    else
                    {
                        al.Add(fi);
                    }
                }
            }
        }

        /// <summary>
        /// Iterate through the windows and create a hash table for ease
        /// of association to a host wall.
        /// </summary>
        private void CreateWindowHash()
        {
            BuiltInCategory bic = BuiltInCategory.OST_Windows;

            String s = m_commandData.Application.ActiveUIDocument.Document.Settings.Categories[bic].Name;
            IList<Element> filteredList = GetAllStandardFamilyInstancesForACategory(bic);
            foreach (FamilyInstance fi in filteredList)
            {
                // Same grouping as the doors, keyed by the host wall's UniqueId.
                if (fi != null && fi.Host != null && fi.Location != null)
                {
                    ArrayList al = (ArrayList)windowsTable[fi.Host.UniqueId];
                    if (al == null)
                    {
                        al = new ArrayList();
                        al.Add(fi);
                        windowsTable.Add(fi.Host.UniqueId, al);
                    }
                    else
                    {
                        al.Add(fi);
                    }
                }
            }
        }

        /// <summary>
        /// flip polygon so that faces are correct.
        /// </summary>
        /// <param name="profile"></param>
        private void FlipProfile(ref List<Point2d> profile)
        {
            // Reverses the point order and negates X. Example: (0,0),(2,0),(2,3) becomes
            // (-2,3),(-2,0),(0,0).
            List<Point2d> newPoly = new List<Point2d>(profile);

            profile.Clear();

            float multFactor = -1;

            // start with the last point in the polygon (probably lower left point)
            for (int i = (newPoly.Count - 1); i >= 0; i--)
            {
                Point2d pt = newPoly[i];
                profile.Add(new Point2d((pt.X * multFactor), pt.Y));
            }
        }

        /// <summary>
        /// remove duplicate points, openings
        /// </summary>
        /// <param name="hostWall"></param>
        /// <param name="profile"></param>
        private void CleanupProfile(Wall hostWall, ref List<Point2d> profile)
        {
            Matrix4 trans = Compute3DTo2DMatrix();

            // Only doors are cut out of the profile. Windows are not looked up here.
            ArrayList al2 = (ArrayList)doorsTable[hostWall.UniqueId];
            if (al2 != null)
            {
                // update profile to have window and door openings
                foreach (FamilyInstance fi in al2)
                {
                    XYZ location = (fi.Location as LocationPoint).Point;
                    Vector4 point = new Vector4(location);
                    // This uses the matrices left by ProcessWall, so the door centre lands in the
                    // same 2D frame as the profile.
                    point = trans.Transform(point);

                    // Represent as a 2D point in the plane of the wall
                    Point2d location2d = new Point2d(point.X, point.Y);

                    float xPos = (float)(location2d.X);

                    // The Door object is used here only to carry the width and height used for
                    // matching.
                    LormeNixEA.MXF.Door opening = new LormeNixEA.MXF.Door(this.document);

                    // get door width from type parameter

                    Parameter widthParam = fi.Symbol.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                    // Without a width parameter, the Door keeps its default width for the match.
                    if (widthParam != null)
                    {
                        double width = widthParam.AsDouble();
                        opening.Width = ((float)width * m_scaleFactor);
                    }

                    // get door height from type parameter
                    Parameter heightParam = fi.Symbol.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                    if (heightParam != null)
                    {
                        double height = heightParam.AsDouble();
                        opening.Height = ((float)height * m_scaleFactor);
                    }

                    int i = profile.Count;
                    // The loop below never visits the closing edge from the last point back to the
                    // first, so that edge is tested here first.
                    if (i > 1)
                    {
                        // check the closing edge from the last point back to the first
                        Point2d lastPoint = profile[(i - 1)];
                        Point2d firstPoint = profile[0];

                        double closeDist = lastPoint.DistanceTo(firstPoint);
                        if (AreVeryClose(closeDist, opening.Width))
                        {
                            Point2d closeMidPoint = new Point2d(((lastPoint.X + firstPoint.X) / 2), ((lastPoint.Y + firstPoint.Y) / 2));
                            if (AreVeryClose(closeMidPoint.X, xPos))
                            {
                                // The last point is removed before the first so that index i - 1
                                // still refers to the last point.
                                profile.RemoveAt(i - 1);
                                profile.RemoveAt(0);
                                i = profile.Count;
                            }
                        }
                    }

                    // Each edge is checked from the previous point to the current one. The first
                    // edge whose length matches the door width and whose midpoint X matches the
                    // door centre loses both endpoints. Example: door centre 1.45 and width 0.9
                    // remove the edge from (1.0,0) to (1.9,0).
                    for (int j = 1; j < i; j++)
                    {
                        Point2d endPoint = profile[(j - 1)];
                        Point2d startPoint = profile[j];

                        double dist = endPoint.DistanceTo(startPoint);
                        if (!AreVeryClose(dist, opening.Width))
                        {
                            continue;
                        }
                        Point2d midPoint = new Point2d(((endPoint.X + startPoint.X) / 2), ((endPoint.Y + startPoint.Y) / 2));
                        if (AreVeryClose(midPoint.X, xPos))
                        {
                            profile.RemoveAt(j);
                            profile.RemoveAt(j - 1);
                            i = profile.Count;
                            // Removals shift the indices, so the scan restarts. Setting j to 0
                            // makes the next iteration start at 1, and i is refreshed so the bound
                            // matches the shorter profile.
                            j = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return the MXF wall type description of the wall.
        /// </summary>
        /// <param name="arWall"></param>
        /// <returns></returns>
        private String GetWallType(Wall arWall)
        {
            bool isLoadBearing = false;

            // Both Bearing and Combined usage count as load bearing.
            if (arWall.StructuralUsage == Autodesk.Revit.DB.Structure.StructuralWallUsage.Bearing || arWall.StructuralUsage == Autodesk.Revit.DB.Structure.StructuralWallUsage.Combined)
            {
                isLoadBearing = true;
            }

            ElementId typeId = arWall.GetTypeId();
            Parameter funcParm = m_doc.GetElement(typeId).get_Parameter(BuiltInParameter.FUNCTION_PARAM);

            // A wall type without a function parameter throws here, and ExportWalls reports it for
            // that wall.
            int func = funcParm.AsInteger();
            bool isInterior = true;
            // Function values 1, 2 and 4 count as exterior. Every other value counts as interior.
            if ((func == 1) || (func == 2) || (func == 4))
            {
                // exterior
                isInterior = false;
            }

            // determine wall type
            string wallType = "Internal Load Bearing";
            // The default covers the remaining case: load bearing and interior.
            if (!isLoadBearing && !isInterior)
            {
                wallType = "External Non-Load Bearing";
            }
            else if (!isLoadBearing && isInterior)
            {
                wallType = "Internal Non-Load Bearing";
            }
            else if (isLoadBearing && !isInterior)
            {
                wallType = "External Load Bearing";
            }

            return wallType;
        }

        /// <summary>
        /// Create a skin for each of the layers the makes up a wall.
        /// </summary>
        private void CreateSkin(LormeNixEA.MXF.Wall mxfWall, List<Point2d> profile, ref float depth, float thickness)
        {
            Skin skin = mxfWall.Skins.CreateItem();
            foreach (Point2d jp in profile)
            {
                skin.FrontFace.Polygon.AddItem(jp);
                skin.BackFace.Polygon.AddItem(jp);
            }

            SetFacePoints(ref skin);

            // convert core thickness to meters
            skin.FrontFace.Z = depth;
            // Layer widths arrive in feet and are converted here.
            skin.Thickness = thickness * m_scaleFactor;

            // change sense of z axis
            depth += skin.Thickness;
            // Skins stack along Z. Example: layers of 0.5 ft and 0.25 ft span 0–0.1524 m and
            // 0.1524–0.2286 m.
            skin.BackFace.Z = depth;
        }

        /// <summary>
        /// Create a skin for each of the layers the makes up a wall.
        /// </summary>
        private void CreateWallSkins(Wall arWall, LormeNixEA.MXF.Wall mxfWall, List<Point2d> profile)
        {
            if (arWall != null)
            {
                // initial z value is aero
                float currentDepth = 0.0f;

                // if compound get widths of all layers
                if (arWall.WallType.GetCompoundStructure() != null)
                {
                    IList<CompoundStructureLayer> layers = arWall.WallType.GetCompoundStructure().GetLayers();

                    // Layers are stacked in reverse order, so the last compound layer starts at
                    // depth 0.
                    foreach (CompoundStructureLayer layer in layers.Reverse())
                    {
                        float thickness = (float)layer.Width;
                        CreateSkin(mxfWall, profile, ref currentDepth, thickness);
                    }
                }
                else
                {
                    // single layer wall
                    float thickness = (float)arWall.Width;
                    // A wall without a compound structure gets a single skin as thick as the wall.
                    CreateSkin(mxfWall, profile, ref currentDepth, thickness);
                }
            }
        }

        /// <summary>
        /// Need to create an MXF wall (profile aligned on some plane), then
        /// set the MXF wall position based on the Wall's external plane.  in
        /// this sense the origin of the wall is adjusted if necessary to 
        /// represent the correct plane.
        /// </summary>
        /// <param name="arWall"></param>
        /// <param name="zAxis"></param>
        /// <param name="profile"></param>
        /// <param name="wallOrigin"></param>
        /// <param name="wallWidth"></param>
        /// <returns></returns>
        private bool ProcessWall(Wall arWall, Vector4 zAxis, ref List<Point2d> profile, ref Point3d wallOrigin, ref float wallWidth)
        {
            bool profileOK = true;

            //
            // get reference planes and hence position of wall center line
            //
            List<List<Edge>> faces = GetFaces(arWall);
            // A wall whose geometry yields no solid faces returns false, and ExportWalls then
            // creates no MXF wall for it.
            if (faces.Count == 0)
            {
                return false;
            }

            // get the wall face that is parallel to the world XY plane and
            // has the zero z value -- this will be the CSys for the 2D equivalent
            // wall.
            m_face = GetWallFace(arWall, faces);

            // create transformations
            m_to2DMatrix = WallMatrix(arWall, new Vector4(0f, 0f, 0f));
            // First pass, with a zero origin, used only to find the lowest-left face point that
            // AdjustWallOrigin turns into the wall origin.
            m_moveToOriginMatrix = ToOriginMatrix();
            Matrix4 trans = Compute3DTo2DMatrix();

            // adjust the origin of the mxf wall origin
            AdjustWallOrigin(trans, ref wallOrigin);

            // recompute the matrixes based on the new wall origin in preparation to trasing
            // points to 2d to construct polygons
            m_to2DMatrix = WallMatrix(arWall, new Vector4((float)wallOrigin.X, (float)wallOrigin.Y, (float)wallOrigin.Z));
            // Second pass rebuilds the 2D transform around the adjusted origin, so the profile
            // points are measured from it.
            m_moveToOriginMatrix = ToOriginMatrix();
            trans = Compute3DTo2DMatrix();

            // create the initial 2D profile from the line shared by both
            // the front and back faces

            // find a vertical face
            foreach (List<Edge> face in m_face)
            {
                Point2d minPt = new Point2d(double.MaxValue, double.MaxValue);

                // get the face normal
                int lCount = face.Count;

                // go through each edge in the face
                foreach (Edge edge in face)
                {
                    IList<XYZ> xyzPts = edge.Tessellate();

                    for (int i = 0; i < xyzPts.Count; i++)
                    {
                        XYZ revitPt = xyzPts.ElementAt(i);
                        Vector4 revitCoord = new Vector4(revitPt);

                        // transform the Revit 3D point into the 2D plane of the wall
                        Vector4 finalPoint = trans.Transform(revitCoord);

                        // Create a 2D point instance and store in list
                        Point2d pt2d = new Point2d(finalPoint.X, finalPoint.Y);

                        // Points the profile already holds, by Point2d equality, are not added
                        // again, so shared edge endpoints appear once.
                        if (!profile.Contains(pt2d))
                        {
                            profile.Add(pt2d);
                        }
                    }
                }
                // Only the first face of m_face builds the profile.
                break;
            }

            // shift the wall origin by the wall width when the wall is flipped
            if (arWall.Flipped)
            {
                // The zAxis parameter receives the caller's yAxis. The origin moves by width ×
                // -m_scaleFactor along it, in XY only. Example: width 0.5 ft and axis (0,1,0) move
                // the origin by (0,-0.1524,0).
                Vector4 shift = zAxis * ((float)arWall.Width * -m_scaleFactor);
                XYZ tempOrigin = new XYZ(wallOrigin.X, wallOrigin.Y, wallOrigin.Z);
                tempOrigin += new XYZ(shift.X, shift.Y, 0);
                wallOrigin = new Point3d(tempOrigin.X, tempOrigin.Y, tempOrigin.Z);
            }

            return profileOK;
        }

        /// <summary>
        /// Wall origin is adjusted to be (0,0,0) in the XY and adjust Z
        /// to the minimum Z value.  This is done so that the resulting 2D wall
        /// will be within the first quadrant of the X, Y plane.
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="wallOrigin"></param>
        private void AdjustWallOrigin(Matrix4 trans, ref Point3d wallOrigin)
        {
            foreach (List<Edge> face in m_face)
            {
                Point2d minPt = new Point2d(double.MaxValue, double.MaxValue);
                double minY = double.MaxValue;
                double minZ = double.MaxValue;

                // go through each edge in the face
                foreach (Edge edge in face)
                {
                    IList<XYZ> xyzPts = edge.Tessellate();

                    // Points are visited in reverse tessellation order. When X ties within
                    // tolDistance, the first point visited wins, so this order decides which point
                    // becomes the origin.
                    for (int i = xyzPts.Count - 1; i >= 0; i--)
                    {
                        XYZ revitPt = xyzPts.ElementAt(i);
                        Vector4 revitCoord = new Vector4(revitPt);

                        // transform the Revit 3D point into the 2D plane of the wall
                        Vector4 finalPoint = trans.Transform(revitCoord);

                        // Create a 2D point instance and store in list
                        Point2d pt2d = new Point2d(finalPoint.X, finalPoint.Y);

                        // Since && binds tighter than ||, this reads as (smaller X) or (X within
                        // tolerance and smaller Y), so the lowest-left point wins. Example: after
                        // (0,5), the point (0.0004,1) replaces it because the X values tie within
                        // 0.001 and 1 < 4.999.
                        if ((pt2d.X < (minPt.X - tolDistance)) ||
                            (AreVeryClose(pt2d.X, minPt.X)) && (pt2d.Y < (minPt.Y - tolDistance)))
                        {
                            minPt = new Point2d(pt2d.X, pt2d.Y);
                            // The origin is taken from the untransformed Revit point converted to
                            // meters, not from the 2D point.
                            wallOrigin = new Point3d((revitPt.X * m_scaleFactor), (revitPt.Y * m_scaleFactor), (revitPt.Z * m_scaleFactor));
                        }

                        if (pt2d.Y < (minY - tolDistance))
                        {
                            minY = pt2d.Y;
                            minZ = revitPt.Z * m_scaleFactor;
                        }
                    }

                    // When some point lies lower than the chosen leftmost point, the origin keeps
                    // its XY but takes that lower point's Z.
                    if (minY < (minPt.Y - tolDistance))
                    {
                        wallOrigin.Z = minZ;
                    }
                }
                // Only the first face in m_face is examined.
                break;
            }
        }

        /// <summary>
        /// Returns true of two values are 'close'
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private Boolean AreVeryClose(double x, double y)
        {
            // The comparison is strict. Example: 0.0009 apart counts as close, and 0.001 apart
            // does not.
            if (Math.Abs(x - y) < tolDistance)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Return the offsets of all layers thinner than 0.5".
        /// </summary>
        /// <param name="arWall"></param>
        /// <returns></returns>
        private void AdjustSkinOffsets(Wall arWall, out float interiorOffset, out float exteriorOffset)
        {
            // default values
            interiorOffset = 0.0f;
            exteriorOffset = 0.0f;

            // starting with the "top", what is the width of initial
            // layers < 0.5??
            if (arWall != null)
            {
                // Sums the leading layers thinner than minSkinThickness, stopping at the first
                // layer that is not.
                foreach (CompoundStructureLayer cs in arWall.WallType.GetCompoundStructure().GetLayers())
                {
                    double thickness = cs.Width;
                    if (thickness >= minSkinThickness)
                    {
                        break;
                    }

                    exteriorOffset += (float)thickness;
                }

                // The same sum taken from the other end of the layer list.
                foreach (CompoundStructureLayer cs in arWall.WallType.GetCompoundStructure().GetLayers().Reverse())
                {
                    if (cs != null)
                    {
                        double thickness = cs.Width;
                        if (thickness >= minSkinThickness)
                        {
                            break;
                        }

                        interiorOffset += (float)thickness;
                    }
                }
            }
        }

        /// <summary>
        /// Compute the lower (begin) and upper (end) points for the face.
        /// </summary>
        /// <param name="wallSkin"></param>
        private void SetFacePoints(ref Skin wallSkin)
        {
            Point2d ptLowerStart = new Point2d(double.MaxValue, double.MaxValue);
            Point2d ptLowerEnd = new Point2d(double.MinValue, double.MaxValue);
            // The four corners start at opposite extremes, so the first point sets all of them.
            Point2d ptUpperEnd = new Point2d(double.MinValue, double.MinValue);
            Point2d ptUpperStart = new Point2d(double.MaxValue, double.MinValue);

            // Corners chosen: LowerStart is min X, LowerEnd is max X, both ties going to the lower
            // Y; UpperStart is min X and UpperEnd is max X, both ties going to the higher Y.
            // Example: polygon (0,8),(0,0),(20,0),(20,8) gives LowerStart 2, LowerEnd 3, UpperEnd
            // 4, UpperStart 1.
            for (int i = 0; i < wallSkin.FrontFace.Polygon.Count(); i++)
            {
                Point2d pt = ((ObjectCollectionReadOnly<Point2d>)wallSkin.FrontFace.Polygon).GetItemAt(i);
                // The stored point numbers are 1-based.
                int pointNumber = i + 1;
                //  LowerStart and UpperStart are aligned together
                //  LowerEnd and UpperEnd are aligned together
                if ((pt.X < (ptLowerStart.X - tolDistance)) || ((Math.Abs(pt.X - ptLowerStart.X) < tolDistance) && (pt.Y < ptLowerStart.Y)))
                {
                    ptLowerStart = pt;
                    wallSkin.FrontFace.LowerStart = pointNumber;
                }

                if ((pt.X > (ptLowerEnd.X + tolDistance)) || ((Math.Abs(pt.X - ptLowerEnd.X) < tolDistance) && (pt.Y < ptLowerEnd.Y)))
                {
                    ptLowerEnd = pt;
                    wallSkin.FrontFace.LowerEnd = pointNumber;
                }

                if ((pt.X > (ptUpperEnd.X + tolDistance)) || ((Math.Abs(pt.X - ptUpperEnd.X) < tolDistance) && (pt.Y > ptUpperEnd.Y)))
                {
                    ptUpperEnd = pt;
                    wallSkin.FrontFace.UpperEnd = pointNumber;
                }

                if ((pt.X < (ptUpperStart.X - tolDistance)) || ((Math.Abs(pt.X - ptUpperStart.X) < tolDistance) && (pt.Y > ptUpperStart.Y)))
                {
                    ptUpperStart = pt;
                    wallSkin.FrontFace.UpperStart = pointNumber;
                }
            }

            // Both faces hold the same polygon, so the back face reuses the front face's indices.
            wallSkin.BackFace.LowerStart = wallSkin.FrontFace.LowerStart;
            wallSkin.BackFace.LowerEnd = wallSkin.FrontFace.LowerEnd;
            wallSkin.BackFace.UpperStart = wallSkin.FrontFace.UpperStart;
            wallSkin.BackFace.UpperEnd = wallSkin.FrontFace.UpperEnd;
        }

        private Matrix4 Compute3DTo2DMatrix()
        {
            // Needs m_to2DMatrix and m_moveToOriginMatrix set by ProcessWall. Both start as null.
            Matrix4 trans = Matrix4.Multiply(m_to2DMatrix.Inverse(), m_moveToOriginMatrix.Inverse());

            // The scale matrix is composed in, so transformed points are scaled by m_scaleFactor.
            trans = Matrix4.Multiply(trans, m_scaleMatrix);

            return trans;
        }

        /// <summary>
        /// Matrix to move the corner of the bounding box to the Origin.
        /// </summary>
        /// <returns></returns>
        private Matrix4 ToOriginMatrix()
        {
            PointF[] pts = GetFaceBounds();
            // lower left
            PointF pt0 = pts[0];
            // upper rt
            PointF pt1 = pts[1];

            // Translation to the lower-left corner of the face bounds in the wall frame. Z stays
            // 0.
            return new Matrix4(new Vector4(pt0.X, pt0.Y, 0));
        }

        /// <summary>
        /// return the bottom-left and top-right points of the bounding box
        /// associated with the portion of the wall contained by face.
        /// </summary>
        private PointF[] GetFaceBounds()
        {
            Matrix4 trans = m_to2DMatrix;
            Matrix4 inv = trans.Inverse();

            float xMin = 0;
            float xMax = 0;
            float yMin = 0;
            float yMax = 0;
            bool assign = true;

            // Every list in m_face is included. The first point seeds both corners, and if there
            // are no points both corners stay (0,0).
            foreach (List<Edge> face in m_face)
            {
                foreach (Edge edge in face)
                {
                    IList<XYZ> xyzPts = edge.Tessellate();

                    foreach (XYZ geoPt in xyzPts)
                    {
                        Vector4 vPt = new Vector4(geoPt);
                        // Points go through the inverse wall frame, so the bounds are wall-local:
                        // X along the wall, Y up.
                        Vector4 tPt = inv.Transform(vPt);

                        if (assign)
                        {
                            xMin = xMax = tPt.X;
                            yMin = yMax = tPt.Y;
                            assign = false;
                        }
                        else
                        {
                            if (tPt.X < xMin)
                            {
                                xMin = tPt.X;
                            }
                            else if (tPt.X > xMax)
                            {
                                xMax = tPt.X;
                            }

                            if (tPt.Y < yMin)
                            {
                                yMin = tPt.Y;
                            }
                            else if (tPt.Y > yMax)
                            {
                                yMax = tPt.Y;
                            }
                        }
                    }
                }
            }
            PointF[] pts = {
                               new PointF(xMin, yMin), 
                               new PointF(xMax, yMax) 
                           };

            return pts;
        }

        /// <summary>
        /// transformation matrix to transform all points to align with local wall 
        /// coordinate system.
        /// xAxis along the long axis of the wall -- start from worldXaxis
        /// yAxis always the worldZaxis
        /// zAxis always normal to xAxis and yAxis
        /// </summary>
        /// <param name="arWall"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        private Matrix4 WallMatrix(Wall arWall, Vector4 origin)
        {
            LocationCurve lc = arWall.Location as LocationCurve;

            // xAxis along the long axis of the wall -- start from worldXaxis

            Vector4 xAxis = new Vector4(1, 0, 0);
            Vector4 yAxis = new Vector4(0, 1, 0);

            // yAxis always the worldZaxis
            Vector4 zAxis = new Vector4(0, 0, 1);

            // Without a location curve, the world axes are kept.
            if (lc != null)
            {
                Curve curve = lc.Curve;

                XYZ p0 = curve.GetEndPoint(0);
                XYZ p1 = curve.GetEndPoint(1);

                xAxis = new Vector4((float)(p1.X - p0.X), (float)(p1.Y - p0.Y), (float)(p1.Z - p0.Z));
                xAxis.Normalize();

                yAxis = new Vector4(0, 0, 1);

                // zAxis always normal to xAxis and yAxis
                zAxis = Vector4.CrossProduct(xAxis, yAxis);
                // Example: a wall running along +X gives zAxis = (1,0,0) × (0,0,1) = (0,-1,0).
                zAxis.Normalize();
            }

            // The frame is built in Revit feet from the curve endpoints. Only the origin argument
            // changes between calls.
            return new Matrix4(xAxis, yAxis, zAxis, origin);
        }

        /// <summary>
        /// Return a list of edge arrays (ie, faces composed of edges)
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        private List<List<Edge>> GetFaces(Element elem)
        {
            List<List<Edge>> faces = new List<List<Edge>>();

            Options op = m_appCreator.NewGeometryOptions();
            op.DetailLevel = ViewDetailLevel.Medium;
            op.ComputeReferences = true;
            GeometryElement geomElem = elem.get_Geometry(op);

            // process only if geometry contains solids
            foreach (GeometryObject geomObj in geomElem)
            {
                    // Only Solid objects contribute faces. Other geometry is ignored, so a wall
                    // without solids gives an empty list.
                    Solid geomSolid = geomObj as Solid;
                    if (geomSolid != null)
                    {
                        FaceArray faceArr = geomSolid.Faces;
                        foreach (Face face in faceArr)
                        {
                            FaceCount++;
                            // Each face is reduced to a single edge loop, and inner loops are
                            // dropped.
                            EdgeArray edge1Array = GetFaceLoop(face);
                            List<Edge> edgeCol = new List<Edge>();
                            foreach (Edge edge in edge1Array)
                            {
                                edgeCol.Add(edge);
                            }
                            faces.Add(edgeCol);
                        }
                    }
            }

            return faces;
        }

        /// <summary>
        /// Get the edge loop of a face.  If there are more than one loop,
        /// get the one with the longest line.
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        private EdgeArray GetFaceLoop(Face face)
        {
            EdgeArray array = null;

            int index = 0;
            float longestLine = 0;

            EdgeArrayArray loops = face.EdgeLoops;
            // A face with one loop uses it directly. Otherwise the loop with the largest XY
            // bounding diagonal wins.
            if (loops.Size == 1)
            {
                array = loops[0];
            }
            else
            {
                int count = 0;
                foreach (EdgeArray loop in loops)
                {
                    float length = LineLength(loop);

                    // The comparison is strict, so ties keep the earlier loop. If every length is
                    // 0, loop 0 is used.
                    if (length > longestLine)
                    {
                        longestLine = length;
                        index = count;
                    }
                    count++;
                }

                array = loops[index];
            }

            return array;
        }

        /// <summary>
        /// Return the diagonal length of the bounds of the loop.
        /// </summary>
        /// <param name="loop"></param>
        /// <returns></returns>
        private float LineLength(EdgeArray loop)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            foreach (Edge edge in loop)
            {
                IList<XYZ> xyzPts = edge.Tessellate();
                foreach (XYZ geoPt in xyzPts)
                {
                    if (geoPt.X < minX)
                    {
                        minX = geoPt.X;
                    }

                    if (geoPt.X > maxX)
                    {
                        maxX = geoPt.X;
                    }

                    if (geoPt.Y < minY)
                    {
                        minY = geoPt.Y;
                    }

                    if (geoPt.Y > maxY)
                    {
                        maxY = geoPt.Y;
                    }
                }
            }

            // Only X and Y count, and Z spread is ignored. Example: X 0..3 and Y 0..4 give 5.
            Point2d pt0 = new Point2d(minX, minY);
            Point2d pt1 = new Point2d(maxX, maxY);

            double dist = pt0.DistanceTo(pt1);

            return (float)dist;
        }

        /// <summary>
        /// Return the face along the plane of the wall on which 
        /// the wall position resides.
        /// </summary>
        /// <param name="arWall"></param>
        /// <param name="faces"></param>
        /// <returns></returns>
        private List<List<Edge>> GetWallFace(Wall arWall, List<List<Edge>> faces)
        {
            LocationCurve lc = arWall.Location as LocationCurve;
            Curve curve1 = lc.Curve;
            IList<XYZ> xyzPts = curve1.Tessellate();

            Vector4 yAxis = new Vector4(0, 0, 1);

            int found = 0;
            List<List<Edge>> wallFace = new List<List<Edge>>();
            foreach (List<Edge> face in faces)
            {
                Vector4 refNormal = GetFaceNormal(face);

                // A normal with no Z component marks a vertical face. The first such face is the
                // one used.
                if (CloseToZero(refNormal.Z))
                {
                    wallFace.Add(face);
                    wallFace.Add(face);
                    return wallFace;
                }

                found++;
            }

            // If no vertical face is found, all faces are returned and used as the wall face.
            return faces;
        }

        /// <summary>
        /// coincident points for which there is no distance between them
        /// mess up the calculation of the face normal.  Solution is to build
        /// a list of all points contained in the loop, trimmed up by the tolerance,
        /// and then finding the first two points that result from different edges.
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        private List<XYZ> GetNonCoincidentPts(List<Edge> face)
        {
            List<XYZ> newPts = new List<XYZ>();

            // The result is the first two points of the first edge, plus two more only if a later
            // edge points elsewhere. So it holds either 2 or 4 points.
            Edge e0 = face[0];
            IList<XYZ> pts = e0.Tessellate();
            XYZ pt0 = pts[0];
            XYZ pt1 = pts[1];
            Vector4 v0 = new Vector4((float)(pt1.X - pt0.X), (float)(pt1.Y - pt0.Y), (float)(pt1.Z - pt0.Z));
            v0.Normalize();
            newPts.Add(pt0);
            newPts.Add(pt1);

            for (int i = 1; i < face.Count; i++)
            {
                Edge ei = face[i];
                pts = ei.Tessellate();
                XYZ pta0 = pts[0];
                XYZ pta1 = pts[1];
                Vector4 vi = new Vector4((float)(pta1.X - pta0.X), (float)(pta1.Y - pta0.Y), (float)(pta1.Z - pta0.Z));
                // Edges shorter than tolDistance are skipped because their direction cannot be
                // normalized reliably.
                if (vi.Length() > tolDistance)
                {
                    vi.Normalize();

                    // An edge qualifies only if its unit direction differs from the first edge's
                    // in some component. Parallel edges would give a zero cross product.
                    if (!CloseToZero(v0.X - vi.X) || !CloseToZero(v0.Y - vi.Y) || !CloseToZero(v0.Z - vi.Z))
                    {
                        newPts.Add(pta0);
                        newPts.Add(pta1);
                        break;
                    }
                }
            }

            return newPts;
        }

        /// <summary>
        /// Return the normal vector for the current face.
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        private Vector4 GetFaceNormal(List<Edge> face)
        {
            List<XYZ> pts = GetNonCoincidentPts(face);

            // should always have four points
            if (pts.Count == 4)
            {
                XYZ pt0 = pts[0];
                XYZ pt1 = pts[1];
                Vector4 vp0 = new Vector4(((float)pt0.X), ((float)pt0.Y), ((float)pt0.Z));
                Vector4 vp1 = new Vector4(((float)pt1.X), ((float)pt1.Y), ((float)pt1.Z));
                Vector4 uv = vp1 - vp0;

                pt0 = pts[2];
                pt1 = pts[3];
                vp0 = new Vector4(((float)pt0.X), ((float)pt0.Y), ((float)pt0.Z));
                vp1 = new Vector4(((float)pt1.X), ((float)pt1.Y), ((float)pt1.Z));
                Vector4 vv = vp1 - vp0;

                // The cross product of two non-parallel edge directions gives the plane normal,
                // normalized.
                Vector4 cp = uv.CrossProduct(vv);
                cp.Normalize();
                return cp;
            }

            // Faces without a second direction get straight up as their normal, so GetWallFace
            // never treats them as vertical.
            return new Vector4(0, 0, 1);
        }

        /// <summary>
        /// Export the doors and windows hosted by the wall.
        /// </summary>
        /// <param name="hostWall"></param>
        /// <param name="wall"></param>
        private void ExportOpenings(Wall hostWall, LormeNixEA.MXF.Wall wall)
        {
            // Uses the matrices left by ProcessWall for this wall, so openings share the profile's
            // 2D frame.
            Matrix4 trans = Compute3DTo2DMatrix();

            ArrayList al = (ArrayList)doorsTable[hostWall.UniqueId];
            if (al != null)
            {
                foreach (FamilyInstance fi in al)
                {
                    if (fi != null)
                    {
                        // Get the door's location
                        XYZ location = (fi.Location as LocationPoint).Point;
                        Vector4 point = new Vector4(location);

                        // Represent as a 2D point in the plane of the wall
                        point = trans.Transform(point);
                        Point2d location2d = new Point2d(point.X, point.Y);

                        float xPos = (float)(location2d.X);

                        LormeNixEA.MXF.Door opening = new LormeNixEA.MXF.Door(this.document);

                        // get door width from type parameter

                        Parameter widthParam = fi.Symbol.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                        if (widthParam != null)
                        {
                            double width = widthParam.AsDouble();
                            opening.Width = ((float)width * m_scaleFactor);
                        }

                        // get door height from type parameter
                        Parameter heightParam = fi.Symbol.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                        if (heightParam != null)
                        {
                            double height = heightParam.AsDouble();
                            opening.Height = ((float)height * m_scaleFactor);
                        }

                        // build profile

                        string profilePts = string.Format("{0},{1} 0,{2} 0,0 {3},0", opening.Width, opening.Height, opening.Height, opening.Width);

                        // Rectangle with its corner at (0,0). Example: width 0.9 and height 2.1
                        // give "0.9,2.1 0,2.1 0,0 0.9,0".
                        opening.Profile = Utilities.StringToProfile(profilePts);

                        // for signage purposes do the flipping here...
                        float flipFactor = 1;
                        if (hostWall.Flipped)
                        {
                            flipFactor = -1;
                        }
                        // Moves from the door centre to its edge, then mirrors for flipped walls.
                        // Example: centre 2.0 and width 0.9 give 1.55, or -2.45 when the wall is
                        // flipped.
                        xPos -= (0.5f * opening.Width * flipFactor);

                        // build position
                        Position door0Pos = new Position(this.MXFDoc);

                        door0Pos.Origin = new Point3d((xPos * flipFactor), location2d.Y, 0);
                        // In a flipped wall, X and Y both point negative and Z stays up.
                        door0Pos.XAxis = new Point3d((1 * flipFactor), 0, 0);
                        door0Pos.YAxis = new Point3d(0, (1 * flipFactor), 0);
                        door0Pos.ZAxis = new Point3d(0, 0, 1);

                        DoorInsert door0 = wall.DoorInserts.CreateItem();

                        door0.DoorRef = opening;
                        door0.PositionRef = door0Pos;
                    }
                }
            }

            ArrayList al2 = (ArrayList)windowsTable[hostWall.UniqueId];
            if (al2 != null)
            {
                foreach (FamilyInstance fi in al2)
                {
                    if (fi != null)
                    {
                        // Get the window location
                        XYZ location = (fi.Location as LocationPoint).Point;
                        Vector4 point = new Vector4(location);

                        // Represent as a 2D point in the plane of the wall
                        point = trans.Transform(point);
                        Point2d location2d = new Point2d(point.X, point.Y);

                        float xPos = (float)(location2d.X);
                        float yPos = (float)(location2d.Y);

                        LormeNixEA.MXF.Window opening = new LormeNixEA.MXF.Window(this.document);

                        // get window width from type parameter
                        double width = 0;
                        double height = 0;

                        // Windows read the DOOR_WIDTH and DOOR_HEIGHT parameters, stored as
                        // integer or double. Any other storage type leaves 0.
                        Parameter widthParam = fi.Symbol.get_Parameter(BuiltInParameter.DOOR_WIDTH);
                        if (widthParam != null)
                        {
                            switch (widthParam.StorageType)
                            {
                                case StorageType.Integer:
                                    width = widthParam.AsInteger();
                                    break;
                                case StorageType.Double:
                                    width = widthParam.AsDouble();
                                    break;
                                default:
                                    break;
                            }
                        }

                        // get window height from type parameter
                        Parameter heightParam = fi.Symbol.get_Parameter(BuiltInParameter.DOOR_HEIGHT);
                        if (heightParam != null)
                        {
                            switch (heightParam.StorageType)
                            {
                                case StorageType.Integer:
                                    height = heightParam.AsInteger();
                                    break;
                                case StorageType.Double:
                                    height = heightParam.AsDouble();
                                    break;
                                default:
                                    break;
                            }
                        }

                        // If only one dimension is set, the other copies it. Example: width 3 ft
                        // with no height gives 0.9144 m for both.
                        if ((width > tolDistance) && (height < tolDistance))
                        {
                            height = width;
                        }
                        else if ((height > tolDistance) && (width < tolDistance))
                        {
                            width = height;
                        }

                        // When neither value exceeds tolDistance, the size comes from the bounding
                        // box in the wall plane, which is already in transform units.
                        if (width > tolDistance)
                        {
                            opening.Width = ((float)width * m_scaleFactor);
                        }
                        else
                        {
                            // seems to be a problem if we don't get the window wdith from the geometry
                            opening.Width = GetWindowWidth(fi, trans);
                        }

                        if (height > tolDistance)
                        {
                            opening.Height = ((float)height * m_scaleFactor);
                        }
                        else
                        {
                            // seems to be a problem if we don't get the window height from the geometry
                            opening.Height = GetWindowHeight(fi, trans);
                        }

                        // build profile

                        string profilePts = string.Format("{0},{1} 0,{2} 0,0 {3},0", opening.Width, opening.Height, opening.Height, opening.Width);

                        opening.Profile = Utilities.StringToProfile(profilePts);

                        // for signage purposes do the flipping here...
                        float flipFactor = 1;
                        if (hostWall.Flipped)
                        {
                            flipFactor = -1;
                        }
                        xPos -= (0.5f * opening.Width * flipFactor);

                        // build position
                        Position window0Pos = new Position(this.MXFDoc);

                        // Unlike doors, windows keep their own 2D Y as the sill position.
                        window0Pos.Origin = new Point3d((xPos * flipFactor), yPos, 0);
                        window0Pos.XAxis = new Point3d((1 * flipFactor), 0, 0);
                        window0Pos.YAxis = new Point3d(0, (1 * flipFactor), 0);
                        window0Pos.ZAxis = new Point3d(0, 0, 1);

                        // build window insert instance
                        WindowInsert window0 = wall.WindowInserts.CreateItem();

                        window0.WindowRef = opening;
                        window0.PositionRef = window0Pos;
                    }
                }
            }
        }

        /// <summary>
        /// Return the width in meters of the window from its bounding box
        /// in the plane of the wall.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        private float GetWindowWidth(
            FamilyInstance window,
            Matrix4 trans)
        {
            // Uses the bounding box in the active view, and falls back to the model box when the
            // view gives none.
            BoundingBoxXYZ bounds = window.get_BoundingBox(m_commandData.Application.ActiveUIDocument.Document.ActiveView) ?? window.get_BoundingBox(null);

            XYZ minV = bounds.Min;
            Vector4 pMinT = new Vector4(minV);
            pMinT = trans.Transform(pMinT);

            XYZ maxV = bounds.Max;
            Vector4 pMaxT = new Vector4(maxV);
            pMaxT = trans.Transform(pMaxT);

            // Width is the difference of the transformed X extents. Its sign follows the wall
            // transform.
            return pMaxT.X - pMinT.X;
        }

        /// <summary>
        /// Return the height in meters of the window from its bounding box
        /// in the plane of the wall.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        private float GetWindowHeight(
            FamilyInstance window,
            Matrix4 trans)
        {
            BoundingBoxXYZ bounds = window.get_BoundingBox(m_commandData.Application.ActiveUIDocument.Document.ActiveView) ?? window.get_BoundingBox(null);

            XYZ minV = bounds.Min;
            Vector4 pMinT = new Vector4(minV);
            pMinT = trans.Transform(pMinT);

            XYZ maxV = bounds.Max;
            Vector4 pMaxT = new Vector4(maxV);
            pMaxT = trans.Transform(pMaxT);

            // Height is the difference of the transformed Y extents.
            return pMaxT.Y - pMinT.Y;
        }
        private static ViewPlan GetPlanform2DView(Element door)
        {
            // find a 2d view in which there are walls
            IEnumerable<ViewPlan> views2d =
               from elem in new FilteredElementCollector(door.Document).
                     OfClass(typeof(ViewPlan)).ToElements()
               let viewPlan = elem as ViewPlan
               where viewPlan != null
               && !viewPlan.IsTemplate
               && viewPlan.GenLevel.Id.IntegerValue ==
                  door.LevelId.IntegerValue
               select viewPlan;

            // Returns the first non-template plan view on the element's level, or null if there is
            // none.
            if (views2d.Count() > 0)
            {
                return views2d.First();
            }

            return null;
        }

        private Material GetExteriorMaterial(Element roof, out float coreOffset)
        {
            coreOffset = 0;

            Material mat = null;

            // Only footprint roofs carry a compound structure that is read here.
            if (roof is FootPrintRoof)
            {
                FootPrintRoof footRoof = roof as FootPrintRoof;

                int i = 0;
                double thickness = 0;
                int count = 0;

                // Finds the index of the thickest Structure layer. If there is none, i stays 0.
                foreach (CompoundStructureLayer layer in footRoof.RoofType.GetCompoundStructure().GetLayers())
                {
                    double layerThickness = layer.Width;
                    if (layerThickness > thickness)
                    {
                        if (layer.Function == MaterialFunctionAssignment.Structure)
                        {
                            thickness = layerThickness;
                            i = count;
                        }
                    }

                    count++;
                }

                // coreOffset sums, in feet, the widths of the layers before that core. Example:
                // layers 0.05, 0.1 and 0.6 (structure) give 0.15.
                count = 0;
                foreach (CompoundStructureLayer layer in footRoof.RoofType.GetCompoundStructure().GetLayers())
                {
                    if (count < i)
                    {
                        coreOffset += (float)layer.Width;
                        count++;
                    }
                }

                // The first layer whose material resolves is returned, regardless of its function.
                foreach (CompoundStructureLayer layer in footRoof.RoofType.GetCompoundStructure().GetLayers())
                {
                    Material material = this.m_doc.GetElement(layer.MaterialId) as Material;

                    if (material != null)
                    {
                        return material;
                    }
                }
            }

            return mat;
        }

        /// <summary>
        /// Export the roofs on the given level.
        /// </summary>
        /// <returns></returns>
        private void ExportRoofs(Level level)
        {
            // get all roofs in the project
            IList<Element> elements = GetRoofsElements();

            foreach (Element roof in elements)
            {
                try
                {
                    Level roofLevel = roof.Document.GetElement(roof.LevelId) as Level;

                    // Roofs whose level cannot be resolved are skipped. Matching is by level name.
                    if (roofLevel != null && roofLevel.Name == level.Name)
                    {
                        float coreOffset = 0;
                        // coreOffset stays 0 and mat stays null for anything that is not a
                        // FootPrintRoof, including the structural framing.
                        Material mat = GetExteriorMaterial(roof, out coreOffset);

                        // use Roofs prime instead of Roofs to get all materials
                        Options op = new Options();
                        // Fine detail is requested here, while GetFaces uses Medium for walls.
                        op.DetailLevel = ViewDetailLevel.Fine;

                        GeometryElement geomElem = roof.get_Geometry(op);

                        foreach (GeometryObject geomObj in geomElem)
                        {
                            Solid geomSolid = geomObj as Solid;

                            if (geomSolid == null || geomSolid.Faces.Size == 0)
                                continue;

                            FaceArray myFaceArray = new FaceArray();
                            if (mat == null)
                            {
                                // for roofs, we only want the top faces - how to make sure we get the top???
                                FaceArray faceArr = new FaceArray();

                                foreach (Face face in geomSolid.Faces)
                                {
                                    if (face is PlanarFace)
                                    {
                                        PlanarFace planarFace = face as PlanarFace;
                                        // Faces whose normal has any Z component are candidates.
                                        // Vertical faces are dropped.
                                        if (!CloseToZero(planarFace.Normal.Z))
                                        {
                                            faceArr.Append(face);
                                        }
                                    }
                                }

                                // Of the non-vertical planar faces, only the second half in
                                // enumeration order is kept. Example: 6 faces keep the last 3, and
                                // 7 faces keep the last 4.
                                int size = faceArr.Size / 2;

                                int j = 0;
                                foreach (Face geomFace in faceArr)
                                {
                                    if (j >= size)
                                    {
                                        myFaceArray.Append(geomFace);
                                    }
                                    j++;
                                }
                            }
                            else
                            {
                                myFaceArray = geomSolid.Faces;
                            }

                            PlanarFace key = null;
                            foreach (Face geomFace in myFaceArray)
                            {
                                if (geomFace is PlanarFace)
                                {
                                    // With a material, only planar faces carrying that material
                                    // are exported. Without one, every kept planar face is.
                                    if (mat == null ||
                                        mat != null && geomFace.MaterialElementId != null && geomFace.MaterialElementId == mat.Id)
                                    {
                                        PlanarFace planarFace = geomFace as PlanarFace;
                                        // The first accepted face supplies the normal used for the
                                        // offset of every later surface in this solid.
                                        if (key == null)
                                        {
                                            key = planarFace;
                                        }

                                        LormeNixEA.MXF.Surface surface = MXFBuilding.Roofs.CreateItem();
                                        surface.VerticalOffset = 0;

                                        // Points from all edge loops of the face collect into one
                                        // polygon, with repeats skipped.
                                        List<Point3d> pts = new List<Point3d>();
                                        foreach (EdgeArray edges in geomFace.EdgeLoops)
                                        {
                                            // only looking for lines, assume horz lines
                                            int vertCount = 0;
                                            bool foundAnchor = false;
                                            foreach (Edge edge in edges)
                                            {
                                                IList<XYZ> xyzPts = edge.Tessellate();

                                                foreach (XYZ ptCoord in xyzPts)
                                                {
                                                    Point3d pt3d = new Point3d(ptCoord.X, ptCoord.Y, ptCoord.Z);

                                                    // When the second edge touches the first stored
                                                    // point, the first two points are swapped after the
                                                    // loop so the list follows the edge chain.
                                                    if (vertCount == 1 && pts[0] == pt3d)
                                                    {
                                                        foundAnchor = true;
                                                    }

                                                    if (!pts.Contains(pt3d))
                                                    {
                                                        pts.Add(pt3d);
                                                    }
                                                }
                                                vertCount++;
                                            }

                                            if (foundAnchor)
                                            {
                                                Point3d tempPt = new Point3d(pts[0]);
                                                pts[0] = new Point3d(pts[1]);
                                                pts[1] = new Point3d(tempPt);
                                            }
                                        }

                                        foreach (Point3d pt in pts)
                                        {
                                            // The offset is the normal's Z times coreOffset, in
                                            // feet, and it is subtracted before scaling. Example:
                                            // normal Z 0.8 and coreOffset 0.15 ft lower the point
                                            // by 0.12 ft, which is 0.036576 m.
                                            double offset = (key.Normal.Normalize() * coreOffset).Z;

                                            surface.Polygon.AddItem(new Point3d((pt.X * m_scaleFactor), (pt.Y * m_scaleFactor), ((pt.Z - offset) * m_scaleFactor)));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {

                    ErrorMsg(e.Message);
                }
            }
        }

        private bool CloseToZero(double value)
        {
            // 1e-6 is far tighter than tolDistance. It is used for normal and unit-vector
            // components.
            double tol = 0.000001;
            bool CloseToZero = false;

            if ((value > -(tol)) && (value < tol))
            {
                CloseToZero = true;
            }

            return CloseToZero;
        }
        #endregion

        /// <summary>
        /// Get all walls within the top-level project.
        /// </summary>
        /// <returns></returns>
        private IList<Element> GetAllWalls()
        {
            IList<Element> elements = new FilteredElementCollector(m_doc).OfClass(typeof(Wall)).ToElements();

            return elements;
        }

        /// <summary>
        /// Try and get only the roof elements.
        /// </summary>
        /// <returns></returns>
        private IList<Element> GetAllRoofs()
        {
            IList<Element> elements = new FilteredElementCollector(m_commandData.Application.ActiveUIDocument.Document).OfClass(typeof(RoofBase)).ToElements();

            return elements;
        }

        /// <summary>
        /// Get the roof and structural framing elements.
        /// </summary>
        /// <returns></returns>
        private IList<Element> GetRoofsElements()
        {
            Autodesk.Revit.ApplicationServices.Application app = m_commandData.Application.Application;

            List<Element> elist = new List<Element>();

            // Element class filter - FamilyInstances
            ElementClassFilter fiClassFilter = new ElementClassFilter(typeof(FamilyInstance));

            // Element category filter - roofs
            ElementCategoryFilter roofCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Roofs);

            // Element category filter - structural framing
            ElementCategoryFilter roofStructCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming);

            // Combined  Element Category filter
            LogicalOrFilter structuralCategoriesFilter =
              new LogicalOrFilter(roofCategoryFilter, roofStructCategoryFilter);

            // Exclude Element types
            ElementClassFilter noTypesFilter = new ElementClassFilter(typeof(ElementType), true);

            // Get all elements
            LogicalAndFilter structuralComponentFilter = new LogicalAndFilter(structuralCategoriesFilter, noTypesFilter);
            // Collects roofs and structural framing, with type elements excluded.
            IList<Element> collector1 = new FilteredElementCollector(m_doc).WherePasses(structuralComponentFilter).ToElements();


            return collector1;
        }

        /// <summary>
        /// Get only FamilyInstances of the given category.
        /// </summary>
        /// <param name="bic"></param>
        /// <returns></returns>
        private IList<Element> GetAllStandardFamilyInstancesForACategory(
            BuiltInCategory bic)
        {
            // Element class filter - FamilyInstances
            ElementClassFilter fiClassFilter = new ElementClassFilter(typeof(FamilyInstance));
            ElementCategoryFilter doorCategoryFilter = new ElementCategoryFilter(bic);
            LogicalAndFilter doorFilter = new LogicalAndFilter(fiClassFilter, doorCategoryFilter);
            IList<Element> collector2 = new FilteredElementCollector(m_doc).WherePasses(doorFilter).ToElements();

            return collector2;
        }

        #region Activity Logging

        /// <summary>
        /// Provide basic information message.
        /// </summary>
        /// <param name="msg"></param>
        private static void InfoMsg(String msg)
        {
            System.Windows.Forms.MessageBox.Show(msg, "MXF Export",
             System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

        /// <summary>
        /// Provide error notification message.
        /// </summary>
        /// <param name="msg"></param>
        private static void ErrorMsg(String msg)
        {
            System.Windows.Forms.MessageBox.Show(msg, "MXF Export",
             System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

        }

        #endregion

        #region Test Code

        /// <summary>
        /// testing only
        /// </summary>
        /// <param name="arWall"></param>
        /// <param name="mxfWall"></param>
        /// <param name="profile"></param>
        private void TestCreateWallSkin(Wall arWall, LormeNixEA.MXF.Wall mxfWall, List<Point2d> profile)
        {
            if (arWall != null)
            {
                // initial z value is aero
                float currentDepth = 0.0f;
                float thickness = (float)arWall.Width;

                Skin skin = mxfWall.Skins.CreateItem();
                foreach (Point2d jp in profile)
                {
                    skin.FrontFace.Polygon.AddItem(jp);
                    skin.BackFace.Polygon.AddItem(jp);
                }

                SetFacePoints(ref skin);

                skin.FrontFace.Z = currentDepth;
                // convert core thickness to meters
                skin.Thickness = thickness * m_scaleFactor;

                currentDepth += skin.Thickness;

                skin.BackFace.Z = currentDepth;  // change sense of z axis
            }
        }

        public void TestCreateWalls(string jobName)
        {
            try
            {
                MXFDoc = MXFFactory.CreateDocument();
                MXFDoc.BatchName = "batch name";
                MXFBuilding = MXFDoc.Buildings.CreateItem();
                MXFBuilding.JobName = jobName;
                MXFBuilding.Name = "name";

                // Builds 20000 walls, each 20 ft long along X and spaced 2 ft apart in Y, all in
                // one document.
                int count1 = 20000;
                for (int i = 0; i < count1; i++)
                {
                    XYZ startPt = new XYZ(0, i * 2 * 1, 0);
                    XYZ endPt = new XYZ(20 * 1, i * 2 * 1, 0);
                    TestExportWalls(startPt, endPt);
                }

                string docName = jobName + ".mxf";
                int n = MXFBuilding.Walls.GetItemCount();
                if (n > 0)
                {
                    MXFFactory.WriteDocumentToFile(docName, MXFDoc, true, WriteEncrypted);
                }
            }
            catch (Exception e)
            {
                ErrorMsg(e.Message);
            }

            TraceFile.Close();
        }

        /// <summary>
        /// Test wall export
        /// </summary>
        private void TestExportWalls(
            XYZ startPt,
            XYZ endPt)
        {
            XYZ pt0 = startPt * m_scaleFactor;
            XYZ pt1 = endPt * m_scaleFactor;
            float thickness = 0.5f * m_scaleFactor;
            Vector4 xAxis = new Vector4(pt1 - pt0);
            xAxis.Normalize();
            Vector4 yAxis = Vector4.CrossProduct(xAxis, new Vector4(new XYZ(0d, 0d, 1d))); // Up is always Z axis
            yAxis.Normalize();
            yAxis *= -1;
            Vector4 zAxis = Vector4.CrossProduct(xAxis, yAxis);
            zAxis.Normalize();
            zAxis *= -1;

            // set value
            Point3d wallOrigin = new Point3d(pt0.X, pt0.Y, pt0.Z);

            // create wall
            XYZ rvtPt0 = new XYZ(wallOrigin.X, wallOrigin.Y, wallOrigin.Z);
            XYZ rvtPt1 = rvtPt0 + new XYZ(xAxis.X, xAxis.Y, xAxis.Z);
            XYZ rvtPt2 = rvtPt0 + new XYZ(zAxis.X, zAxis.Y, zAxis.Z);
            XYZ rvtPt3 = rvtPt0 + new XYZ(yAxis.X, yAxis.Y, yAxis.Z);

            LormeNixEA.MXF.Wall mxfWall = MXFDoc.Walls.CreateItem();
            BuildingWall bldgWall = MXFBuilding.Walls.CreateItem();
            bldgWall.WallRef = mxfWall;

            List<Point2d> polygon = new List<Point2d>();
            // These profile coordinates are used as given, not scaled by m_scaleFactor.
            polygon.Add(new Point2d(0, 8));
            polygon.Add(new Point2d(0, 0));
            polygon.Add(new Point2d(20, 0));
            polygon.Add(new Point2d(20, 8));

            Skin skin = mxfWall.Skins.CreateItem();
            foreach (Point2d jp in polygon)
            {
                skin.FrontFace.Polygon.AddItem(jp);
                skin.BackFace.Polygon.AddItem(jp);
            }
            SetFacePoints(ref skin);
            // convert core thickness to meters
            skin.FrontFace.Z = 0.0f;
            skin.Thickness = 0.5f * m_scaleFactor;
            skin.BackFace.Z = skin.Thickness;

            bldgWall.Position.Origin = new LormeNixEA.Geometry.Point3d(wallOrigin);
            bldgWall.Position.XAxis = new LormeNixEA.Geometry.Point3d(rvtPt1.X, rvtPt1.Y, rvtPt1.Z);
            bldgWall.Position.YAxis = new LormeNixEA.Geometry.Point3d(rvtPt3.X, rvtPt3.Y, rvtPt3.Z);
            bldgWall.Position.ZAxis = new LormeNixEA.Geometry.Point3d(rvtPt2.X, rvtPt2.Y, rvtPt2.Z);

            bldgWall.WallRef.OverallThickness = thickness;
            bldgWall.WallRef.Type = "Internal Load Bearing";
        }

        /// <summary>
        /// Write the profile as a lisp polyline command.
        /// </summary>
        /// <param name="profile"></param>
        private void TestWriteProfile(List<Point2d> profile)
        {
            // The file is appended to, so each call adds one more polyline command.
            string testFile = "c:\\junk.lsp";
            System.IO.StreamWriter outF = System.IO.File.AppendText(testFile);

            outF.WriteLine("(command \"pline\" ");
            foreach (Point2d pt in profile)
            {
                outF.WriteLine("\"" + pt.X + "," + pt.Y + "\" ");
            }
            outF.WriteLine("\"\")");
            outF.Close();
        }

        private void TestWriteFaces(List<List<Edge>> faces)
        {
            string testFile2 = "c:\\jpb.lsp";
            System.IO.StreamWriter outF2 = System.IO.File.AppendText(testFile2);

            int facekey = 0;

            foreach (List<Edge> face in faces)
            {
                Point2d minPt = new Point2d(double.MaxValue, double.MaxValue);

                int lCount = face.Count;

                // Each face gets its own layer, named test plus the face index.
                outF2.WriteLine("(command \"layer\" \"m\" \"test" + facekey + "\" \"\")");
                outF2.WriteLine("(command \"3dpoly\" ");

                // go through each edge in the face
                foreach (Edge edge in face)
                {
                    IList<XYZ> xyzPts = edge.Tessellate();

                    for (int i = 0; i < xyzPts.Count; i++)
                    {
                        XYZ revitPt = xyzPts[i];
                        outF2.WriteLine("\"" + revitPt.X + "," + revitPt.Y + "," + revitPt.Z + "\" ");
                    }
                }
                facekey++;
                outF2.WriteLine("\"\")");
            }

            outF2.Close();
        }
        #endregion
    }    

}
