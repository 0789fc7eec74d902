using System;
using System.Drawing;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of Vectorize and Vector pop art: the image traced into polygons, with the colour
	/// count, polygon size, threshold, contrast, pop-art grid and the switches and colours of the
	/// filter's FilterInfo, OK, Cancel and Layers. Image takes the source and gives back the
	/// traced picture; "Export as SVG" writes the polygons as an SVG file beside the document.
	/// </summary>
	public class VectorizeForm : PreviewForm1
	{
		private string path;
		private Panel panelSVG;
		private Button btnSVG;

		public VectorizeForm()
		{
			btnSVG = new Button();
			btnSVG.Text = "Export as SVG";
			btnSVG.Location = new Point(8, 6);
			btnSVG.Size = new Size(200, 28);
			btnSVG.Click += new EventHandler(btnSVG_Click);
			panelSVG = new Panel();
			panelSVG.Dock = DockStyle.Bottom;
			panelSVG.Height = 40;
			panelSVG.Controls.Add(btnSVG);
			this.Controls.Add(panelSVG);
		}

		/// <summary>
		/// path is the document's file, where the SVG export starts; empty for a collage or when
		/// there is no document.
		/// </summary>
		public void Init(StaticVariables staticVariables, string path)
		{
			this.path = path;
			Init(staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
		}

		public new Bitmap Image
		{
			get { return filter == null || preview.Image == null ? null : filter.Apply(preview.Image); }
			set { preview.Image = value; }
		}

		private void btnSVG_Click(object sender, EventArgs e)
		{
			Vectorize vectorize = filter as Vectorize;
			if (vectorize == null)
				return;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// The polygons are those of the last run of the filter, the one the preview shows.
				MyImage.ExportAsSVG(this, path, vectorize.GetLayerInfo(language, true), vectorize.GetSize(),
					vectorize.info.Color1, vectorize.GetSpace() > 0, staticVariables);
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = Cursors.Default;
		}
	}
}
