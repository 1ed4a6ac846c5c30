using System;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.ADF.CATIDs;
using System.Runtime.InteropServices;

namespace BN_GIS
{
    /// <summary>
    /// COM-visible menu definition, the toolbar's only item; the GUID identifies it to ArcMap, so
    /// changing it orphans any registration already made.
    /// </summary>
    [Guid("7E8F66AC-7701-4b3c-BE09-BAF4A3B745DD")]
    public class BNMenu : IMenuDef
    {
        public BNMenu()
        {
        }

        #region COM Registration Function
        [ComRegisterFunction()]
        static void Reg(string regKey)
        {
            // Registers the menu under the ArcMap command bars category, as the toolbar is.
            MxCommandBars.Register(regKey);
        }

        [ComUnregisterFunction()]
        static void Unreg(string regKey)
        {
            MxCommandBars.Unregister(regKey);
        }
        #endregion

        #region IMenuDef Members
        public void GetItemInfo(int pos, IItemDef itemDef)
        {
            // ItemCount must stay equal to the number of cases here.
            switch (pos)
            {
                case 0: itemDef.ID = "{8F3B2A71-5C4E-4d9a-B0E6-2D7C91A4F5E3}"; break;    // MenuCaseNew
                case 1: itemDef.ID = "{4C6D0E92-A1B3-4f57-8E2D-6B9F03C7D1A8}"; break;    // MenuCaseOpen
                case 2: itemDef.ID = "{D640155D-10E9-477e-975D-3A3EAB217BB5}"; break;    // MenuCaseSave
                case 3: itemDef.ID = "{41CF66F6-5E94-4006-84CC-EDBF1CB36623}"; break;    // MenuCaseSaveAs
                case 4: itemDef.ID = "{CB4988EE-352E-45e9-BF7E-EFAE99CC724E}"; break;    // MenuCaseClose
                case 5: itemDef.ID = "{C102159D-8A00-44f1-9FE7-4A080C7ABDCC}"; break;    // MenuRun
                case 6: itemDef.ID = "{60ED7FDF-7054-46f6-A1F0-72EEF2781DA3}"; break;    // MenuNetica
                case 7: itemDef.ID = "{9A38491A-F6CD-4d1b-A276-AF408B20B687}"; break;    // MenuHelp
            }
        }

        public string Caption
        {
            get { return "BN Classification"; } 
        }

        public string Name
        {
            get { return "BNMenu"; } 
        }

        public int ItemCount
        {
            get { return 8; } 
        }
        #endregion
    }
}
