// ArcMap stand-in (ArcMap can't be had here): the start. Each argument is a .dbf table that becomes
// a feature layer of the focus map; the main window then loads the BN_GIS add-in.
using System;
using System.Windows.Forms;

namespace ArcMap
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainWindow(args));
        }
    }
}
