/*
 * Edits a GalleryWrap filter in a dialog with a live preview. Init must run before Filter is set,
 * because it reads the language the slider captions use and fills the type list. Setting Filter
 * keeps the filter's FilterInfo, gives the filter to the preview and loads the controls. Each
 * control then passes its value to that FilterInfo under a fixed parameter number. It also passes
 * the updating flag, which is set while the controls are being loaded. The preview's
 * RefreshControls reloads the controls from the filter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;
using RenleZa.Controls;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the gallery wrap (the picture made ready for a canvas on a frame): the image with
	/// its wrap border, the border widths left/right and top/bottom, the kind of border (the
	/// mirrored edge, the fill colour only, or the whole picture stretched) and the fill colour,
	/// OK and Cancel.
	/// </summary>
	public class GalleryWrapForm : Form
	{
		/// <summary>
		/// Row order of the type list: a row index maps to a GalleryWrapType through this array,
		/// both when loading and when the user picks.
		/// </summary>
		private static readonly GalleryWrapType[] types = { GalleryWrapType.Duplicate, GalleryWrapType.MirrorDuplicate, GalleryWrapType.Stretch };
		private StaticVariables staticVariables;
		/// <summary>
		/// Stays -1 until Init reads the program's language.
		/// </summary>
		private int language = -1;
		private GalleryWrap filter;
		private FilterInfo info;
		private bool updating;

		private Preview preview;
		private Panel panel1;
		private Panel panel2;
		private MyTrackbar trackHorizontal;
		private MyTrackbar trackVertical;
		private Label lblType;
		private ComboBox cmbType;
		private Label lblColor;
		private ColorAndPicker colorFill;
		private Button okButton;
		private Button cancelButton;

		public GalleryWrapForm(StaticVariables staticVariables)
		{
			this.staticVariables = staticVariables;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.preview = new Preview();
			this.panel1 = new Panel();
			this.panel2 = new Panel();
			this.trackHorizontal = new MyTrackbar();
			this.trackVertical = new MyTrackbar();
			this.lblType = new Label();
			this.cmbType = new ComboBox();
			this.lblColor = new Label();
			this.colorFill = new ColorAndPicker();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// preview
			// 
			this.preview.Dock = DockStyle.Fill;
			this.preview.RefreshControls += new RefreshControlsEventHandler(this.preview_RefreshControls);
			this.preview.Help += new EventHandler(this.preview_Help);
			this.preview.RefreshForm += new EventHandler(this.preview_RefreshForm);
			// 
			// trackHorizontal, trackVertical: Int1 and Int2
			// 
			this.trackHorizontal.Location = new Point(8, 8);
			this.trackHorizontal.Size = new Size(284, 28);
			this.trackHorizontal.Tag = 1;
			this.trackHorizontal.ValueChanged += new EventHandler(this.track_ValueChanged);
			this.trackHorizontal.SliderMouseUp += new EventHandler(this.track_SliderMouseUp);
			this.trackVertical.Location = new Point(8, 44);
			this.trackVertical.Size = new Size(284, 28);
			this.trackVertical.Tag = 2;
			this.trackVertical.ValueChanged += new EventHandler(this.track_ValueChanged);
			this.trackVertical.SliderMouseUp += new EventHandler(this.track_SliderMouseUp);
			// 
			// lblType, cmbType: Int3
			// 
			this.lblType.Location = new Point(8, 88);
			this.lblType.Size = new Size(100, 20);
			this.cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbType.Location = new Point(112, 84);
			this.cmbType.Size = new Size(180, 24);
			this.cmbType.SelectedIndexChanged += new EventHandler(this.cmbType_SelectedIndexChanged);
			// 
			// lblColor, colorFill: Color1
			// 
			this.lblColor.Location = new Point(8, 124);
			this.lblColor.Size = new Size(100, 20);
			this.colorFill.Location = new Point(112, 118);
			this.colorFill.ColorChanged += new EventHandler(this.colorFill_ColorChanged);
			// 
			// okButton, cancelButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(8, 8);
			this.okButton.Size = new Size(100, 28);
			this.okButton.Text = "OK";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(112, 8);
			this.cancelButton.Size = new Size(100, 28);
			this.cancelButton.Text = "Cancel";
			this.panel2.Controls.Add(this.okButton);
			this.panel2.Controls.Add(this.cancelButton);
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Height = 44;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new Control[] { this.trackHorizontal, this.trackVertical, this.lblType, this.cmbType, this.lblColor, this.colorFill, this.panel2 });
			this.panel1.Dock = DockStyle.Right;
			this.panel1.Width = 300;
			// 
			// GalleryWrapForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(888, 560);
			this.Controls.Add(this.preview);
			this.Controls.Add(this.panel1);
			this.Font = new Font("Segoe UI", 9F);
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Gallery Wrap";
			this.ResumeLayout(false);
		}

		public void Init()
		{
			language = staticVariables.language;
			preview.Init(staticVariables, FormMain.randomImagesForm, true);
			colorFill.Init(staticVariables);
			this.Text = LP.Name(language, EffectType.GalleryWrap);
			cancelButton.Text = LP.Text(language, LanguageItem.Cancel);
			lblType.Text = LP.Text(language, LanguageItem.Type);
			lblColor.Text = LP.Text(language, LanguageItem.Fill);
			updating = true;
			cmbType.Items.Clear();
			foreach (GalleryWrapType type in types)
				cmbType.Items.Add(LP.SplitWords(type.ToString()));
			updating = false;
		}

		public IFilter Filter
		{
			get { return filter; }
			set
			{
				// Any filter other than a GalleryWrap fails this cast.
				filter = (GalleryWrap)value;
				info = filter.GetFilterInfo();
				preview.Filter = filter;
				LoadControls();
			}
		}

		public Bitmap Image
		{
			set { preview.Image = value; }
		}

		/// <summary>
		/// Fills the controls from the filter, without rendering.
		/// </summary>
		private void LoadControls()
		{
			updating = true;
			// Both border widths range from 0 to 1000 pixels.
			trackHorizontal.Init(LP.Text(language, LanguageItem.Horizontal) + " (px)", 0, 1000, filter.HorizontalPixels);
			trackVertical.Init(LP.Text(language, LanguageItem.Vertical) + " (px)", 0, 1000, filter.VerticalPixels);
			// A type missing from types gives IndexOf -1, which is shown as row 0.
			cmbType.SelectedIndex = Math.Max(0, Array.IndexOf(types, filter.GalleryWrapType));
			colorFill.Color = filter.FillColor;
			updating = false;
		}

		private void track_ValueChanged(object sender, EventArgs e)
		{
			MyTrackbar track = (MyTrackbar)sender;
			// Tag picks the parameter: 1 is horizontal, 2 is vertical. This sends true on each
			// change while dragging; track_SliderMouseUp sends the same value with false.
			info.SetIntParameter(this, preview, updating, (int)track.Tag, track.Value, true);
		}

		private void track_SliderMouseUp(object sender, EventArgs e)
		{
			MyTrackbar track = (MyTrackbar)sender;
			info.SetIntParameter(this, preview, updating, (int)track.Tag, track.Value, false);
		}

		private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbType.SelectedIndex >= 0)
				info.SetIntParameter(this, preview, updating, 3, (int)types[cmbType.SelectedIndex], false);
		}

		private void colorFill_ColorChanged(object sender, EventArgs e)
		{
			info.SetColorParameter(this, preview, updating, 1, colorFill.Color);
		}

		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			LoadControls();
		}

		private void preview_Help(object sender, EventArgs e)
		{
			FormMain.ShowHelp(EffectType.GalleryWrap);
		}

		private void preview_RefreshForm(object sender, EventArgs e)
		{
			Refresh();
		}
	}
}
