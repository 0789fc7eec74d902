/*
 * Edits one ClipArtPen in a dialog that shows a live preview, writing every control change
 * straight into the pen object and redrawing. A caller runs Init first, because the Filter setter
 * and the track labels use the language that Init reads, which is -1 before then. Then the caller
 * sets Image and Filter. The Filter setter loads the pen into the controls while the shared
 * updating flag is raised, and each control handler then skips its work. Outside that, each
 * handler copies one value into the pen and calls RefreshFilter, which redraws the preview and
 * repaints the owner-drawn shape list from a separate Shape. The pick buttons, mouse capture and
 * GetPixel let a colour be read from anywhere on the screen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using AdobeColorPicker;
using ColorSpace;
using RenleZa;
using RenleZa.Controls;
using PopArtLibrary;

namespace Velnefen
{
	/// <summary>
	/// The form keeps no copy of the pen's earlier values, so nothing here restores them when
	/// Cancel closes the dialog.
	/// </summary>
	public class ClipArtPenForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// This is the cursor shown while a screen colour pick is active. The constructor loads it
		/// from the settings.
		/// </summary>
		Cursor cursorColorPick;
		/// <summary>
		/// There are four pick flags, one per colour target: the main colour (button1), the border,
		/// the shadow and the gap. MouseDown clears all four together.
		/// </summary>
		bool pickColor1 = false;
		bool pickColor2 = false;
		bool pickColor3 = false;
		bool pickColor4 = false;
		/// <summary>
		/// The value stays -1 until Init copies the language from the shared static variables.
		/// </summary>
		int language = -1;
		ClipArtPen clipartPen = null;
		/// <summary>
		/// A single picker dialog is shared by all four colour buttons through button_Click.
		/// </summary>
		ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);
		/// <summary>
		/// This separate Shape is used only to paint the cmbMethod items, so changing it never
		/// touches the pen being edited.
		/// </summary>
		Shape shape = null;
		/// <summary>
		/// While this is true, every value handler returns at once. It is raised whenever the
		/// form's own code writes into controls, so those writes are not echoed back into the pen.
		/// </summary>
		bool updating = false;
		/// <summary>
		/// The dialog is created on the first Line Style click and reused after that.
		/// </summary>
		LineStyleForm lineStyleForm;
		private Panel panel1;
		private Button cancelButton;
		private Button okButton;
		private Preview preview;
		private Button button1;
		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.ComboBox cmbMethod;
		private ButtonPick btnPick1;
		private System.Windows.Forms.CheckBox chkAntialias;
		private System.Windows.Forms.Label lblTransparent;
		private System.Windows.Forms.ComboBox cmbOpacity;
		private MyTrackbar trackAngle;
		private MyTrackbar trackSpacing;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox chkRandomSpacing;
		private System.Windows.Forms.CheckBox chkRandomAngle;
		private System.Windows.Forms.CheckBox chkRandomColor;
		private MyTrackbar trackWidth;
		private MyTrackbar trackHeight;
		private CheckBox chkRandomSize;
		private CheckBox chkSymmetric;
		private MyTrackbar trackBorderWidth;
		private CheckBox chkRandomBorderColor;
		private ButtonPick btnPick2;
		private CheckBox chkFill;
		private CheckBox chkCurve;
		private TabPage tabPageOutline;
		private TabPage tabPageShadow;
		private CheckBox chkShadow;
		private Label lblShadowOpacity;
		private ComboBox cmbShadowOpacity;
		private Label lblOutlineColor;
		private MyTrackbar trackShadowX;
		private MyTrackbar trackShadowY;
		private Button btnBorderColor;
		private Button btnShadowColor;
		private ButtonPick btnPick3;
		private TabControl tabControlEffects;
		private PictureBox pictureBox1;
		private RenleZa.Controls.ColorPick colorPick;
		private CheckBox chkClipArt;
		private CheckBox chkRandomShape;
		private TabPage tabPageGeneral;
		private Panel panel2;
		private Label lblLineStyle;
		private ButtonLineStyle btnLineStyle;
		private Button btnGapColor;
		private ButtonPick btnPick4;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// These are thin wrappers over Gdi32 for the colour pick handlers. Every DC returned by
		/// CreateDC is passed to DeleteDC straight after one GetPixel read.
		/// </summary>
		public static IntPtr CreateDC(
			string strDriver,
			/* 'driver name (usually "DISPLAY" */
			string strDevice,
			/* 'device name */
			string strOutput,
			/* 'not used; should be NULL */
			IntPtr pData
			/* 'optional printer data - (use DeviceMode, as defined in the Win32API documentation */
		) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }
		public static bool DeleteDC(
			IntPtr hdc
		) { return Gdi32.DeleteDC(hdc); }
		public static int GetPixel(
			IntPtr hdc,
			int x,
			int y
		) { return Gdi32.GetPixel(hdc, x, y); }
		/// <summary>
		/// The track ranges set after InitializeComponent replace the designer's minimums. For
		/// example, the shadow offsets span -200 to 200 and the angle starts at 0, although the
		/// designer set 1 for each.
		/// </summary>
		public ClipArtPenForm()
		{
			InitializeComponent();

			// The floating colour sample is brought to the front so it stays above the preview and
			// the bottom panel that it moves over.
			new SortTabIndex().Sort(this);
			this.colorPick.BringToFront();

			Utility.SetWindowSize(this, false);
			Utility.InitTabControl(tabControlEffects);
			this.cursorColorPick = RenleZa.Settings.CURSOR_COLORPICKER;

			// The sample is shown only by MouseMove during a pick.
			this.colorPick.Visible = false;

			trackWidth.Minimum = 1;
			trackWidth.Maximum = 500;
			trackHeight.Minimum = 1;
			trackHeight.Maximum = 500;
			trackBorderWidth.Minimum = 0;
			trackBorderWidth.Maximum = 100;
			trackAngle.Minimum = 0;
			trackAngle.Maximum = 360;
			trackSpacing.Minimum = 0;
			trackSpacing.Maximum = 100;
			trackShadowX.Minimum = -200;
			trackShadowX.Maximum = 200;
			trackShadowY.Minimum = -200;
			trackShadowY.Maximum = 200;

			// Both lists hold the items "0" to "100", 101 in all, so a SelectedIndex is the
			// opacity percentage itself. The Filter setter and the opacity handlers depend on
			// that.
			for(int i=0; i<101; i++)
			{
				cmbOpacity.Items.Add(i.ToString());
				cmbShadowOpacity.Items.Add(i.ToString());
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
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
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.chkRandomShape = new System.Windows.Forms.CheckBox();
			this.chkClipArt = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.chkSymmetric = new System.Windows.Forms.CheckBox();
			this.chkRandomSize = new System.Windows.Forms.CheckBox();
			this.trackWidth = new RenleZa.MyTrackbar();
			this.trackHeight = new RenleZa.MyTrackbar();
			this.chkRandomAngle = new System.Windows.Forms.CheckBox();
			this.trackAngle = new RenleZa.MyTrackbar();
			this.tabControlEffects = new System.Windows.Forms.TabControl();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
			this.lblColor = new System.Windows.Forms.Label();
			this.lblTransparent = new System.Windows.Forms.Label();
			this.cmbOpacity = new System.Windows.Forms.ComboBox();
			this.chkAntialias = new System.Windows.Forms.CheckBox();
			this.chkCurve = new System.Windows.Forms.CheckBox();
			this.button1 = new System.Windows.Forms.Button();
			this.chkRandomColor = new System.Windows.Forms.CheckBox();
			this.btnPick1 = new RenleZa.Controls.ButtonPick();
			this.tabPageOutline = new System.Windows.Forms.TabPage();
			this.btnGapColor = new System.Windows.Forms.Button();
			this.btnPick4 = new RenleZa.Controls.ButtonPick();
			this.lblLineStyle = new System.Windows.Forms.Label();
			this.btnLineStyle = new RenleZa.Controls.ButtonLineStyle();
			this.lblOutlineColor = new System.Windows.Forms.Label();
			this.chkFill = new System.Windows.Forms.CheckBox();
			this.btnBorderColor = new System.Windows.Forms.Button();
			this.btnPick2 = new RenleZa.Controls.ButtonPick();
			this.chkRandomBorderColor = new System.Windows.Forms.CheckBox();
			this.trackBorderWidth = new RenleZa.MyTrackbar();
			this.tabPageShadow = new System.Windows.Forms.TabPage();
			this.btnShadowColor = new System.Windows.Forms.Button();
			this.btnPick3 = new RenleZa.Controls.ButtonPick();
			this.chkShadow = new System.Windows.Forms.CheckBox();
			this.lblShadowOpacity = new System.Windows.Forms.Label();
			this.cmbShadowOpacity = new System.Windows.Forms.ComboBox();
			this.trackShadowX = new RenleZa.MyTrackbar();
			this.trackShadowY = new RenleZa.MyTrackbar();
			this.cmbMethod = new System.Windows.Forms.ComboBox();
			this.chkRandomSpacing = new System.Windows.Forms.CheckBox();
			this.trackSpacing = new RenleZa.MyTrackbar();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.colorPick = new RenleZa.Controls.ColorPick();
			this.preview = new RenleZa.Preview();
			this.panel1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tabControlEffects.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnPick1)).BeginInit();
			this.tabPageOutline.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnPick4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnLineStyle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnPick2)).BeginInit();
			this.tabPageShadow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnPick3)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBox2);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(826, 324);
			this.panel1.TabIndex = 1;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.chkRandomShape);
			this.groupBox2.Controls.Add(this.chkClipArt);
			this.groupBox2.Controls.Add(this.pictureBox1);
			this.groupBox2.Controls.Add(this.chkSymmetric);
			this.groupBox2.Controls.Add(this.chkRandomSize);
			this.groupBox2.Controls.Add(this.trackWidth);
			this.groupBox2.Controls.Add(this.trackHeight);
			this.groupBox2.Controls.Add(this.chkRandomAngle);
			this.groupBox2.Controls.Add(this.trackAngle);
			this.groupBox2.Controls.Add(this.tabControlEffects);
			this.groupBox2.Controls.Add(this.cmbMethod);
			this.groupBox2.Controls.Add(this.chkRandomSpacing);
			this.groupBox2.Controls.Add(this.trackSpacing);
			this.groupBox2.Location = new System.Drawing.Point(10, 5);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(806, 271);
			this.groupBox2.TabIndex = 12;
			this.groupBox2.TabStop = false;
			// 
			// chkRandomShape
			// 
			this.chkRandomShape.Location = new System.Drawing.Point(708, 116);
			this.chkRandomShape.Name = "chkRandomShape";
			this.chkRandomShape.Size = new System.Drawing.Size(88, 23);
			this.chkRandomShape.TabIndex = 117;
			this.chkRandomShape.Text = "Random";
			this.chkRandomShape.CheckedChanged += new System.EventHandler(this.chkRandomShape_CheckedChanged);
			// 
			// chkClipArt
			// 
			this.chkClipArt.Checked = true;
			this.chkClipArt.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkClipArt.Location = new System.Drawing.Point(628, 116);
			this.chkClipArt.Name = "chkClipArt";
			this.chkClipArt.Size = new System.Drawing.Size(72, 23);
			this.chkClipArt.TabIndex = 115;
			this.chkClipArt.Text = "Clip Art";
			this.chkClipArt.CheckedChanged += new System.EventHandler(this.chkClipArt_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Velnefen.Properties.Resources.lock_24;
			this.pictureBox1.Location = new System.Drawing.Point(436, 36);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(24, 24);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 114;
			this.pictureBox1.TabStop = false;
			// 
			// chkSymmetric
			// 
			this.chkSymmetric.Checked = true;
			this.chkSymmetric.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSymmetric.Location = new System.Drawing.Point(468, 41);
			this.chkSymmetric.Name = "chkSymmetric";
			this.chkSymmetric.Size = new System.Drawing.Size(19, 17);
			this.chkSymmetric.TabIndex = 99;
			this.chkSymmetric.CheckedChanged += new System.EventHandler(this.chkSymmetric_CheckedChanged);
			// 
			// chkRandomSize
			// 
			this.chkRandomSize.Location = new System.Drawing.Point(496, 36);
			this.chkRandomSize.Name = "chkRandomSize";
			this.chkRandomSize.Size = new System.Drawing.Size(140, 27);
			this.chkRandomSize.TabIndex = 98;
			this.chkRandomSize.Text = "Random Size";
			this.chkRandomSize.CheckedChanged += new System.EventHandler(this.chkRandomSize_CheckedChanged);
			// 
			// trackWidth
			// 
			this.trackWidth.BackColor = System.Drawing.SystemColors.Control;
			this.trackWidth.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackWidth.GradientColor1 = System.Drawing.Color.Black;
			this.trackWidth.GradientColor2 = System.Drawing.Color.White;
			this.trackWidth.Location = new System.Drawing.Point(12, 20);
			this.trackWidth.Minimum = 1;
			this.trackWidth.Name = "trackWidth";
			this.trackWidth.Size = new System.Drawing.Size(418, 28);
			this.trackWidth.TabIndex = 96;
			this.trackWidth.Value = 1;
			this.trackWidth.ValueChanged += new System.EventHandler(this.trackWidth_ValueChanged);
			// 
			// trackHeight
			// 
			this.trackHeight.BackColor = System.Drawing.SystemColors.Control;
			this.trackHeight.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackHeight.GradientColor1 = System.Drawing.Color.Black;
			this.trackHeight.GradientColor2 = System.Drawing.Color.White;
			this.trackHeight.Location = new System.Drawing.Point(12, 52);
			this.trackHeight.Minimum = 1;
			this.trackHeight.Name = "trackHeight";
			this.trackHeight.Size = new System.Drawing.Size(418, 28);
			this.trackHeight.TabIndex = 94;
			this.trackHeight.Value = 1;
			this.trackHeight.ValueChanged += new System.EventHandler(this.trackHeight_ValueChanged);
			// 
			// chkRandomAngle
			// 
			this.chkRandomAngle.Location = new System.Drawing.Point(440, 116);
			this.chkRandomAngle.Name = "chkRandomAngle";
			this.chkRandomAngle.Size = new System.Drawing.Size(180, 23);
			this.chkRandomAngle.TabIndex = 92;
			this.chkRandomAngle.Text = "Random Angle";
			this.chkRandomAngle.CheckedChanged += new System.EventHandler(this.chkRandomAngle_CheckedChanged);
			// 
			// trackAngle
			// 
			this.trackAngle.BackColor = System.Drawing.SystemColors.Control;
			this.trackAngle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackAngle.GradientColor1 = System.Drawing.Color.Black;
			this.trackAngle.GradientColor2 = System.Drawing.Color.White;
			this.trackAngle.Location = new System.Drawing.Point(12, 116);
			this.trackAngle.Minimum = 1;
			this.trackAngle.Name = "trackAngle";
			this.trackAngle.Size = new System.Drawing.Size(418, 28);
			this.trackAngle.TabIndex = 86;
			this.trackAngle.Value = 1;
			this.trackAngle.ValueChanged += new System.EventHandler(this.trackAngle_ValueChanged);
			// 
			// tabControlEffects
			// 
			this.tabControlEffects.Controls.Add(this.tabPageGeneral);
			this.tabControlEffects.Controls.Add(this.tabPageOutline);
			this.tabControlEffects.Controls.Add(this.tabPageShadow);
			this.tabControlEffects.Location = new System.Drawing.Point(12, 148);
			this.tabControlEffects.Name = "tabControlEffects";
			this.tabControlEffects.SelectedIndex = 0;
			this.tabControlEffects.Size = new System.Drawing.Size(784, 112);
			this.tabControlEffects.TabIndex = 63;
			// 
			// tabPageGeneral
			// 
			this.tabPageGeneral.Controls.Add(this.lblColor);
			this.tabPageGeneral.Controls.Add(this.lblTransparent);
			this.tabPageGeneral.Controls.Add(this.cmbOpacity);
			this.tabPageGeneral.Controls.Add(this.chkAntialias);
			this.tabPageGeneral.Controls.Add(this.chkCurve);
			this.tabPageGeneral.Controls.Add(this.button1);
			this.tabPageGeneral.Controls.Add(this.chkRandomColor);
			this.tabPageGeneral.Controls.Add(this.btnPick1);
			this.tabPageGeneral.Location = new System.Drawing.Point(4, 29);
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.Size = new System.Drawing.Size(776, 79);
			this.tabPageGeneral.TabIndex = 3;
			this.tabPageGeneral.Text = "General";
			this.tabPageGeneral.UseVisualStyleBackColor = true;
			// 
			// lblColor
			// 
			this.lblColor.AutoSize = true;
			this.lblColor.Location = new System.Drawing.Point(16, 12);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(45, 20);
			this.lblColor.TabIndex = 70;
			this.lblColor.Text = "Color";
			// 
			// lblTransparent
			// 
			this.lblTransparent.AutoSize = true;
			this.lblTransparent.Location = new System.Drawing.Point(308, 12);
			this.lblTransparent.Name = "lblTransparent";
			this.lblTransparent.Size = new System.Drawing.Size(60, 20);
			this.lblTransparent.TabIndex = 80;
			this.lblTransparent.Text = "Opacity";
			// 
			// cmbOpacity
			// 
			this.cmbOpacity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOpacity.Location = new System.Drawing.Point(388, 8);
			this.cmbOpacity.Name = "cmbOpacity";
			this.cmbOpacity.Size = new System.Drawing.Size(64, 28);
			this.cmbOpacity.TabIndex = 81;
			this.cmbOpacity.SelectedIndexChanged += new System.EventHandler(this.cmbOpacity_SelectedIndexChanged);
			// 
			// chkAntialias
			// 
			this.chkAntialias.AutoSize = true;
			this.chkAntialias.Checked = true;
			this.chkAntialias.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAntialias.Location = new System.Drawing.Point(600, 12);
			this.chkAntialias.Name = "chkAntialias";
			this.chkAntialias.Size = new System.Drawing.Size(88, 24);
			this.chkAntialias.TabIndex = 74;
			this.chkAntialias.Text = "Antialias";
			this.chkAntialias.CheckedChanged += new System.EventHandler(this.chkAntialias_CheckedChanged);
			// 
			// chkCurve
			// 
			this.chkCurve.AutoSize = true;
			this.chkCurve.Location = new System.Drawing.Point(600, 44);
			this.chkCurve.Name = "chkCurve";
			this.chkCurve.Size = new System.Drawing.Size(117, 24);
			this.chkCurve.TabIndex = 92;
			this.chkCurve.Text = "Closed Curve";
			this.chkCurve.CheckedChanged += new System.EventHandler(this.chkCurve_CheckedChanged);
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.Black;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button1.Location = new System.Drawing.Point(80, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(28, 28);
			this.button1.TabIndex = 66;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.BackColorChanged += new System.EventHandler(this.button1_BackColorChanged);
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// chkRandomColor
			// 
			this.chkRandomColor.AutoSize = true;
			this.chkRandomColor.Location = new System.Drawing.Point(16, 44);
			this.chkRandomColor.Name = "chkRandomColor";
			this.chkRandomColor.Size = new System.Drawing.Size(87, 24);
			this.chkRandomColor.TabIndex = 82;
			this.chkRandomColor.Text = "Random";
			this.chkRandomColor.CheckedChanged += new System.EventHandler(this.chkRandomColor_CheckedChanged);
			// 
			// btnPick1
			// 
			this.btnPick1.Location = new System.Drawing.Point(116, 8);
			this.btnPick1.Name = "btnPick1";
			this.btnPick1.Size = new System.Drawing.Size(28, 28);
			this.btnPick1.TabIndex = 72;
			this.btnPick1.Click += new System.EventHandler(this.btnPick1_Click);
			// 
			// tabPageOutline
			// 
			this.tabPageOutline.Controls.Add(this.btnGapColor);
			this.tabPageOutline.Controls.Add(this.btnPick4);
			this.tabPageOutline.Controls.Add(this.lblLineStyle);
			this.tabPageOutline.Controls.Add(this.btnLineStyle);
			this.tabPageOutline.Controls.Add(this.lblOutlineColor);
			this.tabPageOutline.Controls.Add(this.chkFill);
			this.tabPageOutline.Controls.Add(this.btnBorderColor);
			this.tabPageOutline.Controls.Add(this.btnPick2);
			this.tabPageOutline.Controls.Add(this.chkRandomBorderColor);
			this.tabPageOutline.Controls.Add(this.trackBorderWidth);
			this.tabPageOutline.Location = new System.Drawing.Point(4, 29);
			this.tabPageOutline.Name = "tabPageOutline";
			this.tabPageOutline.Size = new System.Drawing.Size(776, 79);
			this.tabPageOutline.TabIndex = 1;
			this.tabPageOutline.Text = "Outline";
			this.tabPageOutline.UseVisualStyleBackColor = true;
			// 
			// btnGapColor
			// 
			this.btnGapColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnGapColor.Location = new System.Drawing.Point(148, 8);
			this.btnGapColor.Name = "btnGapColor";
			this.btnGapColor.Size = new System.Drawing.Size(28, 28);
			this.btnGapColor.TabIndex = 140;
			this.btnGapColor.BackColorChanged += new System.EventHandler(this.btnGapColor_BackColorChanged);
			this.btnGapColor.Click += new System.EventHandler(this.btnGapColor_Click);
			// 
			// btnPick4
			// 
			this.btnPick4.Location = new System.Drawing.Point(180, 8);
			this.btnPick4.Name = "btnPick4";
			this.btnPick4.Size = new System.Drawing.Size(28, 28);
			this.btnPick4.TabIndex = 141;
			this.btnPick4.Click += new System.EventHandler(this.btnPick4_Click);
			// 
			// lblLineStyle
			// 
			this.lblLineStyle.AutoSize = true;
			this.lblLineStyle.Location = new System.Drawing.Point(636, 12);
			this.lblLineStyle.Name = "lblLineStyle";
			this.lblLineStyle.Size = new System.Drawing.Size(72, 20);
			this.lblLineStyle.TabIndex = 139;
			this.lblLineStyle.Text = "Line Style";
			// 
			// btnLineStyle
			// 
			this.btnLineStyle.Location = new System.Drawing.Point(604, 8);
			this.btnLineStyle.Name = "btnLineStyle";
			this.btnLineStyle.Size = new System.Drawing.Size(28, 28);
			this.btnLineStyle.TabIndex = 142;
			this.btnLineStyle.Click += new System.EventHandler(this.btnLineStyle_Click);
			// 
			// lblOutlineColor
			// 
			this.lblOutlineColor.AutoSize = true;
			this.lblOutlineColor.Location = new System.Drawing.Point(10, 14);
			this.lblOutlineColor.Name = "lblOutlineColor";
			this.lblOutlineColor.Size = new System.Drawing.Size(45, 20);
			this.lblOutlineColor.TabIndex = 122;
			this.lblOutlineColor.Text = "Color";
			// 
			// chkFill
			// 
			this.chkFill.AutoSize = true;
			this.chkFill.Location = new System.Drawing.Point(608, 44);
			this.chkFill.Name = "chkFill";
			this.chkFill.Size = new System.Drawing.Size(50, 24);
			this.chkFill.TabIndex = 87;
			this.chkFill.Text = "Fill";
			this.chkFill.CheckedChanged += new System.EventHandler(this.chkFill_CheckedChanged);
			// 
			// btnBorderColor
			// 
			this.btnBorderColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnBorderColor.Location = new System.Drawing.Point(72, 8);
			this.btnBorderColor.Name = "btnBorderColor";
			this.btnBorderColor.Size = new System.Drawing.Size(28, 28);
			this.btnBorderColor.TabIndex = 83;
			this.btnBorderColor.BackColorChanged += new System.EventHandler(this.btnBorderColor_BackColorChanged);
			this.btnBorderColor.Click += new System.EventHandler(this.btnBorderColor_Click);
			// 
			// btnPick2
			// 
			this.btnPick2.Location = new System.Drawing.Point(104, 8);
			this.btnPick2.Name = "btnPick2";
			this.btnPick2.Size = new System.Drawing.Size(28, 28);
			this.btnPick2.TabIndex = 85;
			this.btnPick2.Click += new System.EventHandler(this.btnPick2_Click);
			// 
			// chkRandomBorderColor
			// 
			this.chkRandomBorderColor.AutoSize = true;
			this.chkRandomBorderColor.Location = new System.Drawing.Point(12, 44);
			this.chkRandomBorderColor.Name = "chkRandomBorderColor";
			this.chkRandomBorderColor.Size = new System.Drawing.Size(87, 24);
			this.chkRandomBorderColor.TabIndex = 86;
			this.chkRandomBorderColor.Text = "Random";
			this.chkRandomBorderColor.CheckedChanged += new System.EventHandler(this.chkRandomBorderColor_CheckedChanged);
			// 
			// trackBorderWidth
			// 
			this.trackBorderWidth.BackColor = System.Drawing.SystemColors.Control;
			this.trackBorderWidth.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackBorderWidth.GradientColor1 = System.Drawing.Color.Black;
			this.trackBorderWidth.GradientColor2 = System.Drawing.Color.White;
			this.trackBorderWidth.Location = new System.Drawing.Point(228, 8);
			this.trackBorderWidth.Minimum = 1;
			this.trackBorderWidth.Name = "trackBorderWidth";
			this.trackBorderWidth.Size = new System.Drawing.Size(364, 28);
			this.trackBorderWidth.TabIndex = 101;
			this.trackBorderWidth.Value = 1;
			this.trackBorderWidth.ValueChanged += new System.EventHandler(this.trackBorderWidth_ValueChanged);
			// 
			// tabPageShadow
			// 
			this.tabPageShadow.Controls.Add(this.btnShadowColor);
			this.tabPageShadow.Controls.Add(this.btnPick3);
			this.tabPageShadow.Controls.Add(this.chkShadow);
			this.tabPageShadow.Controls.Add(this.lblShadowOpacity);
			this.tabPageShadow.Controls.Add(this.cmbShadowOpacity);
			this.tabPageShadow.Controls.Add(this.trackShadowX);
			this.tabPageShadow.Controls.Add(this.trackShadowY);
			this.tabPageShadow.Location = new System.Drawing.Point(4, 25);
			this.tabPageShadow.Name = "tabPageShadow";
			this.tabPageShadow.Size = new System.Drawing.Size(776, 83);
			this.tabPageShadow.TabIndex = 2;
			this.tabPageShadow.Text = "Shadow";
			this.tabPageShadow.UseVisualStyleBackColor = true;
			this.tabPageShadow.Visible = false;
			// 
			// btnShadowColor
			// 
			this.btnShadowColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnShadowColor.Location = new System.Drawing.Point(108, 8);
			this.btnShadowColor.Name = "btnShadowColor";
			this.btnShadowColor.Size = new System.Drawing.Size(28, 28);
			this.btnShadowColor.TabIndex = 101;
			this.btnShadowColor.BackColorChanged += new System.EventHandler(this.btnShadowColor_BackColorChanged);
			this.btnShadowColor.Click += new System.EventHandler(this.btnShadowColor_Click);
			// 
			// btnPick3
			// 
			this.btnPick3.Location = new System.Drawing.Point(144, 8);
			this.btnPick3.Name = "btnPick3";
			this.btnPick3.Size = new System.Drawing.Size(28, 28);
			this.btnPick3.TabIndex = 102;
			this.btnPick3.Click += new System.EventHandler(this.btnPick3_Click);
			// 
			// chkShadow
			// 
			this.chkShadow.AutoSize = true;
			this.chkShadow.Location = new System.Drawing.Point(12, 12);
			this.chkShadow.Name = "chkShadow";
			this.chkShadow.Size = new System.Drawing.Size(84, 24);
			this.chkShadow.TabIndex = 106;
			this.chkShadow.Text = "Shadow";
			this.chkShadow.CheckedChanged += new System.EventHandler(this.chkShadow_CheckedChanged);
			// 
			// lblShadowOpacity
			// 
			this.lblShadowOpacity.Location = new System.Drawing.Point(592, 12);
			this.lblShadowOpacity.Name = "lblShadowOpacity";
			this.lblShadowOpacity.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.lblShadowOpacity.Size = new System.Drawing.Size(119, 20);
			this.lblShadowOpacity.TabIndex = 109;
			this.lblShadowOpacity.Text = "Opacity";
			// 
			// cmbShadowOpacity
			// 
			this.cmbShadowOpacity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbShadowOpacity.Location = new System.Drawing.Point(716, 8);
			this.cmbShadowOpacity.Name = "cmbShadowOpacity";
			this.cmbShadowOpacity.Size = new System.Drawing.Size(53, 28);
			this.cmbShadowOpacity.TabIndex = 110;
			this.cmbShadowOpacity.SelectedIndexChanged += new System.EventHandler(this.cmbShadowOpacity_SelectedIndexChanged);
			// 
			// trackShadowX
			// 
			this.trackShadowX.BackColor = System.Drawing.SystemColors.Control;
			this.trackShadowX.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackShadowX.GradientColor1 = System.Drawing.Color.Black;
			this.trackShadowX.GradientColor2 = System.Drawing.Color.White;
			this.trackShadowX.Location = new System.Drawing.Point(230, 9);
			this.trackShadowX.Minimum = 1;
			this.trackShadowX.Name = "trackShadowX";
			this.trackShadowX.Size = new System.Drawing.Size(332, 28);
			this.trackShadowX.TabIndex = 103;
			this.trackShadowX.Value = 3;
			this.trackShadowX.ValueChanged += new System.EventHandler(this.trackShadowX_ValueChanged);
			// 
			// trackShadowY
			// 
			this.trackShadowY.BackColor = System.Drawing.SystemColors.Control;
			this.trackShadowY.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackShadowY.GradientColor1 = System.Drawing.Color.Black;
			this.trackShadowY.GradientColor2 = System.Drawing.Color.White;
			this.trackShadowY.Location = new System.Drawing.Point(230, 42);
			this.trackShadowY.Minimum = 1;
			this.trackShadowY.Name = "trackShadowY";
			this.trackShadowY.Size = new System.Drawing.Size(332, 28);
			this.trackShadowY.TabIndex = 107;
			this.trackShadowY.Value = 3;
			this.trackShadowY.ValueChanged += new System.EventHandler(this.trackShadowY_ValueChanged);
			// 
			// cmbMethod
			// 
			this.cmbMethod.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cmbMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbMethod.IntegralHeight = false;
			this.cmbMethod.ItemHeight = 80;
			this.cmbMethod.Location = new System.Drawing.Point(668, 20);
			this.cmbMethod.Name = "cmbMethod";
			this.cmbMethod.Size = new System.Drawing.Size(128, 86);
			this.cmbMethod.TabIndex = 73;
			this.cmbMethod.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbMethod_DrawItem);
			this.cmbMethod.SelectedIndexChanged += new System.EventHandler(this.cmbMethod_SelectedIndexChanged);
			// 
			// chkRandomSpacing
			// 
			this.chkRandomSpacing.Location = new System.Drawing.Point(440, 84);
			this.chkRandomSpacing.Name = "chkRandomSpacing";
			this.chkRandomSpacing.Size = new System.Drawing.Size(180, 23);
			this.chkRandomSpacing.TabIndex = 93;
			this.chkRandomSpacing.Text = "Random Spacing";
			this.chkRandomSpacing.CheckedChanged += new System.EventHandler(this.chkRandomSpacing_CheckedChanged);
			// 
			// trackSpacing
			// 
			this.trackSpacing.BackColor = System.Drawing.SystemColors.Control;
			this.trackSpacing.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackSpacing.GradientColor1 = System.Drawing.Color.Black;
			this.trackSpacing.GradientColor2 = System.Drawing.Color.White;
			this.trackSpacing.Location = new System.Drawing.Point(12, 84);
			this.trackSpacing.Minimum = 1;
			this.trackSpacing.Name = "trackSpacing";
			this.trackSpacing.Size = new System.Drawing.Size(418, 28);
			this.trackSpacing.TabIndex = 89;
			this.trackSpacing.Value = 1;
			this.trackSpacing.ValueChanged += new System.EventHandler(this.trackSpacing_ValueChanged);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(416, 288);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(312, 288);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 272);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(884, 325);
			this.panel2.TabIndex = 8;
			// 
			// colorPick
			// 
			this.colorPick.BackColor = System.Drawing.SystemColors.Control;
			this.colorPick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorPick.color = 0;
			this.colorPick.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.colorPick.Location = new System.Drawing.Point(288, 108);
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
			this.preview.Size = new System.Drawing.Size(884, 272);
			this.preview.TabIndex = 2;
			this.preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.preview_RefreshControls);
			this.preview.Help += new System.EventHandler(this.preview_Help);
			this.preview.RandomValues += new System.EventHandler(this.preview_RandomValues);
			this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
			// 
			// ClipArtPenForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(884, 597);
			this.Controls.Add(this.colorPick);
			this.Controls.Add(this.preview);
			this.Controls.Add(this.panel2);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "ClipArtPenForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Magic Pen";
			this.Load += new System.EventHandler(this.ClipArtPenForm_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ClipArtPenForm_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ClipArtPenForm_MouseMove);
			this.Resize += new System.EventHandler(this.ClipArtPenForm_Resize);
			this.panel1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tabControlEffects.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnPick1)).EndInit();
			this.tabPageOutline.ResumeLayout(false);
			this.tabPageOutline.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnPick4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnLineStyle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnPick2)).EndInit();
			this.tabPageShadow.ResumeLayout(false);
			this.tabPageShadow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnPick3)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Resizing only re-centres the button panel, and the preview docks itself.
		/// </summary>
		private void ClipArtPenForm_Resize(object sender, EventArgs e)
		{
			ResizeForm();
		}

		/// <summary>
		/// This localizes the texts and wires the preview to the shared variables. Only Cancel is
		/// translated; OK keeps its designer text.
		/// </summary>
		public void Init()
		{
			language = ToolTipForm.staticVariables.language;

			this.cancelButton.Text = LP.Text(language, LanguageItem.itemCancel);

			this.preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);

			this.trackWidth.Init(language, LanguageItem.itemWidth);
			this.trackHeight.Init(language, LanguageItem.itemHeight);
			this.trackAngle.Init(language, LanguageItem.itemAngle);
			this.trackSpacing.Init(language, LanguageItem.itemSpacing);
			this.trackBorderWidth.Init(language, LanguageItem.itemWidth);
			this.trackShadowX.Init(language, LanguageItem.itemXOffset);
			this.trackShadowY.Init(language, LanguageItem.itemYOffset);

			this.chkRandomShape.Text = LP.Text(language, LanguageItem.itemRandomShape);
			this.chkClipArt.Text = LP.Text(language, LanguageItem.itemClipArt);
			this.chkRandomSize.Text = LP.Text(language, LanguageItem.itemRandomSize);
			this.chkRandomAngle.Text = LP.Text(language, LanguageItem.itemRandomAngle);
			this.lblColor.Text = LP.Text(language, LanguageItem.itemColor);
			this.lblTransparent.Text = LP.Text(language, LanguageItem.itemOpacity);
			this.chkAntialias.Text = LP.Text(language, LanguageItem.itemAntialias);
			this.chkCurve.Text = LP.Text(language, LanguageItem.itemCurve);
			this.chkRandomColor.Text = LP.Text(language, LanguageItem.itemRandomShape);
			this.lblOutlineColor.Text = LP.Text(language, LanguageItem.itemColor);
			this.lblLineStyle.Text = LP.Text(language, LanguageItem.itemLineStyle);
			this.chkFill.Text = LP.Text(language, LanguageItem.itemFill);
			this.chkRandomBorderColor.Text = LP.Text(language, LanguageItem.itemRandomShape);
			this.chkShadow.Text = LP.Text(language, LanguageItem.itemShadow);
			this.lblShadowOpacity.Text = LP.Text(language, LanguageItem.itemOpacity);
			this.chkRandomSpacing.Text = LP.Text(language, LanguageItem.itemRandomSpacing);

			tabPageGeneral.Text = LP.Text(language, LanguageItem.itemGeneral);
			tabPageOutline.Text = LP.Text(language, LanguageItem.itemOutline);
			tabPageShadow.Text = LP.Text(language, LanguageItem.itemShadow);
		}
		/// <summary>
		/// The property is write-only. Each new image also resets the preview's zoom to 100%.
		/// </summary>
		public Bitmap Image
		{
			set
			{
				preview.Image = value;
				preview.Zoom100();
			}
		}
		/// <summary>
		/// The getter returns the object that the controls edit, not a copy.
		/// </summary>
		public ClipArtPen Filter
		{
			get
			{
				return clipartPen;
			}
			set
			{
				// While updating is true every control handler returns at once, so loading the
				// pen's values into the controls does not write them back or redraw the preview
				// once per control.
				updating = true;

				try
				{
					this.clipartPen = value;

					// The window title is the pen's name in the current language.
					this.Text = this.clipartPen.Name(language);

					// The shape is only used to draw the items of cmbMethod. It is built once from
					// the first pen's clip art items and kept for later pens.
					if(shape==null)
						shape = new Shape(EffectType.ClipArtPen, clipartPen.clipArtItems);

					// This runs before the track values are set because it refills cmbMethod for
					// the current ClipArt mode.
					UpdateComboBox();

					// Circular shapes use the spacing track as a gap from 1 to 200. Other shapes
					// use spacing from 0 to 100. The range must be set before trackSpacing.Value
					// is assigned below.
					if(clipartPen.CircularShape)
					{
						trackSpacing.Minimum = 1;
						trackSpacing.Maximum = 200;
						trackSpacing.Init(language, LanguageItem.itemGap);
						chkRandomSpacing.Text = LP.Text(language, LanguageItem.itemRandomGap);
					}
					else
					{
						trackSpacing.Minimum = 0;
						trackSpacing.Maximum = 100;
						trackSpacing.Init(language, LanguageItem.itemSpacing);
						chkRandomSpacing.Text = LP.Text(language, LanguageItem.itemRandomSpacing);
					}
					this.trackWidth.Value = clipartPen.Width;
					this.trackHeight.Value = clipartPen.Height;
					this.trackAngle.Value = clipartPen.Angle;
					this.trackSpacing.Value = clipartPen.Spacing;
					this.chkShadow.Checked = clipartPen.Shadow;
					this.chkCurve.Checked = clipartPen.Curve;
					// The BackColor assignments below would raise the colour handlers, but those
					// return because updating is set.
					this.button1.BackColor = clipartPen.Color1;
					this.chkAntialias.Checked = clipartPen.Antialias;
					// Both opacity lists hold the items 0 to 100, so the opacity is used directly
					// as an index. A value outside 0..100 throws here and ends up in the error
					// box.
					this.cmbOpacity.SelectedIndex = clipartPen.Opacity;
					this.cmbShadowOpacity.SelectedIndex = clipartPen.ShadowOpacity;
					this.chkRandomSize.Checked = clipartPen.RandomSize;
					this.chkRandomColor.Checked = clipartPen.RandomColor;
					this.chkRandomAngle.Checked = clipartPen.RandomAngle;
					this.chkRandomSpacing.Checked = clipartPen.RandomSpacing;
					this.chkRandomShape.Checked = clipartPen.RandomShape;
					this.chkClipArt.Checked = clipartPen.ClipArt;
					this.btnBorderColor.BackColor = clipartPen.BorderColor;
					this.btnGapColor.BackColor = clipartPen.GapColor;
					this.chkRandomBorderColor.Checked = clipartPen.RandomBorderColor;
					// BorderWidth is a float, and the cast drops the fraction: 2.7 becomes 2 on
					// the track, though the pen keeps 2.7 until the track is next moved.
					this.trackBorderWidth.Value = (int)clipartPen.BorderWidth;
					this.chkFill.Checked = clipartPen.Fill;
					this.btnShadowColor.BackColor = clipartPen.ShadowColor;
					this.trackShadowX.Value = clipartPen.ShadowX;
					this.trackShadowY.Value = clipartPen.ShadowY;

					// The preview gets the pen after the controls are loaded. Invalidate inside
					// RefreshFilter only queues a repaint, so the list items are painted after
					// updating is cleared below.
					preview.Filter = clipartPen;

					RefreshFilter();
				}
				catch(Exception ex)
				{
					MyMsgBox.ErrorBoxDev(this, ex);
				}
				// The flag is cleared after the catch, so the form is not left locked after an
				// error.
				this.updating = false;
			}
		}
		/// <summary>
		/// Both steps are needed: the preview shows the painted result, and the list items show the
		/// pen's colours, border and line style, so each one goes stale when the pen changes.
		/// </summary>
		private void RefreshFilter()
		{
			preview.RefreshFilter();
			this.cmbMethod.Invalidate();
		}
		/// <summary>
		/// Minimized windows are skipped so the panel is not placed using a minimized window's
		/// sizes.
		/// </summary>
		private void ResizeForm()
		{
			if(this.WindowState==FormWindowState.Minimized)
				return;

			// The panel is centred: with panel2 884 wide and panel1 826, Left becomes (884 - 826)
			// / 2 = 29.
			panel1.Left = (panel2.Width - panel1.Width)/2;
		}
		/// <summary>
		/// The preview and list are drawn once the form has its real size.
		/// </summary>
		private void ClipArtPenForm_Load(object sender, System.EventArgs e)
		{
			ResizeForm();

			RefreshFilter();
		}
		/// <summary>
		/// The list is rebuilt for the current ClipArt mode and its selection restored from the
		/// pen. When chkClipArt_CheckedChanged calls this with updating false, setting
		/// SelectedIndex also runs cmbMethod_SelectedIndexChanged, which writes the selected entry
		/// back into the pen.
		/// </summary>
		private void UpdateComboBox()
		{
			try
			{
				// In clip art mode the items are indexes into clipArtItems. Otherwise they are
				// indexes into SHAPE_TYPE. The item text is never shown because cmbMethod is
				// owner-drawn.
				cmbMethod.Items.Clear();

				if(clipartPen.ClipArt == true)
				{
					for(int i=0; i<clipartPen.clipArtItems.Count; i++)
						cmbMethod.Items.Add(i.ToString());
					// An index at or beyond the item count makes ComboBox throw
					// ArgumentOutOfRangeException. The catch reports it and leaves the list filled
					// but with no selection.
					this.cmbMethod.SelectedIndex = this.clipartPen.ClipArtIndex;
				}
				else
				{
					for(int i=0; i<clipartPen.SHAPE_TYPE.Length; i++)
						cmbMethod.Items.Add(i.ToString());
					this.cmbMethod.SelectedIndex = this.clipartPen.Method;
				}
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// This fills every setting with random values. Each value is written both to the pen and
		/// to its control while updating is true, so the control handlers do nothing and the
		/// preview is redrawn once at the end.
		/// </summary>
		private void preview_RandomValues(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			this.updating = true;

			try
			{
				// A new Random is seeded from the clock on each call, so two quick clicks can give
				// the same values.
				Random generator = new Random();

				if(this.clipartPen.CircularShape)
				{
					// Circular shapes get a narrower width range and a separate spacing range.
					// They suit the 1..200 gap scale set in the Filter setter.
					this.clipartPen.Width = this.trackWidth.Value = Utility.Rand(generator, 8, 33);
					this.clipartPen.Spacing = this.trackSpacing.Value = Utility.Rand(generator, 71);
					this.clipartPen.RandomSpacing = false;
				}
				else
				{
					this.clipartPen.Width = this.trackWidth.Value = Utility.Rand(generator, 8, 193);
					// The spacing is bounded by the smaller side of the shape. The height used
					// here is the one from before it is randomized below.
					this.clipartPen.Spacing = this.trackSpacing.Value = Utility.Rand(generator, Math.Min(this.clipartPen.Width, this.clipartPen.Height));
					this.clipartPen.RandomSpacing = this.chkRandomSpacing.Checked = Utility.Rand(generator, 10)==0;
				}
				// The checkbox is assigned together with the pen. Its handler is skipped, so the
				// pen is not written twice and the preview is not redrawn early.
				this.clipartPen.Curve = this.chkCurve.Checked = Utility.Rand(generator, 2)==0;
				// One time in four the height is between half the width and the width, with at
				// least 8. Otherwise it equals the width. For example, width 100 gives a height of
				// 50 to 99.
				this.clipartPen.Height = this.trackHeight.Value = (Utility.Rand(generator, 4)==0 ? Math.Max(8, this.clipartPen.Width/2 + Utility.Rand(generator, this.clipartPen.Width/2)) : this.clipartPen.Width);
				this.clipartPen.Angle = this.trackAngle.Value = Utility.Rand(generator, 360);

				// Main, border and gap colours are drawn independently. The second argument to
				// PMS.RandomColor is the same false for each.
				this.clipartPen.Color1 = this.button1.BackColor = PMS.RandomColor(generator, false);
				this.clipartPen.BorderColor = this.btnBorderColor.BackColor = PMS.RandomColor(generator, false);
				this.clipartPen.GapColor = this.btnGapColor.BackColor = PMS.RandomColor(generator, false);

				this.clipartPen.RandomBorderColor = this.chkRandomBorderColor.Checked = Utility.Rand(generator, 4)==0;
				// Half the time there is no border. Otherwise the bound is a tenth of the smaller
				// side, with at least 3; for a 60 by 40 shape that bound is 4.
				this.clipartPen.BorderWidth = this.trackBorderWidth.Value = Utility.Rand(generator, 2)==0 ? Utility.Rand(generator, Math.Max(3, Math.Min(this.clipartPen.Width, this.clipartPen.Height)/10)) : 0;
				// Fill is forced on whenever the border width is 0, so the random pen always draws
				// something.
				this.clipartPen.Fill = this.chkFill.Checked = this.clipartPen.BorderWidth==0 || Utility.Rand(generator, 2)==0;

				this.clipartPen.RandomSize = this.chkRandomSize.Checked = Utility.Rand(generator, 4)==0;
				this.clipartPen.RandomColor = this.chkRandomColor.Checked = Utility.Rand(generator, 4)==0;
				this.clipartPen.RandomAngle = this.chkRandomAngle.Checked = Utility.Rand(generator, 4)==0;

				if(this.clipartPen.ClipArt == true)
				{
					// The chained assignment stores the index in the pen first and then selects
					// it. The list's handler returns because updating is set.
					this.cmbMethod.SelectedIndex = this.clipartPen.ClipArtIndex = Utility.Rand(generator, this.clipartPen.clipArtItems.Count);
				}
				else
				{
					// The type is read back at the chosen list index, so the pen's type and the
					// visible selection always name the same entry.
					this.cmbMethod.SelectedIndex = Utility.Rand(generator, this.clipartPen.SHAPE_TYPE.Length);
					this.clipartPen.Type = this.clipartPen.SHAPE_TYPE[this.cmbMethod.SelectedIndex];
				}
				this.clipartPen.Shadow = this.chkShadow.Checked = Utility.Rand(generator, 2)==0;
				this.clipartPen.ShadowX = this.trackShadowX.Value = Utility.Rand(generator, 11);
				// Half the time the Y offset copies X, which gives an equal offset along both
				// axes.
				this.clipartPen.ShadowY = this.trackShadowY.Value = (Utility.Rand(generator, 2)==0 ? this.clipartPen.ShadowX : Utility.Rand(generator, 11));

				if(Utility.Rand(generator, 4)==0)
				{
					this.clipartPen.ShadowColor = this.btnShadowColor.BackColor = PMS.RandomColor(generator, false);
					this.clipartPen.ShadowOpacity = this.cmbShadowOpacity.SelectedIndex = Utility.Rand(generator, 20, 81);
				}
				else
				{
					this.clipartPen.ShadowColor = this.btnShadowColor.BackColor = Color.Black;
					// Here only the pen gets the opacity of 20. The cmbShadowOpacity selection is
					// left as it was.
					this.clipartPen.ShadowOpacity = 20;
				}
				// This is the only redraw for the whole batch of random values.
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.updating = false;
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// The preview asks the whole form to repaint through this event.
		/// </summary>
		private void preview_RefreshForm(object sender, EventArgs e)
		{
			this.Refresh();
		}
		private void preview_Help(object sender, EventArgs e)
		{
			// The help topic depends on the pen's shape family: circular pens open a different
			// topic from other pens.
			FormMain.ShowHelp(this.clipartPen.CircularShape==false ? EffectType.MagicPen : EffectType.MagicDesigner);
		}
		private void trackWidth_ValueChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.Width = this.trackWidth.Value;

				// Locking width and height sets updating before writing trackHeight, so
				// trackHeight_ValueChanged returns early and does not bounce the value back. The
				// preview is then redrawn a second time below.
				if(this.chkSymmetric.Checked && this.trackWidth.Value != this.trackHeight.Value)
				{
					this.updating = true;
					this.clipartPen.Height = this.trackHeight.Value = this.trackWidth.Value;
					RefreshFilter();
				}
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			// This runs on every path, so the flag raised for the symmetric copy never stays set.
			// With the lock on, width 50 and height 30, both become 50 and the preview is redrawn
			// twice.
			this.updating = false;
		}
		private void trackHeight_ValueChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.Height = this.trackHeight.Value;

				// This mirrors trackWidth_ValueChanged. Raising updating first keeps trackWidth's
				// handler from running again for the value just copied in.
				if(this.chkSymmetric.Checked && this.trackWidth.Value != this.trackHeight.Value)
				{
					this.updating = true;
					this.clipartPen.Width = this.trackWidth.Value = this.trackHeight.Value;
					RefreshFilter();
				}
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.updating = false;
		}
		/// <summary>
		/// The work goes through SetBorderWidth so that a width of 0 forces fill on, as it does
		/// after the line style dialog.
		/// </summary>
		private void trackBorderWidth_ValueChanged(object sender, System.EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				SetBorderWidth();
				RefreshFilter();

			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void SetBorderWidth()
		{
			// The previous flag is restored instead of being cleared. Callers such as
			// btnLineStyle_Click already hold updating and must not have it reset in the middle of
			// their work.
			bool updatingOld = updating;
			updating = true;

			try
			{
				// With the track at 0 and Fill false, the pen and chkFill both become checked.
				// chkFill's handler does not run because updating is raised above.
				clipartPen.BorderWidth = (float)trackBorderWidth.Value;

				// A pen with no fill and a zero-width border would draw nothing, so fill is forced
				// on. chkFill_CheckedChanged keeps the same rule from the other side.
				if(clipartPen.Fill==false && clipartPen.BorderWidth==0)
					clipartPen.Fill = this.chkFill.Checked = true;
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			updating = updatingOld;
		}
		/// <summary>
		/// Like the other single-value handlers, this skips while updating, copies the control into
		/// the pen and redraws. Errors go to the developer error box and do not leave the event.
		/// </summary>
		private void trackShadowX_ValueChanged(object sender, System.EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				clipartPen.ShadowX = this.trackShadowX.Value;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void trackShadowY_ValueChanged(object sender, System.EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				this.clipartPen.ShadowY = this.trackShadowY.Value;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void trackAngle_ValueChanged(object sender, System.EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				this.clipartPen.Angle = this.trackAngle.Value;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void trackSpacing_ValueChanged(object sender, System.EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				this.clipartPen.Spacing = this.trackSpacing.Value;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void button1_Click(object sender, System.EventArgs e)
		{
			button_Click(button1);
		}
		private void btnBorderColor_Click(object sender, System.EventArgs e)
		{
			button_Click(btnBorderColor);
		}
		private void btnGapColor_Click(object sender, System.EventArgs e)
		{
			button_Click(btnGapColor);
		}
		private void btnShadowColor_Click(object sender, System.EventArgs e)
		{
			button_Click(btnShadowColor);
		}
		/// <summary>
		/// The pen is updated by each button's BackColorChanged handler whenever the button's
		/// colour changes. The current updating flag is handed to Util.SetColor with the shared
		/// dialog.
		/// </summary>
		private void button_Click(Button button)
		{
			Util.SetColor(updating, colorPickerForm, button);
		}
		private void ClipArtPenForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Mouse events only matter while a screen colour pick is active. The form captures the
			// mouse during a pick, so clicks outside it also arrive here.
			if(pickColor1==false && pickColor2==false && pickColor3==false && pickColor4==false)
				return;

			if(e.Button == MouseButtons.Left)
			{
				try
				{
					// A display DC is used so that pixels outside this window can be read too. It
					// is released right after the single read.
					IntPtr hdc = CreateDC("Display", null, null, IntPtr.Zero);
					Point pt = PointToScreen(new Point(e.X, e.Y));
					int color = GetPixel(hdc, pt.X, pt.Y);
					DeleteDC(hdc);

					// GetPixel returns a COLORREF with red in the low byte, green in the next and
					// blue in the third, so the bytes are unpacked in that order. For example
					// 0x00336699 gives red 0x99, green 0x66, blue 0x33.
					Color clr = Color.FromArgb(color & 0x000000FF, (color & 0x0000FF00) >> 8, (color & 0x00FF0000) >> 16);

					// Only one pick flag is set at a time. Changing the button colour raises its
					// BackColorChanged handler, which stores the colour in the pen.
					if(pickColor1 == true) 			button1.BackColor = clr;
					else if(pickColor2 == true) 	this.btnBorderColor.BackColor = clr;
					else if(pickColor3 == true) 	this.btnShadowColor.BackColor = clr;
					else if(pickColor4 == true) 	this.btnGapColor.BackColor = clr;
				}
				catch(Exception ex)
				{
					MyMsgBox.ErrorBoxDev(this, ex);
				}
			}
			// Any button ends picking mode. A right click cancels without taking a colour.
			this.pickColor1 = this.pickColor2 = this.pickColor3 = this.pickColor4 = false;
			// Capture is released so that later clicks reach the normal controls again.
			this.Capture = false;
			this.Cursor = Cursors.Default;
			// The sample is hidden until the next pick starts moving.
			this.colorPick.Visible = false;
		}
		private void ClipArtPenForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(pickColor1==false && pickColor2==false && pickColor3==false && pickColor4==false)
				return;
			try
			{
				IntPtr hdc = CreateDC("Display", null, null, IntPtr.Zero);
				Point pt = PointToScreen(new Point(e.X, e.Y));
				int color = GetPixel(hdc, pt.X, pt.Y);
				DeleteDC(hdc);

				// The sample follows the cursor offset by 16 pixels. It flips to the left or above
				// when it would run past the client edge.
				this.colorPick.Location = new Point(e.X+16 > this.ClientRectangle.Width - this.colorPick.Width ? e.X - this.colorPick.Width-16 : e.X + 16,
													e.Y+16 > this.ClientRectangle.Height - this.colorPick.Height ? e.Y - this.colorPick.Height-20 : e.Y + 16);
				// colorPick receives the raw COLORREF integer, not a converted Color.
				this.colorPick.color = color;
				this.colorPick.Visible = true;
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// Each pick button arms its own flag, and MouseDown maps that flag back to its colour
		/// button.
		/// </summary>
		private void btnPick1_Click(object sender, System.EventArgs e)
		{
			btnPick_Click(ref pickColor1);
		}
		private void btnPick2_Click(object sender, System.EventArgs e)
		{
			btnPick_Click(ref pickColor2);
		}
		private void btnPick3_Click(object sender, System.EventArgs e)
		{
			btnPick_Click(ref pickColor3);
		}
		private void btnPick4_Click(object sender, System.EventArgs e)
		{
			btnPick_Click(ref pickColor4);
		}
		/// <summary>
		/// The flag is passed by ref so each pick button can set its own field. Mouse capture lets
		/// the next click anywhere on the screen go to MouseDown.
		/// </summary>
		private void btnPick_Click(ref bool pickColor)
		{
			// Clicking the same pick button again while its pick is active changes nothing. Only
			// MouseDown ends the pick.
			if(pickColor == false)
			{
				pickColor = true;
				this.Capture = true;
				this.Cursor = this.cursorColorPick;
			}
		}
		/// <summary>
		/// Every route that changes button1's colour ends here: the picker dialog or a screen pick.
		/// </summary>
		private void button1_BackColorChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.Color1 = button1.BackColor;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// The line style dialog writes the border colour into the pen itself. It changes this
		/// button while updating is set, so this handler skips that change.
		/// </summary>
		private void btnBorderColor_BackColorChanged(object sender, EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				this.clipartPen.BorderColor = this.btnBorderColor.BackColor;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void btnGapColor_BackColorChanged(object sender, EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				this.clipartPen.GapColor = this.btnGapColor.BackColor;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void btnShadowColor_BackColorChanged(object sender, EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				this.clipartPen.ShadowColor = this.btnShadowColor.BackColor;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// In clip art mode the selected index is stored as is. Otherwise it is mapped through
		/// SHAPE_TYPE to a shape type before it is stored.
		/// </summary>
		private void cmbMethod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				if(this.clipartPen.ClipArt == true)
				{
					this.clipartPen.ClipArtIndex = this.cmbMethod.SelectedIndex;
				}
				else
				{
					this.clipartPen.Type = this.clipartPen.SHAPE_TYPE[this.cmbMethod.SelectedIndex];
				}
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void cmbOpacity_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				// The index is the percentage, because the list holds 0..100 in order.
				this.clipartPen.Opacity = this.cmbOpacity.SelectedIndex;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void chkAntialias_CheckedChanged(object sender, System.EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				this.clipartPen.Antialias = chkAntialias.Checked;
				this.RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void chkRandomColor_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.RandomColor = this.chkRandomColor.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void chkRandomBorderColor_CheckedChanged(object sender, EventArgs e)
		{
			if(updating == true)
				return;

			try
			{
				this.clipartPen.RandomBorderColor = this.chkRandomBorderColor.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void chkRandomAngle_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.RandomAngle = this.chkRandomAngle.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void chkRandomSpacing_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.RandomSpacing = this.chkRandomSpacing.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void chkRandomSize_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.RandomSize = this.chkRandomSize.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// There is no updating check here. The Filter setter never sets chkSymmetric, so only the
		/// user reaches this.
		/// </summary>
		private void chkSymmetric_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(this.chkSymmetric.Checked && this.trackWidth.Value != this.trackHeight.Value)
				{
					this.updating = true;
					// Both dimensions take the larger of the two values, so switching the lock on
					// never shrinks the shape. For example, width 40 and height 90 both become 90.
					this.clipartPen.Width = this.trackWidth.Value = this.clipartPen.Height = this.trackHeight.Value = Math.Max(this.trackWidth.Value, this.trackHeight.Value);
					RefreshFilter();
				}
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			// The flag is cleared even when no copy was needed.
			this.updating = false;
		}
		private void chkFill_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.Fill = this.chkFill.Checked;
				// This is the counterpart of SetBorderWidth. Turning fill off while the border
				// width is 0 would leave nothing visible, so the border width is raised to 1.
				if(clipartPen.Fill==false && clipartPen.BorderWidth==0)
				{
					this.updating = true;
					// The track is raised to 1 with updating set, so trackBorderWidth_ValueChanged
					// does not run SetBorderWidth again.
					this.clipartPen.BorderWidth = this.trackBorderWidth.Value = 1;
				}
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.updating = false;
		}
		private void chkCurve_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			// A wait cursor covers the redraw, which can be slow for curves.
			this.Cursor = Cursors.WaitCursor;
			try
			{
				clipartPen.Curve = this.chkCurve.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void cmbMethod_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Item drawing is skipped while the form is updating. The combo is invalidated again
			// by RefreshFilter once updating is cleared.
			if(updating == true || e.Index==-1)
				return;

			try
			{
				Rectangle rect = e.Bounds;

				// A fresh Random is made for each item, so with random colours on, every repaint
				// of the list shows new colours.
				Random generator = new Random();

				// The one Shape is shared by all items, so every setting the picture depends on is
				// assigned again here before each Draw.
				shape.ClipArt = clipartPen.ClipArt;

				if(this.clipartPen.ClipArt == true)
					shape.ClipArtIndex = e.Index;
				else
					shape.Type = clipartPen.SHAPE_TYPE[e.Index];

				// Each item shows one plain 80-pixel shape with the pen's colours, and with no
				// background, shadow or gradients.
				shape.Background = shape.Outline = shape.D3Effect = shape.Shadow = false;
                shape.Count = 1;
				shape.FillOut = false;

				shape.Color1 = clipartPen.RandomColor ? PMS.RandomColor(generator, false) : clipartPen.Color1;
				shape.BorderColor = clipartPen.RandomBorderColor ? PMS.RandomColor(generator, false) : clipartPen.BorderColor;
				// The gap colour follows the random border colour setting, not a separate random
				// option.
				shape.GapColor = clipartPen.RandomBorderColor ? PMS.RandomColor(generator, false) : clipartPen.GapColor;

				// The pen's line style, such as its dash pattern, is copied onto the picture's pen
				// so that item outlines follow the chosen line style.
				MyGraphics.CopyPenProperties(shape.brushPen.pen, clipartPen.brushPen.pen);

				shape.Fill = clipartPen.Fill;
				shape.Angle = clipartPen.Angle;
				shape.Antialias = clipartPen.Antialias;
				shape.Curve = clipartPen.Curve;
				shape.Opacity = clipartPen.Opacity;

				shape.Width = shape.Height = 80;
				shape.UseGradient1 = shape.UseGradient2 = shape.UseGradient3 = false;

				if(clipartPen.BorderWidth > 0)
				{
					shape.Border = true;
					// The border is capped at 4 so that thick borders do not swamp the small item
					// picture.
					shape.BorderWidth = Math.Min(4, clipartPen.BorderWidth);
				}
				else
					shape.Border = false;

				// The square is drawn at the item height minus a 2-pixel margin on each side.
				RectangleF rectF = new RectangleF(rect.X + 2, rect.Y + 2, rect.Height - 4, rect.Height - 4);

				// With ItemHeight 80 the square is 76 by 76, placed at (X + 2, Y + 2).
				shape.Draw(e.Graphics, rectF);
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			// Assigning the pen to itself runs the Filter setter again, which reloads every
			// control from the pen.
			Filter = Filter;
		}

		private void chkShadow_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			try
			{
				this.clipartPen.Shadow = this.chkShadow.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// The shadow opacity list holds 0..100, so the index goes straight into the pen.
		/// </summary>
		private void cmbShadowOpacity_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(updating == true)
				return;

			Cursor = Cursors.WaitCursor;

			try
			{
				this.clipartPen.ShadowOpacity = this.cmbShadowOpacity.SelectedIndex;
				// Assigning the same colour normally raises no BackColorChanged, so this mainly
				// keeps the button in line with the pen.
				this.btnShadowColor.BackColor = this.clipartPen.ShadowColor;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}

			Cursor = Cursors.Default;
		}
		/// <summary>
		/// The list is rebuilt before the redraw so its items and selection belong to the new mode,
		/// clip art items or built-in shapes.
		/// </summary>
		private void chkClipArt_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipartPen.ClipArt = this.chkClipArt.Checked;
				UpdateComboBox();
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void picClipArt_Click(object sender, System.EventArgs e)
		{
			// Flipping the checkbox raises chkClipArt_CheckedChanged, which does the actual
			// switch.
			this.chkClipArt.Checked = !this.chkClipArt.Checked;
		}
		private void chkRandomShape_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.updating == true)
				return;

			this.Cursor = Cursors.WaitCursor;
			try
			{
				// The flag goes only into the pen. The list picture does not depend on it.
				this.clipartPen.RandomShape = this.chkRandomShape.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void btnLineStyle_Click(object sender, EventArgs e)
		{
			try
			{
				// The help delegate lets the dialog open help through the main form.
				if(this.lineStyleForm == null)
					this.lineStyleForm = new LineStyleForm(ToolTipForm.staticVariables, new HelpDelegate(FormMain.ShowHelp));

				// The dialog starts from the pen's current line settings and the antialias choice.
				this.lineStyleForm.Init(this.clipartPen.brushPen, this.chkAntialias.Checked);

				if(this.lineStyleForm.ShowDialog() == DialogResult.OK)
				{
					Cursor = Cursors.WaitCursor;

					updating = true;
					try
					{
						BrushPen brushPen = clipartPen.brushPen;

						// The old pen is disposed before being replaced because the pen holds GDI+
						// resources. The dialog's pen is cloned so the pen here does not share the
						// dialog's object.
						if(brushPen.pen != null)
							brushPen.pen.Dispose();

						brushPen.pen = (Pen)lineStyleForm.pen.Clone();

						// Round joins get round caps so dash ends match the corners. Other joins
						// get flat caps.
						brushPen.pen.StartCap = brushPen.pen.EndCap = (brushPen.pen.LineJoin  == LineJoin.Round ? LineCap.Round : LineCap.Flat);

						// Both colours go into the pen directly. The buttons change while updating
						// is set, so their handlers skip.
						this.clipartPen.BorderColor = this.btnBorderColor.BackColor = lineStyleForm.colorAndPicker1.Color;
						this.clipartPen.GapColor = this.btnGapColor.BackColor = lineStyleForm.colorAndPicker2.Color;

						// The dialog's gap and stitch settings are copied into the pen's BrushPen.
						brushPen.UseGapColor = lineStyleForm.chkGapColor.Checked;
						brushPen.Stitch = lineStyleForm.chkStitch.Checked;
						brushPen.StitchColor = lineStyleForm.colorAndPicker3.Color;

						// The track is set while updating is true, so its handler is skipped.
						// SetBorderWidth is called directly to copy the width and apply the fill
						// rule.
						this.trackBorderWidth.Value = (int)lineStyleForm.pen.Width;
						this.SetBorderWidth();

						RefreshFilter();
					}
					catch(Exception ex)
					{
						MyMsgBox.ErrorBoxDev(this, ex);
					}
				}
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			// These are reset even when the dialog was cancelled. They were only changed on the OK
			// path.
			updating = false;
			// The wait cursor from the OK path is reset here, after the inner try.
			Cursor = Cursors.Default;
		}

	}
}
