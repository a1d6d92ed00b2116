/*
 * Registers a Revit ribbon panel at startup with one push button that runs a command class from
 * MXFExport.dll, with an icon and tooltip loaded from the add-in's folder; shutdown does nothing.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

namespace MXFExport
{
    /// <summary>
    /// Adds an "MXF Tools" ribbon panel with an "Export MXF" button.
    /// </summary>
    public class MXFPanel : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            // Paths are built from the loaded assembly's location, so the DLL and icon resolve
            // wherever the add-in is installed.
            string assemblyPath = typeof(MXFPanel).Assembly.Location;
            string folder = Path.GetDirectoryName(assemblyPath);

            RibbonPanel panel = application.CreateRibbonPanel("MXF Tools");

            // The last argument is the full class name Revit instantiates when the button is
            // clicked.
            PushButton btn = panel.AddItem(new PushButtonData(
                "MXFExport",
                "Export MXF",
                Path.Combine(folder, "MXFExport.dll"),
                "MXFExport.MXFExport")) as PushButton;

            // The icon file must sit beside the DLL.
            Uri iconPath = new Uri(Path.Combine(folder, "MXFExport.ico"));
            BitmapImage icon = new BitmapImage(iconPath);
            btn.LargeImage = icon;
            btn.ToolTip = "Export levels to MiTek MXF files.";

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
