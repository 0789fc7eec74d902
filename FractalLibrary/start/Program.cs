using System;
using System.Windows.Forms;

namespace FractalLibrary
{
    /// <summary>
    /// Start of the standalone fractal program.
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
