using System;
using System.Drawing;
using System.Windows.Forms;
using Velnefen.Controls;

namespace RenleZa
{
	/// <summary>
	/// Text dialog: the text tool drawn over the image, edited with the program's text control
	/// (font, size, style, warp, effects). OK keeps the edited tool in Filter.
	/// </summary>
	public class TextForm : Form
	{
		private StaticVariables staticVariables;
		private TextControl textControl;
		private PictureBox picture;
		private Button btnOK;
		private Button btnCancel;
		private Bitmap image;
		private Random rand = new Random();

		public TextTool textTool;

		public TextForm(StaticVariables staticVariables)
		{
			this.staticVariables = staticVariables;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			textControl = new TextControl();
			textControl.Dock = DockStyle.Top;
			picture = new PictureBox();
			picture.Dock = DockStyle.Fill;
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			picture.BackColor = SystemColors.ControlDark;
			btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(8, 8);
			btnCancel = new Button();
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(92, 8);
			Panel panelButtons = new Panel();
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Height = 40;
			panelButtons.Controls.Add(btnOK);
			panelButtons.Controls.Add(btnCancel);
			this.Controls.Add(picture);
			this.Controls.Add(textControl);
			this.Controls.Add(panelButtons);
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(800, 600);
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		public void Init()
		{
			int language = staticVariables == null ? 0 : staticVariables.language;
			btnCancel.Text = LP.Text(language, LanguageItem.Cancel);
			textControl.TextForm = this;
		}

		public TextTool Filter
		{
			get { return textTool; }
			set
			{
				textTool = value;
				textControl.TextForm = this;
				RefreshFilter(false);
			}
		}

		public Bitmap Image
		{
			get { return image; }
			set { image = value; RefreshFilter(false); }
		}

		/// <summary>
		/// Draws the text over a copy of the image. The text tool keeps no history, so
		/// addToHistory has nothing to store.
		/// </summary>
		public void RefreshFilter(bool addToHistory)
		{
			if (textTool == null || image == null) return;
			try
			{
				Bitmap bm = (Bitmap)image.Clone();
				using (Graphics g = Graphics.FromImage(bm))
					textTool.Draw(g, new RectangleF(0, 0, bm.Width, bm.Height), null, 0);
				Image old = picture.Image;
				picture.Image = bm;
				if (old != null) old.Dispose();
			}
			catch (Exception ex)
			{
				MyMessageBox.ErrorBoxDev(this, ex);
			}
		}

		/// <summary>
		/// Random style of the text: bold, italic, outline, shadow and 3D on or off; with all also
		/// a random alignment.
		/// </summary>
		public void RandomValues(bool all)
		{
			if (textTool == null) return;
			textTool.Bold = rand.Next(2) == 0;
			textTool.Italic = rand.Next(2) == 0;
			textTool.Outline = rand.Next(2) == 0;
			textTool.DropShadow = rand.Next(2) == 0;
			textTool.D3Effect = rand.Next(2) == 0;
			if (all) textTool.Alignment = (StringAlignment)rand.Next(3);
			RefreshFilter(true);
		}
	}
}
