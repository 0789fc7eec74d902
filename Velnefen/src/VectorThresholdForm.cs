using System;
using System.Drawing;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the threshold effects (VectorThreshold and its kinds): the image cut at the
	/// threshold and finished by the effect, with the threshold, polygon size, switches and colours
	/// of the filter's FilterInfo, OK, Cancel and Layers. For the vector backgrounds it also picks
	/// what fills the foreground (the thresholded picture) and the background: a solid colour, a
	/// shape, coloured shapes or a gradient. Image takes the source and gives back the result.
	/// </summary>
	public class VectorThresholdForm : PreviewForm1
	{
		private static readonly BackgroundType[] kinds = { BackgroundType.Solid, BackgroundType.Shape, BackgroundType.MCShape, BackgroundType.MCGradient };
		private Panel panelKinds;
		private Label lblForeground;
		private Label lblBackground;
		private ComboBox cmbForeground;
		private ComboBox cmbBackground;

		public VectorThresholdForm()
		{
			lblForeground = new Label();
			lblForeground.Location = new Point(8, 10);
			lblForeground.Size = new Size(100, 20);
			cmbForeground = new ComboBox();
			cmbForeground.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbForeground.Location = new Point(112, 6);
			cmbForeground.Size = new Size(180, 24);
			cmbForeground.SelectedIndexChanged += new EventHandler(cmbKind_SelectedIndexChanged);
			lblBackground = new Label();
			lblBackground.Location = new Point(308, 10);
			lblBackground.Size = new Size(100, 20);
			cmbBackground = new ComboBox();
			cmbBackground.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbBackground.Location = new Point(412, 6);
			cmbBackground.Size = new Size(180, 24);
			cmbBackground.SelectedIndexChanged += new EventHandler(cmbKind_SelectedIndexChanged);
			panelKinds = new Panel();
			panelKinds.Dock = DockStyle.Bottom;
			panelKinds.Height = 36;
			panelKinds.Controls.AddRange(new Control[] { lblForeground, cmbForeground, lblBackground, cmbBackground });
			this.Controls.Add(panelKinds);
			preview.RefreshControls += new RefreshControlsEventHandler(preview_RefreshControls);
		}

		/// <summary>
		/// path is the document's file (empty for a collage or without a document); the threshold
		/// effects export layers, not SVG, so it is not kept.
		/// </summary>
		public void Init(StaticVariables staticVariables, string path)
		{
			Init(staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
			lblForeground.Text = LP.Text(language, LanguageItem.Foreground);
			lblBackground.Text = LP.Text(language, LanguageItem.Background);
			string[] names = { LP.Text(language, LanguageItem.Solid), LP.Text(language, LanguageItem.Shape),
				LP.Name(language, EffectType.MCShape), LP.Name(language, EffectType.MCGradient) };
			updating = true;
			cmbForeground.Items.Clear();
			cmbForeground.Items.AddRange(names);
			cmbBackground.Items.Clear();
			cmbBackground.Items.AddRange(names);
			updating = false;
		}

		public new IFilter Filter
		{
			get { return filter; }
			set
			{
				base.Filter = value;
				LoadKinds();
			}
		}

		/// <summary>
		/// Only the vector backgrounds (not BackgroundRandom, which draws a random image) have a
		/// foreground and background to choose.
		/// </summary>
		private void LoadKinds()
		{
			VectorThresholdBackground background = filter as VectorThresholdBackground;
			bool hasKinds = background != null && background.shape1 != null;
			panelKinds.Visible = hasKinds;
			if (!hasKinds)
				return;
			updating = true;
			cmbForeground.SelectedIndex = Math.Max(0, Array.IndexOf(kinds, background.foregroundType));
			cmbBackground.SelectedIndex = Math.Max(0, Array.IndexOf(kinds, background.backgroundType));
			updating = false;
		}

		public new Bitmap Image
		{
			get { return filter == null || preview.Image == null ? null : filter.Apply(preview.Image); }
			set { preview.Image = value; }
		}

		private void cmbKind_SelectedIndexChanged(object sender, EventArgs e)
		{
			VectorThresholdBackground background = filter as VectorThresholdBackground;
			if (updating || background == null || cmbForeground.SelectedIndex < 0 || cmbBackground.SelectedIndex < 0)
				return;
			background.foregroundType = kinds[cmbForeground.SelectedIndex];
			background.backgroundType = kinds[cmbBackground.SelectedIndex];
			preview.RefreshFilter();
		}

		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			LoadKinds();
		}
	}
}
