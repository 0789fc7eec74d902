/*
 * A dialog for setting up a grid effect that tiles copies of an image in a W × H grid, where each
 * cell can be flipped or rotated on its own. The form keeps one PopArtLibrary.AdvancedMultiply
 * object. The controls edit its sizes and its per-cell arrays fliph, flipv, rotate and
 * rotateFlipType. The cell being edited is X, Y, chosen by clicking the preview. Setting Image
 * renders a preview through UpdateImage, and UpdateControls copies the filter's state back into
 * the controls while the updating flag blocks the change handlers from writing it back again.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using RenleZa;

namespace Velnefen
{
	public class AdvancedMultiplyForm : Form
	{
		/// <summary>
		/// Stays -1 until Init copies the shared language setting.
		/// </summary>
		private int language = -1;
		/// <summary>
		/// Each entry's index is the case number handled in listPresetValues_SelectedIndexChanged,
		/// so the nine entries match cases 0 to 8.
		/// </summary>
		private string[] presets = new string[] {"Default", "2 × 2", "2 × 2 (1)", "2 × 2 (2)", "2 × 2 (3)", "3 × 3", "4 × 4", "4 × 4 (1)", "4 × 4 (2)"};

		private RenleZa.RotateByAngle rotateByAngle = new RenleZa.RotateByAngle();
		private PopArtLibrary.AdvancedMultiply advancedMultiply = new PopArtLibrary.AdvancedMultiply();
		/// <summary>
		/// orgImg is the source bitmap given through Image, and dstImg is the latest rendered
		/// preview.
		/// </summary>
		private Bitmap orgImg = null, dstImg = null;
		/// <summary>
		/// A 2-pixel pen used to outline the selected cell on the preview.
		/// </summary>
		private Pen redPen = new Pen (Color.FromArgb (255, 74, 74), 2);
		/// <summary>
		/// While true, the flip and rotate handlers skip writing to the filter, and UpdateImage
		/// returns at once, so UpdateControls can set controls without feedback loops.
		/// </summary>
		private bool updating = false;
		/// <summary>
		/// X is a column index from 0 to W-1 and Y is a row index from 0 to H-1; they are clamped
		/// whenever the grid shrinks.
		/// </summary>
		private int X, Y; // grid cell of the chosen area

		public System.Windows.Forms.ComboBox listH;
		public System.Windows.Forms.ComboBox listW;
		private System.Windows.Forms.Label lblWidth;
		private System.Windows.Forms.Label lblHeight;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Panel panelImage;
		private System.Windows.Forms.CheckBox chkFlipVertical;
		private System.Windows.Forms.CheckBox chkFlipHorizontal;
		private System.Windows.Forms.CheckBox chkRotate;
		private System.Windows.Forms.RadioButton radioRotate180;
		private System.Windows.Forms.RadioButton radioRotate270;
		private System.Windows.Forms.RadioButton radioRotate90;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblPresetValues;
		public System.Windows.Forms.ComboBox listPresetValues;
		private System.Windows.Forms.Panel panelRotate;
		private RenleZa.PreviewPicture picImage;
		private System.ComponentModel.Container components = null;

        public void Init()
        {
            language = ToolTipForm.staticVariables.language;

            lblWidth.Text = RenleZa.LP.Text(language, LanguageItem.Width);
            lblHeight.Text = RenleZa.LP.Text(language, LanguageItem.Height);

            lblPresetValues.Text = RenleZa.LP.Text(language, LanguageItem.PresetValues);

            chkFlipHorizontal.Text = RenleZa.LP.Text(language, LanguageItem.FlipHorizontal);
            chkFlipVertical.Text = RenleZa.LP.Text(language, LanguageItem.FlipVertical);
            chkRotate.Text = RenleZa.LP.Text(language, LanguageItem.Rotate);
            radioRotate90.Text = RenleZa.LP.Name(language, EffectType.Rotate90);
            radioRotate180.Text = RenleZa.LP.Name(language, EffectType.Rotate180);
            radioRotate270.Text = RenleZa.LP.Name(language, EffectType.Rotate270);

            helpButton.Text = RenleZa.LP.Text(language, LanguageItem.HelpButtonText);
            cancelButton.Text = RenleZa.LP.Text(language, LanguageItem.CancelButtonText);

            this.Text = RenleZa.LP.Name(language, EffectType.AdvancedMultiply);
        }

		public AdvancedMultiplyForm()
		{
			InitializeComponent();
			new RenleZa.SortTabIndex().Sort(this);

			// init combo boxes:
			listH.Items.Clear();
			listW.Items.Clear();
			// The lists hold the values 1 to MAX, so SelectedIndex i always means a size of i + 1.
			for (int i = 1; i <= PopArtLibrary.AdvancedMultiply.MAX; ++i)
			{
				listH.Items.Add(i.ToString());
				listW.Items.Add(i.ToString());
			}
			// Setting the index fires the size handlers, but UpdateImage returns early because no
			// image has been set yet.
			listW.SelectedIndex = 1;
			listH.SelectedIndex = 1;

			// init Preset Value list:
			listPresetValues.Items.Clear();
			for (int i = 0; i < presets.Length; ++i)
			{
				listPresetValues.Items.Add(presets[i]);
			}
			// This fires the preset handler, which calls Reset and then UpdateControls, so the
			// size lists end up showing the filter's own values.
			listPresetValues.SelectedIndex = 0;

			// Keeps the rotation choices shown only while the rotate box is checked.
			panelRotate.Visible = chkRotate.Checked;
		}

		public PopArtLibrary.AdvancedMultiply Filter
		{
			get 
			{
				// The sizes are re-read from the lists, so the object returned always matches what
				// the dialog shows.
				advancedMultiply.W = listW.SelectedIndex + 1;
				advancedMultiply.H = listH.SelectedIndex + 1;
				return advancedMultiply;
			}
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
		private void InitializeComponent()
		{
			this.listH = new System.Windows.Forms.ComboBox();
			this.listW = new System.Windows.Forms.ComboBox();
			this.lblWidth = new System.Windows.Forms.Label();
			this.lblHeight = new System.Windows.Forms.Label();
			this.helpButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.panelImage = new System.Windows.Forms.Panel();
			this.picImage = new RenleZa.PreviewPicture();
			this.chkFlipVertical = new System.Windows.Forms.CheckBox();
			this.chkFlipHorizontal = new System.Windows.Forms.CheckBox();
			this.chkRotate = new System.Windows.Forms.CheckBox();
			this.radioRotate90 = new System.Windows.Forms.RadioButton();
			this.radioRotate180 = new System.Windows.Forms.RadioButton();
			this.radioRotate270 = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.panelRotate = new System.Windows.Forms.Panel();
			this.lblPresetValues = new System.Windows.Forms.Label();
			this.listPresetValues = new System.Windows.Forms.ComboBox();
			this.panelImage.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panelRotate.SuspendLayout();
			this.SuspendLayout();
			// 
			// listH
			// 
			this.listH.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.listH.Location = new System.Drawing.Point(724, 48);
			this.listH.Name = "listH";
			this.listH.Size = new System.Drawing.Size(58, 28);
			this.listH.TabIndex = 30;
			this.listH.SelectedIndexChanged += new System.EventHandler(this.listH_SelectedIndexChanged);
			// 
			// listW
			// 
			this.listW.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.listW.Location = new System.Drawing.Point(724, 12);
			this.listW.Name = "listW";
			this.listW.Size = new System.Drawing.Size(58, 28);
			this.listW.TabIndex = 27;
			this.listW.SelectedIndexChanged += new System.EventHandler(this.listW_SelectedIndexChanged);
			// 
			// lblWidth
			// 
			this.lblWidth.AutoSize = true;
			this.lblWidth.Location = new System.Drawing.Point(644, 16);
			this.lblWidth.Name = "lblWidth";
			this.lblWidth.Size = new System.Drawing.Size(49, 20);
			this.lblWidth.TabIndex = 9;
			this.lblWidth.Text = "Width";
			// 
			// lblHeight
			// 
			this.lblHeight.AutoSize = true;
			this.lblHeight.Location = new System.Drawing.Point(644, 52);
			this.lblHeight.Name = "lblHeight";
			this.lblHeight.Size = new System.Drawing.Size(54, 20);
			this.lblHeight.TabIndex = 10;
			this.lblHeight.Text = "Height";
			// 
			// helpButton
			// 
			this.helpButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.helpButton.Location = new System.Drawing.Point(532, 616);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(100, 28);
			this.helpButton.TabIndex = 64;
			this.helpButton.Text = "Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cancelButton.Location = new System.Drawing.Point(428, 616);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 63;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.okButton.Location = new System.Drawing.Point(324, 616);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 62;
			this.okButton.Text = "OK";
			// 
			// panelImage
			// 
			this.panelImage.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(144)))), ((int)(((byte)(153)))), ((int)(((byte)(174)))));
			this.panelImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelImage.Controls.Add(this.picImage);
			this.panelImage.Location = new System.Drawing.Point(8, 8);
			this.panelImage.Name = "panelImage";
			this.panelImage.Size = new System.Drawing.Size(624, 600);
			this.panelImage.TabIndex = 79;
			// 
			// picImage
			// 
			this.picImage.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picImage.Image = null;
			this.picImage.Location = new System.Drawing.Point(14, 14);
			this.picImage.Name = "picImage";
			this.picImage.Size = new System.Drawing.Size(96, 92);
			this.picImage.TabIndex = 6;
			this.picImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picImage_MouseDown);
			// 
			// chkFlipVertical
			// 
			this.chkFlipVertical.AutoSize = true;
			this.chkFlipVertical.Location = new System.Drawing.Point(12, 56);
			this.chkFlipVertical.Name = "chkFlipVertical";
			this.chkFlipVertical.Size = new System.Drawing.Size(107, 24);
			this.chkFlipVertical.TabIndex = 105;
			this.chkFlipVertical.Text = "Flip vertical";
			this.chkFlipVertical.CheckedChanged += new System.EventHandler(this.chkFlipVertical_CheckedChanged);
			// 
			// chkFlipHorizontal
			// 
			this.chkFlipHorizontal.AutoSize = true;
			this.chkFlipHorizontal.Location = new System.Drawing.Point(12, 24);
			this.chkFlipHorizontal.Name = "chkFlipHorizontal";
			this.chkFlipHorizontal.Size = new System.Drawing.Size(126, 24);
			this.chkFlipHorizontal.TabIndex = 104;
			this.chkFlipHorizontal.Text = "Flip horizontal";
			this.chkFlipHorizontal.CheckedChanged += new System.EventHandler(this.chkFlipHorizontal_CheckedChanged);
			// 
			// chkRotate
			// 
			this.chkRotate.AutoSize = true;
			this.chkRotate.Location = new System.Drawing.Point(12, 24);
			this.chkRotate.Name = "chkRotate";
			this.chkRotate.Size = new System.Drawing.Size(75, 24);
			this.chkRotate.TabIndex = 115;
			this.chkRotate.Text = "Rotate";
			this.chkRotate.CheckedChanged += new System.EventHandler(this.chkRotate_CheckedChanged);
			// 
			// radioRotate90
			// 
			this.radioRotate90.AutoSize = true;
			this.radioRotate90.Checked = true;
			this.radioRotate90.Location = new System.Drawing.Point(4, 4);
			this.radioRotate90.Name = "radioRotate90";
			this.radioRotate90.Size = new System.Drawing.Size(103, 24);
			this.radioRotate90.TabIndex = 116;
			this.radioRotate90.TabStop = true;
			this.radioRotate90.Text = "90 degrees";
			this.radioRotate90.UseVisualStyleBackColor = true;
			this.radioRotate90.CheckedChanged += new System.EventHandler(this.radioRotate90_CheckedChanged);
			// 
			// radioRotate180
			// 
			this.radioRotate180.AutoSize = true;
			this.radioRotate180.Location = new System.Drawing.Point(4, 36);
			this.radioRotate180.Name = "radioRotate180";
			this.radioRotate180.Size = new System.Drawing.Size(111, 24);
			this.radioRotate180.TabIndex = 117;
			this.radioRotate180.TabStop = true;
			this.radioRotate180.Text = "180 degrees";
			this.radioRotate180.UseVisualStyleBackColor = true;
			this.radioRotate180.CheckedChanged += new System.EventHandler(this.radioRotate180_CheckedChanged);
			// 
			// radioRotate270
			// 
			this.radioRotate270.AutoSize = true;
			this.radioRotate270.Location = new System.Drawing.Point(4, 68);
			this.radioRotate270.Name = "radioRotate270";
			this.radioRotate270.Size = new System.Drawing.Size(111, 24);
			this.radioRotate270.TabIndex = 118;
			this.radioRotate270.TabStop = true;
			this.radioRotate270.Text = "270 degrees";
			this.radioRotate270.UseVisualStyleBackColor = true;
			this.radioRotate270.CheckedChanged += new System.EventHandler(this.radioRotate270_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkFlipVertical);
			this.groupBox1.Controls.Add(this.chkFlipHorizontal);
			this.groupBox1.Location = new System.Drawing.Point(644, 152);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(288, 88);
			this.groupBox1.TabIndex = 128;
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.panelRotate);
			this.groupBox2.Controls.Add(this.chkRotate);
			this.groupBox2.Location = new System.Drawing.Point(644, 248);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(288, 164);
			this.groupBox2.TabIndex = 129;
			this.groupBox2.TabStop = false;
			// 
			// panelRotate
			// 
			this.panelRotate.Controls.Add(this.radioRotate90);
			this.panelRotate.Controls.Add(this.radioRotate270);
			this.panelRotate.Controls.Add(this.radioRotate180);
			this.panelRotate.Location = new System.Drawing.Point(8, 52);
			this.panelRotate.Name = "panelRotate";
			this.panelRotate.Size = new System.Drawing.Size(264, 96);
			this.panelRotate.TabIndex = 134;
			this.panelRotate.Visible = false;
			// 
			// lblPresetValues
			// 
			this.lblPresetValues.AutoSize = true;
			this.lblPresetValues.Location = new System.Drawing.Point(644, 88);
			this.lblPresetValues.Name = "lblPresetValues";
			this.lblPresetValues.Size = new System.Drawing.Size(95, 20);
			this.lblPresetValues.TabIndex = 132;
			this.lblPresetValues.Text = "Preset Values";
			// 
			// listPresetValues
			// 
			this.listPresetValues.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.listPresetValues.Location = new System.Drawing.Point(644, 112);
			this.listPresetValues.Name = "listPresetValues";
			this.listPresetValues.Size = new System.Drawing.Size(288, 28);
			this.listPresetValues.TabIndex = 133;
			this.listPresetValues.SelectedIndexChanged += new System.EventHandler(this.listPresetValues_SelectedIndexChanged);
			// 
			// AdvancedMultiplyForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(945, 654);
			this.Controls.Add(this.listPresetValues);
			this.Controls.Add(this.lblPresetValues);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.panelImage);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.listW);
			this.Controls.Add(this.listH);
			this.Controls.Add(this.lblHeight);
			this.Controls.Add(this.lblWidth);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "AdvancedMultiplyForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Advanced Multiply";
			this.Load += new System.EventHandler(this.AdvancedMultiplyForm_Load);
			this.panelImage.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.panelRotate.ResumeLayout(false);
			this.panelRotate.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			FormMain.ShowHelp(EffectType.AdvancedMultiply);
		}

		public Bitmap Image
		{
			set
			{
				// The caller's bitmap is kept by reference, and the preview is rebuilt at once.
				orgImg = value;
				UpdateImage();
			}
		}

		private void listW_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			advancedMultiply.W = listW.SelectedIndex + 1;
			// Pulls the selected column back into the grid; for example, X = 3 with W changed from
			// 4 to 2 gives X = 1.
			X = System.Math.Min(X, advancedMultiply.W - 1);
			UpdateImage();
		}

		private void listH_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			advancedMultiply.H = listH.SelectedIndex + 1;
			Y = System.Math.Min(Y, advancedMultiply.H - 1);
			UpdateImage();
		}

		/// <summary>Create small picture of effect</summary>
		private void UpdateImage()
		{
			if (updating || orgImg == null) return;

			// Repaints the form before the wait cursor and the slow rendering start.
			Refresh();
			Cursor = Cursors.WaitCursor;
			try
			{
				advancedMultiply = Filter;

				Image tmp;
				// The old preview image is kept so it can be disposed only after FitPicture has
				// been given the new one.
				tmp = picImage.Image;
				// Margin in pixels around the grid, used both in the fit test and in FitPicture.
				int space = 0;
				int w = 0, h = 0;
				Rectangle rect = panelImage.ClientRectangle;

				// The source is scaled down only when the full grid would overflow the panel; for
				// example, W = 2 with a 400-pixel-wide image needs 800 pixels, which is more than
				// a 620-pixel client width.
				if (advancedMultiply.W * orgImg.Width > rect.Width - 2 * space || advancedMultiply.H * orgImg.Height > rect.Height - 2 * space)
				{
					// The side whose total grid length is larger sets the cell size. For example,
					// a 400 × 300 image in a 2 × 2 grid gives 800 against 600, so w = 620 / 2 =
					// 310 and h = 310 * 300 / 400 = 232.
					if (advancedMultiply.H * orgImg.Height > advancedMultiply.W * orgImg.Width)
					{
						h = (rect.Height - 2 * space) / advancedMultiply.H;
						w = h * orgImg.Width / orgImg.Height;
					}
					else
					{
						w = (rect.Width - 2 * space) / advancedMultiply.W;
						h = w * orgImg.Height / orgImg.Width;
					}

					RenleZa.Resize resize = new RenleZa.Resize(w, h, System.Drawing.Drawing2D.InterpolationMode.Bilinear);
					Bitmap tmpImg = resize.Apply(orgImg);

					// The filter runs on the scaled copy, which is then disposed because only the
					// result is kept.
					dstImg = advancedMultiply.Apply(tmpImg);
					RenleZa.Utility.DisposeImage(ref tmpImg);
				}
				else
				{
					dstImg = advancedMultiply.Apply(orgImg);
				}

				Graphics graphics = Graphics.FromImage(dstImg);
				// The cell size is taken from the rendered result, with integer division.
				w = dstImg.Width / advancedMultiply.W;
				h = dstImg.Height / advancedMultiply.H;
				// The width and height are reduced by one so the outline stays inside the selected
				// cell.
				graphics.DrawRectangle (redPen, new Rectangle (X * w, Y * h, w - 1, h - 1));
				graphics.Dispose();

				RenleZa.Utility.FitPicture(panelImage, picImage, dstImg, space);

				if (tmp != null)
				{
					tmp.Dispose();
					tmp = null;
				}
			}
			catch (System.Exception ex)
			{
				// Any rendering error is shown in a dialog, and the cursor is reset afterwards
				// either way.
				RenleZa.MyMsgBox.ErrorBoxDev((IWin32Window)this, ex);
			}
			Cursor = Cursors.Default;
		}

		private void chkFlipHorizontal_CheckedChanged(object sender, System.EventArgs e)
		{
			if (updating) return;
			// Only the selected cell's flag changes.
			advancedMultiply.fliph[X, Y] = chkFlipHorizontal.Checked;
			UpdateImage();
		}

		private void chkFlipVertical_CheckedChanged(object sender, System.EventArgs e)
		{
			if (updating) return;
			advancedMultiply.flipv[X, Y] = chkFlipVertical.Checked;
			UpdateImage();
		}

		private void chkRotate_CheckedChanged(object sender, System.EventArgs e)
		{
			// Runs before the updating check, so the rotation panel follows the checkbox even when
			// UpdateControls sets it.
			panelRotate.Visible = chkRotate.Checked;
			if (updating) return;
			advancedMultiply.rotate[X, Y] = chkRotate.Checked;
			UpdateImage();
		}

		private void picImage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Maps the click to a cell; for example, a 400-pixel-wide preview with W = 4 and a
			// click at x = 250 gives 250 * 4 / 400 = 2.
			X = e.X * advancedMultiply.W / picImage.Width;
			Y = e.Y * advancedMultiply.H / picImage.Height;
			// The controls are loaded for the new cell first, then the preview is redrawn with the
			// outline moved.
			UpdateControls();
			UpdateImage();
		}

		private void imageGridControl_ValuesChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void UpdateControls()
		{
			// Exceptions are caught below, so updating is always cleared again.
			updating = true;
			try
			{
				// These assignments fire the size handlers, whose UpdateImage call returns early
				// while updating is set.
				listW.SelectedIndex = advancedMultiply.W - 1;
				listH.SelectedIndex = advancedMultiply.H - 1;

				chkFlipHorizontal.Checked = advancedMultiply.fliph[X, Y];
				chkFlipVertical.Checked = advancedMultiply.flipv[X, Y];
				chkRotate.Checked = advancedMultiply.rotate[X, Y];
				// If the stored type is none of these three values, all three radio buttons end up
				// unchecked.
				radioRotate90.Checked = (advancedMultiply.rotateFlipType[X, Y] == System.Drawing.RotateFlipType.Rotate90FlipNone);
				radioRotate180.Checked = (advancedMultiply.rotateFlipType[X, Y] == System.Drawing.RotateFlipType.Rotate180FlipNone);
				radioRotate270.Checked = (advancedMultiply.rotateFlipType[X, Y] == System.Drawing.RotateFlipType.Rotate270FlipNone);
			}
			catch (System.Exception ex)
			{
				RenleZa.MyMsgBox.ErrorBoxDev((IWin32Window)this, ex);
			}
			updating = false;
		}

        private void listPresetValues_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Each preset starts from the reset state, so case 0 leaves only what Reset sets.
            advancedMultiply.Reset();
            switch (listPresetValues.SelectedIndex)
            {
                case 0:
                    //Default
                    break;

                case 1:
                    //2 × 2
                    advancedMultiply.W = 2;
                    advancedMultiply.H = 2;
                    break;

                case 2:
                    //2 × 2 (1)
                    advancedMultiply.W = 2;
                    advancedMultiply.H = 2;

                    // The arrays are indexed [column, row]. Here the right column is mirrored
                    // horizontally and the bottom row vertically, so the bottom-right cell gets
                    // both flips.
                    advancedMultiply.fliph[1, 0] = advancedMultiply.fliph[1, 1] = true;
                    advancedMultiply.flipv[0, 1] = advancedMultiply.flipv[1, 1] = true;
                    break;

                case 3:
                    //2 × 2 (2)
                    advancedMultiply.W = 2;
                    advancedMultiply.H = 2;

                    advancedMultiply.fliph[0, 0] = advancedMultiply.fliph[0, 1] = true;
                    advancedMultiply.flipv[0, 1] = advancedMultiply.flipv[1, 1] = true;
                    break;

                case 4:
                    //2 × 2 (3)
                    advancedMultiply.W = 2;
                    advancedMultiply.H = 2;

                    // The top-right cell turns 90 degrees, the bottom-left 270, and the
                    // bottom-right 180.
                    advancedMultiply.rotate[1, 0] = true;
                    advancedMultiply.rotateFlipType[1, 0] = System.Drawing.RotateFlipType.Rotate90FlipNone;

                    advancedMultiply.rotate[0, 1] = true;
                    advancedMultiply.rotateFlipType[0, 1] = System.Drawing.RotateFlipType.Rotate270FlipNone;

                    advancedMultiply.rotate[1, 1] = true;
                    advancedMultiply.rotateFlipType[1, 1] = System.Drawing.RotateFlipType.Rotate180FlipNone;
                    break;

                case 5:
                    //3 × 3
                    advancedMultiply.W = 3;
                    advancedMultiply.H = 3;
                    break;

                case 6:
                    //4 × 4
                    advancedMultiply.W = 4;
                    advancedMultiply.H = 4;
                    break;

                case 7:
                    //4 × 4 (1)
                    advancedMultiply.W = 4;
                    advancedMultiply.H = 4;

                    advancedMultiply.fliph[3, 2] = advancedMultiply.fliph[1, 2] = advancedMultiply.fliph[3, 0] = advancedMultiply.fliph[1, 0] = true;

                    advancedMultiply.flipv[2, 3] = advancedMultiply.flipv[0, 3] = advancedMultiply.flipv[2, 1] = advancedMultiply.flipv[0, 1] = true;

                    advancedMultiply.fliph[3, 3] = advancedMultiply.fliph[1, 3] = advancedMultiply.fliph[3, 1] = advancedMultiply.fliph[1, 1] = true;
                    advancedMultiply.flipv[3, 3] = advancedMultiply.flipv[1, 3] = advancedMultiply.flipv[3, 1] = advancedMultiply.flipv[1, 1] = true;
                    break;

                case 8:
                    //4 × 4 (2)
                    advancedMultiply.W = 4;
                    advancedMultiply.H = 4;

                    advancedMultiply.fliph[0, 0] = advancedMultiply.fliph[2, 0] = advancedMultiply.fliph[2, 2] = advancedMultiply.fliph[0, 2] = true;

                    advancedMultiply.fliph[0, 1] = advancedMultiply.fliph[2, 1] = advancedMultiply.fliph[0, 3] = advancedMultiply.fliph[2, 3] = true;
                    advancedMultiply.flipv[0, 1] = advancedMultiply.flipv[2, 1] = advancedMultiply.flipv[0, 3] = advancedMultiply.flipv[2, 3] = true;

                    advancedMultiply.flipv[1, 1] = advancedMultiply.flipv[1, 3] = advancedMultiply.flipv[3, 1] = advancedMultiply.flipv[3, 3] = true;
                    break;
            }

            // The preset may have shrunk the grid, so the selected cell is clamped before the
            // controls read the arrays.
            X = System.Math.Min(X, advancedMultiply.W - 1);
            Y = System.Math.Min(Y, advancedMultiply.H - 1);
            UpdateControls();
            UpdateImage();
        }

        private void radioRotate90_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioRotate90.Checked)
			{
				Rotate(System.Drawing.RotateFlipType.Rotate90FlipNone);
			}
		}

		private void radioRotate180_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioRotate180.Checked)
			{
				Rotate(System.Drawing.RotateFlipType.Rotate180FlipNone);
			}
		}

		private void radioRotate270_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioRotate270.Checked)
			{
				Rotate(System.Drawing.RotateFlipType.Rotate270FlipNone);
			}
		}

		private void Rotate(System.Drawing.RotateFlipType rotateFlipType)
		{
			if (updating) return;
			// The chosen angle is stored even while rotation is off, but the preview is rebuilt
			// only when the rotate box is checked.
			advancedMultiply.rotateFlipType[X, Y] = rotateFlipType;
			if (chkRotate.Checked)
			{
				UpdateImage();
			}
		}

		private void AdvancedMultiplyForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Uses the shared background color for the preview area; a failure is reported in
				// a dialog instead of stopping the load.
				panelImage.BackColor = ToolTipForm.staticVariables.bgColor;
				picImage.BackColor = ToolTipForm.staticVariables.bgColor;
			}
			catch (System.Exception ex)
			{
				RenleZa.MyMsgBox.ErrorBoxDev((IWin32Window)this, ex);
			}
		}
	}
}
