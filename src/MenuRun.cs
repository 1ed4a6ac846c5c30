/*
 * Runs the BN classification over the open case's classify layer and reports progress on the
 * ArcMap status bar. On click it checks that a network and its classify layer are loaded. It then
 * shows a progress bar sized to the layer's feature count and runs ClassifyBNet, passing a
 * delegate that steps the bar. The static p_status links the static callback to the status bar:
 * OnClick must set it before ClassifyBNet can call back. The bar is hidden and a finish message
 * shown once ClassifyBNet returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;



namespace BN_GIS
{
    [Guid("C102159D-8A00-44f1-9FE7-4A080C7ABDCC")]
    public class MenuRun : ICommand
    {

        private IApplication m_application;
        /// <summary>
        /// Static because the static progressCallback reads it; OnClick sets it before each run.
        /// </summary>
        private static IStatusBar p_status;


        public MenuRun()
        {
        }

        [ComRegisterFunction()]
        static void Reg(string regKey)
        {
            MxCommands.Register(regKey);
        }

        [ComUnregisterFunction()]
        static void Unreg(string regKey)
        {
            MxCommands.Unregister(regKey);
        }

        #region ICommand Members
        public void OnCreate(object hook)
        {
            m_application = hook as IApplication;
        }

        /// <summary>
        /// Advances the progress bar by one step per call and returns true every time; it relies on
        /// p_status being set by OnClick.
        /// </summary>
        public static bool progressCallback()
        {
            p_status.StepProgressBar();
            return true;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public void OnClick()
        {
            UID id = new UIDClass();
            id.Value = "{35D02EBF-08C0-4c24-B6CE-566A960CE18E}";
            BNExtension ext = m_application.FindExtensionByCLSID(id) as BNExtension;
            // Without a loaded network and classify layer there is nothing to classify, so the
            // user is told to open a case first.
            if ((ext.ext_bn==null) || (ext.ext_bn.classifyLayer==null))
            {
                MessageBox.Show("BN case must be opened first...");
                return;
            }
            p_status = m_application.StatusBar;
            // A null query filter counts every feature in the class.
            int count = ext.ext_bn.classifyLayer.FeatureClass.FeatureCount(null);
            // The range runs from 0 to the feature count, in steps of 1. For example, 250 features
            // give a bar from 0 to 250 that advances by 1 on each callback.
            p_status.ShowProgressBar("BN Classify...", 0, count, 1, true);
            BNClass.ProgressCallback pc = new BNClass.ProgressCallback(progressCallback);
            // Runs synchronously; the bar is hidden only after classification returns.
            ext.ext_bn.ClassifyBNet(pc);
            p_status.HideProgressBar();
            p_status.set_Message(0, "Finished BN Classification...");
        }
        public string Message
        {
            get { return "Run BN Classification..."; }
        }
        public string Caption
        {
            get { return "Run classify"; }
        }
        public bool Enabled
        {
            get
            {
                bool enabled = false;

                // Disable if there is no document open
                if (m_application == null) return enabled;

                // Disable if the extension is not installed
                UID extensionID = new UIDClass();
                extensionID.Value = "{35D02EBF-08C0-4c24-B6CE-566A960CE18E}";
                // The as cast gives null when the extension is not found or does not implement
                // IExtensionConfig, which leaves the command disabled.
                IExtensionConfig extension = m_application.FindExtensionByCLSID(extensionID) as IExtensionConfig;

                if (extension != null)
                {
                    // Is the extension enabled?
                    if (extension.State == esriExtensionState.esriESEnabled)
                        enabled = true;
                    else
                        enabled = false;
                } else
                    enabled = false;

                return enabled;
            }
        }
        public int Bitmap
        {
            get { return 0; }
        }
        public bool Checked
        {
            get { return false; }
        }
        public int HelpContextID
        {
            get { return 0; }
        }
        public string Name
        {
            get { return "BNRun"; }
        }
        public string HelpFile
        {
            get { return null; }
        }
        public string Tooltip
        {
            get { return "Run BN Classifier"; }
        }
        public string Category
        {
            get {return "BN Classification"; }
        }
        #endregion

    }
}
