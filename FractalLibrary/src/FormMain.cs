/*
 * Runs the main fractal window. It keeps one FractalSet per fractal type and sends every menu,
 * toolbar, mouse and combo event to the set that Filter returns for the current fractalType. Draw
 * either recolours a finished index map in one pass or starts timerDraw, which renders the picture
 * in vertical strips and pushes the finished image into the set's undo history. GetFractalParams
 * copies the set into the controls and SetFractalParams reads them back, so each draw first syncs
 * one way or the other. The type, each set's XML, the language and the recent-file list are kept
 * in settings between runs, and favourites are .fractal files in a folder under the startup path.
 * The updating flag must be set while controls are filled, or each change event would start a
 * draw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;
using System.Xml.Serialization;
using System.Text;

namespace FractalLibrary
{

    /// <summary>
    /// Main window. It keeps one FractalSet per fractal type, and Filter picks the active one, so
    /// each type keeps its own view, gradient and history while the user switches between them.
    /// </summary>
    public class FormMain : System.Windows.Forms.Form
    {

        /// <summary>
        /// Shared by the whole program. The static ShowHelp uses it for the language, and settings
        /// reads through it.
        /// </summary>
        public static StaticVariables staticVariables = new StaticVariables(ProgramType.UltimateFractal, Application.StartupPath);
        /// <summary>
        /// Set only by the constructor that takes a StaticVariables. When it is not null, language
        /// and registration come from it, OK and Cancel are shown, and no idle-time first draw is
        /// hooked.
        /// </summary>
        public static StaticVariables staticPasVariables = null;
        /// <summary>
        /// The getter goes through staticVariables on every read, so any code that swaps
        /// staticVariables.settings is seen here at once. It is static so that static members such
        /// as ShowHelp, and other classes, can reach the stored values without a form instance.
        /// </summary>
        public static Settings settings
        {
            get { return staticVariables.settings; }
        }
        /// <summary>
        /// Stays null until MostRecentFiles.LoadMruList fills it, either in Init or lazily in
        /// UpdateMRUMenu. The code that adds or removes entries (Save, timerDraw_Tick,
        /// menuClearList_Click, OpenRecentFile) checks it for null before use.
        /// </summary>
        private MostRecentFiles mostRecentFiles = null;
        /// <summary>
        /// Set by a full open through the file dialog. timerDraw_Tick reads it when a progressive
        /// render finishes in full and then adds the active set's file name to the recent list, so
        /// the entry is written only after the file's picture has been drawn.
        /// </summary>
        private bool addMru = false;
        /// <summary>
        /// Holds the splash window during Init and the modal About box in menuAbout_Click. Each
        /// path closes or disposes it and sets the field back to null, so a non-null value means a
        /// window is still open.
        /// </summary>
        private FormAbout formAbout = null;

        /// <summary>
        /// Chooses which of the five sets Filter returns. Its int value is also the index into
        /// favoritesNames and the value stored under the "Fractal Type" setting.
        /// </summary>
        private FractalType fractalType = FractalType.Mandelbrot;
        /// <summary>
        /// All five are created in Init before LoadSettings, which needs every one of them to exist
        /// to read its stored XML. Filter falls back to mandelbrot for any type it does not list,
        /// so that field is the one every unknown type ends up using.
        /// </summary>
        private Mandelbrot mandelbrot;
        private CubicMandelbrot cubicMandelbrot;
        private QuarticMandelbrot quarticMandelbrot;
        private Julia julia;
        private Newton newton;

        /// <summary>
        /// True while Init fills controls. Draw returns at once and the favourites combo ignores
        /// selection changes.
        /// </summary>
        private bool updating = false;
        /// <summary>
        /// Picture coordinates where the left button went down. MouseMove and MouseUp span the zoom
        /// rectangle from this point to the current mouse position.
        /// </summary>
        private Point lastPoint;
        /// <summary>
        /// True only between a left press on the picture and its release. A right press clears it,
        /// so the rectangle stops following the mouse and the later MouseUp is ignored.
        /// </summary>
        private bool mousedown;
        /// <summary>
        /// The bitmap being built by timerDraw, or the recoloured bitmap from Draw's fast path.
        /// After SetImage it is also picFractal's BackgroundImage, which is why strips written into
        /// it appear on the next Refresh without another SetImage.
        /// </summary>
        private Bitmap image = null;
        /// <summary>
        /// Next column for timerDraw to render. 0 means no progressive draw is under way.
        /// </summary>
        private int left = 0;
        /// <summary>
        /// Columns rendered per tick, from 5 up to 10.
        /// </summary>
        private int width = 10;

        // for saving an image
        private NewImageForm newImageForm = null;
        /// <summary>
        /// The last rendered export image, shared by save, copy, print preview and printing.
        /// </summary>
        private Bitmap saveImg = null;
        /// <summary>
        /// Path of the last image saved. Its extension picks the filter shown first in the next
        /// save dialog, and it becomes the dialog's starting file name.
        /// </summary>
        private string imageFile = "";
        private RenleZa.PreviewForm1 jpgForm;
        private RenleZa.PreviewForm2 gifForm;
        /// <summary>
        /// Start values for the JPG quality and the GIF threshold and dithering options. They are
        /// passed by ref into the option dialogs and updated from them.
        /// </summary>
        private int quality = 100;
        private int threshold = 128;
        private int dithering = 7;

        /// <summary>
        /// Command-line arguments joined into one path, opened on the first idle and then cleared.
        /// </summary>
        private string args0 = "";

        /// <summary>
        /// Both dialogs are created on first use and then reused. Init is called on them before
        /// each showing so they pick up the current language.
        /// </summary>
        private OrganizeFavoritesForm organizeFavoritesForm;
        private FractalNameForm fractalNameForm;
        /// <summary>
        /// Rebuilt and sorted by name in LoadFavorites. Entry i belongs to cmbFavorites item i + 1,
        /// and OrganizeFavorites finds the file to delete through this list.
        /// </summary>
        public List<Favorite> favorites = new List<Favorite>();
        /// <summary>
        /// Indexed by (int)fractalType, so it needs one entry for every type value. It keeps the
        /// last name typed for each type during the session.
        /// </summary>
        private string[] favoritesNames = { "", "", "", "", "" };

        /// <summary>
        /// The gradient editor is created on the first EditGradient call and kept.
        /// linearGradientImg is the preview background handed to it, also built once and reused for
        /// every showing.
        /// </summary>
        private LinearGradientForm linearGradientForm = null;
        private Bitmap linearGradientImg = null;

        /// <summary>
        /// Parallel to gradientNames: entry i is applied by the menu item whose Tag is i, and is
        /// labelled by gradientNames[i].
        /// </summary>
        private string[] gradients = {
            // gradient
            "224,32,0|255,255,0|224,32,0|255,255,0|224,32,0|255,255,0|224,32,0|255,255,0|224,32,0|255,255,0|224,32,0|255,255,0|224,32,0|255,255,0|224,32,0|255,255,0|224,32,0|255,255,0|224,32,0|255,255,0|0.0000|0.0526|0.1053|0.1579|0.2105|0.2632|0.3158|0.3684|0.4211|0.4737|0.5263|0.5789|0.6316|0.6842|0.7368|0.7895|0.8421|0.8947|0.9474|1.0000|20|True",
            // layers
            "128,0,0|255,215,0|128,0,0|255,215,0|128,0,0|255,215,0|128,0,0|255,215,0|128,0,0|255,215,0|128,0,0|255,215,0|128,0,0|255,215,0|128,0,0|255,215,0|128,0,0|255,215,0|128,0,0|255,215,0|0.0000|0.0526|0.1053|0.1579|0.2105|0.2632|0.3158|0.3684|0.4211|0.4737|0.5263|0.5789|0.6316|0.6842|0.7368|0.7895|0.8421|0.8947|0.9474|1.0000|19|False",
            // 3d
            "0,0,160$255$0,0,160$255$0,0,160$255$0,0,160$255$0,0,160$255$0,0,160$255$0,0,160$255$0,0,160$255$0,0,160$255$0,0,160$255$0$20$0$100$67$0$0.0000$0.0526$0.1053$0.1579$0.2105$0.2632$0.3158$0.3684$0.4211$0.4737$0.5263$0.5789$0.6316$0.6842$0.7368$0.7895$0.8421$0.8947$0.9474$1.0000$True$50$50$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$",
            // cycle
            "0,128,255|224,224,224|0,128,255|224,224,224|0,128,255|224,224,224|0,128,255|224,224,224|0,128,255|224,224,224|0,128,255|224,224,224|0,128,255|224,224,224|0,128,255|224,224,224|0,128,255|224,224,224|0,128,255|224,224,224|0.0000|0.0526|0.1053|0.1579|0.2105|0.2632|0.3158|0.3684|0.4211|0.4737|0.5263|0.5789|0.6316|0.6842|0.7368|0.7895|0.8421|0.8947|0.9474|1.0000|20|True",
            // default
            "49,106,197$0,0,128$255,0,0$72,209,204$255,105,180$127,255,0$155,48,28$107,112,43$30,144,255$193,56,40$50,205,50$49,106,197$219,112,147$2,40,58$124,45,35$205,133,63$160,145,81$58,119,40$249,232,20$58,119,40$0$12$0$100$67$0$0.0000$0.0526$0.1053$0.1579$0.2105$0.2632$0.3158$0.3684$0.4211$0.4737$0.5263$0.5789$0.6316$0.6842$0.7368$0.7895$0.8421$0.8947$0.9474$1.0000$False$50$50$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$100$"
        };

        /// <summary>
        /// Order must match gradients. Language relabels the dropdown items by their position in
        /// this array.
        /// </summary>
        private LanguageItem[] gradientNames = {
			LanguageItem.Gradient,
            LanguageItem.Layers,
            LanguageItem.MountainRange,
            LanguageItem.Cycle,
            LanguageItem.Default
        };


        #region Controls

        #region Program Window Components
        /// <summary>
        /// Bottom panel holding the view, parameter, Julia and Newton boxes and the OK and Cancel
        /// buttons. It is docked to the bottom, so picFractal takes whatever space the panel, the
        /// toolbars and the right-hand controls leave.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBoxJulia;
        private System.Windows.Forms.Label lblCY;
        private System.Windows.Forms.Label lblCX;
        private System.Windows.Forms.TextBox imaginaryCTextBox;
        private System.Windows.Forms.TextBox realCTextBox;
        private System.Windows.Forms.Label lblIterations;
        private System.Windows.Forms.GroupBox groupBoxDisplayCenter;
        private System.Windows.Forms.Label lblY;
        private System.Windows.Forms.Label lblX;
        private System.Windows.Forms.TextBox txtImaginary;
        private System.Windows.Forms.TextBox txtReal;
        private System.Windows.Forms.TextBox scaleTextBox;
        private System.Windows.Forms.Label lblScale;
        /// <summary>
        /// Docked to fill, so its client size changes with the window. That size is the size of
        /// every index map and of every progressive render, and a size change forces a new map.
        /// </summary>
        private System.Windows.Forms.PictureBox picFractal;
        private System.Windows.Forms.GroupBox groupBoxParameters;
        /// <summary>
        /// A Windows Forms timer, so its ticks run on the UI thread between other messages. Draw
        /// enables it to start a strip render and timerDraw_Tick disables it when the render ends
        /// or fails.
        /// </summary>
        private System.Windows.Forms.Timer timerDraw;
        /// <summary>
        /// Docked on the right of the picture. Init hands it this form, and the code invalidates it
        /// whenever the history changes, after undo, redo, a recolour or a finished render.
        /// </summary>
        private FractalControl fractalControl;
        #endregion

        #region Main Menu Components

        private System.Windows.Forms.MenuStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem menuFile;
        private System.Windows.Forms.ToolStripMenuItem menuOpen;
        private System.Windows.Forms.ToolStripMenuItem menuSaveParameters;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem menuExit;
        

        private System.Windows.Forms.ToolStripMenuItem menuHelp;
        private System.Windows.Forms.ToolStripMenuItem menuOrder;
        private System.Windows.Forms.ToolStripMenuItem menuRegister;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem menuAbout;
        private System.Windows.Forms.ToolStripMenuItem menuSaveImage;
        private System.Windows.Forms.ToolStripMenuItem menuEdit;
        private System.Windows.Forms.ToolStripMenuItem menuUndo;
        private System.Windows.Forms.ToolStripMenuItem menuRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem menuReset;
        private System.Windows.Forms.ToolStripMenuItem menuView;
        private System.Windows.Forms.ToolStripMenuItem menuZoomIn;
        private System.Windows.Forms.ToolStripMenuItem menuZoomOut;
        private System.Windows.Forms.ToolStripMenuItem menuOptions;
        private System.Windows.Forms.ToolStripMenuItem menuPageSetup;
        private System.Windows.Forms.ToolStripMenuItem menuPrint;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem menuColors;
        private System.Windows.Forms.ToolStripMenuItem menuHue;
        private System.Windows.Forms.ToolStripMenuItem menuGradient3D;
        private System.Windows.Forms.PageSetupDialog pageSetupDialog;
        private System.Drawing.Printing.PrintDocument printDocument;
        private System.Windows.Forms.PrintDialog printDialog;
        private System.Windows.Forms.ToolStripMenuItem menuRandomColors;
        private System.Windows.Forms.ToolStripMenuItem menuRefresh;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem menuPrintPreview;
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog;
        /// <summary>
        /// Holds ten fixed items, menuMRU0 to menuMRU9, which UpdateMRUMenu fills. Item 0 shows the
        /// newest file.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuRecentFiles;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem menuMRU0;
        private System.Windows.Forms.ToolStripMenuItem menuMRU1;
        private System.Windows.Forms.ToolStripMenuItem menuMRU2;
        private System.Windows.Forms.ToolStripMenuItem menuMRU3;
        private System.Windows.Forms.ToolStripMenuItem menuMRU4;
        private System.Windows.Forms.ToolStripMenuItem menuMRU5;
        private System.Windows.Forms.ToolStripMenuItem menuMRU6;
        private System.Windows.Forms.ToolStripMenuItem menuMRU7;
        private System.Windows.Forms.ToolStripMenuItem menuMRU8;
        private System.Windows.Forms.ToolStripMenuItem menuMRU9;
        private System.Windows.Forms.ToolStripSeparator menuClearListSeperator;
        private System.Windows.Forms.ToolStripMenuItem menuClearList;
        private System.Windows.Forms.ToolStripMenuItem menuGradient;
        private System.Windows.Forms.ToolStripMenuItem menuEditGradient;
        /// <summary>
        /// Vertical strip docked on the right that shows the active gradient. Clicking it opens the
        /// gradient editor, and UpdateStyle hides it for the hue styles.
        /// </summary>
        private System.Windows.Forms.PictureBox picGradient;
        /// <summary>
        /// Holds 10000 items built in Init. The iteration count is taken from the selected index,
        /// never from the item text.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbIterations;
        private System.Windows.Forms.ToolStripMenuItem menuHelpHelp;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem menuHue3D;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem menuAddToFavorites;
        private System.Windows.Forms.ToolStripMenuItem menuOrganizeFavorites;
        private System.Windows.Forms.ToolStripSeparator menuSeparatorGradient;
        private System.Windows.Forms.ToolStripMenuItem menuOpenGradient;
        /// <summary>
        /// Has no items in the designer. Init adds one item per entry of gradients at run time,
        /// each with its index in Tag.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem menuPredefinedGradients;

        #endregion

        #region Main Toolbar Components
        private System.Windows.Forms.ToolStripButton btnOpen;
        private System.Windows.Forms.ToolStripButton btnSaveParameters;
        private System.Windows.Forms.ToolStripButton btnSaveImage;
        private System.Windows.Forms.ToolStripButton btnPrint;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton btnUndo;
        private System.Windows.Forms.ToolStripButton btnRedo;
        private System.Windows.Forms.ToolStripButton btnReset;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnZoomIn;
        private System.Windows.Forms.ToolStripButton btnZoomOut;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnEditGradient;
        private System.Windows.Forms.ToolStripButton btnRandomColors;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton btnAddToFavorites;
        private System.Windows.Forms.ToolStripButton btnOrganizeFavorites;
        /// <summary>
        /// The designer item is replaced by LoadFavorites, which puts a blank entry first and then
        /// the sorted favourite names.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox cmbFavorites;
        /// <summary>
        /// Drop-down that lists the five type items. GetFractalParams sets its text to the active
        /// type's name.
        /// </summary>
        private System.Windows.Forms.ToolStripDropDownButton btnType;
        private System.Windows.Forms.ToolStripMenuItem menuJulia;
        private System.Windows.Forms.ToolStripMenuItem menuMandelbrot;
        private System.Windows.Forms.ToolStripButton btnHelp;
        private System.Windows.Forms.ToolStrip toolStripMain;
        #endregion

        #endregion

        /// <summary>
        /// Disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ToolStripMenuItem menuCopy;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem10;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnCopy;
        private System.Windows.Forms.ToolStripMenuItem menuLanguage;
        private System.Windows.Forms.ToolStripMenuItem menuEnglish;
        private System.Windows.Forms.ToolStripMenuItem menuFrench;
        private System.Windows.Forms.ToolStripMenuItem menuGerman;
        private System.Windows.Forms.ToolStripMenuItem menuSpanish;
        private System.Windows.Forms.ToolStripMenuItem menuItalian;
        private System.Windows.Forms.ToolStripMenuItem menuPortuguese;
        private System.Windows.Forms.ToolStripMenuItem menuDutch;
        private System.Windows.Forms.ToolStripMenuItem menuEnterKey;
        private System.Windows.Forms.ToolStripMenuItem menuNewton;
        private System.Windows.Forms.GroupBox groupBoxNewton;
        /// <summary>
        /// Holds eleven fixed values for the Newton parameter A, filled in Init. The value is taken
        /// from the index.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbA;
        private System.Windows.Forms.Label lblA;
        private System.Windows.Forms.ToolStripMenuItem menuCubicMandelbrot;
        private System.Windows.Forms.ToolStripMenuItem menuQuarticMandelbrot;
        /// <summary>
        /// Both buttons are shown only when the form was built with a passed StaticVariables. Their
        /// DialogResult values close the form when it runs as a modal dialog, and the caller reads
        /// the result.
        /// </summary>
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ToolStripMenuItem menuRussian;
        private System.Windows.Forms.ToolStripMenuItem menuPolish;
        private System.Windows.Forms.Label lblPresets;
        /// <summary>
        /// Lists Julia.Presets as text in preset order. Choosing an item loads that preset into the
        /// Julia set and redraws.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbPresets;



        #region Default Code

        /// <summary>
        /// Sets the static staticPasVariables before Init reads it. Being static, the value stays
        /// set for the process, so a FormMain built later with the string[] constructor also takes
        /// the hosted path.
        /// </summary>
        public FormMain(StaticVariables sv)
        {
            staticPasVariables = sv;
            Init(null);
        }

        /// <summary>
        /// Standalone start. The arguments are joined into one path in Init and opened on the first
        /// idle after the window handle exists.
        /// </summary>
        public FormMain(string[] args)
        {
            Init(args);
        }

        /// <summary>
        /// For callers that built the form with a StaticVariables. Language is applied only if it
        /// differs from the current one, and FractalType.None keeps the current type.
        /// </summary>
        public void Init(LanguageType language, FractalType ft)
        {
            // Passing false skips relabelling when the language already matches, so repeated calls
            // with the same language do no work.
            Language(language, false);
            if (ft != FractalType.None)
                fractalType = ft;
            // Refills the Julia preset list before drawing. Clearing the items also drops any
            // previous selection in the combo.
            AddJuliaPresets();
            // Draw(true, false): the chosen type's set is copied into the controls, a new index
            // map is allocated and a full strip render starts.
            Draw();
        }

        /// <summary>
        /// Startup order: read the language, check registration and show the About form as a
        /// splash, build the controls, then load recent files, settings and favourites, and apply
        /// the language. updating stays set throughout, so events raised while the controls are
        /// filled do not draw.
        /// </summary>
        private void Init(string[] args)
        {            
            // Set before anything else, because the combo fills below raise SelectedIndexChanged,
            // whose handlers call Draw or load a favourite. Those calls return at once while this
            // flag is true.
            updating = true;
            try
            {
                try
                {
                	// A StaticVariables passed to the constructor overrides the stored language.
                	// Either way the value is written back to settings.
                	staticVariables.language = staticPasVariables == null ? settings.GetInt32("Language", 0) : staticPasVariables.language;
                    settings.SetInt32("Language", staticVariables.language);
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(this, ex, staticVariables);
                }

                if (staticPasVariables == null)
                {
                    // Registration is read into staticVariables before anything checks regType,
                    // such as the watermark in ClearSelection, GetSaveImage and the sign-up prompt
                    // in FormMain_Shown.
                    new Registration().GetRegCode(staticVariables);
                    try
                    {
                        formAbout = new FormAbout(staticVariables);
                        // Used as a splash screen only: its buttons are hidden and it stays on
                        // top. It is closed at the end of Init or, failing that, on the first
                        // idle.
                        formAbout.btnOK.Visible = formAbout.btnSystemInfo.Visible = false;
                        formAbout.TopMost = true;
                        // Show followed by Update paints the splash at once, since the message
                        // loop does not run until the constructor returns.
                        formAbout.Show();
                        formAbout.Update();
                    }
                    catch (Exception ex)
                    {
                        MyMsgBox.ErrorBox(this, ex, staticVariables);
                    }
                }
                else
                {
                    // Registration is read into the passed variables and the name and type are
                    // then copied into staticVariables, so the watermark and other code that reads
                    // staticVariables sees the same state.
                    new Registration().GetRegCode(staticPasVariables);
                    staticVariables.regName = staticPasVariables.regName;
                    staticVariables.regType = staticPasVariables.regType;
                }

                if (args != null)
                {
                    // Arguments are joined with single spaces, so a file path split at its spaces
                    // comes back as one path.
                    for (int c = 0; c < args.Length; c++)
                        args0 += (c == 0 ? "" : " ") + args[c];
                }
                // The control fields exist only after this call. Nothing above it touches a
                // control field.
                InitializeComponent();
                // Replaces the designer's client size with an outer window size of 1024 by 768.
                Size = new Size(1024,768);

                LayoutHelper.SetImageScaling(mainMenu, ToolStripItemImageScaling.None, true);
                LayoutHelper.SetImageScaling(toolStripMain, ToolStripItemImageScaling.None, true);

                // The Newton box sits exactly over the Julia box. GetFractalParams shows at most
                // one of them.
                groupBoxNewton.Top = groupBoxJulia.Top;
                groupBoxNewton.Left = groupBoxJulia.Left; 

                // The OK and Cancel buttons appear only when the form was built from a passed
                // StaticVariables.
                btnOK.Visible = btnCancel.Visible = staticPasVariables != null;

                // The combo exists only from here on, so the presets can be filled now. The public
                // Init overload fills them again before its draw.
                AddJuliaPresets();

                try
                {
                    // One menu item per gradients entry. gradientNames must have at least as many
                    // entries, or the lookup throws and the empty catch leaves the remaining items
                    // out.
                    for (int i = 0; i < gradients.GetLength(0); i++)
                    {
                        // Math.Max(0, ...) guards against a negative stored language index.
                        string name = LP.Text(Math.Max(0,staticVariables.language), gradientNames[i]);

                        ToolStripMenuItem menu = new ToolStripMenuItem();
                        menu.Name = "menu" + name;
                        menu.Size = new System.Drawing.Size(118, 22);
                        menu.Text = name;
                        // Tag holds the index into gradients, which menuGradients_Click reads
                        // back.
                        menu.Tag = i;
                        menu.Click += new EventHandler(this.menuGradients_Click);
                        menuPredefinedGradients.DropDownItems.Add(menu);
                    }
                }
                catch
                {
                }

                try
                {
                    
                    // Starts as the bare program name. GetFractalParams later adds the active
                    // set's file name when it has one.
                    this.Text = settings.NAME_VERSION;
                    fractalControl.FractalForm = this;
                    mandelbrot = new Mandelbrot();
                    cubicMandelbrot = new CubicMandelbrot();
                    quarticMandelbrot = new QuarticMandelbrot();
                    julia = new Julia();
                    newton = new Newton();
                    fractalType = FractalType.Mandelbrot;

                    cmbIterations.Items.Clear();
                    // Item text equals index + 1, which GetFractalParams and SetFractalParams rely
                    // on. Index 511 starts at 512 iterations.
                    for (int i = 1; i <= 10000; i++)
                    {
                        cmbIterations.Items.Add(i.ToString());
                    }
                    // Setting SelectedIndex raises cmbIterations_SelectedIndexChanged, which calls
                    // RefreshFractal, but Draw returns at once because updating is still true.
                    cmbIterations.SelectedIndex = 511;
                    
                    cmbA.Items.Clear();
                    // Eleven entries from 0.50 to 1.00 in steps of 0.05. Index 5 is 0.75.
                    for (int i = 0; i <= 10; i++)
                    {
                        float f = 0.5f + i*0.05f;
                        cmbA.Items.Add(f.ToString("F2"));
                    }
                    // Also raises a change event, which reaches Draw and is ignored while updating
                    // is set.
                    cmbA.SelectedIndex = 5;
                    
                    // Loaded here so the menu below is filled from the stored entries and
                    // UpdateMRUMenu does not have to load them lazily.
                    MostRecentFiles.LoadMruList(ref mostRecentFiles, settings);
                    UpdateMRUMenu();
                    // Runs after the fractal sets exist. It replaces the Mandelbrot default set
                    // just above with the stored type, and fills each set from its stored XML.
                    LoadSettings();
                    // Setting the favourites combo index inside LoadFavorites raises its handler,
                    // which returns at once because updating is still true.
                    LoadFavorites();
                    if (staticPasVariables == null)
                    {
                        // true forces every label to be set, replacing the designer texts even
                        // when the stored language equals the current one.
                        Language(staticVariables.languageType, true);
                    }
                    else
                    {
                        Language(staticPasVariables.languageType, true);
                    }
                    // Stays off until a Draw call enables it. No render has started yet, because
                    // every Draw during Init returned early.
                    timerDraw.Enabled = false;
                }
                catch
                {
                }
                // Only a standalone start hooks the first idle, which draws or opens the
                // command-line file. With a passed StaticVariables nothing is drawn here; the
                // public Init overload draws.
                if (staticPasVariables == null)
                {
                    Application.Idle += new EventHandler(Application_Idle);
                }
                if (formAbout != null)
                {
                    formAbout.Close();
                    formAbout.Dispose();
                    formAbout = null;
                }
            }
            catch
            {
                
            }
            // Reached even after a failure, because every exception above is caught, so drawing is
            // never left blocked.
            updating = false;
        }

        /// <summary>
        /// Item text is built from RealC and ImgC with the current culture's number format. Item
        /// order equals preset index, which cmbPresets_SelectedIndexChanged relies on when it uses
        /// SelectedIndex directly.
        /// </summary>
        private void AddJuliaPresets()
        {
            cmbPresets.Items.Clear();
            for(int i=0; i<Julia.Presets.Length; i++)
            {
                cmbPresets.Items.Add(string.Format("C = {0}, {1}", Julia.Presets[i].RealC, Julia.Presets[i].ImgC));
            }
        }

        /// <summary>
        /// Runs once, on the first idle after the window handle exists. It either opens the file
        /// given on the command line or draws the default view, then unhooks itself. The new
        /// delegate removes the old one because delegates compare equal by target and method.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            try
            {
                // Idle can fire before the window handle exists. In that case nothing is done and
                // the handler stays hooked, so it tries again on the next idle.
                if (IsHandleCreated)
                {
                    if (formAbout != null)
                    {
                        formAbout.Close();
                        formAbout.Dispose();
                        formAbout = null;
                    }
                    if (args0.Length > 0)
                    {
                        // Paints the window before the file is opened, so the open runs behind a
                        // drawn form rather than a blank one.
                        Refresh();
                        // A full open: the whole file is read, and the fractal type is taken from
                        // it.
                        OpenParameters(args0, false);
                        args0 = "";
                    }
                    else
                    {
                        Draw();
                    }
                    Application.Idle -= new EventHandler(Application_Idle);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Load and Init

        private void LoadSettings()
        {
            try
            {
                // The stored int is cast without a range check. The catch covers only a failed
                // read, and any value Filter does not list ends up using mandelbrot.
                fractalType = (FractalType)settings.GetInt32("Fractal Type", 0);
            }
            catch
            {
                fractalType = FractalType.Mandelbrot;
            }

            try
            {
                // One serializer is built and reused for all five reads.
                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(FractalSettings));
                // Each key is the type's own name, the same keys SaveXML writes in SaveSettings,
                // so every set reads back only its own entry.
                OpenXML(serializer, mandelbrot, "Mandelbrot");
                OpenXML(serializer, cubicMandelbrot, "CubicMandelbrot");
                OpenXML(serializer, quarticMandelbrot, "QuarticMandelbrot");
                OpenXML(serializer, julia, "Julia");
                OpenXML(serializer, newton, "Newton");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads one set's stored XML. Each call catches its own failure, so one damaged entry does
        /// not stop the other sets from loading.
        /// </summary>
        private void OpenXML(XmlSerializer serializer, FractalSet fractalSet, string key)
        {
            try
            {
				string text = settings.GetString(key, "");
                // Empty text means nothing is stored for this key, and the set keeps its defaults.
                if (text != "")
                {
                    MemoryStream reader = new MemoryStream(Encoding.GetEncoding(28591).GetBytes(text));    // Encoding.GetEncoding(28591) is "ISO-8859-1"
                    reader.Position = 0;
                    // Mode 0, as for a full file open. Favourites use 1 and gradient-only opens
                    // use 2.
                    fractalSet.ReadSettings((FractalSettings)serializer.Deserialize(reader),0);
                    reader.Dispose();
                    reader = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the active set into the controls. Scale is shown as its reciprocal rounded to a
        /// whole number, so 0.004 shows as 250. Setting SelectedIndex on the combo boxes raises
        /// their SelectedIndexChanged handlers when the index changes.
        /// </summary>
        private void GetFractalParams()
        {
            // Read once at the top. Filter can re-initialise a Julia set whose C is zero, so the
            // controls show the values as they are after that reset.
            FractalSet fractalSet = Filter;
            btnType.Text = FractalSet.GetName(fractalType);
            groupBoxJulia.Visible = fractalType == FractalType.Julia;
            groupBoxNewton.Visible = fractalType == FractalType.Newton;
            scaleTextBox.Text = (1.0 / fractalSet.Scale).ToString("F0");
            // ToString uses the current culture, the same culture double.Parse uses in
            // SetFractalParams, so the text is read back on the same machine.
            txtReal.Text = fractalSet.RealCenter.ToString();
            txtImaginary.Text = fractalSet.ImgCenter.ToString();
            // The iterations combo holds "1" to "10000", so index = iterations - 1. Iterations
            // below 1 are clamped to the first item.
            cmbIterations.SelectedIndex = Math.Max(0, fractalSet.Iterations - 1);

            realCTextBox.Text = fractalSet.RealC.ToString();
            imaginaryCTextBox.Text = fractalSet.ImgC.ToString();

            // Inverse of the mapping in SetFractalParams. A = 0.75 gives (0.75 - 0.5) / 0.05,
            // which is index 5. The quotient is rounded to the nearest index.
            cmbA.SelectedIndex = (int)Math.Max(0, Math.Round((fractalSet.A-0.5) / 0.05));

            // The file name is added to the title only when the set has one, for example "Name -
            // C:\a.fractal" after an open.
            this.Text = settings.NAME_VERSION + (fractalSet.filename == "" ? "" : (" - " + fractalSet.filename));
            // Undo and redo buttons, the style checks and the gradient strip all depend on the
            // active set, so they are refreshed whenever the set changes.
            UpdateUndoRedo();
            UpdateStyle();
            UpdateGradientImage();
        }

        /// <summary>
        /// Reads the controls into the active set. double.Parse uses the current culture and throws
        /// on bad text; Draw catches that and the draw is skipped. Scale is stored as a reciprocal:
        /// "250" becomes 0.004, and "0" gives positive infinity rather than an exception.
        /// </summary>
        private void SetFractalParams()
        {
            FractalSet fractalSet = Filter;
            // Each field is assigned as soon as its text parses. If a later parse throws, the
            // earlier fields keep their new values: with bad text in txtReal, RealC and ImgC are
            // already changed.
            fractalSet.RealC = double.Parse(realCTextBox.Text);
            fractalSet.ImgC = double.Parse(imaginaryCTextBox.Text);
            fractalSet.RealCenter = double.Parse(txtReal.Text);
            fractalSet.ImgCenter = double.Parse(txtImaginary.Text);
            fractalSet.Scale = 1.0 / double.Parse(scaleTextBox.Text);
            // Index 0 gives 1 iteration, and an index of -1 with nothing selected gives 0.
            fractalSet.Iterations = cmbIterations.SelectedIndex + 1;
            // Index i maps to 0.5 + 0.05 * i, so the 11 items cover 0.50 to 1.00.
            fractalSet.A = 0.5+(cmbA.SelectedIndex*0.05);
        }

        /// <summary>
        /// Returns the set for the current fractalType; any type not listed falls back to
        /// mandelbrot. Reading this property can change state: a Julia set whose C is 0, 0 is
        /// re-initialised first, so Julia is never shown with C at the origin.
        /// </summary>
        public FractalSet Filter
        {
            get 
            {
                if (fractalType == FractalType.CubicMandelbrot)
                    return cubicMandelbrot;
                else if (fractalType == FractalType.QuarticMandelbrot)
                    return quarticMandelbrot;
                else if (fractalType == FractalType.Julia)
                {
                    // The null check covers reads made before Init has created the sets.
                    if (julia != null && julia.RealC == 0 && julia.ImgC == 0 )
                    {
                        julia.Init();
                    }
                    return julia;
                }
                else if (fractalType == FractalType.Newton)
                    return newton;
                return mandelbrot;
            }
        }

        /// <summary>
        /// Save failures are swallowed without a message. The file name is remembered so the next
        /// dialog starts from it.
        /// </summary>
        private void Save()
        {
            try
            {
                FractalSet fractalSet = Filter;
                // A new dialog each time, started at the active set's own file name.
                SaveFileDialog ofd = new SaveFileDialog();
                ofd.Filter = "Fractal Files (*.fractal)|*.fractal|All files (*.*)|*.*";
                ofd.FileName = fractalSet.filename;
                // An empty file name is treated the same as Cancel.
                if (ofd.ShowDialog() == DialogResult.OK && ofd.FileName != "")
                {
                    // Paints the window so the area the dialog covered is redrawn before writing.
                    Refresh();
                    // Writes only the active set's parameters. The picture itself is not saved
                    // here.
                    fractalSet.SaveSettings(ofd.FileName);
                    // The title keeps the old name until the next GetFractalParams, which reads
                    // filename.
                    fractalSet.filename = ofd.FileName;

                    if (mostRecentFiles != null)
                    {
                        // Unlike an open, a save adds its recent-list entry at once, without
                        // waiting for a render.
                        mostRecentFiles.AddMru(settings, ofd.FileName, null, false);
                        UpdateMRUMenu();
                    }
                }
            }
            catch
            {
            }
        }

		/// <summary>
		/// Only a full open marks the file for the recent list. A gradient-only open never adds it.
		/// </summary>
		private void OpenParameters(bool gradientOnly)
		{
			try {
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.Title = "Open Parameters";
				ofd.Filter = "Fractal Files (*.fractal)|*.fractal|All files (*.*)|*.*";
				FractalSet fractalSet = Filter;
				// The dialog starts at the active set's file, which can belong to a different type
				// than the file the user picks.
				ofd.FileName = fractalSet.filename;
				if (ofd.ShowDialog() == DialogResult.OK && ofd.FileName != "") {
					// The path overload reads the file and starts the draw. With gradientOnly true
					// only the gradient of the chosen file is read into a set.
					OpenParameters(ofd.FileName, gradientOnly);
					if (!gradientOnly)
						addMru = true;
				}
			} catch (Exception ex) {
				MyMsgBox.ErrorBox(this, ex, staticVariables);
			}
		}

		/// <summary>
		/// A Type of -1 in a settings file means no explicit type: a non-zero C selects Julia,
		/// otherwise Mandelbrot. Filter is read again after fractalType changes, so the settings go
		/// into the matching set.
		/// </summary>
		private void OpenParameters(string path, bool gradientOnly)
		{
			try {
				FractalSet fractalSet = Filter;
				// GetSettings returns null for a file it cannot read. That case is reported here
				// and neither the type nor any set is changed.
				FractalSettings fractalSettings = FractalSet.GetSettings(path);
				if (fractalSettings == null) {
					MyMsgBox.ErrorBoxOpen(this, path, staticVariables);
					return;
				}
				// Even a gradient-only open switches fractalType to the file's type first, so the
				// gradient is read into that type's set.
				if (fractalSettings.Type == -1) {
					if (fractalSettings.RealC != 0 || fractalSettings.ImgC != 0) {
						fractalType = FractalType.Julia;
					} else {
						fractalType = FractalType.Mandelbrot;
					}
				} else {
					fractalType = (FractalType)fractalSettings.Type;
				}
				// Read again because fractalType may now point at another set.
				fractalSet = Filter;
				// Paints the window before the read and the draw.
				Refresh();
				// Mode 2 reads only the gradient. Draw then reuses the index map and only
				// recolours the image when the map matches the picture size. Mode 0 reads
				// everything.
				fractalSet.ReadSettings(fractalSettings, gradientOnly? 2 : 0);
				// Recorded for both modes, so the title and the next save dialog use this path.
				fractalSet.filename = path;
				// With gradientOnly true, Draw recolours at once when the set's map fits the
				// picture. Otherwise both modes start a full strip render.
				Draw(true,gradientOnly);
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxOpen(this, ex, path, staticVariables);
			}
		}
        #endregion

        #region Events

        private void cmbA_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads every control back into the set before drawing, so any pending text edits in
            // the boxes take effect together with the new A.
            RefreshFractal();
        }

        /// <summary>
        /// An index outside the presets, such as -1 with nothing selected, skips the preset but
        /// still redraws. The cast assumes the Julia set is active, since this combo sits in the
        /// Julia box.
        /// </summary>
        private void cmbPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Filter returns null only while the sets are not yet created.
            if (Filter != null)
            {
                int index = cmbPresets.SelectedIndex;
                if (index >= 0 && index < Julia.Presets.Length)
                {
                    ((Julia)Filter).curIndex = index;
                    Filter.Init();
                }
                // Draw(true, false) copies the set into the controls and starts a full render. A
                // choice outside the presets still redraws the current values.
                Draw();
            }
        }

        private void FormMain_Resize(object sender, System.EventArgs e)
        {
            // Draw allocates an index map at the new picture size and restarts the strips, so each
            // resize step starts a new render from column 0.
            Draw();
        }

        #endregion

        #region Graphics

        private void Draw()
        {
            // Full path: set into controls, a new index map and a progressive render.
            Draw(true,false);
        }

        private void RefreshFractal()
        {
			// Controls into set, then a full render. Used after text edits, the combo changes and
			// the Refresh menu item.
			Draw(false, false);
        }

        /// <summary>
        /// getFractalParams true copies the active set into the controls. False reads the controls
        /// back into the set, which is how edits in the text boxes take effect. Nothing is drawn
        /// while updating is set, which is how Init fills its combo boxes without a redraw for
        /// every change.
        /// </summary>
        private void Draw(bool getFractalParams, bool useIndexMap)
        {
            if (updating)
                return;
            Cursor = Cursors.WaitCursor;
            try
            {
                if (getFractalParams)
                {
                    GetFractalParams();
                }
                else
                {
                    SetFractalParams();
                }
                // The overlay is cleared of any zoom rectangle before the new picture appears.
                ClearSelection();
                // Paints the cleared overlay at once, before any strip is drawn.
                picFractal.Refresh();
                FractalSet fractalSet = Filter;
                // Fast path for colour-only changes. If a complete index map of the current
                // picture size exists, the whole image is recoloured at once and recorded in
                // history without running the timer. Otherwise a new map is allocated and
                // timerDraw computes it strip by strip.
                if (useIndexMap && fractalSet.mapComplete && fractalSet.indexMap != null && fractalSet.indexMap.Width == picFractal.Width && fractalSet.indexMap.Height == picFractal.Height)
                {
                    image = new Bitmap(picFractal.Width, picFractal.Height, PixelFormat.Format32bppArgb);
                    // Colours all columns from 0 to the image width in one call, using the stored
                    // map.
                    fractalSet.Apply(image, 0, image.Width, true, false);
                    SetImage(image);
                    // Recorded in history here, because no timer tick will complete this draw.
                    fractalSet.UpdateHistory(image);
                    fractalControl.Invalidate();
                    UpdateUndoRedo();
                    // left set to 0 and the timer stopped cancel any strip render still running,
                    // so it cannot later overwrite this image.
                    left = 0;
                    timerDraw.Enabled = false;
                }
                else
                {
					// The old map is disposed before the new one is allocated, so two full-size
					// maps are never held at once.
					if (fractalSet.indexMap != null) {
						fractalSet.indexMap.Dispose();
						fractalSet.indexMap = null;
					}
	                // A fresh map at the current picture size, which the timer's strips then fill.
	                fractalSet.indexMap = new IndexMap(picFractal.Width, picFractal.Height);
					left = 0;
					// left 0 makes the next tick start a new image at column 0, even when a render
					// was already running.
					timerDraw.Enabled = true;
                }
            }
            catch
            {
            }
            // Restored as soon as the render is scheduled. The render itself continues on the
            // timer ticks.
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// BackgroundImage holds the rendered fractal. Image holds a transparent overlay of the
        /// same size for the zoom rectangle and the trial watermark. Each old bitmap is disposed
        /// only after its replacement is assigned, so the box never points at a disposed image.
        /// </summary>
        private void SetImage(Bitmap bm)
        {
            // A null bitmap is ignored and the current picture stays.
            if (bm == null)
                return;

            Image pbm = picFractal.BackgroundImage;
            picFractal.BackgroundImage = bm;

            if (pbm != null)
            {
                pbm.Dispose();
                pbm = null;
            }
            
            // The overlay is rebuilt only when it is missing or its size differs from the new
            // fractal image. Otherwise it is reused.
            if (picFractal.Image == null || picFractal.Image.Width != bm.Width || picFractal.Image.Height != bm.Height)
            {
                pbm = picFractal.Image;
                // A new Bitmap of this constructor starts fully transparent, so only the watermark
                // drawn by ClearSelection shows over the fractal.
                picFractal.Image = new Bitmap(bm.Width, bm.Height);
                if (pbm != null)
                {
                    pbm.Dispose();
                    pbm = null;
                }
    			ClearSelection();
            }
        }

        #endregion

        #region Mouse

        private void picFractal_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Right button zooms out at once and cancels any drag. Left button starts a zoom
            // rectangle.
            if(e.Button == MouseButtons.Right)
            {
                mousedown = false;
                ZoomOut();
            }
            else
            {
                mousedown = true;
                // Stored so MouseMove and MouseUp can span the rectangle from this corner.
                lastPoint = new Point(e.X, e.Y);
            }
        }

        private void picFractal_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            picFractal.Cursor = System.Windows.Forms.Cursors.Cross;
            if (mousedown == true)
            {
                // Min and max of the two corners give a rectangle of non-negative size however the
                // mouse is dragged: a press at 100,80 and a move to 40,120 gives the corner 40,80
                // and a size of 60 by 40.
                int xZoomTopLeft = Math.Min(e.X, lastPoint.X);
                int xZoomWidth = Math.Max(e.X, lastPoint.X) - xZoomTopLeft;
                int yZoomTopLeft = Math.Min(e.Y, lastPoint.Y);
                int yZoomHeight = Math.Max(e.Y, lastPoint.Y) - yZoomTopLeft;
                Rectangle ZoomRect = new Rectangle(
                    xZoomTopLeft,
                    yZoomTopLeft,
                    xZoomWidth,
                    yZoomHeight);

                DrawSelection(ZoomRect);
            }
        }

        /// <summary>
        /// A click without movement selects that point. A drag of at most 4 pixels in both
        /// directions is treated as accidental and discarded. A 3 by 100 pixel drag still zooms,
        /// because only one side needs to exceed 4.
        /// </summary>
        private void picFractal_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A release with no left press on the picture, or after a right press, is ignored.
            if (mousedown == false)
                return;
            mousedown = false;
            try
            {
                if (e.X == lastPoint.X && e.Y == lastPoint.Y)
                {
                    Filter.Select(e.X, e.Y);
                    Draw();
                }
                else
                {
                    int xZoomTopLeft = Math.Min(e.X, lastPoint.X);
                    int xZoomBottomRight = Math.Max(e.X, lastPoint.X);
                    int yZoomTopLeft = Math.Min(e.Y, lastPoint.Y);
                    int yZoomBottomRight = Math.Max(e.Y, lastPoint.Y);
                    if (Math.Abs(xZoomTopLeft - xZoomBottomRight) <= 4
                        && Math.Abs(yZoomTopLeft - yZoomBottomRight) <= 4)
                    {
                        ClearSelection();
                    }
                    else
                    {
                        // Zoom gets the corners as top-left and bottom-right picture pixels. Draw
                        // then copies the new view into the controls and renders it.
                        Filter.Zoom(xZoomTopLeft, yZoomTopLeft, xZoomBottomRight, yZoomBottomRight);
                        Draw();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The overlay is cleared before each rectangle, so only the latest rectangle shows while
        /// dragging. Clearing also redraws the watermark in trial mode.
        /// </summary>
        private void DrawSelection(Rectangle ZoomRect)
        {
            // No overlay exists before the first SetImage, so there is nothing to draw on.
            if (picFractal.Image == null)
                return;
            // Drawn into the overlay bitmap, not the fractal, so clearing it never touches the
            // rendered picture.
            Graphics g = Graphics.FromImage(picFractal.Image);
            ClearSelection(g);

            Pen drawColor = new Pen(Color.LightGray, 1);
            drawColor.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            g.DrawRectangle(drawColor, ZoomRect);
            drawColor.Dispose();
            drawColor = null;
            g.Dispose();
            g = null;
            // Refresh repaints at once, so the rectangle follows the mouse without waiting for a
            // queued paint.
            picFractal.Refresh();
        }

        #endregion

        #region Action

        /// <summary>
        /// Clears the whole overlay to transparent. In trial mode the watermark is redrawn every
        /// time, so the overlay always carries it.
        /// </summary>
        private void ClearSelection(System.Drawing.Graphics g)
        {
            g.Clear(Color.Transparent);
            if (staticVariables.regType == RegistrationType.Trial)
           		Watermarker.Draw(g, picFractal.Image.Width, picFractal.Image.Height);
   		}

        private void ClearSelection()
        {
			// Does nothing before the overlay exists.
			if (picFractal.Image == null)
                return;
            Graphics g = Graphics.FromImage(picFractal.Image);
            ClearSelection(g);
            g.Dispose();
            g = null;
        }

        /// <summary>
        /// count is -1 for undo and 1 for redo. The history bitmap is cloned because SetImage
        /// disposes the previous background on the next change. Handing over the history's own
        /// bitmap would destroy that history entry.
        /// </summary>
        private void Back(int count)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // A null image leaves the current picture in place, but the controls are still
                // refreshed from the set below.
                Bitmap adjustedImage = Filter.Back(count);
                if (adjustedImage != null)
                    SetImage((Bitmap)adjustedImage.Clone());
                // Copies the set's values into the controls without rendering, because the history
                // image is shown as it is.
                GetFractalParams();
                // Repaints fractalControl after the history step.
                fractalControl.Invalidate();
            }
            catch
            {
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Like Back, but picks the history slot by index through GetHistory instead of stepping.
        /// It is public, so code outside this form can call it.
        /// </summary>
        public void UndoRedo(int index)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                Bitmap adjustedImage = Filter.GetHistory(index);
                if (adjustedImage != null)
                    SetImage((Bitmap)adjustedImage.Clone());
                GetFractalParams();
            	fractalControl.Invalidate();
            }
            catch
            {
            }
            Cursor = Cursors.Default;
        }

        #endregion

        #region Menu and Toolbar events

        private void btnSaveParameters_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void menuSaveParameters_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            OpenParameters(false);
        }

        private void menuOpen_Click(object sender, EventArgs e)
        {
            OpenParameters(false);
        }

        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            ZoomIn();
        }

        /// <summary>
        /// The set changes its own view and a full render shows it. Any exception is dropped,
        /// leaving the old picture.
        /// </summary>
        private void ZoomIn()
        {
            try
            {
                Filter.ZoomIn();
                Draw();
            }
            catch
            {
            }
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            ZoomOut();
        }

        private void ZoomOut()
        {
            try
            {
                Filter.ZoomOut();
                Draw();
            }
            catch
            {
            }
        }

        private void menuMandelbrot_Click(object sender, EventArgs e)
        {
            SetFractalDrawMode(FractalType.Mandelbrot);
        }

        private void menuCubicMandelbrot_Click(object sender, EventArgs e)
        {
            SetFractalDrawMode(FractalType.CubicMandelbrot);
        }

        private void menuQuarticMandelbrot_Click(object sender, EventArgs e)
        {
            SetFractalDrawMode(FractalType.QuarticMandelbrot);
        }

        private void menuJulia_Click(object sender, EventArgs e)
        {
            SetFractalDrawMode(FractalType.Julia);
        }

        private void menuNewton_Click(object sender, EventArgs e)
        {
            SetFractalDrawMode(FractalType.Newton);
        }

        /// <summary>
        /// Choosing the active type again does nothing. Otherwise Draw shows the other type's set
        /// as it was last left.
        /// </summary>
        private void SetFractalDrawMode(FractalType newDrawMode)
        {
            if (fractalType != newDrawMode)
            {
                fractalType = newDrawMode;
                Draw();
            }
        }

        /// <summary>
        /// Draws the fractal progressively, one vertical strip per tick, so the window stays
        /// responsive. The first tick draws 5 columns, and each later tick draws one more, up to
        /// 10. So left goes 5, 11, 18, 26, 35, 45, then rises by 10 per tick until it reaches the
        /// picture width.
        /// </summary>
        private void timerDraw_Tick(object sender, EventArgs e)
        {
            // Read before the try, so the completion code below uses the same set even after a
            // failure.
            FractalSet fractalSet = Filter;
            try
            {
                if (left < picFractal.Width)
                {
                    if (left == 0)
                    {
                        width = 5;
	                    // Starts from a copy of the current picture when it is the same size, so
	                    // the old view stays visible until each strip overwrites it. A size change
	                    // starts from a blank bitmap instead.
	                    if(picFractal.BackgroundImage != null && picFractal.BackgroundImage.Width == picFractal.Width && picFractal.BackgroundImage.Height == picFractal.Height)
	                    {
                        	image = (Bitmap)picFractal.BackgroundImage.Clone();
	                    }
	                    else
	                    {
	                        image = new Bitmap(picFractal.Width, picFractal.Height, PixelFormat.Format32bppArgb);
	                    }
	                    // The first strip is drawn before SetImage, so the bitmap put on screen
	                    // already holds its first columns.
	                    fractalSet.Apply(image, left, Math.Min(image.Width - left, width), false, true);
                        // SetImage disposes the previous background. The clone taken above keeps
                        // the old view visible while the strips cover it.
                        SetImage(image);
                    }
                    else
                    {
                        width = Math.Min(10,width+1);
                        // Math.Min clips the strip at the right edge: with a width of 1000 and
                        // left at 995, only 5 columns are drawn.
                        fractalSet.Apply(image, left, Math.Min(image.Width - left, width), false, true);
                        // Refresh rather than SetImage, because image is already the background
                        // and only its pixels changed.
                        picFractal.Refresh();
                    }
                    // left can pass the picture width on the last strip, and the test below treats
                    // that as complete.
                    left += width;
                }
            }
            catch
            {
                // Any failure resets left to 0. The check below then stops the timer without
                // recording history or adding the file to the recent list.
                left = 0;
            }
            // The timer stops either after a failure (left is 0) or once the last strip reaches
            // the right edge. Only a complete image is pushed into the undo history.
            if (left == 0 || left >= picFractal.Width)
            {
                timerDraw.Enabled = false;
                if (left >= picFractal.Width)
                {
                    fractalSet.UpdateHistory(image);
                    // Opening a file only sets addMru. The entry is written here, after the file's
                    // image has been drawn in full.
                    if (addMru && mostRecentFiles != null)
                    {
                        mostRecentFiles.AddMru(settings, fractalSet.filename, null, false);
                        UpdateMRUMenu();
                    }
                    // fractalControl is repainted only after a complete render.
                    fractalControl.Invalidate();
                }
                // Runs on both outcomes, so the undo and redo buttons match the history.
                UpdateUndoRedo();
                // Back to idle. The next Draw enables the timer again.
                left = 0;
            }
        }

        /// <summary>
        /// The history has slots 0 to 99. Undo needs an entry before the current one. Redo needs a
        /// filled slot after it, and the hisIndex &lt; 99 test keeps hisIndex + 1 inside the array.
        /// </summary>
        private void UpdateUndoRedo()
        {
            FractalSet fractalSet = Filter;
            btnUndo.Enabled = menuUndo.Enabled = fractalSet.hisIndex > 0;
            btnRedo.Enabled = menuRedo.Enabled = fractalSet.hisIndex >= 0 && fractalSet.hisIndex < 99
                && fractalSet.history[fractalSet.hisIndex + 1] != null;
        }

        /// <summary>
        /// Gradient controls, the side strip and the gradient menu items appear only for the two
        /// gradient styles. Each visibility is copied along the chain.
        /// </summary>
        private void UpdateStyle()
        {
            // Read once, so every item below is set from the same value.
            FractalColorMode style = Filter.Style;

            menuPredefinedGradients.Visible = picGradient.Visible = (style == FractalColorMode.Gradient || style == FractalColorMode.Gradient3D);
            menuSeparatorGradient.Visible = menuPredefinedGradients.Visible;
            menuOpenGradient.Visible = menuSeparatorGradient.Visible;
            btnEditGradient.Visible = menuOpenGradient.Visible;
            menuEditGradient.Visible = btnEditGradient.Visible;

            // When Style is one of these four modes, exactly one item is checked. Any other value
            // leaves all four unchecked.
            menuGradient.Checked = (style == FractalColorMode.Gradient);
            menuGradient3D.Checked = (style == FractalColorMode.Gradient3D);
            menuHue.Checked = (style == FractalColorMode.Hue);
            menuHue3D.Checked = (style == FractalColorMode.Hue3D);
        }

        #endregion

        #region Image

        /// <summary>
        /// Renders a separate bitmap at the size and resolution chosen in the dialog, independent
        /// of the window. The result stays in saveImg for saving, copying and printing. Trial mode
        /// stamps the watermark into it.
        /// </summary>
        private void GetSaveImage()
        {
            try
            {
                if (newImageForm == null)
				    newImageForm = new NewImageForm(staticVariables, ShowHelp);
                // The size dialog is created once and reinitialised for each use.
                newImageForm.Init();
                if (newImageForm.ShowDialog() != DialogResult.OK)
                {
                    // Cancelling drops the previous export image, so callers see saveImg as null
                    // and stop.
                    Utility.DisposeImage(ref saveImg);
                    return;
                }
                Utility.DisposeImage(ref saveImg);
                saveImg = new Bitmap(newImageForm.ImageWidth, newImageForm.ImageHeight, PixelFormat.Format32bppArgb);
                // Both axes get the dots per inch from the dialog. printDocument_PrintPage divides
                // by this value to get the printed size.
                saveImg.SetResolution(newImageForm.ImageResolution, newImageForm.ImageResolution);
                // Repaints the window before rendering.
                Refresh();
                Cursor = Cursors.WaitCursor;
                // The whole width in one call rather than in strips, so the window does not update
                // until it ends.
                Filter.Apply(saveImg, 0, saveImg.Width, false, false);
                if (staticVariables.regType == RegistrationType.Trial)
                {
                    Graphics g = Graphics.FromImage(saveImg);
            		if (staticVariables.regType == RegistrationType.Trial)
                    	Watermarker.Draw(g, saveImg.Width, saveImg.Height);
                    g.Dispose();
                    g = null;
                }
            }
            catch
            {
            }
            Cursor = Cursors.Default;
        }

        private void btnSaveImage_Click(object sender, EventArgs e)
        {
            SaveImage(false);
        }

        /// <summary>
        /// Copying to the clipboard uses the same rendered bitmap as saving, watermark included.
        /// </summary>
        private void SaveImage(bool clipBoard)
        {
            // Paints the window before any dialog or render.
            Refresh();
            try
            {
                Cursor = Cursors.WaitCursor;
                
                GetSaveImage();
                // Null means the size dialog was cancelled, or the bitmap was never created.
                if (saveImg == null)
                {
                    Cursor = Cursors.Default;
					return;
                }
				if (clipBoard) 
				{	
                    Clipboard.SetImage(saveImg);
                    return;
				}

                // A name with no dot, or only a leading dot, defaults to PNG. The previous file's
                // extension picks the filter shown first.
                int i = imageFile.LastIndexOf(".");
                string oldType = (i > 0) ? imageFile.Substring(i + 1).ToUpper() : "PNG";
                saveFileDialog.FileName = imageFile;
                saveFileDialog.AddExtension = true;
                // The filter list and the starting index both come from the shared helper, given
                // the extension in upper case.
                saveFileDialog.Filter = MyFilter.SaveDialogFilterSimple();
                saveFileDialog.FilterIndex = MyFilter.SaveDialogFilterIndexSimple(oldType);

                Cursor = Cursors.Default;
                if (saveFileDialog.ShowDialog() == DialogResult.Cancel)
                    return;

                if (saveFileDialog.FileName == "")
                    return;
                Refresh();
                imageFile = saveFileDialog.FileName;
                i = imageFile.LastIndexOf(".");
                // The type comes from the chosen file name, not from the filter selected, so
                // typing a name ending in .jpg picks JPG whatever filter is shown.
                oldType = (i > 0) ? imageFile.Substring(i + 1).ToUpper() : "PNG";
                string type = oldType.ToUpper();

                // Only JPG and GIF ask for extra options. Cancelling that dialog cancels the save,
                // and the chosen values are kept for the next save.
                if (type == "JPG")
                {
                    Refresh();
                    if (!MyImage.JPGQuality(this, ref jpgForm, staticVariables, saveImg, ref quality))
                        return;
                }
                else if (type == "GIF")
                {
                    Refresh();
                    if (!MyImage.GIFQuality(this, ref gifForm, staticVariables, saveImg, ref threshold, ref dithering))
                        return;
                }
                Refresh();
                Cursor = Cursors.WaitCursor;

                // Every option is passed. For types other than JPG and GIF no option dialog ran,
                // and the stored values go along unchanged.
                MyImage.Save(staticVariables, saveImg, imageFile, type, quality, threshold, dithering);
            }
            catch (Exception ex)
            {
                // Reported together with the target file name.
                MyMsgBox.ErrorBoxSave(this, ex, imageFile, staticVariables);
            }
            Cursor = Cursors.Default;
        }

        #endregion

        #region Other Functions

        /// <summary>
        /// Gradient styles get fresh random gradient values, forced to continuous at angle 0. Hue
        /// styles get the hue of a random colour, 0 to 360 degrees. Both only recolour, using the
        /// existing index map where it fits.
        /// </summary>
        private void RandomizeColors()
        {
            FractalColorMode style = Filter.Style;

            Random r;
            if (picFractal.BackgroundImage == null)
            {
                r = new Random();
            }
            else
            {
                // Seeded from the current picture's hash code when one exists, otherwise from the
                // clock.
                r = new Random(picFractal.BackgroundImage.GetHashCode());
            }

            if (style == FractalColorMode.Gradient || style == FractalColorMode.Gradient3D)
            {
                Filter.linearGradient.RandomValues();
                Filter.linearGradient.GradientType = GradientType.Continuous;
                Filter.linearGradient.Angle = 0;
                // The colour map must be rebuilt before drawing, or the recolour still uses the
                // old colours.
                Filter.CreateColorMap();
                // true, true: the controls are refreshed, and the picture is recoloured from the
                // map if it still fits the picture.
                Draw(true, true);
            }
            else if (style == FractalColorMode.Hue || style == FractalColorMode.Hue3D)
            {
                // GetHue returns 0 to 360 degrees, so H covers the full colour wheel.
                Filter.H = Color.FromArgb(r.Next(256), r.Next(256), r.Next(256)).GetHue();
                Draw(true, true);
            }
        }

        #endregion

        #region Menu Events

        private void menuOrder_Click(object sender, EventArgs e)
        {
            RenleZa.Utility.Order(staticVariables.language);
        }

        private void menuRegister_Click(object sender, EventArgs e)
        {
            Register();
        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            try
            {
                formAbout = new FormAbout(staticVariables);
                formAbout.Loading="";
                // Modal, then disposed at once, so a new instance is built for every showing.
                formAbout.ShowDialog();
                formAbout.Dispose();
                formAbout = null;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBox(this, ex, staticVariables);
            }
        }

        private void menuRefresh_Click(object sender, EventArgs e)
        {
            RefreshFractal();
        }

        private void menuSaveImage_Click(object sender, EventArgs e)
        {
            SaveImage(false);
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosing, which saves the settings.
            Close();
        }

        private void menuUndo_Click(object sender, EventArgs e)
        {
            Back(-1);
        }

        private void btnUndo_Click(object sender, EventArgs e)
        {
            Back(-1);
        }

        private void menuRedo_Click(object sender, EventArgs e)
        {
            Back(1);
        }

        private void btnRedo_Click(object sender, EventArgs e)
        {
            Back(1);
        }

        private void menuCopy_Click(object sender, EventArgs e)
        {
            // true puts the export image on the clipboard instead of writing a file.
            SaveImage(true);
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            SaveImage(true);
        }


        private void menuReset_Click(object sender, EventArgs e)
        {
            // Filter.Init resets only the active set. The other types keep their state.
            Filter.Init();
            Draw();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            Filter.Init();
            Draw();
        }

        private void menuZoomIn_Click(object sender, EventArgs e)
        {
            ZoomIn();
        }

        private void menuZoomOut_Click(object sender, EventArgs e)
        {
            ZoomOut();
        }

        private void menuGradient_Click(object sender, EventArgs e)
        {
            SetStyle(FractalColorMode.Gradient);

        }

        private void menuGradient3D_Click(object sender, EventArgs e)
        {
            SetStyle(FractalColorMode.Gradient3D);
        }

        private void menuHue_Click(object sender, EventArgs e)
        {
            SetStyle(FractalColorMode.Hue);
        }

        private void menuHue3D_Click(object sender, EventArgs e)
        {
            SetStyle(FractalColorMode.Hue3D);
        }

        /// <summary>
        /// Changing the style only recolours, and nothing is done when the style is unchanged.
        /// </summary>
        private void SetStyle(FractalColorMode style)
        {
            if (Filter.Style != style)
            {
                Filter.Style = style;
                Draw(true,true);
            }
        }

        private void menuRandomColors_Click(object sender, EventArgs e)
        {
            RandomizeColors();
        }

        #endregion

        #region Load and Exit

        private void FormMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Runs on every close, including a hosted form closed through OK or Cancel.
            SaveSettings();
        }

        /// <summary>
        /// Stores the current type and every set, not just the active one, so each type reopens
        /// where it was left. CreateSettings receives the active type's name for every set.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                // The type is stored first, so it is kept even if a set fails to serialize.
                settings.SetInt32("Fractal Type", (int)fractalType);
                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(FractalSettings));
                string name = FractalSet.GetName(fractalType);
                SaveXML(serializer, mandelbrot, name, "Mandelbrot");
                SaveXML(serializer, cubicMandelbrot, name, "CubicMandelbrot");
                SaveXML(serializer, quarticMandelbrot, name, "QuarticMandelbrot");
                SaveXML(serializer, julia, name, "Julia");
                SaveXML(serializer, newton, name, "Newton");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores one set's XML as a string under its own key. The stream is rewound before
        /// reading, otherwise ReadToEnd starts at the end and returns an empty string.
        /// </summary>
        private void SaveXML(XmlSerializer serializer, FractalSet fractalSet, string name, string key)
        {
            try
            {
                MemoryStream writer = new MemoryStream();
                // CreateSettings builds the data for one set, and Serialize writes it as XML into
                // the memory stream.
                serializer.Serialize(writer, fractalSet.CreateSettings(name));
                writer.Position = 0;
                StreamReader sr = new StreamReader(writer);
                string text = sr.ReadToEnd();
                // Each set has its own key, the same one OpenXML reads at startup.
                settings.SetString(key, text);
                // Closing the reader also closes the memory stream beneath it, so the Dispose
                // calls after it have nothing left to release.
                sr.Close();
                sr.Dispose();
                writer.Dispose();
            }
            catch
            {
            }
        }

        #endregion

        #region Register and Enter Key

        private void menuEnterKey_Click(object sender, System.EventArgs e)
		{
			Register();
		}

		private void btnEnterKey_Click(object sender, System.EventArgs e)
		{
			Register();
		}

		/// <summary>
		/// If the language is changed inside the sign-up dialog, it is applied here. After a
		/// successful registration the fractal is redrawn, which clears the overlay without the
		/// trial watermark.
		/// </summary>
		private void Register()
		{
			try {
            	// A new dialog on every call. staticVariables.regType and the dialog's language
            	// are read again afterwards, so a change made in the dialog takes effect at once.
            	RenleZa.FormSignUp f = new RenleZa.FormSignUp(staticVariables);
				f.ShowDialog();
				if (f.language != staticVariables.language) {
					// f.language is an index, and LP.GetLanguageType turns it into the
					// LanguageType that Language expects.
					Language(LP.GetLanguageType(f.language), false);
				}
				if (staticVariables.regType != RegistrationType.Trial) {
					RefreshFractal();
				}
				f.Dispose();
				f = null;
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex, staticVariables);
			}
		}

		/// <summary>
		/// In trial mode the registration name is cleared and the sign-up dialog opens as soon as
		/// the window first appears.
		/// </summary>
		private void FormMain_Shown(object sender, System.EventArgs e)
		{
			// Focus goes to the picture, so the text boxes do not take keyboard input when the
			// window opens.
			picFractal.Focus();
		     if (staticVariables.regType == RegistrationType.Trial) {
                staticVariables.regName = "";
		        Register();
            }
		}

        #endregion

        #region Print

        private void menuPageSetup_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Page setup edits printDocument's settings, which printing and the preview share.
                pageSetupDialog.Document = printDocument;
                pageSetupDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBox(this, ex, LanguageItem.RanIntoTroubleWhile, staticVariables);
            }
        }

        private void menuPrintPreview_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Preview and print both render a new export image through the size dialog first.
                GetSaveImage();
                if (saveImg == null)
                    return;
                printPreviewDialog.Icon = RenleZa.Settings.ICON_PRINT_PREVIEW;
                printPreviewDialog.Document = printDocument;
                // The preview window opens at 800 by 600 in the top-left corner of the screen.
                printPreviewDialog.SetBounds(0,0,800,600);
                printPreviewDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBox(this, ex, LanguageItem.RanIntoTroubleWhile, staticVariables);
            }
        }

        private void menuPrint_Click(object sender, EventArgs e)
        {
            Print();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            Print();
        }

        private void Print()
        {
            try
            {
                GetSaveImage();
                if (saveImg == null)
                    return;
                printDialog.Document = printDocument;
                printDialog.UseEXDialog = true;
                DialogResult result = printDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // Print raises PrintPage, which draws saveImg.
                    printDocument.Print();
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBox(this, ex, (StaticVariables)null);
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Prints one page. The image size is converted to hundredths of an inch, the unit of
        /// MarginBounds: 3000 pixels at 300 dpi gives 1000, which is 10 inches.
        /// </summary>
        private void printDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Always a single page.
            e.HasMorePages = false;
            try
            {
                System.Drawing.Graphics newGraph = e.Graphics;
                System.Drawing.Rectangle marginRect = e.MarginBounds;
                float width = ((float)saveImg.Width / (float)saveImg.HorizontalResolution) * 100;
                float height = ((float)saveImg.Height / (float)saveImg.VerticalResolution) * 100;
                // Only shrinks, never enlarges, and keeps the aspect ratio. A 1000 by 500 image in
                // a 650 by 900 margin scales by 0.65 to 650 by 325.
                if (width > marginRect.Width || height > marginRect.Height)
                {
                    float ratioP = Math.Min((float)marginRect.Width / width, (float)marginRect.Height / height);
                    width = ratioP * width;
                    height = ratioP * height;
                }
                // Placed at the top-left corner of the margins, not centred.
                System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(marginRect.Left, marginRect.Top, (int)width, (int)height);
                newGraph.DrawImage(saveImg, destRect);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBox(this, ex, (StaticVariables)null);
            }
        }

        #endregion

        #region Recent Files

        private void menuMRU0_Click(object sender, EventArgs e)
        {
            // Menu positions 0 to 9 are turned into list entries by OpenRecentFile, newest first.
            OpenRecentFile(0);
        }

        private void menuMRU1_Click(object sender, EventArgs e)
        {
            OpenRecentFile(1);
        }

        private void menuMRU2_Click(object sender, EventArgs e)
        {
            OpenRecentFile(2);
        }

        private void menuMRU3_Click(object sender, EventArgs e)
        {
            OpenRecentFile(3);
        }

        private void menuMRU4_Click(object sender, EventArgs e)
        {
            OpenRecentFile(4);
        }

        private void menuMRU5_Click(object sender, EventArgs e)
        {
            OpenRecentFile(5);
        }

        private void menuMRU6_Click(object sender, EventArgs e)
        {
            OpenRecentFile(6);
        }

        private void menuMRU7_Click(object sender, EventArgs e)
        {
            OpenRecentFile(7);
        }

        private void menuMRU8_Click(object sender, EventArgs e)
        {
            OpenRecentFile(8);
        }

        private void menuMRU9_Click(object sender, EventArgs e)
        {
            OpenRecentFile(9);
        }

        private void menuClearList_Click(object sender, EventArgs e)
        {
          	if (mostRecentFiles == null)
            	return;
            // Only a Yes answer clears the stored list.
            if (RenleZa.MyMsgBox.AskYesNo(this, RenleZa.LP.Text(staticVariables.language, LanguageItem.AreYouSureYouWant), staticVariables) == DialogResult.Yes)
            {
                mostRecentFiles.ClearMru(FormMain.settings);
                UpdateMRUMenu();
            }
        }

        /// <summary>
        /// The recent list is kept oldest first, while menu item 0 shows the newest. With Count 4,
        /// index 0 opens entry 3 and index 3 opens entry 0.
        /// </summary>
        private void OpenRecentFile(int index)
        {
            try
            {
                Refresh();
                Cursor = Cursors.WaitCursor;
	            if (mostRecentFiles == null)
    	            return;
        	    // Count - 1 - index turns the newest-first menu position into the list's index.
        	    string fileName = mostRecentFiles.GetFileList()[mostRecentFiles.Count - 1 - index].FileName;
            	try
            	{
                	OpenParameters(fileName, false);
            	}
            	catch (Exception ex)
            	{
                	MyMsgBox.ErrorBoxOpen(this, ex, fileName, staticVariables);
                	// A file that fails to open is taken off the recent list.
                	if (mostRecentFiles != null)
                    	mostRecentFiles.RemoveMru(settings, fileName);
                	UpdateMRUMenu();
            	}
            }
            catch
            {
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Loads the list on first use. The Clear List item and its separator are hidden while the
        /// list is empty.
        /// </summary>
        private void UpdateMRUMenu()
        {
        	try
        	{
            if (mostRecentFiles == null)
                MostRecentFiles.LoadMruList(ref mostRecentFiles, settings);

            menuClearList.Visible = menuClearListSeperator.Visible = mostRecentFiles.Count > 0;
            mostRecentFiles.UpdateMRUMenuItem(menuMRU0, 0);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU1, 1);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU2, 2);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU3, 3);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU4, 4);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU5, 5);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU6, 6);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU7, 7);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU8, 8);
            mostRecentFiles.UpdateMRUMenuItem(menuMRU9, 9);
        	}
        	catch(Exception ex)
        	{
                MyMsgBox.ErrorBoxDev(this, ex, staticVariables);
        	}
        }

        #endregion

        #region Gradient

        private void picGradient_Click(object sender, EventArgs e)
        {
            EditGradient();
        }

        private void menuEditGradient_Click(object sender, EventArgs e)
        {
            EditGradient();
        }

        private void btnEditGradient_Click(object sender, EventArgs e)
        {
            EditGradient();
        }

        /// <summary>
        /// Edits a clone, so cancelling leaves the current gradient untouched. On OK the clone
        /// replaces it and the colour map is rebuilt before recolouring. The dialog and its 1024 by
        /// 768 preview background are created once and reused.
        /// </summary>
        private void EditGradient()
        {
            try
            {
                Refresh();
                Cursor = Cursors.WaitCursor;

                if (linearGradientForm == null)
                    linearGradientForm = new LinearGradientForm();
                // Init runs before every showing, giving the dialog the shared variables and the
                // help callback.
                linearGradientForm.Init(staticVariables, ShowHelp);

                MCGradient gradientClone = (MCGradient)Filter.linearGradient.Clone();
                // previewSingle is set on the clone only, so the set's own gradient keeps its
                // flag.
                gradientClone.info.previewSingle = true;

                linearGradientForm.Filter = gradientClone;
                if (linearGradientImg == null)
                    linearGradientImg = MyImage.NewImage(1024,768, Color.White, 180, 180);
                linearGradientForm.Image = linearGradientImg;
                if (linearGradientForm.ShowDialog() == DialogResult.OK)
                {
                    Cursor = Cursors.Default;
                    // The set takes the edited clone itself. The next edit clones it again.
                    Filter.linearGradient = gradientClone;
                   	Filter.CreateColorMap();
                    Draw(true,true);
                }
            }
            catch
            {
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Width and height are passed swapped and the bitmap is rotated 90 degrees, so a
        /// horizontal gradient fills the vertical strip. For a 20 by 549 box it is drawn at 549 by
        /// 20 and ends up 20 by 549.
        /// </summary>
        private void UpdateGradientImage()
        {
            try
            {
                Bitmap bm = MyImage.NewImage(picGradient.Height,picGradient.Width,180, 180);
                Graphics g = Graphics.FromImage(bm);

                // The gradient paints across the whole bitmap, which still has its swapped size
                // here.
                Filter.linearGradient.Draw(g, new RectangleF(0, 0, bm.Width, bm.Height));
                g.Dispose();
                g = null;

                
                bm.RotateFlip(RotateFlipType.Rotate90FlipNone);

                // The old strip image is disposed only after the new one is shown.
                Image temp = picGradient.Image;
                picGradient.Image = bm;
                if (temp != null)
                {
                    temp.Dispose();
                    temp = null;
                }
            }
            catch
            {
            }
        }

        private void menuOpenGradient_Click(object sender, EventArgs e)
        {
            OpenParameters(true);
        }

        private void menuGradients_Click(object sender, EventArgs e)
        {
            try
            {
                // Tag was set to the item's index in Init, which picks the matching gradients
                // string. ReadGradient parses it into the active set.
                Filter.ReadGradient(gradients[(int)((ToolStripMenuItem)sender).Tag]);
            	// Recolours only and keeps the current view.
            	Draw(true,true);
            }
            catch(Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex, staticVariables);
            }
        }
    
        #endregion

        private void btnRandomColors_Click(object sender, EventArgs e)
        {
            RandomizeColors();
        }

        private void cmbIterations_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new iteration count needs every pixel computed again, so this reads all controls
            // back and starts a full render.
            RefreshFractal();
        }

        #region Help

  		private void menuHelpHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Static so that dialogs can take it as a help callback. The help file is chosen by the
        /// language index.
        /// </summary>
        public static void ShowHelp(EffectType effectType = EffectType.None)
        {
            // The file name is "help", the language index and ".htm", under the Fractals\Help
            // folder of the startup path; language 2 gives help2.htm. StartProcess opens it.
            Utility.StartProcess(Application.StartupPath + "\\Fractals\\Help\\help" + staticVariables.language.ToString() + ".htm");
        }

        #endregion

        #region Favorites

        /// <summary>
        /// Orders favourites by their stored name with string.CompareTo, which is
        /// culture-sensitive.
        /// </summary>
        private static int CompareTo(Favorite x, Favorite y)
        {
            return x.settings.Name.CompareTo(y.settings.Name);
        }

        private string FavoritesPath
        {
            // Favourites folder under the startup path. AddToFavorites creates it on first save.
            get { return Path.Combine(Application.StartupPath, "Fractals", "Favorites"); }
        }

        /// <summary>
        /// Combo index 0 is a blank entry, so favourite i sits at combo index i + 1. Files whose
        /// settings cannot be read are skipped, and the rest are sorted by their stored name.
        /// </summary>
        private void LoadFavorites() 
        {
            try
            {
                cmbFavorites.Items.Clear();
                cmbFavorites.Items.Add("");
                string path = FavoritesPath;
                // No folder means no favourites, so only the blank entry is listed.
                if (!Directory.Exists(path))
                {
                    cmbFavorites.SelectedIndex = 0;
                    return;
                }
            
                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] rgFiles = di.GetFiles("*.fractal");
                di = null;
                // Cleared only when the folder exists, so with the folder missing the list keeps
                // its old entries while the combo shows only the blank one.
                favorites.Clear();
                for (int i = 0; i < rgFiles.Length; i++)
                {
                    // Each file is read in full here, so the combo can list names and a choice can
                    // load without opening the file again.
                    FractalSettings fs = FractalSet.GetSettings(rgFiles[i].FullName);
                	if (fs != null)
					{
						favorites.Add(new Favorite(fs, rgFiles[i].FullName));
					}
                }
                favorites.Sort(CompareTo);
                for (int i = 0; i < favorites.Count; i++)
                {
                    cmbFavorites.Items.Add(favorites[i].settings.Name);
                }
                // Selecting index 0 raises the change handler, which loads nothing for the blank
                // entry.
                cmbFavorites.SelectedIndex = 0;
            }
			catch
			{               
			}
        }

        /// <summary>
        /// Index 0, the blank entry, loads nothing. A favourite's Type follows the same -1 rule as
        /// opening a file, and it is read with mode 1.
        /// </summary>
        private void cmbFavorites_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while Init fills the controls.
            if (updating)
                return;
            picFractal.Focus();
            Refresh();
            // Minus one skips the blank entry: combo item 3 is favorites[2].
            int index = cmbFavorites.SelectedIndex - 1;
            if (index >= 0)
            {
                FractalSettings fractalSettings = favorites[index].settings;
                if (fractalSettings == null)
                    return;
                if (fractalSettings.Type == -1)
                {
                    if (fractalSettings.RealC != 0 || fractalSettings.ImgC != 0)
                    {
                        fractalType = FractalType.Julia;
                    }
                    else
                    {
                        fractalType = FractalType.Mandelbrot;
                    }
                }
                else
                {
                	fractalType = (FractalType)fractalSettings.Type;
                }
                // fractalType is set before Filter is read, so the settings go into the
                // favourite's own type.
                Filter.ReadSettings(fractalSettings, 1);
                // Unlike OpenParameters, filename is not changed, so the title keeps the last
                // file's name.
                Draw();
            }
        }

        private void btnAddToFavorites_Click(object sender, EventArgs e)
        {
            AddToFavorites();
        }

        private void menuAddToFavorites_Click(object sender, EventArgs e)
        {
            AddToFavorites();
        }

        private void AddToFavorites()
        {
            try
            {
                if (!Directory.Exists(FavoritesPath))
                {
                    Directory.CreateDirectory(FavoritesPath);
                }
                if (fractalNameForm == null)
                    fractalNameForm = new FractalNameForm();
                fractalNameForm.Init(staticVariables.language);
                // The type's int value indexes favoritesNames, which has five entries.
                int index = (int)fractalType;
                // Offers the fractal's type name the first time, then the name last used for that
                // type.
                if (favoritesNames[index] == "")
                    favoritesNames[index] = FractalSet.GetName(fractalType);
                fractalNameForm.FractalName = favoritesNames[index];
                if (fractalNameForm.ShowDialog() == DialogResult.OK)
                {
                    favoritesNames[index] = fractalNameForm.FractalName;
                    // A new GUID file name means favourites with the same name never overwrite
                    // each other.
                    string path = Path.Combine(FavoritesPath, Guid.NewGuid().ToString() + ".fractal");
                    // The chosen name is stored inside the file, and the combo later shows that
                    // stored name, not the file name.
                    Filter.SaveSettings(path, favoritesNames[index]);
                    // Reloading reads every file again, so the new favourite appears in name
                    // order.
                    LoadFavorites();
                }
            }
            catch
            {
            }
        }

        private void btnOrganizeFavorites_Click(object sender, EventArgs e)
        {
            OrganizeFavorites();
        }

        private void menuOrganizeFavorites_Click(object sender, EventArgs e)
        {
            OrganizeFavorites();
        }

        /// <summary>
        /// Deletes by name. When several favourites share a name, each checked entry deletes the
        /// first file found with that name. The list is reloaded only if a file was deleted.
        /// </summary>
        private void OrganizeFavorites()
        {
            try
            {
                if (organizeFavoritesForm == null)
                    organizeFavoritesForm = new OrganizeFavoritesForm();
                // Init sets the dialog's language before the list is refilled.
                organizeFavoritesForm.Init(staticVariables.language);
                organizeFavoritesForm.listFavorites.Items.Clear();
                for (int i = 0; i < favorites.Count; i++)
                {
                    // Only names are listed, in favorites order, so checked items are matched back
                    // to files by name.
                    organizeFavoritesForm.listFavorites.Items.Add(favorites[i].settings.Name);
                }
                if (organizeFavoritesForm.ShowDialog() == DialogResult.OK)
                {
                    bool b = false;
                    for (int i = 0; i < organizeFavoritesForm.listFavorites.CheckedItems.Count; i++)
                    {
                        for (int j = 0; j < favorites.Count; j++)
                        {
                            if (organizeFavoritesForm.listFavorites.CheckedItems[i].ToString() == favorites[j].settings.Name)
                            {
                                System.IO.File.Delete(favorites[j].path);
                                b = true;
                                break;
                            }
                        }
                    }
                    if (b)
                        LoadFavorites();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Language

        private void menuEnglish_Click(object sender, EventArgs e)
        {
            Language(LanguageType.English, true);
        }

        private void menuFrench_Click(object sender, EventArgs e)
        {
            Language(LanguageType.French, true);
        }

        private void menuGerman_Click(object sender, EventArgs e)
        {
            Language(LanguageType.German, true);
        }

        private void menuSpanish_Click(object sender, EventArgs e)
        {
            Language(LanguageType.Spanish, true);
        }

        private void menuItalian_Click(object sender, EventArgs e)
        {
            Language(LanguageType.Italian, true);
        }

        private void menuPortuguese_Click(object sender, EventArgs e)
        {
            Language(LanguageType.Portuguese, true);
        }

        private void menuRussian_Click(object sender, EventArgs e)
        {
            Language(LanguageType.Russian, true);
        }

        private void menuDutch_Click(object sender, EventArgs e)
        {
            Language(LanguageType.Dutch, true);
        }

        private void menuPolish_Click(object sender, EventArgs e)
        {
            Language(LanguageType.Polish, true);
        }

        /// <summary>
        /// firstTime forces the labels to be reapplied even when the language is unchanged, as
        /// needed at startup. The new language is stored in settings before the labels are rebuilt.
        /// </summary>
        private void Language(LanguageType lang, bool firstTime)
        {
            try
            {
                // The current value is compared, so choosing the checked language again does
                // nothing.
                if (staticVariables.languageType == lang && !firstTime)
                    return;
                staticVariables.languageType = lang;

                // One check mark per language item; every other item is cleared.
                menuEnglish.Checked = (staticVariables.languageType == LanguageType.English);
	            menuDutch.Checked = (staticVariables.languageType == LanguageType.Dutch);
    	        menuGerman.Checked = (staticVariables.languageType == LanguageType.German);
        	    menuFrench.Checked = (staticVariables.languageType == LanguageType.French);
            	menuSpanish.Checked = (staticVariables.languageType == LanguageType.Spanish);
            	menuPortuguese.Checked = (staticVariables.languageType == LanguageType.Portuguese);
            	menuItalian.Checked = (staticVariables.languageType == LanguageType.Italian);
            	menuRussian.Checked = (staticVariables.languageType == LanguageType.Russian);
            	menuPolish.Checked = (staticVariables.languageType == LanguageType.Polish);

            	Refresh();
                Cursor = Cursors.WaitCursor;
                settings.SetInt32("Language",staticVariables.language);
                   
                // All texts below come from one LP built for the current language index.
                LP lp = new LP(staticVariables.language);

                menuFile.Text = lp.MenuName(EffectType.File);
                menuOpen.Text = lp.Name(EffectType.Open);
                menuSaveParameters.Text = lp.MenuName(EffectType.SaveParameters);
                menuSaveImage.Text = lp.MenuName(EffectType.SaveImage);
                menuPageSetup.Text = lp.MenuName(EffectType.PageSetup);
                menuPrint.Text = lp.MenuName(EffectType.Print);
                menuPrintPreview.Text = lp.MenuName(EffectType.PrintPreview);
                menuRecentFiles.Text = lp.MenuName(EffectType.RecentFiles);
                menuClearList.Text = lp.MenuName(EffectType.ClearList);
                menuExit.Text = lp.MenuName(EffectType.Exit);
                btnOpen.ToolTipText = lp.Name(EffectType.Open);
                btnSaveParameters.ToolTipText = lp.Name(EffectType.Save);
                btnSaveImage.ToolTipText = lp.Name(EffectType.SaveImage);
                btnPrint.ToolTipText = lp.Name(EffectType.Print);

                menuEdit.Text = lp.MenuName(EffectType.Edit);
                menuUndo.Text = lp.MenuName(EffectType.Undo);
                menuRedo.Text = lp.MenuName(EffectType.Redo);
                menuCopy.Text = lp.MenuName(EffectType.Copy);
                menuReset.Text = lp.MenuName(EffectType.Reset);
                btnUndo.ToolTipText = lp.Name(EffectType.Undo);
                btnRedo.ToolTipText = lp.Name(EffectType.Redo);
                btnCopy.ToolTipText = lp.Name(EffectType.Copy);
                btnReset.ToolTipText = lp.Name(EffectType.Reset);

                menuView.Text = lp.MenuName(EffectType.View);
                menuZoomIn.Text = lp.MenuName(EffectType.ZoomIn);
                menuZoomOut.Text = lp.MenuName(EffectType.ZoomOut);
                menuRefresh.Text = lp.MenuName(EffectType.Refresh);
                btnZoomIn.ToolTipText = lp.Name(EffectType.ZoomIn);
                btnZoomOut.ToolTipText = lp.Name(EffectType.ZoomOut);

                menuOptions.Text = lp.MenuName(EffectType.Options);
                menuColors.Text = lp.MenuName(EffectType.Colors);
                menuGradient.Text = lp.MenuName(EffectType.Gradient);
                // The 3D items reuse the base name with a " 3D" suffix.
                menuGradient3D.Text = lp.MenuName(EffectType.Gradient) + " 3D";
                menuHue.Text = lp.MenuName(EffectType.Hue);
                menuHue3D.Text = lp.MenuName(EffectType.Hue) + " 3D";
                menuRandomColors.Text = lp.MenuName(EffectType.RandomizeColors);
                menuPredefinedGradients.Text = lp.MenuName(EffectType.Gradients);
                menuEditGradient.Text = lp.MenuName(EffectType.EditGradient);
                menuOpenGradient.Text = lp.MenuName(EffectType.OpenGradient);
                menuAddToFavorites.Text = lp.MenuName(EffectType.AddToFavorites);
                menuOrganizeFavorites.Text = lp.MenuName(EffectType.OrganizeFavorites);

                btnRandomColors.ToolTipText = lp.MenuName(EffectType.RandomizeColors);
                btnEditGradient.ToolTipText = lp.MenuName(EffectType.EditGradient);
                btnAddToFavorites.ToolTipText = lp.MenuName(EffectType.AddToFavorites);
                btnOrganizeFavorites.ToolTipText = lp.MenuName(EffectType.OrganizeFavorites);

                try
                {
                    // Relabels the predefined gradient items by position, so the dropdown order
                    // must match gradientNames.
                    for(int i = 0; i < menuPredefinedGradients.DropDownItems.Count; i++)
                    {
                        ToolStripMenuItem menu = (ToolStripMenuItem)menuPredefinedGradients.DropDownItems[i];
                        menu.Text = lp.Text(gradientNames[i]);
                    }
                }
                catch(Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(this, ex, staticVariables);
                }

                menuHelp.Text = lp.MenuName(EffectType.Help);
                menuHelpHelp.Text = lp.MenuName(EffectType.Help);
                menuLanguage.Text = lp.MenuName(EffectType.Language);
                menuEnglish.Text = lp.MenuName(EffectType.English);
                menuGerman.Text = lp.MenuName(EffectType.German);
                menuFrench.Text = lp.MenuName(EffectType.French);
                menuSpanish.Text = lp.MenuName(EffectType.Spanish);
                menuItalian.Text = lp.MenuName(EffectType.Italian);
                menuPortuguese.Text = lp.MenuName(EffectType.Portuguese);
                menuDutch.Text = lp.MenuName(EffectType.Dutch);
                menuOrder.Text = lp.MenuName(EffectType.Order);
                menuEnterKey.Text = lp.MenuName(EffectType.EnterKey);
                menuAbout.Text = lp.MenuName(EffectType.About);
				btnHelp.ToolTipText = lp.Name( EffectType.Help );

                groupBoxDisplayCenter.Text = lp.Text(LanguageItem.DisplayCenter);
                groupBoxParameters.Text = lp.Text(LanguageItem.Parameters);
                groupBoxJulia.Text = lp.Text(LanguageItem.CForJuliaSet);
                groupBoxNewton.Text = lp.Text(LanguageItem.AForNewtonSet);
                lblIterations.Text = lp.Text(LanguageItem.Iterations);
                lblScale.Text = lp.Text(LanguageItem.Scale);
                lblPresets.Text = lp.Text(LanguageItem.PresetValues);
                // btnOK keeps its designer text.
                btnCancel.Text = lp.Text(LanguageItem.Cancel);

				// Fractal type names come from FractalSet.GetName, not from the language tables.
				menuMandelbrot.Text = FractalSet.GetName(FractalType.Mandelbrot);
				menuCubicMandelbrot.Text = FractalSet.GetName(FractalType.CubicMandelbrot);
				menuQuarticMandelbrot.Text = FractalSet.GetName(FractalType.QuarticMandelbrot);
				menuJulia.Text = FractalSet.GetName(FractalType.Julia);
				menuNewton.Text = FractalSet.GetName(FractalType.Newton);
			}
            catch (Exception ex)
            {
                MyMsgBox.ErrorBox(this, ex, staticVariables);
            }
            // Reset after success and failure alike, since the catch above does not return.
            Cursor = Cursors.Default;
        }
        #endregion

        /// <summary>
        /// Releases the designer container, if any, before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponents

        /// <summary>
        /// Builds the controls. Init calls it after reading language and registration, then
        /// overrides Size and moves groupBoxNewton.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBoxNewton = new System.Windows.Forms.GroupBox();
            this.cmbA = new System.Windows.Forms.ComboBox();
            this.lblA = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBoxParameters = new System.Windows.Forms.GroupBox();
            this.cmbIterations = new System.Windows.Forms.ComboBox();
            this.lblIterations = new System.Windows.Forms.Label();
            this.scaleTextBox = new System.Windows.Forms.TextBox();
            this.lblScale = new System.Windows.Forms.Label();
            this.groupBoxJulia = new System.Windows.Forms.GroupBox();
            this.lblPresets = new System.Windows.Forms.Label();
            this.cmbPresets = new System.Windows.Forms.ComboBox();
            this.lblCY = new System.Windows.Forms.Label();
            this.lblCX = new System.Windows.Forms.Label();
            this.imaginaryCTextBox = new System.Windows.Forms.TextBox();
            this.realCTextBox = new System.Windows.Forms.TextBox();
            this.groupBoxDisplayCenter = new System.Windows.Forms.GroupBox();
            this.lblY = new System.Windows.Forms.Label();
            this.lblX = new System.Windows.Forms.Label();
            this.txtImaginary = new System.Windows.Forms.TextBox();
            this.txtReal = new System.Windows.Forms.TextBox();
            this.picFractal = new System.Windows.Forms.PictureBox();
            this.timerDraw = new System.Windows.Forms.Timer();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSaveParameters = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSaveImage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuPageSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuRecentFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU0 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU2 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU3 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU4 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU5 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU6 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU7 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU8 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMRU9 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuClearListSeperator = new System.Windows.Forms.ToolStripSeparator();
            this.menuClearList = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.menuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.menuReset = new System.Windows.Forms.ToolStripMenuItem();
            this.menuView = new System.Windows.Forms.ToolStripMenuItem();
            this.menuZoomIn = new System.Windows.Forms.ToolStripMenuItem();
            this.menuZoomOut = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuColors = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGradient = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGradient3D = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.menuHue = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHue3D = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRandomColors = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparatorGradient = new System.Windows.Forms.ToolStripSeparator();
            this.menuPredefinedGradients = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditGradient = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOpenGradient = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAddToFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOrganizeFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelpHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuLanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEnglish = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFrench = new System.Windows.Forms.ToolStripMenuItem();
            this.menuGerman = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSpanish = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItalian = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPortuguese = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDutch = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRussian = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPolish = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.menuOrder = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEnterKey = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.menuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
            this.picGradient = new System.Windows.Forms.PictureBox();
            this.btnOpen = new System.Windows.Forms.ToolStripButton();
            this.btnSaveParameters = new System.Windows.Forms.ToolStripButton();
            this.btnSaveImage = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUndo = new System.Windows.Forms.ToolStripButton();
            this.btnRedo = new System.Windows.Forms.ToolStripButton();
            this.btnReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnZoomIn = new System.Windows.Forms.ToolStripButton();
            this.btnZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnEditGradient = new System.Windows.Forms.ToolStripButton();
            this.btnRandomColors = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddToFavorites = new System.Windows.Forms.ToolStripButton();
            this.btnOrganizeFavorites = new System.Windows.Forms.ToolStripButton();
            this.cmbFavorites = new System.Windows.Forms.ToolStripComboBox();
            this.btnType = new System.Windows.Forms.ToolStripDropDownButton();
            this.menuMandelbrot = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCubicMandelbrot = new System.Windows.Forms.ToolStripMenuItem();
            this.menuQuarticMandelbrot = new System.Windows.Forms.ToolStripMenuItem();
            this.menuJulia = new System.Windows.Forms.ToolStripMenuItem();
            this.menuNewton = new System.Windows.Forms.ToolStripMenuItem();
            this.btnHelp = new System.Windows.Forms.ToolStripButton();
            this.toolStripMain = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCopy = new System.Windows.Forms.ToolStripButton();
            this.fractalControl = new FractalLibrary.FractalControl();
            this.panel1.SuspendLayout();
            this.groupBoxNewton.SuspendLayout();
            this.groupBoxParameters.SuspendLayout();
            this.groupBoxJulia.SuspendLayout();
            this.groupBoxDisplayCenter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFractal)).BeginInit();
            this.mainMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picGradient)).BeginInit();
            this.toolStripMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBoxNewton);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Controls.Add(this.groupBoxParameters);
            this.panel1.Controls.Add(this.groupBoxJulia);
            this.panel1.Controls.Add(this.groupBoxDisplayCenter);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 608);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1256, 116);
            this.panel1.TabIndex = 11;
            // 
            // groupBoxNewton
            // 
            this.groupBoxNewton.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxNewton.Controls.Add(this.cmbA);
            this.groupBoxNewton.Controls.Add(this.lblA);
            this.groupBoxNewton.Location = new System.Drawing.Point(848, 8);
            this.groupBoxNewton.Name = "groupBoxNewton";
            this.groupBoxNewton.Size = new System.Drawing.Size(260, 100);
            this.groupBoxNewton.TabIndex = 21;
            this.groupBoxNewton.TabStop = false;
            this.groupBoxNewton.Text = "A for Newton Set";
            // 
            // cmbA
            // 
            this.cmbA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbA.FormattingEnabled = true;
            this.cmbA.Location = new System.Drawing.Point(184, 60);
            this.cmbA.MaxDropDownItems = 20;
            this.cmbA.Name = "cmbA";
            this.cmbA.Size = new System.Drawing.Size(64, 28);
            this.cmbA.TabIndex = 19;
            this.cmbA.SelectedIndexChanged += new System.EventHandler(this.cmbA_SelectedIndexChanged);
            // 
            // lblA
            // 
            this.lblA.AutoSize = true;
            this.lblA.Location = new System.Drawing.Point(12, 64);
            this.lblA.Name = "lblA";
            this.lblA.Size = new System.Drawing.Size(17, 20);
            this.lblA.TabIndex = 2;
            this.lblA.Text = "a";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(1144, 76);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 24;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(1144, 40);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 28);
            this.btnOK.TabIndex = 23;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // groupBoxParameters
            // 
            this.groupBoxParameters.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxParameters.Controls.Add(this.cmbIterations);
            this.groupBoxParameters.Controls.Add(this.lblIterations);
            this.groupBoxParameters.Controls.Add(this.scaleTextBox);
            this.groupBoxParameters.Controls.Add(this.lblScale);
            this.groupBoxParameters.Location = new System.Drawing.Point(244, 8);
            this.groupBoxParameters.Name = "groupBoxParameters";
            this.groupBoxParameters.Size = new System.Drawing.Size(224, 100);
            this.groupBoxParameters.TabIndex = 21;
            this.groupBoxParameters.TabStop = false;
            this.groupBoxParameters.Text = "Parameters";
            // 
            // cmbIterations
            // 
            this.cmbIterations.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbIterations.FormattingEnabled = true;
            this.cmbIterations.Location = new System.Drawing.Point(148, 24);
            this.cmbIterations.MaxDropDownItems = 20;
            this.cmbIterations.Name = "cmbIterations";
            this.cmbIterations.Size = new System.Drawing.Size(64, 28);
            this.cmbIterations.TabIndex = 18;
            this.cmbIterations.SelectedIndexChanged += new System.EventHandler(this.cmbIterations_SelectedIndexChanged);
            // 
            // lblIterations
            // 
            this.lblIterations.AutoSize = true;
            this.lblIterations.Location = new System.Drawing.Point(12, 28);
            this.lblIterations.Name = "lblIterations";
            this.lblIterations.Size = new System.Drawing.Size(71, 20);
            this.lblIterations.TabIndex = 15;
            this.lblIterations.Text = "Iterations";
            // 
            // scaleTextBox
            // 
            this.scaleTextBox.Location = new System.Drawing.Point(72, 60);
            this.scaleTextBox.Name = "scaleTextBox";
            this.scaleTextBox.Size = new System.Drawing.Size(140, 27);
            this.scaleTextBox.TabIndex = 3;
            // 
            // lblScale
            // 
            this.lblScale.AutoSize = true;
            this.lblScale.Location = new System.Drawing.Point(12, 64);
            this.lblScale.Name = "lblScale";
            this.lblScale.Size = new System.Drawing.Size(44, 20);
            this.lblScale.TabIndex = 17;
            this.lblScale.Text = "Scale";
            // 
            // groupBoxJulia
            // 
            this.groupBoxJulia.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxJulia.Controls.Add(this.lblPresets);
            this.groupBoxJulia.Controls.Add(this.cmbPresets);
            this.groupBoxJulia.Controls.Add(this.lblCY);
            this.groupBoxJulia.Controls.Add(this.lblCX);
            this.groupBoxJulia.Controls.Add(this.imaginaryCTextBox);
            this.groupBoxJulia.Controls.Add(this.realCTextBox);
            this.groupBoxJulia.Location = new System.Drawing.Point(476, 8);
            this.groupBoxJulia.Name = "groupBoxJulia";
            this.groupBoxJulia.Size = new System.Drawing.Size(360, 100);
            this.groupBoxJulia.TabIndex = 20;
            this.groupBoxJulia.TabStop = false;
            this.groupBoxJulia.Text = "C for Julia Set";
            // 
            // lblPresets
            // 
            this.lblPresets.Location = new System.Drawing.Point(176, 28);
            this.lblPresets.Name = "lblPresets";
            this.lblPresets.Size = new System.Drawing.Size(180, 20);
            this.lblPresets.TabIndex = 21;
            this.lblPresets.Text = "Preset Values";
            // 
            // cmbPresets
            // 
            this.cmbPresets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPresets.FormattingEnabled = true;
            this.cmbPresets.Location = new System.Drawing.Point(176, 56);
            this.cmbPresets.MaxDropDownItems = 20;
            this.cmbPresets.Name = "cmbPresets";
            this.cmbPresets.Size = new System.Drawing.Size(172, 28);
            this.cmbPresets.TabIndex = 20;
            this.cmbPresets.SelectedIndexChanged += new System.EventHandler(this.cmbPresets_SelectedIndexChanged);
            // 
            // lblCY
            // 
            this.lblCY.AutoSize = true;
            this.lblCY.Location = new System.Drawing.Point(12, 64);
            this.lblCY.Name = "lblCY";
            this.lblCY.Size = new System.Drawing.Size(17, 20);
            this.lblCY.TabIndex = 3;
            this.lblCY.Text = "Y";
            // 
            // lblCX
            // 
            this.lblCX.AutoSize = true;
            this.lblCX.Location = new System.Drawing.Point(12, 32);
            this.lblCX.Name = "lblCX";
            this.lblCX.Size = new System.Drawing.Size(18, 20);
            this.lblCX.TabIndex = 2;
            this.lblCX.Text = "X";
            // 
            // imaginaryCTextBox
            // 
            this.imaginaryCTextBox.Location = new System.Drawing.Point(40, 60);
            this.imaginaryCTextBox.Name = "imaginaryCTextBox";
            this.imaginaryCTextBox.Size = new System.Drawing.Size(124, 27);
            this.imaginaryCTextBox.TabIndex = 5;
            // 
            // realCTextBox
            // 
            this.realCTextBox.Location = new System.Drawing.Point(40, 28);
            this.realCTextBox.Name = "realCTextBox";
            this.realCTextBox.Size = new System.Drawing.Size(124, 27);
            this.realCTextBox.TabIndex = 4;
            // 
            // groupBoxDisplayCenter
            // 
            this.groupBoxDisplayCenter.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxDisplayCenter.Controls.Add(this.lblY);
            this.groupBoxDisplayCenter.Controls.Add(this.lblX);
            this.groupBoxDisplayCenter.Controls.Add(this.txtImaginary);
            this.groupBoxDisplayCenter.Controls.Add(this.txtReal);
            this.groupBoxDisplayCenter.Location = new System.Drawing.Point(12, 8);
            this.groupBoxDisplayCenter.Name = "groupBoxDisplayCenter";
            this.groupBoxDisplayCenter.Size = new System.Drawing.Size(224, 100);
            this.groupBoxDisplayCenter.TabIndex = 13;
            this.groupBoxDisplayCenter.TabStop = false;
            this.groupBoxDisplayCenter.Text = "Display Center";
            // 
            // lblY
            // 
            this.lblY.AutoSize = true;
            this.lblY.Location = new System.Drawing.Point(12, 64);
            this.lblY.Name = "lblY";
            this.lblY.Size = new System.Drawing.Size(17, 20);
            this.lblY.TabIndex = 3;
            this.lblY.Text = "Y";
            // 
            // lblX
            // 
            this.lblX.AutoSize = true;
            this.lblX.Location = new System.Drawing.Point(12, 32);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(18, 20);
            this.lblX.TabIndex = 2;
            this.lblX.Text = "X";
            // 
            // txtImaginary
            // 
            this.txtImaginary.Location = new System.Drawing.Point(40, 60);
            this.txtImaginary.Name = "txtImaginary";
            this.txtImaginary.Size = new System.Drawing.Size(172, 27);
            this.txtImaginary.TabIndex = 1;
            // 
            // txtReal
            // 
            this.txtReal.Location = new System.Drawing.Point(40, 28);
            this.txtReal.Name = "txtReal";
            this.txtReal.Size = new System.Drawing.Size(172, 27);
            this.txtReal.TabIndex = 0;
            // 
            // picFractal
            // 
            this.picFractal.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.picFractal.Cursor = System.Windows.Forms.Cursors.Cross;
            this.picFractal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picFractal.Location = new System.Drawing.Point(0, 59);
            this.picFractal.Name = "picFractal";
            this.picFractal.Size = new System.Drawing.Size(1086, 549);
            this.picFractal.TabIndex = 12;
            this.picFractal.TabStop = false;
            this.picFractal.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picFractal_MouseDown);
            this.picFractal.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picFractal_MouseMove);
            this.picFractal.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picFractal_MouseUp);
            // 
            // timerDraw
            // 
            this.timerDraw.Interval = 5;
            this.timerDraw.Tick += new System.EventHandler(this.timerDraw_Tick);
            // 
            // mainMenu
            // 
            this.mainMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuEdit,
            this.menuView,
            this.menuOptions,
            this.menuHelp});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(1256, 28);
            this.mainMenu.TabIndex = 23;
            this.mainMenu.Text = "menuStrip1";
            // 
            // menuFile
            // 
            this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuOpen,
            this.menuSaveParameters,
            this.menuSaveImage,
            this.toolStripMenuItem1,
            this.menuPageSetup,
            this.menuPrint,
            this.menuPrintPreview,
            this.toolStripMenuItem4,
            this.menuRecentFiles,
            this.toolStripMenuItem6,
            this.menuExit});
            this.menuFile.Name = "menuFile";
            this.menuFile.Size = new System.Drawing.Size(46, 24);
            this.menuFile.Text = "File";
            // 
            // menuOpen
            // 
            this.menuOpen.Image = ((System.Drawing.Image)(resources.GetObject("menuOpen.Image")));
            this.menuOpen.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuOpen.Name = "menuOpen";
            this.menuOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.menuOpen.Size = new System.Drawing.Size(254, 30);
            this.menuOpen.Text = "Open";
            this.menuOpen.Click += new System.EventHandler(this.menuOpen_Click);
            // 
            // menuSaveParameters
            // 
            this.menuSaveParameters.Image = ((System.Drawing.Image)(resources.GetObject("menuSaveParameters.Image")));
            this.menuSaveParameters.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuSaveParameters.Name = "menuSaveParameters";
            this.menuSaveParameters.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.menuSaveParameters.Size = new System.Drawing.Size(254, 30);
            this.menuSaveParameters.Text = "Save Parameters";
            this.menuSaveParameters.Click += new System.EventHandler(this.menuSaveParameters_Click);
            // 
            // menuSaveImage
            // 
            this.menuSaveImage.Image = ((System.Drawing.Image)(resources.GetObject("menuSaveImage.Image")));
            this.menuSaveImage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuSaveImage.Name = "menuSaveImage";
            this.menuSaveImage.Size = new System.Drawing.Size(254, 30);
            this.menuSaveImage.Text = "Save Image";
            this.menuSaveImage.Click += new System.EventHandler(this.menuSaveImage_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(251, 6);
            // 
            // menuPageSetup
            // 
            this.menuPageSetup.Name = "menuPageSetup";
            this.menuPageSetup.Size = new System.Drawing.Size(254, 30);
            this.menuPageSetup.Text = "Page Setup";
            this.menuPageSetup.Click += new System.EventHandler(this.menuPageSetup_Click);
            // 
            // menuPrint
            // 
            this.menuPrint.Image = ((System.Drawing.Image)(resources.GetObject("menuPrint.Image")));
            this.menuPrint.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuPrint.Name = "menuPrint";
            this.menuPrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.menuPrint.Size = new System.Drawing.Size(254, 30);
            this.menuPrint.Text = "Print";
            this.menuPrint.Click += new System.EventHandler(this.menuPrint_Click);
            // 
            // menuPrintPreview
            // 
            this.menuPrintPreview.Name = "menuPrintPreview";
            this.menuPrintPreview.Size = new System.Drawing.Size(254, 30);
            this.menuPrintPreview.Text = "Print Preview";
            this.menuPrintPreview.Click += new System.EventHandler(this.menuPrintPreview_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(251, 6);
            // 
            // menuRecentFiles
            // 
            this.menuRecentFiles.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuMRU0,
            this.menuMRU1,
            this.menuMRU2,
            this.menuMRU3,
            this.menuMRU4,
            this.menuMRU5,
            this.menuMRU6,
            this.menuMRU7,
            this.menuMRU8,
            this.menuMRU9,
            this.menuClearListSeperator,
            this.menuClearList});
            this.menuRecentFiles.Name = "menuRecentFiles";
            this.menuRecentFiles.Size = new System.Drawing.Size(254, 30);
            this.menuRecentFiles.Text = "Recent Files";
            // 
            // menuMRU0
            // 
            this.menuMRU0.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU0.Name = "menuMRU0";
            this.menuMRU0.Size = new System.Drawing.Size(152, 26);
            this.menuMRU0.Text = "0";
            this.menuMRU0.Click += new System.EventHandler(this.menuMRU0_Click);
            // 
            // menuMRU1
            // 
            this.menuMRU1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU1.Name = "menuMRU1";
            this.menuMRU1.Size = new System.Drawing.Size(152, 26);
            this.menuMRU1.Text = "1";
            this.menuMRU1.Click += new System.EventHandler(this.menuMRU1_Click);
            // 
            // menuMRU2
            // 
            this.menuMRU2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU2.Name = "menuMRU2";
            this.menuMRU2.Size = new System.Drawing.Size(152, 26);
            this.menuMRU2.Text = "2";
            this.menuMRU2.Click += new System.EventHandler(this.menuMRU2_Click);
            // 
            // menuMRU3
            // 
            this.menuMRU3.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU3.Name = "menuMRU3";
            this.menuMRU3.Size = new System.Drawing.Size(152, 26);
            this.menuMRU3.Text = "3";
            this.menuMRU3.Click += new System.EventHandler(this.menuMRU3_Click);
            // 
            // menuMRU4
            // 
            this.menuMRU4.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU4.Name = "menuMRU4";
            this.menuMRU4.Size = new System.Drawing.Size(152, 26);
            this.menuMRU4.Text = "4";
            this.menuMRU4.Click += new System.EventHandler(this.menuMRU4_Click);
            // 
            // menuMRU5
            // 
            this.menuMRU5.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU5.Name = "menuMRU5";
            this.menuMRU5.Size = new System.Drawing.Size(152, 26);
            this.menuMRU5.Text = "5";
            this.menuMRU5.Click += new System.EventHandler(this.menuMRU5_Click);
            // 
            // menuMRU6
            // 
            this.menuMRU6.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU6.Name = "menuMRU6";
            this.menuMRU6.Size = new System.Drawing.Size(152, 26);
            this.menuMRU6.Text = "6";
            this.menuMRU6.Click += new System.EventHandler(this.menuMRU6_Click);
            // 
            // menuMRU7
            // 
            this.menuMRU7.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU7.Name = "menuMRU7";
            this.menuMRU7.Size = new System.Drawing.Size(152, 26);
            this.menuMRU7.Text = "7";
            this.menuMRU7.Click += new System.EventHandler(this.menuMRU7_Click);
            // 
            // menuMRU8
            // 
            this.menuMRU8.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU8.Name = "menuMRU8";
            this.menuMRU8.Size = new System.Drawing.Size(152, 26);
            this.menuMRU8.Text = "8";
            this.menuMRU8.Click += new System.EventHandler(this.menuMRU8_Click);
            // 
            // menuMRU9
            // 
            this.menuMRU9.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuMRU9.Name = "menuMRU9";
            this.menuMRU9.Size = new System.Drawing.Size(152, 26);
            this.menuMRU9.Text = "9";
            this.menuMRU9.Click += new System.EventHandler(this.menuMRU9_Click);
            // 
            // menuClearListSeperator
            // 
            this.menuClearListSeperator.Name = "menuClearListSeperator";
            this.menuClearListSeperator.Size = new System.Drawing.Size(149, 6);
            // 
            // menuClearList
            // 
            this.menuClearList.Name = "menuClearList";
            this.menuClearList.Size = new System.Drawing.Size(152, 26);
            this.menuClearList.Text = "Clear List";
            this.menuClearList.Click += new System.EventHandler(this.menuClearList_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(251, 6);
            // 
            // menuExit
            // 
            this.menuExit.Name = "menuExit";
            this.menuExit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q)));
            this.menuExit.Size = new System.Drawing.Size(254, 30);
            this.menuExit.Text = "Exit";
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // menuEdit
            // 
            this.menuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuUndo,
            this.menuRedo,
            this.toolStripMenuItem3,
            this.menuCopy,
            this.toolStripMenuItem10,
            this.menuReset});
            this.menuEdit.Name = "menuEdit";
            this.menuEdit.Size = new System.Drawing.Size(49, 24);
            this.menuEdit.Text = "Edit";
            // 
            // menuUndo
            // 
            this.menuUndo.Image = ((System.Drawing.Image)(resources.GetObject("menuUndo.Image")));
            this.menuUndo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuUndo.Name = "menuUndo";
            this.menuUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.menuUndo.Size = new System.Drawing.Size(183, 30);
            this.menuUndo.Text = "Undo";
            this.menuUndo.Click += new System.EventHandler(this.menuUndo_Click);
            // 
            // menuRedo
            // 
            this.menuRedo.Image = ((System.Drawing.Image)(resources.GetObject("menuRedo.Image")));
            this.menuRedo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuRedo.Name = "menuRedo";
            this.menuRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.menuRedo.Size = new System.Drawing.Size(183, 30);
            this.menuRedo.Text = "Redo";
            this.menuRedo.Click += new System.EventHandler(this.menuRedo_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(180, 6);
            // 
            // menuCopy
            // 
            this.menuCopy.Image = ((System.Drawing.Image)(resources.GetObject("menuCopy.Image")));
            this.menuCopy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuCopy.Name = "menuCopy";
            this.menuCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.menuCopy.Size = new System.Drawing.Size(183, 30);
            this.menuCopy.Text = "Copy";
            this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new System.Drawing.Size(180, 6);
            // 
            // menuReset
            // 
            this.menuReset.Image = ((System.Drawing.Image)(resources.GetObject("menuReset.Image")));
            this.menuReset.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuReset.Name = "menuReset";
            this.menuReset.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.menuReset.Size = new System.Drawing.Size(183, 30);
            this.menuReset.Text = "Reset";
            this.menuReset.Click += new System.EventHandler(this.menuReset_Click);
            // 
            // menuView
            // 
            this.menuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuZoomIn,
            this.menuZoomOut,
            this.toolStripMenuItem5,
            this.menuRefresh});
            this.menuView.Name = "menuView";
            this.menuView.Size = new System.Drawing.Size(55, 24);
            this.menuView.Text = "View";
            // 
            // menuZoomIn
            // 
            this.menuZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("menuZoomIn.Image")));
            this.menuZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuZoomIn.Name = "menuZoomIn";
            this.menuZoomIn.ShortcutKeys = System.Windows.Forms.Keys.F9;
            this.menuZoomIn.Size = new System.Drawing.Size(196, 30);
            this.menuZoomIn.Text = "Zoom In";
            this.menuZoomIn.Click += new System.EventHandler(this.menuZoomIn_Click);
            // 
            // menuZoomOut
            // 
            this.menuZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("menuZoomOut.Image")));
            this.menuZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuZoomOut.Name = "menuZoomOut";
            this.menuZoomOut.ShortcutKeys = System.Windows.Forms.Keys.F10;
            this.menuZoomOut.Size = new System.Drawing.Size(196, 30);
            this.menuZoomOut.Text = "Zoom Out";
            this.menuZoomOut.Click += new System.EventHandler(this.menuZoomOut_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(193, 6);
            // 
            // menuRefresh
            // 
            this.menuRefresh.Image = ((System.Drawing.Image)(resources.GetObject("menuRefresh.Image")));
            this.menuRefresh.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuRefresh.Name = "menuRefresh";
            this.menuRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.menuRefresh.Size = new System.Drawing.Size(196, 30);
            this.menuRefresh.Text = "Refresh";
            this.menuRefresh.Click += new System.EventHandler(this.menuRefresh_Click);
            // 
            // menuOptions
            // 
            this.menuOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuColors,
            this.menuRandomColors,
            this.menuSeparatorGradient,
            this.menuPredefinedGradients,
            this.menuEditGradient,
            this.menuOpenGradient,
            this.menuAddToFavorites,
            this.menuOrganizeFavorites});
            this.menuOptions.Name = "menuOptions";
            this.menuOptions.Size = new System.Drawing.Size(75, 24);
            this.menuOptions.Text = "Options";
            // 
            // menuColors
            // 
            this.menuColors.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuGradient,
            this.menuGradient3D,
            this.toolStripMenuItem8,
            this.menuHue,
            this.menuHue3D});
            this.menuColors.Name = "menuColors";
            this.menuColors.Size = new System.Drawing.Size(253, 30);
            this.menuColors.Text = "Colors";
            // 
            // menuGradient
            // 
            this.menuGradient.Name = "menuGradient";
            this.menuGradient.Size = new System.Drawing.Size(205, 26);
            this.menuGradient.Text = "Gradient";
            this.menuGradient.Click += new System.EventHandler(this.menuGradient_Click);
            // 
            // menuGradient3D
            // 
            this.menuGradient3D.Name = "menuGradient3D";
            this.menuGradient3D.Size = new System.Drawing.Size(205, 26);
            this.menuGradient3D.Text = "Gradient 3D";
            this.menuGradient3D.Click += new System.EventHandler(this.menuGradient3D_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(202, 6);
            // 
            // menuHue
            // 
            this.menuHue.Name = "menuHue";
            this.menuHue.Size = new System.Drawing.Size(205, 26);
            this.menuHue.Text = "Hue Variation";
            this.menuHue.Click += new System.EventHandler(this.menuHue_Click);
            // 
            // menuHue3D
            // 
            this.menuHue3D.Name = "menuHue3D";
            this.menuHue3D.Size = new System.Drawing.Size(205, 26);
            this.menuHue3D.Text = "Hue Variation 3D";
            this.menuHue3D.Click += new System.EventHandler(this.menuHue3D_Click);
            // 
            // menuRandomColors
            // 
            this.menuRandomColors.Image = ((System.Drawing.Image)(resources.GetObject("menuRandomColors.Image")));
            this.menuRandomColors.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuRandomColors.Name = "menuRandomColors";
            this.menuRandomColors.ShortcutKeys = System.Windows.Forms.Keys.F6;
            this.menuRandomColors.Size = new System.Drawing.Size(253, 30);
            this.menuRandomColors.Text = "Randomize Colors";
            this.menuRandomColors.Click += new System.EventHandler(this.menuRandomColors_Click);
            // 
            // menuSeparatorGradient
            // 
            this.menuSeparatorGradient.Name = "menuSeparatorGradient";
            this.menuSeparatorGradient.Size = new System.Drawing.Size(250, 6);
            // 
            // menuPredefinedGradients
            // 
            this.menuPredefinedGradients.Name = "menuPredefinedGradients";
            this.menuPredefinedGradients.Size = new System.Drawing.Size(253, 30);
            this.menuPredefinedGradients.Text = "Gradients";
            // 
            // menuEditGradient
            // 
            this.menuEditGradient.Image = ((System.Drawing.Image)(resources.GetObject("menuEditGradient.Image")));
            this.menuEditGradient.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuEditGradient.Name = "menuEditGradient";
            this.menuEditGradient.Size = new System.Drawing.Size(253, 30);
            this.menuEditGradient.Text = "Edit Gradient";
            this.menuEditGradient.Click += new System.EventHandler(this.menuEditGradient_Click);
            // 
            // menuOpenGradient
            // 
            this.menuOpenGradient.Image = ((System.Drawing.Image)(resources.GetObject("menuOpenGradient.Image")));
            this.menuOpenGradient.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuOpenGradient.Name = "menuOpenGradient";
            this.menuOpenGradient.Size = new System.Drawing.Size(253, 30);
            this.menuOpenGradient.Text = "Open Gradient";
            this.menuOpenGradient.Click += new System.EventHandler(this.menuOpenGradient_Click);
            // 
            // menuAddToFavorites
            // 
            this.menuAddToFavorites.Image = ((System.Drawing.Image)(resources.GetObject("menuAddToFavorites.Image")));
            this.menuAddToFavorites.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuAddToFavorites.Name = "menuAddToFavorites";
            this.menuAddToFavorites.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.menuAddToFavorites.Size = new System.Drawing.Size(253, 30);
            this.menuAddToFavorites.Text = "Add to Favorites";
            this.menuAddToFavorites.Click += new System.EventHandler(this.menuAddToFavorites_Click);
            // 
            // menuOrganizeFavorites
            // 
            this.menuOrganizeFavorites.Image = ((System.Drawing.Image)(resources.GetObject("menuOrganizeFavorites.Image")));
            this.menuOrganizeFavorites.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuOrganizeFavorites.Name = "menuOrganizeFavorites";
            this.menuOrganizeFavorites.Size = new System.Drawing.Size(253, 30);
            this.menuOrganizeFavorites.Text = "Organize Favorites";
            this.menuOrganizeFavorites.Click += new System.EventHandler(this.menuOrganizeFavorites_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuHelpHelp,
            this.toolStripMenuItem2,
            this.menuLanguage,
            this.toolStripMenuItem7,
            this.menuOrder,
            this.menuEnterKey,
            this.toolStripMenuItem9,
            this.menuAbout});
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new System.Drawing.Size(55, 24);
            this.menuHelp.Text = "Help";
            // 
            // menuHelpHelp
            // 
            this.menuHelpHelp.Image = ((System.Drawing.Image)(resources.GetObject("menuHelpHelp.Image")));
            this.menuHelpHelp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuHelpHelp.Name = "menuHelpHelp";
            this.menuHelpHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.menuHelpHelp.Size = new System.Drawing.Size(228, 30);
            this.menuHelpHelp.Text = "Help";
            this.menuHelpHelp.Click += new System.EventHandler(this.menuHelpHelp_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(225, 6);
            // 
            // menuLanguage
            // 
            this.menuLanguage.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuEnglish,
            this.menuFrench,
            this.menuGerman,
            this.menuSpanish,
            this.menuItalian,
            this.menuPortuguese,
            this.menuDutch,
            this.menuRussian,
            this.menuPolish});
            this.menuLanguage.Image = ((System.Drawing.Image)(resources.GetObject("menuLanguage.Image")));
            this.menuLanguage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuLanguage.Name = "menuLanguage";
            this.menuLanguage.Size = new System.Drawing.Size(228, 30);
            this.menuLanguage.Text = "Language";
            // 
            // menuEnglish
            // 
            this.menuEnglish.Name = "menuEnglish";
            this.menuEnglish.Size = new System.Drawing.Size(224, 26);
            this.menuEnglish.Text = "English";
            this.menuEnglish.Click += new System.EventHandler(this.menuEnglish_Click);
            // 
            // menuFrench
            // 
            this.menuFrench.Name = "menuFrench";
            this.menuFrench.Size = new System.Drawing.Size(224, 26);
            this.menuFrench.Text = "Français";
            this.menuFrench.Click += new System.EventHandler(this.menuFrench_Click);
            // 
            // menuGerman
            // 
            this.menuGerman.Name = "menuGerman";
            this.menuGerman.Size = new System.Drawing.Size(224, 26);
            this.menuGerman.Text = "Deutsch";
            this.menuGerman.Click += new System.EventHandler(this.menuGerman_Click);
            // 
            // menuSpanish
            // 
            this.menuSpanish.Name = "menuSpanish";
            this.menuSpanish.Size = new System.Drawing.Size(224, 26);
            this.menuSpanish.Text = "Español";
            this.menuSpanish.Click += new System.EventHandler(this.menuSpanish_Click);
            // 
            // menuItalian
            // 
            this.menuItalian.Name = "menuItalian";
            this.menuItalian.Size = new System.Drawing.Size(224, 26);
            this.menuItalian.Text = "Italiano";
            this.menuItalian.Click += new System.EventHandler(this.menuItalian_Click);
            // 
            // menuPortuguese
            // 
            this.menuPortuguese.Name = "menuPortuguese";
            this.menuPortuguese.Size = new System.Drawing.Size(224, 26);
            this.menuPortuguese.Text = "Português";
            this.menuPortuguese.Click += new System.EventHandler(this.menuPortuguese_Click);
            // 
            // menuDutch
            // 
            this.menuDutch.Name = "menuDutch";
            this.menuDutch.Size = new System.Drawing.Size(224, 26);
            this.menuDutch.Text = "Nederlands";
            this.menuDutch.Click += new System.EventHandler(this.menuDutch_Click);
            // 
            // menuRussian
            // 
            this.menuRussian.Name = "menuRussian";
            this.menuRussian.Size = new System.Drawing.Size(224, 26);
            this.menuRussian.Text = "Русский";
            this.menuRussian.Click += new System.EventHandler(this.menuRussian_Click);
            // 
            // menuPolish
            // 
            this.menuPolish.Name = "menuPolish";
            this.menuPolish.Size = new System.Drawing.Size(224, 26);
            this.menuPolish.Text = "Polski";
            this.menuPolish.Click += new System.EventHandler(this.menuPolish_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(225, 6);
            // 
            // menuOrder
            // 
            this.menuOrder.Name = "menuOrder";
            this.menuOrder.Size = new System.Drawing.Size(228, 30);
            this.menuOrder.Text = "Order";
            this.menuOrder.Click += new System.EventHandler(this.menuOrder_Click);
            // 
            // menuEnterKey
            // 
            this.menuEnterKey.Image = ((System.Drawing.Image)(resources.GetObject("menuEnterKey.Image")));
            this.menuEnterKey.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuEnterKey.Name = "menuEnterKey";
            this.menuEnterKey.Size = new System.Drawing.Size(228, 30);
            this.menuEnterKey.Text = "Enter Key";
            this.menuEnterKey.Click += new System.EventHandler(this.menuEnterKey_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(225, 6);
            // 
            // menuAbout
            // 
            this.menuAbout.Image = ((System.Drawing.Image)(resources.GetObject("menuAbout.Image")));
            this.menuAbout.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuAbout.Name = "menuAbout";
            this.menuAbout.Size = new System.Drawing.Size(228, 30);
            this.menuAbout.Text = "About";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // menuRegister
            // 
            this.menuRegister.Image = ((System.Drawing.Image)(resources.GetObject("menuRegister.Image")));
            this.menuRegister.Name = "menuRegister";
            this.menuRegister.Size = new System.Drawing.Size(152, 22);
            this.menuRegister.Text = "Register";
            this.menuRegister.Click += new System.EventHandler(this.menuRegister_Click);
            // 
            // printDocument
            // 
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
            // 
            // printDialog
            // 
            this.printDialog.UseEXDialog = true;
            // 
            // printPreviewDialog
            // 
            this.printPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog.Enabled = true;
            this.printPreviewDialog.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog.Icon")));
            this.printPreviewDialog.Name = "printPreviewDialog";
            this.printPreviewDialog.Visible = false;
            // 
            // picGradient
            // 
            this.picGradient.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picGradient.Dock = System.Windows.Forms.DockStyle.Right;
            this.picGradient.Location = new System.Drawing.Point(1236, 59);
            this.picGradient.Name = "picGradient";
            this.picGradient.Size = new System.Drawing.Size(20, 549);
            this.picGradient.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picGradient.TabIndex = 25;
            this.picGradient.TabStop = false;
            this.picGradient.Click += new System.EventHandler(this.picGradient_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpen.Image = ((System.Drawing.Image)(resources.GetObject("btnOpen.Image")));
            this.btnOpen.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(29, 28);
            this.btnOpen.ToolTipText = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnSaveParameters
            // 
            this.btnSaveParameters.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveParameters.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveParameters.Image")));
            this.btnSaveParameters.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSaveParameters.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveParameters.Name = "btnSaveParameters";
            this.btnSaveParameters.Size = new System.Drawing.Size(29, 28);
            this.btnSaveParameters.ToolTipText = "Save Parameters";
            this.btnSaveParameters.Click += new System.EventHandler(this.btnSaveParameters_Click);
            // 
            // btnSaveImage
            // 
            this.btnSaveImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveImage.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveImage.Image")));
            this.btnSaveImage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSaveImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveImage.Name = "btnSaveImage";
            this.btnSaveImage.Size = new System.Drawing.Size(29, 28);
            this.btnSaveImage.ToolTipText = "Save Image";
            this.btnSaveImage.Click += new System.EventHandler(this.btnSaveImage_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(29, 28);
            this.btnPrint.ToolTipText = "Print";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 31);
            // 
            // btnUndo
            // 
            this.btnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUndo.Image = ((System.Drawing.Image)(resources.GetObject("btnUndo.Image")));
            this.btnUndo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Size = new System.Drawing.Size(29, 28);
            this.btnUndo.ToolTipText = "Undo";
            this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);
            // 
            // btnRedo
            // 
            this.btnRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRedo.Image = ((System.Drawing.Image)(resources.GetObject("btnRedo.Image")));
            this.btnRedo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRedo.Name = "btnRedo";
            this.btnRedo.Size = new System.Drawing.Size(29, 28);
            this.btnRedo.ToolTipText = "Redo";
            this.btnRedo.Click += new System.EventHandler(this.btnRedo_Click);
            // 
            // btnReset
            // 
            this.btnReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReset.Image = ((System.Drawing.Image)(resources.GetObject("btnReset.Image")));
            this.btnReset.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(29, 28);
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("btnZoomIn.Image")));
            this.btnZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.Size = new System.Drawing.Size(29, 28);
            this.btnZoomIn.ToolTipText = "Zoom In";
            this.btnZoomIn.Click += new System.EventHandler(this.btnZoomIn_Click);
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("btnZoomOut.Image")));
            this.btnZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Size = new System.Drawing.Size(29, 28);
            this.btnZoomOut.ToolTipText = "Zoom Out";
            this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
            // 
            // btnEditGradient
            // 
            this.btnEditGradient.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnEditGradient.Image = ((System.Drawing.Image)(resources.GetObject("btnEditGradient.Image")));
            this.btnEditGradient.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnEditGradient.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEditGradient.Name = "btnEditGradient";
            this.btnEditGradient.Size = new System.Drawing.Size(29, 28);
            this.btnEditGradient.ToolTipText = "Edit Gradient";
            this.btnEditGradient.Click += new System.EventHandler(this.btnEditGradient_Click);
            // 
            // btnRandomColors
            // 
            this.btnRandomColors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRandomColors.Image = ((System.Drawing.Image)(resources.GetObject("btnRandomColors.Image")));
            this.btnRandomColors.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnRandomColors.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRandomColors.Name = "btnRandomColors";
            this.btnRandomColors.Size = new System.Drawing.Size(29, 28);
            this.btnRandomColors.ToolTipText = "Randomize Colors";
            this.btnRandomColors.Click += new System.EventHandler(this.btnRandomColors_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 31);
            // 
            // btnAddToFavorites
            // 
            this.btnAddToFavorites.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAddToFavorites.Image = ((System.Drawing.Image)(resources.GetObject("btnAddToFavorites.Image")));
            this.btnAddToFavorites.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnAddToFavorites.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddToFavorites.Name = "btnAddToFavorites";
            this.btnAddToFavorites.Size = new System.Drawing.Size(29, 28);
            this.btnAddToFavorites.ToolTipText = "Add to Favorites";
            this.btnAddToFavorites.Click += new System.EventHandler(this.btnAddToFavorites_Click);
            // 
            // btnOrganizeFavorites
            // 
            this.btnOrganizeFavorites.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOrganizeFavorites.Image = ((System.Drawing.Image)(resources.GetObject("btnOrganizeFavorites.Image")));
            this.btnOrganizeFavorites.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnOrganizeFavorites.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOrganizeFavorites.Name = "btnOrganizeFavorites";
            this.btnOrganizeFavorites.Size = new System.Drawing.Size(29, 28);
            this.btnOrganizeFavorites.ToolTipText = "Organize Favorites";
            this.btnOrganizeFavorites.Click += new System.EventHandler(this.btnOrganizeFavorites_Click);
            // 
            // cmbFavorites
            // 
            this.cmbFavorites.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFavorites.DropDownWidth = 200;
            this.cmbFavorites.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbFavorites.Items.AddRange(new object[] {
            "Location 1"});
            this.cmbFavorites.MaxDropDownItems = 20;
            this.cmbFavorites.Name = "cmbFavorites";
            this.cmbFavorites.Size = new System.Drawing.Size(200, 31);
            this.cmbFavorites.SelectedIndexChanged += new System.EventHandler(this.cmbFavorites_SelectedIndexChanged);
            // 
            // btnType
            // 
            this.btnType.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnType.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuMandelbrot,
            this.menuCubicMandelbrot,
            this.menuQuarticMandelbrot,
            this.menuJulia,
            this.menuNewton});
            this.btnType.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.btnType.Image = ((System.Drawing.Image)(resources.GetObject("btnType.Image")));
            this.btnType.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnType.Name = "btnType";
            this.btnType.Size = new System.Drawing.Size(113, 28);
            this.btnType.Text = "Mandelbrot";
            // 
            // menuMandelbrot
            // 
            this.menuMandelbrot.Name = "menuMandelbrot";
            this.menuMandelbrot.Size = new System.Drawing.Size(244, 28);
            this.menuMandelbrot.Text = "Mandelbrot";
            this.menuMandelbrot.Click += new System.EventHandler(this.menuMandelbrot_Click);
            // 
            // menuCubicMandelbrot
            // 
            this.menuCubicMandelbrot.Name = "menuCubicMandelbrot";
            this.menuCubicMandelbrot.Size = new System.Drawing.Size(244, 28);
            this.menuCubicMandelbrot.Text = "Cubic Mandelbrot";
            this.menuCubicMandelbrot.Click += new System.EventHandler(this.menuCubicMandelbrot_Click);
            // 
            // menuQuarticMandelbrot
            // 
            this.menuQuarticMandelbrot.Name = "menuQuarticMandelbrot";
            this.menuQuarticMandelbrot.Size = new System.Drawing.Size(244, 28);
            this.menuQuarticMandelbrot.Text = "Quartic Mandelbrot";
            this.menuQuarticMandelbrot.Click += new System.EventHandler(this.menuQuarticMandelbrot_Click);
            // 
            // menuJulia
            // 
            this.menuJulia.Name = "menuJulia";
            this.menuJulia.Size = new System.Drawing.Size(244, 28);
            this.menuJulia.Text = "Julia";
            this.menuJulia.Click += new System.EventHandler(this.menuJulia_Click);
            // 
            // menuNewton
            // 
            this.menuNewton.Name = "menuNewton";
            this.menuNewton.Size = new System.Drawing.Size(244, 28);
            this.menuNewton.Text = "Newton";
            this.menuNewton.Click += new System.EventHandler(this.menuNewton_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp.Image")));
            this.btnHelp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(29, 28);
            this.btnHelp.ToolTipText = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // toolStripMain
            // 
            this.toolStripMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOpen,
            this.btnSaveParameters,
            this.btnSaveImage,
            this.btnPrint,
            this.toolStripSeparator6,
            this.btnUndo,
            this.btnRedo,
            this.toolStripSeparator1,
            this.btnCopy,
            this.btnReset,
            this.toolStripSeparator2,
            this.btnZoomIn,
            this.btnZoomOut,
            this.toolStripSeparator3,
            this.btnEditGradient,
            this.btnRandomColors,
            this.toolStripSeparator4,
            this.btnAddToFavorites,
            this.btnOrganizeFavorites,
            this.cmbFavorites,
            this.btnType,
            this.btnHelp});
            this.toolStripMain.Location = new System.Drawing.Point(0, 28);
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.Size = new System.Drawing.Size(1256, 31);
            this.toolStripMain.TabIndex = 13;
            this.toolStripMain.Text = "toolStrip1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // btnCopy
            // 
            this.btnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCopy.Image = ((System.Drawing.Image)(resources.GetObject("btnCopy.Image")));
            this.btnCopy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(29, 28);
            this.btnCopy.ToolTipText = "Copy";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // fractalControl
            // 
            this.fractalControl.BackColor = System.Drawing.SystemColors.Window;
            this.fractalControl.Dock = System.Windows.Forms.DockStyle.Right;
            this.fractalControl.Location = new System.Drawing.Point(1086, 59);
            this.fractalControl.Name = "fractalControl";
            this.fractalControl.Size = new System.Drawing.Size(150, 549);
            this.fractalControl.TabIndex = 22;
            this.fractalControl.Text = "fractalControl1";
            // 
            // FormMain
            // 
            this.ClientSize = new System.Drawing.Size(1256, 724);
            this.Controls.Add(this.picFractal);
            this.Controls.Add(this.fractalControl);
            this.Controls.Add(this.picGradient);
            this.Controls.Add(this.toolStripMain);
            this.Controls.Add(this.mainMenu);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MainMenuStrip = this.mainMenu;
            this.Name = "FormMain";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ultimate Fractal";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.Resize += new System.EventHandler(this.FormMain_Resize);
            this.panel1.ResumeLayout(false);
            this.groupBoxNewton.ResumeLayout(false);
            this.groupBoxNewton.PerformLayout();
            this.groupBoxParameters.ResumeLayout(false);
            this.groupBoxParameters.PerformLayout();
            this.groupBoxJulia.ResumeLayout(false);
            this.groupBoxJulia.PerformLayout();
            this.groupBoxDisplayCenter.ResumeLayout(false);
            this.groupBoxDisplayCenter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFractal)).EndInit();
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picGradient)).EndInit();
            this.toolStripMain.ResumeLayout(false);
            this.toolStripMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
