/*
 * Lets the user edit the custom colours of a BasicWarhol filter (one to four slots) while a
 * Preview control shows the result. Init must run first to store the shared settings, build the
 * colour picker form and set the translated texts. Assigning Filter then shows the used rows and
 * copies the filter's colours into the swatch buttons. From then on, a swatch's BackColor is the
 * way data reaches the filter: its BackColorChanged handler writes the colour back and re-renders,
 * unless the shared updating flag is set. Pick buttons arm a screen-sampling mode in which mouse
 * moves show the pixel under the cursor and a left click copies it into that slot's swatch.
 */
namespace PopArtLibrary {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using RenleZa;
    using RenleZa.Controls;
    using System.Runtime.InteropServices;

    public class WarholForm : System.Windows.Forms.Form {
        /// <summary>
        /// These static wrappers forward to Gdi32. The mouse handlers use them to open a display
        /// device context, read one screen pixel and delete the context again on each event.
        /// </summary>
        public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }
        public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }
        public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }

        /// <summary>
        /// This stays null until Init runs. It is then handed to the preview, the colour picker
        /// form and Utility.SetColor.
        /// </summary>
        private StaticVariables staticVariables = null;
        /// <summary>
        /// This may stay null; preview_Help checks it before calling.
        /// </summary>
        private HelpDelegate helpDelegate = null;
        private AdobeColorPicker.ColorPickerForm colorPickerForm;
        private Cursor cursorColorPick;

        /// <summary>
        /// Reset, randomising, check syncing and colour write-back all dereference this field, so
        /// they expect the Filter setter to have stored a BasicWarhol first.
        /// </summary>
        private BasicWarhol filter;

        /// <summary>
        /// Each flag arms a screen pick for one colour slot. WarholForm_MouseDown clears all four
        /// together, and the mouse handlers do nothing while all are false.
        /// </summary>
        private bool pickColor1 = false;
        private bool pickColor2 = false;
        private bool pickColor3 = false;
        private bool pickColor4 = false;

        /// <summary>
        /// The shared guard read by button_BackColorChanged. It is also passed to Utility.SetColor.
        /// </summary>
        private bool updating = false;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private RenleZa.Preview preview;
        private System.Windows.Forms.Label lblColor2;
        private System.Windows.Forms.Label lblColor1;
        private RenleZa.Controls.ColorPick colorPick;
        private System.Windows.Forms.Label lblColor4;
        private System.Windows.Forms.Label lblColor3;
        private RenleZa.Controls.ButtonPick btnPick1;
        private RenleZa.Controls.ButtonPick btnPick2;
        private RenleZa.Controls.ButtonPick btnPick3;
        private RenleZa.Controls.ButtonPick btnPick4;
        public System.Windows.Forms.Button button1;
        public System.Windows.Forms.Button button2;
        public System.Windows.Forms.Button button3;
        public System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Layout comes from InitializeComponent, and the tab order is then rearranged by
        /// SortTabIndex.
        /// </summary>
        public WarholForm() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            new SortTabIndex().Sort(this);

            // The sample box is added to Controls before the fill-docked preview. Bringing it to
            // the front keeps it drawn above the preview while it follows the cursor.
            colorPick.BringToFront();

            Utility.SetWindowSize(this, 800, 600);

            // This cursor is shown while a pick is armed; btnPick_Click switches to it.
            cursorColorPick = Settings.CURSOR_COLORPICKER;
            colorPick.Visible = false;
            preview.InitHistory(true, false);
        }

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if ( disposing ) {
                if ( components != null ) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// panel1 holds four rows, each with a label, a flat swatch button and a pick button, laid
        /// out in two columns with Reset, OK and Cancel below. It sits inside panel2, which is
        /// docked to the bottom, while the preview fills the rest. Each swatch wires Click to open
        /// the picker and BackColorChanged to write the colour to the filter.
        /// </summary>
        private void InitializeComponent() {
            panel1 = new System.Windows.Forms.Panel();
            this.lblColor4 = new System.Windows.Forms.Label();
            this.lblColor3 = new System.Windows.Forms.Label();
            this.btnPick4 = new RenleZa.Controls.ButtonPick();
            this.btnPick3 = new RenleZa.Controls.ButtonPick();
            this.button4 = new System.Windows.Forms.Button();
            this.lblColor2 = new System.Windows.Forms.Label();
            this.lblColor1 = new System.Windows.Forms.Label();
            this.btnPick2 = new RenleZa.Controls.ButtonPick();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.btnPick1 = new RenleZa.Controls.ButtonPick();
            this.button1 = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.colorPick = new RenleZa.Controls.ColorPick();
            this.preview = new RenleZa.Preview();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick1)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(this.cancelButton);
            panel1.Controls.Add(lblColor4);
            panel1.Controls.Add(this.btnReset);
            panel1.Controls.Add(okButton);
            panel1.Controls.Add(lblColor3);
            panel1.Controls.Add(btnPick4);
            panel1.Controls.Add(btnPick3);
            panel1.Controls.Add(button4);
            panel1.Controls.Add(lblColor2);
            panel1.Controls.Add(lblColor1);
            panel1.Controls.Add(btnPick2);
            panel1.Controls.Add(button2);
            panel1.Controls.Add(button3);
            panel1.Controls.Add(btnPick1);
            panel1.Controls.Add(button1);
            panel1.Location = new System.Drawing.Point(130, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(451, 124);
            panel1.TabIndex = 1;
            // 
            // lblColor4
            // 
            this.lblColor4.AutoSize = true;
            this.lblColor4.Location = new System.Drawing.Point(184, 48);
            this.lblColor4.Name = "lblColor4";
            this.lblColor4.Size = new System.Drawing.Size(53, 20);
            this.lblColor4.TabIndex = 105;
            this.lblColor4.Text = "Color4";
            // 
            // lblColor3
            // 
            this.lblColor3.AutoSize = true;
            this.lblColor3.Location = new System.Drawing.Point(184, 12);
            this.lblColor3.Name = "lblColor3";
            this.lblColor3.Size = new System.Drawing.Size(53, 20);
            this.lblColor3.TabIndex = 109;
            this.lblColor3.Text = "Color3";
            // 
            // btnPick4
            // 
            this.btnPick4.Location = new System.Drawing.Point(284, 44);
            this.btnPick4.Name = "btnPick4";
            this.btnPick4.Size = new System.Drawing.Size(28, 28);
            this.btnPick4.TabIndex = 106;
            this.btnPick4.Click += new System.EventHandler(this.btnPick4_Click);
            // 
            // btnPick3
            // 
            this.btnPick3.Location = new System.Drawing.Point(284, 8);
            this.btnPick3.Name = "btnPick3";
            this.btnPick3.Size = new System.Drawing.Size(28, 28);
            this.btnPick3.TabIndex = 108;
            this.btnPick3.Click += new System.EventHandler(this.btnPick3_Click);
            // 
            // button4
            // 
            this.button4.BackColor = System.Drawing.Color.White;
            this.button4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button4.Location = new System.Drawing.Point(248, 44);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(28, 28);
            this.button4.TabIndex = 104;
            this.button4.UseVisualStyleBackColor = true;
            this.button4.BackColorChanged += new System.EventHandler(this.button4_BackColorChanged);
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // lblColor2
            // 
            this.lblColor2.AutoSize = true;
            this.lblColor2.Location = new System.Drawing.Point(12, 48);
            this.lblColor2.Name = "lblColor2";
            this.lblColor2.Size = new System.Drawing.Size(53, 20);
            this.lblColor2.TabIndex = 66;
            this.lblColor2.Text = "Color2";
            // 
            // lblColor1
            // 
            this.lblColor1.AutoSize = true;
            this.lblColor1.Location = new System.Drawing.Point(12, 12);
            this.lblColor1.Name = "lblColor1";
            this.lblColor1.Size = new System.Drawing.Size(53, 20);
            this.lblColor1.TabIndex = 103;
            this.lblColor1.Text = "Color1";
            // 
            // btnPick2
            // 
            this.btnPick2.Location = new System.Drawing.Point(116, 44);
            this.btnPick2.Name = "btnPick2";
            this.btnPick2.Size = new System.Drawing.Size(28, 28);
            this.btnPick2.TabIndex = 102;
            this.btnPick2.Click += new System.EventHandler(this.btnPick2_Click);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.White;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Location = new System.Drawing.Point(80, 44);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(28, 28);
            this.button2.TabIndex = 101;
            this.button2.UseVisualStyleBackColor = true;
            this.button2.BackColorChanged += new System.EventHandler(this.button2_BackColorChanged);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.BackColor = System.Drawing.Color.White;
            this.button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button3.Location = new System.Drawing.Point(248, 8);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(28, 28);
            this.button3.TabIndex = 107;
            this.button3.UseVisualStyleBackColor = true;
            this.button3.BackColorChanged += new System.EventHandler(this.button3_BackColorChanged);
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // btnPick1
            // 
            this.btnPick1.Location = new System.Drawing.Point(116, 8);
            this.btnPick1.Name = "btnPick1";
            this.btnPick1.Size = new System.Drawing.Size(28, 28);
            this.btnPick1.TabIndex = 67;
            this.btnPick1.Click += new System.EventHandler(this.btnPick1_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.White;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Location = new System.Drawing.Point(80, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(28, 28);
            this.button1.TabIndex = 65;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.BackColorChanged += new System.EventHandler(this.button1_BackColorChanged);
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(228, 88);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 28);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(120, 88);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 28);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(340, 44);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(100, 28);
            this.btnReset.TabIndex = 110;
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // colorPick
            // 
            this.colorPick.BackColor = System.Drawing.SystemColors.Control;
            this.colorPick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.colorPick.color = 0;
            this.colorPick.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colorPick.Location = new System.Drawing.Point(204, 124);
            this.colorPick.Name = "colorPick";
            this.colorPick.Size = new System.Drawing.Size(292, 82);
            this.colorPick.TabIndex = 6;
            this.colorPick.Visible = false;
            // 
            // preview
            // 
            this.preview.Cursor = System.Windows.Forms.Cursors.Default;
            this.preview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.preview.Filter = null;
            this.preview.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.preview.Image = null;
            this.preview.Location = new System.Drawing.Point(0, 0);
            this.preview.Name = "preview";
            this.preview.Size = new System.Drawing.Size(784, 436);
            this.preview.TabIndex = 2;
            this.preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.preview_RefreshControls);
            this.preview.Help += new System.EventHandler(this.preview_Help);
            this.preview.RandomValues += new System.EventHandler(this.preview_RandomValues);
            this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(panel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 436);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(784, 126);
            this.panel2.TabIndex = 67;
            // 
            // WarholForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.colorPick);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.panel2);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "WarholForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Custom Colors";
            this.Load += new System.EventHandler(this.WarholForm_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WarholForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WarholForm_MouseMove);
            this.Resize += new System.EventHandler(this.WarholForm_Resize);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Resizing only recentres the controls panel; the docked panels stretch by themselves.
        /// </summary>
        private void WarholForm_Resize(object sender, EventArgs e) {
            ResizeForm();
        }

        #endregion

        /// <summary>
        /// This must be called before Filter is used or any swatch is clicked, because those paths
        /// rely on the picker form and settings stored here.
        /// </summary>
        public void Init(StaticVariables staticVariables, HelpDelegate helpDelegate) {
            this.staticVariables = staticVariables;
            this.helpDelegate = helpDelegate;
            // Init must run before the colour buttons are used, because button_Click passes
            // colorPickerForm and staticVariables along.
            colorPickerForm = new AdobeColorPicker.ColorPickerForm(Color.Black, staticVariables);

            // The language index used for every LP.Text lookup below.
            int tl = staticVariables.language;
            cancelButton.Text = LP.Text(tl, LanguageItem.MB_CANCEL);

            preview.Init(staticVariables, true);

            btnReset.Text = LP.Text(tl, LanguageItem.MENU_RESET);
            // Each label is the translated colour word followed by its slot digit, for example the
            // colour word plus "2" for the second row.
            lblColor1.Text = LP.Text(tl, LanguageItem.EF_COLOR) + "1";
            lblColor2.Text = LP.Text(tl, LanguageItem.EF_COLOR) + "2";
            lblColor3.Text = LP.Text(tl, LanguageItem.EF_COLOR) + "3";
            lblColor4.Text = LP.Text(tl, LanguageItem.EF_COLOR) + "4";

            this.Text = LP.Text(tl, LanguageItem.EF_WARHOL);
        }

        /// <summary>
        /// This is write-only and goes straight to the preview; the form itself keeps no copy.
        /// </summary>
        public Bitmap Image {
            set {
                preview.Image = value;
            }
        }

        /// <summary>
        /// The getter returns the stored BasicWarhol typed as IFilter. preview_RefreshControls
        /// relies on this to feed it back into the setter.
        /// </summary>
        public IFilter Filter {
            get {
                return filter;
            }
            set {
                // While true, BackColorChanged handlers ignore the button colours assigned below.
                updating = true;

                try {
                    // A value that is not a BasicWarhol throws here. The catch reports it, and the
                    // field keeps its previous filter.
                    filter = (BasicWarhol)value;
                    filter.width = filter.height = 1;

                    updating = true;
                    // Colour slots are 1-based. Only the first ColorCount rows are shown and
                    // loaded, up to four.
                    lblColor1.Visible = button1.Visible = btnPick1.Visible = (filter.ColorCount >= 1);
                    lblColor2.Visible = button2.Visible = btnPick2.Visible = (filter.ColorCount >= 2);
                    lblColor3.Visible = button3.Visible = btnPick3.Visible = (filter.ColorCount >= 3);
                    lblColor4.Visible = button4.Visible = btnPick4.Visible = (filter.ColorCount >= 4);

                    if (filter.ColorCount >= 1)
                        button1.BackColor = filter.GetColor(1);
                    if (filter.ColorCount >= 2)
                        button2.BackColor = filter.GetColor(2);
                    if (filter.ColorCount >= 3)
                        button3.BackColor = filter.GetColor(3);
                    if (filter.ColorCount >= 4)
                         button4.BackColor = filter.GetColor(4);

                    // The preview receives the same object that was just cast and loaded into the
                    // buttons.
                    preview.Filter = value;

                    // This runs last so the check marks and render reflect the colours loaded
                    // above.
                    RefreshFilter();
                } catch (Exception ex) {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
                // This is reset after the catch so a failure cannot leave colour edits permanently
                // ignored.
                updating = false;
            }
        }

        /// <summary>
        /// This syncs the check flags from filter.Index and then asks the preview to re-render with
        /// the filter's current state.
        /// </summary>
        private void RefreshFilter() {
            SetCheckBoxes();
            preview.RefreshFilter();
        }

        /// <summary>
        /// Worked example: panel2 at 784 px wide and panel1 at 451 px give Left = (784 - 451) / 2 =
        /// 166.
        /// </summary>
        private void ResizeForm() {
            // A minimized window reports collapsed sizes, which would misplace the panel.
            if (WindowState == FormWindowState.Minimized) return;

            // This centres the controls panel horizontally inside the bottom-docked panel.
            panel1.Left = (panel2.Width - panel1.Width) / 2;
        }

        /// <summary>
        /// The first centring happens at load, before any Resize event fires.
        /// </summary>
        private void WarholForm_Load(object sender, System.EventArgs e) {
            ResizeForm();
        }

        /// <summary>
        /// This follows the same steps as Reset but fills the slots with RandomColors instead of
        /// InitColors. Row visibility is left as the Filter setter set it.
        /// </summary>
        private void preview_RandomValues(object sender, EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            updating = true;
            try {
                filter.RandomColors();
                SetCheckBoxes();
                if (filter.ColorCount >= 1)
                    button1.BackColor = filter.GetColor(1);
                if (filter.ColorCount >= 2)
                    button2.BackColor = filter.GetColor(2);
                if (filter.ColorCount >= 3)
                    button3.BackColor = filter.GetColor(3);
                if (filter.ColorCount >= 4)
                    button4.BackColor = filter.GetColor(4);
                RefreshFilter();
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            // Cleared after the catch so the cursor and guard are restored even when randomising
            // fails.
            updating = false;
            this.Cursor = Cursors.Default;
        }

        private void preview_RefreshForm(object sender, EventArgs e) {
            this.Refresh();
        }

        /// <summary>
        /// Nothing happens when Init was given a null delegate.
        /// </summary>
        private void preview_Help(object sender, System.EventArgs e) {
            if (helpDelegate != null)
                helpDelegate(EffectType.WARHOL);
        }

        private void button1_Click(object sender, EventArgs e) {
            button_Click(button1);
        }

        private void button2_Click(object sender, EventArgs e) {
            button_Click(button2);
        }

        private void button3_Click(object sender, EventArgs e) {
            button_Click(button3);
        }

        private void button4_Click(object sender, EventArgs e) {
            button_Click(button4);
        }

        /// <summary>
        /// This passes the current guard, the shared picker form created in Init, and the swatch.
        /// If the swatch's BackColor changes as a result, button_BackColorChanged carries the new
        /// colour into the filter.
        /// </summary>
        private void button_Click(Button button) {
            Utility.SetColor(updating, colorPickerForm, button, staticVariables);
        }

        /// <summary>
        /// The numbers passed as index (1 to 4) are the same 1-based slot numbers used by GetColor
        /// and SetColor.
        /// </summary>
        private void button1_BackColorChanged(object sender, EventArgs e) {
            button_BackColorChanged(button1, 1);
        }

        private void button2_BackColorChanged(object sender, EventArgs e) {
            button_BackColorChanged(button2, 2);
        }

        private void button3_BackColorChanged(object sender, EventArgs e) {
            button_BackColorChanged(button3, 3);
        }

        private void button4_BackColorChanged(object sender, EventArgs e) {
            button_BackColorChanged(button4, 4);
        }

        /// <summary>
        /// This is the single path from a user colour change to the filter. It writes one slot,
        /// then refreshes the checks and the preview. Any exception is reported and the wait cursor
        /// is still reset.
        /// </summary>
        private void button_BackColorChanged(Button button, int index) {
            // Setting BackColor from code raises this event too. Callers set updating around those
            // writes so the filter is not written back to and re-rendered once per button.
            if (updating) return;

            this.Cursor = Cursors.WaitCursor;
            try {
                filter.SetColor(index, button.BackColor);

                RefreshFilter();
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            this.Cursor = Cursors.Default;
        }

        private void WarholForm_MouseDown(object sender, MouseEventArgs e) {
            // Clicks are handled only while a screen-pick is armed.
            if (!(pickColor1||pickColor2||pickColor3||pickColor4))
                return;

            if (e.Button == MouseButtons.Left) {
                try {
                    // A fresh display DC is opened for each click and deleted straight after the
                    // one pixel read, so no handle is held between events.
                    IntPtr dc = CreateDC("Display", null, null, IntPtr.Zero);
                    // The mouse coordinates are relative to the form's client area. GetPixel on
                    // the display DC needs screen coordinates.
                    Point p = this.PointToScreen(new Point(e.X, e.Y));
                    int iColor = GetPixel(dc, p.X, p.Y);

                    DeleteDC(dc);

                    // GetPixel returns a COLORREF with red in the low byte and blue in the third
                    // byte, so the bytes are swapped into RGB order here. For example, 0x00336699
                    // gives R=0x99, G=0x66, B=0x33.
                    Color color = Color.FromArgb(iColor & 0xff, (iColor & 0xff00) >> 8, (iColor & 0xff0000) >> 16);

                    // If more than one pick flag were set, the lowest-numbered slot wins.
                    if (pickColor1)
                        button1.BackColor = color;
                    else if (pickColor2)
                        button2.BackColor = color;
                    else if (pickColor3)
                        button3.BackColor = color;
                    else if (pickColor4)
                        button4.BackColor = color;
                } catch (Exception ex) {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
            }

            // Any mouse button ends pick mode. A non-left click leaves the colours unchanged.
            pickColor4 = pickColor3 = pickColor2 = pickColor1 = false;
            // This releases the capture taken in btnPick_Click, so clicks outside the form reach
            // it while picking.
            this.Capture = false;
            this.Cursor = Cursors.Default;
            colorPick.Visible = false;
        }

        /// <summary>
        /// This runs for every mouse move while a pick is armed. Because the form holds the
        /// capture, moves over the whole screen arrive here and can be sampled.
        /// </summary>
        private void WarholForm_MouseMove(object sender, MouseEventArgs e) {
            // The sample box follows the cursor only while a pick is armed.
            if (!(pickColor1||pickColor2||pickColor3||pickColor4))
                return;

            try {
                // As in MouseDown, the DC lives only for this single read.
                IntPtr dc = CreateDC("Display", null, null, IntPtr.Zero);
                Point p = this.PointToScreen(new Point(e.X, e.Y));
                int iColor = GetPixel(dc, p.X, p.Y);

                DeleteDC(dc);

                // The sample box sits 16 px right of and below the cursor. It flips to the left or
                // above when it would cross the client edge. With a client width of 784 and box
                // width 292, X=500 gives 516 > 492, so the box goes to 500-292-16=192.
                colorPick.Location = new Point(e.X + 16 > this.ClientRectangle.Width - colorPick.Width ?
                    e.X - colorPick.Width - 16 : e.X + 16,
                    e.Y + 16 > this.ClientRectangle.Height - colorPick.Height ?
                    e.Y - colorPick.Height - 20 : e.Y + 16);
                // This takes the raw COLORREF value, not the converted Color.
                colorPick.color = iColor;
                colorPick.Visible = true;
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Each pick button arms only its own slot's flag.
        /// </summary>
        private void btnPick1_Click(object sender, EventArgs e) {
            btnPick_Click(ref pickColor1);
        }

        private void btnPick2_Click(object sender, EventArgs e) {
            btnPick_Click(ref pickColor2);
        }

        private void btnPick3_Click(object sender, EventArgs e) {
            btnPick_Click(ref pickColor3);
        }

        private void btnPick4_Click(object sender, EventArgs e) {
            btnPick_Click(ref pickColor4);
        }

        /// <summary>
        /// The flag is passed by ref so this one method can set whichever of the four fields the
        /// caller names.
        /// </summary>
        private void btnPick_Click(ref bool pickColor) {
            // A second click on the same pick button while it is armed does nothing.
            if (!pickColor) {
                pickColor = true;
                // Capturing the mouse sends later moves and the ending click to the form's own
                // handlers, even when the cursor is over child controls or outside the window.
                this.Capture = true;
                this.Cursor = cursorColorPick;
            }
        }

        /// <summary>
        /// The preview raises this to have the form reload its controls from the filter.
        /// </summary>
        private void preview_RefreshControls(object sender, RefreshControlsEventArgs e) {
            // Self-assignment reruns the Filter setter, which reloads visibility, button colours
            // and the preview from the current filter.
            Filter = Filter;
        }

        private void btnReset_Click(object sender, EventArgs e) {
            Reset();
        }

        /// <summary>
        /// This restores the filter's initial colours and then mirrors them into the visible
        /// swatches under the updating guard. That way the filter is re-rendered only once, by
        /// RefreshFilter, rather than once per swatch.
        /// </summary>
        private void Reset() {
            this.Cursor = Cursors.WaitCursor;
            updating = true;
            try {
                filter.InitColors();
                SetCheckBoxes();
                if (filter.ColorCount >= 1)
                    button1.BackColor = filter.GetColor(1);
                if (filter.ColorCount >= 2)
                    button2.BackColor = filter.GetColor(2);
                if (filter.ColorCount >= 3)
                    button3.BackColor = filter.GetColor(3);
                if (filter.ColorCount >= 4)
                    button4.BackColor = filter.GetColor(4);
                RefreshFilter();
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            // Cleared after the catch, as in preview_RandomValues, so a failed reset still
            // restores the cursor and guard.
            updating = false;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// This runs through every one of the COLOR_COUNT entries, not just the ColorCount slots in
        /// use. Errors are reported here instead of propagating, so a failure does not stop the
        /// preview refresh that follows in RefreshFilter.
        /// </summary>
        private void SetCheckBoxes() {
            try {
                // This local copy shadows the field, so the loop reads one filter reference
                // throughout.
                BasicWarhol filter = this.filter;

                // Check indices are 0-based over COLOR_COUNT, unlike the 1-based colour slots.
                // Only the entry equal to filter.Index ends up checked.
                for (int i = 0; i < BasicWarhol.COLOR_COUNT; i++) {
                    filter.Checked(i, i == filter.Index);
                }
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }
    }
}
