/*
 * Shows a preview beside a side panel of controls that edit a BasicEffect or NeonGlow2 filter's
 * info fields and re-render its output. Init sets the language and the child controls. Image
 * stores the source bitmap. The Filter setter loads the controls from the filter's info. Each
 * control handler writes its value into that info, then RefreshFilter applies the filter to the
 * source and passes the result to the preview. effectType chooses which of the two filter fields
 * every handler uses, and the updating flag lets code set controls without triggering writes or
 * renders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Dialog that edits a BasicEffect or NeonGlow2 filter in place through its info fields and
    /// previews the result. Init must be called before Filter is set, because the Filter setter
    /// reads staticVariables.language.
    /// </summary>
    public class BasicEffectForm : Form
    {
        /// <summary>
        /// Null until Init runs; the Filter setter and Init read its language.
        /// </summary>
        private StaticVariables staticVariables;
        /// <summary>
        /// May be null; previewControl_Help checks it before calling.
        /// </summary>
        private HelpDelegate helpDelegate;

        /// <summary>
        /// Only the field that matches effectType is read or written by the handlers.
        /// </summary>
        public BasicEffect basicEffect;
        public NeonGlow2 neonGlow2;
        /// <summary>
        /// While true, handlers skip writing to the filter and re-rendering, so controls can be set
        /// from code without a render per change. The width and height handlers still pass the grid
        /// size to the colour picker first.
        /// </summary>
        private bool updating;

        /// <summary>
        /// Source bitmap for every render; while it is null, RefreshFilter returns without
        /// rendering.
        /// </summary>
        private Bitmap orgImg;
        /// <summary>
        /// Last rendered result; ResizeForm refits it without running the filter again.
        /// </summary>
        private Bitmap dstImg;
        /// <summary>
        /// Stays None until a Filter is assigned, so the Filter getter returns null before then.
        /// </summary>
        private EffectType effectType = EffectType.None;
        private Panel panel1;
        private Label lblLevels;
        private MyTrackbar trackBar;
        private ComboBox listH;
        private ComboBox listW;
        private Label lblWidth;
        private Label lblHeight;
        private Button btnRandomColors;
        private RenleZa.Controls.ColorPicker colorPicker;
        private GroupBox groupBox1;
        private Label lblRandomColors;
        private CheckBox chkInvert;
        private Panel panelButtons;
        private Panel panel2;
        private Button btnCancel;
        private Button btnOK;
        private PreviewControl previewControl;
        private Button btnOKExportAsLayers;
        private Container components = null;

        public BasicEffectForm() {
            // Sorting runs after InitializeComponent so that every control already exists when tab
            // order is set.
            InitializeComponent();

            new SortTabIndex().Sort(this);

            // Stretching lets the preview follow the fill-docked control's size as the form
            // resizes.
            this.previewControl.SizeMode = PictureBoxSizeMode.StretchImage;
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing) {
            // Only components created by the designer are disposed here; the bitmaps held in
            // orgImg and dstImg are not touched.
            if (disposing && (components != null))
  {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicEffectForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkInvert = new System.Windows.Forms.CheckBox();
            this.lblRandomColors = new System.Windows.Forms.Label();
            this.btnRandomColors = new System.Windows.Forms.Button();
            this.trackBar = new RenleZa.MyTrackbar();
            this.colorPicker = new RenleZa.Controls.ColorPicker();
            this.lblLevels = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.listH = new System.Windows.Forms.ComboBox();
            this.lblHeight = new System.Windows.Forms.Label();
            this.listW = new System.Windows.Forms.ComboBox();
            this.lblWidth = new System.Windows.Forms.Label();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnOKExportAsLayers = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.previewControl = new RenleZa.PreviewControl();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.chkInvert);
            this.panel1.Controls.Add(this.lblRandomColors);
            this.panel1.Controls.Add(this.btnRandomColors);
            this.panel1.Controls.Add(this.trackBar);
            this.panel1.Controls.Add(this.colorPicker);
            this.panel1.Controls.Add(this.lblLevels);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(620, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(172, 566);
            this.panel1.TabIndex = 1;
            // 
            // chkInvert
            // 
            this.chkInvert.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkInvert.Location = new System.Drawing.Point(8, 284);
            this.chkInvert.Name = "chkInvert";
            this.chkInvert.Size = new System.Drawing.Size(156, 20);
            this.chkInvert.TabIndex = 37;
            this.chkInvert.Text = "Invert";
            this.chkInvert.CheckedChanged += new System.EventHandler(this.chkInvert_CheckedChanged);
            // 
            // lblRandomColors
            // 
            this.lblRandomColors.AutoSize = true;
            this.lblRandomColors.Location = new System.Drawing.Point(8, 256);
            this.lblRandomColors.Name = "lblRandomColors";
            this.lblRandomColors.Size = new System.Drawing.Size(79, 13);
            this.lblRandomColors.TabIndex = 36;
            this.lblRandomColors.Text = "Random Colors";
            // 
            // btnRandomColors
            // 
            this.btnRandomColors.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRandomColors.Image = ((System.Drawing.Image)(resources.GetObject("btnRandomColors.Image")));
            this.btnRandomColors.Location = new System.Drawing.Point(140, 252);
            this.btnRandomColors.Name = "btnRandomColors";
            this.btnRandomColors.Size = new System.Drawing.Size(22, 22);
            this.btnRandomColors.TabIndex = 35;
            this.btnRandomColors.Click += new System.EventHandler(this.btnRandomColors_Click);
            // 
            // trackBar
            // 
            this.trackBar.GradientColor1 = System.Drawing.Color.Black;
            this.trackBar.GradientColor2 = System.Drawing.Color.White;
            this.trackBar.Location = new System.Drawing.Point(8, 336);
            this.trackBar.Name = "trackBar";
            this.trackBar.Size = new System.Drawing.Size(156, 24);
            this.trackBar.TabIndex = 1;
            this.trackBar.SliderMouseUp += new System.EventHandler(this.trackBar_SliderMouseUp);
            // 
            // colorPicker
            // 
            this.colorPicker.Location = new System.Drawing.Point(8, 8);
            this.colorPicker.Name = "colorPicker";
            this.colorPicker.Size = new System.Drawing.Size(156, 156);
            this.colorPicker.TabIndex = 3;
            this.colorPicker.ValuesChanged += new System.EventHandler(this.colorPicker_ValuesChanged);
            // 
            // lblLevels
            // 
            this.lblLevels.AutoSize = true;
            this.lblLevels.Location = new System.Drawing.Point(8, 316);
            this.lblLevels.Name = "lblLevels";
            this.lblLevels.Size = new System.Drawing.Size(38, 13);
            this.lblLevels.TabIndex = 9;
            this.lblLevels.Text = "Levels";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.listH);
            this.groupBox1.Controls.Add(this.lblHeight);
            this.groupBox1.Controls.Add(this.listW);
            this.groupBox1.Controls.Add(this.lblWidth);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox1.Location = new System.Drawing.Point(8, 168);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(156, 76);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // listH
            // 
            this.listH.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listH.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15",
            "16",
            "17",
            "18",
            "19",
            "20"});
            this.listH.Location = new System.Drawing.Point(104, 44);
            this.listH.Name = "listH";
            this.listH.Size = new System.Drawing.Size(44, 21);
            this.listH.TabIndex = 34;
            this.listH.SelectedIndexChanged += new System.EventHandler(this.listH_SelectedIndexChanged);
            // 
            // lblHeight
            // 
            this.lblHeight.AutoSize = true;
            this.lblHeight.Location = new System.Drawing.Point(8, 48);
            this.lblHeight.Name = "lblHeight";
            this.lblHeight.Size = new System.Drawing.Size(38, 13);
            this.lblHeight.TabIndex = 32;
            this.lblHeight.Text = "Height";
            // 
            // listW
            // 
            this.listW.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listW.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15",
            "16",
            "17",
            "18",
            "19",
            "20"});
            this.listW.Location = new System.Drawing.Point(104, 16);
            this.listW.Name = "listW";
            this.listW.Size = new System.Drawing.Size(44, 21);
            this.listW.TabIndex = 33;
            this.listW.SelectedIndexChanged += new System.EventHandler(this.listW_SelectedIndexChanged);
            // 
            // lblWidth
            // 
            this.lblWidth.AutoSize = true;
            this.lblWidth.Location = new System.Drawing.Point(8, 20);
            this.lblWidth.Name = "lblWidth";
            this.lblWidth.Size = new System.Drawing.Size(35, 13);
            this.lblWidth.TabIndex = 31;
            this.lblWidth.Text = "Width";
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.panel2);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 527);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(620, 39);
            this.panelButtons.TabIndex = 137;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnOKExportAsLayers);
            this.panel2.Controls.Add(this.btnCancel);
            this.panel2.Controls.Add(this.btnOK);
            this.panel2.Location = new System.Drawing.Point(124, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(384, 28);
            this.panel2.TabIndex = 70;
            // 
            // btnOKExportAsLayers
            // 
            this.btnOKExportAsLayers.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnOKExportAsLayers.Location = new System.Drawing.Point(112, 4);
            this.btnOKExportAsLayers.Name = "btnOKExportAsLayers";
            this.btnOKExportAsLayers.Size = new System.Drawing.Size(160, 23);
            this.btnOKExportAsLayers.TabIndex = 117;
            this.btnOKExportAsLayers.Text = "OK + Export as Layers";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(276, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(104, 23);
            this.btnCancel.TabIndex = 71;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(4, 4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(104, 23);
            this.btnOK.TabIndex = 70;
            this.btnOK.Text = "OK";
            // 
            // previewControl
            // 
            this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewControl.EventsOnly = false;
            this.previewControl.Filter = null;
            this.previewControl.Image = null;
            this.previewControl.Location = new System.Drawing.Point(0, 0);
            this.previewControl.Name = "previewControl";
            this.previewControl.ShowToolbar = true;
            this.previewControl.Size = new System.Drawing.Size(620, 527);
            this.previewControl.TabIndex = 140;
            this.previewControl.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.previewControl_RefreshControls);
            this.previewControl.RandomValues += new System.EventHandler(this.previewControl_RandomValues);
            this.previewControl.Help += new System.EventHandler(this.previewControl_Help);
            // 
            // BasicEffectForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.Controls.Add(this.previewControl);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BasicEffectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Basic Velnefen Warhol effect";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.BasicEffectForm_Load);
            this.Shown += new System.EventHandler(this.BasicEffectForm_Shown);
            this.Move += new System.EventHandler(this.BasicEffectForm_Move);
            this.Resize += new System.EventHandler(this.BasicEffectForm_Resize);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        public void Init(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate) {
            this.staticVariables = staticVariables;
            this.helpDelegate = helpDelegate;
            
            // This must run before Filter is assigned; the Filter setter uses staticVariables for
            // its title, icon and labels.
            this.previewControl.Init(staticVariables, randomImagesForm);
            
            // The language is read once here, so labels set below do not follow a later change to
            // staticVariables.language.
            int language = staticVariables.language;
            this.colorPicker.Init(staticVariables);

            this.btnOKExportAsLayers.Text = LP.Text(language, LanguageItem.btnOKExportAsLayers_Text);
            this.btnCancel.Text = LP.Text(language, LanguageItem.btnCancel_Text);
            this.chkInvert.Text = LP.Text(language, LanguageItem.chkInvert_Text);
            this.lblRandomColors.Text = LP.Text(language, LanguageItem.lblRandomColors_Text);
            this.lblHeight.Text = LP.Text(language, LanguageItem.lblHeight_Text);
            this.lblWidth.Text = LP.Text(language, LanguageItem.lblWidth_Text);
            // For NeonGlow2 the Filter setter later replaces this text with the intensity label.
            this.lblLevels.Text = LP.Text(language, LanguageItem.lblLevels_Text);
        }

        private void BasicEffectForm_Resize(object sender, EventArgs e) {
            // The Load, Move and Resize handlers all funnel into ResizeForm, so layout logic lives
            // in one place.
            ResizeForm();
        }

        /// <summary>
        /// Only the reference is kept. RefreshFilter always renders from this bitmap, never from
        /// the previous result.
        /// </summary>
        public Bitmap Image {
            set {
                this.orgImg = value;
                this.previewControl.Image = this.orgImg;
            }
        }

        public IFilter Filter {
            set {
                try {
                    // A filter of any other type matches neither case below, so the controls keep
                    // their old values, although the preview still receives the filter.
                    this.effectType = value.GetEffectType();
                    this.Text = LP.Name(staticVariables.language, this.effectType);
                    // Uses the filter and staticVariables to set this form's icon, so Init must
                    // already have run.
                    Utility.GetIcon(staticVariables, this, value);
                    // The preview gets the filter before the controls are loaded, whatever its
                    // type.
                    this.previewControl.Filter = value;
                    // This is set before any SelectedIndex or Checked assignment below, so those
                    // events only sync the picker and do not write back or render.
                    updating = true;
                    switch (this.effectType) {
                        case EffectType.BasicEffect:
                            this.basicEffect = (BasicEffect)value;
                            // The trackbar edits Int3 in the handlers below.
                            this.basicEffect.GetFilterInfo().InitIntParameter(3, staticVariables.language, trackBar, false, true);
                            // Int1 and Int2 are 1-based tile counts and the lists hold 1 to 20.
                            // For example, Int1 = 4 selects index 3. A value outside 1 to 20
                            // throws and is reported by the catch below.
                            this.listW.SelectedIndex = basicEffect.info.Int1 - 1;
                            this.listH.SelectedIndex = basicEffect.info.Int2 - 1;
                            // The Invert handler does nothing for BasicEffect, so the box is
                            // hidden.
                            this.chkInvert.Visible = false;
                            // Runs after both lists are set, so the list handlers have already
                            // passed the grid size to the picker.
                            UpdateColors();
                            break;
                        case EffectType.NeonGlow2:
                            this.neonGlow2 = (NeonGlow2)value;
                            this.lblLevels.Text = LP.Text(staticVariables.language, LanguageItem.lblIntensity_Text);
                            this.neonGlow2.GetFilterInfo().InitIntParameter(3, staticVariables.language, trackBar, false, true);
                            this.listW.SelectedIndex = neonGlow2.info.Int1 - 1;
                            this.listH.SelectedIndex = neonGlow2.info.Int2 - 1;
                            // Checked is assigned while updating is true, so the handler returns
                            // without writing Bool1 back or rendering.
                            this.chkInvert.Checked = neonGlow2.info.Bool1;
                            this.chkInvert.Visible = true;
                            UpdateColors();
                            break;
                    }
                }
                catch (Exception ex) {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
                // This sits after the catch, so the flag is cleared even when loading fails.
                updating = false;
            }
            // Returns null until a filter of a known type has been assigned.
            get {
                // Picks the stored field by effectType, so a filter that no longer matches
                // effectType is never returned.
                switch (this.effectType) {
                    case EffectType.BasicEffect: return basicEffect;
                    case EffectType.NeonGlow2: return neonGlow2;
                    default: return null;
                }
            }
        }

        #region Functions

        // Resize the form and all controls on it (Re-Arrrange Controls)
        private void ResizeForm() {
            // A minimized window reports a near-zero client size, so layout and refitting are
            // skipped.
            if (WindowState == FormWindowState.Minimized) return;

            // Centres the buttons. For example, with a 620-wide bar and a 384-wide button panel,
            // Left is 118.
            this.panel2.Left = (panelButtons.ClientRectangle.Width - panel2.Width) / 2;
            // Refits the existing result to the new size; no filter runs here.
            this.previewControl.FitPicture(this.dstImg, false);
        }

        #endregion

        private void BasicEffectForm_Load(object sender, EventArgs e) {
            ResizeForm();
        }

        private void BasicEffectForm_Move(object sender, EventArgs e) {
            ResizeForm();
        }
        #region RandomValues

        private void RandomValues() {
            // Bundles new random values for the level, grid size and colours into one change and
            // one render.
            this.Cursor = Cursors.WaitCursor;
            // Suppresses the per-control handlers so only one render runs at the end. Because of
            // this, the filter's RandomColors is called directly; the form's RandomColors returns
            // early while updating is set.
            updating = true;
            try {
                Random rand = new Random();

                switch (this.effectType) {
                    case EffectType.BasicEffect: {
                        // The trackbar value is copied into Int3 right away, because the
                        // SliderMouseUp handler would not run here.
                        this.trackBar.Value = Utility.Rand(rand, 1, 255); basicEffect.info.Int3 = trackBar.Value;
                        // Each index is stored back as a 1-based count: index + 1.
                        this.listW.SelectedIndex = Utility.Rand(rand, 20); basicEffect.info.Int1 = listW.SelectedIndex + 1;
                        this.listH.SelectedIndex = Utility.Rand(rand, 20); basicEffect.info.Int2 = listH.SelectedIndex + 1;

                        basicEffect.RandomColors();
                    }
                    break;
                    case EffectType.NeonGlow2: {
                        // NeonGlow2 uses a different range from BasicEffect's level.
                        neonGlow2.info.Int3 = this.trackBar.Value = Utility.Rand(rand, 101);
                        this.listW.SelectedIndex = Utility.Rand(rand, 20); neonGlow2.info.Int1 = listW.SelectedIndex + 1;
                        this.listH.SelectedIndex = Utility.Rand(rand, 20); neonGlow2.info.Int2 = listH.SelectedIndex + 1;

                        neonGlow2.RandomColors();
                    }
                    break;
                }

                // Reloads the picker after the filter's colours are replaced, so the grid shows
                // the new colours.
                UpdateColors();
                // RefreshFilter does not check updating, so this single render still runs.
                RefreshFilter();
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            // Cleared after the catch, so an exception cannot leave the handlers suppressed.
            updating = false;
            this.Cursor = Cursors.Default;
        }
        #endregion

        private void preview_RefreshForm(object sender, EventArgs e) {
            this.Refresh();
        }

        /// <summary>
        /// Counts stored in the filter are 1-based: index 0 in the list means one tile.
        /// </summary>
        private void listW_SelectedIndexChanged(object sender, EventArgs e) {
            // Runs before the updating check so the picker's grid always matches the list, even
            // when set from code.
            colorPicker.W = listW.SelectedIndex + 1;
            if (updating) return;
            this.Cursor = Cursors.WaitCursor;
            try {
                switch (this.effectType) {
                    case EffectType.BasicEffect:
                        // Only the current filter's info is written; the other filter field is
                        // left alone.
                        basicEffect.info.Int1 = listW.SelectedIndex + 1;
                        break;
                    case EffectType.NeonGlow2:
                        neonGlow2.info.Int1 = listW.SelectedIndex + 1;
                        break;
                }
                // Reloads the picker so newly visible tiles show their stored colours.
                UpdateColors();
                RefreshFilter();
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }

        private void listH_SelectedIndexChanged(object sender, EventArgs e) {
            // As with width, the picker's height is kept in step before the updating check.
            colorPicker.H = listH.SelectedIndex + 1;
            if (updating) return;
            this.Cursor = Cursors.WaitCursor;
            try {
                switch (this.effectType) {
                    case EffectType.BasicEffect:
                        // Stores the 1-based tile count; for example, index 5 gives Int2 = 6.
                        basicEffect.info.Int2 = listH.SelectedIndex + 1;
                        break;
                    case EffectType.NeonGlow2:
                        neonGlow2.info.Int2 = listH.SelectedIndex + 1;
                        break;
                }
                UpdateColors();
                RefreshFilter();
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }

        private void btnRandomColors_Click(object sender, EventArgs e) {
            // Goes through the guarded method, so a click while controls are being loaded does
            // nothing.
            RandomColors();
        }

        private void RandomColors() {
            // The updating flag stops RandomValues from causing a second colour change and a
            // second render.
            if (updating) return;
            this.Cursor = Cursors.WaitCursor;
            try {
                switch (this.effectType) {
                    case EffectType.BasicEffect:
                        // The filter replaces its own colours; the picker only learns of them
                        // through UpdateColors below.
                        basicEffect.RandomColors();
                        break;
                    case EffectType.NeonGlow2:
                        neonGlow2.RandomColors();
                        break;
                }
                UpdateColors();
                RefreshFilter();
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Writes the colour of the picked tile (CX, CY) back into the filter. There is no updating
        /// check here.
        /// </summary>
        private void colorPicker_ValuesChanged(object sender, EventArgs e) {
            try {
                switch (this.effectType) {
                    case EffectType.BasicEffect:
                        // The tile coordinates are passed in the same x, y order that UpdateColors
                        // uses with GetColor1, so a colour written here comes back to the same
                        // tile.
                        basicEffect.info.SetColor1(colorPicker.GetColor(colorPicker.CX, colorPicker.CY),
                            colorPicker.CX, colorPicker.CY);
                        break;
                    case EffectType.NeonGlow2:
                        neonGlow2.info.SetColor1(colorPicker.GetColor(colorPicker.CX, colorPicker.CY),
                            colorPicker.CX, colorPicker.CY);
                        break;
                }
                // Re-renders at once for each colour change, with a history entry.
                RefreshFilter();
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Copies colours from the filter to the picker only; the filter is never changed here.
        /// </summary>
        private void UpdateColors() {
            // Copies the full 20 x 20 grid, the largest size the lists allow, so tiles outside the
            // current size keep their colours.
            for (int x = 0; x < 20; x++) {
                for (int y = 0; y < 20; y++) {
                    // Any type other than BasicEffect reads from neonGlow2.
                    colorPicker.SetColor(this.effectType == EffectType.BasicEffect ? basicEffect.info.GetColor1(x, y) : neonGlow2.info.GetColor1(x, y), x, y);
                }
            }
            // Called once after all 400 SetColor calls, so the picker redraws once.
            colorPicker.RefreshColorPicker();
        }

        /// <summary>
        /// Fires only on release, so dragging does not re-render at every step.
        /// </summary>
        private void trackBar_SliderMouseUp(object sender, EventArgs e) {
            if (updating) return;
            this.Cursor = Cursors.WaitCursor;
            try {
                switch (this.effectType) {
                    case EffectType.BasicEffect:
                        // The level takes the trackbar value unchanged.
                        basicEffect.info.Int3 = trackBar.Value;
                        break;
                    case EffectType.NeonGlow2:
                        neonGlow2.info.Int3 = trackBar.Value;
                        break;
                }
                RefreshFilter();
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }

        private void chkInvert_CheckedChanged(object sender, EventArgs e) {
            if (updating) return;
            this.Cursor = Cursors.WaitCursor;
            try {
                switch (this.effectType) {
                    // BasicEffect has no invert setting, so it only re-renders; the box is hidden
                    // for it anyway.
                    case EffectType.BasicEffect:
                        break;
                    case EffectType.NeonGlow2:
                        neonGlow2.info.Bool1 = chkInvert.Checked;
                        break;
                }

                // Runs for every effect type after the switch, including the empty BasicEffect
                // case.
                RefreshFilter();
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// A change made from the controls always adds a history entry.
        /// </summary>
        private void RefreshFilter() {
            // Handlers call this overload, so each user change becomes an undoable step in the
            // preview.
            RefreshFilter(true);
        }

        private void RefreshFilter(bool addToHistory) {
            // Without a source there is nothing to render, and the cursor is left as it was.
            if (this.orgImg == null) {
                return;
            }

            // Callers often set WaitCursor and reset it themselves. Restoring the saved cursor
            // leaves their state unchanged.
            Cursor orgCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try {
                // Repaints before the filter runs, so the form is not left half drawn during a
                // long render.
                this.Refresh();
                if (this.effectType == EffectType.BasicEffect && basicEffect != null) {
                    // Apply renders from the untouched source, so edits never build on an earlier
                    // result.
                    this.dstImg = basicEffect.Apply(orgImg);
                }
                else if (this.effectType == EffectType.NeonGlow2 && neonGlow2 != null) {
                    this.dstImg = neonGlow2.Apply(orgImg);
                }
                
                // If no branch applied, the previous result, possibly null, is shown again.
                this.previewControl.FitPicture(this.dstImg, true, false, addToHistory);
            }
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            // Restored after the catch, so a failed render cannot leave the wait cursor showing.
            this.Cursor = orgCursor;
        }

        private void previewControl_RandomValues(object sender, EventArgs e) {
            // The preview toolbar's random action goes through the same path as the form's own
            // randomising.
            RandomValues();
        }

        /// <summary>
        /// The first render happens once the window is visible, not during Load.
        /// </summary>
        private void BasicEffectForm_Shown(object sender, EventArgs e) {
            // Renders with a history entry, so the starting state is the first step in the
            // preview's history.
            RefreshFilter();
        }

        private void previewControl_Help(object sender, EventArgs e) {
            // The help callback receives the current effect type, or None if no filter has been
            // assigned.
            if (this.helpDelegate != null) {
                this.helpDelegate(this.effectType);
            }
        }

        private void previewControl_RefreshControls(object sender, RefreshControlsEventArgs e) {
            // Reassigning the property reruns the setter. It reloads every control from the
            // filter's current info, with handlers suppressed, before the re-render.
            this.Filter = this.Filter;
            // The preview's flag decides whether this re-render is recorded, unlike renders caused
            // by the controls.
            RefreshFilter(e.AddToHistory);
        }
    }
}
