/*
 * Implements a toolbar that edits a text tool's font, size, style flags, alignment, effects and
 * warp, and mirrors that tool's values back into the toolbar. The tool being edited is resolved on
 * every access through the textTool property, from the main form's current layer or from an
 * attached textForm, so the MainForm or TextForm setter must run before any handler has an effect.
 * Each handler writes one control's state into the tool and then calls RefreshFilter, which
 * forwards the refresh to whichever owner is attached and marks the layer changed. UpdateControl
 * works in the opposite direction, pushing tool values into the controls while the shared updating
 * flag stops the SelectedIndexChanged handlers from writing them back. The last font and size are
 * also kept in FormMain.settings, so they survive to the next start-up.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using System.Windows.Forms;

using RenleZa;

namespace Velnefen.Controls
{
    /// <summary>
    /// A toolbar user control built on ToolTipControl, whose ShowToolTip and HideToolTip are wired
    /// to every strip item in the constructor.
    /// </summary>
    public class TextControl : ToolTipControl
    {
        /// <summary>
        /// Starts at -1, so the first Language assignment of any other value applies the menu
        /// texts, while assigning -1 first does nothing.
        /// </summary>
        int language = -1;

        /// <summary>
        /// The main-form owner. When both owners are set, textTool, RefreshFilter and
        /// btnRandom_Click all prefer this one over textForm.
        /// </summary>
        FormMain formMain;
        /// <summary>
        /// The secondary owner, used only while formMain is null or has no document or layer.
        /// </summary>
        TextForm textForm;
        /// <summary>
        /// False while cmbFont holds the full list from PopulateFonts and true while it holds the
        /// tool's dingbat families from PopulatePrivateFonts. UpdateControl compares it with the
        /// tool to decide whether to rebuild.
        /// </summary>
        bool dingbats;
        /// <summary>
        /// Set by UpdateControl and RandomValues while they change combo selections in code.
        /// cmbFont_SelectedIndexChanged and cmbTextSize_SelectedIndexChanged check it, but
        /// cmbWarpStrength_SelectedIndexChanged does not.
        /// </summary>
        bool updating;
        /// <summary>
        /// Loaded once by PopulateFonts and reused by every later rebuild of the font list.
        /// </summary>
        public FontFamily[] fontFamilies;
        FontFamily[] privateFontFamilies;
        /// <summary>
        /// Maps a family name to the styles it supports. It is cleared and refilled by
        /// PopulateFonts and extended lazily by cmbFont_SelectedIndexChanged.
        /// </summary>
        public Dictionary<string, List<FontStyle>> fontStyles = new Dictionary<string, List<FontStyle>>();
        ToolStrip toolStripMain;
        ToolStripComboBox cmbTextSize;
        public ToolStripButton btnBold;
        public ToolStripButton btnItalic;
        public ToolStripButton btnUnderline;
        public ToolStripButton btnStrikeOut;
        ToolStripButton btnVertical;
        ToolStripButton btnLeft;
        ToolStripButton btnCenter;
        ToolStripButton btnRight;
        ToolStripButton btnShadow;
        ToolStripButton btnRandom;
        ToolStripDropDownButton btnWarp;
        ToolStripMenuItem menuArch;
        ToolStripMenuItem menuBulge;
        ToolStripSeparator toolStripMenuItem2;
        ToolStripMenuItem menuTrapeziumUpper;
        ToolStripSeparator toolStripMenuItem3;
        ToolStripMenuItem menuFlag;
        ToolStripMenuItem menuRhombusRight;
        ToolStripMenuItem menuTrapeziumLower;
        ToolStripMenuItem menuTrapeziumLeft;
        ToolStripMenuItem menuTrapeziumRight;
        ToolStripSeparator toolStripMenuItem4;
        ToolStripSeparator menuSeperator;
        ToolStripMenuItem menuWave;
        public ToolStripComboBox cmbFont;
        private ToolStripComboBox cmbWarpStrength;
        private ToolStripMenuItem menuNone;
        private ToolStripMenuItem menuRhombusLeft;
        private ToolStripMenuItem menuRise;
        private ToolStripMenuItem menuSink;
        private ToolStripButton btnOutline;
        private ToolStripButton btnBackGround;
        private ToolStripButton btnOutlineTool;
        private ToolStripButton btn3DEffect;
        private ToolStripButton btnFormat;

        public TextControl()
        {
            try
            {
                InitializeComponent();
                new SortTabIndex().Sort(this);
                toolStripMain.Renderer = new FlatToolStripRenderer();

                // The shared staticVariables must be in place before LayoutHelper.SetLanguage
                // receives them below.
                staticVariables = ToolTipForm.staticVariables;

                // Each button's Tag holds a LanguageItem value. These Tags are assigned before the
                // strip is passed to LayoutHelper.SetLanguage and LayoutHelper.SetToolTip.
                btnBold.Tag = LanguageItem.language00609;
                btnItalic.Tag = LanguageItem.language00614;
                btnUnderline.Tag = LanguageItem.language00623;
                btnStrikeOut.Tag = LanguageItem.language00622;
                btnVertical.Tag = LanguageItem.language00606;
                btnLeft.Tag = LanguageItem.language00604;
                btnCenter.Tag = LanguageItem.language00603;
                btnRight.Tag = LanguageItem.language00605;
                btnBackGround.Tag = LanguageItem.language00608;
                btnOutline.Tag = LanguageItem.language00616;
                btnOutlineTool.Tag = LanguageItem.language00446;
                btn3DEffect.Tag = LanguageItem.language00242;
                btnShadow.Tag = LanguageItem.language00618;
                btnRandom.Tag = LanguageItem.language00499;
                btnFormat.Tag = LanguageItem.language00308;

                btnFormat.Tag = LanguageItem.language00309;
                btnWarp.Tag = LanguageItem.language00674;

                LayoutHelper.SetLanguage(toolStripMain, staticVariables);
                LayoutHelper.SetToolTip(toolStripMain, ShowToolTip, HideToolTip);

                // Each setup stage has its own empty catch, so a failure in one stage still lets
                // the later stages run.
                try
                {
                    // Owner drawing with variable height lets cmbFont_DrawItem and
                    // cmbFont_MeasureItem preview each family in its own face.
                    cmbFont.ComboBox.DrawMode = DrawMode.OwnerDrawVariable;
                    // With IntegralHeight off, the drop-down height is not snapped to whole items,
                    // which matters when every item is 28 pixels high.
                    cmbFont.IntegralHeight = false;
                    cmbFont.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    // The drop-down is 400 pixels wide, wider than the 250-pixel box, so the plain
                    // name and its preview fit side by side.
                    cmbFont.ComboBox.DropDownWidth = 400;
                    cmbFont.ComboBox.ItemHeight = 22;
                    cmbFont.ComboBox.MaxDropDownItems = 30;
                    cmbFont.ComboBox.Size = new Size(250, 25);
                    cmbFont.ComboBox.DrawItem += new DrawItemEventHandler(cmbFont_DrawItem);
                    cmbFont.ComboBox.MeasureItem += new MeasureItemEventHandler(cmbFont_MeasureItem);
                }
                catch {}

                try
                {
                    // Entry i is the text "i%", so an index of 0 to 100 equals the warp strength
                    // in percent. cmbWarpStrength_SelectedIndexChanged and UpdateControl rely on
                    // index and strength being the same number.
                    for (int i = 0; i <= 100; i++)
                    {
                        cmbWarpStrength.Items.Add(i.ToString() + "%");
                    }
                    // Setting the index here also runs cmbWarpStrength_SelectedIndexChanged. It
                    // changes nothing while no text tool exists.
                    cmbWarpStrength.SelectedIndex = 75;

                    // The size list is built in three ranges: 1 to 200 in steps of 1 (200
                    // entries), 210 to 2000 in steps of 10 (180 entries), and 2100 to 10000 in
                    // steps of 100 (80 entries). The TextSize setter computes indices from this
                    // layout, so both must change together.
                    for (int i = 1; i <= 200; i++)
                    {
                        cmbTextSize.Items.Add(i.ToString());
                    }
                    for (int i = 201; i <= 2000; i++)
                    {
                        if (i % 10 == 0)
                        {
                            cmbTextSize.Items.Add(i.ToString());
                        }
                    }
                    for (int i = 2001; i <= 10000; i++)
                    {
                        if (i % 100 == 0)
                        {
                            cmbTextSize.Items.Add(i.ToString());
                        }
                    }
                }
                catch {}

                // The size restored at start-up is capped at 200, so a stored size above 200 shows
                // as 200 here. UpdateControl later restores the stored value without a cap.
                TextSize = Math.Min(200, FormMain.settings.GetInt32("TextSize", 100));

                try
                {
                    dingbats = false;
                    // dingbats is cleared together with building the full list, so UpdateControl
                    // rebuilds later only if the tool is in dingbats mode.
                    PopulateFonts();
                }
                catch {}

                try
                {
                    // An empty stored font picks a default and saves it, so later start-ups take
                    // the else branch.
                    string lastFont = FormMain.settings.GetString("TextFont", "");
                    if (string.IsNullOrEmpty(lastFont))
                    {
                        RenleZa.Utility.SetFatFont(cmbFont.ComboBox);
                        // If no item is selected afterwards, SelectedItem.ToString throws and the
                        // catch applies SetDefaultFont instead.
                        FormMain.settings.SetString("TextFont", cmbFont.SelectedItem.ToString());
                    }
                    else
                    {
                        // When the list is empty, GetFontIndex returns 0, the assignment throws,
                        // and the catch below handles it.
                        cmbFont.SelectedIndex = GetFontIndex(lastFont);
                    }
                }
                catch
                {
                    RenleZa.Utility.SetDefaultFont(cmbFont.ComboBox);
                }
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextControl));
            this.toolStripMain = new System.Windows.Forms.ToolStrip();
            this.cmbFont = new System.Windows.Forms.ToolStripComboBox();
            this.cmbTextSize = new System.Windows.Forms.ToolStripComboBox();
            this.btnBold = new System.Windows.Forms.ToolStripButton();
            this.btnItalic = new System.Windows.Forms.ToolStripButton();
            this.btnUnderline = new System.Windows.Forms.ToolStripButton();
            this.btnStrikeOut = new System.Windows.Forms.ToolStripButton();
            this.btnVertical = new System.Windows.Forms.ToolStripButton();
            this.btnLeft = new System.Windows.Forms.ToolStripButton();
            this.btnCenter = new System.Windows.Forms.ToolStripButton();
            this.btnRight = new System.Windows.Forms.ToolStripButton();
            this.btnBackGround = new System.Windows.Forms.ToolStripButton();
            this.btnOutline = new System.Windows.Forms.ToolStripButton();
            this.btnOutlineTool = new System.Windows.Forms.ToolStripButton();
            this.btn3DEffect = new System.Windows.Forms.ToolStripButton();
            this.btnShadow = new System.Windows.Forms.ToolStripButton();
            this.btnWarp = new System.Windows.Forms.ToolStripDropDownButton();
            this.menuNone = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeperator = new System.Windows.Forms.ToolStripSeparator();
            this.menuArch = new System.Windows.Forms.ToolStripMenuItem();
            this.menuBulge = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuFlag = new System.Windows.Forms.ToolStripMenuItem();
            this.menuWave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRise = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSink = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuRhombusLeft = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRhombusRight = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuTrapeziumUpper = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTrapeziumLower = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTrapeziumLeft = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTrapeziumRight = new System.Windows.Forms.ToolStripMenuItem();
            this.cmbWarpStrength = new System.Windows.Forms.ToolStripComboBox();
            this.btnRandom = new System.Windows.Forms.ToolStripButton();
            this.btnFormat = new System.Windows.Forms.ToolStripButton();
            this.toolStripMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripMain
            // 
            this.toolStripMain.BackColor = System.Drawing.Color.Transparent;
            this.toolStripMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmbFont,
            this.cmbTextSize,
            this.btnBold,
            this.btnItalic,
            this.btnUnderline,
            this.btnStrikeOut,
            this.btnVertical,
            this.btnLeft,
            this.btnCenter,
            this.btnRight,
            this.btnBackGround,
            this.btnOutline,
            this.btnOutlineTool,
            this.btn3DEffect,
            this.btnShadow,
            this.btnWarp,
            this.cmbWarpStrength,
            this.btnRandom,
            this.btnFormat});
            this.toolStripMain.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStripMain.Location = new System.Drawing.Point(0, 0);
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripMain.Size = new System.Drawing.Size(1059, 45);
            this.toolStripMain.TabIndex = 135;
            this.toolStripMain.Text = "toolStrip1";
            // 
            // cmbFont
            // 
            this.cmbFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFont.MaxDropDownItems = 12;
            this.cmbFont.Name = "cmbFont";
            this.cmbFont.Size = new System.Drawing.Size(250, 28);
            this.cmbFont.SelectedIndexChanged += new System.EventHandler(this.cmbFont_SelectedIndexChanged);
            // 
            // cmbTextSize
            // 
            this.cmbTextSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTextSize.MaxDropDownItems = 20;
            this.cmbTextSize.Name = "cmbTextSize";
            this.cmbTextSize.Size = new System.Drawing.Size(75, 28);
            this.cmbTextSize.SelectedIndexChanged += new System.EventHandler(this.cmbTextSize_SelectedIndexChanged);
            // 
            // btnBold
            // 
            this.btnBold.CheckOnClick = true;
            this.btnBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBold.Image = ((System.Drawing.Image)(resources.GetObject("btnBold.Image")));
            this.btnBold.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnBold.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBold.Name = "btnBold";
            this.btnBold.Size = new System.Drawing.Size(29, 28);
            this.btnBold.Click += new System.EventHandler(this.btnBold_Click);
            // 
            // btnItalic
            // 
            this.btnItalic.CheckOnClick = true;
            this.btnItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnItalic.Image = ((System.Drawing.Image)(resources.GetObject("btnItalic.Image")));
            this.btnItalic.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnItalic.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnItalic.Name = "btnItalic";
            this.btnItalic.Size = new System.Drawing.Size(29, 28);
            this.btnItalic.Click += new System.EventHandler(this.btnItalic_Click);
            // 
            // btnUnderline
            // 
            this.btnUnderline.CheckOnClick = true;
            this.btnUnderline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUnderline.Image = ((System.Drawing.Image)(resources.GetObject("btnUnderline.Image")));
            this.btnUnderline.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnUnderline.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUnderline.Name = "btnUnderline";
            this.btnUnderline.Size = new System.Drawing.Size(29, 28);
            this.btnUnderline.Click += new System.EventHandler(this.btnUnderline_Click);
            // 
            // btnStrikeOut
            // 
            this.btnStrikeOut.CheckOnClick = true;
            this.btnStrikeOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStrikeOut.Image = ((System.Drawing.Image)(resources.GetObject("btnStrikeOut.Image")));
            this.btnStrikeOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnStrikeOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnStrikeOut.Name = "btnStrikeOut";
            this.btnStrikeOut.Size = new System.Drawing.Size(29, 28);
            this.btnStrikeOut.Click += new System.EventHandler(this.btnStrikeOut_Click);
            // 
            // btnVertical
            // 
            this.btnVertical.CheckOnClick = true;
            this.btnVertical.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnVertical.Image = ((System.Drawing.Image)(resources.GetObject("btnVertical.Image")));
            this.btnVertical.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnVertical.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnVertical.Name = "btnVertical";
            this.btnVertical.Size = new System.Drawing.Size(29, 28);
            this.btnVertical.Click += new System.EventHandler(this.btnVertical_Click);
            // 
            // btnLeft
            // 
            this.btnLeft.CheckOnClick = true;
            this.btnLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnLeft.Image")));
            this.btnLeft.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new System.Drawing.Size(29, 28);
            this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
            // 
            // btnCenter
            // 
            this.btnCenter.CheckOnClick = true;
            this.btnCenter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCenter.Image = ((System.Drawing.Image)(resources.GetObject("btnCenter.Image")));
            this.btnCenter.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnCenter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCenter.Name = "btnCenter";
            this.btnCenter.Size = new System.Drawing.Size(29, 28);
            this.btnCenter.Click += new System.EventHandler(this.btnCenter_Click);
            // 
            // btnRight
            // 
            this.btnRight.CheckOnClick = true;
            this.btnRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRight.Image = ((System.Drawing.Image)(resources.GetObject("btnRight.Image")));
            this.btnRight.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new System.Drawing.Size(29, 28);
            this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
            // 
            // btnBackGround
            // 
            this.btnBackGround.CheckOnClick = true;
            this.btnBackGround.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBackGround.Image = ((System.Drawing.Image)(resources.GetObject("btnBackGround.Image")));
            this.btnBackGround.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnBackGround.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBackGround.Name = "btnBackGround";
            this.btnBackGround.Size = new System.Drawing.Size(29, 28);
            this.btnBackGround.Click += new System.EventHandler(this.btnBackGround_Click);
            // 
            // btnOutline
            // 
            this.btnOutline.CheckOnClick = true;
            this.btnOutline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOutline.Image = ((System.Drawing.Image)(resources.GetObject("btnOutline.Image")));
            this.btnOutline.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnOutline.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOutline.Name = "btnOutline";
            this.btnOutline.Size = new System.Drawing.Size(29, 28);
            this.btnOutline.Click += new System.EventHandler(this.btnOutline_Click);
            // 
            // btnOutlineTool
            // 
            this.btnOutlineTool.CheckOnClick = true;
            this.btnOutlineTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOutlineTool.Image = ((System.Drawing.Image)(resources.GetObject("btnOutlineTool.Image")));
            this.btnOutlineTool.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnOutlineTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOutlineTool.Name = "btnOutlineTool";
            this.btnOutlineTool.Size = new System.Drawing.Size(29, 28);
            this.btnOutlineTool.Click += new System.EventHandler(this.btnOutlineTool_Click);
            // 
            // btn3DEffect
            // 
            this.btn3DEffect.CheckOnClick = true;
            this.btn3DEffect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn3DEffect.Image = ((System.Drawing.Image)(resources.GetObject("btn3DEffect.Image")));
            this.btn3DEffect.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btn3DEffect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn3DEffect.Name = "btn3DEffect";
            this.btn3DEffect.Size = new System.Drawing.Size(29, 28);
            this.btn3DEffect.Click += new System.EventHandler(this.btn3DEffect_Click);
            // 
            // btnShadow
            // 
            this.btnShadow.CheckOnClick = true;
            this.btnShadow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnShadow.Image = ((System.Drawing.Image)(resources.GetObject("btnShadow.Image")));
            this.btnShadow.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnShadow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnShadow.Name = "btnShadow";
            this.btnShadow.Size = new System.Drawing.Size(29, 28);
            this.btnShadow.Click += new System.EventHandler(this.btnShadow_Click);
            // 
            // btnWarp
            // 
            this.btnWarp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuNone,
            this.menuSeperator,
            this.menuArch,
            this.menuBulge,
            this.toolStripMenuItem3,
            this.menuFlag,
            this.menuWave,
            this.menuRise,
            this.menuSink,
            this.toolStripMenuItem4,
            this.menuRhombusLeft,
            this.menuRhombusRight,
            this.toolStripMenuItem2,
            this.menuTrapeziumUpper,
            this.menuTrapeziumLower,
            this.menuTrapeziumLeft,
            this.menuTrapeziumRight});
            this.btnWarp.Image = ((System.Drawing.Image)(resources.GetObject("btnWarp.Image")));
            this.btnWarp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnWarp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnWarp.Name = "btnWarp";
            this.btnWarp.Size = new System.Drawing.Size(82, 28);
            this.btnWarp.Text = "Warp";
            // 
            // menuNone
            // 
            this.menuNone.Name = "menuNone";
            this.menuNone.Size = new System.Drawing.Size(206, 26);
            this.menuNone.Text = "None";
            this.menuNone.Click += new System.EventHandler(this.menuNone_Click);
            // 
            // menuSeperator
            // 
            this.menuSeperator.Name = "menuSeperator";
            this.menuSeperator.Size = new System.Drawing.Size(203, 6);
            // 
            // menuArch
            // 
            this.menuArch.Image = ((System.Drawing.Image)(resources.GetObject("menuArch.Image")));
            this.menuArch.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuArch.Name = "menuArch";
            this.menuArch.Size = new System.Drawing.Size(206, 26);
            this.menuArch.Text = "Arch";
            this.menuArch.Click += new System.EventHandler(this.menuArch_Click);
            // 
            // menuBulge
            // 
            this.menuBulge.Image = ((System.Drawing.Image)(resources.GetObject("menuBulge.Image")));
            this.menuBulge.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuBulge.Name = "menuBulge";
            this.menuBulge.Size = new System.Drawing.Size(206, 26);
            this.menuBulge.Text = "Bulge";
            this.menuBulge.Click += new System.EventHandler(this.menuBulge_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(203, 6);
            // 
            // menuFlag
            // 
            this.menuFlag.Image = ((System.Drawing.Image)(resources.GetObject("menuFlag.Image")));
            this.menuFlag.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuFlag.Name = "menuFlag";
            this.menuFlag.Size = new System.Drawing.Size(206, 26);
            this.menuFlag.Text = "Flag";
            this.menuFlag.Click += new System.EventHandler(this.menuFlag_Click);
            // 
            // menuWave
            // 
            this.menuWave.Image = ((System.Drawing.Image)(resources.GetObject("menuWave.Image")));
            this.menuWave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuWave.Name = "menuWave";
            this.menuWave.Size = new System.Drawing.Size(206, 26);
            this.menuWave.Text = "Wave";
            this.menuWave.Click += new System.EventHandler(this.menuWave_Click);
            // 
            // menuRise
            // 
            this.menuRise.Image = ((System.Drawing.Image)(resources.GetObject("menuRise.Image")));
            this.menuRise.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuRise.Name = "menuRise";
            this.menuRise.Size = new System.Drawing.Size(206, 26);
            this.menuRise.Text = "Rise";
            this.menuRise.Click += new System.EventHandler(this.menuRise_Click);
            // 
            // menuSink
            // 
            this.menuSink.Image = ((System.Drawing.Image)(resources.GetObject("menuSink.Image")));
            this.menuSink.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuSink.Name = "menuSink";
            this.menuSink.Size = new System.Drawing.Size(206, 26);
            this.menuSink.Text = "Sink";
            this.menuSink.Click += new System.EventHandler(this.menuSink_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(203, 6);
            // 
            // menuRhombusLeft
            // 
            this.menuRhombusLeft.Image = ((System.Drawing.Image)(resources.GetObject("menuRhombusLeft.Image")));
            this.menuRhombusLeft.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuRhombusLeft.Name = "menuRhombusLeft";
            this.menuRhombusLeft.Size = new System.Drawing.Size(206, 26);
            this.menuRhombusLeft.Text = "Rhombus Left";
            this.menuRhombusLeft.Click += new System.EventHandler(this.menuRhombusLeft_Click);
            // 
            // menuRhombusRight
            // 
            this.menuRhombusRight.Image = ((System.Drawing.Image)(resources.GetObject("menuRhombusRight.Image")));
            this.menuRhombusRight.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuRhombusRight.Name = "menuRhombusRight";
            this.menuRhombusRight.Size = new System.Drawing.Size(206, 26);
            this.menuRhombusRight.Text = "Rhombus Right";
            this.menuRhombusRight.Click += new System.EventHandler(this.menuRhombusRight_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(203, 6);
            // 
            // menuTrapeziumUpper
            // 
            this.menuTrapeziumUpper.Image = ((System.Drawing.Image)(resources.GetObject("menuTrapeziumUpper.Image")));
            this.menuTrapeziumUpper.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuTrapeziumUpper.Name = "menuTrapeziumUpper";
            this.menuTrapeziumUpper.Size = new System.Drawing.Size(206, 26);
            this.menuTrapeziumUpper.Text = "Trapezium Upper";
            this.menuTrapeziumUpper.Click += new System.EventHandler(this.menuTrapeziumUpper_Click);
            // 
            // menuTrapeziumLower
            // 
            this.menuTrapeziumLower.Image = ((System.Drawing.Image)(resources.GetObject("menuTrapeziumLower.Image")));
            this.menuTrapeziumLower.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuTrapeziumLower.Name = "menuTrapeziumLower";
            this.menuTrapeziumLower.Size = new System.Drawing.Size(206, 26);
            this.menuTrapeziumLower.Text = "Trapezium Lower";
            this.menuTrapeziumLower.Click += new System.EventHandler(this.menuTrapeziumLower_Click);
            // 
            // menuTrapeziumLeft
            // 
            this.menuTrapeziumLeft.Image = ((System.Drawing.Image)(resources.GetObject("menuTrapeziumLeft.Image")));
            this.menuTrapeziumLeft.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuTrapeziumLeft.Name = "menuTrapeziumLeft";
            this.menuTrapeziumLeft.Size = new System.Drawing.Size(206, 26);
            this.menuTrapeziumLeft.Text = "Trapezium Left";
            this.menuTrapeziumLeft.Click += new System.EventHandler(this.menuTrapeziumLeft_Click);
            // 
            // menuTrapeziumRight
            // 
            this.menuTrapeziumRight.Image = ((System.Drawing.Image)(resources.GetObject("menuTrapeziumRight.Image")));
            this.menuTrapeziumRight.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuTrapeziumRight.Name = "menuTrapeziumRight";
            this.menuTrapeziumRight.Size = new System.Drawing.Size(206, 26);
            this.menuTrapeziumRight.Text = "Trapezium Right";
            this.menuTrapeziumRight.Click += new System.EventHandler(this.menuTrapeziumRight_Click);
            // 
            // cmbWarpStrength
            // 
            this.cmbWarpStrength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWarpStrength.Name = "cmbWarpStrength";
            this.cmbWarpStrength.Size = new System.Drawing.Size(75, 28);
            this.cmbWarpStrength.SelectedIndexChanged += new System.EventHandler(this.cmbWarpStrength_SelectedIndexChanged);
            // 
            // btnRandom
            // 
            this.btnRandom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRandom.Image = ((System.Drawing.Image)(resources.GetObject("btnRandom.Image")));
            this.btnRandom.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnRandom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRandom.Name = "btnRandom";
            this.btnRandom.Size = new System.Drawing.Size(29, 28);
            this.btnRandom.Click += new System.EventHandler(this.btnRandom_Click);
            // 
            // btnFormat
            // 
            this.btnFormat.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnFormat.Image = ((System.Drawing.Image)(resources.GetObject("btnFormat.Image")));
            this.btnFormat.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnFormat.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFormat.Name = "btnFormat";
            this.btnFormat.Size = new System.Drawing.Size(84, 28);
            this.btnFormat.Text = "Format";
            this.btnFormat.Click += new System.EventHandler(this.btnFormat_Click);
            // 
            // TextControl
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.toolStripMain);
            this.Name = "TextControl";
            this.Size = new System.Drawing.Size(1059, 45);
            this.toolStripMain.ResumeLayout(false);
            this.toolStripMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// A write-only property. It sets the texts of the warp button and its menu items directly,
        /// while the other buttons get their text through their Tags and LayoutHelper.
        /// </summary>
        public int Language
        {
            set
            {
                if (language != value)
                {
                    language = value;

                    btnWarp.Text = LP.Text(language, LanguageItem.language00673);
                    menuNone.Text = LP.Text(language, LanguageItem.language00668);
                    menuArch.Text = LP.Text(language, LanguageItem.language00665);
                    menuBulge.Text = LP.Text(language, LanguageItem.language00666);
                    menuFlag.Text = LP.Text(language, LanguageItem.language00667);
                    menuWave.Text = LP.Text(language, LanguageItem.language00679);
                    menuRise.Text = LP.Text(language, LanguageItem.language00671);
                    menuSink.Text = LP.Text(language, LanguageItem.language00672);
                    menuRhombusLeft.Text = LP.Text(language, LanguageItem.language00669);
                    menuRhombusRight.Text = LP.Text(language, LanguageItem.language00670);
                    menuTrapeziumUpper.Text = LP.Text(language, LanguageItem.language00678);
                    menuTrapeziumLower.Text = LP.Text(language, LanguageItem.language00676);
                    menuTrapeziumLeft.Text = LP.Text(language, LanguageItem.language00675);
                    menuTrapeziumRight.Text = LP.Text(language, LanguageItem.language00677);
                }
            }
        }

        /// <summary>
        /// Attaching a main form calls UpdateWarpMenu, which hides the strength combo until a tool
        /// with an active warp can be resolved.
        /// </summary>
        public FormMain MainForm
        {
            set
            {
                formMain = value;
                // With a main form attached, the random and format buttons are shown. The TextForm
                // setter hides them.
                btnRandom.Visible = btnFormat.Visible = true;

                UpdateWarpMenu();
            }
        }

        public TextForm TextForm
        {
            set
            {
                try
                {
                    textForm = value;

                    // A new FlatToolStripRenderer is assigned again each time a text form is
                    // attached, as the constructor does.
                    toolStripMain.Renderer = new FlatToolStripRenderer();

                    btnRandom.Visible = false;
                    btnFormat.Visible = false;

                    UpdateWarpMenu();
                }
                catch { }
            }
        }

        /// <summary>
        /// Resolves the tool being edited. For a layer shown as text art, the tool belongs to the
        /// layer's per-character filter; otherwise it belongs to the layer itself. With no main
        /// form or layer, it comes from textForm. Any exception yields null, and every handler
        /// returns early on null.
        /// </summary>
        internal TextTool textTool
        {
            get
            {
                try
                {
                    // A layer whose perCharFilter is not a WordArtFilter fails the cast, and a
                    // null filter fails on the member access. Both are caught, and the property
                    // then returns null.
                    if (formMain != null && formMain.doc != null && formMain.doc.lm.layer != null)
                    {
                        if (formMain.doc.lm.node.showTextArt)
                        {
                            return ((PopArtLibrary.WordArtFilter)formMain.doc.lm.layer.perCharFilter).textTool;
                        }
                        else
                        {
                            return formMain.doc.lm.layer.textTool;
                        }
                    }
                    else if (textForm != null)
                    {
                        return textForm.textTool;
                    }
                }
                catch { }

                return null;
            }
        }

        /// <summary>
        /// Marks the current layer as changed. With only a textForm attached, this does nothing.
        /// </summary>
        void TextToolChanged()
        {
            if (formMain != null && formMain.doc != null && formMain.doc.lm.layer != null)
            {
                formMain.doc.lm.layer.Changed = true;
            }
        }

        /// <summary>
        /// A write-only property that sets the visibility of eleven buttons together. The font and
        /// size combos, the four style buttons, btnRandom and the strength combo are left alone;
        /// the style buttons are controlled by cmbFont_SelectedIndexChanged instead.
        /// </summary>
        public bool ButtonsVisible
        {
            set
            {
                btnFormat.Visible = btnWarp.Visible = btnShadow.Visible = btn3DEffect.Visible = btnOutlineTool.Visible =
                    btnOutline.Visible = btnBackGround.Visible = btnVertical.Visible = btnCenter.Visible = btnRight.Visible = btnLeft.Visible = value;
            }

        }
        public void RefreshFilter()
        {
            // The short form refreshes with both the list update and the history entry enabled.
            RefreshFilter(true, true);
        }
        /// <summary>
        /// updateList goes only to the main form and addToHistory only to textForm. The layer is
        /// marked changed in both cases.
        /// </summary>
        public void RefreshFilter(bool updateList, bool addToHistory)
        {
            // The main form takes precedence, so textForm is never refreshed while formMain is
            // set.
            if (formMain != null)
            {
                formMain.RefreshFilter(updateList);
            }
            else if (textForm != null)
            {
                textForm.RefreshFilter(addToHistory);
            }

            TextToolChanged();
        }

        public void RandomValues()
        {
            // Returns early when there is no tool or no font to choose from, before updating is
            // set.
            if (textTool == null || cmbFont.Items.Count == 0)
            {
                return;
            }

            // updating stops cmbFont_SelectedIndexChanged from writing style flags back and
            // refreshing while the font is being set in code. It must be reset on every path,
            // which is why it is cleared after the catch.
            updating = true;

            try
            {
                // A new Random is created on each call and passed to both picks.
                var random = new Random();

                // Font selection
                int fontToUse = RenleZa.Utility.Rand(random, cmbFont.Items.Count);
                string familyName = (string)cmbFont.Items[fontToUse];
                // The symbol-font check runs only in normal mode. In dingbats mode every entry
                // comes from the tool's dingbat families, so no re-draw is made.
                if (!textTool.Dingbats)
                {
                    var f = RenleZa.Fonts.GetFont(familyName, 11f);
                    // Only one re-draw is made when the first pick is a symbol font, so the second
                    // pick can still be a symbol font.
                    if (Fonts.IsSymbolFont(f))
                    {
                        // family names from private fonts may include symbol fonts - causes problems
                        fontToUse = RenleZa.Utility.Rand(random, cmbFont.Items.Count);
                        familyName = (string)cmbFont.Items[fontToUse];
                    }
                        
                    // f is disposed here in both branches, and only the family name is kept.
                    f.Dispose();
                }
                
                // Changing the selection raises cmbFont_SelectedIndexChanged. Because updating is
                // set, that handler only updates the style-button visibility, and
                // textTool.FamilyName is assigned on the next line.
                cmbFont.SelectedIndex = fontToUse;
                textTool.FamilyName = familyName;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }

            updating = false;
        }

        /// <summary>
        /// Returns the index of familyName in cmbFont. If it is not found, it returns the index of
        /// the Arial family. If neither is found, or the list is empty, it returns 0.
        /// </summary>
        int GetFontIndex(string familyName)
        {
            // -1 marks "not found yet" through both scans, so a match at index 0 is still kept.
            int index = -1;

            try
            {
                for (int i = 0; i < cmbFont.Items.Count; i++)
                {
                    // The comparison is an exact, case-sensitive string match, so a stored name
                    // that differs only in letter case falls through to the Arial scan.
                    if ((string)cmbFont.Items[i] == familyName)
                    {
                        index = i;
                        break;
                    }
                }

                if (index == -1)
                {
                    string fontName = RenleZa.Fonts.ArialFontFamilyName;
                    for (int i = 0; i < cmbFont.Items.Count; i++)
                    {
                        if ((string)cmbFont.Items[i] == fontName)
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }

            if (index != -1)
            {
                return index;
            }

            // Returning 0 on an empty list still throws when it is assigned to SelectedIndex.
            // Callers either check Items.Count first or catch the exception.
            return 0;
        }

        /// <summary>
        /// Syncs every toolbar control from the current text tool. With no tool, it only restores
        /// the last font and size from settings.
        /// </summary>
        public void UpdateControl()
        {
            // The property is read once into a local, because each access of textTool walks the
            // owner chain again.
            TextTool textTool = this.textTool;

            if (textTool == null)
            {
                try
                {
                    string lastFont = FormMain.settings.GetString("TextFont", "");
                    if (string.IsNullOrEmpty(lastFont))
                    {
                        RenleZa.Utility.SetFatFont(cmbFont.ComboBox);
                    }
                    else
                    {
                        cmbFont.SelectedIndex = GetFontIndex(lastFont);
                    }

                    TextSize = FormMain.settings.GetInt32("TextSize", 100);
                }
                catch
                {
                    RenleZa.Utility.SetDefaultFont(cmbFont.ComboBox);
                    // The fallback size here is 200, unlike the constructor, which keeps the size
                    // it set before the font lookup.
                    TextSize = 200;
                }
                return;
            }

            // updating stays set for the whole sync, so the SelectedIndexChanged handlers fired by
            // the assignments below do not write values back into textTool or refresh the filter.
            updating = true;

            try
            {
                // The font list is rebuilt only when the dingbats mode changes. The dingbats field
                // records which list cmbFont currently holds.
                if (textTool.Dingbats && textTool.dingbatsFontFamilies != null)
                {
                    if (!dingbats)
                    {
                        PopulatePrivateFonts();
                        dingbats = true;
                    }
                }
                else
                {
                    if (dingbats)
                    {
                        PopulateFonts();
                        dingbats = false;
                    }
                }

                // The size is read before the font block because a tool with no family name takes
                // both font and size from settings.
                int textSize = textTool.TextSize;

                if (cmbFont.Items.Count > 0)
                {
                    string familyName = textTool.FamilyName;
                    // An empty family name takes both font and size from settings. The default
                    // font here is "Arial", while the constructor's default is an empty string.
                    if (familyName == "")
                    {
                        try
                        {
                            familyName = FormMain.settings.GetString("TextFont", "Arial");
                            textSize = FormMain.settings.GetInt32("TextSize", 100);
                        }
                        catch (Exception ex)
                        {
                            MyMsgBox.ErrorBoxDev(this, ex);
                        }
                    }

                    cmbFont.SelectedIndex = GetFontIndex(familyName);

                    // The tool's family is replaced with the name actually selected, so a family
                    // that is not installed becomes Arial or the first entry.
                    textTool.FamilyName = cmbFont.Items[cmbFont.SelectedIndex].ToString();
                }

                // The combo shows the listed size at or below textSize, but the tool keeps the
                // exact value. For example, 215 shows as 210 while textTool.TextSize stays 215.
                TextSize = textSize;
                textTool.TextSize = textSize;

                // Only one of the three alignment buttons matches the tool's single Alignment
                // value, so exactly one of them ends up checked.
                btnLeft.Checked = textTool.Alignment == StringAlignment.Near;
                btnCenter.Checked = textTool.Alignment == StringAlignment.Center;
                btnRight.Checked = textTool.Alignment == StringAlignment.Far;

                btnBold.Checked = textTool.Bold;
                btnItalic.Checked = textTool.Italic;
                btnStrikeOut.Checked = textTool.Strikeout;
                btnUnderline.Checked = textTool.Underline;
                btnVertical.Checked = textTool.Vertical;

                // btnOutline and btnBackGround are not set in this block. Among the code shown,
                // btnRandom_Click alone sets them from Border and Background.
                btnOutlineTool.Checked = textTool.Outline;
                btn3DEffect.Checked = textTool.D3Effect;
                btnShadow.Checked = textTool.DropShadow;

                UpdateWarpMenu();

                // The warp-strength index equals the percentage (0 to 100). A value outside that
                // range throws and is reported by the catch below.
                cmbWarpStrength.SelectedIndex = textTool.WarpStrength;

                // The synced font and size become the remembered defaults for the next start-up.
                FormMain.settings.SetString("TextFont", textTool.FamilyName);
                FormMain.settings.SetInt32("TextSize", textTool.TextSize);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }

            updating = false;
        }

        /// <summary>
        /// With a tool present, the tool resolves the name, so dingbat families can be found.
        /// Without one, RenleZa.Fonts resolves it with a null second argument.
        /// </summary>
        FontFamily GetFontFamily(string name)
        {
            if (textTool == null)
            {
                return RenleZa.Fonts.GetFontFamily(name, null);
            }
            else
            {
                return textTool.GetFontFamily(name);
            }
        }

        private void cmbFont_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // A negative index is passed when there is no item to draw, such as an empty edit
            // area, so nothing is painted.
            if (e.Index < 0)
            {
                return;
            }

            try
            {
                Graphics g = e.Graphics;

                // The edit portion of the closed combo is drawn with the control's own font, so an
                // unusual family never distorts the box.
                bool editMode = (e.State & DrawItemState.ComboBoxEdit) != 0;
                string familyName = (string)cmbFont.Items[e.Index];
                // A font is created and disposed for each item on every paint, so the cost grows
                // with the number of visible items.
                var family = GetFontFamily(familyName);
                Font font = RenleZa.Fonts.GetFont(family, 16, FontStyle.Regular, GraphicsUnit.Point);
                // The preview is drawn at 16 pt and falls back to 14 pt when it is taller than 28,
                // the item height set in cmbFont_MeasureItem.
                if (RenleZa.Fonts.MeasureString(font, familyName).Height > 28)
                {
                    font.Dispose();
                    font = RenleZa.Fonts.GetFont(family, 14, FontStyle.Regular, GraphicsUnit.Point);
                }

                bool selected = (e.State & DrawItemState.Selected) != 0;
                // SystemBrushes returns shared system objects, so these brushes are not disposed
                // here.
                Brush backBrush = selected ? SystemBrushes.Highlight : SystemBrushes.Window;
                Brush foreBrush = selected ? SystemBrushes.HighlightText : SystemBrushes.WindowText;

                // The whole item rectangle is filled first, so the selection highlight also covers
                // the area behind the preview.
                g.FillRectangle(backBrush, e.Bounds);

                StringFormat stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;

                if (editMode)
                {
                    g.DrawString(familyName, cmbFont.Font, foreBrush, e.Bounds, stringFormat);
                }
                else if (textTool != null && textTool.Dingbats)
                {
                    // A dingbat family shows a fixed sample string, because its name drawn in its
                    // own glyphs would not be readable.
                    g.DrawString("abcdefghijklmnop", font, foreBrush, e.Bounds, stringFormat);
                }
                else
                {
                    Rectangle r2 = e.Bounds;
                    // The preview is offset by the width of the name in the control font plus 4
                    // pixels, so the plain name and the preview sit side by side.
                    r2.X += (int)e.Graphics.MeasureString(familyName, cmbFont.Font).Width + 4;

                    g.DrawString(familyName, cmbFont.Font, foreBrush, e.Bounds, stringFormat);
                    g.DrawString(familyName, font, foreBrush, r2, stringFormat);
                }

                font.Dispose();

                // The focus rectangle is drawn last, on top of the text.
                e.DrawFocusRectangle();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Fills cmbFont with the tool's dingbat family names. It leaves fontStyles as it is;
        /// cmbFont_SelectedIndexChanged adds the styles for these names when each one is first
        /// selected.
        /// </summary>
        private void PopulatePrivateFonts()
        {
            if (textTool == null)
            {
                return;
            }

            // Returns with the list unchanged when there is no tool, before clearing it.
            cmbFont.Items.Clear();

            foreach (var family in textTool.dingbatsFontFamilies)
            {
                // Duplicate names are skipped, so each dingbat family is listed once.
                if (!cmbFont.Items.Contains(family.Name))
                {
                    try
                    {
                        // Creating a 10 pt font checks that the family can be instantiated.
                        // Families that throw are reported and left out of the list.
                        Font font = RenleZa.Fonts.GetFont(family, 10, FontStyle.Regular, GraphicsUnit.Point);
                        font.Dispose();
                        cmbFont.Items.Add(family.Name);
                    }
                    catch (Exception ex)
                    {
                        MyMsgBox.ErrorBoxDev(this, ex);
                    }
                }
            }
        }

        /// <summary>
        /// The private and full family arrays are loaded once and reused. Each call rebuilds the
        /// combo items and the style cache from them.
        /// </summary>
        private void PopulateFonts()
        {
            if (privateFontFamilies == null)
            {
                // The private families are loaded before the full list, because
                // Fonts.PopulateFonts and Fonts.AvailableStyles both take them as input.
                privateFontFamilies = Fonts.GetPrivateFontFamilies();
            }

            if (fontFamilies == null)
            {
                fontFamilies = Fonts.PopulateFonts(privateFontFamilies);
            }

            cmbFont.Items.Clear();
            fontStyles.Clear();

            foreach (var family in fontFamilies)
            {
                string familyName = family.Name;

                // Duplicate family names are skipped, so each name appears once and GetFontIndex
                // finds its first match.
                if (!cmbFont.Items.Contains(familyName))
                {
                    cmbFont.Items.Add(familyName);
                }

                if (!fontStyles.ContainsKey(familyName))
                {
                    // Styles are cached by name on the first occurrence, so a duplicate name never
                    // triggers a second AvailableStyles lookup.
                    fontStyles.Add(familyName, Fonts.AvailableStyles(familyName, privateFontFamilies));
                }
            }
        }

        private void cmbFont_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The private families are loaded here too, so AvailableStyles gets them even when
                // this handler runs before PopulateFonts has.
                if (privateFontFamilies == null)
                {
                    privateFontFamilies = Fonts.GetPrivateFontFamilies();
                }

                // show available styles for font
                string familyName = cmbFont.SelectedItem.ToString();
                // The style cache is filled lazily for names added after PopulateFonts, such as
                // dingbat families, which it does not cover.
                if (!fontStyles.ContainsKey(familyName))
                {
                    fontStyles.Add(familyName, Fonts.AvailableStyles(familyName, privateFontFamilies));
                }
                var styles = fontStyles[familyName];
                // Style buttons are hidden for styles the family lacks. A hidden button counts as
                // off when its flags are copied below, even if it is still checked.
                btnBold.Visible = styles.Contains(FontStyle.Bold);
                btnItalic.Visible = styles.Contains(FontStyle.Italic);
                btnStrikeOut.Visible = styles.Contains(FontStyle.Strikeout);
                btnUnderline.Visible = styles.Contains(FontStyle.Underline);

                // other things
                if (updating || textTool == null)
                {
                    return;
                }

                textTool.FamilyName = familyName;

                // For example, with Bold checked and a family that lacks bold, btnBold is hidden
                // and textTool.Bold becomes false.
                textTool.Bold = btnBold.Checked && btnBold.Visible;
                textTool.Italic = btnItalic.Checked && btnItalic.Visible;
                textTool.Underline = btnUnderline.Checked && btnUnderline.Visible;
                textTool.Strikeout = btnStrikeOut.Checked && btnStrikeOut.Visible;

                RefreshFilter();

                // Only a user-driven font change reaches this line and updates the stored font.
                // Code-driven changes return early above.
                FormMain.settings.SetString("TextFont", textTool.FamilyName);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// The fixed 28-pixel item height is the limit cmbFont_DrawItem uses to choose between 16
        /// pt and 14 pt previews.
        /// </summary>
        private void cmbFont_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
        {
            // The 360-pixel item width matches the side-by-side layout that cmbFont_DrawItem
            // draws.
            e.ItemWidth = 360;
            e.ItemHeight = 28;
        }

        /// <summary>
        /// Returns at once during code-driven changes, so setting TextSize from UpdateControl or
        /// the constructor never writes to the tool.
        /// </summary>
        private void cmbTextSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating || textTool == null)
            {
                return;
            }

            try
            {
                // The size is read back from the combo through the TextSize getter, so the tool
                // receives the listed value that was picked.
                textTool.TextSize = TextSize;

                // A size change refreshes without updating the list or adding a history entry.
                RefreshFilter(false, false);

                // The stored size is updated only after the tool accepted the value and the
                // refresh ran.
                FormMain.settings.SetInt32("TextSize", textTool.TextSize);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Reading and writing this property goes through the size combo's selection, not through
        /// textTool. Setting it raises cmbTextSize_SelectedIndexChanged, which writes textTool only
        /// when updating is false.
        /// </summary>
        public int TextSize
        {
            get
            {
                if (cmbTextSize != null && cmbTextSize.SelectedItem != null)
                {
                    // A selected item whose text does not parse leaves size at 0, which is then
                    // returned.
                    int.TryParse(cmbTextSize.SelectedItem.ToString(), out var size);
                    return size;
                }
                
                // With no selection, or before the combo exists, the getter reports 11. A size
                // text that does not parse yields 0 through TryParse.
                return 11;
            }
            set
            {
                try
                {                
                    // A value of 0 maps to index -1, which clears the selection without throwing,
                    // so the getter then returns 11. Negative values give an index below -1 and
                    // fall to the catch.
                    if (value <= 200)
                    {
                        // Sizes 1 to 200 are listed one per entry from index 0, so size n is at
                        // index n - 1 (for example, 12 is at index 11).
                        cmbTextSize.SelectedIndex = value - 1;
                    }
                    else if (value <= 2000)
                    {
                        // Sizes 201 to 2000 sit at step 10 from index 200 onward, so 210 maps to
                        // 199 + 10 / 10 = 200 and 2000 maps to 379. Values between steps round
                        // down through integer division, so 215 also lands on 210.
                        cmbTextSize.SelectedIndex = 199 + (value - 200) / 10;
                    }
                    else
                    {
                        // Sizes 2100 to 10000 start at index 380, so 2100 maps to 379 + 100 / 100
                        // = 380 and 10000 maps to 459, the last entry. Any value above 10000 gives
                        // an index past the end and falls to the catch.
                        cmbTextSize.SelectedIndex = 379 + (value - 2000) / 100;
                    }
                }
                catch
                {
                    // An index that is out of range throws, and this falls back to index 11, which
                    // is the entry "12".
                    cmbTextSize.SelectedIndex = 11;
                }
            }
        }

        // font format
        private void btnBold_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            // CheckOnClick has already toggled Checked by the time Click runs, so the tool
            // receives the button's new state.
            textTool.Bold = btnBold.Checked;

            RefreshFilter();
        }

        private void btnItalic_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            textTool.Italic = btnItalic.Checked;

            RefreshFilter();
        }

        private void btnUnderline_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            textTool.Underline = btnUnderline.Checked;

            RefreshFilter();
        }

        private void btnStrikeOut_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            // Strikeout is written without the visibility check that cmbFont_SelectedIndexChanged
            // applies, so the value is the plain checked state.
            textTool.Strikeout = btnStrikeOut.Checked;

            RefreshFilter();
        }

        private void btnVertical_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            // Vertical is written straight from the button state, and UpdateControl reads it back
            // into btnVertical.
            textTool.Vertical = btnVertical.Checked;

            RefreshFilter();
        }

        private void btnLeft_Click(object sender, EventArgs e)
        {
            Alignment("Left");
        }

        private void btnCenter_Click(object sender, EventArgs e)
        {
            Alignment("Center");
        }

        private void btnRight_Click(object sender, EventArgs e)
        {
            Alignment("Right");
        }

        // text effects
        private void btnOutline_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            // btnOutline drives the tool's Border flag, while btnOutlineTool drives its Outline
            // flag.
            textTool.Border = btnOutline.Checked;

            RefreshFilter();
        }

        private void btnBackGround_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            // Background is written straight from the button state; UpdateControl does not read it
            // back, but btnRandom_Click does.
            textTool.Background = btnBackGround.Checked;
            RefreshFilter();
        }

        private void btnOutlineTool_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            // btnOutlineTool is the button mapped to textTool.Outline, which UpdateControl reads
            // back into it.
            textTool.Outline = btnOutlineTool.Checked;

            RefreshFilter();
        }

        private void btn3DEffect_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            // D3Effect is written straight from the button state, and both UpdateControl and
            // btnRandom_Click read it back.
            textTool.D3Effect = btn3DEffect.Checked;
            RefreshFilter();
        }

        private void btnShadow_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            // DropShadow is written straight from the button state, and both UpdateControl and
            // btnRandom_Click read it back.
            textTool.DropShadow = btnShadow.Checked;

            RefreshFilter();
        }

        private void btnRandom_Click(object sender, EventArgs e)
        {
            if (textTool == null)
            {
                return;
            }

            try
            {
                // The layer is marked changed before the owner randomizes, even if the owner call
                // then throws.
                TextToolChanged();

                // Randomizing is done by the owner (the main form or textForm), and only the
                // effect buttons are re-synced afterwards.
                if (formMain != null)
                {
                    // Only the owner that takes precedence is asked to randomize, following the
                    // same order as RefreshFilter.
                    formMain.RandomText();
                }
                else if (textForm != null)
                {
                    textForm.RandomValues(false);
                }

                // update appropiate commit controls
                btnBackGround.Checked = textTool.Background;
                btnOutline.Checked = textTool.Border;
                btnOutlineTool.Checked = textTool.Outline;
                btn3DEffect.Checked = textTool.D3Effect;
                btnShadow.Checked = textTool.DropShadow;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void btnFormat_Click(object sender, EventArgs e)
        {
            // Does nothing while only a textForm is attached. The button is also hidden in that
            // case by the TextForm setter.
            if (formMain == null)
            {
                return;
            }

            // The main form's TextTool is called with false and 2 before the refresh.
            formMain.TextTool(false, 2);
            RefreshFilter();
        }

        /// <summary>
        /// Exactly one alignment button stays checked. Buttons update even without a tool, and any
        /// string other than "Right" or "Center" maps to Near.
        /// </summary>
        void Alignment(string action)
        {
            // All three buttons are set explicitly because CheckOnClick toggles the clicked one.
            // For example, clicking an already checked Left turns it off, and this line turns it
            // back on.
            btnLeft.Checked = action == "Left";
            btnCenter.Checked = action == "Center";
            btnRight.Checked = action == "Right";

            if (textTool == null)
            {
                return;
            }

            // For example, "Center" becomes StringAlignment.Center and "Left" becomes
            // StringAlignment.Near.
            textTool.Alignment = action == "Right" ? StringAlignment.Far : action == "Center" ? StringAlignment.Center : StringAlignment.Near;

            RefreshFilter();
        }

        /// <summary>
        /// Choosing the warp that is already active turns warp off, so each menu item acts as a
        /// toggle.
        /// </summary>
        void SetWarpType(WarpType warpType)
        {
            if (textTool == null)
            {
                cmbWarpStrength.Visible = false;
                return;
            }

            try
            {
                // For example, choosing Bulge while Bulge is active sets the warp to none.
                // Choosing none always results in none.
                if (textTool.WarpType == warpType)
                {
                    textTool.WarpType = WarpType.none;
                }
                else
                {
                    textTool.WarpType = warpType;
                }

                // The menu checks and the strength combo's visibility are updated before the
                // refresh, so they already match the new warp type when the filter runs.
                UpdateWarpMenu();

                RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// The strength combo is shown only while a warp other than none is active.
        /// </summary>
        void UpdateWarpMenu()
        {
            if (textTool == null)
            {
                cmbWarpStrength.Visible = false;
                return;
            }

            // Visibility is set before the check marks and outside the try, so it is updated even
            // if setting a check mark throws.
            cmbWarpStrength.Visible = textTool.WarpType != WarpType.none;

            try
            {
                // Each item is checked by comparing with the single WarpType value, so at most one
                // of the listed items ends up checked.
                menuArch.Checked = textTool.WarpType == WarpType.archUpper;
                menuBulge.Checked = textTool.WarpType == WarpType.Bulge;
                menuFlag.Checked = textTool.WarpType == WarpType.Flag;
                menuWave.Checked = textTool.WarpType == WarpType.Wave;
                menuRhombusLeft.Checked = textTool.WarpType == WarpType.RhombusLeft;
                menuRhombusRight.Checked = textTool.WarpType == WarpType.RhombusRight;
                menuTrapeziumUpper.Checked = textTool.WarpType == WarpType.TrapeziumUpper;
                menuTrapeziumLower.Checked = textTool.WarpType == WarpType.TrapeziumLower;
                menuTrapeziumLeft.Checked = textTool.WarpType == WarpType.TrapeziumLeft;
                menuTrapeziumRight.Checked = textTool.WarpType == WarpType.TrapeziumRight;
                menuNone.Checked = textTool.WarpType == WarpType.none;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void menuArch_Click(object sender, EventArgs e)
        {
            // The arch menu item maps to WarpType.archUpper. Like every warp item, it goes through
            // SetWarpType, which toggles it.
            SetWarpType(WarpType.archUpper);
        }

        private void menuBulge_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.Bulge);
        }

        private void menuFlag_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.Flag);
        }

        private void menuRhombusLeft_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.RhombusLeft);
        }

        private void menuRhombusRight_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.RhombusRight);
        }

        private void menuTrapeziumUpper_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.TrapeziumUpper);
        }

        private void menuTrapeziumLower_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.TrapeziumLower);
        }

        private void menuTrapeziumLeft_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.TrapeziumLeft);
        }

        private void menuTrapeziumRight_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.TrapeziumRight);
        }

        private void menuWave_Click(object sender, EventArgs e)
        {
            SetWarpType(WarpType.Wave);
        }

        private void cmbWarpStrength_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler does not check updating, so the assignment in UpdateControl and the one
            // in the constructor also run it whenever a tool can be resolved.
            if (textTool == null)
            {
                return;
            }

            try
            {
                // The index is stored directly as the strength, but the filter is refreshed only
                // when a warp is active.
                textTool.WarpStrength = cmbWarpStrength.SelectedIndex;

                // Without an active warp the new strength is only stored, and it takes effect when
                // a warp type is chosen later.
                if (textTool.WarpType != WarpType.none)
                {
                    RefreshFilter();
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void menuNone_Click(object sender, EventArgs e)
        {
            // Choosing None while the warp is already none leaves it at none and still refreshes
            // the filter.
            SetWarpType(WarpType.none);
        }

        private void menuRise_Click(object sender, EventArgs e)
        {
            // Rise is set through SetWarpType like the other items, so choosing it a second time
            // turns the warp off.
            SetWarpType(WarpType.Rise);
        }

        private void menuSink_Click(object sender, EventArgs e)
        {
            // Sink follows the same toggle rule as Rise.
            SetWarpType(WarpType.Sink);
        }
    }
}
