/*
 * Saves the open BN case to its current location from an ArcMap command. On click it finds the BN
 * extension by its class ID and calls SaveCase(false), where the Save As command passes true. It
 * does nothing unless a network is loaded and it has a classify layer. The command is enabled only
 * when the application hook is present and the extension is found in the enabled state.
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
using ESRI.ArcGIS.esriSystem;

namespace BN_GIS
{
    [Guid("D640155D-10E9-477e-975D-3A3EAB217BB5")]
    public class MenuCaseSave : ICommand
    {

        /// <summary>
        /// Set from the hook in OnCreate; OnClick and Enabled both look up the extension through
        /// it.
        /// </summary>
        private IApplication m_application;


        public MenuCaseSave()
        {
        }

        [ComRegisterFunction()]
        static void Reg(string regKey)
        {
            // Runs when the assembly is registered for COM, so that ArcMap lists this class among
            // its commands.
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
        /// Occurs when this command is clicked
        /// </summary>
        public void OnClick()
        {
            UID id = new UIDClass();
            // Class ID of the BN extension; Enabled and the other BN commands use the same value
            // to find it.
            id.Value = "{35D02EBF-08C0-4c24-B6CE-566A960CE18E}";
            BNExtension ext = m_application.FindExtensionByCLSID(id) as BNExtension;
            // A case needs both a loaded network and a classify layer before it can be saved;
            // otherwise the click is ignored without a message.
            if ((ext.ext_bn==null) || (ext.ext_bn.classifyLayer==null)) return;
            // false selects plain Save; MenuCaseSaveAs passes true to the same method.
            ext.SaveCase(false);
        }
        public string Message
        {
            get { return "Save case..."; }
        }
        public string Caption
        {
            get { return "Save"; }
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
            get { return "BNSaveCase"; }
        }
        public string HelpFile
        {
            get { return null; }
        }
        public string Tooltip
        {
            get { return "Save Case Command"; }
        }
        public string Category
        {
            get {return "BN Classification"; }
        }
        #endregion

    }
}
