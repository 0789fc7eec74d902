using System.Drawing;

namespace RenleZa
{
    /// <summary>
    /// State one program shares with its windows and the libraries it hosts: language,
    /// registration, settings and colours.
    /// </summary>
    public class StaticVariables
    {
        public ProgramType programType;
        public string startupPath;
        public Settings settings;
        /// <summary>
        /// Language index, the value of a LanguageType: 0 is English.
        /// </summary>
        public int language = 0;
        public string regName = "";
        /// <summary>
        /// Set by Registration.GetRegCode; until then the program counts as unregistered.
        /// </summary>
        public RegistrationType regType = RegistrationType.Unregistered;
        public Color bgColor = Settings.BACKGROUND_COLOR;
        public bool isCollage = false;
        public bool disableUndoRedo = false;

        public StaticVariables(ProgramType programType, string startupPath)
        {
            this.programType = programType;
            this.startupPath = startupPath;
            settings = new Settings(programType);
            if (programType == ProgramType.UltimateFractal)
                regType = RegistrationType.Trial;
        }

        public LanguageType languageType
        {
            get { return (LanguageType)language; }
            set { language = (int)value; }
        }
    }
}
