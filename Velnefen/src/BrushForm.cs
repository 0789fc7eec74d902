/*
 * A dialog that edits a FrameBrush filter and shows the result in a live preview. The constructor
 * renders 42 thumbnail shapes into the owner-drawn brush list. The Filter setter then syncs the
 * checkboxes from the brush's Int1 mode and hands the brush to the preview. Each handler writes
 * its control's value into frameBrush and calls RefreshFilter to redraw. The updating flag stops
 * handlers from acting while code itself changes controls. Screen colour picking runs through
 * pickColor: btnPick turns it on, MouseMove shows the colorPick readout, and MouseDown reads the
 * pixel and ends it.
 */
using AdobeColorPicker;
using ColorSpace;
using RenleZa;
using RenleZa.Controls;
using PopArtLibrary;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IFilter = RenleZa.IFilter;

namespace Velnefen
{
    public partial class BrushForm : Form
    {
        
        #region Variable

        /// <summary>
        /// Cursor shown while picking a colour; loaded from Settings in the constructor.
        /// </summary>
        private Cursor cursorColorPick;
        /// <summary>
        /// One dialog instance reused by btnColor_Click, re-initialised with the button's current
        /// colour on each use.
        /// </summary>
        private ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);
        /// <summary>
        /// True from a btnPick click until the next mouse down; MouseMove and MouseDown do nothing
        /// while it is false.
        /// </summary>
        private bool pickColor;
        /// <summary>
        /// Working brush used by the constructor only to render the list thumbnails, kept apart
        /// from the edited frameBrush.
        /// </summary>
        public FrameBrush brush;
        /// <summary>
        /// The brush being edited; assigned through Filter, and most handlers dereference it
        /// without a null check.
        /// </summary>
        private FrameBrush frameBrush;
        private bool updating;
        /// <summary>
        /// One thumbnail per list item, where list index i equals the List1 value that rendered
        /// mask[i].
        /// </summary>
        private Bitmap[] mask = new Bitmap[42];

        #endregion

        #region Constructor

        public BrushForm()
        {
            InitializeComponent();
            new SortTabIndex().Sort(this);
            colorPick.BringToFront();
            Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.BRUSHFRAME);
            Utility.SetWindowSize(this, false);
            // Set so that selecting index 0 below does not run cmbBrush_SelectedIndexChanged,
            // which would write into frameBrush while it is still null.
            updating = true;
            try
            {
                cursorColorPick = Settings.CURSOR_COLORPICKER;
                this.colorPick.Visible = false;
                // Shared 80x80 source for every thumbnail; it is disposed once all 42 have been
                // rendered.
                Bitmap image = MyImage.NewImage(80, 80, Settings.BACKGROUND_COLOR, 180F, 180F);
                this.brush = new FrameBrush(EffectType.BRUSHFRAME);
                this.brush.SetWidth(4);
                this.brush.SetHeight(4);
                
                // For each index, setting List1 selects the brush shape and Apply renders it. For
                // example, i = 5 adds item "5" and stores mask[5], so the item count always
                // matches the mask array.
                for (int i = 0; i < this.mask.Length; i++)
                {
                    this.cmbBrush.Items.Add(i.ToString());
                    this.brush.info.List1 = i;
                    this.mask[i] = this.brush.Apply(image);
                }
                Utility.DisposeImage(ref image);
                cmbBrush.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            updating = false;
        }

        /// <summary>
        /// Localises the visible texts and initialises the preview and effect control with the
        /// shared static settings.
        /// </summary>
        public void Init()
        {
            int language = ToolTipForm.staticVariables.language;

            effectControl.Init(0, EffectType.FISHEYE);
            cancelButton.Text = LP.Text(language, LanguageItem.CANCEL);
            preview.Init(ToolTipForm.staticVariables,FormMain.randomImagesForm, true);
            lblOpen.Text = LP.Text(language, LanguageItem.OPEN);
            chkEffect.Text = LP.Text(language, LanguageItem.EFFECT);
            chkColor.Text = LP.Text(language, LanguageItem.COLOR);
            chkImage.Text = LP.Text(language, LanguageItem.IMAGE);
            Text = LP.Name(language, EffectType.BRUSHFRAME);
        }
        #endregion
        #region Properties

        /// <summary>
        /// The setter maps info.Int1 onto the checkboxes: 0 Color, 1 Image, 2 Effect, 3
        /// Transparent. Any other value leaves all four unchecked. The checks are made under
        /// updating, so their handlers do not write back.
        /// </summary>
        public FrameBrush Filter
        {
            get { return frameBrush; }
            set
            {
                frameBrush = value;
                updating = true;
                this.btnColor.BackColor = this.frameBrush.ColorX(1);
                this.chkColor.Checked = (this.frameBrush.info.Int1 == 0);
                this.chkImage.Checked = (this.frameBrush.info.Int1 == 1);
                this.chkEffect.Checked = (this.frameBrush.info.Int1 == 2);
                this.chkTransparent.Checked = (frameBrush.info.Int1 == 3);
                // The brush takes whatever effect is currently set in effectControl, so switching
                // modes keeps that effect.
                frameBrush.Filter = effectControl.Filter;
                updating = false;
                // updating is cleared before the preview receives the brush, so events raised by
                // the preview are handled normally.
                preview.Filter = frameBrush;
                RefreshFilter();
            }
        }
        private void RefreshFilter()
        {
            this.preview.RefreshFilter();
        }

        /// <summary>
        /// Write-only; the same bitmap goes to both the preview and the effect control.
        /// </summary>
        public Bitmap Image
        {
            set
            {
                preview.Image = value;
                effectControl.Image = value;
            }
        }
        #endregion
        #region DLL import

        /// <summary>
        /// Thin static wrappers over the Gdi32 calls used by the screen colour picker.
        /// </summary>
        public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }
        public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }
        public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }

        #endregion

        private void btnColor_Click(object sender, EventArgs e)
        {
            if (updating)
                return;

            colorPickerForm.Init(ToolTipForm.staticVariables,btnColor.BackColor);
            if (colorPickerForm.ShowDialog() == DialogResult.OK)
            {
                // ColorX(1, c) sets the colour that the Filter setter reads back through
                // ColorX(1); nothing changes unless the dialog returns OK.
                this.frameBrush.ColorX(1, colorPickerForm.PrimaryColor);
                this.btnColor.BackColor = colorPickerForm.PrimaryColor;
                RefreshFilter();
            }
        }

        #region preview

        private void preview_Help(object sender, EventArgs e)
        {
            FormMain.ShowHelp(EffectType.BRUSHFRAME);
        }

        #endregion

        private void BrushForm_Load(object sender, EventArgs e)
        {
            ResizeForm();
        }

        /// <summary>
        /// Skipped when minimised. Otherwise panel1 is centred inside panel2; for example, widths
        /// 712 and 701 give x = 5.
        /// </summary>
        private void ResizeForm()
        {
            if (WindowState == FormWindowState.Minimized)
                return;
            
            panel2.Height = panel1.Height;
            panel1.Location = new System.Drawing.Point((panel2.Width - panel1.Width) / 2, 0);

        }
        
        private void btnPick_Click(object sender, EventArgs e)
        {
            if (!pickColor)
            {
                pickColor = true;
                // Capturing the mouse sends the following moves and clicks to the form itself,
                // even over child controls.
                this.Capture = true;
                this.Cursor = this.cursorColorPick;
            }
        }

        /// <summary>
        /// Any button ends pick mode, but only the left button applies the colour.
        /// </summary>
        private void BrushForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (!pickColor)
                return;
        
            if (e.Button == MouseButtons.Left)
            {
                try
                {
                    IntPtr source = CreateDC("Display", null, null, IntPtr.Zero);
                    // The display DC works in screen coordinates, so the client point is converted
                    // first.
                    Point point = this.PointToScreen(new Point(e.X, e.Y));        
                    int pixel = GetPixel(source, point.X, point.Y);
                    DeleteDC(source);
                    // GetPixel returns a COLORREF with red in the low byte. For example,
                    // 0x00336699 gives R 0x99, G 0x66, B 0x33.
                    Color color = Color.FromArgb(pixel & 0xff, (pixel & 0xff00) >> 8, (pixel & 0xff0000) >> 0x10);

                    this.frameBrush.ColorX(1, color);
                    this.btnColor.BackColor = color;
                    RefreshFilter();
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }    
            }
            pickColor = false;
            this.Capture = false;
            this.Cursor = Cursors.Default;
            this.colorPick.Visible = false;
        }

        /// <summary>
        /// While picking, shows the pixel under the pointer in the colorPick readout, placed beside
        /// the pointer.
        /// </summary>
        private void BrushForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (!pickColor)
                return;
   
            try
            {
                IntPtr source = CreateDC("Display", null, null, IntPtr.Zero);
                Point point = this.PointToScreen(new Point(e.X, e.Y));     
                int pixel = GetPixel(source, point.X, point.Y);
                DeleteDC(source);

                // The readout sits 16 px right of and below the pointer, flipping left or up when
                // it would overflow the client area. For example, with client width 712 and
                // readout width 292, e.X = 500 gives 516 > 420, so X = 500 - 292 - 16 = 192.
                this.colorPick.Location = new Point((e.X + 16) > (this.ClientRectangle.Width - this.colorPick.Width) ? (e.X - this.colorPick.Width - 16) : (e.X + 16),(e.Y + 16) > (this.ClientRectangle.Height - this.colorPick.Height) ? (e.Y - this.colorPick.Height - 20) : (e.Y + 16));
                this.colorPick.color = pixel;
                this.colorPick.Visible = true;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            } 
        }

        #region preview

        private void preview_RandomValues(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // Set so that changing SelectedIndex does not run its handler; List1 is written
            // explicitly on the next lines instead.
            updating = true;

            try
            {
                Random rand = new Random();

                this.cmbBrush.SelectedIndex = Utility.Rand(rand, cmbBrush.Items.Count);
                this.frameBrush.info.List1 = cmbBrush.SelectedIndex;

                // Only the effect or the colour is randomised, depending on the checked mode; in
                // other modes only the shape changes.
                if (this.chkEffect.Checked)
                {
                    effectControl.RandomValues();
                    frameBrush.Filter = effectControl.Filter;
                }
                else if (this.chkColor.Checked)
                {
                    this.btnColor.BackColor = PMS.RandomColor(rand, false);
                    frameBrush.ColorX(1,this.btnColor.BackColor) ; 
                }
                RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            // Reset after the catch, so the flag is also cleared when an error was reported.
            updating = false;
            Cursor = Cursors.Default;
        }

        private void preview_RefreshForm(object sender, EventArgs e)
        {
            this.Refresh();
        }

        #endregion

        private void BrushForm_Resize(object sender, EventArgs e)
        {
            ResizeForm();
        }

        private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
        {
            // Reassigning through the setter re-syncs every checkbox and the colour button with
            // the preview's brush.
            Filter = (FrameBrush)preview.Filter;
        }

        private void cmbBrush_DrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                // Draws a square inset by 4 px with side Bounds.Height - 8; with ItemHeight 84,
                // the 80x80 mask is scaled to 76x76.
                Rectangle rectanglessource = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 4, e.Bounds.Height - 8, e.Bounds.Height - 8);
                e.Graphics.DrawImage(this.mask[e.Index], rectanglessource, 0, 0, this.mask[e.Index].Width, this.mask[e.Index].Height, GraphicsUnit.Pixel);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void cmbBrush_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating)
                return;

            try
            {
                // The list index is the List1 value, because the thumbnails were built in index
                // order.
                this.frameBrush.info.List1 = cmbBrush.SelectedIndex;
                RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void BrushForm_Activated(object sender, EventArgs e)
        {
            // Redraws the preview each time the form gains focus.
            RefreshFilter();
        }

        private void chkColor_CheckedChanged(object sender, EventArgs e)
        {
            if (updating) return;
            try
            {
                Refresh();

              
                // Unchecking Color switches to image mode (1), while unchecking the other boxes
                // falls back to 0. The setter call then rechecks exactly one box, or none for an
                // unmatched value.
                this.frameBrush.info.Int1 = chkColor.Checked ? 0 : 1;
                Filter = frameBrush;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }

        }

        private void chkImage_CheckedChanged(object sender, EventArgs e)
        {
            if (updating) return;
            try
            {
                Refresh();
      
                // For example, checking Image while Effect is on sets Int1 = 1, and the setter
                // then unchecks Effect.
                this.frameBrush.info.Int1 = (this.chkImage.Checked) ? 1 : 0;
                Filter = frameBrush;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void chkEffect_CheckedChanged(object sender, EventArgs e)
        {
            if (updating) return;
            try
            {
                Refresh();
     
                this.frameBrush.info.Int1 = chkEffect.Checked ? 2 : 0;
                Filter = frameBrush;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void chkTransparent_CheckedChanged(object sender, EventArgs e)
        {
            if (updating)
                return;
            try
            {
                Refresh();

                this.frameBrush.info.Int1 = chkTransparent.Checked ? 3 : 0;
                Filter = frameBrush;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (updating)
                return;

            try
            {
                string fileName = Utility.OpenFile("");

                // An empty name loads nothing and changes nothing.
                if (fileName != "")
                {
                    Cursor = Cursors.WaitCursor;

                    try
                    {
                        Bitmap image = MyImage.FromFile(fileName);
                        if (image != null)
                        {
                            frameBrush.Image = image;
                            // Loading an image sets frameBrush.Image. If image mode was not
                            // already active, Int1 is switched to image mode, so the preview
                            // draws with the new image.
                            if (!chkImage.Checked)
                            {
                                // The boxes are set directly under updating, so their handlers do
                                // not rewrite Int1.
                                updating = true;
                                this.frameBrush.info.Int1 = 1;
                                chkImage.Checked = true;
                                chkColor.Checked = chkEffect.Checked = chkTransparent.Checked = false;
                            }
                            RefreshFilter();
                        }
                    }

                    catch (Exception ex)
                    {
                        // Failures while loading the chosen file are reported with its name; the
                        // outer catch handles the remaining errors.
                        MyMsgBox.ErrorBoxOpen(this, ex, fileName,ToolTipForm.staticVariables);
                    }

                    updating = false;

                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            Cursor = Cursors.Default;
        }

        private void lblOpen_Click(object sender, EventArgs e)
        {
            // The label acts as a second trigger for the same open action.
            this.btnOpen_Click(sender, e);
        }

        private void effectControl_FilterChanged(object sender, EventArgs e)
        {
            // Returns while no brush has been assigned yet.
            if (updating || frameBrush == null)
                return;

            Cursor = Cursors.WaitCursor;
            try
            {
                // The brush always stores the new effect, but the preview is redrawn only in
                // effect mode.
                frameBrush.Filter = effectControl.Filter;
                if (chkEffect.Checked)
                    RefreshFilter();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            Cursor = Cursors.Default;
        }

        private void effectControl_SetImage(object sender, EventArgs e)
        {
            try
            {
                // Gives the effect control the preview's current image and asks it to redraw its
                // own preview.
                effectControl.Image = preview.Image;
                effectControl.Preview();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }
    }
}
