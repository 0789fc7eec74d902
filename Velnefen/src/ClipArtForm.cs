/*
 * A Windows Forms dialog that edits a ClipArt filter and shows its result in a preview control.
 * The Filter setter copies the filter's settings into the controls, and each control handler
 * writes one setting back into clipArt and calls RefreshFilter to re-render the preview. The
 * shared updating flag marks changes made by code, so handlers return early instead of writing
 * back. A handler that must change a second control raises updating itself and clears it
 * afterwards. Colour picking arms a flag and captures the mouse: MouseMove shows a magnifier with
 * the screen pixel under the cursor, and MouseDown takes that colour and ends picking. Filter must
 * be set before the user touches any control, because most handlers use clipArt and imgDummy
 * without a null check.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using AdobeColorPicker;
using RenleZa;
using RenleZa.Controls;
using EventHandler = System.EventHandler;
namespace Velnefen
{
	/// <summary>
	/// Handlers change the object passed to Filter directly, not a copy. OK and Cancel only set
	/// DialogResult through their designer properties.
	/// </summary>
	public class ClipArtForm : Form
	{
		/// <summary>
		/// formMain is kept so btnClipArt_Click can call LoadClipart after the clip art set is
		/// reorganised.
		/// </summary>
		public ClipArtForm(FormMain formMain)
		{
			this.InitializeComponent();
			new SortTabIndex().Sort(this);
			// The colour magnifier is brought to the front so it draws above the preview and the
			// panels while picking.
			this.colorPick.BringToFront();
			Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.NEW_CLIP_ART);
			Utility.SetWindowSize(this, false);
			try
			{
				this.formMain = formMain;
				Utility.InitTabControl(this.tabControlEffects);
				// The cursor read here is shown only while a colour pick is armed, in
				// btnPick_Click.
				this.cursorColorPick = RenleZa.Settings.CURSOR_COLORPICKER;
				this.colorPick.Visible = false;
				// These ranges override the designer minimums of 1. Shadow offsets can be
				// negative, from -200 to 200.
				this.trackWidth.Minimum = 0;
				this.trackWidth.Maximum = 100;
				this.trackHeight.Minimum = 0;
				this.trackHeight.Maximum = 100;
				this.trackShadowX.Minimum = -200;
				this.trackShadowX.Maximum = 200;
				this.trackShadowY.Minimum = -200;
				this.trackShadowY.Maximum = 200;
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// These static wrappers forward to Gdi32 and are used only by the two mouse handlers. Each
		/// CreateDC there is paired with DeleteDC right after one GetPixel.
		/// </summary>
		public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }
		public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }
		public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		/// <summary>
		/// panel2 is docked to the bottom and holds panel1, which ResizeForm centres. The preview
		/// fills the rest of the form. colorPick is added to Controls first, so it is at the front
		/// of the z-order. lblAddClipArt shares btnClipArt's click handler. The Minimum values set
		/// here for the width, height and shadow sliders are replaced in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.cancelButton = new Button();
			this.listMethod = new ListBox();
			this.okButton = new Button();
			this.tabControlEffects = new TabControl();
			this.tabPageGeneral = new TabPage();
			this.lblAddClipArt = new Label();
			this.trackBlur = new MyTrackbar();
			this.txtImage1 = new TextBox();
			this.btnRandom = new ButtonRandom();
			this.lblRandom = new Label();
			this.btnPick2 = new ButtonPick();
			this.btnOpen = new ButtonFolder();
			this.btnClipArt = new ButtonClipArt();
			this.chkImage1 = new CheckBox();
			this.pictureBox1 = new PictureBox();
			this.picGradient2 = new PictureBox();
			this.trackHeight = new MyTrackbar();
			this.button2 = new Button();
			this.label4 = new Label();
			this.chkGradient2 = new CheckBox();
			this.picGradient1 = new PictureBox();
			this.chkBackground = new CheckBox();
			this.button1 = new Button();
			this.trackWidth = new MyTrackbar();
			this.chkGradient1 = new CheckBox();
			this.chkSymmetric = new CheckBox();
			this.btnPick1 = new ButtonPick();
			this.tabPageFlip = new TabPage();
			this.chkFilpHorizontal = new CheckBox();
			this.chkFilpVertical = new CheckBox();
			this.tabPageShadow = new TabPage();
			this.chkShadow = new CheckBox();
			this.trackShadowBlur = new MyTrackbar();
			this.trackShadowStrength = new MyTrackbar();
			this.trackShadowX = new MyTrackbar();
			this.trackShadowY = new MyTrackbar();
			this.panel2 = new Panel();
			this.colorPick = new ColorPick();
			this.preview = new RenleZa.Preview();
			this.panel1.SuspendLayout();
			this.tabControlEffects.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.btnRandom).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.btnPick2).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.btnOpen).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.btnClipArt).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.picGradient2).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.picGradient1).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.btnPick1).BeginInit();
			this.tabPageFlip.SuspendLayout();
			this.tabPageShadow.SuspendLayout();
			this.panel2.SuspendLayout();
			base.SuspendLayout();
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.listMethod);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Controls.Add(this.tabControlEffects);
			this.panel1.Location = new System.Drawing.Point(32, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(931, 360);
			this.panel1.TabIndex = 1;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(468, 324);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			this.listMethod.BorderStyle = BorderStyle.FixedSingle;
			this.listMethod.ColumnWidth = 100;
			this.listMethod.DrawMode = DrawMode.OwnerDrawFixed;
			this.listMethod.IntegralHeight = false;
			this.listMethod.ItemHeight = 48;
			this.listMethod.Location = new System.Drawing.Point(10, 128);
			this.listMethod.MultiColumn = true;
			this.listMethod.Name = "listMethod";
			this.listMethod.Size = new System.Drawing.Size(912, 189);
			this.listMethod.TabIndex = 62;
			this.listMethod.DrawItem += new DrawItemEventHandler(this.listMethod_DrawItem);
			this.listMethod.SelectedIndexChanged += new EventHandler(this.listMethod_SelectedIndexChanged);
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(362, 324);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			this.tabControlEffects.Controls.Add(this.tabPageGeneral);
			this.tabControlEffects.Controls.Add(this.tabPageFlip);
			this.tabControlEffects.Controls.Add(this.tabPageShadow);
			this.tabControlEffects.Location = new System.Drawing.Point(10, 9);
			this.tabControlEffects.Name = "tabControlEffects";
			this.tabControlEffects.SelectedIndex = 0;
			this.tabControlEffects.Size = new System.Drawing.Size(912, 115);
			this.tabControlEffects.TabIndex = 62;
			this.tabPageGeneral.Controls.Add(this.lblAddClipArt);
			this.tabPageGeneral.Controls.Add(this.trackBlur);
			this.tabPageGeneral.Controls.Add(this.txtImage1);
			this.tabPageGeneral.Controls.Add(this.btnRandom);
			this.tabPageGeneral.Controls.Add(this.lblRandom);
			this.tabPageGeneral.Controls.Add(this.btnPick2);
			this.tabPageGeneral.Controls.Add(this.btnOpen);
			this.tabPageGeneral.Controls.Add(this.btnClipArt);
			this.tabPageGeneral.Controls.Add(this.chkImage1);
			this.tabPageGeneral.Controls.Add(this.pictureBox1);
			this.tabPageGeneral.Controls.Add(this.picGradient2);
			this.tabPageGeneral.Controls.Add(this.trackHeight);
			this.tabPageGeneral.Controls.Add(this.button2);
			this.tabPageGeneral.Controls.Add(this.label4);
			this.tabPageGeneral.Controls.Add(this.chkGradient2);
			this.tabPageGeneral.Controls.Add(this.picGradient1);
			this.tabPageGeneral.Controls.Add(this.chkBackground);
			this.tabPageGeneral.Controls.Add(this.button1);
			this.tabPageGeneral.Controls.Add(this.trackWidth);
			this.tabPageGeneral.Controls.Add(this.chkGradient1);
			this.tabPageGeneral.Controls.Add(this.chkSymmetric);
			this.tabPageGeneral.Controls.Add(this.btnPick1);
			this.tabPageGeneral.Location = new System.Drawing.Point(4, 29);
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.Size = new System.Drawing.Size(904, 82);
			this.tabPageGeneral.TabIndex = 5;
			this.tabPageGeneral.Text = "General";
			this.lblAddClipArt.AutoSize = true;
			this.lblAddClipArt.BackColor = System.Drawing.Color.Transparent;
			this.lblAddClipArt.Location = new System.Drawing.Point(348, 48);
			this.lblAddClipArt.Name = "lblAddClipArt";
			this.lblAddClipArt.Size = new System.Drawing.Size(123, 20);
			this.lblAddClipArt.TabIndex = 125;
			this.lblAddClipArt.Text = "Organize Clip Art";
			this.lblAddClipArt.Click += new EventHandler(this.btnClipArt_Click);
			this.trackBlur.BackColor = System.Drawing.SystemColors.Control;
			this.trackBlur.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.trackBlur.GradientColor1 = System.Drawing.Color.Black;
			this.trackBlur.GradientColor2 = System.Drawing.Color.White;
			this.trackBlur.Location = new System.Drawing.Point(316, 8);
			this.trackBlur.Name = "trackBlur";
			this.trackBlur.Size = new System.Drawing.Size(259, 32);
			this.trackBlur.TabIndex = 127;
			this.trackBlur.Value = 1;
			this.trackBlur.SliderMouseUp += new EventHandler(this.trackBlur_SliderMouseUp);
			this.txtImage1.Location = new System.Drawing.Point(484, 44);
			this.txtImage1.Name = "txtImage1";
			this.txtImage1.ReadOnly = true;
			this.txtImage1.Size = new System.Drawing.Size(29, 27);
			this.txtImage1.TabIndex = 118;
			this.txtImage1.Visible = false;
			this.btnRandom.BackColor = System.Drawing.Color.Transparent;
			this.btnRandom.Location = new System.Drawing.Point(868, 44);
			this.btnRandom.Name = "btnRandom";
			this.btnRandom.Size = new System.Drawing.Size(28, 28);
			this.btnRandom.TabIndex = 128;
			this.btnRandom.Click += new EventHandler(this.btnRandom_Click);
			this.lblRandom.AutoSize = true;
			this.lblRandom.Location = new System.Drawing.Point(780, 48);
			this.lblRandom.Name = "lblRandom";
			this.lblRandom.Size = new System.Drawing.Size(65, 20);
			this.lblRandom.TabIndex = 122;
			this.lblRandom.Text = "Random";
			this.lblRandom.Click += new EventHandler(this.lblRandom_Click);
			this.btnPick2.BackColor = System.Drawing.Color.Transparent;
			this.btnPick2.Location = new System.Drawing.Point(684, 44);
			this.btnPick2.Name = "btnPick2";
			this.btnPick2.Size = new System.Drawing.Size(28, 28);
			this.btnPick2.TabIndex = 126;
			this.btnPick2.Click += new EventHandler(this.btnPick2_Click);
			this.btnOpen.BackColor = System.Drawing.Color.Transparent;
			this.btnOpen.Location = new System.Drawing.Point(868, 8);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(28, 28);
			this.btnOpen.TabIndex = 129;
			this.btnOpen.Click += new EventHandler(this.btnOpen_Click);
			this.btnClipArt.BackColor = System.Drawing.Color.Transparent;
			this.btnClipArt.Location = new System.Drawing.Point(312, 44);
			this.btnClipArt.Name = "btnClipArt";
			this.btnClipArt.Size = new System.Drawing.Size(28, 28);
			this.btnClipArt.TabIndex = 129;
			this.btnClipArt.Click += new EventHandler(this.btnClipArt_Click);
			this.chkImage1.Location = new System.Drawing.Point(780, 12);
			this.chkImage1.Name = "chkImage1";
			this.chkImage1.Size = new System.Drawing.Size(82, 23);
			this.chkImage1.TabIndex = 119;
			this.chkImage1.Text = "Strutura";
			this.chkImage1.CheckedChanged += new EventHandler(this.chkImage1_CheckedChanged);
			this.pictureBox1.Image = global::Velnefen.Properties.Resources.lock_24;
			this.pictureBox1.Location = new System.Drawing.Point(260, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(24, 24);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 113;
			this.pictureBox1.TabStop = false;
			this.picGradient2.BorderStyle = BorderStyle.FixedSingle;
			this.picGradient2.Location = new System.Drawing.Point(744, 44);
			this.picGradient2.Name = "picGradient2";
			this.picGradient2.Size = new System.Drawing.Size(28, 28);
			this.picGradient2.TabIndex = 112;
			this.picGradient2.TabStop = false;
			this.picGradient2.Click += new EventHandler(this.picGradient2_Click);
			this.trackHeight.BackColor = System.Drawing.SystemColors.Control;
			this.trackHeight.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.trackHeight.GradientColor1 = System.Drawing.Color.Black;
			this.trackHeight.GradientColor2 = System.Drawing.Color.White;
			this.trackHeight.Location = new System.Drawing.Point(8, 40);
			this.trackHeight.Minimum = 1;
			this.trackHeight.Name = "trackHeight";
			this.trackHeight.Size = new System.Drawing.Size(248, 28);
			this.trackHeight.TabIndex = 92;
			this.trackHeight.Value = 1;
			this.trackHeight.SliderMouseUp += new EventHandler(this.trackHeight_SliderMouseUp);
			this.button2.FlatStyle = FlatStyle.Flat;
			this.button2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.button2.Location = new System.Drawing.Point(648, 44);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(28, 28);
			this.button2.TabIndex = 103;
			this.button2.BackColorChanged += new EventHandler(this.button2_BackColorChanged);
			this.button2.Click += new EventHandler(this.button2_Click);
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(590, 14);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(45, 20);
			this.label4.TabIndex = 70;
			this.label4.Text = "Color";
			this.chkGradient2.Location = new System.Drawing.Point(720, 46);
			this.chkGradient2.Name = "chkGradient2";
			this.chkGradient2.Size = new System.Drawing.Size(19, 19);
			this.chkGradient2.TabIndex = 111;
			this.chkGradient2.CheckedChanged += new EventHandler(this.chkGradient2_CheckedChanged);
			this.picGradient1.BorderStyle = BorderStyle.FixedSingle;
			this.picGradient1.Location = new System.Drawing.Point(744, 8);
			this.picGradient1.Name = "picGradient1";
			this.picGradient1.Size = new System.Drawing.Size(28, 28);
			this.picGradient1.TabIndex = 108;
			this.picGradient1.TabStop = false;
			this.picGradient1.Click += new EventHandler(this.picGradient1_Click);
			this.chkBackground.Location = new System.Drawing.Point(520, 48);
			this.chkBackground.Name = "chkBackground";
			this.chkBackground.Size = new System.Drawing.Size(124, 23);
			this.chkBackground.TabIndex = 105;
			this.chkBackground.Text = "Background";
			this.chkBackground.UseVisualStyleBackColor = true;
			this.chkBackground.CheckedChanged += new EventHandler(this.chkBackground_CheckedChanged);
			this.button1.FlatStyle = FlatStyle.Flat;
			this.button1.Location = new System.Drawing.Point(648, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(28, 28);
			this.button1.TabIndex = 66;
			this.button1.BackColorChanged += new EventHandler(this.button1_BackColorChanged);
			this.button1.Click += new EventHandler(this.button1_Click);
			this.trackWidth.BackColor = System.Drawing.SystemColors.Control;
			this.trackWidth.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.trackWidth.GradientColor1 = System.Drawing.Color.Black;
			this.trackWidth.GradientColor2 = System.Drawing.Color.White;
			this.trackWidth.Location = new System.Drawing.Point(8, 8);
			this.trackWidth.Minimum = 1;
			this.trackWidth.Name = "trackWidth";
			this.trackWidth.Size = new System.Drawing.Size(248, 28);
			this.trackWidth.TabIndex = 89;
			this.trackWidth.Value = 1;
			this.trackWidth.SliderMouseUp += new EventHandler(this.trackWidth_SliderMouseUp);
			this.trackWidth.Load += new EventHandler(this.trackWidth_Load);
			this.chkGradient1.Location = new System.Drawing.Point(720, 14);
			this.chkGradient1.Name = "chkGradient1";
			this.chkGradient1.Size = new System.Drawing.Size(19, 18);
			this.chkGradient1.TabIndex = 107;
			this.chkGradient1.CheckedChanged += new EventHandler(this.chkGradient1_CheckedChanged);
			this.chkSymmetric.Checked = true;
			this.chkSymmetric.CheckState = CheckState.Checked;
			this.chkSymmetric.Location = new System.Drawing.Point(288, 28);
			this.chkSymmetric.Name = "chkSymmetric";
			this.chkSymmetric.Size = new System.Drawing.Size(19, 17);
			this.chkSymmetric.TabIndex = 100;
			this.chkSymmetric.CheckedChanged += new EventHandler(this.chkSymmetric_CheckedChanged);
			this.btnPick1.BackColor = System.Drawing.Color.Transparent;
			this.btnPick1.Location = new System.Drawing.Point(684, 8);
			this.btnPick1.Name = "btnPick1";
			this.btnPick1.Size = new System.Drawing.Size(28, 28);
			this.btnPick1.TabIndex = 72;
			this.btnPick1.Click += new EventHandler(this.btnPick1_Click);
			this.tabPageFlip.BackColor = System.Drawing.Color.Transparent;
			this.tabPageFlip.Controls.Add(this.chkFilpHorizontal);
			this.tabPageFlip.Controls.Add(this.chkFilpVertical);
			this.tabPageFlip.Location = new System.Drawing.Point(4, 25);
			this.tabPageFlip.Name = "tabPageFlip";
			this.tabPageFlip.Size = new System.Drawing.Size(904, 86);
			this.tabPageFlip.TabIndex = 6;
			this.tabPageFlip.Text = "Flip";
			this.tabPageFlip.UseVisualStyleBackColor = true;
			this.chkFilpHorizontal.AutoSize = true;
			this.chkFilpHorizontal.Location = new System.Drawing.Point(12, 12);
			this.chkFilpHorizontal.Name = "chkFilpHorizontal";
			this.chkFilpHorizontal.Size = new System.Drawing.Size(126, 24);
			this.chkFilpHorizontal.TabIndex = 104;
			this.chkFilpHorizontal.Text = "Flip horizontal";
			this.chkFilpHorizontal.UseVisualStyleBackColor = true;
			this.chkFilpHorizontal.CheckedChanged += new EventHandler(this.chkFilpHorizontal_CheckedChanged);
			this.chkFilpVertical.AutoSize = true;
			this.chkFilpVertical.Location = new System.Drawing.Point(12, 40);
			this.chkFilpVertical.Name = "chkFilpVertical";
			this.chkFilpVertical.Size = new System.Drawing.Size(107, 24);
			this.chkFilpVertical.TabIndex = 105;
			this.chkFilpVertical.Text = "Flip vertical";
			this.chkFilpVertical.UseVisualStyleBackColor = true;
			this.chkFilpVertical.CheckedChanged += new EventHandler(this.chkFilpVertical_CheckedChanged);
			this.tabPageShadow.BackColor = System.Drawing.Color.Transparent;
			this.tabPageShadow.Controls.Add(this.chkShadow);
			this.tabPageShadow.Controls.Add(this.trackShadowBlur);
			this.tabPageShadow.Controls.Add(this.trackShadowStrength);
			this.tabPageShadow.Controls.Add(this.trackShadowX);
			this.tabPageShadow.Controls.Add(this.trackShadowY);
			this.tabPageShadow.Location = new System.Drawing.Point(4, 25);
			this.tabPageShadow.Name = "tabPageShadow";
			this.tabPageShadow.Size = new System.Drawing.Size(904, 86);
			this.tabPageShadow.TabIndex = 2;
			this.tabPageShadow.Text = "Shadow";
			this.tabPageShadow.UseVisualStyleBackColor = true;
			this.chkShadow.AutoSize = true;
			this.chkShadow.Location = new System.Drawing.Point(12, 12);
			this.chkShadow.Name = "chkShadow";
			this.chkShadow.Size = new System.Drawing.Size(84, 24);
			this.chkShadow.TabIndex = 106;
			this.chkShadow.Text = "Shadow";
			this.chkShadow.UseVisualStyleBackColor = true;
			this.chkShadow.CheckedChanged += new EventHandler(this.chkShadow_CheckedChanged);
			this.trackShadowBlur.BackColor = System.Drawing.SystemColors.Control;
			this.trackShadowBlur.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.trackShadowBlur.GradientColor1 = System.Drawing.Color.Black;
			this.trackShadowBlur.GradientColor2 = System.Drawing.Color.White;
			this.trackShadowBlur.Location = new System.Drawing.Point(557, 42);
			this.trackShadowBlur.Name = "trackShadowBlur";
			this.trackShadowBlur.Size = new System.Drawing.Size(336, 23);
			this.trackShadowBlur.TabIndex = 150;
			this.trackShadowBlur.Value = 50;
			this.trackShadowBlur.SliderMouseUp += new EventHandler(this.trackShadowBlur_SliderMouseUp);
			this.trackShadowStrength.BackColor = System.Drawing.SystemColors.Control;
			this.trackShadowStrength.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.trackShadowStrength.GradientColor1 = System.Drawing.Color.Black;
			this.trackShadowStrength.GradientColor2 = System.Drawing.Color.White;
			this.trackShadowStrength.Location = new System.Drawing.Point(557, 9);
			this.trackShadowStrength.Name = "trackShadowStrength";
			this.trackShadowStrength.Size = new System.Drawing.Size(336, 23);
			this.trackShadowStrength.TabIndex = 152;
			this.trackShadowStrength.Value = 50;
			this.trackShadowStrength.SliderMouseUp += new EventHandler(this.trackShadowStrength_SliderMouseUp);
			this.trackShadowX.BackColor = System.Drawing.SystemColors.Control;
			this.trackShadowX.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.trackShadowX.GradientColor1 = System.Drawing.Color.Black;
			this.trackShadowX.GradientColor2 = System.Drawing.Color.White;
			this.trackShadowX.Location = new System.Drawing.Point(163, 9);
			this.trackShadowX.Minimum = 1;
			this.trackShadowX.Name = "trackShadowX";
			this.trackShadowX.Size = new System.Drawing.Size(336, 23);
			this.trackShadowX.TabIndex = 103;
			this.trackShadowX.Value = 3;
			this.trackShadowX.SliderMouseUp += new EventHandler(this.trackShadowX_SliderMouseUp);
			this.trackShadowY.BackColor = System.Drawing.SystemColors.Control;
			this.trackShadowY.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.trackShadowY.GradientColor1 = System.Drawing.Color.Black;
			this.trackShadowY.GradientColor2 = System.Drawing.Color.White;
			this.trackShadowY.Location = new System.Drawing.Point(163, 42);
			this.trackShadowY.Minimum = 1;
			this.trackShadowY.Name = "trackShadowY";
			this.trackShadowY.Size = new System.Drawing.Size(336, 23);
			this.trackShadowY.TabIndex = 107;
			this.trackShadowY.Value = 3;
			this.trackShadowY.SliderMouseUp += new EventHandler(this.trackShadowY_SliderMouseUp);
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 340);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(1009, 360);
			this.panel2.TabIndex = 63;
			this.colorPick.BackColor = System.Drawing.SystemColors.Control;
			this.colorPick.BorderStyle = BorderStyle.FixedSingle;
			this.colorPick.color = 0;
			this.colorPick.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.colorPick.Location = new System.Drawing.Point(348, 112);
			this.colorPick.Name = "colorPick";
			this.colorPick.Size = new System.Drawing.Size(292, 82);
			this.colorPick.TabIndex = 6;
			this.colorPick.Visible = false;
			this.preview.Cursor = Cursors.Default;
			this.preview.Dock = DockStyle.Fill;
			this.preview.Filter = null;
			this.preview.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.preview.Image = null;
			this.preview.Location = new System.Drawing.Point(0, 0);
			this.preview.Name = "preview";
			this.preview.Size = new System.Drawing.Size(1009, 340);
			this.preview.TabIndex = 2;
			this.preview.RefreshControls += new RefreshControlsEventHandler(this.preview_RefreshControls);
			this.preview.Help += new EventHandler(this.preview_Help);
			this.preview.RandomValues += new EventHandler(this.preview_RandomValues);
			this.preview.RefreshForm += new EventHandler(this.preview_RefreshForm);
			base.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			base.ClientSize = new System.Drawing.Size(1009, 700);
			base.Controls.Add(this.colorPick);
			base.Controls.Add(this.preview);
			base.Controls.Add(this.panel2);
			this.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			base.Name = "ClipArtForm";
			this.ShowIcon = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Clip Art Extra";
			base.Load += new EventHandler(this.ClipArtForm_Load);
			base.MouseDown += new MouseEventHandler(this.ClipArtForm_MouseDown);
			base.MouseMove += new MouseEventHandler(this.ClipArtForm_MouseMove);
			base.Resize += new EventHandler(this.ClipArtForm_Resize);
			this.panel1.ResumeLayout(false);
			this.tabControlEffects.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.btnRandom).EndInit();
			((System.ComponentModel.ISupportInitialize)this.btnPick2).EndInit();
			((System.ComponentModel.ISupportInitialize)this.btnOpen).EndInit();
			((System.ComponentModel.ISupportInitialize)this.btnClipArt).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
			((System.ComponentModel.ISupportInitialize)this.picGradient2).EndInit();
			((System.ComponentModel.ISupportInitialize)this.picGradient1).EndInit();
			((System.ComponentModel.ISupportInitialize)this.btnPick1).EndInit();
			this.tabPageFlip.ResumeLayout(false);
			this.tabPageFlip.PerformLayout();
			this.tabPageShadow.ResumeLayout(false);
			this.tabPageShadow.PerformLayout();
			this.panel2.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		/// <summary>
		/// Resizing only recentres panel1. The preview and panel2 follow their Dock settings.
		/// </summary>
		private void ClipArtForm_Resize(object sender, EventArgs e)
		{
			this.ResizeForm();
		}
		/// <summary>
		/// All visible text is looked up through LP with the language from the shared static
		/// variables, so this must run to replace the designer texts. The four trackbars get their
		/// captions through their own Init.
		/// </summary>
		public void Init()
		{
			this.language = ToolTipForm.staticVariables.language;
			this.cancelButton.Text = LP.Text(this.language, LanguageItem.CANCEL);
			this.preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);
			this.tabPageGeneral.Text = LP.Text(this.language, LanguageItem.GENERAL);
			this.trackWidth.Init(this.language, LanguageItem.WIDTH);
			this.trackHeight.Init(this.language, LanguageItem.HEIGHT);
			this.trackBlur.Init(this.language, LanguageItem.BLUR);
			this.lblAddClipArt.Text = LP.Name(this.language, EffectType.ORGANIZE_CLIP_ART);
			this.lblRandom.Text = LP.Text(this.language, LanguageItem.RANDOM);
			this.chkImage1.Text = LP.Text(this.language, LanguageItem.IMAGE);
			this.label4.Text = LP.Text(this.language, LanguageItem.COLOR);
			this.chkBackground.Text = LP.Text(this.language, LanguageItem.BACKGROUND);
			this.tabPageFlip.Text = LP.Text(this.language, LanguageItem.FLIP);
			this.chkFilpHorizontal.Text = LP.Name(this.language, EffectType.FLIP_HORIZONTAL);
			this.chkFilpVertical.Text = LP.Name(this.language, EffectType.FLIP_VERTICAL);
			this.tabPageShadow.Text = LP.Text(this.language, LanguageItem.SHADOW);
			this.chkShadow.Text = LP.Text(this.language, LanguageItem.SHADOW);
			this.trackShadowX.Init(this.language, LanguageItem.X);
			this.trackShadowY.Init(this.language, LanguageItem.Y);
			this.trackShadowBlur.Init(this.language, LanguageItem.BLUR);
			this.trackShadowStrength.Init(this.language, LanguageItem.STRENGTH);
			this.Text = LP.Name(this.language, EffectType.NEW_CLIP_ART);
		}
		/// <summary>
		/// Zoom100 runs after every new image, so the preview always opens at actual size.
		/// </summary>
		public Bitmap Image
		{
			set
			{
				this.preview.Image = value;
				this.preview.Zoom100();
			}
		}
		/// <summary>
		/// The getter returns the same object the handlers modify, so the caller sees every edit.
		/// </summary>
		public ClipArt Filter
		{
			get
			{
				return this.clipArt;
			}
			set
			{
				// While updating is true, the control events raised by the assignments below
				// return early. Without it, each assignment would write back into clipArt and
				// refresh the preview again.
				this.updating = true;
				try
				{
					this.clipArt = (ClipArt)value;
					this.listMethod.Items.Clear();
					// The list holds one item per clip art shape. The item text is only the index
					// as a string, because DrawItem paints each cell from clipArtItems by that
					// index.
					for (int i = 0; i < this.clipArt.clipArtItems.Count; i++)
					{
						this.listMethod.Items.Add(i.ToString());
					}
					// Setting SelectedIndex needs the item list filled first. The index has to be
					// below clipArtItems.Count.
					this.listMethod.SelectedIndex = this.clipArt.ClipArtIndex;
					// Equal ColumnWidth and ItemHeight of 48 give square cells. DrawItem's inset
					// is sized for them.
					this.listMethod.ColumnWidth = (this.listMethod.ItemHeight = 48);
					this.chkFilpHorizontal.Checked = this.clipArt.FlipX;
					this.chkFilpVertical.Checked = this.clipArt.FlipY;
					this.trackWidth.Value = this.clipArt.Width;
					this.trackHeight.Value = this.clipArt.Height;
					this.trackBlur.Value = this.clipArt.Blur;
					this.button1.BackColor = this.clipArt.Color1;
					this.button2.BackColor = this.clipArt.Color2;
					// A 28 px image is created to match the 28x28 gradient boxes. Every gradient
					// thumbnail below is rendered from it, so it must exist before mcGradient1 and
					// mcGradient2 are applied.
					this.imgDummy = MyImage.TempImage(28);
					this.chkGradient1.Checked = this.clipArt.UseGradient1;
					this.imgGradient1 = this.clipArt.mcGradient1.Apply(this.imgDummy);
					this.picGradient1.Image = this.imgGradient1;
					this.chkGradient2.Checked = this.clipArt.UseGradient2;
					this.imgGradient2 = this.clipArt.mcGradient2.Apply(this.imgDummy);
					this.picGradient2.Image = this.imgGradient2;
					this.chkImage1.Checked = this.clipArt.UseImage1;
					this.chkBackground.Checked = this.clipArt.Background;
					this.chkShadow.Checked = this.clipArt.Shadow;
					this.trackShadowX.Value = this.clipArt.ShadowX;
					this.trackShadowY.Value = this.clipArt.ShadowY;
					this.trackShadowStrength.Value = this.clipArt.ShadowStrength;
					this.trackShadowBlur.Value = this.clipArt.ShadowBlur;
					// RefreshFilter(true) re-renders and invalidates the list. Invalidate only
					// queues a repaint, which runs after updating has been cleared, so the cells
					// DrawItem skipped during setup are then painted.
					this.preview.Filter = this.clipArt;
					this.RefreshFilter(true);
				}
				catch (Exception ex)
				{
					MyMsgBox.ErrorBoxDev(this, ex);
				}
				// updating is reset outside the try, so it is cleared even when an exception was
				// shown.
				this.updating = false;
			}
		}
		/// <summary>
		/// For example, with panel2 at 1009 px and panel1 at 931 px, panel1.Left becomes (1009 -
		/// 931) / 2 = 39.
		/// </summary>
		private void ResizeForm()
		{
			if (base.WindowState == FormWindowState.Minimized)
			{
				return;
			}
			// panel1 is centred horizontally in panel2. This is skipped while the window is
			// minimised.
			this.panel1.Left = (this.panel2.Width - this.panel1.Width) / 2;
		}
		private void ClipArtForm_Load(object sender, EventArgs e)
		{
			this.ResizeForm();
		}
		/// <summary>
		/// The preview's own random command randomises everything, including which shape is chosen.
		/// </summary>
		private void preview_RandomValues(object sender, EventArgs e)
		{
			this.RandomValues(true);
		}
		/// <summary>
		/// When all is false, the current shape is kept and only sizes, colours, gradients and
		/// shadow are randomised. The list selection and its repaint happen only when all is true.
		/// updating is held for the whole sync, so none of the control assignments below write back
		/// into clipArt.
		/// </summary>
		private void RandomValues(bool all)
		{
			this.Cursor = Cursors.WaitCursor;
			this.updating = true;
			try
			{
				// Random sizes are limited by the smaller side of the preview image.
				this.clipArt.RandomValues(all, Math.Min(this.preview.ImageSize.Width, this.preview.ImageSize.Height));
				if (all)
				{
					// SelectedIndexChanged returns early here, so ClipArtIndex keeps the value
					// RandomValues just chose.
					this.listMethod.SelectedIndex = this.clipArt.ClipArtIndex;
				}
				this.trackHeight.Value = this.clipArt.Height;
				// chkSymmetric is set before trackWidth.Value while updating is true, so its
				// handler does not force Height to match Width.
				this.chkSymmetric.Checked = (this.clipArt.Width == this.clipArt.Height);
				this.trackWidth.Value = this.clipArt.Width;
				this.trackBlur.Value = this.clipArt.Blur;
				this.button1.BackColor = this.clipArt.Color1;
				this.button2.BackColor = this.clipArt.Color2;
				this.chkBackground.Checked = this.clipArt.Background;
				this.chkGradient1.Checked = this.clipArt.UseGradient1;
				// Thumbnails are rebuilt from imgDummy, which exists only after Filter has been
				// set.
				this.imgGradient1 = this.clipArt.mcGradient1.Apply(this.imgDummy);
				this.picGradient1.Image = this.imgGradient1;
				this.chkGradient2.Checked = this.clipArt.UseGradient2;
				this.imgGradient2 = this.clipArt.mcGradient2.Apply(this.imgDummy);
				this.picGradient2.Image = this.imgGradient2;
				// A gradient fill and an image fill are mutually exclusive for the first colour.
				// Turning on the gradient turns off the image.
				if (this.clipArt.UseGradient1)
				{
					// Because updating is true, chkImage1's handler does not run, so both the
					// checkbox and clipArt are cleared here directly. The thumbnail just built
					// above is then disposed and built again.
					this.clipArt.UseImage1 = (this.chkImage1.Checked = false);
					if (this.imgGradient1 != null)
					{
						this.imgGradient1.Dispose();
						this.imgGradient1 = null;
					}
					this.imgGradient1 = this.clipArt.mcGradient1.Apply(this.imgDummy);
					if (this.imgGradient1 != null)
					{
						this.picGradient1.Image = this.imgGradient1;
					}
				}
				// The second gradient has no image counterpart, so only its thumbnail is
				// refreshed.
				if (this.clipArt.UseGradient2)
				{
					if (this.imgGradient2 != null)
					{
						this.imgGradient2.Dispose();
						this.imgGradient2 = null;
					}
					this.imgGradient2 = this.clipArt.mcGradient2.Apply(this.imgDummy);
					if (this.imgGradient2 != null)
					{
						this.picGradient2.Image = this.imgGradient2;
					}
				}
				this.chkShadow.Checked = this.clipArt.Shadow;
				this.trackShadowX.Value = this.clipArt.ShadowX;
				this.trackShadowY.Value = this.clipArt.ShadowY;
				this.trackShadowStrength.Value = this.clipArt.ShadowStrength;
				this.trackShadowBlur.Value = this.clipArt.ShadowBlur;
				this.RefreshFilter(all);
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			// updating and the cursor are reset after the catch, so they are restored even when an
			// error box was shown.
			this.updating = false;
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Runs the full Filter setter on whatever filter the preview now holds, so every control
		/// is refilled from it.
		/// </summary>
		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			this.Filter = (ClipArt)this.preview.Filter;
			this.ResizeForm();
		}
		/// <summary>
		/// Refresh repaints the form at once instead of waiting for queued paint messages.
		/// </summary>
		private void preview_RefreshForm(object sender, EventArgs e)
		{
			base.Refresh();
		}
		private void preview_Help(object sender, EventArgs e)
		{
			FormMain.ShowHelp(EffectType.NEW_CLIP_ART);
		}
		/// <summary>
		/// The value is applied when the slider is released, so the preview renders once per drag.
		/// With chkSymmetric checked, releasing width at 40 also sets trackHeight and
		/// clipArt.Height to 40.
		/// </summary>
		private void trackWidth_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.Width = this.trackWidth.Value;
				if (this.chkSymmetric.Checked)
				{
					// updating is raised before trackHeight is moved, so the height handler and
					// chkSymmetric do not fire again for this mirrored change. It is cleared after
					// the try.
					this.updating = true;
					this.clipArt.Height = (this.trackHeight.Value = this.clipArt.Width);
				}
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			// updating is false on entry, so resetting it here only undoes the symmetric branch.
			this.updating = false;
			this.Cursor = Cursors.Default;
		}
		private void trackHeight_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.Height = this.trackHeight.Value;
				if (this.chkSymmetric.Checked)
				{
					// This mirrors the width handler. Raising updating stops trackWidth's handler
					// from bouncing the value back.
					this.updating = true;
					this.clipArt.Width = (this.trackWidth.Value = this.clipArt.Height);
				}
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.updating = false;
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Blur changes no other control, so this handler never raises updating.
		/// </summary>
		private void trackBlur_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.Blur = this.trackBlur.Value;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// The offset can be negative, down to the -200 minimum set in the constructor.
		/// </summary>
		private void trackShadowX_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.ShadowX = this.trackShadowX.Value;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void trackShadowY_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// ShadowY uses the same -200 to 200 range as ShadowX.
				this.clipArt.ShadowY = this.trackShadowY.Value;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void button1_Click(object sender, EventArgs e)
		{
			this.button_Click(this.button1);
		}
		private void button2_Click(object sender, EventArgs e)
		{
			this.button_Click(this.button2);
		}
		/// <summary>
		/// Any change to the button's BackColor reaches clipArt only through
		/// button1_BackColorChanged or button2_BackColorChanged. The colour picker form is shared
		/// by both buttons.
		/// </summary>
		private void button_Click(Button button)
		{
			Util.SetColor(this.updating, this.colorPickerForm, button);
		}
		private void ClipArtForm_MouseDown(object sender, MouseEventArgs e)
		{
			if (!this.pickColor1 && !this.pickColor2)
			{
				return;
			}
			if (e.Button == MouseButtons.Left)
			{
				try
				{
					// A display DC lets GetPixel read any screen pixel, including pixels outside
					// this window while the mouse is captured. It is deleted right after the read.
					IntPtr hdc = ClipArtForm.CreateDC("Display", null, null, IntPtr.Zero);
					Point point = base.PointToScreen(new Point(e.X, e.Y));
					int pixel = ClipArtForm.GetPixel(hdc, point.X, point.Y);
					ClipArtForm.DeleteDC(hdc);
					// GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the low byte
					// and blue the third. For example, 0x00336699 gives R=0x99, G=0x66, B=0x33.
					// Color.FromArgb(r, g, b) is opaque, so the picked colour always has alpha
					// 255.
					Color color = Color.FromArgb(pixel & 255, (pixel & 65280) >> 8, (pixel & 16711680) >> 16);
					// pickColor1 is checked first, so it wins if both flags are set.
					if (this.pickColor1)
					{
						// Assigning BackColor raises button1_BackColorChanged, which stores Color1
						// and refreshes the preview, because updating is false here.
						this.button1.BackColor = color;
					}
					else if (this.pickColor2)
					{
						this.button2.BackColor = color;
					}
				}
				catch (Exception ex)
				{
					MyMsgBox.ErrorBoxDev(this, ex);
				}
			}
			// Both pick flags, the mouse capture and the magnifier are cleared on any button, not
			// only after a left click. A right click therefore cancels picking without changing a
			// colour.
			this.pickColor1 = (this.pickColor2 = false);
			// Capture was set in btnPick_Click so this form gets mouse events anywhere on screen.
			// Releasing it here ends picking.
			this.Capture = false;
			this.Cursor = Cursors.Default;
			this.colorPick.Visible = false;
		}
		/// <summary>
		/// A new display DC is opened and deleted on every mouse move while picking. Vertically,
		/// with a 700 px client and an 82 px picker, the magnifier flips when e.Y &gt; 602 and is
		/// drawn at e.Y - 102.
		/// </summary>
		private void ClipArtForm_MouseMove(object sender, MouseEventArgs e)
		{
			if (!this.pickColor1 && !this.pickColor2)
			{
				return;
			}
			try
			{
				IntPtr hdc = ClipArtForm.CreateDC("Display", null, null, IntPtr.Zero);
				Point point = base.PointToScreen(new Point(e.X, e.Y));
				int pixel = ClipArtForm.GetPixel(hdc, point.X, point.Y);
				ClipArtForm.DeleteDC(hdc);
				// The magnifier sits 16 px right and below the cursor. Near the right or bottom
				// edge it flips to the other side so it stays inside the client area. For example,
				// with a 1009 px wide client and a 292 px wide picker, it flips at e.X > 701 and
				// is drawn at e.X - 308.
				this.colorPick.Location = new Point((e.X + 16 > base.ClientRectangle.Width - this.colorPick.Width) ? (e.X - this.colorPick.Width - 16) : (e.X + 16), (e.Y + 16 > base.ClientRectangle.Height - this.colorPick.Height) ? (e.Y - this.colorPick.Height - 20) : (e.Y + 16));
				// The magnifier receives the raw COLORREF value, not a Color.
				this.colorPick.color = pixel;
				this.colorPick.Visible = true;
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void btnPick1_Click(object sender, EventArgs e)
		{
			this.btnPick_Click(ref this.pickColor1);
		}
		private void btnPick2_Click(object sender, EventArgs e)
		{
			this.btnPick_Click(ref this.pickColor2);
		}
		/// <summary>
		/// The flag is passed by reference, so one method can arm either pickColor1 or pickColor2.
		/// A second click while that flag is armed does nothing.
		/// </summary>
		private void btnPick_Click(ref bool pickColor)
		{
			if (!pickColor)
			{
				pickColor = true;
				this.Capture = true;
				this.Cursor = this.cursorColorPick;
			}
		}
		/// <summary>
		/// The null check also covers BackColor changes made before any filter has been bound.
		/// </summary>
		private void button1_BackColorChanged(object sender, EventArgs e)
		{
			if (this.updating || this.clipArt == null)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.Color1 = this.button1.BackColor;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void button2_BackColorChanged(object sender, EventArgs e)
		{
			if (this.updating || this.clipArt == null)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.Color2 = this.button2.BackColor;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Only switching the gradient on touches the image option. Switching it off just stores
		/// the flag.
		/// </summary>
		private void chkGradient1_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.UseGradient1 = this.chkGradient1.Checked;
				if (this.clipArt.UseGradient1)
				{
					this.updating = true;
					// updating stops chkImage1_CheckedChanged from running while the image option
					// is cleared. Otherwise it would switch the gradient off again.
					this.clipArt.UseImage1 = (this.chkImage1.Checked = false);
				}
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.updating = false;
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// The second gradient has no image option to exclude, so it needs no updating guard.
		/// </summary>
		private void chkGradient2_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.UseGradient2 = this.chkGradient2.Checked;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// The current thumbnail bitmap is passed so picGradient_Click can dispose it before making
		/// a new one.
		/// </summary>
		private void picGradient1_Click(object sender, EventArgs e)
		{
			this.picGradient_Click(1, this.picGradient1, this.imgGradient1, this.chkGradient1);
		}
		private void picGradient2_Click(object sender, EventArgs e)
		{
			this.picGradient_Click(2, this.picGradient2, this.imgGradient2, this.chkGradient2);
		}
		/// <summary>
		/// imgGradient is a copy of the field, so the new bitmap assigned to it reaches
		/// picGradient, not imgGradient1 or imgGradient2. updating stays true for the whole dialog,
		/// so chkGradient.Checked = true does not re-enter its handler.
		/// </summary>
		private void picGradient_Click(int index, PictureBox picGradient, Bitmap imgGradient, CheckBox chkGradient)
		{
			// The cursor in effect on entry is restored at the end, whatever the outcome.
			Cursor cursor = this.Cursor;
			this.updating = true;
			try
			{
				// The form is repainted before the slower dialog setup, so it does not show stale
				// areas while the wait cursor is up.
				base.Refresh();
				this.Cursor = Cursors.WaitCursor;
				// The gradient dialog is created on first use and reused. Init runs on every open.
				if (this.mcGradientForm == null)
				{
					this.mcGradientForm = new MCGradientForm();
				}
				this.mcGradientForm.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, new HelpDelegate(FormMain.ShowHelp));
				// The dialog previews the gradient on the same image as this form's preview.
				this.mcGradientForm.Image = this.preview.Image;
				if (index == 1)
				{
					this.mcGradientForm.Filter = this.clipArt.GradientColor1;
				}
				else if (index == 2)
				{
					this.mcGradientForm.Filter = this.clipArt.GradientColor2;
				}
				// The gradient is copied before the dialog opens, because the dialog edits the
				// object passed in. On Cancel the copy is put back into clipArt.
				MCGradient savedGradient = new MCGradient((MCGradient)this.mcGradientForm.Filter);
				// The wait cursor is shown only while the dialog is prepared. The normal cursor is
				// restored before the modal dialog opens.
				this.Cursor = cursor;
				if (this.mcGradientForm.ShowDialog() == DialogResult.OK)
				{
					// The old thumbnail is disposed before a new one is rendered from imgDummy.
					if (imgGradient != null)
					{
						imgGradient.Dispose();
						imgGradient = null;
					}
					if (index == 1)
					{
						// clipArt takes the dialog's edited gradient object, and the gradient is
						// marked as in use.
						this.clipArt.GradientColor1 = (MCGradient)this.mcGradientForm.Filter;
						this.clipArt.UseGradient1 = true;
						imgGradient = this.clipArt.mcGradient1.Apply(this.imgDummy);
					}
					else if (index == 2)
					{
						this.clipArt.GradientColor2 = (MCGradient)this.mcGradientForm.Filter;
						this.clipArt.UseGradient2 = true;
						imgGradient = this.clipArt.mcGradient2.Apply(this.imgDummy);
					}
					if (imgGradient != null)
					{
						picGradient.Image = imgGradient;
					}
					// Because updating is true, checking the box does not run
					// chkGradient1_CheckedChanged, so the image option is not cleared on this
					// path.
					chkGradient.Checked = true;
					this.RefreshFilter();
				}
				else if (index == 1)
				{
					this.clipArt.GradientColor1 = savedGradient;
				}
				else if (index == 2)
				{
					this.clipArt.GradientColor2 = savedGradient;
				}
				savedGradient.Dispose();
				savedGradient = null;
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.updating = false;
			this.Cursor = cursor;
		}
		/// <summary>
		/// The flag is passed to clipArt unchanged. What the background option does is decided by
		/// ClipArt.
		/// </summary>
		private void chkBackground_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.Background = this.chkBackground.Checked;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// The selected cell gets the highlight background with a white shape, and other cells get
		/// a white background with the item's own colour. Selection therefore changes the look of
		/// two cells, which is why selection changes invalidate the list.
		/// </summary>
		private void DrawItem(System.Drawing.Graphics g, Rectangle rect, int index)
		{
			// Items drawn while updating is set are skipped. RefreshFilter(true) invalidates the
			// list afterwards so it repaints.
			if (this.updating)
			{
				return;
			}
			try
			{
				g.SmoothingMode = SmoothingMode.None;
				g.FillRectangle(Brushes.DarkGray, rect);
				// The white fill is one pixel smaller than rect, which leaves a dark grey grid
				// line on the right and bottom edges of each cell.
				g.FillRectangle((index == this.listMethod.SelectedIndex) ? System.Drawing.SystemBrushes.Highlight : System.Drawing.Brushes.White, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				// The brush is created per cell and freed by the using block. The path is disposed
				// by hand after filling.
				using (SolidBrush solidBrush = new SolidBrush(this.clipArt.clipArtItems[index].color))
				{
					// The shape is inset 3 px on each side. For a 48 px cell, it is drawn into
					// 41x41 starting at +3,+3.
					GraphicsPath graphicsPath = ShapeProvider.GetGraphicsPath(this.clipArt.clipArtItems[index].gp, (float)(rect.X + 3), (float)(rect.Y + 3), (float)(rect.Width - 7), (float)(rect.Height - 7), 0.0);
					g.FillPath(((index == this.listMethod.SelectedIndex) ? System.Drawing.Brushes.White : solidBrush), graphicsPath);
					graphicsPath.Dispose();
					graphicsPath = null;
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// Ordinary setting changes only re-render the preview. The shape list does not depend on
		/// them.
		/// </summary>
		private void RefreshFilter()
		{
			this.RefreshFilter(false);
		}
		/// <summary>
		/// The list is invalidated only when a new filter or shape selection can change how the
		/// cells look.
		/// </summary>
		private void RefreshFilter(bool invalidateList)
		{
			this.preview.RefreshFilter();
			if (invalidateList)
			{
				this.listMethod.Invalidate();
			}
		}
		private void chkSymmetric_CheckedChanged(object sender, EventArgs e)
		{
			// This only acts when symmetry is switched on and the sizes differ. Width wins and
			// Height is set to match it.
			if (this.updating || !this.chkSymmetric.Checked || this.clipArt.Width == this.clipArt.Height)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// No RefreshFilter is called here, so the preview updates on the next change.
				this.clipArt.Height = (this.trackHeight.Value = this.clipArt.Width);
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Only the on/off flag is stored here. Offsets, strength and blur keep their values while
		/// the shadow is off.
		/// </summary>
		private void chkShadow_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.Shadow = this.chkShadow.Checked;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Choosing a cell stores its index as ClipArtIndex. The list is invalidated so the old and
		/// new selected cells repaint.
		/// </summary>
		private void listMethod_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.ClipArtIndex = this.listMethod.SelectedIndex;
				this.RefreshFilter(true);
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void listMethod_DrawItem(object sender, DrawItemEventArgs e)
		{
			this.DrawItem(e.Graphics, e.Bounds, e.Index);
		}
		/// <summary>
		/// Each flip flag is stored independently, so both can be on at once.
		/// </summary>
		private void chkFilpHorizontal_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.FlipX = this.chkFilpHorizontal.Checked;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void chkFilpVertical_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.FlipY = this.chkFilpVertical.Checked;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Both the random button and its label randomise without changing the selected shape.
		/// </summary>
		private void btnRandom_Click(object sender, EventArgs e)
		{
			this.RandomValues(false);
		}
		private void lblRandom_Click(object sender, EventArgs e)
		{
			this.RandomValues(false);
		}
		private void trackShadowStrength_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.ShadowStrength = this.trackShadowStrength.Value;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void trackShadowBlur_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.ShadowBlur = this.trackShadowBlur.Value;
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// The current Image1 path is handed to Utility.OpenFile.
		/// </summary>
		private void btnOpen_Click(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			try
			{
				string text = Utility.OpenFile(this.clipArt.Image1);
				// An empty string means the open file dialog was cancelled.
				if (text != "")
				{
					this.Cursor = Cursors.WaitCursor;
					try
					{
						this.clipArt.Image1 = text;
						// chkImage1 copies clipArt.UseImage1 rather than being set to true, so it
						// follows whatever the Image1 setter left. Since updating is false, a
						// change here runs chkImage1_CheckedChanged, which writes the flag back
						// and refreshes the preview.
						this.chkImage1.Checked = this.clipArt.UseImage1;
						// The path is kept in the hidden txtImage1.
						this.txtImage1.Text = this.clipArt.Image1;
						if (this.clipArt.UseImage1)
						{
							// chkGradient1 is changed without raising updating. Its handler runs
							// only when it is being switched on, and here it is only switched off.
							this.clipArt.UseGradient1 = (this.chkGradient1.Checked = false);
						}
						this.RefreshFilter();
					}
					catch (Exception ex)
					{
						// A failure to load the chosen file gets the open-file error box, which
						// names the file, rather than the developer error box.
						MyMsgBox.ErrorBoxOpen(this, ex, text, ToolTipForm.staticVariables);
					}
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		private void chkImage1_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			try
			{
				this.clipArt.UseImage1 = this.chkImage1.Checked;
				if (this.clipArt.UseImage1)
				{
					this.updating = true;
					// updating suppresses chkGradient1_CheckedChanged for the same reason: each
					// option clears the other, and the two handlers would undo each other.
					this.clipArt.UseGradient1 = (this.chkGradient1.Checked = false);
				}
				this.RefreshFilter();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.updating = false;
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// The organiser dialog is created on first use and reused. Its Reload flag decides whether
		/// anything here changes.
		/// </summary>
		private void btnClipArt_Click(object sender, EventArgs e)
		{
			try
			{
				if (this.formOrganizeClipArt == null)
				{
					this.formOrganizeClipArt = new FormOrganizeClipArt(ToolTipForm.staticVariables, new HelpDelegate(FormMain.ShowHelp));
				}
				this.formOrganizeClipArt.Init();
				this.formOrganizeClipArt.ShowDialog();
				// Reload is true only when the organiser changed the clip art set. The list is
				// then rebuilt from clipArt.clipArtItems after formMain reloads it.
				if (this.formOrganizeClipArt.Reload)
				{
					base.Refresh();
					this.Cursor = Cursors.WaitCursor;
					this.formMain.LoadClipart();
					this.listMethod.Items.Clear();
					for (int i = 0; i < this.clipArt.clipArtItems.Count; i++)
					{
						this.listMethod.Items.Add(i.ToString());
					}
					// updating is false here, so this assignment raises
					// listMethod_SelectedIndexChanged when the index changes. That stores
					// ClipArtIndex and refreshes the preview and the list.
					this.listMethod.SelectedIndex = this.clipArt.ClipArtIndex;
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// This handler is wired to trackWidth.Load in InitializeComponent and has an empty body.
		/// </summary>
		private void trackWidth_Load(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Stays -1 until Init reads the language.
		/// </summary>
		private int language = -1;
		private FormOrganizeClipArt formOrganizeClipArt;
		private System.Windows.Forms.Cursor cursorColorPick;
		/// <summary>
		/// pickColor1 and pickColor2 are armed by btnPick_Click and both cleared on the next mouse
		/// down. Either one being set makes the mouse handlers sample screen pixels.
		/// </summary>
		private bool pickColor1;
		private bool pickColor2;
		private MCGradientForm mcGradientForm;
		/// <summary>
		/// A 28 px image created in the Filter setter, used as the source for every gradient
		/// thumbnail.
		/// </summary>
		private Bitmap imgDummy;
		private Bitmap imgGradient1;
		private Bitmap imgGradient2;
		/// <summary>
		/// Created with the form and shared by both colour buttons through button_Click.
		/// </summary>
		private ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);
		private ClipArt clipArt;
		private FormMain formMain;
		/// <summary>
		/// Set while code changes controls, so event handlers skip writing back into clipArt and
		/// skip repainting list cells.
		/// </summary>
		private bool updating;
		private Panel panel1;
		private Button cancelButton;
		private Button okButton;
		private RenleZa.Preview preview;
		private Button button1;
		private Label label4;
		private ButtonPick btnPick1;
		private MyTrackbar trackWidth;
		private CheckBox chkGradient2;
		private PictureBox picGradient2;
		private CheckBox chkGradient1;
		private PictureBox picGradient1;
		private Button button2;
		private CheckBox chkBackground;
		private MyTrackbar trackHeight;
		private CheckBox chkSymmetric;
		private CheckBox chkShadow;
		private TabPage tabPageShadow;
		private ListBox listMethod;
		private PictureBox pictureBox1;
		private TabControl tabControlEffects;
		private MyTrackbar trackShadowX;
		private MyTrackbar trackShadowY;
		private TabPage tabPageGeneral;
		private ColorPick colorPick;
		private TextBox txtImage1;
		private CheckBox chkFilpVertical;
		private CheckBox chkFilpHorizontal;
		private MyTrackbar trackShadowBlur;
		private MyTrackbar trackShadowStrength;
		private ButtonFolder btnOpen;
		private CheckBox chkImage1;
		private TabPage tabPageFlip;
		private Label lblAddClipArt;
		private ButtonClipArt btnClipArt;
		private ButtonPick btnPick2;
		private MyTrackbar trackBlur;
		private Label lblRandom;
		private Panel panel2;
		private ButtonRandom btnRandom;
	}
}
