using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// Base form of the program's windows. It holds the program's one StaticVariables (language,
    /// registration, colours), read as ToolTipForm.staticVariables or FormMain.staticVariables.
    /// </summary>
    public class ToolTipForm : Form
    {
        public static StaticVariables staticVariables = new StaticVariables(ProgramType.MAIN, Application.StartupPath);
    }
}
