// Stand-in of ArcObjects' ESRI.ArcGIS.esriSystem (ArcMap's API can't be had here): only what BN_GIS uses.
namespace ESRI.ArcGIS.esriSystem
{
    public enum esriExtensionState
    {
        esriESEnabled = 1
    }

    public interface UID
    {
        object Value { get; set; }
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }

    public interface IExtension
    {
        string Name { get; }
        void Startup(ref object initializationData);
        void Shutdown();
    }

    public interface IExtensionConfig
    {
        string ProductName { get; }
        string Description { get; }
        esriExtensionState State { get; set; }
    }
}
