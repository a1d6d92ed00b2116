// Stand-in for the Revit API's UI, application, creation and attribute types: Revit is a CAD host
// and is not rebuilt. Only the members that the MXF Export add-in calls, and the constructors
// with which a caller does Revit's part (opens a document and runs a command).
using System;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; private set; }
    }

    public class UIApplication
    {
        /// <summary>
        /// The running Revit with the document open.
        /// </summary>
        public UIApplication(Document activeDocument)
        {
            Application = new ApplicationServices.Application();
            ActiveUIDocument = new UIDocument(activeDocument);
        }

        public ApplicationServices.Application Application { get; private set; }

        public UIDocument ActiveUIDocument { get; private set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; private set; }
    }

    public class UIControlledApplication
    {
        /// <summary>
        /// The panel name is ignored and no panel is kept, so the same name can be used twice.
        /// Revit throws when a panel of that name already exists.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string panelName) { return new RibbonPanel(); }
    }

    public class RibbonPanel
    {
        public PushButton AddItem(PushButtonData itemData) { return new PushButton(); }
    }

    public class PushButtonData
    {
        /// <summary>
        /// All four arguments are dropped. Revit's PushButtonData keeps them, and the button then
        /// runs the named class from that assembly.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className) { }
    }

    public class PushButton
    {
        public ImageSource LargeImage { get; set; }

        public string ToolTip { get; set; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Creation.Application Create { get; } = new Creation.Application();
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public Options NewGeometryOptions() { return new Options(); }
    }

    public class Document
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic }

    public enum JournalingMode { NoCommandData }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }

        public TransactionMode Mode { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class JournalingAttribute : Attribute
    {
        public JournalingAttribute(JournalingMode mode) { Mode = mode; }

        public JournalingMode Mode { get; private set; }
    }
}
