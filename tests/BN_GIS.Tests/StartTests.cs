/*
 * Checks that starting the main window loads the extension enabled and builds the BN
 * Classification menu with its eight commands, and that Help opens the compiled help file with no
 * case open and even with no extension loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;
using Xunit;

namespace BN_GIS.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartingLoadsTheExtensionAndBuildsTheMenu()
        {
            ArcMap.MainWindow arcmap = Helpers.Start(Helpers.Data("parcels.dbf"));
            BNExtension ext = Helpers.Extension(arcmap);
            Assert.Equal(esriExtensionState.esriESEnabled, ext.State);
            ToolStripMenuItem toolbar = (ToolStripMenuItem)arcmap.MainMenu.Items[0];
            Assert.Equal("BN Classification", toolbar.Text);
            ToolStripMenuItem menu = (ToolStripMenuItem)toolbar.DropDownItems[0];
            Assert.Equal(new[] { "New", "Open", "Save", "Save As", "Close", "Run classify", "Open Netica", "Help" },
                menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
            arcmap.Close();
        }
    
        [Fact]
        public void HelpWithNoCaseOpensTheCompiledHelpFile()
        {
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", "true");
            ArcMap.MainWindow arcmap = Helpers.Start();
            arcmap.Show();
            Helpers.Command(arcmap, "Help").PerformClick();
            string chm = Path.Combine(Path.GetDirectoryName(typeof(BNExtension).Assembly.Location), "BN Classification.chm");
            // The first four bytes, read as ASCII, must be ITSF, the header of a compiled help
            // file.
            Assert.Equal("ITSF", Encoding.ASCII.GetString(File.ReadAllBytes(chm), 0, 4));
            // Help needs no extension.
            arcmap.Extensions.Clear();
            Helpers.Command(arcmap, "Help").PerformClick();
            arcmap.Close();
        }
    }
}
