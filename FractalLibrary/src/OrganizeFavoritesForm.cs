/*
 * Builds a fixed-size dialog in code with a caption, a checked list of favourites and two buttons.
 * The caller fills listFavorites, shows the dialog and, on OK, reads the checked items to delete
 * them. Init supplies the language texts and labels the OK button Delete.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace FractalLibrary
{
    /// <summary>
    /// Lists the favourites; the caller deletes the checked ones when the dialog ends with OK.
    /// </summary>
    public class OrganizeFavoritesForm : Form
    {
        private Label lblCheck = new Label();
        /// <summary>
        /// Public so the caller can fill it before showing the dialog and read its checked items
        /// afterwards; the form itself adds no items.
        /// </summary>
        public CheckedListBox listFavorites = new CheckedListBox();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();

        public OrganizeFavoritesForm()
        {
            this.SuspendLayout();
            lblCheck.Location = new Point(8, 8);
            lblCheck.Size = new Size(304, 20);
            listFavorites.Location = new Point(8, 32);
            listFavorites.Size = new Size(304, 240);
            // One click toggles an item's check instead of first selecting it, and IntegralHeight
            // off keeps the list exactly 240 pixels high rather than shrinking it to whole rows.
            listFavorites.CheckOnClick = true;
            listFavorites.IntegralHeight = false;
            btnOK.Location = new Point(156, 280);
            btnOK.Size = new Size(75, 24);
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.Location = new Point(237, 280);
            btnCancel.Size = new Size(75, 24);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { lblCheck, listFavorites, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(320, 312);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        public void Init(int language)
        {
            LP lp = new LP(language);
            this.Text = lp.MenuName(EffectType.OrganizeFavorites);
            lblCheck.Text = lp.Text(LanguageItem.OrganizeFavoritesCheckItems);
            // The OK button shows Delete, so confirming is the delete action; Cancel or Escape
            // returns DialogResult.Cancel instead.
            btnOK.Text = lp.Text(LanguageItem.Delete);
            btnCancel.Text = lp.Text(LanguageItem.Cancel);
        }
    }
}
