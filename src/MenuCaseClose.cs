/*
 * Closes the open BN case from an ArcMap command. On click it finds the BN extension by its class
 * ID and calls CloseCase only while a network is loaded (ext_bn is set). The command is enabled
 * only when the application hook is present and the extension is found in the enabled state. The
 * COM registration functions add the class to the ArcMap command category and remove it again.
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
    [Guid("CB4988EE-352E-45e9-BF7E-EFAE99CC724E")]
    public class MenuCaseClose : ICommand
    {

        /// <summary>
        /// Set from the hook in OnCreate; OnClick and Enabled both look up the extension through
        /// it.
        /// </summary>
        private IApplication m_application;


        public MenuCaseClose()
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
            // A null ext_bn means no case is open, so there is nothing to close.
            if (ext.ext_bn!=null)
                ext.CloseCase();
        }
        public string Message
        {
            get { return "Close case..."; }
        }
        public string Caption
        {
            get { return "Close"; }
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
                IExtensionConfig extension = m_application.FindExtensionByCLSID (extensionID) as IExtensionConfig;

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
            // Internal command name; each BN command returns a different one.
            get { return "BNCloseCase"; }
        }
        public string HelpFile
        {
            get { return null; }
        }
        public string Tooltip
        {
            get { return "Close Case Command"; }
        }
        public string Category
        {
            get {return "BN Classification"; }
        }
        #endregion

    }
}
