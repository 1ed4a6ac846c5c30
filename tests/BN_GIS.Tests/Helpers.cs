/*
 * Shared test plumbing: a fresh copy of the data folder per call, the main window started on given
 * tables, the extension found by its class id, layers and menu commands found by name, modal
 * dialogs answered from a timer, and private controls read by field name. CaseTests builds on
 * these, giving each test its own window, extension and table copy, and closing the window on
 * dispose with every prompt answered No. Tests in the assembly run one at a time, so the open
 * forms the timer sees and the thread culture a test changes are never shared with a test running
 * alongside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ArcMap;
using BN_GIS;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BN_GIS.Tests
{
    static class Helpers
    {
        // A fresh copy of the tests' data, so a test may change its tables.
        public static string Data(string name)
        {
            // A new GUID folder on each call keeps two calls from ever sharing files; the "N"
            // format has no hyphens.
            string folder = Path.Combine(Path.GetTempPath(), "bn_gis_tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string data = Path.Combine(Path.GetDirectoryName(typeof(Helpers).Assembly.Location), "data");
            // The whole folder is copied, so files expected beside a table, such as landuse.dne
            // beside parcels.dbf, are there too.
            foreach (string file in Directory.GetFiles(data))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return Path.Combine(folder, name);
        }

        public static MainWindow Start(params string[] tables)
        {
            return new MainWindow(tables);
        }

        public static BNExtension Extension(MainWindow arcmap)
        {
            UID id = new UIDClass();
            id.Value = "{35D02EBF-08C0-4c24-B6CE-566A960CE18E}";
            // A found extension that is not a BNExtension makes the cast throw.
            return (BNExtension)arcmap.FindExtensionByCLSID(id);
        }

        public static IFeatureLayer Layer(MainWindow arcmap, string name)
        {
            // Returns the first layer with that name.
            return arcmap.MxDocument.Map.Layers.Find(l => l.Name == name);
        }

        // The item of the BN Classification menu with that caption.
        public static ToolStripMenuItem Command(MainWindow arcmap, string caption)
        {
            // Takes the first top-level item as the toolbar and its first drop-down as the menu;
            // returns null when no caption matches.
            ToolStripMenuItem menu = (ToolStripMenuItem)((ToolStripMenuItem)arcmap.MainMenu.Items[0]).DropDownItems[0];
            foreach (ToolStripMenuItem item in menu.DropDownItems)
                if (item.Text == caption) return item;
            return null;
        }

        // Runs act while a timer answers each modal form it shows; returns the texts of the
        // message boxes answered.
        public static List<string> Answering(Func<Form, DialogResult> answer, Action act)
        {
            List<string> messages = new List<string>();
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, which a
            // modal dialog's own loop does, so it still runs while act is blocked in ShowDialog.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The open forms are copied first because setting DialogResult closes a modal form
                // and changes the collection during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Modal || !form.Visible) continue;
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Only forms with a msgbox_text field count as message boxes; other modal
                    // forms are answered but not recorded.
                    if (text != null) messages.Add((string)text.GetValue(form));
                    form.DialogResult = answer(form);
                }
            };
            timer.Start();
            try { act(); }
            finally { timer.Stop(); timer.Dispose(); }
            return messages;
        }

        public static T Control<T>(object form, string name)
        {
            // Looks up a non-public instance field on the form's runtime type; a missing name
            // makes GetField return null and this call throw.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }

    // An ArcMap stand-in on a fresh copy of parcels.dbf (three rows, the third without a soil), with
    // landuse.dne beside it.
    public abstract class CaseTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so table is set when network is
        /// derived from its folder.
        /// </summary>
        protected string table = Helpers.Data("parcels.dbf");
        protected string network;
        protected MainWindow arcmap;
        protected BNExtension ext;

        protected CaseTests()
        {
            network = Path.Combine(Path.GetDirectoryName(table), "landuse.dne");
            arcmap = Helpers.Start(table);
            arcmap.Show();
            ext = Helpers.Extension(arcmap);
        }

        public void Dispose()
        {
            // Every prompt shown while closing, such as an offer to save, is answered No.
            Helpers.Answering(f => DialogResult.No, () => arcmap.Close());
        }

        protected TreeView Tree
        {
            // The category tree is the dock window's UserData.
            get { return (TreeView)ext.ext_dockWin.UserData; }
        }

        protected void NewCase()
        {
            ext.NewCase(Helpers.Layer(arcmap, "parcels"), network);
        }

        protected void Add(string category, BNVar var)
        {
            // AddAttr adds under the selected category, so the selection is set first.
            Tree.SelectedNode = Tree.Nodes.Cast<TreeNode>().First(n => n.Text == category);
            ext.ext_bn.AddAttr(var);
        }
    }
}
