/*
 * Edits a PopArtLibrary.Texture filter through a dialog with an intensity slider (0–255), an angle
 * slider (0–360), a relief checkbox, two lists that choose a built-in texture or a numbered
 * pattern, and a button that loads an image file into the filter. The Filter setter copies the
 * filter's values into the controls while the updating flag is set, so the control events raised
 * by that copy do not write back. Each user change writes one value into the shared filter, shows
 * the filter's image in the thumbnail when there is one, and asks the Preview control to
 * recompute. Init should run before Filter is set, because the pattern list stays empty until Init
 * fills it and the setter indexes into it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RenleZa;
using RenleZa.Controls;
using PopArtLibrary;

namespace Velnefen
{
	public class TextureForm : Form
	{
		private PopArtLibrary.Texture filter;
		/// <summary>
		/// True while the form sets control values itself; every handler that checks it returns
		/// early, so those changes do not feed back into the filter or cause extra refreshes.
		/// </summary>
		private bool updating;
		private Panel panel1;
		private Button cancelButton;
		private Button okButton;
		private Label lblIntensity;
		private MyTrackbar trackBar1;
		private GroupBox groupBox1;
		private ComboBox cmbTexture;
		private Label lblOpen;
		private ButtonFolder btnOpen;
		private Label lblPattern;
		private ComboBox cmbPattern;
		private MyTrackbar trackBar2;
		private CheckBox chkRelief;
		private Label lblAngle;
		private Label lblImage;
		private Preview preview;
		private Panel panelTexture;
		private PreviewPicture picTexture;
		private Panel panel2;
		/// <summary>
		/// Stays -1 until Init copies the shared language index that every LP lookup uses.
		/// </summary>
		private int language = -1;
		private System.ComponentModel.Container components;

		public TextureForm()
		{   
			InitializeComponent();

			SortTabIndex tabSort = new SortTabIndex();
			tabSort.Sort(this);
			Utility.SetWindowSize(this, false);

			// trackBar1 drives filter.Amount over 0..255 and trackBar2 drives filter.Angle over
			// 0..360.
			trackBar1.Minimum = 0;
			trackBar1.Maximum = 255;
			trackBar2.Minimum = 0;
			trackBar2.Maximum = 360;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.groupBox1 = new GroupBox();
			this.panelTexture = new Panel();
			this.picTexture = new PreviewPicture();
			this.chkRelief = new CheckBox();
			this.cmbPattern = new ComboBox();
			this.lblPattern = new Label();
			this.lblOpen = new Label();
			this.btnOpen = new ButtonFolder();
			this.cmbTexture = new ComboBox();
			this.lblImage = new Label();
			this.trackBar2 = new MyTrackbar();
			this.trackBar1 = new MyTrackbar();
			this.lblIntensity = new Label();
			this.lblAngle = new Label();
			this.panel2 = new Panel();
			this.preview = new Preview();
			this.panel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panelTexture.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.btnOpen).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(710, 203);
			this.panel1.TabIndex = 1;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(360, 166);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(259, 166);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.panelTexture);
			this.groupBox1.Controls.Add(this.chkRelief);
			this.groupBox1.Controls.Add(this.cmbPattern);
			this.groupBox1.Controls.Add(this.lblPattern);
			this.groupBox1.Controls.Add(this.lblOpen);
			this.groupBox1.Controls.Add(this.btnOpen);
			this.groupBox1.Controls.Add(this.cmbTexture);
			this.groupBox1.Controls.Add(this.lblImage);
			this.groupBox1.Controls.Add(this.trackBar2);
			this.groupBox1.Controls.Add(this.trackBar1);
			this.groupBox1.Controls.Add(this.lblIntensity);
			this.groupBox1.Controls.Add(this.lblAngle);
			this.groupBox1.Location = new System.Drawing.Point(10, 5);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(691, 152);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// panelTexture
			// 
			this.panelTexture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelTexture.Controls.Add(this.picTexture);
			this.panelTexture.Location = new System.Drawing.Point(552, 18);
			this.panelTexture.Name = "panelTexture";
			this.panelTexture.Size = new System.Drawing.Size(130, 125);
			this.panelTexture.TabIndex = 4;
			// 
			// picTexture
			// 
			this.picTexture.Image = null;
			this.picTexture.Location = new System.Drawing.Point(24, 23);
			this.picTexture.Name = "picTexture";
			this.picTexture.Size = new System.Drawing.Size(77, 74);
			this.picTexture.TabIndex = 0;
			// 
			// chkRelief
			// 
			this.chkRelief.Checked = true;
			this.chkRelief.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRelief.Location = new System.Drawing.Point(442, 115);
			this.chkRelief.Name = "chkRelief";
			this.chkRelief.Size = new System.Drawing.Size(100, 23);
			this.chkRelief.TabIndex = 67;
			this.chkRelief.Text = "Relief";
			this.chkRelief.CheckedChanged += new System.EventHandler(this.chkRelief_CheckedChanged);
			// 
			// cmbPattern
			// 
			this.cmbPattern.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbPattern.Location = new System.Drawing.Point(110, 115);
			this.cmbPattern.Name = "cmbPattern";
			this.cmbPattern.Size = new System.Drawing.Size(322, 28);
			this.cmbPattern.TabIndex = 62;
			this.cmbPattern.SelectedIndexChanged += new System.EventHandler(this.cmbPattern_SelectedIndexChanged);
			// 
			// lblPattern
			// 
			this.lblPattern.AutoSize = true;
			this.lblPattern.Location = new System.Drawing.Point(10, 120);
			this.lblPattern.Name = "lblPattern";
			this.lblPattern.Size = new System.Drawing.Size(55, 20);
			this.lblPattern.TabIndex = 63;
			this.lblPattern.Text = "Pattern";
			// 
			// lblOpen
			// 
			this.lblOpen.AutoSize = true;
			this.lblOpen.Location = new System.Drawing.Point(475, 88);
			this.lblOpen.Name = "lblOpen";
			this.lblOpen.Size = new System.Drawing.Size(45, 20);
			this.lblOpen.TabIndex = 60;
			this.lblOpen.Text = "Open";
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(442, 83);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(28, 28);
			this.btnOpen.TabIndex = 68;
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// cmbTexture
			// 
			this.cmbTexture.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbTexture.Items.AddRange(new object[] {
            "",
            "Canvas1",
            "Canvas2",
            "Canvas3",
            "Canvas4",
            "Color1",
            "Color2",
            "Color3",
            "Craquele",
            "Fabric1",
            "Fabric2",
            "Fabric3",
            "IC",
            "Lepard",
            "Marble1",
            "Marble2",
            "Marble3",
            "Marble4",
            "Metal1",
            "Metal2",
            "Metal3",
            "Metal4",
            "Nature1",
            "Nature2 ",
            "Nature3",
            "Nature4",
            "Paper1",
            "Paper2",
            "Paper3",
            "Paper4",
            "Sandstone1",
            "Sandstone2",
            "Sandstone3",
            "Tiger",
            "Wall1",
            "Wall2",
            "Wall3",
            "Wall4 ",
            "Wood1 ",
            "Wood2",
            "Wood3 ",
            "Wood4 ",
            "Zebra"});
			this.cmbTexture.Location = new System.Drawing.Point(110, 83);
			this.cmbTexture.Name = "cmbTexture";
			this.cmbTexture.Size = new System.Drawing.Size(322, 28);
			this.cmbTexture.TabIndex = 54;
			this.cmbTexture.SelectedIndexChanged += new System.EventHandler(this.cmbTexture_SelectedIndexChanged);
			// 
			// lblImage
			// 
			this.lblImage.AutoSize = true;
			this.lblImage.Location = new System.Drawing.Point(10, 88);
			this.lblImage.Name = "lblImage";
			this.lblImage.Size = new System.Drawing.Size(51, 20);
			this.lblImage.TabIndex = 55;
			this.lblImage.Text = "Image";
			// 
			// trackBar2
			// 
			this.trackBar2.BackColor = System.Drawing.SystemColors.Control;
			this.trackBar2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackBar2.GradientColor1 = System.Drawing.Color.Black;
			this.trackBar2.GradientColor2 = System.Drawing.Color.White;
			this.trackBar2.Location = new System.Drawing.Point(110, 51);
			this.trackBar2.Name = "trackBar2";
			this.trackBar2.Size = new System.Drawing.Size(432, 28);
			this.trackBar2.TabIndex = 64;
			this.trackBar2.SliderMouseUp += new System.EventHandler(this.trackBar2_SliderMouseUp);
			// 
			// trackBar1
			// 
			this.trackBar1.BackColor = System.Drawing.SystemColors.Control;
			this.trackBar1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackBar1.GradientColor1 = System.Drawing.Color.Black;
			this.trackBar1.GradientColor2 = System.Drawing.Color.White;
			this.trackBar1.Location = new System.Drawing.Point(110, 18);
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new System.Drawing.Size(432, 28);
			this.trackBar1.TabIndex = 1;
			this.trackBar1.SliderMouseUp += new System.EventHandler(this.trackBar1_SliderMouseUp);
			// 
			// lblIntensity
			// 
			this.lblIntensity.AutoSize = true;
			this.lblIntensity.Location = new System.Drawing.Point(10, 23);
			this.lblIntensity.Name = "lblIntensity";
			this.lblIntensity.Size = new System.Drawing.Size(64, 20);
			this.lblIntensity.TabIndex = 9;
			this.lblIntensity.Text = "Intensity";
			// 
			// lblAngle
			// 
			this.lblAngle.AutoSize = true;
			this.lblAngle.Location = new System.Drawing.Point(10, 55);
			this.lblAngle.Name = "lblAngle";
			this.lblAngle.Size = new System.Drawing.Size(48, 20);
			this.lblAngle.TabIndex = 65;
			this.lblAngle.Text = "Angle";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 363);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(692, 203);
			this.panel2.TabIndex = 67;
			// 
			// preview
			// 
			this.preview.Cursor = System.Windows.Forms.Cursors.Default;
			this.preview.Dock = DockStyle.Fill;
			this.preview.Filter = null;
			this.preview.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.preview.Image = null;
			this.preview.Location = new System.Drawing.Point(0, 0);
			this.preview.Name = "preview";
			this.preview.Size = new System.Drawing.Size(692, 363);
			this.preview.TabIndex = 3;
			this.preview.Help += new System.EventHandler(this.preview_Help);
			this.preview.RandomValues += new System.EventHandler(this.preview_RandomValues);
			this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
			// 
			// TextureForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(692, 566);
			this.Controls.Add(this.preview);
			this.Controls.Add(this.panel2);
			this.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.Name = "TextureForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Texture";
			this.Load += new System.EventHandler(this.TextureForm_Load);
			this.Resize += new System.EventHandler(this.TextureForm_Resize);
			this.panel1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panelTexture.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.btnOpen).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void TextureForm_Resize(object sender, EventArgs e)
		{
			ResizeForm();
		}

		public void Init()
		{
			language = ToolTipForm.staticVariables.language;

			cancelButton.Text = LP.Text(language, LanguageItem.CancelB);
			preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);

			chkRelief.Text = LP.Text(language, LanguageItem.Relief);
			lblPattern.Text = LP.Text(language, LanguageItem.Pattern);
			lblOpen.Text = LP.Text(language, LanguageItem.Open);
			lblImage.Text = LP.Text(language, LanguageItem.Image);
			lblIntensity.Text = LP.Text(language, LanguageItem.Intensity);
			lblAngle.Text = LP.Text(language, LanguageItem.Angle);
			this.Text = LP.Name(language, EffectType.Texture);

			// Replaces the designer's texture names with localized ones. The list keeps 43 entries
			// in the same order, with the empty entry at 0, so item positions stay the same.
			cmbTexture.Items.Clear();
			cmbTexture.Items.AddRange(new object[] {
            							"",
            							LP.Text(language, LanguageItem.Canvas) + "1",
            							LP.Text(language, LanguageItem.Canvas) + "2",
            							LP.Text(language, LanguageItem.Canvas) + "3",
            							LP.Text(language, LanguageItem.Canvas) + "4",
            							LP.Text(language, LanguageItem.Color) + "1",
            							LP.Text(language, LanguageItem.Color) + "2",
            							LP.Text(language, LanguageItem.Color) + "3",
            							LP.Text(language, LanguageItem.Craquele),
            							LP.Text(language, LanguageItem.Fabric) + "1",
            							LP.Text(language, LanguageItem.Fabric) + "2",
            							LP.Text(language, LanguageItem.Fabric) + "3",
            							LP.Text(language, LanguageItem.IC),
            							LP.Text(language, LanguageItem.Lepard),
            							LP.Text(language, LanguageItem.Marble) + "1",
            							LP.Text(language, LanguageItem.Marble) + "2",
            							LP.Text(language, LanguageItem.Marble) + "3",
            							LP.Text(language, LanguageItem.Marble) + "4",
            							LP.Text(language, LanguageItem.Metal) + "1",
            							LP.Text(language, LanguageItem.Metal) + "2",
            							LP.Text(language, LanguageItem.Metal) + "3",
            							LP.Text(language, LanguageItem.Metal) + "4",
            							LP.Text(language, LanguageItem.Nature) + "1",
                                        LP.Text(language, LanguageItem.Nature) + "2",
            							LP.Text(language, LanguageItem.Nature) + "3",
            							LP.Text(language, LanguageItem.Nature) + "4",
                                        LP.Text(language, LanguageItem.Paper) + "1",
            							LP.Text(language, LanguageItem.Paper) + "2",
            							LP.Text(language, LanguageItem.Paper) + "3",
            							LP.Text(language, LanguageItem.Paper) + "4",
                                        LP.Text(language, LanguageItem.Sandstone) + "1",
            							LP.Text(language, LanguageItem.Sandstone) + "2",
            							LP.Text(language, LanguageItem.Sandstone) + "3",
            							LP.Text(language, LanguageItem.Tiger),
            							LP.Text(language, LanguageItem.Wall) + "1",
            							LP.Text(language, LanguageItem.Wall) + "2",
            							LP.Text(language, LanguageItem.Wall) + "3",
            							LP.Text(language, LanguageItem.Wall) + "4",
                                        LP.Text(language, LanguageItem.Wood) + "1",
            							LP.Text(language, LanguageItem.Wood) + "2",
            							LP.Text(language, LanguageItem.Wood) + "3",
            							LP.Text(language, LanguageItem.Wood) + "4",
            							LP.Text(language, LanguageItem.Zebra)});
			// If filter is still null, the handler that this selection raises returns at its null
			// check. Otherwise the handler writes the first texture into the filter.
			cmbTexture.SelectedIndex = 1;

			cmbPattern.Items.Clear();
			cmbPattern.Items.Add("");
			// Builds 35 entries: the empty entry 0 followed by patterns 1 through 34.
			for (int n = 1; n < 35; ++n)
				cmbPattern.Items.Add(LP.Text(language, LanguageItem.Pattern) + n);
			cmbPattern.SelectedIndex = 0; 
		}

		public Bitmap Image
		{
			set
			{
				preview.Image = value;
			}
		}

		public IFilter Filter
		{
			get
			{
				return filter;
			}
			set
			{
				updating = true;
				
				try
				{
					// A value of another type makes the cast throw, and a null makes the next line
					// throw. Either way the catch reports the error and updating is still cleared
					// afterwards.
					filter = (PopArtLibrary.Texture)value;

					trackBar1.Value = filter.Amount;
					trackBar2.Value = filter.Angle;
					chkRelief.Checked = filter.Relief;
					// Each list is set to the filter's index plus one, because entry 0 is the
					// empty choice. For example, an Index1 of -1 selects the empty entry and an
					// Index1 of 0 selects item 1.
					cmbTexture.SelectedIndex = filter.Index1 + 1;
					cmbPattern.SelectedIndex = filter.Index2 + 1;

					if (filter.Image != null)
					{
						Utility.FitPicture(panelTexture, picTexture, filter.Image, 0);
					}

					preview.Filter = filter;
				}
				catch(Exception ex)
				{
					MyMsgBox.ErrorBoxDev(this, ex);
				}

				updating = false;
			}
		}

		private void RefreshFilter()
		{
			preview.RefreshFilter();
		}

		private void ResizeForm()
		{
			// A minimized form has no useful size to centre against, so layout is left untouched
			// until the form is restored.
			if (this.WindowState == FormWindowState.Minimized)
				return;

            panel2.Height = this.panel1.Height;
            // Centres panel1 horizontally in the bottom strip. For example, a strip 692 wide and a
            // panel 710 wide give x = (692 - 710) / 2 = -9, so the overflow is split between both
            // sides.
            panel1.Location = new System.Drawing.Point((panel2.Width - panel1.Width) / 2, 0);
		}

		private void TextureForm_Load(object sender, EventArgs e)
		{
			ResizeForm();
		}

		private void preview_RandomValues(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			// With updating set, the control assignments below do not run their own handlers; the
			// filter is written directly and refreshed once at the end.
			updating = true;
			try
			{
				Random random = new Random();

				// One chained assignment sets both the filter's relief field and the checkbox to
				// true.
				filter.relief = chkRelief.Checked = true;
			
				trackBar1.Value = Utility.Rand(random, 20, 81);
				filter.Amount = trackBar1.Value;

				trackBar2.Value = Utility.Rand(random, 361);
				filter.Angle = trackBar2.Value;
			
				// A coin flip chooses either a random pattern or a random texture from entry 1 up.
				// The other list is reset to its empty entry, so only one of the two shows a
				// choice.
				if (Utility.Rand(random, 2) == 0)
				{
					cmbPattern.SelectedIndex = Utility.Rand(random, 1, cmbPattern.Items.Count);
					cmbTexture.SelectedIndex = 0;

					filter.Index2 = cmbPattern.SelectedIndex;
				}
				else
				{
					cmbTexture.SelectedIndex = Utility.Rand(random, 1, cmbTexture.Items.Count);
					cmbPattern.SelectedIndex = 0;
					
					filter.Index1 = cmbTexture.SelectedIndex;
				}

				if (filter.Image != null)
				{
					Utility.FitPicture(panelTexture, picTexture, filter.Image, 0);
				}
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			updating = false;
			this.Cursor = Cursors.Default;
		}

		private void preview_RefreshForm(object sender, EventArgs e)
		{
			this.Refresh();
		}

		private void cmbTexture_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updating)
				return;

			if (filter == null)
                return;

			// Entry 0 is the empty choice; selecting it leaves the filter unchanged.
			if (cmbTexture.SelectedIndex == 0)
				return;

			this.Cursor = Cursors.WaitCursor;
			
			try
			{
				// Repaints the combo box so the new choice shows while the wait cursor is up
				// during the filter work.
				cmbTexture.Refresh();
	
				filter.Index1 = cmbTexture.SelectedIndex;

				// Clears the pattern list so that a texture and a pattern are not both shown.
				// Because updating is false here, this raises cmbPattern's handler, which returns
				// at its index-0 check.
				if (cmbPattern.Items.Count > 0)
					cmbPattern.SelectedIndex = 0;

				if (filter.Image != null)
				{
					Utility.FitPicture(panelTexture, picTexture, filter.Image, 0);
				}
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			if (updating)
				return;

			try
			{
				string fileName = Utility.OpenFile("");
				// An empty name is treated as no selection and leaves the filter unchanged.
				if (fileName != "")
				{
					this.Cursor = Cursors.WaitCursor;
					try
					{
						this.Refresh();
						filter.Image = MyImage.FromFile(fileName);
						if (filter.Image != null)
						{
							Utility.FitPicture(panelTexture, picTexture, filter.Image, 0);
						}
						RefreshFilter();
					}
					catch(Exception ex)
					{
						// Failures while loading the file go to the file-specific error box. The
						// outer catch covers errors from the file dialog call itself.
						MyMsgBox.ErrorBoxOpen(this, ex, fileName, ToolTipForm.staticVariables);
					}
				}
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}

			// Sits after both catch blocks, so the cursor returns to default on every path.
			this.Cursor = Cursors.Default;
		}

		private void cmbPattern_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updating)
				return;

			if (filter == null)
                return;

			// Entry 0 is the empty choice and changes nothing.
			if (cmbPattern.SelectedIndex == 0)
				return;

			this.Cursor = Cursors.WaitCursor;
			
			try
			{
				cmbPattern.Refresh();

				filter.Index2 = cmbPattern.SelectedIndex;
				
				// Mirrors the texture handler: the texture list's handler returns at its own
				// index-0 check.
				if (cmbTexture.Items.Count > 0)
					cmbTexture.SelectedIndex = 0;
	
				if (filter.Image != null)
				{
					Utility.FitPicture(panelTexture, picTexture, filter.Image, 0);
				}
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}

		private void chkRelief_CheckedChanged(object sender, EventArgs e)
		{
			if (updating)
				return;

			this.Cursor = Cursors.WaitCursor;

			try
			{
				// Writes relief straight from the checkbox and recomputes the preview at once.
				filter.Relief = chkRelief.Checked;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}

		private void trackBar1_SliderMouseUp(object sender, EventArgs e)
		{
			if (updating)
				return;

			// Runs only on slider mouse-up and is skipped when the value equals the filter's, so a
			// release without movement does not recompute the preview.
			if (filter.Amount == trackBar1.Value)
				return;
			
			this.Cursor = Cursors.WaitCursor;
			try
			{
				filter.Amount = trackBar1.Value;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}

		private void trackBar2_SliderMouseUp(object sender, EventArgs e)
		{
			if (updating)
				return;

			// Same rule as the intensity slider, applied to filter.Angle.
			if (filter.Angle == trackBar2.Value)
				return;
			
			this.Cursor = Cursors.WaitCursor;
			try
			{
				filter.Angle = trackBar2.Value;
				RefreshFilter();
			}
			catch(Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}

		private void preview_Help(object sender, EventArgs e)
		{
			FormMain.ShowHelp(EffectType.Texture);
		}
	}
}
