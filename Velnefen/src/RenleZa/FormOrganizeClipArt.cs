using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AdobeColorPicker;
using Velnefen;
using EventHandler = System.EventHandler;

namespace RenleZa
{
	/// <summary>
	/// Organises the clip art library (Resources\Clipart.xml): each entry is a font whose glyphs
	/// are clip art. Fonts can be added, removed, moved up or down and given another display
	/// colour, and the library can be restored from its backup. Reload tells the caller that
	/// the library changed and its clip art must be loaded again.
	/// </summary>
	public class FormOrganizeClipArt : Form
	{
		private StaticVariables staticVariables;
		private HelpDelegate helpDelegate;
		private ClipArtIO clipArtIO = new ClipArtIO();
		private bool reload;

		private ListBox listFonts = new ListBox();
		private Button btnAdd = new Button();
		private Button btnRemove = new Button();
		private Button btnUp = new Button();
		private Button btnDown = new Button();
		private Button btnColor = new Button();
		private Button btnRestore = new Button();
		private Button btnHelp = new Button();
		private Button btnClose = new Button();

		public FormOrganizeClipArt(StaticVariables staticVariables, HelpDelegate helpDelegate)
		{
			this.staticVariables = staticVariables;
			this.helpDelegate = helpDelegate;
			this.SuspendLayout();
			listFonts.Location = new Point(8, 8);
			listFonts.Size = new Size(260, 300);
			listFonts.IntegralHeight = false;
			Button[] buttons = new Button[] { btnAdd, btnRemove, btnUp, btnDown, btnColor, btnRestore, btnHelp, btnClose };
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Location = new Point(276, 8 + i * 32);
				buttons[i].Size = new Size(110, 26);
				this.Controls.Add(buttons[i]);
			}
			btnUp.Text = "\u2191";
			btnDown.Text = "\u2193";
			btnClose.DialogResult = DialogResult.Cancel;
			btnAdd.Click += new EventHandler(btnAdd_Click);
			btnRemove.Click += new EventHandler(btnRemove_Click);
			btnUp.Click += new EventHandler(btnUp_Click);
			btnDown.Click += new EventHandler(btnDown_Click);
			btnColor.Click += new EventHandler(btnColor_Click);
			btnRestore.Click += new EventHandler(btnRestore_Click);
			btnHelp.Click += new EventHandler(btnHelp_Click);
			this.Controls.Add(listFonts);
			this.CancelButton = btnClose;
			this.ClientSize = new Size(394, 316);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		public bool Reload
		{
			get { return reload; }
		}

		public void Init()
		{
			reload = false;
			int language = staticVariables == null ? 0 : staticVariables.language;
			this.Text = "Clip Art";
			btnAdd.Text = "Add";
			btnRemove.Text = "Remove";
			btnColor.Text = LP.Text(language, LanguageItem.Color);
			btnRestore.Text = LP.Text(language, LanguageItem.Reset);
			btnHelp.Text = LP.Text(language, LanguageItem.Help);
			btnClose.Text = LP.Text(language, LanguageItem.Cancel);
			FillList(0);
		}

		private void FillList(int selected)
		{
			listFonts.Items.Clear();
			XmlNodeList fonts = clipArtIO.GetFonts();
			if (fonts != null)
			{
				foreach (XmlNode font in fonts)
				{
					XmlNode family = font.SelectSingleNode("FontFamily");
					listFonts.Items.Add(family == null ? "" : family.InnerText);
				}
			}
			if (listFonts.Items.Count > 0) listFonts.SelectedIndex = Math.Max(0, Math.Min(selected, listFonts.Items.Count - 1));
		}

		private string Selected
		{
			get { return listFonts.SelectedItem as string; }
		}

		private void Changed(int selected)
		{
			reload = true;
			FillList(selected);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			using (FontDialog dialog = new FontDialog())
			{
				if (dialog.ShowDialog() != DialogResult.OK) return;
				this.Cursor = Cursors.WaitCursor;
				if (clipArtIO.Save(dialog.Font, Color.Black, null, null)) Changed(listFonts.Items.Count);
				this.Cursor = Cursors.Default;
			}
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (Selected == null) return;
			clipArtIO.Remove(Selected);
			Changed(listFonts.SelectedIndex);
		}

		private void btnUp_Click(object sender, EventArgs e)
		{
			if (Selected != null && clipArtIO.Move(Selected, true)) Changed(listFonts.SelectedIndex - 1);
		}

		private void btnDown_Click(object sender, EventArgs e)
		{
			if (Selected != null && clipArtIO.Move(Selected, false)) Changed(listFonts.SelectedIndex + 1);
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			if (Selected == null) return;
			using (ColorPickerForm form = new ColorPickerForm(Color.Black, staticVariables))
			{
				if (form.ShowDialog() == DialogResult.OK && clipArtIO.ReplaceColor(Selected, form.PrimaryColor)) Changed(listFonts.SelectedIndex);
			}
		}

		private void btnRestore_Click(object sender, EventArgs e)
		{
			if (clipArtIO.Restore()) Changed(0);
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			if (helpDelegate != null) helpDelegate(EffectType.ClipArt);
		}
	}
}
