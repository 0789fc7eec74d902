namespace RenleZa
{
    /// <summary>
    /// Filter strings of the open and save file dialogs.
    /// </summary>
    public static class MyFilter
    {
        private const string TEXT_FILES = "Text Files (*.txt)|*.txt";
        private const string ALL_FILES = "All Files (*.*)|*.*";
        private static readonly string[] simpleTypes = { "JPG", "GIF", "PNG", "BMP", "TIF" };

        public static string OpenDialogFilter(bool textFiles, bool allFiles)
        {
            return Join(textFiles, allFiles);
        }

        public static string SaveDialogFilter(bool textFiles, bool allFiles)
        {
            return Join(textFiles, allFiles);
        }

        private static string Join(bool textFiles, bool allFiles)
        {
            string filter = textFiles ? TEXT_FILES : "";
            if (allFiles)
                filter += (filter == "" ? "" : "|") + ALL_FILES;
            return filter;
        }

        /// <summary>
        /// The image formats an image can be saved in, in the order of simpleTypes.
        /// </summary>
        public static string SaveDialogFilterSimple()
        {
            return "JPG (*.jpg,*.jpeg)|*.jpg;*.jpeg" +
                "|GIF (*.gif)|*.gif" +
                "|PNG (*.png)|*.png" +
                "|Bitmap (*.bmp)|*.bmp" +
                "|TIFF (*.tif, *.tiff)|*.tif;*.tiff";
        }

        /// <summary>
        /// The 1-based FilterIndex of a format ("JPG", "TIFF"...) in SaveDialogFilterSimple; PNG
        /// for a format not in it.
        /// </summary>
        public static int SaveDialogFilterIndexSimple(string type)
        {
            type = type.ToUpper();
            if (type == "JPEG") type = "JPG";
            if (type == "TIFF") type = "TIF";
            int index = System.Array.IndexOf(simpleTypes, type);
            return (index < 0 ? 2 : index) + 1;
        }
    }
}
