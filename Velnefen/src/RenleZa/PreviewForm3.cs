namespace RenleZa
{
	/// <summary>
	/// Effect dialog of preview layout 3: the parameter dialog of PreviewForm1 for the main
	/// program, whose StaticVariables, sample images and help it takes itself.
	/// </summary>
	public class PreviewForm3 : PreviewForm1
	{
		public PreviewForm3()
			: base(Velnefen.ToolTipForm.staticVariables, Velnefen.FormMain.randomImagesForm, new HelpDelegate(Velnefen.FormMain.ShowHelp))
		{
		}
	}
}
