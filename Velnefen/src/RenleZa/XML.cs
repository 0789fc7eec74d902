using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace RenleZa
{
    /// <summary>
    /// Reads and writes settings as child elements of an XmlElement, one element per value with
    /// the value as its text (numbers in the invariant culture, colours as ARGB numbers). Each
    /// Set method writes the value when save is true and otherwise reads it back, keeping the
    /// default when the element is missing or cannot be read. The optional attribute name and
    /// value put an attribute on the element, and on reading pick the element that has it.
    /// </summary>
    public static class XML
    {
        public static XmlElement CreateElement(XmlDocument doc, string name, string value)
        {
            XmlElement element = doc.CreateElement(name);
            if (!string.IsNullOrEmpty(value))
                element.InnerText = value;
            return element;
        }

        public static void AppendChild(XmlDocument doc, XmlNode parent, string name, string value)
        {
            AppendChild(doc, parent, name, value, false, null, null);
        }

        /// <summary>
        /// With cdata the value is kept as a CDATA section, so markup in it stays as it is.
        /// </summary>
        public static void AppendChild(XmlDocument doc, XmlNode parent, string name, string value, bool cdata, string attributeName, string attributeValue)
        {
            XmlElement element = doc.CreateElement(name);
            if (cdata)
                element.AppendChild(doc.CreateCDataSection(value));
            else
                element.InnerText = value == null ? "" : value;
            if (attributeName != null)
                element.SetAttribute(attributeName, attributeValue);
            parent.AppendChild(element);
        }

        /// <summary>
        /// The child element of that name: a new one when saving, the existing one (or null)
        /// when reading.
        /// </summary>
        public static XmlElement GetElement(bool save, XmlDocument doc, XmlNode parent, string name)
        {
            if (parent == null)
                return null;
            if (save)
            {
                XmlElement element = doc.CreateElement(name);
                parent.AppendChild(element);
                return element;
            }
            return Find(parent, name, null, null);
        }

        public static void SetString(bool save, XmlDocument doc, XmlNode parent, string name, ref string value, string defaultValue)
        {
            SetString(save, doc, parent, name, ref value, defaultValue, null, null);
        }

        public static void SetString(bool save, XmlDocument doc, XmlNode parent, string name, ref string value, string defaultValue, string attributeName, string attributeValue)
        {
            if (save)
            {
                AppendChild(doc, parent, name, value, false, attributeName, attributeValue);
                return;
            }
            XmlElement element = Find(parent, name, attributeName, attributeValue);
            value = element == null ? defaultValue : element.InnerText;
        }

        public static void SetInt(bool save, XmlDocument doc, XmlNode parent, string name, ref int value)
        {
            SetInt(save, doc, parent, name, ref value, value, null, null);
        }

        public static void SetInt(bool save, XmlDocument doc, XmlNode parent, string name, ref int value, int defaultValue)
        {
            SetInt(save, doc, parent, name, ref value, defaultValue, null, null);
        }

        public static void SetInt(bool save, XmlDocument doc, XmlNode parent, string name, ref int value, int defaultValue, string attributeName, string attributeValue)
        {
            string s = value.ToString(CultureInfo.InvariantCulture);
            SetString(save, doc, parent, name, ref s, null, attributeName, attributeValue);
            int result;
            if (!save)
                value = s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static void SetBool(bool save, XmlDocument doc, XmlNode parent, string name, ref bool value)
        {
            SetBool(save, doc, parent, name, ref value, value, null, null);
        }

        public static void SetBool(bool save, XmlDocument doc, XmlNode parent, string name, ref bool value, bool defaultValue)
        {
            SetBool(save, doc, parent, name, ref value, defaultValue, null, null);
        }

        public static void SetBool(bool save, XmlDocument doc, XmlNode parent, string name, ref bool value, bool defaultValue, string attributeName, string attributeValue)
        {
            string s = value.ToString();
            SetString(save, doc, parent, name, ref s, null, attributeName, attributeValue);
            bool result;
            if (!save)
                value = s != null && bool.TryParse(s, out result) ? result : defaultValue;
        }

        public static void SetDouble(bool save, XmlDocument doc, XmlNode parent, string name, ref double value, double defaultValue)
        {
            string s = value.ToString("R", CultureInfo.InvariantCulture);
            SetString(save, doc, parent, name, ref s, null);
            double result;
            if (!save)
                value = s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static void SetFloat(bool save, XmlDocument doc, XmlNode parent, string name, ref float value, float defaultValue)
        {
            double d = value;
            SetDouble(save, doc, parent, name, ref d, defaultValue);
            value = (float)d;
        }

        public static void SetPointF(bool save, XmlDocument doc, XmlNode parent, string name, ref PointF value, PointF defaultValue)
        {
            XmlElement element = GetElement(save, doc, parent, name);
            float x = value.X, y = value.Y;
            SetFloat(save, doc, element, "X", ref x, defaultValue.X);
            SetFloat(save, doc, element, "Y", ref y, defaultValue.Y);
            value = new PointF(x, y);
        }

        public static void SetColor(bool save, XmlDocument doc, XmlNode parent, string name, ref Color value)
        {
            SetColor(save, doc, parent, name, ref value, value);
        }

        public static void SetColor(bool save, XmlDocument doc, XmlNode parent, string name, ref Color value, Color defaultValue)
        {
            int argb = value.ToArgb();
            SetInt(save, doc, parent, name, ref argb, defaultValue.ToArgb());
            if (!save)
                value = Color.FromArgb(argb);
        }

        /// <summary>
        /// Writes the colours one element each ("name0", "name1"...) after their count; reading
        /// replaces the list's contents. Returns the number of colours.
        /// </summary>
        public static int SetColors(bool save, XmlDocument doc, XmlNode parent, string name, List<Color> colors)
        {
            int count = colors.Count;
            SetInt(save, doc, parent, name + "Count", ref count, 0);
            if (!save)
                colors.Clear();
            for (int i = 0; i < count; i++)
            {
                Color c = save ? colors[i] : Color.Black;
                SetColor(save, doc, parent, name + i, ref c, Color.Black);
                if (!save)
                    colors.Add(c);
            }
            return count;
        }

        /// <summary>
        /// Writes a table of flags row by row as a string of 1s and 0s; reading keeps the size of
        /// the table and fills in defaultValue where the stored string is short.
        /// </summary>
        public static void SetBools(bool save, XmlDocument doc, XmlNode parent, string name, bool[,] values, bool defaultValue)
        {
            int w = values.GetLength(0), h = values.GetLength(1);
            char[] chars = new char[w * h];
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    chars[x * h + y] = values[x, y] ? '1' : '0';
            string s = new string(chars);
            SetString(save, doc, parent, name, ref s, "");
            if (save)
                return;
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    values[x, y] = x * h + y < s.Length ? s[x * h + y] == '1' : defaultValue;
        }

        /// <summary>
        /// An enum value under the name of its type.
        /// </summary>
        public static void SetEnum<T>(bool save, XmlDocument doc, XmlNode parent, ref T value) where T : struct
        {
            SetEnum(save, doc, parent, typeof(T).Name, ref value);
        }

        public static void SetEnum<T>(bool save, XmlDocument doc, XmlNode parent, string name, ref T value) where T : struct
        {
            string s = value.ToString();
            SetString(save, doc, parent, name, ref s, null);
            T result;
            if (!save && s != null && Enum.TryParse(s, out result))
                value = result;
        }

        /// <summary>
        /// A filter's parameters, as its Save gives them and its Open takes them.
        /// </summary>
        public static void SetFilter(bool save, XmlDocument doc, XmlNode parent, string name, IFilter filter)
        {
            if (filter == null)
                return;
            string s = save ? filter.Save() : "";
            SetString(save, doc, parent, name, ref s, "");
            if (!save && s != "")
                filter.Open(s);
        }

        private static XmlElement Find(XmlNode parent, string name, string attributeName, string attributeValue)
        {
            if (parent == null)
                return null;
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == name && (attributeName == null || element.GetAttribute(attributeName) == attributeValue))
                    return element;
            }
            return null;
        }
    }
}
