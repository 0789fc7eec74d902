using System.Collections.Generic;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// The dialog of MazeFromClipArt: the effect dialog, with the clip art list handed to the
	/// filter so its clip-art parameter chooses from it.
	/// </summary>
	public class MazeFromClipArtForm : PreviewForm1
	{
		private List<ClipArtItem> clipArtItems;

		public MazeFromClipArtForm(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate, List<ClipArtItem> clipArtItems)
			: base(staticVariables, randomImagesForm, helpDelegate)
		{
			this.clipArtItems = clipArtItems;
		}

		public new IFilter Filter
		{
			get { return base.Filter; }
			set
			{
				value.SetClipArtItems(clipArtItems, language);
				base.Filter = value;
			}
		}
	}
}
