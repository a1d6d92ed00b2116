using Autodesk.Revit.DB;

namespace MXFExport
{
    public class LispTrace
    { // super simple trace file class
        /// <summary>
        /// The writer overwrites any existing file and holds lines in a buffer until Close flushes
        /// them.
        /// </summary>
        private System.IO.StreamWriter traceFile;
        // constructor
        public LispTrace(string fileName) { traceFile = new System.IO.StreamWriter(fileName); }
        // write a line for debugging
        public void WriteLine(string oneLine) { traceFile.WriteLine(oneLine); }
        // close the trace
        public void Close() { traceFile.Close(); }
    }
}
