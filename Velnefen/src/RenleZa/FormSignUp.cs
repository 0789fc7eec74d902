using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// Takes a registration name and key, and the interface language (read back through
    /// language after the dialog). A key is taken only when Registration.CheckKey accepts it,
    /// which it never does, so the program stays as it is.
    /// </summary>
    public class FormSignUp : Form
    {
        public int language;
        private StaticVariables staticVariables;
        private TextBox txtName;
        private TextBox txtKey;
        private ComboBox cmbLanguage;

        public FormSignUp(StaticVariables staticVariables)
        {
            this.staticVariables = staticVariables;
            language = staticVariables.language;
            Label lblName = new Label();
            lblName.Text = LP.Text(language, LanguageItem.Name);
            lblName.SetBounds(12, 15, 80, 20);
            txtName = new TextBox();
            txtName.Text = staticVariables.regName;
            txtName.SetBounds(100, 12, 288, 20);
            Label lblKey = new Label();
            lblKey.Text = LP.Text(language, LanguageItem.Key);
            lblKey.SetBounds(12, 45, 80, 20);
            txtKey = new TextBox();
            txtKey.SetBounds(100, 42, 288, 20);
            Label lblLanguage = new Label();
            lblLanguage.Text = LP.Text(language, LanguageItem.Language);
            lblLanguage.SetBounds(12, 75, 80, 20);
            cmbLanguage = new ComboBox();
            cmbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            for (LanguageType l = LanguageType.English; l <= LanguageType.Polish; l++)
                cmbLanguage.Items.Add(l);
            cmbLanguage.SelectedItem = LP.GetLanguageType(language);
            cmbLanguage.SetBounds(100, 72, 150, 21);
            cmbLanguage.SelectedIndexChanged += new EventHandler(cmbLanguage_SelectedIndexChanged);
            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.SetBounds(200, 110, 90, 25);
            btnOK.Click += new EventHandler(btnOK_Click);
            Button btnCancel = new Button();
            btnCancel.Text = LP.Text(language, LanguageItem.Cancel);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(298, 110, 90, 25);
            Controls.AddRange(new Control[] { lblName, txtName, lblKey, txtKey, lblLanguage, cmbLanguage, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Text = staticVariables.settings.NAME_VERSION + " - " + LP.SplitWords(staticVariables.regType.ToString());
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 147);
        }

        private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            language = (int)(LanguageType)cmbLanguage.SelectedItem;
        }

        /// <summary>
        /// An empty name or a key CheckKey refuses is told and the dialog stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            LanguageItem message;
            if (txtName.Text.Trim() == "")
                message = LanguageItem.MSG_REGISTRATION_ENTER_NAME;
            else if (!Registration.CheckKey(txtName.Text.Trim(), txtKey.Text.Trim()))
                message = LanguageItem.MSG_REGISTRATION_KEYINVALID;
            else
            {
                DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show(this, LP.Text(language, message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
