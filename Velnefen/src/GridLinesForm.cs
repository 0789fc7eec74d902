/*
 * Runs the settings dialog for a grid-lines filter, tying two track bars, four check boxes, four
 * colour buttons and an opacity list by index to the filter's FilterInfo, with a preview that
 * redraws on change. Callers call Init, then set Filter and Image; the Filter setter loads every
 * control under the updating flag and refreshes the preview once. Each handler forwards its value,
 * its index and the flag to a Set*Parameter call. Colours come from a shared picker dialog or from
 * a screen pick mode built on four flags, mouse capture and GDI GetPixel, and One Color makes
 * SetColor write one colour to all four slots.
 */
using PopArtLibrary;
using AdobeColorPicker;
using RenleZa;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Velnefen {
    public class GridLinesForm : Form {
        /// <summary>
        /// Stays -1 until Init copies the shared language setting; every text lookup in the Filter
        /// setter uses it.
        /// </summary>
        private int language = -1;
        /// <summary>
        /// One picker dialog, created with black as its start colour, serves all four colour
        /// buttons through button_Click.
        /// </summary>
        private ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black,ToolTipForm.staticVariables);
        Cursor cursorColorPick;

        /// <summary>
        /// Pick-mode flags, one per colour slot. While any is set, the next mouse-down on the form
        /// samples a screen pixel into the matching button, and MouseDown then clears all four.
        /// </summary>
        bool pickColor1 = false;
        bool pickColor2 = false;
        bool pickColor3 = false;
        bool pickColor4 = false;

        /// <summary>
        /// Thin static wrappers over the Gdi32 calls used to read one screen pixel: open a display
        /// DC, read the pixel, delete the DC.
        /// </summary>
        public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }
        public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }
        public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }


        /// <summary>
        /// Set by the Filter setter. Every parameter handler writes through info, so they expect
        /// Filter to have been assigned first.
        /// </summary>
        private GridLines filter;
        private FilterInfo info;
        /// <summary>
        /// True while the Filter setter or SetColor's fan-out changes controls. Handlers pass it on
        /// to the Set*Parameter calls, and SetColor returns early while it is set.
        /// </summary>
        private bool updating;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private RenleZa.Preview preview;
        private RenleZa.MyTrackbar trackBar2;
        private RenleZa.MyTrackbar trackBar1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label lblColor2;
		private RenleZa.Controls.ButtonPick btnPick2;
		private System.Windows.Forms.Button button2;
		private RenleZa.Controls.ButtonPick btnPick1;
		private System.Windows.Forms.Label lblColor1;
		private RenleZa.Controls.ButtonPick btnPick3;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.Label lblColor3;
        private System.Windows.Forms.Label lblColor4;
        private System.Windows.Forms.Button button4;
        private RenleZa.Controls.ButtonPick btnPick4;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBox4;
        private RenleZa.Controls.ColorPick colorPick;
        private System.Windows.Forms.ComboBox cmbList1;
        private System.Windows.Forms.Label lblList1;
        private System.Windows.Forms.Panel panel2;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the controls, orders tab indexes, applies icon and window size, and fills the
		/// opacity list. The magnifier starts hidden and only appears during a screen pick.
		/// </summary>
		public GridLinesForm() {
			InitializeComponent();
            new RenleZa.SortTabIndex().Sort(this);

            // Necessary for this form
            colorPick.BringToFront();

            RenleZa.Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.GRID_LINES);
            RenleZa.Utility.SetWindowSize(this, false);

            // Fills the opacity list with 0..100, so SelectedIndex equals the displayed value.
            for (int i = 0; i <= 100; i++)
                cmbList1.Items.Add(i.ToString());

            cursorColorPick = Settings.CURSOR_COLORPICKER;
            colorPick.Visible = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GridLinesForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.cmbList1 = new System.Windows.Forms.ComboBox();
            this.trackBar2 = new RenleZa.MyTrackbar();
            this.button4 = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.lblList1 = new System.Windows.Forms.Label();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.trackBar1 = new RenleZa.MyTrackbar();
            this.btnPick1 = new RenleZa.Controls.ButtonPick();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.lblColor3 = new System.Windows.Forms.Label();
            this.lblColor1 = new System.Windows.Forms.Label();
            this.btnPick2 = new RenleZa.Controls.ButtonPick();
            this.lblColor4 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.btnPick4 = new RenleZa.Controls.ButtonPick();
            this.btnPick3 = new RenleZa.Controls.ButtonPick();
            this.button1 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.lblColor2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.colorPick = new RenleZa.Controls.ColorPick();
            this.preview = new RenleZa.Preview();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick3)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(701, 212);
            this.panel1.TabIndex = 1;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(355, 175);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 28);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(254, 175);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 28);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            this.groupBox1.Controls.Add(this.checkBox3);
            this.groupBox1.Controls.Add(this.cmbList1);
            this.groupBox1.Controls.Add(this.trackBar2);
            this.groupBox1.Controls.Add(this.button4);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.lblList1);
            this.groupBox1.Controls.Add(this.checkBox4);
            this.groupBox1.Controls.Add(this.trackBar1);
            this.groupBox1.Controls.Add(this.btnPick1);
            this.groupBox1.Controls.Add(this.checkBox2);
            this.groupBox1.Controls.Add(this.lblColor3);
            this.groupBox1.Controls.Add(this.lblColor1);
            this.groupBox1.Controls.Add(this.btnPick2);
            this.groupBox1.Controls.Add(this.lblColor4);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.btnPick4);
            this.groupBox1.Controls.Add(this.btnPick3);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.lblColor2);
            this.groupBox1.Location = new System.Drawing.Point(10, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(681, 161);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new System.Drawing.Point(14, 129);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(77, 21);
            this.checkBox3.TabIndex = 84;
            this.checkBox3.Text = "Vertical";
            this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            this.cmbList1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbList1.Location = new System.Drawing.Point(612, 20);
            this.cmbList1.Name = "cmbList1";
            this.cmbList1.Size = new System.Drawing.Size(58, 24);
            this.cmbList1.TabIndex = 86;
            this.cmbList1.SelectedIndexChanged += new System.EventHandler(this.cmbList1_SelectedIndexChanged);
            this.trackBar2.BackColor = System.Drawing.SystemColors.Control;
            this.trackBar2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBar2.GradientColor1 = System.Drawing.Color.Black;
            this.trackBar2.GradientColor2 = System.Drawing.Color.White;
            this.trackBar2.Location = new System.Drawing.Point(14, 51);
            this.trackBar2.Name = "trackBar2";
            this.trackBar2.Size = new System.Drawing.Size(476, 28);
            this.trackBar2.TabIndex = 10;
            this.trackBar2.ValueChanged += new System.EventHandler(this.trackBar2_ValueChanged);
            this.button4.BackColor = System.Drawing.Color.Black;
            this.button4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button4.Location = new System.Drawing.Point(340, 124);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(28, 28);
            this.button4.TabIndex = 81;
            this.button4.UseVisualStyleBackColor = true;
            this.button4.BackColorChanged += new System.EventHandler(this.button4_BackColorChanged);
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(514, 92);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(80, 21);
            this.checkBox1.TabIndex = 13;
            this.checkBox1.Text = "Contour";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            this.lblList1.Location = new System.Drawing.Point(504, 23);
            this.lblList1.Name = "lblList1";
            this.lblList1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblList1.Size = new System.Drawing.Size(104, 21);
            this.lblList1.TabIndex = 85;
            this.lblList1.Text = "Opacity";
            this.checkBox4.AutoSize = true;
            this.checkBox4.Location = new System.Drawing.Point(514, 129);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new System.Drawing.Size(94, 21);
            this.checkBox4.TabIndex = 14;
            this.checkBox4.Text = "One Color";
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            this.trackBar1.BackColor = System.Drawing.SystemColors.Control;
            this.trackBar1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBar1.GradientColor1 = System.Drawing.Color.Black;
            this.trackBar1.GradientColor2 = System.Drawing.Color.White;
            this.trackBar1.Location = new System.Drawing.Point(14, 18);
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(476, 28);
            this.trackBar1.TabIndex = 1;
            this.trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChanged);
            this.btnPick1.Location = new System.Drawing.Point(206, 88);
            this.btnPick1.Name = "btnPick1";
            this.btnPick1.Size = new System.Drawing.Size(28, 28);
            this.btnPick1.TabIndex = 68;
            this.btnPick1.Click += new System.EventHandler(this.btnPick1_Click);
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(14, 92);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(94, 21);
            this.checkBox2.TabIndex = 0;
            this.checkBox2.Text = "Horizontal";
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            this.lblColor3.AutoSize = true;
            this.lblColor3.Location = new System.Drawing.Point(240, 129);
            this.lblColor3.Name = "lblColor3";
            this.lblColor3.Size = new System.Drawing.Size(49, 17);
            this.lblColor3.TabIndex = 85;
            this.lblColor3.Text = "Color1";
            this.lblColor1.AutoSize = true;
            this.lblColor1.Location = new System.Drawing.Point(240, 92);
            this.lblColor1.Name = "lblColor1";
            this.lblColor1.Size = new System.Drawing.Size(49, 17);
            this.lblColor1.TabIndex = 70;
            this.lblColor1.Text = "Color1";
            this.btnPick2.Location = new System.Drawing.Point(374, 88);
            this.btnPick2.Name = "btnPick2";
            this.btnPick2.Size = new System.Drawing.Size(28, 28);
            this.btnPick2.TabIndex = 71;
            this.btnPick2.Click += new System.EventHandler(this.btnPick2_Click);
            this.lblColor4.AutoSize = true;
            this.lblColor4.Location = new System.Drawing.Point(408, 129);
            this.lblColor4.Name = "lblColor4";
            this.lblColor4.Size = new System.Drawing.Size(49, 17);
            this.lblColor4.TabIndex = 86;
            this.lblColor4.Text = "Color2";
            this.button2.BackColor = System.Drawing.Color.Black;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Location = new System.Drawing.Point(341, 88);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(28, 28);
            this.button2.TabIndex = 69;
            this.button2.UseVisualStyleBackColor = true;
            this.button2.BackColorChanged += new System.EventHandler(this.button2_BackColorChanged);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.btnPick4.Location = new System.Drawing.Point(376, 124);
            this.btnPick4.Name = "btnPick4";
            this.btnPick4.Size = new System.Drawing.Size(28, 28);
            this.btnPick4.TabIndex = 83;
            this.btnPick4.Click += new System.EventHandler(this.btnPick4_Click);
            this.btnPick3.Location = new System.Drawing.Point(208, 124);
            this.btnPick3.Name = "btnPick3";
            this.btnPick3.Size = new System.Drawing.Size(28, 28);
            this.btnPick3.TabIndex = 80;
            this.btnPick3.Click += new System.EventHandler(this.btnPick3_Click);
            this.button1.BackColor = System.Drawing.Color.Black;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Location = new System.Drawing.Point(173, 88);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(28, 28);
            this.button1.TabIndex = 66;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.BackColorChanged += new System.EventHandler(this.button1_BackColorChanged);
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button3.BackColor = System.Drawing.Color.Black;
            this.button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button3.Location = new System.Drawing.Point(172, 124);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(28, 28);
            this.button3.TabIndex = 78;
            this.button3.UseVisualStyleBackColor = true;
            this.button3.BackColorChanged += new System.EventHandler(this.button3_BackColorChanged);
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.lblColor2.AutoSize = true;
            this.lblColor2.Location = new System.Drawing.Point(408, 92);
            this.lblColor2.Name = "lblColor2";
            this.lblColor2.Size = new System.Drawing.Size(49, 17);
            this.lblColor2.TabIndex = 67;
            this.lblColor2.Text = "Color2";
            this.panel2.Controls.Add(this.panel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 356);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(692, 210);
            this.panel2.TabIndex = 19;
            this.colorPick.BackColor = System.Drawing.SystemColors.Control;
            this.colorPick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.colorPick.color = 0;
            this.colorPick.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colorPick.Location = new System.Drawing.Point(156, 144);
            this.colorPick.Name = "colorPick";
            this.colorPick.Size = new System.Drawing.Size(292, 82);
            this.colorPick.TabIndex = 0;
            this.preview.Cursor = System.Windows.Forms.Cursors.Default;
            this.preview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.preview.Filter = null;
            this.preview.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.preview.Image = null;
            this.preview.Location = new System.Drawing.Point(0, 0);
            this.preview.Name = "preview";
            this.preview.Size = new System.Drawing.Size(692, 356);
            this.preview.TabIndex = 2;
            this.preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.preview_RefreshControls);
            this.preview.Help += new System.EventHandler(this.preview_Help);
            this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(692, 566);
            this.Controls.Add(this.colorPick);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.panel2);
            this.Name = "GridLinesForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Grid Lines";
            this.Load += new System.EventHandler(this.GridLinesForm_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GridLinesForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GridLinesForm_MouseMove);
            this.Resize += new System.EventHandler(this.GridLinesForm_Resize);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick3)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		private void GridLinesForm_Resize(object sender, System.EventArgs e) {
			ResizeForm();
		}

		/// <summary>
		/// Must be called before Filter is assigned. Otherwise language stays -1 when the texts are
		/// looked up.
		/// </summary>
		public void Init() {
			language = ToolTipForm.staticVariables.language;
		}

		/// <summary>
		/// Write-only. The bitmap goes straight to the preview, which renders the filter over it.
		/// </summary>
		public Bitmap Image {
			set {
				this.preview.Image = value;
			}
		}

		/// <summary>
		/// The getter returns the preview's filter, which the setter assigns, so reading back gives
		/// the same GridLines instance.
		/// </summary>
		public IFilter Filter {
			get {
				return this.preview.Filter;
			}
			set {
				// The cast throws InvalidCastException if the value is not a GridLines.
				this.filter = (GridLines) value;
				this.info = this.filter.GetFilterInfo();
                // Suppresses the parameter-change handlers while the Init*Parameter calls fill the
                // controls. A single RefreshFilter runs at the end instead of one for each
                // control.
                updating = true;

                preview.Filter = this.filter;
				preview.OpacityVisible = false;
				// Opacity is edited through cmbList1 in this dialog, and the preview's own opacity
				// control is hidden just above.
				preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);
                cancelButton.Text = LP.Text(language, LanguageItem.Cancel);


				this.Text = this.filter.Name(language);				

                // The parameter indexes 1..4 must match the filter's own numbering for int, bool,
                // colour and list parameters.
                this.info.InitIntParameter(1, language, trackBar1);
				this.info.InitIntParameter(2, language, trackBar2);
				
				this.info.InitBoolParameter(1, language, checkBox1);
				this.info.InitBoolParameter(2, language, checkBox2);
				this.info.InitBoolParameter(3, language, checkBox3);
				this.info.InitBoolParameter(4, language, checkBox4);

                this.info.InitColorParameter(1, language, lblColor1, button1, this.btnPick1);
				this.info.InitColorParameter(2, language, lblColor2, button2, this.btnPick2);
				this.info.InitColorParameter(3, language, lblColor3, button3, this.btnPick3);
				this.info.InitColorParameter(4, language, lblColor4, button4, this.btnPick4);

                this.info.InitListParameter(1, language, lblList1, cmbList1);

                // Cleared before RefreshFilter so that handlers raised by later user edits reach
                // the filter normally.
                updating = false;
				this.preview.RefreshFilter();
			}
		}

		#region Form events

		/// <summary>
		/// Worked example: with panel2 at 692 px and panel1 at 701 px, (692-701)/2 truncates to -4,
		/// so the panel overhangs both edges by about the same amount. At 900 px it gives
		/// (900-701)/2 = 99.
		/// </summary>
		private void ResizeForm() {
			if (this.WindowState == System.Windows.Forms.FormWindowState.Minimized) return;
			// Centres the fixed-width control panel horizontally inside the docked bottom panel.
			// This is skipped while minimised, when the widths are not meaningful.
			panel1.Left = (panel2.Width - panel1.Width) / 2;
		}

		/// <summary>
		/// Centres the panel when the form loads, so the first layout matches what later resizes
		/// produce.
		/// </summary>
		private void GridLinesForm_Load(object sender, System.EventArgs e) {
			ResizeForm();
		}

		/// <summary>
		/// Repaints the whole form, including the control panel, when the preview raises
		/// RefreshForm.
		/// </summary>
		private void preview_RefreshForm(object sender, System.EventArgs e) {
			this.Refresh();
		}


		private void preview_Help(object sender, System.EventArgs e) {
            FormMain.ShowHelp(EffectType.GRID_LINES);
		}

		/// <summary>
		/// The two track bars map to int parameters 1 and 2, the same indexes used in the Filter
		/// setter.
		/// </summary>
		private void trackBar1_ValueChanged(object sender, System.EventArgs e) {
			this.info.SetIntParameter(this, this.preview, this.updating, 1, this.trackBar1.Value, true);
		}

		private void trackBar2_ValueChanged(object sender, System.EventArgs e) {
			this.info.SetIntParameter(this, this.preview, this.updating, 2, this.trackBar2.Value, true);
		}

		private void button1_Click(object sender, System.EventArgs e) {
			button_Click(button1);
		}

		private void button2_Click(object sender, System.EventArgs e) {
			button_Click(button2);
		}

		private void button3_Click(object sender, System.EventArgs e) {
			button_Click(button3);
		}

		private void button4_Click(object sender, System.EventArgs e) {
			button_Click(button4);
		}

		/// <summary>
		/// Shared by all four colour buttons. Any change it makes to the button's BackColor reaches
		/// the filter through that button's BackColorChanged handler and SetColor, not from here.
		/// </summary>
		private void button_Click(Button button) {
			Util.SetColor(updating, colorPickerForm, button);
		}

		#endregion

		#region Color

		private void GridLinesForm_MouseDown(object sender, MouseEventArgs e) {
            // Only acts while one of the pick flags is set. Capture, set when picking starts,
            // routes clicks anywhere on screen to this form.
            if (!this.pickColor1 && !this.pickColor2 && !this.pickColor3 && !this.pickColor4 ) return; // we are not in color pick mode
			if (e.Button == MouseButtons.Left) {
				try {
					// A new display DC is opened and deleted for each sample, so no handle is kept
					// between mouse events.
					IntPtr dc1 = CreateDC("Display", null, null, IntPtr.Zero);
					// Mouse coordinates are form-relative and, under capture, may lie outside the
					// client area or be negative. PointToScreen turns them into the screen
					// position that GetPixel needs.
					Point p = this.PointToScreen(new Point(e.X, e.Y));
					int pixel = GetPixel(dc1, p.X, p.Y);
					DeleteDC(dc1);
                    // GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the low byte
                    // and blue the third byte. For example, 0x00336699 gives R=0x99, G=0x66,
                    // B=0x33. Swapping the shifts would exchange red and blue.
                    Color color = Color.FromArgb(pixel & 0xff, (pixel & 0xff00) >> 8, (pixel & 0xff0000) >> 16);
                    // Only one flag is expected to be set. If more were set, the lowest numbered
                    // one wins.
                    if (pickColor1) this.button1.BackColor = color;
                    else if (pickColor2) this.button2.BackColor = color;
                    else if (pickColor3) this.button3.BackColor = color;
                    else if (pickColor4) this.button4.BackColor = color;
				}
                catch (Exception ex) {
                    // After an error, the flags, capture, cursor and magnifier are still reset
                    // below, because that code sits outside the try.
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
			}
            // Any mouse button ends pick mode. Only a left click copies the colour, so a right
            // click cancels.
            pickColor1 = pickColor2 = pickColor3 = pickColor4 = false;    // end of color pick mode
			this.Capture = false;   
			this.Cursor = Cursors.Default;
			colorPick.Visible = false;
		}

		/// <summary>
		/// While a pick is active, moves the magnifier next to the cursor and shows the pixel under
		/// it. Nothing is written to the colour buttons until MouseDown.
		/// </summary>
		private void GridLinesForm_MouseMove(object sender, MouseEventArgs e) {
            if (!this.pickColor1 && !this.pickColor2 && !this.pickColor3 && !this.pickColor4 ) return; // we are not in color pick mode
			try {
				// Runs on every mouse move while picking. An exception here shows a box for each
				// event until pick mode ends.
				IntPtr dc1 = CreateDC("Display", null, null, IntPtr.Zero);
				Point p = this.PointToScreen(new Point(e.X, e.Y));
				int pixel = GetPixel(dc1, p.X, p.Y);
				// Vertically the same test applies, but the fallback offset is 20 instead of 16.
				// In a 566 px tall client with an 82 px tall box, a cursor at y=500 gives 516 >
				// 484, so the box goes to y=500-82-20=398.
				DeleteDC(dc1);
				// Keeps the magnifier inside the client area by putting it 16 px to the right and
				// below the cursor. If it would cross the right or bottom edge, it goes to the
				// left or above instead. For example, in a 692 px wide client with a 292 px wide
				// colorPick, a cursor at x=500 gives 516 > 400, so the box goes to
				// x=500-292-16=192.
				colorPick.Location = new Point(e.X + 16 > this.ClientRectangle.Width - colorPick.Width ? e.X - colorPick.Width - 16 : e.X + 16, e.Y + 16 > this.ClientRectangle.Height - colorPick.Height ? e.Y - colorPick.Height - 20 : e.Y + 16);
                // The magnifier receives the raw COLORREF value from GetPixel, without the byte
                // swap that MouseDown applies.
                colorPick.color = pixel;
                colorPick.Visible = true;
			}
            catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
		}

		/// <summary>
		/// Starts pick mode for colour 1 only, leaving the other flags as they are, and swaps in
		/// the picker cursor. The other three Click handlers do the same for their own slot.
		/// </summary>
		private void btnPick1_Click(object sender, System.EventArgs e) {
            // A second click on the same pick button while it is already active does nothing.
            if (!this.pickColor1) {
                this.pickColor1 = true;
				this.Capture = true;
				this.Cursor = cursorColorPick;
			}
		}

		private void btnPick2_Click(object sender, System.EventArgs e) {
			if (!this.pickColor2) {
                this.pickColor2 = true;
				this.Capture = true;
				this.Cursor = cursorColorPick;
			}
		}

		private void btnPick3_Click(object sender, System.EventArgs e) {
			if (!this.pickColor3) {
                this.pickColor3 = true;
				this.Capture = true;
				this.Cursor = cursorColorPick;
			}
		}

		private void btnPick4_Click(object sender, System.EventArgs e) {
			if (!this.pickColor4) {
                this.pickColor4 = true;
				this.Capture = true;
				this.Cursor = cursorColorPick;
			}
		}

		/// <summary>
		/// Each button's BackColorChanged passes its slot number to SetColor, whether the colour
		/// came from the dialog, a screen pick or the one-colour fan-out.
		/// </summary>
		private void button1_BackColorChanged(object sender, System.EventArgs e) {
			SetColor(1, this.button1.BackColor);
		}

		private void button2_BackColorChanged(object sender, System.EventArgs e) {
			SetColor(2, this.button2.BackColor);
		}

		private void button3_BackColorChanged(object sender, System.EventArgs e) {
			SetColor(3, this.button3.BackColor);
		}

		private void button4_BackColorChanged(object sender, System.EventArgs e) {
			SetColor(4, this.button4.BackColor);
		}

		#endregion

		#region Checkboxes

		/// <summary>
		/// checkBox1 to checkBox3 map to bool parameters 1 to 3, the same indexes used in the
		/// Filter setter.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, System.EventArgs e) {
			this.info.SetBoolParameter(this, this.preview, this.updating, 1, this.checkBox1.Checked);
		}

		private void checkBox2_CheckedChanged(object sender, System.EventArgs e) {
			this.info.SetBoolParameter(this, this.preview, this.updating, 2, this.checkBox2.Checked);
		}

		private void checkBox3_CheckedChanged(object sender, System.EventArgs e) {
			this.info.SetBoolParameter(this, this.preview, this.updating, 3, this.checkBox3.Checked);
		}

		#endregion

		#region SetColor

		/// <summary>
		/// Worked example: colour 1 is red and colour 2 is blue. Checking the box sets bool 4, then
		/// SetColor(1, red) sees the box checked and turns all four buttons and parameters red.
		/// During the Filter setter updating is true, so this SetColor call returns at once.
		/// </summary>
		private void checkBox4_CheckedChanged(object sender, System.EventArgs e) {
			this.info.SetBoolParameter(this, this.preview, this.updating, 4, this.checkBox4.Checked);
			// Turning "one colour" on copies colour 1 to the other three at once. Turning it off
			// leaves all four at whatever they hold.
			if (this.checkBox4.Checked) SetColor(1,this.button1.BackColor);
		}

		/// <summary>
		/// The button argument only matters when One Color is off. With it on, the slot number is
		/// ignored and color goes to all four parameters.
		/// </summary>
		private void SetColor(int button, Color color) {
			// Returns during Filter initialisation and during the shared-colour fan-out below.
			// Either way the caller is responsible for pushing the colour into the filter.
			if (this.updating) return;
			if (this.checkBox4.Checked) {
				try {
					this.updating = true;
					// Setting all four BackColors raises each button's BackColorChanged, which
					// calls back into SetColor. The updating flag set just above makes those
					// nested calls return at once, so there is no recursion and no four-fold
					// parameter update.
					this.button1.BackColor = this.button2.BackColor = this.button3.BackColor = this.button4.BackColor = color;
				}
				catch (Exception ex) {
                    // Even after an error here, updating is cleared and all four parameters still
                    // receive the colour.
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
				// Reset before the four SetColorParameter calls, because they receive updating as
				// an argument and would otherwise treat the change as part of initialisation.
				this.updating = false;
				this.info.SetColorParameter(this, this.preview, this.updating, 1, color);
				this.info.SetColorParameter(this, this.preview, this.updating, 2, color);
				this.info.SetColorParameter(this, this.preview, this.updating, 3, color);
				this.info.SetColorParameter(this, this.preview, this.updating, 4, color);
			}
			else this.info.SetColorParameter(this, this.preview, this.updating, button, color);
		}

		#endregion

        /// <summary>
        /// Passes the selected index, not the item text, as list parameter 1.
        /// </summary>
        private void cmbList1_SelectedIndexChanged(object sender, EventArgs e) {
            this.info.SetListParameter(this, this.preview, this.updating, 1, this.cmbList1.SelectedIndex);
        }

        /// <summary>
        /// Relies on Filter having been assigned before. The getter then returns that GridLines,
        /// and the setter re-reads it, re-initialises the preview and refreshes once.
        /// </summary>
        private void preview_RefreshControls(object sender, RefreshControlsEventArgs e) {
            // Re-running the setter reloads every control from the filter's current values. This
            // is how the preview's controls refresh takes effect.
            Filter = Filter;
        }
	}
}
