/*
 * A dialog that edits a SolidColor filter through two colour swatches, an opacity list, a
 * brush-style list (Solid or a hatch style) and an optional image file, and previews the result in
 * the Preview control. Each change handler writes into the shared filter field and then calls
 * preview.RefreshFilter. The updating flag silences those handlers whenever the code sets controls
 * itself. Filter must be assigned before the user edits anything, because the handlers dereference
 * filter; their exceptions are caught and shown through MyMsgBox. A screen-pick mode captures the
 * mouse, follows it with a colorPick tooltip, and stores the clicked pixel into a swatch.
 */
using AdobeColorPicker;
using RenleZa;
using RenleZa.Controls;
using PopArtLibrary;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Velnefen
{

    public class SolidColorForm : Form
    {
        private Cursor cursorColorPick;

        /// <summary>
        /// True while screen-pick mode is active. btnPick_Click sets it and
        /// SolidColorForm_MouseDown clears it; both mouse handlers do nothing while it is false.
        /// </summary>
        private bool pickColor1;

        /// <summary>
        /// The filter being edited, shared by every handler. It is null until the Filter setter
        /// runs.
        /// </summary>
        public SolidColor filter;

        /// <summary>
        /// Re-entrancy guard. While it is true, the BackColorChanged, SelectedIndexChanged and
        /// CheckedChanged handlers return without touching filter.
        /// </summary>
        private bool updating;

        private Preview preview;

        private Button cancelButton;

        private Button okButton;

        private ComboBox cmbOpacity;

        private GroupBox groupBox1;

        private ComboBox cmbBrush;

        private Label lblOpacity;

        private Label lblStyle;

        private Button btnForeColor;

        private Button btnBackColor;

        private Panel panel1;

        private ColorPick colorPick;

        private TextBox txtImage;

        private ButtonFolder btnOpen;

        private CheckBox chkImage;

        private Panel panel2;

        private ButtonPick btnPick1;

        /// <summary>
        /// Stays -1 until Init copies the language from the shared static variables.
        /// </summary>
        private int language = -1;

        /// <summary>
        /// A single picker form, reused by both swatch buttons through button_Click.
        /// </summary>
        private ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);

        public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, nint pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }

        public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }

        /// <summary>
        /// Win32 GetPixel returns a COLORREF, with red in the low byte, green in the next and blue
        /// in the third.
        /// </summary>
        public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }
        /// <summary>
        /// Loads the localized captions and initialises the preview with undo enabled. It reads
        /// ToolTipForm.staticVariables, so those must be ready before it is called.
        /// </summary>
        public void Init()
        {
            language = ToolTipForm.staticVariables.language;
            cancelButton.Text = LP.Text(language, LanguageItem.Cancel);
            preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, useUndo: true);
            lblOpacity.Text = LP.Text(language, LanguageItem.Opacity);
            lblStyle.Text = LP.Text(language, LanguageItem.Style);
            chkImage.Text = LP.Text(language, LanguageItem.Image);
            Text = LP.Name(language, EffectType.SOLIDCOLOR);
        }

        /// <summary>
        /// Write-only; it hands the bitmap to the preview and resets the zoom to 100%.
        /// </summary>
        public Bitmap Image
        {
            set
            {
                preview.Image = value;
                preview.Zoom100();
            }
        }

        public IFilter Filter
        {
            get
            {
                return filter;
            }
            set
            {
                // Raised so that the control assignments below do not fire the write-back
                // handlers, which would push half-loaded values into the filter.
                updating = true;
                try
                {
                    filter = (SolidColor)value;
                    btnForeColor.BackColor = filter.Color1;
                    btnBackColor.BackColor = filter.Color2;
                    // The opacity list holds "0" to "100", so the index equals the percentage. A
                    // value outside that range throws and lands in the catch.
                    cmbOpacity.SelectedIndex = filter.opacity;
                    chkImage.Checked = filter.UseImage;
                    txtImage.Text = filter.Image;
                    // Brush list mapping: Bool1 true selects item 0 ("Solid"). Otherwise the index
                    // is List1 + 1, so List1 = 0 selects item 1, the first HatchStyle name.
                    if (filter.info.Bool1)
                    {
                        cmbBrush.SelectedIndex = 0;
                    }
                    else
                    {
                        cmbBrush.SelectedIndex = filter.info.List1 + 1;
                    }
                    preview.Filter = filter;
                    RefreshFilter();
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
                // Reset after the catch, so a failed load still re-enables the handlers.
                updating = false;
            }
        }

        public SolidColorForm()
        {
            InitializeComponent();
            new SortTabIndex().Sort(this);
            colorPick.BringToFront();
            Utility.SetWindowSize(this, 800, 600);
            // The lists are filled and index 0 is selected while the guard is up, because filter
            // is still null here.
            updating = true;
            cursorColorPick = Settings.CURSOR_COLORPICKER;
            colorPick.Visible = false;
            // 101 entries, so SelectedIndex 0 to 100 maps directly to opacity.
            for (int i = 0; i < 101; i++)
            {
                cmbOpacity.Items.Add(i.ToString());
            }
            cmbBrush.Items.Add("Solid");
            // One item is added per HatchStyle name after "Solid", so item i > 0 holds the name at
            // position i - 1.
            foreach (string item in Enum.GetNames(typeof(HatchStyle)))
            {
                cmbBrush.Items.Add(item);
            }
            cmbBrush.SelectedIndex = 0;
            updating = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            cmbOpacity = new System.Windows.Forms.ComboBox();
            lblOpacity = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            txtImage = new System.Windows.Forms.TextBox();
            btnOpen = new RenleZa.Controls.ButtonFolder();
            lblStyle = new System.Windows.Forms.Label();
            btnForeColor = new System.Windows.Forms.Button();
            btnBackColor = new System.Windows.Forms.Button();
            btnPick1 = new RenleZa.Controls.ButtonPick();
            cmbBrush = new System.Windows.Forms.ComboBox();
            chkImage = new System.Windows.Forms.CheckBox();
            panel1 = new System.Windows.Forms.Panel();
            colorPick = new RenleZa.Controls.ColorPick();
            preview = new RenleZa.Preview();
            panel2 = new System.Windows.Forms.Panel();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)btnOpen).BeginInit();
            ((System.ComponentModel.ISupportInitialize)btnPick1).BeginInit();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(304, 128);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(100, 28);
            cancelButton.TabIndex = 67;
            cancelButton.Text = "Cancel";
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Location = new System.Drawing.Point(200, 128);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(100, 28);
            okButton.TabIndex = 66;
            okButton.Text = "OK";
            cmbOpacity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbOpacity.Location = new System.Drawing.Point(516, 24);
            cmbOpacity.Name = "cmbOpacity";
            cmbOpacity.Size = new System.Drawing.Size(57, 28);
            cmbOpacity.TabIndex = 84;
            cmbOpacity.SelectedIndexChanged += new System.EventHandler(cmbOpacity_SelectedIndexChanged);
            lblOpacity.Location = new System.Drawing.Point(308, 28);
            lblOpacity.Name = "lblOpacity";
            lblOpacity.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lblOpacity.Size = new System.Drawing.Size(202, 24);
            lblOpacity.TabIndex = 83;
            lblOpacity.Text = "Opacity";
            groupBox1.Controls.Add(txtImage);
            groupBox1.Controls.Add(btnOpen);
            groupBox1.Controls.Add(lblStyle);
            groupBox1.Controls.Add(btnForeColor);
            groupBox1.Controls.Add(btnBackColor);
            groupBox1.Controls.Add(btnPick1);
            groupBox1.Controls.Add(cmbBrush);
            groupBox1.Controls.Add(cmbOpacity);
            groupBox1.Controls.Add(lblOpacity);
            groupBox1.Controls.Add(chkImage);
            groupBox1.Location = new System.Drawing.Point(10, 5);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(580, 115);
            groupBox1.TabIndex = 127;
            groupBox1.TabStop = false;
            txtImage.Location = new System.Drawing.Point(152, 76);
            txtImage.Name = "txtImage";
            txtImage.ReadOnly = true;
            txtImage.Size = new System.Drawing.Size(420, 27);
            txtImage.TabIndex = 133;
            btnOpen.Location = new System.Drawing.Point(116, 76);
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new System.Drawing.Size(28, 28);
            btnOpen.TabIndex = 134;
            btnOpen.Click += new System.EventHandler(btnOpen_Click);
            lblStyle.Location = new System.Drawing.Point(156, 28);
            lblStyle.Name = "lblStyle";
            lblStyle.Size = new System.Drawing.Size(67, 24);
            lblStyle.TabIndex = 129;
            lblStyle.Text = "Style";
            btnForeColor.BackColor = System.Drawing.Color.Black;
            btnForeColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnForeColor.ForeColor = System.Drawing.SystemColors.ControlText;
            btnForeColor.Location = new System.Drawing.Point(12, 24);
            btnForeColor.Name = "btnForeColor";
            btnForeColor.Size = new System.Drawing.Size(34, 33);
            btnForeColor.TabIndex = 128;
            btnForeColor.UseVisualStyleBackColor = true;
            btnForeColor.BackColorChanged += new System.EventHandler(btnForeColor_BackColorChanged);
            btnForeColor.Click += new System.EventHandler(btnForeColor_Click);
            btnBackColor.BackColor = System.Drawing.Color.White;
            btnBackColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnBackColor.ForeColor = System.Drawing.SystemColors.ControlText;
            btnBackColor.Location = new System.Drawing.Point(28, 40);
            btnBackColor.Name = "btnBackColor";
            btnBackColor.Size = new System.Drawing.Size(33, 33);
            btnBackColor.TabIndex = 126;
            btnBackColor.UseVisualStyleBackColor = true;
            btnBackColor.BackColorChanged += new System.EventHandler(btnBackColor_BackColorChanged);
            btnBackColor.Click += new System.EventHandler(btnBackColor_Click);
            btnPick1.Location = new System.Drawing.Point(80, 24);
            btnPick1.Name = "btnPick1";
            btnPick1.Size = new System.Drawing.Size(28, 28);
            btnPick1.TabIndex = 127;
            btnPick1.Click += new System.EventHandler(btnPick1_Click);
            cmbBrush.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            cmbBrush.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbBrush.DropDownWidth = 60;
            cmbBrush.IntegralHeight = false;
            cmbBrush.Location = new System.Drawing.Point(228, 24);
            cmbBrush.Name = "cmbBrush";
            cmbBrush.Size = new System.Drawing.Size(72, 28);
            cmbBrush.TabIndex = 116;
            cmbBrush.TabStop = false;
            cmbBrush.DrawItem += new System.Windows.Forms.DrawItemEventHandler(cmbBrush_DrawItem);
            cmbBrush.SelectedIndexChanged += new System.EventHandler(cmbBrush_SelectedIndexChanged);
            chkImage.Location = new System.Drawing.Point(12, 80);
            chkImage.Name = "chkImage";
            chkImage.Size = new System.Drawing.Size(96, 23);
            chkImage.TabIndex = 132;
            chkImage.Text = "Image";
            chkImage.CheckedChanged += new System.EventHandler(chkImage_CheckedChanged);
            panel1.Controls.Add(cancelButton);
            panel1.Controls.Add(okButton);
            panel1.Controls.Add(groupBox1);
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(600, 164);
            panel1.TabIndex = 128;
            colorPick.BackColor = System.Drawing.SystemColors.Control;
            colorPick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            colorPick.color = 0;
            colorPick.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            colorPick.Location = new System.Drawing.Point(224, 160);
            colorPick.Name = "colorPick";
            colorPick.Size = new System.Drawing.Size(292, 82);
            colorPick.TabIndex = 129;
            colorPick.Visible = false;
            preview.Cursor = System.Windows.Forms.Cursors.Default;
            preview.Dock = System.Windows.Forms.DockStyle.Fill;
            preview.Filter = null;
            preview.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            preview.Image = null;
            preview.Location = new System.Drawing.Point(0, 0);
            preview.Name = "preview";
            preview.Size = new System.Drawing.Size(784, 396);
            preview.TabIndex = 64;
            preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(preview_RefreshControls);
            preview.Help += new System.EventHandler(preview_Help);
            preview.RandomValues += new System.EventHandler(preview_RandomValues);
            preview.RefreshForm += new System.EventHandler(preview_RefreshForm);
            panel2.Controls.Add(panel1);
            panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel2.Location = new System.Drawing.Point(0, 396);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(784, 166);
            panel2.TabIndex = 130;
            AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            base.ClientSize = new System.Drawing.Size(784, 562);
            base.Controls.Add(colorPick);
            base.Controls.Add(preview);
            base.Controls.Add(panel2);
            base.Font = new System.Drawing.Font("Segoe UI", 9f);
            base.Name = "SolidColorForm";
            base.ShowIcon = false;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Color and Texture";
            base.Load += new System.EventHandler(SolidColorForm_Load);
            base.MouseDown += new System.Windows.Forms.MouseEventHandler(SolidColorForm_MouseDown);
            base.MouseMove += new System.Windows.Forms.MouseEventHandler(SolidColorForm_MouseMove);
            base.Resize += new System.EventHandler(SolidColorForm_Resize);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)btnOpen).EndInit();
            ((System.ComponentModel.ISupportInitialize)btnPick1).EndInit();
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Centres the button panel and draws the first preview once the form is shown.
        /// </summary>
        private void SolidColorForm_Load(object sender, EventArgs e)
        {
            ResizeForm();
            RefreshFilter();
        }

        private void preview_Help(object sender, EventArgs e)
        {
            FormMain.ShowHelp(EffectType.SOLIDCOLOR);
        }

        private void SolidColorForm_Resize(object sender, EventArgs e)
        {
            ResizeForm();
        }

        private void ResizeForm()
        {
            if (base.WindowState == FormWindowState.Minimized)
            {
                return;
            }
            // Centres panel1 inside panel2. For example, with panel2 784 wide and panel1 600 wide,
            // Left = 92.
            panel1.Left = (panel2.Width - panel1.Width) / 2;
        }

        private void SolidColorForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (!pickColor1)
            {
                return;
            }
            try
            {
                // Reads the pixel under the pointer from a screen-wide display DC, using screen
                // coordinates, and releases the DC straight away.
                IntPtr intPtr = CreateDC("Display", null, null, IntPtr.Zero);
                Point point = PointToScreen(new Point(e.X, e.Y));
                int pixel = GetPixel(intPtr, point.X, point.Y);
                DeleteDC(intPtr);
                // Unpacks the COLORREF. For example, 0x00336699 gives R = 0x99, G = 0x66 and B =
                // 0x33.
                Color backColor = Color.FromArgb(pixel & 0xFF, (pixel & 0xFF00) >> 8, (pixel & 0xFF0000) >> 16);
                if (pickColor1)
                {
                    // A left click sets the fore swatch and any other button sets the back swatch.
                    // The BackColorChanged handlers then update the filter.
                    if (e.Button == MouseButtons.Left)
                    {
                        btnForeColor.BackColor = backColor;
                    }
                    else
                    {
                        btnBackColor.BackColor = backColor;
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            // Pick mode ends after one click, even if reading failed: capture is released, the
            // cursor is restored and the tooltip is hidden.
            pickColor1 = false;
            Capture = false;
            Cursor = Cursors.Default;
            colorPick.Visible = false;
        }

        private void SolidColorForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (!pickColor1)
            {
                return;
            }
            try
            {
                IntPtr intPtr = CreateDC("Display", null, null, IntPtr.Zero);
                Point point = PointToScreen(new Point(e.X, e.Y));
                int pixel = GetPixel(intPtr, point.X, point.Y);
                DeleteDC(intPtr);
                // Places the tooltip 16 px right of and below the pointer, and flips it to the
                // left or above when it would leave the client area. For example, with client
                // width 784, tooltip width 292 and e.X = 500: 516 > 492, so X = 500 - 292 - 16 =
                // 192.
                colorPick.Location = new Point((e.X + 16 > base.ClientRectangle.Width - colorPick.Width) ? (e.X - colorPick.Width - 16) : (e.X + 16), (e.Y + 16 > base.ClientRectangle.Height - colorPick.Height) ? (e.Y - colorPick.Height - 20) : (e.Y + 16));
                // The raw COLORREF is passed unconverted to the tooltip.
                colorPick.color = pixel;
                colorPick.Visible = true;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void preview_RefreshForm(object sender, EventArgs e)
        {
            Refresh();
        }

        private void preview_RandomValues(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // The swatches and the brush list are set directly below, so the guard stops their
            // handlers from writing the filter a second time.
            updating = true;
            try
            {
                Random random = new Random();
                ((Filter)filter).Color1 = (btnForeColor.BackColor = ColorSpace.PMS.RandomColor(random, saveInMemory: false));
                ((Filter)filter).Color2 = (btnBackColor.BackColor = ColorSpace.PMS.RandomColor(random, saveInMemory: false));
                // An even result picks a hatch style and an odd result picks Solid.
                if (Utility.Rand(random, 100) % 2 == 0)
                {
                    ((Filter)filter).info.Bool1 = false;
                    // Picks an index between 1 and the last item, skipping Solid at index 0. List1
                    // stores that index minus one, matching the mapping in the Filter setter.
                    cmbBrush.SelectedIndex = Utility.Rand(random, 1, cmbBrush.Items.Count - 1);
                    ((Filter)filter).info.List1 = cmbBrush.SelectedIndex - 1;
                }
                else
                {
                    ((Filter)filter).info.Bool1 = true;
                    cmbBrush.SelectedIndex = 0;
                }
                // The hatch samples in the drop-down are drawn with the swatch colours, so they
                // must repaint after the colours change.
                cmbBrush.Invalidate();
                RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            updating = false;
            Cursor = Cursors.Default;
        }

        private void btnForeColor_Click(object sender, EventArgs e)
        {
            button_Click(btnForeColor);
        }

        private void btnBackColor_Click(object sender, EventArgs e)
        {
            button_Click(btnBackColor);
        }

        /// <summary>
        /// The colour choice is delegated to Util.SetColor together with the updating flag. Any
        /// resulting BackColor change reaches the write-back handler below.
        /// </summary>
        private void button_Click(Button button)
        {
            Util.SetColor(updating, colorPickerForm, button);
        }

        private void btnForeColor_BackColorChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            try
            {
                ((Filter)filter).Color1 = btnForeColor.BackColor;
                // Repaints the hatch samples, which use this colour as their foreground.
                cmbBrush.Invalidate();
                RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void btnBackColor_BackColorChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            try
            {
                ((Filter)filter).Color2 = btnBackColor.BackColor;
                // Repaints the hatch samples, which use this colour as their background.
                cmbBrush.Invalidate();
                RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void btnPick1_Click(object sender, EventArgs e)
        {
            btnPick_Click(ref pickColor1);
        }

        /// <summary>
        /// The ref parameter lets one routine serve any pick flag. A second click while picking
        /// does nothing. Capture routes later mouse events to the form so MouseMove and MouseDown
        /// can track the pointer.
        /// </summary>
        private void btnPick_Click(ref bool pickColor)
        {
            if (!pickColor)
            {
                pickColor = true;
                Capture = true;
                Cursor = cursorColorPick;
            }
        }

        private void cmbOpacity_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updating)
            {
                Cursor = Cursors.WaitCursor;
                // Stores the selected index as the filter's opacity percentage.
                try
                {
                    ((Filter)filter).opacity = cmbOpacity.SelectedIndex;
                    RefreshFilter();
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
                Cursor = Cursors.Default;
            }
        }

        private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
        {
            // Re-runs the Filter setter on the current filter so that every control again shows
            // the filter's values.
            Filter = Filter;
        }

        private void RefreshFilter()
        {
            preview.RefreshFilter();
        }

        private void cmbBrush_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The index is -1 when there is no item to draw.
            if (e.Index < 0)
            {
                return;
            }
            Rectangle bounds = e.Bounds;
            // Hatch items show only a sample, filled inset by 2 px with the current fore and back
            // swatch colours, and no text.
            if (e.Index > 0)
            {
                string style = cmbBrush.Items[e.Index].ToString();
                using HatchBrush brush = new HatchBrush(GetHatchStyle(style), btnForeColor.BackColor, btnBackColor.BackColor);
                e.Graphics.FillRectangle(brush, new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4));
                return;
            }
            using SolidBrush brush2 = new SolidBrush(Color.White);
            // The Solid item is drawn as text, using the window colours when unfocused and the
            // highlight colours when focused.
            if ((e.State & DrawItemState.Focus) == DrawItemState.None)
            {
                brush2.Color = SystemColors.Window;
                e.Graphics.FillRectangle(brush2, e.Bounds);
                string s = cmbBrush.Items[e.Index].ToString();
                brush2.Color = SystemColors.WindowText;
                e.Graphics.DrawString(s, Font, brush2, e.Bounds);
            }
            else
            {
                brush2.Color = SystemColors.Highlight;
                e.Graphics.FillRectangle(brush2, e.Bounds);
                string s2 = cmbBrush.Items[e.Index].ToString();
                brush2.Color = SystemColors.HighlightText;
                e.Graphics.DrawString(s2, Font, brush2, e.Bounds);
            }
        }

        private HatchStyle GetHatchStyle(string s)
        {
            // Converts a list item back to HatchStyle, ignoring case. The items come from
            // Enum.GetNames, so the names match.
            return (HatchStyle)Enum.Parse(typeof(HatchStyle), s, ignoreCase: true);
        }

        private void cmbBrush_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            try
            {
                // Index 0 means solid. Any other index n stores List1 = n - 1; for example, index
                // 3 gives List1 = 2.
                if (cmbBrush.SelectedIndex == 0)
                {
                    ((Filter)filter).info.Bool1 = true;
                }
                else
                {
                    ((Filter)filter).info.Bool1 = false;
                    ((Filter)filter).info.List1 = cmbBrush.SelectedIndex - 1;
                }
                RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void chkImage_CheckedChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            try
            {
                filter.UseImage = chkImage.Checked;
                RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            try
            {
                // Opens the file dialog starting from the current path. An empty result is treated
                // as no file chosen and changes nothing.
                string text = Utility.OpenFile(filter.Image);
                if (text != "")
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        filter.Image = text;
                        // The checkbox and text box are refreshed from the filter after the
                        // assignment. Because updating is false, a change to Checked also fires
                        // chkImage_CheckedChanged.
                        chkImage.Checked = filter.UseImage;
                        txtImage.Text = filter.Image;
                        RefreshFilter();
                    }
                    catch (Exception ex)
                    {
                        // Load failures are reported together with the chosen file name. Other
                        // errors reach the outer catch, and the cursor is reset after both.
                        MyMsgBox.ErrorBoxOpen(this, ex, text, ToolTipForm.staticVariables);
                    }
                }
            }
            catch (Exception ex2)
            {
                MyMsgBox.ErrorBoxDev(this, ex2);
            }
            Cursor = Cursors.Default;
        }
    }
}
