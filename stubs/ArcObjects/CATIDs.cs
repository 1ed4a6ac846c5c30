// Stand-in of ArcObjects' ESRI.ArcGIS.ADF.CATIDs (ArcMap's API can't be had here): the component
// categories ArcMap reads from the registry. There is no registry here, so they write nothing.
namespace ESRI.ArcGIS.ADF.CATIDs
{
    public static class MxExtension
    {
        public static void Register(string regKey) { }
        public static void Unregister(string regKey) { }
    }

    public static class MxCommandBars
    {
        public static void Register(string regKey) { }
        public static void Unregister(string regKey) { }
    }

    public static class MxCommands
    {
        public static void Register(string regKey) { }
        public static void Unregister(string regKey) { }
    }

    public static class MxDockableWindows
    {
        public static void Register(string regKey) { }
        public static void Unregister(string regKey) { }
    }
}
