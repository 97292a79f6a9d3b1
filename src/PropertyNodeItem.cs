using System.Collections.Generic;

namespace IxbeZo
{
    /// <summary>
    /// One node of the navigation tree: ShowTreeView builds them, treeView1 shows DisplayName
    /// with Children, and ShowContent picks the tab page from DisplayName.
    /// </summary>
    public class PropertyNodeItem
    {
        public string Icon { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public List<PropertyNodeItem> Children { get; set; }

        public PropertyNodeItem()
        {
            Children = new List<PropertyNodeItem>();
        }
    }
}
