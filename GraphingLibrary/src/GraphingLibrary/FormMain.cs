/*
 * Holds program-wide static settings objects; Graph passes staticVariables when showing errors.
 */
namespace GraphingLibrary
{
    using RenleZa;
    using System.Windows.Forms;

    public partial class FormMain : Form
    {
        public static StaticVariables staticVariables = new StaticVariables(ProgramType.MAIN, Application.StartupPath);
        /// <summary>
        /// Left null here.
        /// </summary>
        public static StaticVariables staticPasVariables = null;
    }
}
