using System.Drawing;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the typography mosaic (the image laid out in the letters of the text): the
	/// preview with the offset, the opacity, the background colour, the text and its font of the
	/// filter's FilterInfo, OK and Cancel. Image takes the source and gives back the finished
	/// mosaic, which the caller puts into the document.
	/// </summary>
	public class TypoEffectForm : PreviewForm1
	{
		public void Init()
		{
			Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
		}

		public new Bitmap Image
		{
			get { return filter == null || preview.Image == null ? null : filter.Apply(preview.Image); }
			set { preview.Image = value; }
		}
	}
}
