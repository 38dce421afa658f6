/*
 * Holds a group name with the list of GroupElement entries gathered under it.
 */
using System.Collections.Generic;
using Dial.PlugInComponents.Model;

namespace Dial.PlugIns.Gold.Offline.Model
{
    public class MergedGroup
    {
        public string Name { get; set; }
        public List<GroupElement> Elements { get; set; }
    }
}
