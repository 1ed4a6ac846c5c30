// Stand-in of ArcObjects' ESRI.ArcGIS.Carto (ArcMap's API can't be had here): only what BN_GIS uses.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer
    {
        string Name { get; }
    }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; }
    }

    public interface IEnumLayer
    {
        void Reset();
        ILayer Next();
    }

    public interface IMap
    {
        IEnumLayer get_Layers(UID uid, bool recursive);
    }

    public interface IActiveView
    {
        IMap FocusMap { get; }
    }
}
