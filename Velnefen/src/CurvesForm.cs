/*
 * Edits a Curves filter through two curve editors, RGB and HSB, that sit on top of each other;
 * cmbMode decides which one is visible and which mode the filter uses. Each edit in an editor,
 * channel box or Curve box is written into the filter, after which the preview is refreshed and a
 * histogram of the filtered image is scheduled. The updating flag marks changes the code makes to
 * controls itself, so those changes don't each trigger a refresh. Handlers dereference filter, so
 * Filter must be assigned before the form is used; Image supplies the source for the histogram.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using RenleZa;
using PopArtLibrary;

namespace Velnefen
{
    public class CurvesForm : Form {
        /// <summary>
        /// Shared with the preview, which renders with it; it receives both editors' control point
        /// arrays through SetControlPoints.
        /// </summary>
        private Curves filter;
        /// <summary>
        /// True while controls are set from code: cmbMode's handler then returns early, and
        /// UpdateChannels and UpdateCurve skip their refresh.
        /// </summary>
        private bool updating = false;

        /// <summary>
        /// Private clone of the image given to Image, used only to compute the histogram; replaced
        /// and disposed on each new Image and in Dispose.
        /// </summary>
        private Bitmap srcImg;

        private Panel panel1;
        private Button cancelButton;
        private Button okButton;
        private Preview preview;
        private CurveControlRgb curveControlRgb;
        private CheckBox chkChannel0;
        private CheckBox chkChannel2;
        private CheckBox chkChannel1;
        private ComboBox cmbMode;
        private Button btnReset;
        private GroupBox groupBox1;
        private Label lblColorModel;
        private CurveControlHsb curveControlHsb;
        private CheckBox chkCurve;
        private Label lblRemoveControlPoint;
        private Histogram histogram2;
        private System.Windows.Forms.Timer timerHistogram;
        private Panel panel2;

        private System.ComponentModel.IContainer components;

        private int language = -1;
        /// <summary>
        /// Time of the latest histogram request; timerHistogram_Tick compares against it.
        /// </summary>
        private DateTime dateTime = DateTime.Now;

        public CurvesForm() {
            InitializeComponent();

            new SortTabIndex().Sort(this);

            Utility.SetWindowSize(this, false);

            // Both editors share this position, so only their Visible flags decide which one is
            // shown.
            curveControlRgb.Location = new Point(8, 8);
            curveControlHsb.Location = new Point(8, 8);
        }

        protected override void Dispose( bool disposing ) {
            // Released whether or not disposing is true, because the form owns this clone.
            Utility.DisposeImage(ref srcImg);

            if( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurvesForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnReset = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkCurve = new System.Windows.Forms.CheckBox();
            this.lblColorModel = new System.Windows.Forms.Label();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.chkChannel0 = new System.Windows.Forms.CheckBox();
            this.chkChannel1 = new System.Windows.Forms.CheckBox();
            this.chkChannel2 = new System.Windows.Forms.CheckBox();
            this.lblRemoveControlPoint = new System.Windows.Forms.Label();
            this.curveControlHsb = new PopArtLibrary.CurveControlHsb();
            this.curveControlRgb = new PopArtLibrary.CurveControlRgb();
            this.histogram2 = new PopArtLibrary.Histogram();
            this.timerHistogram = new System.Windows.Forms.Timer(this.components);
            this.preview = new RenleZa.Preview();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.lblRemoveControlPoint);
            this.panel1.Controls.Add(this.curveControlHsb);
            this.panel1.Controls.Add(this.curveControlRgb);
            this.panel1.Controls.Add(this.histogram2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(592, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(296, 655);
            this.panel1.TabIndex = 58;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.cancelButton);
            this.panel2.Controls.Add(this.okButton);
            this.panel2.Location = new System.Drawing.Point(28, 604);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(220, 44);
            this.panel2.TabIndex = 123;
            // 
            // btnReset
            // 
            this.btnReset.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnReset.Location = new System.Drawing.Point(148, 116);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(120, 28);
            this.btnReset.TabIndex = 112;
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cancelButton.Location = new System.Drawing.Point(112, 8);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 28);
            this.cancelButton.TabIndex = 64;
            this.cancelButton.Text = "Cancel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.okButton.Location = new System.Drawing.Point(8, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 28);
            this.okButton.TabIndex = 63;
            this.okButton.Text = "OK";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnReset);
            this.groupBox1.Controls.Add(this.chkCurve);
            this.groupBox1.Controls.Add(this.lblColorModel);
            this.groupBox1.Controls.Add(this.cmbMode);
            this.groupBox1.Controls.Add(this.chkChannel0);
            this.groupBox1.Controls.Add(this.chkChannel1);
            this.groupBox1.Controls.Add(this.chkChannel2);
            this.groupBox1.Location = new System.Drawing.Point(8, 396);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(280, 156);
            this.groupBox1.TabIndex = 113;
            this.groupBox1.TabStop = false;
            // 
            // chkCurve
            // 
            this.chkCurve.AutoSize = true;
            this.chkCurve.Checked = true;
            this.chkCurve.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCurve.Location = new System.Drawing.Point(148, 76);
            this.chkCurve.Name = "chkCurve";
            this.chkCurve.Size = new System.Drawing.Size(68, 24);
            this.chkCurve.TabIndex = 114;
            this.chkCurve.Text = "Curve";
            this.chkCurve.CheckedChanged += new System.EventHandler(this.chkCurve_CheckedChanged);
            // 
            // lblColorModel
            // 
            this.lblColorModel.AutoSize = true;
            this.lblColorModel.Location = new System.Drawing.Point(12, 28);
            this.lblColorModel.Name = "lblColorModel";
            this.lblColorModel.Size = new System.Drawing.Size(92, 20);
            this.lblColorModel.TabIndex = 113;
            this.lblColorModel.Text = "Color Model";
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.Items.AddRange(new object[] {
            "RGB",
            "HSB"});
            this.cmbMode.Location = new System.Drawing.Point(148, 24);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(120, 28);
            this.cmbMode.TabIndex = 111;
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // chkChannel0
            // 
            this.chkChannel0.AutoSize = true;
            this.chkChannel0.Checked = true;
            this.chkChannel0.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkChannel0.Location = new System.Drawing.Point(12, 56);
            this.chkChannel0.Name = "chkChannel0";
            this.chkChannel0.Size = new System.Drawing.Size(92, 24);
            this.chkChannel0.TabIndex = 106;
            this.chkChannel0.Text = "Channel0";
            this.chkChannel0.CheckedChanged += new System.EventHandler(this.chkChannel0_CheckedChanged);
            // 
            // chkChannel1
            // 
            this.chkChannel1.AutoSize = true;
            this.chkChannel1.Checked = true;
            this.chkChannel1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkChannel1.Location = new System.Drawing.Point(12, 88);
            this.chkChannel1.Name = "chkChannel1";
            this.chkChannel1.Size = new System.Drawing.Size(92, 24);
            this.chkChannel1.TabIndex = 107;
            this.chkChannel1.Text = "Channel1";
            this.chkChannel1.CheckedChanged += new System.EventHandler(this.chkChannel1_CheckedChanged);
            // 
            // chkChannel2
            // 
            this.chkChannel2.AutoSize = true;
            this.chkChannel2.Checked = true;
            this.chkChannel2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkChannel2.Location = new System.Drawing.Point(12, 120);
            this.chkChannel2.Name = "chkChannel2";
            this.chkChannel2.Size = new System.Drawing.Size(92, 24);
            this.chkChannel2.TabIndex = 108;
            this.chkChannel2.Text = "Channel2";
            this.chkChannel2.CheckedChanged += new System.EventHandler(this.chkChannel2_CheckedChanged);
            // 
            // lblRemoveControlPoint
            // 
            this.lblRemoveControlPoint.Location = new System.Drawing.Point(8, 560);
            this.lblRemoveControlPoint.Name = "lblRemoveControlPoint";
            this.lblRemoveControlPoint.Size = new System.Drawing.Size(280, 40);
            this.lblRemoveControlPoint.TabIndex = 115;
            this.lblRemoveControlPoint.Text = "Right Click to remove control point";
            // 
            // curveControlHsb
            // 
            this.curveControlHsb.BackColor = System.Drawing.Color.White;
            this.curveControlHsb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.curveControlHsb.ControlPoints = new System.Collections.Generic.SortedList<int, int>[] {
        ((System.Collections.Generic.SortedList<int, int>)(resources.GetObject("curveControlHsb.ControlPoints"))),
        ((System.Collections.Generic.SortedList<int, int>)(resources.GetObject("curveControlHsb.ControlPoints1"))),
        ((System.Collections.Generic.SortedList<int, int>)(resources.GetObject("curveControlHsb.ControlPoints2")))};
            this.curveControlHsb.Curve = false;
            this.curveControlHsb.Location = new System.Drawing.Point(8, 8);
            this.curveControlHsb.Name = "curveControlHsb";
            this.curveControlHsb.Size = new System.Drawing.Size(280, 280);
            this.curveControlHsb.TabIndex = 62;
            this.curveControlHsb.ValueChanged += new System.EventHandler(this.curveControlHsb_ValueChanged);
            // 
            // curveControlRgb
            // 
            this.curveControlRgb.BackColor = System.Drawing.Color.White;
            this.curveControlRgb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.curveControlRgb.ControlPoints = new System.Collections.Generic.SortedList<int, int>[] {
        ((System.Collections.Generic.SortedList<int, int>)(resources.GetObject("curveControlRgb.ControlPoints"))),
        ((System.Collections.Generic.SortedList<int, int>)(resources.GetObject("curveControlRgb.ControlPoints1"))),
        ((System.Collections.Generic.SortedList<int, int>)(resources.GetObject("curveControlRgb.ControlPoints2")))};
            this.curveControlRgb.Curve = false;
            this.curveControlRgb.Location = new System.Drawing.Point(8, 8);
            this.curveControlRgb.Name = "curveControlRgb";
            this.curveControlRgb.Size = new System.Drawing.Size(280, 280);
            this.curveControlRgb.TabIndex = 0;
            this.curveControlRgb.TabStop = false;
            this.curveControlRgb.ValueChanged += new System.EventHandler(this.curveControlRgb_ValueChanged);
            // 
            // histogram2
            // 
            this.histogram2.BackColor = System.Drawing.SystemColors.Control;
            this.histogram2.Blue = true;
            this.histogram2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.histogram2.Gray = false;
            this.histogram2.Green = true;
            this.histogram2.Location = new System.Drawing.Point(8, 296);
            this.histogram2.Max = 0;
            this.histogram2.Name = "histogram2";
            this.histogram2.Red = true;
            this.histogram2.Size = new System.Drawing.Size(280, 100);
            this.histogram2.TabIndex = 122;
            // 
            // timerHistogram
            // 
            this.timerHistogram.Interval = 1000;
            this.timerHistogram.Tick += new System.EventHandler(this.timerHistogram_Tick);
            // 
            // preview
            // 
            this.preview.Cursor = System.Windows.Forms.Cursors.Default;
            this.preview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.preview.Filter = null;
            this.preview.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.preview.Image = null;
            this.preview.Location = new System.Drawing.Point(0, 0);
            this.preview.Name = "preview";
            this.preview.Size = new System.Drawing.Size(592, 655);
            this.preview.TabIndex = 61;
            this.preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.preview_RefreshControls);
            this.preview.Help += new System.EventHandler(this.preview_Help);
            this.preview.RandomValues += new System.EventHandler(this.preview_RandomValues);
            this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
            // 
            // CurvesForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            this.ClientSize = new System.Drawing.Size(888, 655);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "CurvesForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Curves";
            this.Load += new System.EventHandler(this.CurvesForm_Load);
            this.Resize += new System.EventHandler(this.CurvesForm_Resize);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Localizes texts and rebuilds the combo items in the current language while keeping the
        /// chosen mode.
        /// </summary>
        public void Init() {
            this.language = ToolTipForm.staticVariables.language;

            cancelButton.Text = LP.Text(language, LanguageItem.buttonCancel);

            preview.Init(ToolTipForm.staticVariables, null, false);
            preview.DisableRandom();

            this.Text = LP.Name(language, EffectType.curves);

            lblColorModel.Text = LP.Text(language, LanguageItem.labelColorModel);

            btnReset.Text = LP.Text(language, LanguageItem.buttonReset);
            chkCurve.Text = LP.Text(language, LanguageItem.labelCurve);
            lblRemoveControlPoint.Text = LP.Text(language, LanguageItem.labelRemoveControlPoint);

            updating = true;
            try {
                // Items.Clear resets SelectedIndex, so it is saved first; Math.Max maps -1
                // (nothing selected) to 0, the RGB entry.
                int index = Math.Max(0, cmbMode.SelectedIndex);
                cmbMode.Items.Clear();

                cmbMode.Items.AddRange(new object[] {
                    LP.Text(language, LanguageItem.comboBoxRgb),
                    LP.Text(language, LanguageItem.comboBoxHsb)});

                // Setting the index raises SelectedIndexChanged, which returns at once because
                // updating is true.
                cmbMode.SelectedIndex = index;
            } catch(Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            updating = false;
        }

        /// <summary>
        /// A value that isn't a Curves throws on the cast. The filter is first seeded with the
        /// editors' current points, then UpdateCurveControls aligns mode, visibility and check
        /// boxes with it and refreshes.
        /// </summary>
        public IFilter Filter {
            set {
                this.filter = (Curves)value;
                preview.Filter = filter;
                filter.SetControlPoints(this.curveControlRgb.ControlPoints,
                    this.curveControlHsb.ControlPoints);

                UpdateCurveControls();
            }
            get {
                return this.filter;
            }
        }

        private void RefreshFilter() {
            preview.RefreshFilter();
        }

        /// <summary>
        /// The preview gets the given bitmap, while the form keeps its own clone for histogram
        /// work, disposing the previous clone first.
        /// </summary>
        public Bitmap Image {
            set {
                Utility.DisposeImage(ref this.srcImg);
                this.srcImg = (Bitmap)value.Clone();
                preview.Image = value;
            }
        }

        /// <summary>
        /// Every call moves dateTime forward, so a burst of edits leads to a single histogram
        /// computation.
        /// </summary>
        public void UpdateHistogram2() {
            dateTime = DateTime.Now;
            timerHistogram.Start();
        }

        private void timerHistogram_Tick(object sender, EventArgs e) {
            DateTime now = DateTime.Now;
            // Runs only when more than 100 ms have passed since the last request; otherwise the
            // timer keeps running and the check repeats on the next tick. Example: request at t=0,
            // tick at t=1000, 1000 > 100, so it computes and stops.
            if(dateTime.AddMilliseconds(100) < now) {
                dateTime = now;
                timerHistogram.Stop();
                try {
                    ImageStatistics imageStatistics = null;
                    if(this.filter != null && this.srcImg != null) {
                        // The filter runs on the full source clone; the result is needed only for
                        // the statistics and is disposed right after.
                        Bitmap bmpDst = filter.Apply(this.srcImg);
                        imageStatistics = new ImageStatistics(bmpDst);
                        Utility.DisposeImage(ref bmpDst);
                    }
                    if(imageStatistics != null) {
                        if(imageStatistics.IsGrayscale == false) {
                            this.histogram2.Max = 0;
                            this.histogram2.RedValues = imageStatistics.Red.Values;
                            this.histogram2.GreenValues = imageStatistics.Green.Values;
                            this.histogram2.BlueValues = imageStatistics.Blue.Values;
                        }
                        // Values is always taken from the red channel, for color and grayscale
                        // images alike.
                        this.histogram2.Values = imageStatistics.Red.Values;
                    } else {
                        // With no filter or source the histogram is cleared.
                        this.histogram2.Values = null;
                    }
                    this.histogram2.Invalidate();
                } catch(Exception ex) {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
            }
        }

        private void preview_Help(object sender, EventArgs e) {
            FormMain.ShowHelp(EffectType.curves);
        }

        private void CurvesForm_Load(object sender, EventArgs e) {
            ResizeForm();
        }

        private void ResizeForm() {
            // Skipped while minimized, so the button panel keeps its last position.
            if(this.WindowState == FormWindowState.Minimized) {
                return;
            }

            // Centers the OK/Cancel panel and pins it to the bottom of panel1; e.g. width 296 and
            // 220 give Left 38, bottom 655 and height 44 give Top 611.
            this.panel2.Left = (panel1.Width - panel2.Width) / 2;
            this.panel2.Top = panel1.Bottom - panel2.Height;
        }

        // not used since we dont want a default control for the curves
        private void preview_RandomValues(object sender, EventArgs e) {
        }

        private void preview_RefreshForm(object sender, EventArgs e) {
            Refresh();
        }

        private void CurvesForm_Resize(object sender, EventArgs e) {
            ResizeForm();
        }

        private void preview_RefreshControls(object sender, RefreshControlsEventArgs e) {
            // If the filter already holds both point sets, they are copied into the editors;
            // otherwise the filter is seeded from the editors.
            if(filter.controlPointsRgb != null &&
                filter.controlPointsHsb != null) {
                // restore the previous multi controlpoint system
                // controlpoints -> filter -> preview -> here -> controlpoints
                this.curveControlRgb.ControlPoints = filter.controlPointsRgb;
                this.curveControlHsb.ControlPoints = filter.controlPointsHsb;
            } else {
                // initial multi controlpoint system
                filter.SetControlPoints(
                    this.curveControlRgb.ControlPoints,
                    this.curveControlHsb.ControlPoints);
            }

            UpdateCurveControls();
        }

        /// <summary>
        /// Channel indices 0, 1, 2 stand for red, green, blue in RGB mode and hue, saturation,
        /// brightness in HSB mode.
        /// </summary>
        private void chkChannel0_CheckedChanged(object sender, EventArgs e) {
            UpdateChannels(0, chkChannel0.Checked);
        }

        private void chkChannel1_CheckedChanged(object sender, EventArgs e) {
            UpdateChannels(1, chkChannel1.Checked);
        }

        private void chkChannel2_CheckedChanged(object sender, EventArgs e) {
            UpdateChannels(2, chkChannel2.Checked);
        }

        private void btnReset_Click(object sender, EventArgs e) {
            ResetControlPoints();
        }

        /// <summary>
        /// Only the editor of the current mode is reset; the other mode's points stay as they are.
        /// </summary>
        private void ResetControlPoints() {
            if(cmbMode.SelectedIndex == 1) {// HSB
                this.curveControlHsb.ResetControlPoints();
            } else {
                this.curveControlRgb.ResetControlPoints();
            }
        }

        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e) {
            if(updating) {
                return;
            }
            UpdateCurveControls();
        }

        /// <summary>
        /// SelectedIndex 1 selects HSB, any other value, including -1, selects RGB. Setting the
        /// Checked properties raises CheckedChanged, which writes the same values back, but with
        /// updating true they cause no refresh; one refresh and one histogram request follow at the
        /// end.
        /// </summary>
        private void UpdateCurveControls() {
            updating = true;
            try {
                if(cmbMode.SelectedIndex == 1) {// HSB
                    filter.ColorTransferMode = ColorTransferMode.hsb;
                    this.curveControlRgb.Visible = false;
                    this.curveControlHsb.Visible = true;
                    this.chkChannel0.Text = LP.Text(language, LanguageItem.labelHue);
                    this.chkChannel1.Text = LP.Text(language, LanguageItem.labelSa_turation);
                    this.chkChannel2.Text = LP.Text(language, LanguageItem.labelBrightness);
                } else {
                    filter.ColorTransferMode = ColorTransferMode.rgb;
                    this.curveControlRgb.Visible = true;
                    this.curveControlHsb.Visible = false;
                    this.chkChannel0.Text = LP.Text(language, LanguageItem.labelRed);
                    this.chkChannel1.Text = LP.Text(language, LanguageItem.labelGreen);
                    this.chkChannel2.Text = LP.Text(language, LanguageItem.labelBlue);
                }

                chkChannel0.Checked = filter.GetSelected(0);
                chkChannel1.Checked = filter.GetSelected(1);
                chkChannel2.Checked = filter.GetSelected(2);

                chkCurve.Checked = filter.Curve;
                // Called directly because assigning an unchanged Checked value raises no event,
                // and the visible editor still has to get filter.Curve.
                UpdateCurve(chkCurve.Checked);
            } catch(Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            updating = false;

            RefreshFilter();
            UpdateHistogram2();
        }

        /// <summary>
        /// Updates the editor of the current mode and the filter, and refreshes only when the
        /// change didn't come from UpdateCurveControls.
        /// </summary>
        private void UpdateChannels(int channel, bool val) {
            if(cmbMode.SelectedIndex == 1) {// HSB
                this.curveControlHsb.SetSelected(channel, val);
            } else {
                this.curveControlRgb.SetSelected(channel, val);
            }

            filter.SetSelected(channel, val);

            if(!updating) {
                RefreshFilter();
                UpdateHistogram2();
            }
        }

        private void curveControlRgb_ValueChanged(object sender, EventArgs e) {
            // Both arrays are always passed together, so the filter holds the current points of
            // both modes whichever editor changed.
            filter.SetControlPoints(this.curveControlRgb.ControlPoints, this.curveControlHsb.ControlPoints);

            RefreshFilter();
            UpdateHistogram2();
        }

        private void curveControlHsb_ValueChanged(object sender, EventArgs e) {
            filter.SetControlPoints(this.curveControlRgb.ControlPoints, this.curveControlHsb.ControlPoints);

            RefreshFilter();
            UpdateHistogram2();
        }

        private void chkCurve_CheckedChanged(object sender, EventArgs e) {
            UpdateCurve(chkCurve.Checked);
        }

        /// <summary>
        /// The hidden editor keeps its own Curve flag until a mode switch calls this again for it.
        /// </summary>
        private void UpdateCurve(bool val) {
            if(cmbMode.SelectedIndex == 1) {// HSB
                this.curveControlHsb.Curve = val;
            } else {
                this.curveControlRgb.Curve = val;
            }

            filter.Curve = val;

            if(!updating) {
                RefreshFilter();
                UpdateHistogram2();
            }
        }
    }
}
