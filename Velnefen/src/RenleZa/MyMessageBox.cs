using System;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// Error messages of the program's own classes. ErrorBoxDev reports an unexpected fault,
    /// ErrorBox a fault the user should see and ErrorBoxSave a file that could not be written.
    /// </summary>
    public static class MyMessageBox
    {
        public static void ErrorBoxDev(Exception e)
        {
            ErrorBoxDev(null, e);
        }

        public static void ErrorBoxDev(IWin32Window owner, Exception e)
        {
            System.Diagnostics.Trace.WriteLine(e.ToString());
        }

        public static void ErrorBox(IWin32Window owner, Exception e)
        {
            Show(owner, e.Message);
        }

        public static void ErrorBoxSave(IWin32Window owner, Exception e, string fileName)
        {
            Show(owner, fileName + "\n" + e.Message);
        }

        private static void Show(IWin32Window owner, string text)
        {
            try
            {
                MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
        }
    }
}
