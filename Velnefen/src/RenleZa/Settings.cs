using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RenleZa
{
    /// <summary>
    /// Constants shared by the programs, and the settings one program keeps between runs. The
    /// values are kept in the current user's registry under Software\NAME (Mono keeps its own
    /// copy of that registry), one value per name.
    /// </summary>
    public class Settings
    {
        public static Cursor CURSOR_COLORPICKER
        {
            get { return Cursors.Cross; }
        }
        public static Cursor CURSOR_PAINTBUCKET
        {
            get { return Cursors.Hand; }
        }
        public static Cursor CURSOR_PENCIL
        {
            get { return Cursors.Cross; }
        }
        public static Icon ICON_PRINT_PREVIEW
        {
            get { return SystemIcons.Application; }
        }
        public static readonly Color BACKGROUND_COLOR = SystemColors.AppWorkspace;
        public static readonly Color ORANGE = Color.Orange;
        /// <summary>
        /// Largest side of the reduced copy the effect browser renders its previews from.
        /// </summary>
        public const int EFFECT_BROWSER_IMG_SIZE = 200;

        private string name;
        private string version = "1.0";

        /// <summary>
        /// The program's name is the plain English of its ProgramType, Velnefen for the main one.
        /// </summary>
        public Settings(ProgramType programType)
        {
            name = programType == ProgramType.MAIN ? "Velnefen" : LP.SplitWords(programType.ToString());
        }

        public string NAME
        {
            get { return name; }
        }

        public string VERSION
        {
            get { return version; }
        }

        public string NAME_VERSION
        {
            get { return name + " " + version; }
        }

        private string KeyPath
        {
            get { return "Software\\" + name; }
        }

        /// <summary>
        /// The stored number, or defaultValue when there is none or it is not a number.
        /// </summary>
        public int GetInt32(string valueName, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(valueName, null), out value) ? value : defaultValue;
        }

        public void SetInt32(string valueName, int value)
        {
            SetString(valueName, value.ToString());
        }

        public string GetString(string valueName, string defaultValue)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
                {
                    if (key != null)
                    {
                        object value = key.GetValue(valueName);
                        if (value != null)
                            return value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return defaultValue;
        }

        public void SetString(string valueName, string value)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
                {
                    key.SetValue(valueName, value == null ? "" : value);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// Keeps the filter's parameters under its effect name, so the next OpenFilter of the
        /// same effect, in this run or a later one, starts from them.
        /// </summary>
        public void SaveFilter(IFilter filter)
        {
            if (filter != null)
                SetString("Filter " + filter.GetEffectType().ToString(), filter.Save());
        }

        /// <summary>
        /// Loads the parameters SaveFilter kept for the filter's effect; a filter never saved
        /// keeps its own values.
        /// </summary>
        public void OpenFilter(IFilter filter)
        {
            if (filter == null)
                return;
            string s = GetString("Filter " + filter.GetEffectType().ToString(), "");
            if (s != "")
                filter.Open(s);
        }

        /// <summary>
        /// Mask image index (0 to 41) of the brushes, from the program's resources.
        /// </summary>
        public static Bitmap GetMaskFile(int index)
        {
            return MyImage.FromResource("Velnefen.Resources.Masks.Image" + index + ".jpg");
        }
    }
}
