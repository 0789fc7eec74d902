namespace RenleZa
{
    /// <summary>
    /// Reads the stored registration name and key. No key is valid (CheckKey), so a program
    /// runs unregistered, or as a trial for the fractal program.
    /// </summary>
    public class Registration
    {
        public const string REG_NAME = "RegName";
        public const string REG_KEY = "RegKey";

        public void GetRegCode(StaticVariables staticVariables)
        {
            staticVariables.regName = staticVariables.settings.GetString(REG_NAME, "");
            string key = staticVariables.settings.GetString(REG_KEY, "");
            if (!CheckKey(staticVariables.regName, key))
                staticVariables.regType = staticVariables.programType == ProgramType.UltimateFractal ? RegistrationType.Trial : RegistrationType.Unregistered;
        }

        /// <summary>
        /// The key check. The algorithm that makes keys is not part of this program, so it
        /// accepts none.
        /// </summary>
        public static bool CheckKey(string name, string key)
        {
            return false;
        }
    }
}
