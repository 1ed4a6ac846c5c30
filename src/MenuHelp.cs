/*
 * Opens the help file "BN Classification.chm" from the folder that holds this assembly. When the
 * extension's dockable window exists, its TreeView is passed as the help window's parent. Unlike
 * the case commands, it is always enabled, so help can be opened before any case or extension is
 * in use.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;

namespace BN_GIS
{
    [Guid("9A38491A-F6CD-4d1b-A276-AF408B20B687")]
    public class MenuHelp : ICommand
    {

        /// <summary>
        /// Set from the hook in OnCreate and used only to find the extension on click.
        /// </summary>
        private IApplication m_application;


        public MenuHelp()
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
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The help file is looked up beside the assembly itself, not in the current working
            // directory.
            DirectoryInfo di = Directory.GetParent(executingAssembly.Location);
            // The dockable window's UserData is cast to a TreeView; any other type, no extension,
            // or no window before a case was created or opened, gives null here.
            System.Windows.Forms.TreeView tv = null;
            if (ext != null && ext.ext_dockWin != null) tv = ext.ext_dockWin.UserData as System.Windows.Forms.TreeView;
            // The path is built by plain string joining, so it depends on the folder name from
            // Directory.GetParent.
            System.Windows.Forms.Help.ShowHelp(tv, di.FullName + "\\BN Classification.chm");
        }
        public string Message
        {
            get { return "Help"; }
        }
        public string Caption
        {
            get { return "Help"; }
        }
        public bool Enabled
        {
            get
            {
                // Always enabled, whether or not the extension is installed.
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
            get { return "BNHelp"; }
        }
        public string HelpFile
        {
            get { return null; }
        }
        public string Tooltip
        {
            get { return "Show help"; }
        }
        public string Category
        {
            get {return "BN Classification"; }
        }
        #endregion

    }
}
