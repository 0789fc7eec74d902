/*
 * Runs the editor's main window over a list of open documents. The constructor builds the controls
 * and menus. SetDoc then points the workspace, navigator, rulers, layer panel and history list at
 * the shown document, and UpdateCurrentDoc lays out zoom and scrolling. Command takes every menu,
 * toolbar and tool click: what needs no image is done there, and the rest goes to DocumentCommand,
 * which opens a dialog or preview and applies its filter to doc. On the canvas, MouseDown starts
 * the current tool, MouseMove extends it, and MouseUp or a polygon's double click ends it in
 * EndTool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using RenleZa;
using PopArtLibrary;
using Velnefen.Controls;
using ColorSpace;

namespace Velnefen
{
    /// <summary>
    /// Main window. Every command is an EffectType: the menus are built from the command list and
    /// the effects LP places in the Effects menu, each item carries its EffectType in Tag, and
    /// Command runs it. The open documents are kept in docs; doc is the one shown.
    /// </summary>
    public partial class FormMain : ToolTipForm
    {
        #region Static

        /// <summary>
        /// Second argument of the preview dialogs; the program has no random-image window.
        /// </summary>
        public static Form randomImagesForm = null;

        /// <summary>
        /// Both properties read staticVariables on each call, so the language set by SetLanguage is
        /// the one the next dialog or label gets.
        /// </summary>
        public static Settings settings
        {
            get { return staticVariables.settings; }
        }

        public static int language
        {
            get { return staticVariables.language; }
        }

        /// <summary>
        /// Static so that dialogs can take it as a help callback. Opens the help file of the
        /// language when it is there.
        /// </summary>
        public static void ShowHelp(EffectType effectType)
        {
            // The page is Help\help<language>.htm under the program folder, e.g. language 2 opens
            // Help\help2.htm. Utility.StartProcess is handed the full path.
            Utility.StartProcess(Application.StartupPath + "\\Help\\help" + staticVariables.language.ToString() + ".htm");
        }

        #endregion

        #region Fields

        /// <summary>
        /// The commands of the menus besides the effects, in menu order. A command sits in the menu
        /// LP.Parent gives.
        /// </summary>
        private static readonly EffectType[] commands = {
            EffectType.FileNew, EffectType.FileOpen, EffectType.FileRecentFiles, EffectType.FileClearList, EffectType.Template, EffectType.FileOpenLogo,
            EffectType.FileOpenButton, EffectType.FileSave, EffectType.FileSaveAs,
            EffectType.FileClose, EffectType.FileCloseAll, EffectType.FilePageSetup, EffectType.FilePrintPreview, EffectType.FilePrint, EffectType.FileExit,
            EffectType.EditUndo, EffectType.EditRedo, EffectType.EditUndoAll, EffectType.EditRedoAll, EffectType.EditReload, EffectType.RepeatLastAction,
            EffectType.EditCut, EffectType.EditCopy, EffectType.EditPaste, EffectType.EditPasteAsNewImage,
            EffectType.ViewZoomIn, EffectType.ViewZoomOut, EffectType.ViewActualSize, EffectType.ViewFitToWindow, EffectType.ViewRulers, EffectType.ViewUnitsPixels,
            EffectType.ViewUnitsInches, EffectType.ViewUnitsCentimeters, EffectType.ViewGrid, EffectType.ViewSnapToGrid, EffectType.ViewFullScreen, EffectType.SlideShow,
            EffectType.ViewWindows,
            EffectType.Crop, EffectType.CropNonRectangular, EffectType.Rotate90, EffectType.Rotate180, EffectType.Rotate270, EffectType.FlipHorizontal,
            EffectType.FlipX, EffectType.FlipY, EffectType.RotateByAngle, EffectType.CanvasSize, EffectType.Resize,
            EffectType.LayerNewRasterLayer, EffectType.LayerNewVectorLayer, EffectType.LayerNewGroup, EffectType.LayerDuplicate, EffectType.LayerDelete,
            EffectType.LayerMoveUp, EffectType.LayerMoveDown, EffectType.LayerBringToFront, EffectType.LayerSendToBack, EffectType.LayerShowAll, EffectType.LayerHideAll,
            EffectType.LayerMergeDown, EffectType.LayerMergeVisible, EffectType.LayerMergeGroup, EffectType.LayerFlattenImage, EffectType.LayerApplyToBackground,
            EffectType.CmdConvertToRasterLayer,
            EffectType.LayerProperties,
            EffectType.SelectionRectangle, EffectType.SelectionEllipse, EffectType.SelectionSelectAll, EffectType.SelectionUnselect, EffectType.SelectionInvertSelection,
            EffectType.SelectionText, EffectType.SelectionLasso, EffectType.SelectionPolygon, EffectType.SelectionBrush, EffectType.SelectionClipArt,
            EffectType.SelectionMove, EffectType.SelectionRotate, EffectType.SelectionScale,
            EffectType.AnimationNew, EffectType.AnimationOpenTemplate, EffectType.AnimationWizard, EffectType.AnimationConvertImageToAnimation, EffectType.AnimationConvertToImage,
            EffectType.AnimationDuplicateFrame, EffectType.AnimationDeleteFrame, EffectType.AnimationMoveFrameLeft, EffectType.AnimationMoveFrameRight,
            EffectType.AnimationReverseFrames, EffectType.AnimationTween, EffectType.AnimationLayerFrameProperties, EffectType.AnimationExportToGif,
            EffectType.AnimationExportToAVI, EffectType.AnimationExportAllFrames,
            EffectType.EffectBrowser, EffectType.VelnefenWarhol, EffectType.Multiply, EffectType.D3Object, EffectType.UltimateFractal, EffectType.MandelbrotFractal,
            EffectType.JuliaFractal, EffectType.ClipArt, EffectType.OrganizeClipArt, EffectType.ASE_COLOR_PALETTES,
            EffectType.HelpIndex, EffectType.HelpEnglish, EffectType.HelpFrench, EffectType.HelpGerman, EffectType.HelpSpanish, EffectType.HelpItalian,
            EffectType.HelpPortuguese, EffectType.HelpDutch, EffectType.HelpEnterKey, EffectType.HelpOrder, EffectType.HelpAbout
        };

        /// <summary>
        /// The top menus in their order on the menu bar. BuildMenus makes one item for each and
        /// places a command only when its LP.Parent is one of them. The Effects entry is filled
        /// later, by menuEffects_DropDownOpening.
        /// </summary>
        private static readonly EffectType[] topMenus = { EffectType.File, EffectType.Edit, EffectType.View, EffectType.Image, EffectType.Layers,
            EffectType.Selection, EffectType.Animation, EffectType.Effects, EffectType.Help };

        /// <summary>
        /// Commands shown as buttons on the main toolbar, labelled with their LP menu names. Their
        /// clicks go through menu_Click, as menu items do.
        /// </summary>
        private static readonly EffectType[] toolBar = { EffectType.FileNew, EffectType.FileOpen, EffectType.FileSave, EffectType.EditUndo, EffectType.EditRedo,
            EffectType.ViewZoomIn, EffectType.ViewZoomOut, EffectType.EffectBrowser };

        /// <summary>
        /// How a canvas tool takes the mouse: Frame drags a selection frame from the point pressed
        /// to the point released, Points collects a stroke (drawn with the pen or made a
        /// selection), Dab paints under the tip at every move, Click acts at the point clicked and
        /// Transform moves, turns or sizes the selection. The tool palette lists them in this order.
        /// </summary>
        private enum ToolKind { Frame, Points, Dab, Click, Transform }

        /// <summary>
        /// Each canvas tool and how the mouse drives it. The keys also become the buttons of the
        /// tool strip. DocumentCommand treats any key as a tool to select rather than a command to
        /// run. The mouse handlers ignore the canvas while tool is not a key, e.g. after
        /// UnSelectTools sets it to Null. Dab tools get the round tip outline.
        /// </summary>
        private static readonly Dictionary<EffectType, ToolKind> tools = new Dictionary<EffectType, ToolKind> {
            { EffectType.SelectionRectangle, ToolKind.Frame }, { EffectType.SelectionEllipse, ToolKind.Frame }, { EffectType.SelectionLasso, ToolKind.Points },
            { EffectType.SelectionPolygon, ToolKind.Points }, { EffectType.SelectionBrush, ToolKind.Points }, { EffectType.SelectionClipArt, ToolKind.Frame },
            { EffectType.MagicWand, ToolKind.Click }, { EffectType.SelectionMove, ToolKind.Transform }, { EffectType.SelectionRotate, ToolKind.Transform },
            { EffectType.SelectionScale, ToolKind.Transform }, { EffectType.SelectionText, ToolKind.Frame }, { EffectType.ToolsBrush, ToolKind.Points },
            { EffectType.Pencil, ToolKind.Points }, { EffectType.Airbrush, ToolKind.Dab }, { EffectType.ToolsEraser, ToolKind.Dab },
            { EffectType.PaintBucket, ToolKind.Click }, { EffectType.SmudgeTool, ToolKind.Dab }, { EffectType.HealingBrush, ToolKind.Dab },
            { EffectType.Effectbrush, ToolKind.Dab }, { EffectType.LiquifyMoveBrush, ToolKind.Dab }, { EffectType.LiquifyPushLeftBrush, ToolKind.Dab },
            { EffectType.LiquifyBloatBrush, ToolKind.Dab }, { EffectType.LiquifyPuckerBrush, ToolKind.Dab }, { EffectType.LiquifyRotateBrush, ToolKind.Dab },
            { EffectType.CloneStampTool, ToolKind.Dab }, { EffectType.RedEyeRemoval, ToolKind.Frame },
            { EffectType.MagicPen, ToolKind.Points }, { EffectType.ClipArtPen, ToolKind.Points }
        };

        /// <summary>
        /// Zoom percentages in ascending order, which the Zoom In and Zoom Out search in
        /// DocumentCommand relies on; 5 is the smallest step and 1600 the largest.
        /// </summary>
        private static readonly float[] zoomSteps = { 5, 10, 25, 50, 75, 100, 150, 200, 300, 400, 600, 800, 1000, 1600 };

        /// <summary>
        /// Documents in the order they were added. CloseDocument shows the last one left, the
        /// Windows menu lists them in this order, and WarholDocs reverses it.
        /// </summary>
        private List<Document> docs = new List<Document>();
        /// <summary>
        /// The document shown, or null when none is open. Command stops before DocumentCommand
        /// while it is null, so the document commands use it without a check.
        /// </summary>
        public Document doc = null;
        /// <summary>
        /// Refilled in place by LoadClipart, so a ClipArt filter given this same list sees the
        /// reloaded items. The first item's path also shapes a clip-art selection.
        /// </summary>
        public List<ClipArtItem> clipArtItems = new List<ClipArtItem>();
        public PrivateFontCollection privateFontCollection = new PrivateFontCollection();
        /// <summary>
        /// Stays null when the Memory category is absent or creating the counter throws.
        /// </summary>
        public PerformanceCounter performanceCounter = null;
        public int gridSize = 20;
        public Color gridColor = MySettings.GRID_COLOR;
        public DashStyle gridDashStyle = DashStyle.Solid;

        // The tool state the document draws (Document.DrawUI).
        public EffectType tool = EffectType.Null;
        /// <summary>
        /// Round for Dab tools and None otherwise. While it is not None, MouseMove puts the tip
        /// square under the pointer in doc.clipRegion and repaints even with no button held, so the
        /// tip outline follows the mouse.
        /// </summary>
        public BrushTipType BrushSelectionFrame = BrushTipType.None;
        /// <summary>
        /// The stroke in workspace coordinates, after snapping; ImagePoints turns these into image
        /// pixels. For a polygon, the last entry is the corner that follows the mouse.
        /// </summary>
        public List<Point> pencilPoints = new List<Point>();
        /// <summary>
        /// One pencil filter is reused for every pencil or brush stroke and for drawing the
        /// selection brush's mask; Reset prepares it for each stroke.
        /// </summary>
        public PopArtLibrary.Pencil pencilFilter = new PopArtLibrary.Pencil(EffectType.Pencil);
        public Line filterLine = null;
        /// <summary>
        /// Image-pixel points of the drag: start is where it was pressed, end is where MouseMove
        /// last handled it. Dabs are spaced from end, the paint bucket fills from end, and moves
        /// add the offset from start.
        /// </summary>
        public Point start, end;
        /// <summary>
        /// True from a press that starts a tool until EndTool runs. For a polygon it stays true
        /// across clicks until the double click.
        /// </summary>
        public bool mouseDownDraw = false;
        // The tip (in image pixels), its hardness and the colour tolerance of the wand and bucket.
        public int brushSize = 20, brushHardness = 100, tolerance = 32;
        /// <summary>
        /// The brush of a dab stroke, created in MouseDown and disposed in EndTool, which
        /// recognises a dab stroke by this field being set.
        /// </summary>
        private Filter dab = null;
        /// <summary>
        /// Stays (-1, -1) until a Ctrl+click with the clone stamp sets it. NewDab gives it to the
        /// clone brush as its first start point.
        /// </summary>
        private Point cloneSource = new Point(-1, -1);
        /// <summary>
        /// The selection rectangle at the press. Move and scale work from it plus the total offset
        /// from start, so the rectangle does not drift as many small moves add up.
        /// </summary>
        private RectangleF selection0;

        private PreviewHandler previewHandler = new PreviewHandler();
        /// <summary>
        /// Set through SetLastFilter and null until then. Repeat Last Action applies it again, and
        /// the effect brush paints with it when it is a Filter.
        /// </summary>
        private IFilter lastFilter = null;
        private MostRecentFiles mostRecentFiles = null;
        private MyPaletteList palettes = new MyPaletteList();
        private FormAbout formAbout = null;
        /// <summary>
        /// The command-line arguments joined with spaces, so a path the shell split at its spaces
        /// comes back as one name. The file is opened on the first idle, and the field is then
        /// emptied.
        /// </summary>
        private string args0 = "";
        private PreviewForm1 jpgForm;
        private PreviewForm2 gifForm;
        /// <summary>
        /// The JPG quality and the GIF threshold and dithering. The save dialogs take them by ref,
        /// so a value chosen once is offered again at the next save; exporting frames uses them
        /// too.
        /// </summary>
        private int quality = 100, threshold = 128, dithering = 7;
        // Mono's clipboard gives no image back to the program that put it there; the last copy is kept here.
        private Bitmap copied = null;
        /// <summary>
        /// The flat image being printed. Print disposes the previous one before taking a new one,
        /// and printDocument_PrintPage draws it.
        /// </summary>
        private Bitmap printImg = null;
        private PrintDocument printDocument = new PrintDocument();
        private PageSetupDialog pageSetupDialog = new PageSetupDialog();

        #endregion

        #region Controls

        private MenuStrip mainMenu;
        private ToolStrip toolStripMain, toolStripTools;
        private ContextMenuStrip contextMenuLayer;
        private ToolStripMenuItem menuRecentFiles, menuWindows, menuEffects;
        public Workspace workspace;
        public Navigator navigator;
        public LayerContainer layerContainer;
        public Panel panelAnimation;
        private AnimationControl animationControl;
        public TabControl tabControlSelection;
        private TextControl textControl;
        private FormatControl formatControl;
        public Timer timerSelection;
        private ListBox listHistory;
        private HRuler rulerH, rulerV;
        private HScrollBar hScroll;
        private VScrollBar vScroll;
        private ProgressBar progressBar;
        /// <summary>
        /// True while this code sets the scroll bars or the history selection itself, so their
        /// change handlers do not call UpdateCurrentDoc or UndoRedo in return.
        /// </summary>
        private bool updating = false;

        public MyPictureBox picMain
        {
            get { return workspace.picture; }
        }

        #endregion

        #region Start

        /// <summary>
        /// The order of steps matters. The language is read before the controls and menus are
        /// labelled with it, and InitializeComponent must create the controls that BuildMenus,
        /// SetDoc and the idle handler use. Any error is shown, and the splash is closed either
        /// way.
        /// </summary>
        public FormMain(string[] args)
        {
            try
            {
                // Language 0 is used when the setting is absent.
                staticVariables.language = settings.GetInt32("Language", 0);
                new Registration().GetRegCode(staticVariables);
                try
                {
                    // Shown as a splash screen while the window is built.
                    formAbout = new FormAbout(staticVariables);
                    // The splash has no buttons and closes itself. TopMost keeps it above the
                    // window being built, and Update paints it at once, before the slower steps
                    // that follow.
                    formAbout.btnOK.Visible = formAbout.btnSystemInfo.Visible = false;
                    formAbout.TopMost = true;
                    formAbout.Show();
                    formAbout.Update();
                }
                catch (Exception ex)
                {
                    // A splash that cannot be shown is reported, and the window is built anyway.
                    MyMsgBox.ErrorBox(this, ex, staticVariables);
                }
                // With no arguments, args0 stays empty and no file is opened.
                if (args != null)
                    args0 = string.Join(" ", args);
                try
                {
                    // Where the counter is missing (Mono has no Memory category) the history
                    // takes its own memory budget.
                    if (PerformanceCounterCategory.Exists("Memory"))
                        performanceCounter = new PerformanceCounter("Memory", "Available Bytes");
                }
                catch
                {
                }
                InitializeComponent();
                BuildMenus();
                MostRecentFiles.LoadMruList(ref mostRecentFiles, settings);
                LoadClipart();
                previewHandler.Init();
                // doc is still null here, and SetDoc(null) takes its full path: the panels get no
                // document, the picture is hidden and the title shows the bare program name.
                SetDoc(null);
                // The command-line file is opened from the idle handler, once the window exists.
                Application.Idle += new EventHandler(Application_Idle);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex, staticVariables);
            }
            // Runs whether or not construction succeeded. Application_Idle calls it again, and
            // CloseSplash makes that second call do nothing.
            CloseSplash();
        }

        /// <summary>
        /// Clearing formAbout makes any later call a no-op.
        /// </summary>
        private void CloseSplash()
        {
            if (formAbout != null)
            {
                formAbout.Close();
                formAbout.Dispose();
                formAbout = null;
            }
        }

        /// <summary>
        /// Runs once, on the first idle after the window handle exists, and opens the file named
        /// on the command line.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            // Idle can come before the window handle exists; the handler then waits for a later
            // idle.
            if (!IsHandleCreated)
                return;
            // Detached at once, so the handler runs a single time.
            Application.Idle -= new EventHandler(Application_Idle);
            CloseSplash();
            if (args0.Length > 0)
            {
                // Refresh paints the new window before a possibly slow load.
                Refresh();
                OpenFile(args0);
                args0 = "";
            }
        }

        /// <summary>
        /// Builds the canvas with its scroll bars and rulers, the right-hand panel, the hidden
        /// animation strip and text tabs, and the strips. Both scroll bars call UpdateCurrentDoc
        /// unless updating is set. The wheel moves the vertical bar by Delta pixels, clamped to 0
        /// through Maximum - LargeChange + 1, the highest value a user can reach; e.g. one notch
        /// forward (Delta 120) scrolls 120 pixels up. Docking is laid out from the end of Controls
        /// backwards, so mainMenu and the strips claim their edges first, and panelCanvas, listed
        /// first with Fill, gets the space left. Each dropped file is opened.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            workspace = new Workspace();
            workspace.Dock = DockStyle.Fill;
            workspace.MouseDown += new MouseEventHandler(workspace_MouseDown);
            workspace.MouseMove += new MouseEventHandler(workspace_MouseMove);
            workspace.MouseUp += new MouseEventHandler(workspace_MouseUp);
            workspace.KeyPress += new KeyPressEventHandler(workspace_KeyPress);
            workspace.Resize += delegate { UpdateCurrentDoc(false); };
            hScroll = new HScrollBar();
            hScroll.Dock = DockStyle.Bottom;
            vScroll = new VScrollBar();
            vScroll.Dock = DockStyle.Right;
            hScroll.SmallChange = vScroll.SmallChange = 20;
            workspace.MouseWheel += (s, e) => { if (vScroll.Enabled) vScroll.Value = Math.Max(0, Math.Min(vScroll.Maximum - vScroll.LargeChange + 1, vScroll.Value - e.Delta)); };
            hScroll.ValueChanged += delegate { if (!updating) UpdateCurrentDoc(false); };
            vScroll.ValueChanged += delegate { if (!updating) UpdateCurrentDoc(false); };
            rulerH = new HRuler();
            rulerH.Dock = DockStyle.Top;
            rulerV = new HRuler();
            rulerV.Horizontal = false;
            rulerV.Width = 24;
            rulerV.Dock = DockStyle.Left;
            Panel panelCanvas = new Panel();
            panelCanvas.Dock = DockStyle.Fill;
            panelCanvas.Controls.AddRange(new Control[] { workspace, hScroll, vScroll, rulerV, rulerH });

            navigator = new Navigator();
            navigator.Dock = DockStyle.Top;
            navigator.Height = 160;
            layerContainer = new LayerContainer();
            layerContainer.Dock = DockStyle.Fill;
            listHistory = new ListBox();
            listHistory.Dock = DockStyle.Fill;
            listHistory.SelectedIndexChanged += new EventHandler(listHistory_SelectedIndexChanged);
            TabControl tabControlPanels = new TabControl();
            tabControlPanels.Dock = DockStyle.Fill;
            tabControlPanels.TabPages.Add(LP.Name(language, EffectType.Layers));
            tabControlPanels.TabPages.Add(LP.Text(language, LanguageItem.History));
            tabControlPanels.TabPages[0].Controls.Add(layerContainer);
            tabControlPanels.TabPages[1].Controls.Add(listHistory);
            Panel panelRight = new Panel();
            panelRight.Dock = DockStyle.Right;
            panelRight.Width = 240;
            panelRight.Controls.AddRange(new Control[] { tabControlPanels, navigator });

            animationControl = new AnimationControl();
            animationControl.Dock = DockStyle.Fill;
            panelAnimation = new Panel();
            panelAnimation.Dock = DockStyle.Bottom;
            panelAnimation.Height = 150;
            panelAnimation.Visible = false;
            panelAnimation.Controls.Add(animationControl);

            textControl = new TextControl();
            textControl.Dock = DockStyle.Fill;
            textControl.MainForm = this;
            tabControlSelection = new TabControl();
            tabControlSelection.Dock = DockStyle.Top;
            tabControlSelection.Height = 76;
            tabControlSelection.Visible = false;
            tabControlSelection.TabPages.Add(LP.Name(language, EffectType.Text));
            tabControlSelection.TabPages[0].Controls.Add(textControl);
            formatControl = new FormatControl(this, textControl);
            formatControl.Dock = DockStyle.Fill;
            tabControlSelection.TabPages.Add(LP.Text(language, LanguageItem.Format));
            tabControlSelection.TabPages[1].Controls.Add(formatControl);
            timerSelection = new Timer();
            timerSelection.Interval = 100;
            timerSelection.Tick += new EventHandler(timerSelection_Tick);

            progressBar = new ProgressBar();
            progressBar.Dock = DockStyle.Bottom;
            progressBar.Height = 8;
            toolStripMain = new ToolStrip();
            toolStripTools = new ToolStrip();
            toolStripTools.Dock = DockStyle.Left;
            toolStripTools.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            mainMenu = new MenuStrip();
            contextMenuLayer = new ContextMenuStrip();
            MainMenuStrip = mainMenu;

            Controls.AddRange(new Control[] { panelCanvas, toolStripTools, panelRight, panelAnimation, progressBar, tabControlSelection, toolStripMain, mainMenu });
            Size = new Size(1024, 768);
            AllowDrop = true;
            DragEnter += delegate(object sender, DragEventArgs e) { e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None; };
            DragDrop += delegate(object sender, DragEventArgs e) { foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop)) OpenFile(file); };
            FormClosing += new FormClosingEventHandler(FormMain_FormClosing);
            printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
            ResumeLayout();
        }

        #endregion

        #region Menus

        /// <summary>
        /// One menu item per command, laid out by LP's menu tree. The effects are added when the
        /// Effects menu first opens, since LP works them out from the filter collection.
        /// </summary>
        private void BuildMenus()
        {
            // Top menu items keyed by their EffectType, so each command can be put under the menu
            // that LP.Parent names.
            Dictionary<EffectType, ToolStripMenuItem> menus = new Dictionary<EffectType, ToolStripMenuItem>();
            foreach (EffectType menu in topMenus)
            {
                menus[menu] = new ToolStripMenuItem(LP.Name(language, menu));
                menus[menu].Tag = menu;
                mainMenu.Items.Add(menus[menu]);
            }
            LP lp = new LP(language);
            foreach (EffectType command in commands)
            {
                EffectType parent = LP.Parent(command);
                // A command whose LP parent is not a top menu gets no item.
                if (!menus.ContainsKey(parent))
                    continue;
                ToolStripMenuItem item = NewItem(command, lp.MenuName(command));
                menus[parent].DropDownItems.Add(item);
                // A ToolStripItem has only one owner, so the layer context menu gets its own item
                // with the same text and command.
                if (parent == EffectType.Layers)
                    contextMenuLayer.Items.Add(NewItem(command, item.Text));
            }
            foreach (EffectType command in toolBar)
                toolStripMain.Items.Add(NewButton(command, lp.MenuName(command)));
            // Tool buttons take the tool's name with any "Tools " prefix removed.
            foreach (EffectType command in tools.Keys)
                toolStripTools.Items.Add(NewButton(command, LP.Name(language, command).Replace("Tools ", "")));
            // These two list the recent files and the open images when they open.
            menuRecentFiles = FindItem(EffectType.FileRecentFiles);
            menuWindows = FindItem(EffectType.ViewWindows);
            // Opening these two must not run a command, so their Click handler is removed. The "-"
            // placeholder is a separator that lets each open as a submenu, so its DropDownOpening
            // can run.
            foreach (ToolStripMenuItem menu in new ToolStripMenuItem[] { menuRecentFiles, menuWindows })
            {
                menu.Click -= new EventHandler(menu_Click);
                menu.DropDownItems.Add("-");
            }
            menuRecentFiles.DropDownOpening += new EventHandler(menuRecentFiles_DropDownOpening);
            menuWindows.DropDownOpening += new EventHandler(menuWindows_DropDownOpening);
            // The effects are added on the first opening, by menuEffects_DropDownOpening.
            menuEffects = menus[EffectType.Effects];
            menuEffects.DropDownOpening += new EventHandler(menuEffects_DropDownOpening);
        }

        /// <summary>
        /// Menu items and toolbar buttons carry their command only in Tag, and menu_Click reads it
        /// back.
        /// </summary>
        private ToolStripMenuItem NewItem(EffectType effectType, string text)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Tag = effectType;
            item.Click += new EventHandler(menu_Click);
            return item;
        }

        private ToolStripButton NewButton(EffectType effectType, string text)
        {
            ToolStripButton button = new ToolStripButton(text);
            button.Tag = effectType;
            button.Click += new EventHandler(menu_Click);
            return button;
        }

        /// <summary>
        /// Searches only the first level under each top menu, and returns null when no item carries
        /// effectType.
        /// </summary>
        private ToolStripMenuItem FindItem(EffectType effectType)
        {
            foreach (ToolStripMenuItem menu in mainMenu.Items)
                foreach (ToolStripItem item in menu.DropDownItems)
                    if (item.Tag is EffectType && (EffectType)item.Tag == effectType)
                        return (ToolStripMenuItem)item;
            return null;
        }

        private void menuEffects_DropDownOpening(object sender, EventArgs e)
        {
            // Detaching first makes the list build only once. If building throws, the error is
            // shown and the menu keeps the items added so far.
            menuEffects.DropDownOpening -= new EventHandler(menuEffects_DropDownOpening);
            Cursor = Cursors.WaitCursor;
            try
            {
                // Every effect in its group, under the part of the group LP gives where it is too long.
                LP lp = new LP(language);
                List<EffectType> effects = new List<EffectType>();
                foreach (EffectType effectType in Enum.GetValues(typeof(EffectType)))
                {
                    // An effect is a value two LP levels under Effects. Enum.GetValues returns an
                    // aliased value once per name, so Contains drops the repeats. Values already
                    // in commands are left to their fixed items.
                    if (LP.Parent(LP.Parent(effectType)) == EffectType.Effects && !effects.Contains(effectType) && Array.IndexOf(commands, effectType) < 0)
                        effects.Add(effectType);
                }
                // Sorting by group menu name, then by effect name, makes SubMenu create the groups
                // alphabetically and fill each group in name order.
                effects.Sort(delegate(EffectType a, EffectType b)
                {
                    int order = string.Compare(lp.MenuName(LP.Parent(a)), lp.MenuName(LP.Parent(b)));
                    return order != 0 ? order : string.Compare(LP.Name(language, a), LP.Name(language, b));
                });
                // A separator between the fixed Effects commands and the generated groups.
                menuEffects.DropDownItems.Add(new ToolStripSeparator());
                // The key is the group name for a group menu, and the group name plus the part for
                // a part submenu, so equal part names under different groups stay apart.
                Dictionary<string, ToolStripMenuItem> groups = new Dictionary<string, ToolStripMenuItem>();
                foreach (EffectType effectType in effects)
                {
                    EffectType group = LP.Parent(effectType);
                    ToolStripMenuItem menu = SubMenu(groups, menuEffects, group.ToString(), lp.MenuName(group));
                    if (LP.MenuPart(effectType) != "")
                        menu = SubMenu(groups, menu, group + LP.MenuPart(effectType), LP.MenuPart(effectType));
                    menu.DropDownItems.Add(NewItem(effectType, LP.Name(language, effectType)));
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex, staticVariables);
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Returns the submenu stored under key. On first use it creates the submenu under owner
        /// and stores it.
        /// </summary>
        private static ToolStripMenuItem SubMenu(Dictionary<string, ToolStripMenuItem> menus, ToolStripMenuItem owner, string key, string text)
        {
            ToolStripMenuItem menu;
            if (!menus.TryGetValue(key, out menu))
            {
                menus[key] = menu = new ToolStripMenuItem(text);
                owner.DropDownItems.Add(menu);
            }
            return menu;
        }

        private void menuRecentFiles_DropDownOpening(object sender, EventArgs e)
        {
            // Rebuilt at each opening, so files added since the last opening show up.
            menuRecentFiles.DropDownItems.Clear();
            List<MostRecentFiles.MruFile> files = mostRecentFiles.GetFileList();
            // Newest first; the list keeps them oldest first.
            for (int i = files.Count - 1; i >= 0; i--)
            {
                ToolStripItem item = menuRecentFiles.DropDownItems.Add(files[i].FileName);
                item.Tag = files[i].FileName;
                // Each item reads its file from its own Tag when clicked.
                item.Click += delegate(object s, EventArgs a) { OpenFile((string)((ToolStripItem)s).Tag); };
            }
            // Kept non-empty so the submenu can still open the next time.
            if (files.Count == 0)
                menuRecentFiles.DropDownItems.Add("-");
        }

        private void menuWindows_DropDownOpening(object sender, EventArgs e)
        {
            // Lists every open document and checks the one shown. A click makes the document in
            // the item's Tag current.
            menuWindows.DropDownItems.Clear();
            foreach (Document d in docs)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(DocName(d));
                item.Checked = d == doc;
                item.Tag = d;
                item.Click += delegate(object s, EventArgs a) { SetDoc((Document)((ToolStripItem)s).Tag); UpdateCurrentDoc(true); };
                menuWindows.DropDownItems.Add(item);
            }
            if (docs.Count == 0)
                menuWindows.DropDownItems.Add("-");
        }

        /// <summary>
        /// Every menu item, toolbar button and tool button ends here, so each one's Tag must be an
        /// EffectType.
        /// </summary>
        private void menu_Click(object sender, EventArgs e)
        {
            Command((EffectType)((ToolStripItem)sender).Tag);
        }

        /// <summary>
        /// The layer context menu of the layer panel.
        /// </summary>
        public void ShowContextMenuPath(MouseEventArgs e, LayerControl layerControl)
        {
            contextMenuLayer.Show(layerControl, e.Location);
        }

        #endregion

        #region Command

        /// <summary>
        /// Runs a command. Commands that need no image come first; every other one works on doc.
        /// An EffectType that is no command of its own is an effect, shown in its preview dialog.
        /// </summary>
        public void Command(EffectType effectType)
        {
            // Repaints the window before a dialog or a long operation starts.
            Refresh();
            try
            {
                switch (effectType)
                {
                    case EffectType.FileNew:
                    case EffectType.AnimationNew:
                        NewImage(effectType == EffectType.AnimationNew);
                        return;
                    case EffectType.FileOpen:
                        Open();
                        return;
                    case EffectType.FileClearList:
                        if (MyMsgBox.AskYesNo(this, LP.Text(language, LanguageItem.AreYouSureYouWant), staticVariables) == DialogResult.Yes)
                            mostRecentFiles.ClearMru(settings);
                        return;
                    case EffectType.Template:
                    case EffectType.FileOpenLogo:
                    case EffectType.FileOpenButton:
                    case EffectType.AnimationOpenTemplate:
                        {
                            // Logo, Button and Animation templates map to their template types;
                            // Template opens the Various ones.
                            TemplateForm f = new TemplateForm(effectType == EffectType.FileOpenLogo ? TemplateType.Logo : effectType == EffectType.FileOpenButton ? TemplateType.Button :
                                effectType == EffectType.AnimationOpenTemplate ? TemplateType.Animation : TemplateType.Various, language);
                            f.MainForm = this;
                            if (f.ShowDialog(this) == DialogResult.OK && f.Doc != null)
                            {
                                // With CreateNewImage set, or with no image open, the template
                                // becomes a new document. Otherwise its flattened image is added
                                // to doc as a raster layer.
                                if (f.CreateNewImage || doc == null)
                                    AddDocument(new Document(this, f.Doc.Path, true, false, progressBar).Clone(""), effectType);
                                else
                                    NewLayer(LayerType.Raster, f.Doc.lm.GetFlatImage(), effectType);
                            }
                            f.Dispose();
                        }
                        return;
                    case EffectType.FileExit:
                        Close();
                        return;
                    case EffectType.EditPasteAsNewImage:
                        // GetImage can return null, and then the last image copied here is used.
                        // new Bitmap gives the document its own copy.
                        if (Clipboard.ContainsImage())
                            AddDocument(new Document(this, "", new Bitmap(Clipboard.GetImage() ?? copied)), effectType);
                        return;
                    case EffectType.ViewRulers:
                        // Both rulers follow the horizontal ruler's state.
                        rulerH.Visible = rulerV.Visible = !rulerH.Visible;
                        return;
                    case EffectType.ViewUnitsPixels:
                    case EffectType.ViewUnitsInches:
                    case EffectType.ViewUnitsCentimeters:
                        // Unit codes: 0 for pixels, 1 for inches, 2 for centimetres.
                        rulerH.RulerUnits = rulerV.RulerUnits = effectType == EffectType.ViewUnitsPixels ? 0 : effectType == EffectType.ViewUnitsInches ? 1 : 2;
                        return;
                    case EffectType.SlideShow:
                        {
                            FolderBrowserDialog folder = new FolderBrowserDialog();
                            if (folder.ShowDialog(this) == DialogResult.OK)
                            {
                                FormFullScreen f = new FormFullScreen(this);
                                f.Slideshow = true;
                                f.Folder = folder.SelectedPath;
                                f.Index = 0;
                                f.ShowDialog(this);
                                f.Dispose();
                            }
                        }
                        return;
                    case EffectType.UltimateFractal:
                    case EffectType.MandelbrotFractal:
                    case EffectType.JuliaFractal:
                        Fractal(effectType);
                        return;
                    case EffectType.OrganizeClipArt:
                        {
                            FormOrganizeClipArt f = new FormOrganizeClipArt(staticVariables, ShowHelp);
                            f.Init();
                            f.ShowDialog(this);
                            // Clip art is reloaded only when the organiser reports a change.
                            if (f.Reload)
                                LoadClipart();
                            f.Dispose();
                        }
                        return;
                    case EffectType.ASE_COLOR_PALETTES:
                        {
                            PalettesForm f = new PalettesForm();
                            f.Init(palettes, 0);
                            f.ShowDialog(this);
                            f.Dispose();
                        }
                        return;
                    case EffectType.AnimationWizard:
                        {
                            AnimationWizardForm f = new AnimationWizardForm();
                            f.Init();
                            Bitmap[] bms = f.ShowDialog(this) == DialogResult.OK ? f.Bitmaps(false) : null;
                            if (bms != null && bms.Length > 0)
                            {
                                // The first bitmap starts the document. Every bitmap, the first
                                // included, is then added as a raster layer and made current, so
                                // the layers follow the wizard's order. Each frame gets the
                                // wizard's single Duration.
                                Document d = new Document(this, "", bms[0]);
                                int[] duration = new int[bms.Length];
                                for (int i = 0; i < bms.Length; i++)
                                {
                                    d.lm.nodeIndex = d.lm.New(LayerType.Raster, bms[i], null, false);
                                    duration[i] = f.Duration;
                                }
                                d.fm.AnimationInit(duration);
                                AddDocument(d, effectType);
                            }
                            f.Dispose();
                        }
                        return;
                    case EffectType.HelpIndex:
                        ShowHelp(effectType);
                        return;
                    case EffectType.HelpAbout:
                        new FormAbout(staticVariables).ShowDialog(this);
                        return;
                    case EffectType.HelpEnterKey:
                        {
                            FormSignUp f = new FormSignUp(staticVariables);
                            f.ShowDialog(this);
                            SetLanguage(f.language);
                            f.Dispose();
                        }
                        return;
                    case EffectType.HelpOrder:
                        Utility.Order(language);
                        return;
                }
                // Help<Language> commands: the name after "Help" is parsed as a LanguageType, e.g.
                // HelpFrench is looked up as "French", and its number becomes the language.
                // HelpIndex and the other Help commands were handled above.
                LanguageType languageType;
                if (effectType.ToString().StartsWith("Help") && Enum.TryParse(effectType.ToString().Substring(4), out languageType))
                {
                    SetLanguage((int)languageType);
                    return;
                }
                // CollageCommand may take the command first; anything left needs an open document.
                if (CollageCommand(effectType) || doc == null)
                    return;
                DocumentCommand(effectType);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex, staticVariables);
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The part of Command that works on the current document.
        /// </summary>
        private void DocumentCommand(EffectType effectType)
        {
            // bm is the floating image when the selection holds one, else the layer's raster
            // image. The dialogs below preview it or work on it.
            LayerManager lm = doc.lm;
            Bitmap bm = lm.node.selected && lm.layer.floatingImg != null ? lm.layer.floatingImg : lm.RasterImage;
            // Picking a tool drops the previous one and sets the new one. It shows a round tip
            // outline for Dab tools and checks only that tool's button. The two pen tools go on
            // into the switch, which opens their settings.
            if (tools.ContainsKey(effectType))
            {
                UnSelectTools(false);
                tool = effectType;
                BrushSelectionFrame = tools[tool] == ToolKind.Dab ? BrushTipType.Round : BrushTipType.None;
                foreach (ToolStripItem item in toolStripTools.Items)
                    ((ToolStripButton)item).Checked = (EffectType)item.Tag == tool;
                if (!IsClipArtPen)
                    return;
            }
            switch (effectType)
            {
                case EffectType.FileSave:
                    // Save asks for a name when the document has no path or its file no longer
                    // exists.
                    Save(doc.Path.Length == 0 || !File.Exists(doc.Path));
                    break;
                case EffectType.FileSaveAs:
                    Save(true);
                    break;
                case EffectType.FileClose:
                    CloseDocument(doc);
                    break;
                case EffectType.FileCloseAll:
                    // CloseDocument shows another document after each close, so this loops until
                    // none is left or a close is refused.
                    while (doc != null && CloseDocument(doc))
                    {
                    }
                    break;
                case EffectType.FilePageSetup:
                    // Page setup works on the same printDocument that Print later prints.
                    pageSetupDialog.Document = printDocument;
                    pageSetupDialog.ShowDialog(this);
                    break;
                case EffectType.FilePrintPreview:
                case EffectType.FilePrint:
                    Print(effectType == EffectType.FilePrintPreview);
                    break;
                case EffectType.EditUndo:
                    doc.Undo();
                    break;
                case EffectType.EditRedo:
                    doc.Redo();
                    break;
                case EffectType.EditUndoAll:
                    // Undo All goes to step 0, and Redo All to the last step, Count - 1.
                    doc.UndoRedo(0);
                    break;
                case EffectType.EditRedoAll:
                    doc.UndoRedo(doc.history.Count - 1);
                    break;
                case EffectType.EditReload:
                    doc.Reload();
                    break;
                case EffectType.RepeatLastAction:
                    if (lastFilter != null)
                        doc.Apply(lastFilter);
                    break;
                case EffectType.EditCopy:
                case EffectType.EditCut:
                    {
                        // Cut lifts the selected pixels out of the layer; copy takes the floating
                        // image, the selected rectangle or the whole layer.
                        Bitmap copy;
                        // Cut needs a selection with nothing floating yet and a successful
                        // CopyPixels(true), which lifts the pixels into floatingImg; they are
                        // cloned before the floating layer is let go. Copy clips a selection to
                        // the image, e.g. (-10, -10, 50, 50) on a 100×100 image copies (0, 0, 40,
                        // 40).
                        if (effectType == EffectType.EditCut)
                        {
                            if (!lm.node.selected || lm.layer.floatingImg != null || !doc.CopyPixels(true))
                                break;
                            copy = MyImage.Clone(lm.layer.floatingImg);
                            lm.UnSelectFloatingLayer();
                            UpdateCurrentDoc(true);
                        }
                        else if (lm.node.selected && lm.node.ValidSelection && lm.layer.floatingImg == null)
                            copy = MyImage.Clone(bm, RectangleF.Intersect(lm.node.selection0, new RectangleF(0, 0, bm.Width, bm.Height)));
                        else
                            copy = MyImage.Clone(bm);
                        // The copy leaves the program stamped, as a saved image does.
                        if (staticVariables.regType == RegistrationType.UnRegistered && !Watermarker.Draw(copy, true))
                            break;
                        Clipboard.SetImage(copy);
                        // Kept for pasting when the clipboard gives no image back.
                        copied = copy;
                    }
                    break;
                case EffectType.EditPaste:
                    // The pasted image becomes a new raster layer over the current one, with the
                    // same fallback to the last copy.
                    if (Clipboard.ContainsImage())
                        NewLayer(LayerType.Raster, new Bitmap(Clipboard.GetImage() ?? copied), effectType);
                    break;
                case EffectType.ViewZoomIn:
                case EffectType.ViewZoomOut:
                    {
                        // i becomes the first step not below the zoom, or the last step. Zoom In
                        // takes that step when it is above the zoom, else the next one; Zoom Out
                        // takes the one before, never going under 5. At 100 they give 150 and 75;
                        // after a fit at 63 they give 75 and 50.
                        int i = 0;
                        while (i < zoomSteps.Length - 1 && zoomSteps[i] < doc.Scale)
                            i++;
                        i = effectType == EffectType.ViewZoomIn ? Math.Min(zoomSteps.Length - 1, zoomSteps[i] > doc.Scale ? i : i + 1) : Math.Max(0, i - 1);
                        SetScale(zoomSteps[i]);
                    }
                    break;
                case EffectType.ViewActualSize:
                    SetScale(100);
                    break;
                case EffectType.ViewFitToWindow:
                    SetScale(FitScale());
                    break;
                case EffectType.ViewGrid:
                    // The grid is kept per document, and only the overlay is repainted.
                    doc.grid = !doc.grid;
                    workspace.RePaint(false);
                    break;
                case EffectType.ViewSnapToGrid:
                    doc.snapToGrid = !doc.snapToGrid;
                    break;
                case EffectType.ViewFullScreen:
                    {
                        FormFullScreen f = new FormFullScreen(this);
                        f.ShowDialog(this);
                        f.Dispose();
                    }
                    break;
                case EffectType.Crop:
                case EffectType.CropNonRectangular:
                    {
                        // Cropping needs a valid selection.
                        if (!lm.node.selected || !lm.node.ValidSelection)
                            break;
                        CropForm f = new CropForm();
                        f.Init();
                        // Crop runs without the dialog, filling with Transparent and without
                        // antialias. The non-rectangular crop asks for its fill colour and
                        // antialias.
                        if (effectType == EffectType.Crop || f.ShowDialog(this) == DialogResult.OK)
                        {
                            Document crop = doc.Crop(doc.Path, effectType == EffectType.Crop ? Color.Transparent : f.FillColor, effectType != EffectType.Crop && f.Antialias);
                            if (crop != null)
                            {
                                // The cropped document's data replaces doc's as one document step,
                                // and the layer panel and view are rebuilt.
                                doc.SetData(crop, false);
                                doc.history.AddDocument(effectType);
                                doc.lm.UnSelectFloatingLayer();
                                UpdateLayerContainer(true);
                                UpdateCurrentDoc(true);
                            }
                        }
                        f.Dispose();
                    }
                    break;
                case EffectType.Rotate90:
                    doc.FlipRotate(RotateFlipType.Rotate90FlipNone);
                    break;
                case EffectType.Rotate180:
                    doc.FlipRotate(RotateFlipType.Rotate180FlipNone);
                    break;
                case EffectType.Rotate270:
                    doc.FlipRotate(RotateFlipType.Rotate270FlipNone);
                    break;
                case EffectType.FlipHorizontal:
                    doc.FlipRotate(RotateFlipType.RotateNoneFlipX);
                    break;
                case EffectType.Resize:
                case EffectType.CanvasSize:
                    // Resize and Canvas Size change every layer at once.
                    ResizeAll(effectType, bm);
                    break;
                case EffectType.LayerNewRasterLayer:
                case EffectType.LayerNewVectorLayer:
                    NewLayer(effectType == EffectType.LayerNewRasterLayer ? LayerType.Raster : LayerType.Vector, null, effectType);
                    break;
                case EffectType.LayerNewGroup:
                    lm.GroupNew();
                    LayersChanged(effectType, true);
                    break;
                case EffectType.LayerDuplicate:
                    lm.Duplicate();
                    LayersChanged(effectType, true);
                    break;
                case EffectType.LayerDelete:
                    // -1 is the background, which is not deleted here. The layer panel deletes by
                    // the current node's position in expandedIndices.
                    if (lm.nodeIndex != -1)
                        layerContainer.LayerDelete(Array.IndexOf(lm.expandedIndices, lm.nodeIndex));
                    break;
                case EffectType.LayerMoveUp:
                    // Moves report whether the stack changed, and only a change becomes an undo
                    // step.
                    LayersChanged(effectType, lm.MoveUp());
                    break;
                case EffectType.LayerMoveDown:
                    LayersChanged(effectType, lm.MoveDown());
                    break;
                case EffectType.LayerBringToFront:
                    LayersChanged(effectType, lm.BringToFront());
                    break;
                case EffectType.LayerSendToBack:
                    LayersChanged(effectType, lm.SendToBack());
                    break;
                case EffectType.LayerMergeDown:
                    // A floating image or text is put down first, so the merge includes it.
                    CommitFloating();
                    LayersChanged(effectType, lm.MergeDown());
                    break;
                case EffectType.LayerMergeVisible:
                case EffectType.LayerFlattenImage:
                    CommitFloating();
                    LayersChanged(effectType, lm.Merge(effectType == EffectType.LayerMergeVisible));
                    break;
                case EffectType.LayerMergeGroup:
                    CommitFloating();
                    LayersChanged(effectType, lm.MergeGroup(false));
                    break;
                case EffectType.LayerShowAll:
                case EffectType.LayerHideAll:
                    // Showing or hiding all layers is not kept as an undo step.
                    lm.ShowAll(effectType == EffectType.LayerShowAll);
                    LayersChanged(effectType, false);
                    break;
                case EffectType.LayerApplyToBackground:
                    // A raster layer is applied to the background as an undo step; otherwise
                    // ApplyToBackground runs without one.
                    if (lm.nodeIndex != -1 && lm.CurLayer.IsRaster)
                    {
                        lm.ApplyRasterToBackground();
                        LayersChanged(effectType, true);
                    }
                    else
                    {
                        lm.ApplyToBackground();
                        LayersChanged(effectType, false);
                    }
                    break;
                case EffectType.CmdConvertToRasterLayer:
                    lm.ConvertToRaster();
                    LayersChanged(effectType, true);
                    break;
                case EffectType.LayerProperties:
                    {
                        LayerPropertiesForm f = new LayerPropertiesForm();
                        // nodeIndex -1 stands for the background node, whose name comes from
                        // bgNode.
                        f.Init(lm.nodeIndex == -1 ? lm.bgNode.Name : lm.CurNode.Name, lm.Opacity(lm.nodeIndex), lm.Visible(lm.nodeIndex));
                        // The panel and view refresh only when SetLayerProperties reports a
                        // change.
                        if (f.ShowDialog(this) == DialogResult.OK && lm.SetLayerProperties(lm.nodeIndex, f.LayerName, f.LayerOpacity, f.LayerVisible))
                        {
                            UpdateLayerContainer(true);
                            workspace.RePaint();
                        }
                        f.Dispose();
                    }
                    break;
                case EffectType.SelectionSelectAll:
                    doc.SelectAll();
                    break;
                case EffectType.SelectionUnselect:
                    // A floating image or text is put down on its layer before the selection goes.
                    CommitFloating();
                    UnSelect(true, true);
                    break;
                case EffectType.SelectionInvertSelection:
                    // Inverting keeps the selection's shape and only toggles its invertSelection
                    // flag.
                    lm.node.invertSelection = !lm.node.invertSelection;
                    workspace.RePaint(true);
                    break;
                case EffectType.AnimationConvertImageToAnimation:
                    if (!doc.IsAnimation)
                    {
                        ConvertToAnimationForm f = new ConvertToAnimationForm();
                        DialogResult dr = f.ShowDialog(this);
                        // Yes calls AnimationInit and OK calls AnimationInitPerLayer, both with
                        // 200. Any other answer changes nothing and records no step.
                        if (dr == DialogResult.Yes)
                            doc.fm.AnimationInit(200);
                        else if (dr == DialogResult.OK)
                            doc.fm.AnimationInitPerLayer(200);
                        if (dr == DialogResult.Yes || dr == DialogResult.OK)
                            AnimationChanged(effectType);
                        f.Dispose();
                    }
                    break;
                case EffectType.AnimationConvertToImage:
                    if (doc.IsAnimation)
                    {
                        doc.fm.AnimationConvertToImage();
                        AnimationChanged(effectType);
                    }
                    break;
                case EffectType.AnimationDuplicateFrame:
                    AnimationDuplicateFrame();
                    break;
                case EffectType.AnimationDeleteFrame:
                    AnimationDeleteFrame();
                    break;
                case EffectType.AnimationMoveFrameLeft:
                    AnimationMoveFrameLeft();
                    break;
                case EffectType.AnimationMoveFrameRight:
                    AnimationMoveFrameRight();
                    break;
                case EffectType.AnimationReverseFrames:
                    doc.fm.AnimationReverse();
                    AnimationFrameIndexChanged(true);
                    break;
                case EffectType.AnimationTween:
                    if (doc.IsAnimation)
                    {
                        TweenForm f = new TweenForm();
                        f.Init(doc);
                        if (f.ShowDialog(this) == DialogResult.OK)
                        {
                            doc.fm.AnimationTween(f.FrameCount, f.WithNext, f.Duration, f.AllLayers, f.TweenLayer, f.TweenPosition, f.TweenAngle, f.TweenOpacity);
                            AnimationFrameIndexChanged(true);
                        }
                        f.Dispose();
                    }
                    break;
                case EffectType.AnimationLayerFrameProperties:
                    if (doc.IsAnimation)
                    {
                        LayerFrameForm f = new LayerFrameForm();
                        f.Init(lm.nodeIndex == -1 ? lm.bgNode.Name : lm.CurNode.Name);
                        if (f.ShowDialog(this) == DialogResult.OK)
                        {
                            doc.fm.AnimationLayerFrameProperties(f.AllFrames, f.AllLayers, lm.nodeIndex, f.LayerVisible, f.LayerOpacity);
                            AnimationFrameIndexChanged(true);
                        }
                        f.Dispose();
                    }
                    break;
                case EffectType.AnimationExportToGif:
                case EffectType.AnimationExportToAVI:
                case EffectType.AnimationExportAllFrames:
                    if (doc.IsAnimation)
                    {
                        // The extension names the dialog filter, e.g. gif gives "GIF
                        // (*.gif)|*.gif". The suggested name is the document's file name without
                        // extension, empty when untitled.
                        string ext = effectType == EffectType.AnimationExportToGif ? "gif" : effectType == EffectType.AnimationExportToAVI ? "avi" : "png";
                        SaveFileDialog dialog = new SaveFileDialog();
                        dialog.Filter = ext.ToUpper() + " (*." + ext + ")|*." + ext;
                        dialog.FileName = Path.GetFileNameWithoutExtension(doc.Path);
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                        {
                            // Command resets the cursor once DocumentCommand returns.
                            Cursor = Cursors.WaitCursor;
                            // GIF and AVI are written by the document; any other export writes
                            // every frame as PNG with the saved quality, threshold and dithering.
                            if (effectType == EffectType.AnimationExportToGif)
                                doc.AnimationExportToGif(dialog.FileName, progressBar);
                            else if (effectType == EffectType.AnimationExportToAVI)
                                doc.AnimationExportToAvi(dialog.FileName, doc.Width, doc.Height);
                            else
                                doc.AnimationSaveFrames(dialog.FileName, "PNG", quality, threshold, dithering);
                        }
                        dialog.Dispose();
                    }
                    break;
                case EffectType.EffectBrowser:
                    {
                        EffectBrowserForm f = new EffectBrowserForm(this);
                        f.Image = bm;
                        f.BuildTree();
                        // Set while the browser is open, so that with the effect brush selected
                        // the chosen effect is kept for the brush, as in the default case.
                        doc.isEffectBrush = tool == EffectType.Effectbrush;
                        if (f.ShowDialog(this) == DialogResult.OK && f.Filter != null)
                            doc.Apply(f.Filter);
                        doc.isEffectBrush = false;
                        f.Dispose();
                    }
                    break;
                case EffectType.VelnefenWarhol:
                case EffectType.Multiply:
                    {
                        VelnefenWarholForm f = new VelnefenWarholForm(this, staticVariables, ShowHelp, effectType == EffectType.Multiply);
                        // The dialog gets every open document's flat image, name and BasicWarhol
                        // in WarholDocs order, plus doc's own BasicWarhol and its path.
                        f.Init(false, new CollageMaker.CollageControl(), images, imageNames, GetBasicWarhol(0), doc.GetBasicWarhol(0), doc.Path);
                        f.Image = bm;
                        DialogResult dr = f.ShowDialog(this);
                        // OK replaces the image with the result through a CloneImage filter; Yes
                        // puts the result in as layers.
                        if (dr == DialogResult.OK && f.Image != null)
                            doc.Apply(new CloneImage(effectType, f.Image));
                        else if (dr == DialogResult.Yes)
                            ApplyEffectAsLayers(effectType, f.bgImage, f.GetLayerInfo(), false);
                        f.Dispose();
                    }
                    break;
                case EffectType.D3Object:
                // The planet types share the 3D dialog, and only D3Object maps the current image
                // onto the object. The result is made at the document's size and resolution.
                case EffectType._PLANET:
                case EffectType._PLANET_NO_RING:
                case EffectType._PLANET_RING:
                    {
                        D3ObjectForm f = new D3ObjectForm(this);
                        f.Init(effectType);
                        f.MapImage = effectType == EffectType.D3Object ? bm : null;
                        if (f.ShowDialog(this) == DialogResult.OK)
                            doc.SetImage(f.Apply(true, doc.Width, doc.Height, doc.HorizontalResolution, doc.VerticalResolution), true, effectType, InterpolationMode.Default);
                        f.Dispose();
                    }
                    break;
                case EffectType.ClipArt:
                    {
                        ClipArtForm f = new ClipArtForm(this);
                        f.Init();
                        // The filter stored in doc is reused when it is a ClipArt; otherwise a new
                        // one gets the current clip-art list.
                        f.Filter = doc.GetFilter(effectType) as ClipArt ?? new ClipArt(effectType) { clipArtItems = clipArtItems };
                        f.Image = bm;
                        if (f.ShowDialog(this) == DialogResult.OK)
                            doc.Apply(f.Filter);
                        f.Dispose();
                    }
                    break;
                case EffectType.ClipArtPen:
                case EffectType.MagicPen:
                    {
                        // The pen's settings: on OK it stays the tool, and each stroke stamps
                        // with it (EndTool); the dialog previews it along a test curve.
                        ClipArtPenForm f = new ClipArtPenForm();
                        f.Init();
                        // The pen stored in doc is reused when it is a ClipArtPen; otherwise a new
                        // one is made for the matching pen type with the clip-art list.
                        ClipArtPen pen = doc.GetFilter(effectType) as ClipArtPen ?? new ClipArtPen(effectType == EffectType.ClipArtPen ? EffectType.CLIPART_PEN : EffectType.MAGIC_PEN, clipArtItems);
                        pen.Preview = true;
                        f.Filter = pen;
                        f.Image = bm;
                        // OK keeps the pen as doc.clipartPen, with the tool set above; Cancel
                        // drops the tool.
                        if (f.ShowDialog(this) == DialogResult.OK)
                            doc.clipartPen = pen;
                        else
                            UnSelectTools(true);
                        pen.Preview = false;
                        f.Dispose();
                    }
                    break;
                case EffectType.SolidColor:
                    {
                        SolidColorForm f = new SolidColorForm();
                        f.Init();
                        f.Filter = doc.GetFilter(effectType);
                        f.Image = bm;
                        if (f.ShowDialog(this) == DialogResult.OK)
                            doc.Apply(f.Filter);
                        f.Dispose();
                    }
                    break;
                case EffectType.FrameBrush:
                    {
                        BrushForm f = new BrushForm();
                        f.Init();
                        f.Filter = doc.GetFilter(effectType) as FrameBrush;
                        f.Image = bm;
                        if (f.ShowDialog(this) == DialogResult.OK)
                            doc.Apply(f.Filter);
                        f.Dispose();
                    }
                    break;
                case EffectType.AdvancedMultiply:
                    {
                        AdvancedMultiplyForm f = new AdvancedMultiplyForm();
                        f.Init();
                        f.Image = bm;
                        if (f.ShowDialog(this) == DialogResult.OK)
                            doc.Apply(f.Filter);
                        f.Dispose();
                    }
                    break;
                case EffectType.ContentAwareFill:
                    {
                        ContentAwareFillForm f = new ContentAwareFillForm(staticVariables, ShowHelp);
                        f.Init();
                        f.Filter = doc.GetFilter(effectType) as ContentAwareFill;
                        f.Image = bm;
                        if (f.ShowDialog(this) == DialogResult.OK)
                            doc.Apply(f.Filter);
                        f.Dispose();
                    }
                    break;
                default:
                    // With the effect brush the effect picked is not applied: Document.Apply
                    // swallows its apply and keeps it as the last filter, which the brush paints.
                    doc.isEffectBrush = tool == EffectType.Effectbrush;
                    // The preview works on the collage photo when IsCollage is set, else on bm.
                    previewHandler.Preview(this, doc, doc.filterCollection, effectType, IsCollage ? CollagePhoto : bm, clipArtItems, true);
                    doc.isEffectBrush = false;
                    break;
            }
        }

        /// <summary>
        /// Adds a layer over the current one and makes it current: a raster layer of the image's
        /// size, holding pasted when it is given, or an empty vector layer.
        /// </summary>
        private void NewLayer(LayerType layerType, Bitmap pasted, EffectType effectType)
        {
            // A raster layer without a pasted image gets a blank one of the document's size and
            // resolution. A pasted image is passed on its own, and a vector layer gets neither.
            Bitmap bm = layerType == LayerType.Raster && pasted == null ? MyImage.NewImage(doc.Width, doc.Height, doc.HorizontalResolution, doc.VerticalResolution) : null;
            int index = doc.lm.New(layerType, bm, pasted, true);
            // New returns -1 when no layer was added. The current layer then stays and no undo
            // step is kept, though the view still refreshes.
            if (index != -1)
                doc.lm.nodeIndex = index;
            LayersChanged(effectType, index != -1);
        }

        /// <summary>
        /// Resizes the picture, or its canvas, with all its layers as one undo step, to what the
        /// user gives in the effect's dialog; a resize starts at the picture's own size. The
        /// dialog gets no document, so it only keeps the confirmed filter, applied here.
        /// </summary>
        private void ResizeAll(EffectType effectType, Bitmap bm)
        {
            // When the stored filter is a Resize, its new size starts at the picture's size, e.g.
            // 800×600, rather than at the last values used.
            RenleZa.Resize resize = doc.GetFilter(effectType) as RenleZa.Resize;
            if (resize != null)
            {
                resize.NewWidth = doc.Width;
                resize.NewHeight = doc.Height;
            }
            // Preview returns true when the dialog is confirmed; the filter it kept is then
            // applied to every layer as one step.
            if (previewHandler.Preview(this, null, doc.filterCollection, effectType, bm, clipArtItems, true))
            {
                doc.ApplyAll(doc.GetFilter(effectType));
                UpdateLayerContainer(true);
            }
        }

        /// <summary>
        /// Records a change of the layer stack as one undo step and shows it.
        /// </summary>
        private void LayersChanged(EffectType effectType, bool addToHistory)
        {
            // Any floating layer is let go before the change is recorded.
            doc.lm.UnSelectFloatingLayer();
            if (addToHistory)
                doc.history.AddLayers(effectType);
            UpdateLayerContainer(true);
            workspace.RePaint();
        }

        private void SetLanguage(int lang)
        {
            // The same language is a no-op. A new one is stored, and the constructor reads it at
            // the next start.
            if (lang == staticVariables.language)
                return;
            staticVariables.language = lang;
            settings.SetInt32("Language", lang);
        }

        /// <summary>
        /// Generates a fractal in the fractal dialog and applies it to the image, or to a new
        /// image when none is open.
        /// </summary>
        private void Fractal(EffectType effectType)
        {
            FractalLibrary.FormMain f = new FractalLibrary.FormMain(staticVariables);
            // Mandelbrot and Julia map to their fractal types; UltimateFractal opens with None.
            f.Init(staticVariables.languageType, effectType == EffectType.MandelbrotFractal ? FractalLibrary.FractalType.Mandelbrot :
                effectType == EffectType.JuliaFractal ? FractalLibrary.FractalType.Julia : FractalLibrary.FractalType.None);
            if (f.ShowDialog(this) == DialogResult.OK)
            {
                // With no document open, a new white 1024×768 image at resolution 180 receives the
                // fractal.
                if (doc == null)
                    AddDocument(new Document(this, "", MyImage.NewImage(1024, 768, Color.White, 180, 180)), effectType);
                doc.Apply(f.Filter);
            }
            f.Dispose();
        }

        #endregion

        #region Documents

        private void NewImage(bool animation)
        {
            NewImageForm f = new NewImageForm(this);
            f.Init(animation);
            if (f.ShowDialog(this) == DialogResult.OK)
            {
                Bitmap bm = null;
                // An animation can start from an image file. When none is loaded, a blank image of
                // the chosen size, colour and resolution is made.
                if (animation && f.radioOpenImage.Checked && f.txtImage.Text.Length > 0)
                    bm = Util.FromFile(this, f.txtImage.Text);
                if (bm == null)
                    bm = MyImage.NewImage(f.ImageWidth, f.ImageHeight, f.ImageColor, f.ImageResolution, f.ImageResolution);
                Document d = new Document(this, "", bm);
                // The new animation gets the chosen frame count and duration.
                if (animation)
                    d.fm.AnimationInit(f.FrameCount, f.Duration, true);
                AddDocument(d, animation ? EffectType.AnimationNew : EffectType.FileNew);
            }
            f.Dispose();
        }

        /// <summary>
        /// Asks for image files and opens each of them.
        /// </summary>
        public void Open()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = MyImage.OpenDialogFilter();
            dialog.Multiselect = true;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Each file opens on its own, and OpenFile catches its errors, so one bad file
                // does not stop the rest.
                foreach (string file in dialog.FileNames)
                    OpenFile(file);
            }
            dialog.Dispose();
        }

        public void OpenFile(string fileName)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // The Document constructor loads the file. Only a successful load is added and put
                // in the recent list.
                AddDocument(new Document(this, fileName, false, false, progressBar), EffectType.FileOpen);
                mostRecentFiles.AddMru(settings, fileName, null, false);
            }
            catch (Exception ex)
            {
                // A file that fails to open is reported and taken off the recent list.
                MyMsgBox.ErrorBoxOpen(this, ex, fileName, staticVariables);
                mostRecentFiles.RemoveMru(settings, fileName);
            }
            progressBar.Value = 0;
            Cursor = Cursors.Default;
        }

        private void AddDocument(Document d, EffectType effectType)
        {
            // The document's first history step is the command that opened it.
            docs.Add(d);
            d.history.AddDocument(effectType);
            SetDoc(d);
            // Zoom fits the window but never goes past 100, e.g. a 4000-pixel-wide image in a
            // 1000-pixel workspace opens at 25, and a small image opens at 100.
            SetScale(Math.Min(100, FitScale()));
        }

        /// <summary>
        /// Closes a document, after offering to save its changes; false when saving failed or was
        /// cancelled.
        /// </summary>
        private bool CloseDocument(Document d)
        {
            // A changed document is shown first, so the question refers to it. Yes saves it, with
            // a name dialog when it has no path, and a failed or cancelled save keeps it open and
            // returns false. No closes it unsaved.
            if (d.IsDirty)
            {
                SetDoc(d);
                if (MyMsgBox.AskYesNo(this, LP.Text(language, LanguageItem.MSG_ASK_SAVE), staticVariables) == DialogResult.Yes && !Save(d.Path.Length == 0))
                    return false;
            }
            // The animation is stopped and the document removed and disposed. The last one left is
            // then shown, or none.
            d.AnimationStop();
            docs.Remove(d);
            d.Dispose(true);
            SetDoc(docs.Count > 0 ? docs[docs.Count - 1] : null);
            return true;
        }

        /// <summary>
        /// Saves doc in the format of its extension (PAS when it has none), asking for a name when
        /// asked or when it has none, and for the quality of JPG and GIF.
        /// </summary>
        private bool Save(bool saveAs)
        {
            string fileName = doc.Path;
            if (saveAs || fileName.Length == 0)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "Pop Art Studio Files (*.pas)|*.pas|" + MyImage.SaveDialogFilter();
                // The filter starts at the current format, which is PAS for an untitled image.
                dialog.FilterIndex = MyImage.SaveDialogFilterIndex(FileFormat(fileName));
                dialog.FileName = Path.GetFileNameWithoutExtension(fileName);
                dialog.AddExtension = true;
                DialogResult dr = dialog.ShowDialog(this);
                // The name is read before the dialog is disposed; a cancel or an empty name saves
                // nothing.
                fileName = dialog.FileName;
                dialog.Dispose();
                if (dr != DialogResult.OK || fileName.Length == 0)
                    return false;
            }
            return Save(fileName);
        }

        public bool Save(string fileName)
        {
            // A floating image or text is put down and the selection dropped before saving.
            if (CommitFloating())
                UnSelect(true, true);
            string format = FileFormat(fileName);
            // JPG asks for quality, and GIF (unless the document is an animation) for threshold
            // and dithering, each previewed on the flat image. Cancelling either dialog stops the
            // save.
            if (format == "JPG" && !MyImage.JPGQuality(this, ref jpgForm, staticVariables, doc.lm.GetFlatImage(), ref quality))
                return false;
            if (format == "GIF" && !doc.IsAnimation && !MyImage.GIFQuality(this, ref gifForm, staticVariables, doc.lm.GetFlatImage(), ref threshold, ref dithering))
                return false;
            Cursor = Cursors.WaitCursor;
            try
            {
                // A picture file holds the background only, so the layers are flattened into it
                // first, as an undo step.
                if (format != "PAS" && format != "PSD" && !doc.IsAnimation && doc.lm.nodeCount > 0 && doc.lm.Merge(false))
                {
                    // Merge(false) flattens as Layer > Flatten does, and is recorded as that step;
                    // PAS and PSD files and animations keep their layers.
                    doc.history.AddLayers(EffectType.LayerFlattenImage);
                    UpdateLayerContainer(true);
                }
                doc.Save(fileName, format, quality, threshold, dithering, progressBar);
                mostRecentFiles.AddMru(settings, fileName, null, false);
                // The title is redrawn with the new name.
                SetTitle();
                return true;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxSave(this, ex, fileName, staticVariables);
            }
            finally
            {
                // Runs on success and on error, so the progress bar and cursor are reset in both
                // cases.
                progressBar.Value = 0;
                Cursor = Cursors.Default;
            }
            return false;
        }

        /// <summary>
        /// A floating image or the text being edited is put down on its layer (on a new layer over
        /// the background), as Selection > Unselect puts it down; true when there was one.
        /// </summary>
        private bool CommitFloating()
        {
            LayerManager lm = doc.lm;
            // There is nothing to put down without a selection that holds a floating image or
            // text.
            if (!lm.node.selected || (lm.layer.floatingImg == null && !lm.node.showText))
                return false;
            lm.Commit(EffectType.LAYER_DESELECT, false, "", true);
            UpdateLayerContainer(true);
            return true;
        }

        /// <summary>
        /// The format of a file name: the last three letters of its extension ("x.jpeg" gives
        /// PEG, as MyImage.Save reads it), PAS when it has none.
        /// </summary>
        private static string FileFormat(string fileName)
        {
            // E.g. "a.png" gives PNG, "a.tiff" gives IFF, "a.gz" gives GZ because Math.Max keeps
            // short extensions whole, and "a" gives PAS.
            string ext = Path.GetExtension(fileName).TrimStart('.').ToUpper();
            return ext.Length == 0 ? "PAS" : ext.Substring(Math.Max(0, ext.Length - 3));
        }

        private void Print(bool preview)
        {
            // The previous flat image is freed before a new one is taken.
            Utility.DisposeImage(ref printImg);
            printImg = doc.lm.GetFlatImage();
            // A printed image is stamped as a saved one is.
            if (staticVariables.regType == RegistrationType.UnRegistered && !Watermarker.Draw(printImg, true))
                return;
            if (preview)
            {
                PrintPreviewDialog dialog = new PrintPreviewDialog();
                dialog.Document = printDocument;
                dialog.SetBounds(0, 0, 800, 600);
                dialog.ShowDialog(this);
                dialog.Dispose();
            }
            else
            {
                PrintDialog dialog = new PrintDialog();
                dialog.Document = printDocument;
                dialog.UseEXDialog = true;
                // Print raises PrintPage, which draws printImg.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    printDocument.Print();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Prints the image at its resolution, shrunk to the margins when it is larger.
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            e.HasMorePages = false;
            Rectangle marginRect = e.MarginBounds;
            // The image size in hundredths of an inch, the unit of MarginBounds; e.g. 3000×2000
            // pixels at 300 dpi is 1000×667.
            float width = printImg.Width * 100f / printImg.HorizontalResolution;
            float height = printImg.Height * 100f / printImg.VerticalResolution;
            // The ratio is at most 1, so images are only shrunk. Within 650×900 margins that image
            // gets ratio 0.65 and prints at 650×433. A smaller image prints at its own size,
            // always on one page.
            float ratio = Math.Min(1, Math.Min(marginRect.Width / width, marginRect.Height / height));
            e.Graphics.DrawImage(printImg, new Rectangle(marginRect.Left, marginRect.Top, (int)(width * ratio), (int)(height * ratio)));
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes the documents one by one. A refused close cancels the shutdown; the documents
            // closed before it stay closed.
            while (doc != null)
            {
                if (!CloseDocument(doc))
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// The flat image of every open document, for the Warhol dialog, in the order of WarholDocs.
        /// </summary>
        public Bitmap[] images
        {
            // Each read flattens every document anew. images, imageNames and GetBasicWarhol all
            // follow WarholDocs, so their indices match.
            get
            {
                List<Document> list = WarholDocs();
                Bitmap[] bms = new Bitmap[list.Count];
                for (int i = 0; i < list.Count; i++)
                    bms[i] = list[i].lm.GetFlatImage();
                return bms;
            }
        }

        public string[] imageNames
        {
            get
            {
                List<Document> list = WarholDocs();
                string[] names = new string[list.Count];
                for (int i = 0; i < list.Count; i++)
                    names[i] = DocName(list[i]);
                return names;
            }
        }

        public BasicWarhol[] GetBasicWarhol(int filter)
        {
            List<Document> list = WarholDocs();
            BasicWarhol[] basicWarhol = new BasicWarhol[list.Count];
            for (int i = 0; i < list.Count; i++)
                basicWarhol[i] = list[i].GetBasicWarhol(filter);
            return basicWarhol;
        }

        /// <summary>
        /// The open documents as the Warhol dialog reads them: the current one first (its
        /// picture), then the others from the last opened to the first, so that a picture opened
        /// from the dialog comes first and the one before it second.
        /// </summary>
        private List<Document> WarholDocs()
        {
            // E.g. docs A, B, C with B shown give B, C, A. With no document shown, Remove finds
            // nothing and the list is only reversed.
            List<Document> list = new List<Document>(docs);
            list.Reverse();
            if (list.Remove(doc))
                list.Insert(0, doc);
            return list;
        }

        private string DocName(Document d)
        {
            // Untitled when the document has no path, else its file name.
            return d.Path.Length == 0 ? LP.Text(language, LanguageItem.Untitled) : Path.GetFileName(d.Path);
        }

        /// <summary>
        /// Frees the cached pictures of the documents not shown, when drawing ran out of memory.
        /// </summary>
        public void OutOfMemory()
        {
            // Only the documents not shown lose their layer pictures before the collection runs.
            foreach (Document d in docs)
                if (d != doc)
                    d.lm.ClearLayerPictures();
            GC.Collect();
        }

        public void LoadClipart()
        {
            // The list is cleared and refilled in place; Load runs only when CreateFile returns
            // true.
            clipArtItems.Clear();
            ClipArtIO clipArtIO = new ClipArtIO();
            if (clipArtIO.CreateFile())
                clipArtIO.Load(clipArtItems, "", null);
        }

        #endregion

        #region View

        /// <summary>
        /// Makes d the document shown, in every panel.
        /// </summary>
        public void SetDoc(Document d)
        {
            // The same non-null document only gets its layout refreshed; SetDoc(null) with no
            // document open still runs the full path.
            if (d == doc && d != null)
            {
                UpdateCurrentDoc(true);
                return;
            }
            // Every view is pointed at d, null included, and the history list is rebuilt.
            doc = d;
            picMain.Doc = d;
            navigator.Doc = d;
            rulerH.Doc = rulerV.Doc = d;
            layerContainer.Document = d;
            SetControls();
            UpdateHistory(true);
            SetTitle();
            UpdateCurrentDoc(true);
        }

        public void SetTitle()
        {
            // E.g. the program name and version followed by " - photo.png *" while the document
            // has unsaved changes.
            Text = settings.NAME_VERSION + (doc == null ? "" : " - " + DocName(doc) + (doc.IsDirty ? " *" : ""));
        }

        /// <summary>
        /// Shows the frames strip for an animation.
        /// </summary>
        public void SetControls()
        {
            bool isAnimation = doc != null && doc.IsAnimation;
            // The frames strip is given the document only when it differs from the one the strip
            // holds.
            if (isAnimation && animationControl.framesControl.Doc != doc)
                animationControl.framesControl.Doc = doc;
            panelAnimation.Visible = isAnimation;
        }

        public void UpdateCurrentDoc()
        {
            UpdateCurrentDoc(false);
        }

        /// <summary>
        /// Places the picture in the workspace at the zoom of doc (centred when it fits, else at
        /// the scroll position) and repaints.
        /// </summary>
        public void UpdateCurrentDoc(bool updateLayers)
        {
            // Nothing is laid out before the workspace exists.
            if (workspace == null)
                return;
            // updating stops the scroll bars' ValueChanged handlers, which setting Maximum can
            // raise, from calling back in here.
            updating = true;
            Size client = workspace.ClientSize;
            // The size of the picture at the current zoom, e.g. 800×600 at 150 is 1200×900.
            Size size = doc == null ? Size.Empty : new Size((int)(doc.Width * doc.Scale / 100f), (int)(doc.Height * doc.Scale / 100f));
            // With LargeChange set to the client size and Maximum to the size less one, a bar's
            // top value is the size minus the client: 1200 in a 1000-pixel client scrolls from 0
            // to 200.
            hScroll.LargeChange = Math.Max(1, client.Width);
            vScroll.LargeChange = Math.Max(1, client.Height);
            hScroll.Maximum = Math.Max(0, size.Width - 1);
            vScroll.Maximum = Math.Max(0, size.Height - 1);
            // A bar works only when the picture is larger than the client in its direction.
            hScroll.Enabled = size.Width > client.Width;
            vScroll.Enabled = size.Height > client.Height;
            // When scrolled, the picture sits at minus the scroll value; otherwise it is centred,
            // e.g. a picture 600 wide in a 1000-wide client starts at 200.
            Point location = new Point(hScroll.Enabled ? -hScroll.Value : (client.Width - size.Width) / 2, vScroll.Enabled ? -vScroll.Value : (client.Height - size.Height) / 2);
            updating = false;
            picMain.VirtualSize = size;
            // The control itself stays inside the client and is no larger than it. VirtualLocation
            // keeps the true, possibly negative offset and VirtualSize the full zoomed size; e.g.
            // scrolled to 200, the control sits at 0 with a virtual offset of -200.
            picMain.Location = new Point(Math.Max(0, location.X), Math.Max(0, location.Y));
            picMain.Size = new Size(Math.Min(size.Width, client.Width), Math.Min(size.Height, client.Height));
            picMain.VirtualLocation = location;
            picMain.Visible = doc != null;
            workspace.RePaint(updateLayers);
            if (updateLayers && layerContainer != null)
                layerContainer.UpdateCurrenLayerControl();
            if (doc != null)
                SetTitle();
        }

        private float FitScale()
        {
            Size client = workspace.ClientSize;
            // The largest zoom at which the whole image fits, at least 1; e.g. 2000×1000 in a
            // 1000×700 client gives min(50, 70) = 50. doc must not be null.
            return Math.Max(1, Math.Min(client.Width * 100f / doc.Width, client.Height * 100f / doc.Height));
        }

        private void SetScale(float scale)
        {
            // With no document there is nothing to zoom.
            if (doc == null)
                return;
            doc.Scale = scale;
            UpdateCurrentDoc(true);
        }

        public void SetRulers()
        {
            rulerH.Refresh();
            rulerV.Refresh();
        }

        public void UpdateLayerContainer(bool updateAll)
        {
            // Assigning Document rebuilds the panel; otherwise only the current layer's control is
            // refreshed.
            if (updateAll || layerContainer.Document != doc)
                layerContainer.Document = doc;
            else
                layerContainer.UpdateCurrenLayerControl();
        }

        /// <summary>
        /// Lists the steps of the history; clearList rebuilds the list, otherwise only the current
        /// step moves.
        /// </summary>
        public void UpdateHistory(bool clearList)
        {
            // updating keeps listHistory_SelectedIndexChanged from undoing or redoing while the
            // list is filled and selected.
            updating = true;
            // The list is rebuilt when asked, with no document, or when its count no longer
            // matches the history. The current step is selected whenever it is in range.
            if (clearList || doc == null || listHistory.Items.Count != doc.history.Count)
            {
                listHistory.Items.Clear();
                for (int i = 0; doc != null && i < doc.history.Count; i++)
                    listHistory.Items.Add(doc.history.GetName(i));
            }
            if (doc != null && doc.history.Index < listHistory.Items.Count)
                listHistory.SelectedIndex = doc.history.Index;
            updating = false;
        }

        private void listHistory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A click by the user on another step moves the history to that step.
            if (!updating && doc != null && listHistory.SelectedIndex >= 0 && listHistory.SelectedIndex != doc.history.Index)
                doc.UndoRedo(listHistory.SelectedIndex);
        }

        public void SetLastFilter(IFilter filter)
        {
            lastFilter = filter;
        }

        public void RefreshFilter(bool updateList)
        {
            // RePaint(true) redraws the layers; updateList also refreshes the current layer's
            // control.
            workspace.RePaint(true);
            if (updateList)
                layerContainer.UpdateCurrenLayerControl();
        }

        #endregion

        #region Effects as layers

        /// <summary>
        /// Puts the result of an effect in the image as layers: bg (when there is one) becomes the
        /// current raster image and each part becomes a raster layer of its own, at its place.
        /// </summary>
        public void ApplyEffectAsLayers(EffectType effectType, Bitmap bg, List<LayerInfo> layerInfo, bool vectorize)
        {
            // Nothing happens without a document or a list of parts.
            if (doc == null || layerInfo == null)
                return;
            Cursor = Cursors.WaitCursor;
            if (bg != null)
                doc.Apply(new CloneImage(effectType, bg));
            LayerManager lm = doc.lm;
            foreach (LayerInfo info in layerInfo)
            {
                // Each part is drawn on its own blank image of the document's size and resolution.
                Bitmap bm = MyImage.NewImage(doc.Width, doc.Height, doc.HorizontalResolution, doc.VerticalResolution);
                using (Graphics g = Graphics.FromImage(bm))
                using (Brush brush = new SolidBrush(info.color))
                {
                    // Vector parts (vectorize) hold a path, polygon or rectangle in a colour.
                    if (info.bm == null)
                    {
                        // A part without a bitmap is filled in its colour. Its path is used first;
                        // else its points, as a closed curve when curve is set or as a polygon
                        // otherwise; else its rectangle.
                        if (info.path != null)
                            g.FillPath(brush, info.path);
                        else if (info.points != null && info.curve)
                            g.FillClosedCurve(brush, info.points);
                        else if (info.points != null)
                            g.FillPolygon(brush, info.points);
                        else
                            g.FillRectangle(brush, info.rect);
                    }
                    else
                    {
                        // A bitmap part is drawn at w×h when they are positive, else at its own
                        // size, rotated by angle about its centre. E.g. x 10, y 20, w 100, h 50
                        // puts the origin at (60, 45) and draws from (-50, -25).
                        int w = info.w > 0 ? info.w : info.bm.Width;
                        int h = info.h > 0 ? info.h : info.bm.Height;
                        g.TranslateTransform(info.x + w / 2f, info.y + h / 2f);
                        g.RotateTransform(info.angle);
                        g.DrawImage(info.bm, -w / 2f, -h / 2f, w, h);
                    }
                }
                // When a layer cannot be added, the rest are skipped; the layers added so far
                // still make one undo step.
                int index = lm.New(LayerType.Raster, bm, null, true);
                if (index == -1)
                    break;
                // Making each new layer current puts the next part above it, so the parts stack in
                // list order.
                lm.nodeIndex = index;
                if (!string.IsNullOrEmpty(info.name))
                    lm.GetNode(index).Name = info.name;
            }
            // All the parts together form one undo step.
            LayersChanged(effectType, true);
            Cursor = Cursors.Default;
        }

        #endregion

        #region Selection and tools

        public void Selection()
        {
            // Uses the current node's shape type.
            Selection(doc.lm.node.shapeType, true);
        }

        public void Selection(ShapeType shapeType)
        {
            Selection(shapeType, true);
        }

        /// <summary>
        /// A selection was made or changed: the text tab shows for a text layer, and the outline
        /// is redrawn.
        /// </summary>
        public void Selection(ShapeType shapeType, bool repaint)
        {
            // The text tabs show only while a text selection is active.
            tabControlSelection.Visible = doc != null && doc.lm.node.selected && doc.lm.node.showText;
            if (tabControlSelection.Visible)
            {
                textControl.UpdateControl();
                formatControl.UpdateControl();
            }
            if (repaint)
                workspace.RePaint(true);
        }

        public void UnSelect(bool unselect)
        {
            UnSelect(unselect, true, true);
        }

        public void UnSelect(bool unselect, bool updateLayers)
        {
            UnSelect(unselect, updateLayers, true);
        }

        /// <summary>
        /// Drops the selection (when unselect) and the stroke being drawn, and hides the selection
        /// tab.
        /// </summary>
        public void UnSelect(bool unselect, bool updateLayers, bool repaint)
        {
            // unselect drops the selection. The stroke points are cleared and the text tabs hidden
            // in every case.
            if (doc != null && unselect)
                doc.lm.node.selected = false;
            pencilPoints.Clear();
            tabControlSelection.Visible = false;
            if (repaint)
                workspace.RePaint(updateLayers);
        }

        public void UnSelectTools(bool repaint)
        {
            // No tool, no tip outline and no drag in progress; all tool buttons are unchecked.
            tool = EffectType.Null;
            BrushSelectionFrame = BrushTipType.None;
            mouseDownDraw = false;
            foreach (ToolStripItem item in toolStripTools.Items)
                ((ToolStripButton)item).Checked = false;
            if (repaint)
                workspace.RePaint(false);
        }

        public bool IsSelectionBrush
        {
            get { return tool == EffectType.SelectionBrush; }
        }

        public bool IsPencilOrBrush
        {
            get { return tool == EffectType.Pencil || tool == EffectType.ToolsBrush; }
        }

        public bool IsClipArtPen
        {
            get { return tool == EffectType.MagicPen || tool == EffectType.ClipArtPen; }
        }

        /// <summary>
        /// The outline of a custom brush tip: none is kept, so the frame is drawn as a rectangle.
        /// </summary>
        public GraphicsPath BrushGp(Rectangle rect)
        {
            return null;
        }

        /// <summary>
        /// Selects the text tool: a text selection is drawn next, and its tab opens at tabIndex.
        /// </summary>
        public void TextTool(bool repaint, int tabIndex)
        {
            tool = EffectType.SelectionText;
            tabControlSelection.Visible = true;
            // tabIndex is capped at the last tab, e.g. 5 opens tab 1 of the two.
            tabControlSelection.SelectedIndex = Math.Min(tabIndex, tabControlSelection.TabCount - 1);
            formatControl.UpdateControl();
            if (repaint)
                workspace.RePaint(true);
        }

        public void RandomText()
        {
            // Needs a current layer that has a text tool.
            if (doc == null || doc.lm.layer.textTool == null)
                return;
            textControl.RandomValues();
            RefreshFilter(true);
        }

        private void timerSelection_Tick(object sender, EventArgs e)
        {
            // The timer stops itself, so each Start gives a single redraw of a live selection.
            timerSelection.Stop();
            if (doc != null && doc.lm.node.selected)
                Selection(doc.lm.node.shapeType, true);
        }

        /// <summary>
        /// Starts the selected tool at the point pressed. A polygon takes a corner at each click
        /// and closes at a double click; Ctrl+click sets the point the clone stamp copies from.
        /// </summary>
        private void workspace_MouseDown(object sender, MouseEventArgs e)
        {
            ToolKind kind;
            // Only a left press on a document, with a canvas tool selected, starts anything.
            if (doc == null || e.Button != MouseButtons.Left || !tools.TryGetValue(tool, out kind))
                return;
            LayerManager lm = doc.lm;
            // With View > Snap To Grid the tools take the grid point at the pointer.
            Point location = picMain.SnapToGrid(e.X, e.Y);
            // p is the point in image pixels; location stays in workspace coordinates for
            // pencilPoints.
            Point p = picMain.ScaleOffset(location);
            // A polygon being drawn takes one corner per click; the second press of a double click
            // (Clicks 2) ends it in EndTool.
            if (tool == EffectType.SelectionPolygon && mouseDownDraw)
            {
                if (e.Clicks > 1)
                    EndTool();
                else
                    pencilPoints.Add(location);
                return;
            }
            // Exactly Ctrl, with no other modifier, sets the clone source and starts no stroke.
            if (tool == EffectType.CloneStampTool && ModifierKeys == Keys.Control)
            {
                cloneSource = p;
                return;
            }
            // Dab tools paint only on a raster layer, and transform tools need a selection.
            if ((kind == ToolKind.Dab && !lm.CurLayer.IsRaster) || (kind == ToolKind.Transform && !lm.node.selected))
                return;
            mouseDownDraw = true;
            workspace.Focus();
            start = end = p;
            pencilPoints.Clear();
            pencilPoints.Add(location);
            // Pencil and brush strokes restart pencilFilter in the layer's brush colour, 1 pixel
            // wide for the pencil and brushSize wide for the brush and the selection brush. Other
            // frame and stroke tools, except the pens, start a selection: Ellipse for the ellipse,
            // Lasso for lasso and polygon, the clip-art shape for a clip-art selection when clip
            // art is loaded, and Rectangle otherwise.
            if (IsPencilOrBrush || IsSelectionBrush)
                pencilFilter.Reset(tool, new BrushPen(lm.layer.brushPen.Color, Color.White, tool == EffectType.Pencil ? 1 : brushSize, false), tool == EffectType.ToolsBrush, IsSelectionBrush);
            else if ((kind == ToolKind.Frame || kind == ToolKind.Points) && !IsClipArtPen)
                NewSelection(tool == EffectType.SelectionEllipse ? ShapeType.Ellipse : kind == ToolKind.Points ? ShapeType.Lasso : tool == EffectType.SelectionClipArt && clipArtItems.Count > 0 ? ShapeType.MagicWand : ShapeType.Rectangle);
            else if (kind == ToolKind.Dab)
            {
                // The stroke paints a copy of the layer, so the history keeps the layer as it was.
                lm.SetNode(lm.RasterIndex, new Layer(doc, lm.GetRasterLayer(), null, null));
                // BackupRasterImage keeps the layer's pixels in orgRasterImg, which every dab is
                // given along with the image it paints, and which the clone stamp copies.
                lm.BackupRasterImage();
                dab = NewDab();
            }
            // The selection at the press, the base for moving and scaling.
            selection0 = lm.node.selection0;
            // A polygon starts with two points: the fixed first corner and the corner that follows
            // the mouse.
            if (tool == EffectType.SelectionPolygon)
                pencilPoints.Add(location);
            // Handling the press as a move paints or selects at once. A dab press dabs once,
            // because steps is at least 1.
            workspace_MouseMove(sender, e);
        }

        private void workspace_MouseMove(object sender, MouseEventArgs e)
        {
            ToolKind kind;
            if (doc == null || !tools.TryGetValue(tool, out kind))
                return;
            Point location = picMain.SnapToGrid(e.X, e.Y);
            // The tip square, centred on the pointer, in workspace pixels: brushSize 20 at zoom
            // 200 is 40 wide.
            if (BrushSelectionFrame != BrushTipType.None)
            {
                int size = (int)(brushSize * doc.Scale / 100);
                doc.clipRegion = new Rectangle(location.X - size / 2, location.Y - size / 2, size, size);
            }
            // With no drag in progress, only the tip outline is redrawn.
            if (!mouseDownDraw)
            {
                if (BrushSelectionFrame != BrushTipType.None)
                    workspace.RePaint(false);
                return;
            }
            Point p = picMain.ScaleOffset(location);
            LayerNode node = doc.lm.node;
            RectangleF r = selection0;
            switch (kind)
            {
                case ToolKind.Frame:
                    // The frame spans from start to the pointer in either direction, e.g. start
                    // (50, 50) and pointer (20, 80) give (20, 50)–(50, 80).
                    node.UpdateSelection(RectangleF.FromLTRB(Math.Min(start.X, p.X), Math.Min(start.Y, p.Y), Math.Max(start.X, p.X), Math.Max(start.Y, p.Y)), false);
                    break;
                case ToolKind.Points:
                    // The last corner of a polygon follows the mouse until the next click.
                    if (tool == EffectType.SelectionPolygon)
                        pencilPoints[pencilPoints.Count - 1] = location;
                    else
                        pencilPoints.Add(location);
                    // Lasso and polygon store their outline in image pixels and take the stroke's
                    // bounds as the selection rectangle. Pencil, brush, selection brush and pen
                    // strokes show their growing points instead.
                    if (tool == EffectType.SelectionLasso || tool == EffectType.SelectionPolygon)
                    {
                        node.lasso0 = new List<PointF>(Array.ConvertAll(ImagePoints(), q => (PointF)q));
                        using (GraphicsPath path = StrokePath())
                            node.UpdateSelection(path.GetBounds(), false);
                    }
                    else
                        pencilFilter.Points = pencilPoints.ToArray();
                    break;
                case ToolKind.Dab:
                    {
                        // Dabs a quarter of the tip apart on the way from the last point.
                        int steps = Math.Max(1, (int)(Math.Sqrt((p.X - end.X) * (p.X - end.X) + (p.Y - end.Y) * (p.Y - end.Y)) * 4 / brushSize));
                        Rectangle tip = new Rectangle(0, 0, brushSize, brushSize);
                        for (int i = 1; i <= steps; i++)
                        {
                            // Each tip is centred on the i-th point between end and p, in integer
                            // steps.
                            tip.Location = new Point(end.X + (p.X - end.X) * i / steps - brushSize / 2, end.Y + (p.Y - end.Y) * i / steps - brushSize / 2);
                            // SmudgeTool takes its tip separately from the BasicBrush kinds.
                            if (dab is SmudgeTool)
                                ((SmudgeTool)dab).FillSize = tip;
                            else
                                ((BasicBrush)dab).FillSize = tip;
                            // Each dab is applied to the layer together with the backup made at
                            // the press.
                            dab.Apply(doc.lm.RasterImage, doc.lm.orgRasterImg);
                        }
                        doc.lm.GetRasterLayer().ClearImages();
                    }
                    break;
                case ToolKind.Transform:
                    if (tool == EffectType.SelectionMove)
                    {
                        // The lasso moves by the step since the last move, while the rectangle is
                        // set from its press position plus the total offset: start (10, 10),
                        // pointer (30, 15) and r (0, 0, 50, 50) give (20, 5, 50, 50).
                        node.LassoMove(true, p.X - end.X, p.Y - end.Y);
                        node.UpdateSelection(new RectangleF(r.X + p.X - start.X, r.Y + p.Y - start.Y, r.Width, r.Height), false);
                    }
                    else if (tool == EffectType.SelectionScale)
                    {
                        // Scaling keeps the top-left corner. The size is at least 1, so a pointer
                        // left of or above that corner gives a width or height of 1.
                        RectangleF rect = RectangleF.FromLTRB(r.X, r.Y, Math.Max(r.X + 1, p.X), Math.Max(r.Y + 1, p.Y));
                        node.LassoScale(true, rect);
                        node.UpdateSelection(rect, false);
                    }
                    else
                    {
                        // Rotation takes the unsnapped pointer through Offset.
                        PointF q = picMain.Offset((PointF)e.Location);
                        node.SetAngle(q.X, q.Y);
                    }
                    break;
            }
            end = p;
            // Only dabs change pixels, so only they repaint the layers.
            workspace.RePaint(kind == ToolKind.Dab);
        }

        private void workspace_MouseUp(object sender, MouseEventArgs e)
        {
            // A polygon ends on a double click, not on release. Otherwise the release is handled
            // as a last move and the tool is ended.
            if (!mouseDownDraw || tool == EffectType.SelectionPolygon)
                return;
            workspace_MouseMove(sender, e);
            EndTool();
        }

        /// <summary>
        /// Ends the drag (or the polygon): a stroke is drawn on the layer, a dabbed stroke is kept
        /// as an undo step, a click fills or selects the area of its colour, the text tool puts a
        /// text layer in the frame, and red eyes in the frame are mended.
        /// </summary>
        private void EndTool()
        {
            // The branches below go by the tool. In the branch for the paint bucket, the fill
            // starts at end, the release point, and spreads over contiguous colours within
            // tolerance, in the brush colour.
            mouseDownDraw = false;
            LayerManager lm = doc.lm;
            LayerNode node = lm.node;
            // A dab stroke is recorded as one undo step for the raster layer, and its brush is
            // disposed.
            if (dab != null)
            {
                doc.history.AddLayer(tool, lm.RasterIndex, true);
                dab.Dispose();
                dab = null;
                UpdateCurrentDoc(true);
            }
            else if (IsPencilOrBrush)
            {
                // Pencil and brush strokes are applied as a filter, with their points in image
                // pixels.
                pencilFilter.Points = ImagePoints();
                doc.Apply(pencilFilter);
            }
            else if (IsClipArtPen)
            {
                // The pen stamps along the stroke, or around its circle when CircularShape is on.
                doc.clipartPen.Points = ImagePoints();
                doc.Apply(doc.clipartPen);
            }
            else if (tool == EffectType.PaintBucket)
                doc.Apply(new PaintBucket(end, lm.layer.brushPen.Color, FloodModeType.Contiguous, tolerance, false, true));
            else if (tool == EffectType.MagicWand || IsSelectionBrush)
            {
                GraphicsPath path = null;
                // The brush selection is the area of its stroke drawn black on white.
                using (Bitmap mask = IsSelectionBrush ? MyImage.NewImage(doc.Width, doc.Height, Color.White, 96, 96) : null)
                {
                    if (mask != null)
                        using (Graphics g = Graphics.FromImage(mask))
                        {
                            // The stroke is drawn black, brushSize wide, on the white mask. The
                            // wand then floods from the stroke's first point, which gives the
                            // painted area.
                            pencilFilter.Reset(EffectType.SelectionBrush, new BrushPen(Color.Black, Color.White, brushSize, false), false, false);
                            pencilFilter.Points = ImagePoints();
                            pencilFilter.Draw(g, 100);
                        }
                    // Without a mask, the magic wand floods the layer from the release point. A
                    // null path leaves the selection unchanged.
                    path = new MagicWand().Apply(mask ?? lm.RasterImage, mask == null ? end : ImagePoints()[0], FloodModeType.Contiguous, tolerance);
                }
                if (path != null)
                {
                    NewSelection(ShapeType.MagicWand);
                    // The path becomes the selection's shape, and its bounds become the rectangle.
                    node.orgMagicWand0 = path;
                    node.UpdateSelection(path.GetBounds(), false);
                }
            }
            pencilPoints.Clear();
            // Red-eye removal applies to the frame and then drops it. The text tool turns its
            // frame into a text layer and clicks layer nodeCount - 1. Painting tools keep any
            // selection but drop the stroke. Selection tools keep a valid selection and drop any
            // other.
            if (tool == EffectType.RedEyeRemoval && node.ValidSelection)
            {
                doc.Apply(doc.GetFilter(tool));
                UnSelect(true);
            }
            else if (tool == EffectType.SelectionText && node.ValidSelection)
            {
                lm.Commit(EffectType.SelectionText, true, "", true);
                doc.LayerClick(lm.nodeCount - 1, false);
                UpdateLayerContainer(true);
            }
            else if (!tool.ToString().StartsWith("Selection") && tool != EffectType.MagicWand)
                UnSelect(false);
            else if (node.ValidSelection)
                Selection(node.shapeType, true);
            else
                UnSelect(true);
        }

        /// <summary>
        /// Typing on the canvas writes the text of the selected text layer; Backspace takes the
        /// last character back.
        /// </summary>
        private void workspace_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only a shown text selection takes keys.
            if (doc == null || !doc.lm.node.selected || !doc.lm.node.showText)
                return;
            TextTool textTool = doc.lm.layer.textTool;
            string text = textTool.Text;
            // Backspace removes the last character, or nothing when the text is empty; Enter adds
            // a line break; any other key is appended. E.g. "Hi" followed by Backspace leaves "H".
            textTool.Text = e.KeyChar == '\b' ? text.Substring(0, Math.Max(0, text.Length - 1)) : text + (e.KeyChar == '\r' ? '\n' : e.KeyChar);
            // The layer is marked Changed and redrawn.
            doc.lm.layer.Changed = true;
            RefreshFilter(false);
        }

        /// <summary>
        /// Starts a selection of shapeType on the floating node; the clip-art frame takes the
        /// shape of the first clip art.
        /// </summary>
        private void NewSelection(ShapeType shapeType)
        {
            LayerNode node = doc.lm.node;
            // Clears the shape data of the last selection, so no old polygon, lasso or wand path
            // carries over.
            node.shapeType = shapeType;
            node.polygon = null;
            node.symmetricShape = null;
            node.lasso0 = null;
            // The clip-art path is cloned, so changing the selection leaves the clip-art item as
            // it was.
            node.orgMagicWand0 = tool == EffectType.SelectionClipArt && clipArtItems.Count > 0 ? (GraphicsPath)clipArtItems[0].gp.Clone() : null;
            node.Angle = 0;
            node.invertSelection = false;
            // Only the text tool makes a text selection.
            node.showText = tool == EffectType.SelectionText;
            node.selected = true;
            // The selection starts as an empty rectangle at the press and grows in MouseMove.
            node.UpdateSelection(new RectangleF(start.X, start.Y, 0, 0), false);
        }

        /// <summary>
        /// The brush the dab tool paints with, at the tip size, hardness and colour of the tools.
        /// The effect brush paints the last effect applied; the liquify brushes push, bloat,
        /// pucker or turn the image; the clone stamp copies from the Ctrl+clicked point.
        /// </summary>
        private Filter NewDab()
        {
            // Tips are square and brushSize wide. The brushes below use the hardness and, where
            // they paint a colour, the layer's brush colour.
            Rectangle tip = new Rectangle(0, 0, brushSize, brushSize);
            Color color = doc.lm.layer.brushPen.Color;
            if (tool == EffectType.SmudgeTool)
            {
                SmudgeTool smudge = new SmudgeTool(BrushTipType.Circle, brushHardness, tip);
                smudge.Start = true;
                return smudge;
            }
            BasicBrush brush;
            if (tool == EffectType.Airbrush)
                brush = new Airbrush(BrushTipType.Circle, brushHardness, tip, color, null);
            else if (tool == EffectType.ToolsEraser)
                brush = new Eraser(EffectType.Eraser, BrushTipType.Circle, brushHardness, tolerance, color, tip, null);
            else if (tool == EffectType.CloneStampTool)
            {
                // The clone stamp reads from a copy of the backup taken at the press. It gets the
                // Ctrl+clicked point, (-1, -1) when none was set, and the press point.
                Effectbrush clone = new Effectbrush(EffectType.CloneStamp, BrushTipType.Circle, brushHardness, tip, MyImage.Clone(doc.lm.orgRasterImg), null, null);
                clone.cloneStampStartpoint1 = cloneSource;
                clone.cloneStampStartpoint2 = start;
                brush = clone;
            }
            else
            {
                // The healing, move, push-left and rotate brushes map to their filters, the effect
                // brush to lastFilter when that is a Filter, and bloat and pucker both to
                // LiquifyGrow. A null filter leaves the effect brush without one.
                Filter filter = tool == EffectType.HealingBrush ? new HealingBrush() : tool == EffectType.LiquifyMoveBrush ? new LiquifyMove() :
                    tool == EffectType.LiquifyPushLeftBrush ? new LiquifyPushLeft() : tool == EffectType.LiquifyRotateBrush ? new LiquifyRotate() :
                    tool == EffectType.Effectbrush ? lastFilter as Filter : (Filter)new LiquifyGrow();
                Effectbrush effectBrush = new Effectbrush(EffectType.EffectBrush, BrushTipType.Circle, brushHardness, tip, null, null, null);
                if (filter != null)
                {
                    // Liquify filters take the tool's EffectType, and the pucker tool also clears
                    // Bool1 of its LiquifyGrow filter.
                    if (tool.ToString().StartsWith("Liquify"))
                        filter.SetEffectType(tool);
                    if (tool == EffectType.LiquifyPuckerBrush)
                        filter.GetFilterInfo().Bool1 = false;
                    effectBrush.Filter = filter;
                }
                brush = effectBrush;
            }
            // Start is set on each new brush before its first dab.
            brush.Start = true;
            return brush;
        }

        /// <summary>
        /// The points of the stroke in image pixels.
        /// </summary>
        private Point[] ImagePoints()
        {
            // Each point is converted at the current zoom and scroll.
            return pencilPoints.ConvertAll(q => picMain.ScaleOffset(q)).ToArray();
        }

        private GraphicsPath StrokePath()
        {
            Point[] points = ImagePoints();
            GraphicsPath path = new GraphicsPath();
            // A single point becomes a 1×1 rectangle; pencilPoints holds at least one point after
            // MouseDown.
            if (points.Length > 1)
                path.AddLines(points);
            else
                path.AddRectangle(new Rectangle(points[0], new Size(1, 1)));
            return path;
        }

        #endregion


        #region Animation

        private void AnimationChanged(EffectType effectType)
        {
            // A frame change is one undo step, and the strip shows or hides with the animation
            // state.
            doc.history.AddFrames(effectType);
            SetControls();
            UpdateLayerContainer(true);
            workspace.RePaint();
        }

        /// <summary>
        /// Shows the frame that became current (or the frames after a change of them).
        /// </summary>
        public void AnimationFrameIndexChanged(bool framesChanged)
        {
            if (doc == null)
                return;
            // framesChanged also refreshes the strip and rebuilds the layer panel; otherwise only
            // the current layer control is updated.
            if (framesChanged)
                SetControls();
            animationControl.framesControl.Invalidate();
            animationControl.IndexChanged();
            UpdateLayerContainer(framesChanged);
            workspace.RePaint();
        }

        public void AnimationDuplicateFrame()
        {
            doc.fm.AnimationDuplicate();
            AnimationFrameIndexChanged(true);
        }

        public void AnimationDeleteFrame()
        {
            doc.fm.AnimationDeleteFrame();
            AnimationFrameIndexChanged(true);
        }

        public void AnimationMoveFrameLeft()
        {
            doc.fm.AnimationMoveLeft(true);
            AnimationFrameIndexChanged(true);
        }

        public void AnimationMoveFrameRight()
        {
            doc.fm.AnimationMoveRight();
            AnimationFrameIndexChanged(true);
        }

        #endregion
    }
}
