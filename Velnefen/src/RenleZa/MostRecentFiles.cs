using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// The recent-file list of a File menu, kept in the settings as "MRU Count" and "MRU0".."MRU9".
    /// The list is kept oldest first; menu item 0 shows the newest file. It holds at most
    /// MAX_FILES files, the oldest dropping off first.
    /// </summary>
    public class MostRecentFiles
    {
        public const int MAX_FILES = 10;

        /// <summary>
        /// One file of the list, with the picture and read-only flag it was added with (neither
        /// is stored between runs).
        /// </summary>
        public class MruFile
        {
            public string FileName;
            public Image Thumbnail;
            public bool ReadOnly;

            public MruFile(string fileName, Image thumbnail, bool readOnly)
            {
                FileName = fileName;
                Thumbnail = thumbnail;
                ReadOnly = readOnly;
            }
        }

        private List<MruFile> files = new List<MruFile>();

        public int Count
        {
            get { return files.Count; }
        }

        public List<MruFile> GetFileList()
        {
            return files;
        }

        /// <summary>
        /// Builds the list from the settings when there is none yet.
        /// </summary>
        public static void LoadMruList(ref MostRecentFiles mostRecentFiles, Settings settings)
        {
            if (mostRecentFiles == null)
                mostRecentFiles = new MostRecentFiles();
            mostRecentFiles.files.Clear();
            int count = System.Math.Min(settings.GetInt32("MRU Count", 0), MAX_FILES);
            for (int i = 0; i < count; i++)
            {
                string fileName = settings.GetString("MRU" + i, "");
                if (fileName != "")
                    mostRecentFiles.files.Add(new MruFile(fileName, null, false));
            }
        }

        /// <summary>
        /// Puts the file at the newest end; a file already in the list moves there.
        /// </summary>
        public void AddMru(Settings settings, string fileName, Image thumbnail, bool readOnly)
        {
            if (string.IsNullOrEmpty(fileName))
                return;
            Remove(fileName);
            files.Add(new MruFile(fileName, thumbnail, readOnly));
            while (files.Count > MAX_FILES)
                files.RemoveAt(0);
            Save(settings);
        }

        public void RemoveMru(Settings settings, string fileName)
        {
            Remove(fileName);
            Save(settings);
        }

        public void ClearMru(Settings settings)
        {
            files.Clear();
            Save(settings);
        }

        /// <summary>
        /// Shows the index-th newest file on the menu item ("1 name.ext", the full path as tool
        /// tip), or hides the item when the list is shorter.
        /// </summary>
        public void UpdateMRUMenuItem(ToolStripMenuItem item, int index)
        {
            bool shown = index < files.Count;
            item.Visible = shown;
            if (shown)
            {
                string fileName = files[files.Count - 1 - index].FileName;
                item.Text = "&" + (index + 1) + " " + Path.GetFileName(fileName);
                item.ToolTipText = fileName;
            }
        }

        private void Remove(string fileName)
        {
            files.RemoveAll(delegate(MruFile f) { return f.FileName == fileName; });
        }

        private void Save(Settings settings)
        {
            settings.SetInt32("MRU Count", files.Count);
            for (int i = 0; i < files.Count; i++)
                settings.SetString("MRU" + i, files[i].FileName);
        }
    }
}
