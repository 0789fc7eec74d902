using System;
using System.Windows.Forms;

namespace Velnefen
{
    /// <summary>
    /// The program's start: the main window, with the file named on the command line.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain(args));
        }
    }
}
