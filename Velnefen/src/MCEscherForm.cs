/*
 * A dialog that edits a filter's parameters and shows the result in a preview. The parameters are
 * two integers, four booleans, four colors and one list, and the filter's point data is edited in
 * an MCEscherControl. Setting Filter loads the filter's info and fills each control from it while
 * `updating` is true. Each change handler then sends the new value back through that info object
 * together with the preview. Init reads the language that Filter uses for its texts, so calling
 * Init first matters; until then language is -1. The pick buttons put the form into a screen-pixel
 * color picking mode that MouseMove and MouseDown carry out.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using AdobeColorPicker;
using RenleZa;
using PopArtLibrary;

namespace Velnefen {
    /// <summary>
    /// The parameter numbers 1 to 4 passed to the info object match the numeric suffix of each
    /// control.
    /// </summary>
    public class MCEscherForm : Form {
        /// <summary>
        /// Stays -1 until Init copies the shared language setting.
        /// </summary>
        int language = -1;
        /// <summary>
        /// Both fields are set only in the Filter setter; handlers that run before it find them
        /// null.
        /// </summary>
        IFilter filter;
        FilterInfo info;

        /// <summary>
        /// Thin wrappers over GDI used by the mouse handlers to open a "Display" device context,
        /// read one screen pixel and release the context.
        /// </summary>
        public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }
        public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }
        public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }

        /// <summary>
        /// Loaded once in the constructor and shown while any pick flag is set.
        /// </summary>
        Cursor cursorColorPick;
        /// <summary>
        /// MouseDown tests these in order 1 to 4, so the lowest set flag decides which button
        /// receives the picked color.
        /// </summary>
        bool pickColor1, pickColor2, pickColor3, pickColor4;
        /// <summary>
        /// True only while the Filter setter runs. It is passed to every Set*Parameter call and
        /// makes mcEscherControl_ValueChanged return early.
        /// </summary>
        bool updating;
        /// <summary>
        /// One picker dialog shared by all four color buttons.
        /// </summary>
        ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private RenleZa.Preview preview;
        private RenleZa.MyTrackbar trackBar1;
        private RenleZa.MyTrackbar trackBar2;
        private RenleZa.Controls.ColorPick colorPick;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblColor4;
        private RenleZa.Controls.ButtonPick btnPick4;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Label lblColor3;
        private RenleZa.Controls.ButtonPick btnPick3;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label lblColor2;
        private RenleZa.Controls.ButtonPick btnPick2;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label lblColor1;
        private RenleZa.Controls.ButtonPick btnPick1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.ComboBox cmbList1;
        private System.Windows.Forms.Label lblList1;
        private System.Windows.Forms.CheckBox checkBox3;
        private PopArtLibrary.MCEscherControl mcEscherControl;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.Panel panel2;
        private RenleZa.Controls.ButtonRandomColors btnRandomColors;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Windows Form Designer generated code
        public MCEscherForm() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Reorders the tab indexes of the form's controls after the designer has placed them.
            SortTabIndex sort = new SortTabIndex();
            sort.Sort(this);

            // The pixel popup is brought to the front so it draws over the preview and the right
            // panel when shown during picking.
            colorPick.BringToFront();


            Utility.SetWindowSize(this, true);
            preview.DockFavorites = DockStyle.Left;
            Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.PSYCHEDELIC_TRIANGLES);

            cursorColorPick = Settings.CURSOR_COLORPICKER;

            colorPick.Visible = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.btnNew = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.cmbList1 = new System.Windows.Forms.ComboBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.lblList1 = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.lblColor3 = new System.Windows.Forms.Label();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.lblColor4 = new System.Windows.Forms.Label();
            this.button4 = new System.Windows.Forms.Button();
            this.lblColor2 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.lblColor1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnRandomColors = new RenleZa.Controls.ButtonRandomColors();
            this.panel2 = new System.Windows.Forms.Panel();
            this.mcEscherControl = new PopArtLibrary.MCEscherControl();
            this.btnPick3 = new RenleZa.Controls.ButtonPick();
            this.btnPick1 = new RenleZa.Controls.ButtonPick();
            this.trackBar1 = new RenleZa.MyTrackbar();
            this.btnPick4 = new RenleZa.Controls.ButtonPick();
            this.trackBar2 = new RenleZa.MyTrackbar();
            this.btnPick2 = new RenleZa.Controls.ButtonPick();
            this.colorPick = new RenleZa.Controls.ColorPick();
            this.preview = new RenleZa.Preview();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRandomColors)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick2)).BeginInit();
            this.SuspendLayout();
            // 
            // btnNew
            // 
            this.btnNew.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnNew.Location = new System.Drawing.Point(115, 9);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(106, 27);
            this.btnNew.TabIndex = 119;
            this.btnNew.Text = "New";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(336, 9);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(106, 27);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            // 
            // btnReset
            // 
            this.btnReset.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnReset.Location = new System.Drawing.Point(5, 9);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(105, 27);
            this.btnReset.TabIndex = 116;
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // checkBox4
            // 
            this.checkBox4.Location = new System.Drawing.Point(236, 616);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new System.Drawing.Size(211, 23);
            this.checkBox4.TabIndex = 118;
            this.checkBox4.Text = "checkBox4";
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            // 
            // cmbList1
            // 
            this.cmbList1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbList1.Location = new System.Drawing.Point(80, 476);
            this.cmbList1.Name = "cmbList1";
            this.cmbList1.Size = new System.Drawing.Size(365, 28);
            this.cmbList1.TabIndex = 76;
            this.cmbList1.SelectedIndexChanged += new System.EventHandler(this.cmbList1_SelectedIndexChanged);
            // 
            // checkBox3
            // 
            this.checkBox3.Location = new System.Drawing.Point(12, 616);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(212, 23);
            this.checkBox3.TabIndex = 97;
            this.checkBox3.Text = "checkBox3";
            this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            // 
            // lblList1
            // 
            this.lblList1.AutoSize = true;
            this.lblList1.Location = new System.Drawing.Point(14, 480);
            this.lblList1.Name = "lblList1";
            this.lblList1.Size = new System.Drawing.Size(56, 20);
            this.lblList1.TabIndex = 75;
            this.lblList1.Text = "lblList1";
            // 
            // button3
            // 
            this.button3.BackColor = System.Drawing.Color.White;
            this.button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button3.Location = new System.Drawing.Point(308, 512);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(28, 28);
            this.button3.TabIndex = 85;
            this.button3.UseVisualStyleBackColor = true;
            this.button3.BackColorChanged += new System.EventHandler(this.button3_BackColorChanged);
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // lblColor3
            // 
            this.lblColor3.AutoSize = true;
            this.lblColor3.Location = new System.Drawing.Point(374, 517);
            this.lblColor3.Name = "lblColor3";
            this.lblColor3.Size = new System.Drawing.Size(53, 20);
            this.lblColor3.TabIndex = 86;
            this.lblColor3.Text = "Color3";
            // 
            // checkBox2
            // 
            this.checkBox2.Location = new System.Drawing.Point(236, 588);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(211, 23);
            this.checkBox2.TabIndex = 95;
            this.checkBox2.Text = "checkBox2";
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(12, 588);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(212, 23);
            this.checkBox1.TabIndex = 94;
            this.checkBox1.Text = "checkBox1";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // lblColor4
            // 
            this.lblColor4.AutoSize = true;
            this.lblColor4.Location = new System.Drawing.Point(82, 554);
            this.lblColor4.Name = "lblColor4";
            this.lblColor4.Size = new System.Drawing.Size(53, 20);
            this.lblColor4.TabIndex = 89;
            this.lblColor4.Text = "Color4";
            // 
            // button4
            // 
            this.button4.BackColor = System.Drawing.Color.White;
            this.button4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button4.Location = new System.Drawing.Point(12, 548);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(28, 28);
            this.button4.TabIndex = 88;
            this.button4.UseVisualStyleBackColor = true;
            this.button4.BackColorChanged += new System.EventHandler(this.button4_BackColorChanged);
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // lblColor2
            // 
            this.lblColor2.AutoSize = true;
            this.lblColor2.Location = new System.Drawing.Point(230, 517);
            this.lblColor2.Name = "lblColor2";
            this.lblColor2.Size = new System.Drawing.Size(53, 20);
            this.lblColor2.TabIndex = 83;
            this.lblColor2.Text = "Color2";
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.White;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Location = new System.Drawing.Point(163, 512);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(28, 28);
            this.button2.TabIndex = 82;
            this.button2.UseVisualStyleBackColor = true;
            this.button2.BackColorChanged += new System.EventHandler(this.button2_BackColorChanged);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // lblColor1
            // 
            this.lblColor1.AutoSize = true;
            this.lblColor1.Location = new System.Drawing.Point(82, 517);
            this.lblColor1.Name = "lblColor1";
            this.lblColor1.Size = new System.Drawing.Size(53, 20);
            this.lblColor1.TabIndex = 70;
            this.lblColor1.Text = "Color1";
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.White;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Location = new System.Drawing.Point(12, 512);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(28, 28);
            this.button1.TabIndex = 69;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.BackColorChanged += new System.EventHandler(this.button1_BackColorChanged);
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(226, 9);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(105, 27);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnRandomColors);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.mcEscherControl);
            this.panel1.Controls.Add(this.checkBox4);
            this.panel1.Controls.Add(this.cmbList1);
            this.panel1.Controls.Add(this.checkBox3);
            this.panel1.Controls.Add(this.lblList1);
            this.panel1.Controls.Add(this.button3);
            this.panel1.Controls.Add(this.btnPick3);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.lblColor3);
            this.panel1.Controls.Add(this.btnPick1);
            this.panel1.Controls.Add(this.checkBox2);
            this.panel1.Controls.Add(this.checkBox1);
            this.panel1.Controls.Add(this.lblColor4);
            this.panel1.Controls.Add(this.trackBar1);
            this.panel1.Controls.Add(this.btnPick4);
            this.panel1.Controls.Add(this.trackBar2);
            this.panel1.Controls.Add(this.button4);
            this.panel1.Controls.Add(this.lblColor1);
            this.panel1.Controls.Add(this.lblColor2);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.btnPick2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(632, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(456, 698);
            this.panel1.TabIndex = 8;
            // 
            // btnRandomColors
            // 
            this.btnRandomColors.Location = new System.Drawing.Point(164, 548);
            this.btnRandomColors.Name = "btnRandomColors";
            this.btnRandomColors.Size = new System.Drawing.Size(28, 28);
            this.btnRandomColors.TabIndex = 0;
            this.btnRandomColors.Click += new System.EventHandler(this.btnRandomColors_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnReset);
            this.panel2.Controls.Add(this.btnNew);
            this.panel2.Controls.Add(this.cancelButton);
            this.panel2.Controls.Add(this.okButton);
            this.panel2.Location = new System.Drawing.Point(5, 646);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(446, 46);
            this.panel2.TabIndex = 120;
            // 
            // mcEscherControl
            // 
            this.mcEscherControl.BackColor = System.Drawing.Color.White;
            this.mcEscherControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mcEscherControl.Location = new System.Drawing.Point(20, 12);
            this.mcEscherControl.Name = "mcEscherControl";
            this.mcEscherControl.Size = new System.Drawing.Size(416, 416);
            this.mcEscherControl.TabIndex = 98;
            this.mcEscherControl.ValueChanged += new System.EventHandler(this.mcEscherControl_ValueChanged);
            // 
            // btnPick3
            // 
            this.btnPick3.Location = new System.Drawing.Point(340, 512);
            this.btnPick3.Margin = new System.Windows.Forms.Padding(4);
            this.btnPick3.Name = "btnPick3";
            this.btnPick3.Size = new System.Drawing.Size(28, 28);
            this.btnPick3.TabIndex = 87;
            this.btnPick3.Click += new System.EventHandler(this.btnPick3_Click);
            // 
            // btnPick1
            // 
            this.btnPick1.Location = new System.Drawing.Point(44, 512);
            this.btnPick1.Margin = new System.Windows.Forms.Padding(4);
            this.btnPick1.Name = "btnPick1";
            this.btnPick1.Size = new System.Drawing.Size(28, 28);
            this.btnPick1.TabIndex = 71;
            this.btnPick1.Click += new System.EventHandler(this.btnPick1_Click);
            // 
            // trackBar1
            // 
            this.trackBar1.BackColor = System.Drawing.SystemColors.Control;
            this.trackBar1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBar1.GradientColor1 = System.Drawing.Color.Black;
            this.trackBar1.GradientColor2 = System.Drawing.Color.White;
            this.trackBar1.Location = new System.Drawing.Point(14, 438);
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(428, 28);
            this.trackBar1.TabIndex = 1;
            this.trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChanged);
            this.trackBar1.SliderMouseUp += new System.EventHandler(this.trackBar1_SliderMouseUp);
            // 
            // btnPick4
            // 
            this.btnPick4.Location = new System.Drawing.Point(44, 548);
            this.btnPick4.Margin = new System.Windows.Forms.Padding(4);
            this.btnPick4.Name = "btnPick4";
            this.btnPick4.Size = new System.Drawing.Size(28, 28);
            this.btnPick4.TabIndex = 90;
            this.btnPick4.Click += new System.EventHandler(this.btnPick4_Click);
            // 
            // trackBar2
            // 
            this.trackBar2.BackColor = System.Drawing.SystemColors.Control;
            this.trackBar2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBar2.GradientColor1 = System.Drawing.Color.Black;
            this.trackBar2.GradientColor2 = System.Drawing.Color.White;
            this.trackBar2.Location = new System.Drawing.Point(14, 475);
            this.trackBar2.Name = "trackBar2";
            this.trackBar2.Size = new System.Drawing.Size(428, 28);
            this.trackBar2.TabIndex = 10;
            this.trackBar2.ValueChanged += new System.EventHandler(this.trackBar2_ValueChanged);
            this.trackBar2.SliderMouseUp += new System.EventHandler(this.trackBar2_SliderMouseUp);
            // 
            // btnPick2
            // 
            this.btnPick2.Location = new System.Drawing.Point(196, 512);
            this.btnPick2.Margin = new System.Windows.Forms.Padding(4);
            this.btnPick2.Name = "btnPick2";
            this.btnPick2.Size = new System.Drawing.Size(28, 28);
            this.btnPick2.TabIndex = 84;
            this.btnPick2.Click += new System.EventHandler(this.btnPick2_Click);
            // 
            // colorPick
            // 
            this.colorPick.BackColor = System.Drawing.SystemColors.Control;
            this.colorPick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.colorPick.color = 0;
            this.colorPick.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colorPick.Location = new System.Drawing.Point(120, 300);
            this.colorPick.Name = "colorPick";
            this.colorPick.Size = new System.Drawing.Size(292, 82);
            this.colorPick.TabIndex = 6;
            this.colorPick.Visible = false;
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
            this.preview.Size = new System.Drawing.Size(632, 698);
            this.preview.TabIndex = 2;
            this.preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.preview_RefreshControls);
            this.preview.Help += new System.EventHandler(this.preview_Help);
            this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
            // 
            // MCEscherForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            this.ClientSize = new System.Drawing.Size(1088, 698);
            this.Controls.Add(this.colorPick);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "MCEscherForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "M.C. Escher";
            this.Load += new System.EventHandler(this.MCEscherForm_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MCEscherForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MCEscherForm_MouseMove);
            this.Resize += new System.EventHandler(this.MCEscherForm_Resize);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRandomColors)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnPick3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick2)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void MCEscherForm_Resize(object sender, EventArgs e) {
            ResizeForm();
        }
        #endregion
        /// <summary>
        /// Copies the shared language and uses it to translate the New and Reset captions by text
        /// id.
        /// </summary>
        public void Init() {
            language = ToolTipForm.staticVariables.language;
            this.btnNew.Text = LP.Text(language, 423);
            this.btnReset.Text = LP.Text(language, 512);
        }

        #region Properties
        /// <summary>
        /// Write-only: the image goes straight to the preview.
        /// </summary>
        public Bitmap Image {
            set { preview.Image = value; }
        }
        /// <summary>
        /// The getter returns the preview's filter, so `Filter = Filter` re-runs the whole setter
        /// on the current filter and reloads every control from it.
        /// </summary>
        public IFilter Filter {
            get { return preview.Filter; }
            set {
                filter = value;
                // A null value throws here, before any control is touched.
                info = filter.GetFilterInfo();
                updating = true;
                preview.Filter = filter;
                // Runs on every set, including each `Filter = Filter` refresh.
                preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);

                cancelButton.Text = LP.Text(language, 174); //"Cancel";
                this.Text = filter.Name(language);

                info.InitIntParameter(1, language, trackBar1);
                info.InitIntParameter(2, language, trackBar2);

                info.InitBoolParameter(1, language, checkBox1);
                info.InitBoolParameter(2, language, checkBox2);
                info.InitBoolParameter(3, language, checkBox3);
                info.InitBoolParameter(4, language, checkBox4);

                info.InitColorParameter(1, language, lblColor1, button1, btnPick1);
                info.InitColorParameter(2, language, lblColor2, button2, btnPick2);
                info.InitColorParameter(3, language, lblColor3, button3, btnPick3);
                info.InitColorParameter(4, language, lblColor4, button4, btnPick4);

                info.InitListParameter(1, language, lblList1, cmbList1);

                // The cast throws InvalidCastException unless the filter is an MCEscher, so this
                // form only works with that filter type.
                mcEscherControl.mcEscher = (MCEscher)filter;
                updating = false;
            }
        }
        #endregion

        /// <summary>
        /// Skipped when minimized. Centers the button row in the right panel and pins it to the
        /// bottom. With the designer sizes, Left = (456 - 446) / 2 = 5 and Top = 698 - 46 = 652.
        /// </summary>
        private void ResizeForm() {
            if(WindowState == FormWindowState.Minimized) return;
            
            panel2.Left = (panel1.Width - panel2.Width) / 2;
            panel2.Top = panel1.Bottom - panel2.Height;
        }
        /// <summary>
        /// Applies the same layout once when the form is first shown.
        /// </summary>
        private void MCEscherForm_Load(object sender, System.EventArgs e) {
            ResizeForm();
        }

        private void preview_RefreshForm(object sender, EventArgs e) {
            this.Refresh();
        }

        private void checkBox1_CheckedChanged(object sender, System.EventArgs e) {
            info.SetBoolParameter(this, preview, updating, 1, checkBox1.Checked);
        }
        private void checkBox2_CheckedChanged(object sender, System.EventArgs e) {
            info.SetBoolParameter(this, preview, updating, 2, checkBox2.Checked);
        }
        private void checkBox3_CheckedChanged(object sender, System.EventArgs e) {
            info.SetBoolParameter(this, preview, updating, 3, checkBox3.Checked);
        }
        /// <summary>
        /// Besides storing the value, redraws the point editor so it reflects the new setting.
        /// </summary>
        private void checkBox4_CheckedChanged(object sender, System.EventArgs e) {
            info.SetBoolParameter(this, preview, updating, 4, checkBox4.Checked);
            mcEscherControl.Invalidate();
        }

        /// <summary>
        /// The ValueChanged and SliderMouseUp handlers differ only in the last argument: true while
        /// the value changes, false when the slider is released.
        /// </summary>
        private void trackBar1_ValueChanged(object sender, EventArgs e) {
            info.SetIntParameter(this, preview, updating, 1, trackBar1.Value, true);
        }
        private void trackBar1_SliderMouseUp(object sender, System.EventArgs e) {
            info.SetIntParameter(this, preview, updating, 1, trackBar1.Value, false);
        }
        private void trackBar2_ValueChanged(object sender, EventArgs e) {
            info.SetIntParameter(this, preview, updating, 2, trackBar2.Value, true);
        }
        private void trackBar2_SliderMouseUp(object sender, System.EventArgs e) {
            info.SetIntParameter(this, preview, updating, 2, trackBar2.Value, false);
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
        /// Whatever color ends up on the button reaches the filter through that button's
        /// BackColorChanged handler, as do colors picked from the screen.
        /// </summary>
        private void button_Click(Button button) {
            Util.SetColor(updating, colorPickerForm, button);
        }

        /// <summary>
        /// A repeated click is ignored while picking is already active. Capturing the mouse sends
        /// later mouse events to the form itself, so MouseMove and MouseDown see them even over
        /// child controls.
        /// </summary>
        private void btnPick1_Click(object sender, System.EventArgs e) {
            if(!pickColor1) {
                pickColor1 = true;
                this.Capture = true;
                this.Cursor = cursorColorPick;
            }
        }
        private void btnPick2_Click(object sender, System.EventArgs e) {
            if(!pickColor2) {
                pickColor2 = true;
                this.Capture = true;
                this.Cursor = cursorColorPick;
            }
        }
        private void btnPick3_Click(object sender, System.EventArgs e) {
            if(!pickColor3) {
                pickColor3 = true;
                this.Capture = true;
                this.Cursor = cursorColorPick;
            }
        }
        private void btnPick4_Click(object sender, System.EventArgs e) {
            if(!pickColor4) {
                pickColor4 = true;
                this.Capture = true;
                this.Cursor = cursorColorPick;
            }
        }

        /// <summary>
        /// Each color change, whether from the dialog, a pick or code, is stored through the info
        /// object with the current updating flag.
        /// </summary>
        private void button1_BackColorChanged(object sender, System.EventArgs e) {
            info.SetColorParameter(this, preview, updating, 1, button1.BackColor);
        }
        private void button2_BackColorChanged(object sender, System.EventArgs e) {
            info.SetColorParameter(this, preview, updating, 2, button2.BackColor);
        }
        private void button3_BackColorChanged(object sender, System.EventArgs e) {
            info.SetColorParameter(this, preview, updating, 3, button3.BackColor);
        }
        private void button4_BackColorChanged(object sender, System.EventArgs e) {
            info.SetColorParameter(this, preview, updating, 4, button4.BackColor);
        }

        /// <summary>
        /// Like checkBox4, the list choice also redraws the point editor.
        /// </summary>
        private void cmbList1_SelectedIndexChanged(object sender, System.EventArgs e) {
            info.SetListParameter(this, preview, updating, 1, cmbList1.SelectedIndex);

            mcEscherControl.Invalidate();
        }

        /// <summary>
        /// Does nothing unless a pick is active. Any button ends the pick, but only a left click
        /// reads a color, so a right click cancels without changing anything.
        /// </summary>
        private void MCEscherForm_MouseDown(object sender, MouseEventArgs e) {
            if(!pickColor1 && !pickColor2 && !pickColor3 && !pickColor4) return;

            if(e.Button == System.Windows.Forms.MouseButtons.Left) {
                try {
                    IntPtr MyhDC;
                    MyhDC = CreateDC("Display", null, null, IntPtr.Zero);
                    // GetPixel works in screen coordinates, so the client point is converted
                    // first.
                    System.Drawing.Point a = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                    int v = GetPixel(MyhDC, a.X, a.Y);
                    DeleteDC(MyhDC);
                    // GetPixel returns a COLORREF with red in the low byte. For v = 0x336699 this
                    // gives R = 0x99, G = 0x66, B = 0x33.
                    Color c = Color.FromArgb(v & 255, (v & 65280) >> 8, (v & 16711680) >> 16);
                    if(pickColor1) button1.BackColor = c;
                    else if(pickColor2) button2.BackColor = c;
                    else if(pickColor3) button3.BackColor = c;
                    else if(pickColor4) button4.BackColor = c;
                } catch(Exception ex) {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
            }
            // Clears every flag, releases capture and restores the cursor, so the form leaves pick
            // mode even after an error.
            pickColor1 = pickColor2 = pickColor3 = pickColor4 = false;

            this.Capture = false;
            this.Cursor = Cursors.Default;

            colorPick.Visible = false;
        }
        /// <summary>
        /// Only runs during a pick. Reads the pixel under the cursor and shows it in the floating
        /// popup.
        /// </summary>
        private void MCEscherForm_MouseMove(object sender, MouseEventArgs e) {
            if(!pickColor1 && !pickColor2 && !pickColor3 && !pickColor4) return;

            try {
                IntPtr MyhDC;
                MyhDC = CreateDC("Display", null, null, IntPtr.Zero);
                System.Drawing.Point a = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                int v = GetPixel(MyhDC, a.X, a.Y);
                DeleteDC(MyhDC);

                // The popup sits 16 pixels right of and below the cursor, and flips to the other
                // side when it would leave the client area. With width 1088 and popup width 292,
                // e.X = 900 gives 916 > 796, so X = 900 - 292 - 16 = 592. The vertical flip uses a
                // 20-pixel gap.
                colorPick.Location = new System.Drawing.Point(e.X + 16 > this.ClientRectangle.Width - colorPick.Width ? e.X - colorPick.Width - 16 : e.X + 16,
                    e.Y + 16 > this.ClientRectangle.Height - colorPick.Height ? e.Y - colorPick.Height - 20 : e.Y + 16);
                // The raw COLORREF value is passed to the popup unchanged.
                colorPick.color = v;
                colorPick.Visible = true;
            } catch(Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void preview_Help(object sender, EventArgs e) {
            FormMain.ShowHelp(filter.GetEffectType());
        }

        /// <summary>
        /// Reloads all controls from the current filter by re-running the Filter setter.
        /// </summary>
        private void preview_RefreshControls(object sender, RefreshControlsEventArgs e) {
            Filter = Filter;
        }

        /// <summary>
        /// Ignored while the setter is filling controls. Otherwise the preview re-applies the
        /// filter under a wait cursor, and the cursor is restored even after an error.
        /// </summary>
        private void mcEscherControl_ValueChanged(object sender, EventArgs e) {
            if(updating) return;

            this.Cursor = Cursors.WaitCursor;
            try {
                preview.RefreshFilter();
            } catch(Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Clears the filter's points, re-renders the preview, then re-runs the setter so the
        /// controls match the changed filter.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            try {
                ((MCEscher)filter).ClearPoints();
                preview.RefreshFilter();
                Filter = Filter;
            } catch(Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Same sequence as New, but the points are reset with ResetPoints(false) instead of being
        /// cleared.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            try {
                ((MCEscher)filter).ResetPoints(false);
                preview.RefreshFilter();
                Filter = Filter;
            } catch(Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Same sequence again after the filter randomizes its colors; the setter re-initializes
        /// the color controls from the filter's info.
        /// </summary>
        private void btnRandomColors_Click(object sender, EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            try {
                ((MCEscher)filter).RandomColors();
                preview.RefreshFilter();
                Filter = Filter;
            } catch(Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }
    }
}
