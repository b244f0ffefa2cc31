/*
 * Adds or replaces a named TextMesh Pro style in the global style sheet at runtime. It reaches
 * non-public members by reflection: the m_StyleList field and TMP_Style's (string, string, string)
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class ThemeUtility
    {
        public const string ContainerHeaderTextStyle = "ContainerHeaderText";
        public const string ContainerBodyTextStyle = "ContainerBodyText";

        public static void UpdateTextColour(string styleName, Color color)
        {
            // The colour is written as RGBA hex, e.g. opaque red becomes "#FF0000FF".
            var hex = "#" + ColorUtility.ToHtmlStringRGBA(color);
            UpdateTextStyle(styleName, "<color=" + hex + ">", "</color>");
        }

        public static void UpdateTextStyle(string styleName, string openingTag, string closingTag)
        {
            const BindingFlags nonPublicInstance = BindingFlags.NonPublic | BindingFlags.Instance;

            var styleListField = typeof(TMP_StyleSheet).GetField("m_StyleList", nonPublicInstance);
            // If reflection cannot find the private member, this throws NullReferenceException
            // instead of changing anything.
            if (styleListField == null)
                throw new NullReferenceException();

            var args = new[] { typeof(string), typeof(string), typeof(string) };
            var ctor = typeof(TMP_Style).GetConstructor(nonPublicInstance, null, args, null);
            if (ctor == null) throw new NullReferenceException();

            var parameters = new object[] { styleName, openingTag, closingTag };
            var newStyle = (TMP_Style)ctor.Invoke(parameters);
            // RefreshStyle runs before the hash comparison below, so the new style's hashCode and
            // tag data are filled in first.
            newStyle.RefreshStyle();

            var styleList = (List<TMP_Style>)styleListField.GetValue(TMP_Settings.GetStyleSheet());
            // At most one existing style with the same hash is removed before the new one is
            // added, so a name that was unique stays unique.
            for (var i = 0; i < styleList.Count; i++)
            {
                if (styleList[i].hashCode != newStyle.hashCode) continue;
                styleList.RemoveAt(i);
                break;
            }
            styleList.Add(newStyle);
            // The sheet is refreshed after the list is edited so that the changed style takes
            // effect.
            TMP_Settings.GetStyleSheet().RefreshStyles();
        }
    }
}
