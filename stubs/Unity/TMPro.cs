// Stand-in for TextMeshPro's style sheet types: the private style list and non-public style
// constructor that ThemeUtility reaches by reflection, and the refresh calls it makes. Not
// TextMeshPro's code.
using System;
using System.Collections.Generic;

namespace TMPro
{
    public static class TMP_Settings
    {
        private static readonly TMP_StyleSheet DefaultStyleSheet = new TMP_StyleSheet();

        public static TMP_StyleSheet GetStyleSheet()
        {
            return DefaultStyleSheet;
        }
    }

    public class TMP_StyleSheet
    {
        private List<TMP_Style> m_StyleList = new List<TMP_Style>();

        public IReadOnlyList<TMP_Style> styles => m_StyleList;

        public void RefreshStyles()
        {
            foreach (var style in m_StyleList)
            {
                style.RefreshStyle();
            }
        }
    }

    public class TMP_Style
    {
        internal TMP_Style(string styleName, string styleOpeningDefinition, string styleClosingDefinition)
        {
            name = styleName;
            this.styleOpeningDefinition = styleOpeningDefinition;
            this.styleClosingDefinition = styleClosingDefinition;
        }

        public string name { get; }
        public string styleOpeningDefinition { get; }
        public string styleClosingDefinition { get; }
        public int hashCode { get; private set; }

        public void RefreshStyle()
        {
            hashCode = StringComparer.OrdinalIgnoreCase.GetHashCode(name);
        }
    }
}
