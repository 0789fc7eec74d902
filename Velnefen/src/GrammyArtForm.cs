using System.Drawing;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the Grammy art effects (the image written in the words of the text): the preview
	/// with the level, the switches, the colours, the text and its font of the filter's
	/// FilterInfo, OK and Cancel. Image takes the source and gives back the finished word-art
	/// picture, which the caller puts into the document.
	/// </summary>
	public class GrammyArtForm : PreviewForm1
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
