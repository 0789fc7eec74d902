/*
 * Shows a dialog for choosing a template image from five categories of ".pas" files kept in
 * subfolders of a Templates folder beside the executable. The constructor lists each category's
 * files. Setting MainForm picks the active category's file list and its cache of loaded documents,
 * then starts a timer that loads one file per tick and adds one list row for it. The owner-drawn
 * list paints thumbnails, the selected row sizes the preview, and a second timer steps animation
 * frames. The shared updating flag keeps event handlers quiet while the code itself changes
 * controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
    public class TemplateForm : Form
    {
        /// <summary>
        /// Size of the per-category arrays. Both (int)type and the combo position index into them,
        /// so the category order in the combo, in rgFiles0..4 and in TemplateType must agree.
        /// </summary>
        const int CATEGORY_COUNT = 5;

        /// <summary>
        /// File list of the active category, chosen from rgFiles0..rgFiles4 by the MainForm setter.
        /// It stays null when the Templates folder is missing, and the timer and DrawItem then do
        /// nothing.
        /// </summary>
        FileInfo[] rgFiles;
        FileInfo[] rgFiles0;
        FileInfo[] rgFiles1;
        FileInfo[] rgFiles2;
        FileInfo[] rgFiles3;
        FileInfo[] rgFiles4;
        /// <summary>
        /// One cache of loaded documents per category. Switching categories reuses what was already
        /// loaded instead of reading the files again; doc points at the active entry.
        /// </summary>
        List<Document>[] docs = new List<Document>[CATEGORY_COUNT];
        List<Document> doc;
        FormMain formMain;
        TemplateType type;
        /// <summary>
        /// Per category, how many files have been tried so far, which is also the position of the
        /// next file to load. Failed loads advance it too.
        /// </summary>
        int[] timerIndex = new int[CATEGORY_COUNT];
        /// <summary>
        /// Guard set while code changes controls, so the handlers it triggers return at once
        /// instead of reloading or resizing.
        /// </summary>
        bool updating;
        DateTime dateTime;
        int index = -1; //index to 'doc' array
        int language = -1;

        private Panel panel1;
        private Panel panel2;
        public ComboBox cmbCategory;
        private Label lblCategory;
        private ListBox listCategory;
        private TemplatePicture templatePicture;
        private CheckBox chkUseCurrent;
        private CheckBox chkUseNew;
        private Panel panel4;
        private Panel panel5;
        private Button helpButton;
        private Button cancelButton;
        private Button okButton;
        private Panel panel6;
        private Timer timerLoadDoc;
        private Timer timerPlay;
        private IContainer components;

        #region Constructor
        /**************************************   Constructor   ********/
        public TemplateForm(TemplateType type, int language)
        {
            InitializeComponent();

            new SortTabIndex().Sort(this);
            Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.TemplateLibrary);

            this.type = type;
            templatePicture.FormTemplate = this;

            // Setting the check boxes below fires their CheckedChanged handlers, which would
            // resize a preview that has no data yet.
            updating = true;
            try
            {
                for (int ix = 0; ix < docs.Length; ix++)
                    docs[ix] = new List<Document>();

                chkUseNew.Checked = true;
                chkUseCurrent.Checked = false;

                string path = Application.StartupPath + @"\Templates";
                // If the folder is missing, all rgFiles arrays stay null and the form opens with
                // an empty list. updating is cleared by hand because this early return skips the
                // line after the catch.
                if (!Directory.Exists(path))
                {
                    MyMsgBox.ErrorBoxNoImages(this, path, ToolTipForm.staticVariables);
                    updating = false;
                    return;
                }

                // This order must match the combo items and the TemplateType mapping in the
                // MainForm setter.
                rgFiles0 = LoadFiles("Various");
                rgFiles1 = LoadFiles("Logo");
                rgFiles2 = LoadFiles("Button");
                rgFiles3 = LoadFiles("Animation");
                rgFiles4 = LoadFiles("Balloon");
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            updating = false;
        }

        /// <summary>
        /// Lists the ".pas" files of one category subfolder. On failure it reports the error and
        /// returns null, which the rest of the form treats as "no files".
        /// </summary>
        private FileInfo[] LoadFiles(string path)
        {
            try
            {
                DirectoryInfo info = new DirectoryInfo(Application.StartupPath + @"\Templates\" + path);
                return info.GetFiles("*.pas");
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            return null;
        }
        #endregion

        #region Methods
        /**************************************   Methods   ************/
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Lays out the form: a left panel holds the category combo, the two check boxes and an
        /// owner-drawn list of 200-pixel rows; panel2 holds the preview; panel4 holds the centred
        /// buttons. OK and Cancel close the dialog through their DialogResult values.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panel1 = new Panel();
            this.listCategory = new ListBox();
            this.panel6 = new Panel();
            this.chkUseNew = new CheckBox();
            this.chkUseCurrent = new CheckBox();
            this.cmbCategory = new ComboBox();
            this.lblCategory = new Label();
            this.panel2 = new Panel();
            this.templatePicture = new TemplatePicture();
            this.panel4 = new Panel();
            this.panel5 = new Panel();
            this.helpButton = new Button();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.timerLoadDoc = new Timer(this.components);
            this.timerPlay = new Timer(this.components);
            this.panel1.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.listCategory);
            this.panel1.Controls.Add(this.panel6);
            this.panel1.Dock = DockStyle.Left;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(326, 515);
            this.panel1.TabIndex = 56;
            // 
            // listCategory
            // 
            this.listCategory.Cursor = Cursors.Hand;
            this.listCategory.Dock = DockStyle.Fill;
            this.listCategory.DrawMode = DrawMode.OwnerDrawFixed;
            this.listCategory.IntegralHeight = false;
            this.listCategory.ItemHeight = 200;
            this.listCategory.Location = new Point(0, 132);
            this.listCategory.Name = "listCategory";
            this.listCategory.Size = new Size(322, 379);
            this.listCategory.TabIndex = 87;
            this.listCategory.DrawItem += new DrawItemEventHandler(this.listCategory_DrawItem);
            this.listCategory.SelectedIndexChanged += new EventHandler(this.listCategory_SelectedIndexChanged);
            this.listCategory.MouseWheel += new MouseEventHandler(this.listCategory_MouseWheel);
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.chkUseNew);
            this.panel6.Controls.Add(this.chkUseCurrent);
            this.panel6.Controls.Add(this.cmbCategory);
            this.panel6.Controls.Add(this.lblCategory);
            this.panel6.Dock = DockStyle.Top;
            this.panel6.Location = new Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new Size(322, 132);
            this.panel6.TabIndex = 91;
            // 
            // chkUseNew
            // 
            this.chkUseNew.AutoSize = true;
            this.chkUseNew.Location = new Point(12, 72);
            this.chkUseNew.Name = "chkUseNew";
            this.chkUseNew.Size = new Size(107, 24);
            this.chkUseNew.TabIndex = 109;
            this.chkUseNew.Text = "New Image";
            this.chkUseNew.CheckedChanged += new EventHandler(this.chkUseNew_CheckedChanged);
            // 
            // chkUseCurrent
            // 
            this.chkUseCurrent.AutoSize = true;
            this.chkUseCurrent.Location = new Point(12, 100);
            this.chkUseCurrent.Name = "chkUseCurrent";
            this.chkUseCurrent.Size = new Size(125, 24);
            this.chkUseCurrent.TabIndex = 108;
            this.chkUseCurrent.Text = "Current Image";
            this.chkUseCurrent.CheckedChanged += new EventHandler(this.chkUseCurrent_CheckedChanged);
            // 
            // cmbCategory
            // 
            this.cmbCategory.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbCategory.Items.AddRange(new object[] {
            "Various",
            "Logo",
            "Button",
            "Animation",
            "Text Balloon"});
            this.cmbCategory.Location = new Point(12, 36);
            this.cmbCategory.Name = "cmbCategory";
            this.cmbCategory.Size = new Size(300, 28);
            this.cmbCategory.TabIndex = 86;
            this.cmbCategory.SelectedIndexChanged += new EventHandler(this.cmbCategory_SelectedIndexChanged);
            // 
            // lblCategory
            // 
            this.lblCategory.AutoSize = true;
            this.lblCategory.Location = new Point(12, 12);
            this.lblCategory.Name = "lblCategory";
            this.lblCategory.Size = new Size(69, 20);
            this.lblCategory.TabIndex = 85;
            this.lblCategory.Text = "Category";
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.FromArgb(144, 153, 174);
            this.panel2.BorderStyle = BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.templatePicture);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(326, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(466, 515);
            this.panel2.TabIndex = 57;
            this.panel2.Resize += new EventHandler(this.panel2_Resize);
            // 
            // templatePicture
            // 
            this.templatePicture.BackColor = SystemColors.Control;
            this.templatePicture.Location = new Point(124, 164);
            this.templatePicture.Name = "templatePicture";
            this.templatePicture.Size = new Size(264, 208);
            this.templatePicture.TabIndex = 0;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.panel5);
            this.panel4.Dock = DockStyle.Bottom;
            this.panel4.Location = new Point(0, 515);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(792, 51);
            this.panel4.TabIndex = 58;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.helpButton);
            this.panel5.Controls.Add(this.cancelButton);
            this.panel5.Controls.Add(this.okButton);
            this.panel5.Location = new Point(235, 9);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(325, 35);
            this.panel5.TabIndex = 83;
            // 
            // helpButton
            // 
            this.helpButton.Location = new Point(216, 4);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new Size(100, 28);
            this.helpButton.TabIndex = 68;
            this.helpButton.Text = "Help";
            this.helpButton.Click += new EventHandler(this.helpButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(112, 4);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(100, 28);
            this.cancelButton.TabIndex = 67;
            this.cancelButton.Text = "Cancel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(8, 4);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(100, 28);
            this.okButton.TabIndex = 66;
            this.okButton.Text = "OK";
            // 
            // timerLoadDoc
            // 
            this.timerLoadDoc.Tick += new EventHandler(this.timerLoadDoc_Tick);
            // 
            // timerPlay
            // 
            this.timerPlay.Interval = 10;
            this.timerPlay.Tick += new EventHandler(this.timerPlay_Tick);
            // 
            // TemplateForm
            // 
            this.AutoScaleBaseSize = new Size(7, 20);
            this.ClientSize = new Size(792, 566);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel4);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Name = "TemplateForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Template Library";
            this.WindowState = FormWindowState.Maximized;
            this.FormClosing += new FormClosingEventHandler(this.TemplateForm_FormClosing);
            this.Load += new EventHandler(this.TemplateForm_Load);
            this.Resize += new EventHandler(this.TemplateForm_Resize);
            this.panel1.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Applies the current language to all texts. Clearing the combo items resets its
        /// selection, so the old index is saved first and restored, clamped into the new item
        /// range. updating stops that restore from switching the category.
        /// </summary>
        public void Init()
        {
            language = ToolTipForm.staticVariables.language;
            cancelButton.Text = LP.Text(language, LanguageItem.Cancel);
            helpButton.Text = LP.Text(language, LanguageItem.Help);
            lblCategory.Text = LP.Text(language, LanguageItem.Category);
            chkUseNew.Text = LP.Text(language, LanguageItem.NewImage);
            chkUseCurrent.Text = LP.Text(language, LanguageItem.CurrentImage);
            Text = LP.Name(language, EffectType.TemplateLibrary);

            updating = true;
            try
            {
                int ix = cmbCategory.SelectedIndex;
                cmbCategory.Items.Clear();
                cmbCategory.Items.AddRange(new object[]{
                LP.Text(language, LanguageItem.Various),
                LP.Text(language, LanguageItem.Logo),
                LP.Text(language, LanguageItem.Button),
                LP.Text(language, LanguageItem.Animation),
                LP.Text(language, LanguageItem.TextBalloon),
                });
                cmbCategory.SelectedIndex = Utility.Clamp(ix, 0, cmbCategory.Items.Count - 1);
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            updating = false;
        }

        public TemplateType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Setting this switches the form to the category in type. It chooses the file list and
        /// document cache, syncs the combo, starts or stops playback, and resumes loading where
        /// timerIndex left off.
        /// </summary>
        public FormMain MainForm
        {
            get { return formMain; }
            set
            {
                updating = true;
                try
                {
                    formMain = value;
                    // With no current image in the main form, only "New Image" makes sense, so it
                    // is forced on and both boxes are disabled.
                    if (formMain.doc == null)
                    {
                        chkUseNew.Checked = true;
                        chkUseCurrent.Checked = false;
                        chkUseCurrent.Enabled = chkUseNew.Enabled = false;
                    }
                    else
                        chkUseCurrent.Enabled = chkUseNew.Enabled = true;

                    // Any type that is not Balloon, Animation, Button or Logo falls into the else
                    // branch, which resets the type to Various and uses cache 0.
                    doc = docs[(int)type];
                    if (type == TemplateType.Balloon) rgFiles = rgFiles4;
                    else if (type == TemplateType.Animation) rgFiles = rgFiles3;
                    else if (type == TemplateType.Button) rgFiles = rgFiles2;
                    else if (type == TemplateType.Logo) rgFiles = rgFiles1;
                    else
                    {
                        doc = docs[0];
                        type = TemplateType.Various;
                        rgFiles = rgFiles0;
                    }

                    // This runs under updating, so cmbCategory_SelectedIndexChanged does not
                    // re-enter this setter.
                    cmbCategory.SelectedIndex = (int)type;
                    Play(true);
                    listCategory.Refresh();
                    timerLoadDoc.Start();
                }
                catch (System.Exception exc)
                {
                    MyMsgBox.ErrorBoxDev(this, exc);
                }
                updating = false;
            }
        }
        public Document Doc
        {
            get
            {
                // Returns null when nothing is selected, or while the selected position is not yet
                // loaded into doc.
                if (index == -1 || index >= doc.Count)
                    return null;
                return doc[index];
            }
        }
        public bool CreateNewImage
        {
            get { return chkUseNew.Checked; }
        }

        /// <summary>
        /// Re-runs the MainForm setter with the same main form to switch lists, then selects
        /// position 0. Doc stays null until that first file loads.
        /// </summary>
        private void cmbCategory_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (updating) return;
            type = (TemplateType)cmbCategory.SelectedIndex;
            MainForm = formMain;
            SetTemplate(0);
        }

        private void listCategory_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (updating) return;
            SetTemplate(listCategory.SelectedIndex);
        }

        /// <summary>
        /// List rows map one-to-one to doc entries, so the list position is used directly as the
        /// index into doc.
        /// </summary>
        private void SetTemplate(int ix)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                index = ix;
                ResizePanel2();
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            Cursor = Cursors.Default;
        }

        private void panel2_Resize(object sender, System.EventArgs e)
        {
            ResizePanel2();
        }

        private void TemplateForm_Resize(object sender, System.EventArgs e)
        {
            ResizePanel5();
        }

        /// <summary>
        /// Fits the preview into panel2 with a 10-pixel margin. The source size comes from the
        /// selected template when "New Image" is checked, otherwise from the main form's current
        /// image; with neither, the preview is hidden.
        /// </summary>
        private void ResizePanel2()
        {
            Rectangle rc = panel2.ClientRectangle;
            Rectangle rcp = new Rectangle(rc.X + 10, rc.Y + 10, rc.Width - 20, rc.Height - 20);
            int w = rcp.Width;
            int h = rcp.Height;
            int W = 0;
            int H = 0;
            try
            {
                if (chkUseNew.Checked && Doc != null)
                {
                    w = Doc.Width;
                    h = Doc.Height;
                }
                else if (formMain != null && formMain.doc != null)
                {
                    w = formMain.doc.Width;
                    h = formMain.doc.Height;
                }
                else
                {
                    templatePicture.Visible = false;
                    return;
                }
                // Images that fit are shown at their natural size, never enlarged.
                if (w <= rcp.Width && h <= rcp.Height)
                {
                    W = w;
                    H = h;
                }
                else
                {
                    // Both sides are shrunk by the larger ratio. For example, an area of 446x495
                    // and an image of 892x495 give d = max(2, 1) = 2, so the preview is 446x247
                    // and the aspect ratio is kept.
                    double d = Math.Max((double)w / rcp.Width, (double)h / rcp.Height);
                    W = (int)(w / d);
                    H = (int)(h / d);
                }
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            templatePicture.Width = W;
            templatePicture.Height = H;
            // Centres the preview. Math.Max keeps it at the margin when it is wider or taller than
            // the area. If an exception occurred above, W and H stay 0.
            templatePicture.Left = Math.Max(rcp.Left, rcp.Left + (rcp.Width - W) / 2);
            templatePicture.Top = Math.Max(rcp.Top, rcp.Top + (rcp.Height - H) / 2);
            templatePicture.Visible = true;
            templatePicture.Invalidate();
        }

        /// <summary>
        /// Centres the button panel horizontally in the form and vertically in the bottom panel.
        /// </summary>
        private void ResizePanel5()
        {
            var rc = this.ClientRectangle;
            panel5.Left = (rc.Width - panel5.Width) / 2;
            rc = panel4.ClientRectangle;
            panel5.Top = (rc.Height - panel5.Height) / 2;
        }

        private void TemplateForm_Load(object sender, System.EventArgs e)
        {
            ResizePanel2();
            ResizePanel5();

            try
            {
                panel2.BackColor = ToolTipForm.staticVariables.bgColor;
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        private void TemplateForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Stops background loading so no tick runs against a closing form.
            timerLoadDoc.Stop();
        }

        /// <summary>
        /// The two boxes act as a radio pair. Each sets the other to its inverse under updating, so
        /// the other handler returns. The preview is then resized because its source size depends
        /// on the choice.
        /// </summary>
        private void chkUseCurrent_CheckedChanged(object sender, System.EventArgs e)
        {
            if (updating) return;
            updating = true;
            chkUseNew.Checked = !chkUseCurrent.Checked;
            updating = false;
            ResizePanel2();
        }

        private void chkUseNew_CheckedChanged(object sender, System.EventArgs e)
        {
            if (updating) return;
            updating = true;
            chkUseCurrent.Checked = !chkUseNew.Checked;
            updating = false;
            ResizePanel2();
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            FormMain.ShowHelp(EffectType.TemplateLibrary);
        }

        /// <summary>
        /// Moves the selection one row per wheel event. A positive Delta (wheel up) selects the
        /// previous row, and the selection stops at both ends.
        /// </summary>
        private void listCategory_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta > 0 && listCategory.SelectedIndex > 0)
                listCategory.SelectedIndex--;
            else if (e.Delta < 0 && listCategory.SelectedIndex < listCategory.Items.Count -1)
                listCategory.SelectedIndex++;
        }

        private void listCategory_DrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                // Rows with no loaded document yet are left blank.
                if (e.Index < 0 || doc == null || doc.Count <= e.Index || rgFiles == null) return;
                Graphics g = e.Graphics;
                int i = e.Index;
                if (doc[i] == null)
                {
                    Font f = Fonts.GetSegoeUI(9);
                    // Shows the file name without its last four characters, the ".pas" extension
                    // matched in LoadFiles.
                    g.DrawString(rgFiles[i].Name.Substring(0, rgFiles[i].Name.Length - 4), Font, Brushes.Black, e.Bounds);
                    f.Dispose();
                }
                else
                {
                    Bitmap thumb = doc[i].thumbImg;
                    int BW = e.Bounds.Width - 4;
                    // The thumbnail area uses a 4:3 shape. For a 322-pixel row, BW = 318 and BH =
                    // 318*768/1024 = 238.
                    int BH = BW * 768 / 1024;
                    if (thumb == null)
                    {
                        thumb = MyImage.CreateThumbnail(doc[i].Width, doc[i].Height, BW, BH, g.DpiX, g.DpiY);
                        BW = thumb.Width;
                        BH = thumb.Height;
                        Rectangle rc1 = new Rectangle(0, 0, BW, BH);
                        Graphics g1 = Graphics.FromImage(thumb);
                        // The zoom is given as a percentage of the document width. For example, a
                        // 636-pixel-wide document drawn into a 318-pixel thumbnail gives 50.
                        doc[i].DrawLayers(g1, rc1, new Point(0, 0), BW * 100f / doc[i].Width, false, true, false, false, false, false, false);
                        g1.Dispose();
                        g1 = null;
                    }
                    // The thumbnail helper may return a different size than requested, so the real
                    // size is read back before centring it in the row.
                    BW = thumb.Width;
                    BH = thumb.Height;
                    g.DrawImage(thumb, new Rectangle(e.Bounds.X + (e.Bounds.Width - BW) / 2, e.Bounds.Y + (e.Bounds.Height - BH) / 2, BW, BH), new Rectangle(0, 0, BW, BH), GraphicsUnit.Pixel);
                }
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Each tick loads at most one file of the active category, so the dialog stays responsive
        /// while thumbnails appear one by one.
        /// </summary>
        private void timerLoadDoc_Tick(object sender, System.EventArgs e)
        {
            try
            {
                if (doc == null || rgFiles == null) return;
                Application.DoEvents();
                // After a category switch, the list still holds the previous category's rows, so
                // it is rebuilt to one blank row per cached document.
                if (listCategory.Items.Count != doc.Count)
                {
                    listCategory.Items.Clear();
                    for (int i = 0; i < doc.Count; i++)
                        listCategory.Items.Add("");
                }
                if (timerIndex[(int)type] < rgFiles.Length)
                {
                    try
                    {
                        Document doc1 = new Document(formMain, rgFiles[timerIndex[(int)type]].FullName, true, true, null);
                        doc.Add(doc1);
                        listCategory.Items.Add("");
                        int BH = listCategory.ClientRectangle.Width * 768 / 1024;
                        // Repaints only when the new row lies within about one form height of the
                        // top visible row. For example, with BH = 240 and TopIndex 0, the file at
                        // position 10 is 2400 pixels away and is not repainted.
                        if (Math.Abs(timerIndex[(int)type] - listCategory.TopIndex) * BH < Height)
                            listCategory.Invalidate();
                        // Selecting the first loaded template fires
                        // listCategory_SelectedIndexChanged, which shows it in the preview.
                        if (doc.Count == 1) listCategory.SelectedIndex = 0;
                    }
                    catch { }
                    timerIndex[(int)type]++;
                }
                else timerLoadDoc.Stop();
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Playback runs only for the Animation category. The start time marks when the current
        /// frame began.
        /// </summary>
        public void Play(bool start)
        {
            try
            {
                if (start && type == TemplateType.Animation)
                {
                    dateTime = DateTime.Now;
                    timerPlay.Enabled = true;
                }
                else timerPlay.Enabled = false;
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Runs every 10 ms. A frame advances once its duration has passed since the last advance;
        /// for example, with a 100 ms frame, about ten ticks pass before AnimationIndex increases
        /// and the preview is repainted.
        /// </summary>
        private void timerPlay_Tick(object sender, EventArgs e)
        {
            try
            {
                if (doc == null || type != TemplateType.Animation)
                {
                    Play(false);
                    return;
                }
                // Clamps index into the loaded range; with an empty doc, it ends at 0 and the
                // check below skips the frame step.
                if (index >= doc.Count) index = doc.Count - 1;
                if (index < 0) index = 0;
                if (index < doc.Count && doc[index] != null)
                {
                    DateTime dt = DateTime.Now;
                    if (dateTime.AddMilliseconds(doc[index].fm.curFrame.duration) < dt)
                    {
                        dateTime = dt;
                        doc[index].fm.AnimationIndex++;
                        templatePicture.Invalidate();
                    }
                }
            }
            catch (System.Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }
        #endregion
    }
}
