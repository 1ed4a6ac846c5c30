/*
 * Opens the network file of the current case in the program the shell associates with it. With no
 * extension, no loaded network or an empty file name it shows "No BN file open..."; otherwise it
 * starts the file through Process.Start. Any failure to start is reported by a message box. The
 * command is always enabled.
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
    [Guid("60ED7FDF-7054-46f6-A1F0-72EEF2781DA3")]
    public class MenuNetica : ICommand
    {

        /// <summary>
        /// Set from the hook in OnCreate and used only to find the extension on click.
        /// </summary>
        private IApplication m_application;


        public MenuNetica()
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
        /// Occurs when this command is clicked
        /// </summary>
        public void OnClick()
        {
            UID id = new UIDClass();
            id.Value = "{35D02EBF-08C0-4c24-B6CE-566A960CE18E}";
            BNExtension ext = m_application.FindExtensionByCLSID(id) as BNExtension;
            // Starts empty so that no extension, no loaded network and an empty bnfilename give
            // the same message.
            string filename = "";
            // bnfilename is read only when both the extension and its network are present.
            if (ext!=null && ext.ext_bn!=null) filename = ext.ext_bn.bnfilename;
            if (filename=="")
                MessageBox.Show("No BN file open...");
            else
            {
                try
                {
                    // Process.Start with a file path opens the file through the shell association
                    // rather than running a named program.
                    System.Diagnostics.Process.Start(filename);
                } catch
                {
                    // Every exception from the start attempt ends up as this one message.
                    MessageBox.Show("Problem starting Netica...");
                }
            }
        }
        public string Message
        {
            get { return "Open Netica"; }
        }
        public string Caption
        {
            get { return "Open Netica"; }
        }
        public bool Enabled
        {
            get
            {
                // Always enabled; the missing-file case is handled in OnClick with a message
                // instead.
                return true;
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
            get { return "BNNetica"; }
        }
        public string HelpFile
        {
            get { return null; }
        }
        public string Tooltip
        {
            get { return "Open BN file in Netica"; }
        }
        public string Category
        {
            get {return "BN Classification"; }
        }
        #endregion

    }
}
