using System;
using System.Drawing;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the Polaroid effects: the image as Polaroid prints, with the count, the switches,
	/// the text and background colours and the kind of the filter's FilterInfo, OK and Cancel;
	/// below, what lies behind the prints (a colour, the image itself, nothing, a gradient or an
	/// image from a file) and the captions, one line for each print. GetResult gives the finished
	/// picture of a source.
	/// </summary>
	public class PolaroidForm : PreviewForm1
	{
		private static readonly BackgroundType[] backgrounds = { BackgroundType.Color, BackgroundType.CurrentImage, BackgroundType.Transparent, BackgroundType.Gradient, BackgroundType.Image };
		private Panel panelPolaroid;
		private Label lblBackground;
		private ComboBox cmbBackground;
		private Label lblText;
		private TextBox txtCaptions;
		private string file = "";
		private Bitmap bgImg;

		public PolaroidForm(Form randomImagesForm)
		{
			this.randomImagesForm = randomImagesForm;
			lblBackground = new Label();
			lblBackground.Location = new Point(8, 10);
			lblBackground.Size = new Size(100, 20);
			cmbBackground = new ComboBox();
			cmbBackground.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbBackground.Location = new Point(112, 6);
			cmbBackground.Size = new Size(180, 24);
			cmbBackground.SelectedIndexChanged += new EventHandler(cmbBackground_SelectedIndexChanged);
			lblText = new Label();
			lblText.Location = new Point(308, 10);
			lblText.Size = new Size(80, 20);
			txtCaptions = new TextBox();
			txtCaptions.Multiline = true;
			txtCaptions.ScrollBars = ScrollBars.Vertical;
			txtCaptions.Location = new Point(392, 6);
			txtCaptions.Size = new Size(300, 52);
			txtCaptions.Leave += new EventHandler(txtCaptions_Leave);
			panelPolaroid = new Panel();
			panelPolaroid.Dock = DockStyle.Bottom;
			panelPolaroid.Height = 64;
			panelPolaroid.Controls.AddRange(new Control[] { lblBackground, cmbBackground, lblText, txtCaptions });
			this.Controls.Add(panelPolaroid);
			preview.RefreshControls += new RefreshControlsEventHandler(preview_RefreshControls);
		}

		public void Init()
		{
			Init(ToolTipForm.staticVariables, randomImagesForm, FormMain.ShowHelp);
			lblBackground.Text = LP.Text(language, LanguageItem.Background);
			lblText.Text = LP.Text(language, LanguageItem.Text);
			updating = true;
			cmbBackground.Items.Clear();
			cmbBackground.Items.AddRange(new object[] { LP.Text(language, LanguageItem.Color), LP.Text(language, LanguageItem.CurrentImage),
				LP.Text(language, LanguageItem.Transparent), LP.Text(language, LanguageItem.Gradient), LP.Text(language, LanguageItem.Image) });
			updating = false;
		}

		public new IFilter Filter
		{
			get { return filter; }
			set
			{
				base.Filter = value;
				updating = true;
				// The filter's captions cannot be read back; they stay until new ones are typed.
				txtCaptions.Clear();
				updating = false;
				LoadBackground();
			}
		}

		/// <summary>
		/// Kinds this dialog does not offer (several colours, a texture of the effect's own) show
		/// no choice and stay as they are until one is picked.
		/// </summary>
		private void LoadBackground()
		{
			updating = true;
			cmbBackground.SelectedIndex = Array.IndexOf(backgrounds, ((Polaroid)filter).BackGround);
			updating = false;
		}

		/// <summary>
		/// The finished picture: the filter at full quality on srcImg.
		/// </summary>
		public Bitmap GetResult(Bitmap srcImg)
		{
			filter.IsPreview(false);
			return filter.Apply(srcImg);
		}

		private void cmbBackground_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updating || cmbBackground.SelectedIndex < 0)
				return;
			Polaroid polaroid = (Polaroid)filter;
			BackgroundType background = backgrounds[cmbBackground.SelectedIndex];
			// An image behind the prints needs a file; without one the choice is not taken.
			if (background == BackgroundType.Image)
			{
				file = Utility.OpenFile(file);
				Bitmap image = file == "" ? null : MyImage.FromFile(file);
				if (image == null)
				{
					LoadBackground();
					return;
				}
				// The brush is built on the bitmap, which is kept until the next one replaces it.
				polaroid.TextureBrush = new TextureBrush(image);
				Utility.DisposeImage(ref bgImg);
				bgImg = image;
			}
			polaroid.BackGround = background;
			preview.RefreshFilter();
		}

		private void txtCaptions_Leave(object sender, EventArgs e)
		{
			if (!txtCaptions.Modified)
				return;
			txtCaptions.Modified = false;
			((Polaroid)filter).Text = txtCaptions.Lines;
			preview.RefreshFilter();
		}

		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			LoadBackground();
		}
	}
}
