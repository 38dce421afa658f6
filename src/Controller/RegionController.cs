using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Translations;
using Dial.PlugIns.Gold.Offline.DataAccess;
using Dial.PlugIns.Gold.Offline.Properties;

namespace Dial.PlugIns.Gold.Offline.Controller
{
    /// <summary>
    /// Holds the entries of the region picker and the chosen one. The first entry,
    /// Translations.Region, stands for no region filter.
    /// </summary>
    public class RegionController
    {
        public List<string> Regions { get; private set; }

        public string SelectedRegion { get; private set; }

        /// <summary>
        /// Raised when a region is set without the picker, e.g. when the last one is restored.
        /// </summary>
        public event Action<string> SetSelectedRegion;

        /// <summary>
        /// Raised when the picker chooses a region.
        /// </summary>
        public event Action RegionSelection;

        public RegionController(DatabaseAccess databaseAccess)
        {
            Regions = new List<string> { Translations.Region };
            Regions.AddRange(databaseAccess.Regions.Select(r => r.Name));
        }

        /// <summary>
        /// Restores the region saved in the settings. A region that is no longer there gives the
        /// first entry.
        /// </summary>
        public void LoadLastRegion()
        {
            SelectedRegion = Regions.Contains(Settings.Default.LastRegion) ? Settings.Default.LastRegion : Regions.First();
            SetSelectedRegion?.Invoke(SelectedRegion);
        }

        public void RegionSelectionChanged(object value)
        {
            SelectedRegion = (string)value;
            Settings.Default.LastRegion = SelectedRegion;
            Settings.Default.Save();
            RegionSelection?.Invoke();
        }
    }
}
