using RenleZa;
using Velnefen;

namespace PopArtLibrary
{
	/// <summary>
	/// The per-character word-art filter of a text layer, with the text tool that edits its text
	/// while the layer is shown as text art.
	/// </summary>
	public class WordArtFilter : PerCharFilter
	{
		public TextTool textTool = new TextTool();

		public WordArtFilter(string style) : base(FilterType.WordArt, style)
		{
		}

		public WordArtFilter(WordArtFilter wordArtFilter) : base(wordArtFilter)
		{
			textTool = new TextTool(wordArtFilter.textTool);
		}

		public override IFilter Clone()
		{
			return new WordArtFilter(this);
		}
	}
}
