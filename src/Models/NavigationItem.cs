/*
 * A node in a tree of navigation items, holding its children.
 */
using System.Collections.Generic;

namespace BraviLor.Scripts.Models
{
    public class NavigationItem
    {
        public List<NavigationItem> SubNodes { get; set; }
    }
}
