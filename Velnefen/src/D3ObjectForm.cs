/*
 * Runs a dialog that textures a chosen 3D object with a skin and shows the result in a preview.
 * The skin is a solid colour, gradient, shape, clip art or loaded picture, and the public Apply
 * returns the same render at any size. Callers call Init with an effect type before showing the
 * form. Init and Random set controls while the updating flag is raised, so their change events do
 * not render, and the caller then renders once. Control events lead to the private Apply, which
 * sizes the render to the preview panel. Skin bitmaps are cached in fields and dropped to null
 * whenever their settings change.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AdobeColorPicker;
using ColorSpace;
using RenleZa;
using RenleZa.Controls;
using PopArtLibrary;
using EventHandler = System.EventHandler;

namespace Velnefen {
    /// <summary>
    /// Dialog that maps a colour, gradient, shape, clip art or loaded picture onto a 3D object,
    /// with a live preview and screen colour picking for the cylinder colour.
    /// </summary>
    public class D3ObjectForm : Form {

        // GDI functions used to read screen pixels
        public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }
        /// <summary>
        /// Releases a display DC from CreateDC. Each pixel read creates and deletes its own DC.
        /// </summary>
        public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }
        /// <summary>
        /// The returned int is a COLORREF. It is split into red, green and blue in the mouse-down
        /// handler and passed to the readout as is.
        /// </summary>
        public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }

        /// <summary>
        /// Supplies the clip art items and clip art loader given to the shape dialogs. It is also
        /// passed to Util.FromFile when a picture is loaded.
        /// </summary>
        private FormMain formMain;
        /// <summary>
        /// One picker dialog is shared by the skin colour button and the cylinder colour button.
        /// </summary>
        private ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);
        /// <summary>
        /// Stays -1 until Init reads the current language from the shared variables.
        /// </summary>
        private int language = -1;
        /// <summary>
        /// While true, the private Apply returns at once and the radio handlers skip rendering.
        /// Only Init and Random raise it.
        /// </summary>
        private bool updating = false;

        /// <summary>
        /// Set by Init. It decides the planet handling, window title, icon and help topic.
        /// </summary>
        private EffectType effectType = EffectType.NONE;
        /// <summary>
        /// Last path returned by Utility.OpenFile. It is passed back to Utility.OpenFile as the
        /// starting point on the next open. An empty string means no file is loaded.
        /// </summary>
        private string file = "";
        /// <summary>
        /// Picture for the Image skin. The form disposes the previous one before loading a
        /// replacement.
        /// </summary>
        private Bitmap srcImg = null;
        /// <summary>
        /// External picture set through MapImage. While it is non-null it replaces every skin
        /// choice in Apply.
        /// </summary>
        private Bitmap image = null;

        /// <summary>
        /// Rotation offsets run from 0 to max-1 and are passed to the mapper together with max.
        /// </summary>
        private int max = 20;
        private int xoffset = 0; // x rotation
        private int yoffset = 0; // y rotation

        /// <summary>
        /// Cached gradient skin. When it is null, the next Apply rebuilds it at the requested size.
        /// </summary>
        private Bitmap gradientImg = null;

        /// <summary>
        /// Editor dialog for the shape skin. The clip art skin uses a separate instance, so each
        /// keeps its own canvas between openings.
        /// </summary>
        private ShapeForm shapeForm = null;
        /// <summary>
        /// Shape settings edited in place by shapeForm. When the dialog is cancelled, this is
        /// replaced by a snapshot taken before it opened.
        /// </summary>
        private Shape shape = new Shape();
        private Bitmap shapeImg = null;

        private ShapeForm clipArtForm = null;
        /// <summary>
        /// Built in the constructor from formMain's clip art items. It is then handled like shape.
        /// </summary>
        private Shape clipArt = null;
        /// <summary>
        /// Cached clip art skin. It is rebuilt when null, like gradientImg.
        /// </summary>
        private Bitmap clipArtImg = null;

        /// <summary>
        /// True from a click on the pick button until the next mouse-down on the form.
        /// </summary>
        private bool pickColor = false;
        /// <summary>
        /// Cursor shown while picking, taken from Settings in the constructor.
        /// </summary>
        private Cursor cursorColorPick;

        private PMS pms = new PMS();

        /// <summary>
        /// Designer container, disposed in Dispose(bool).
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Panel panelImage;
        private ComboBox cmbType;
        private ButtonFolder btnOpen;
        private Button btnColor;
        private Label lblObject;
        private GroupBox groupSkin;
        private Button cancelButton;
        private Button okButton;
        private Button helpButton;
        private RadioButton radioShape;
        private RadioButton radioImage;
        private RadioButton radioGradient;
        private RadioButton radioColor;
        private RadioButton radioClipArt;
        private ButtonClipArt btnClipArt;
        private ButtonRandom btnRandom;
        private Label lblRandom;
        private ButtonShape btnShape;
        private GroupBox groupCylinderColor;
        private Label lblCylinderColor;
        private CheckBox chkAutoCylinderColor;
        private Button btnCylinderColor;
        private ButtonPick btnPick;
        /// <summary>
        /// Floating readout showing the pixel under the cursor while picking. It is hidden when
        /// picking ends.
        /// </summary>
        private ColorPick colorPick;
        private PreviewPicture picImage;
        private MCGradientControl mcGradientControl;
        /// <summary>
        /// Holds the eight direction buttons that step the rotation offsets.
        /// </summary>
        private Panel groupBox1;
        private ButtonUpRight btnUpRight;
        private ButtonUpLeft btnUpLeft;
        private ButtonRight btnRight;
        private ButtonDown btnDown;
        private ButtonLeft btnLeft;
        private ButtonUp btnUp;
        private ButtonDownRight btnDownRight;
        private ButtonDownLeft btnDownLeft;

        /// <summary>
        /// Builds the controls and sorts the tab order first, so the try block can use them. If
        /// setup fails, an error box is shown and the form is still constructed.
        /// </summary>
        public D3ObjectForm(FormMain formMain) {
            InitializeComponent();
            new SortTabIndex().Sort(this);
            // This keeps the colour readout drawn above the preview picture in the same panel.
            colorPick.BringToFront();
            try {
                this.formMain = formMain;
                cursorColorPick = Settings.CURSOR_COLORPICKER;
                colorPick.Visible = false;

                // Clip art starts as a Shape over formMain's clip art items. The shape skin starts
                // as a default Shape.
                clipArt = new Shape(EffectType._EMBOSSED_FILL_REFLECTION_ORIGINAL_ART, formMain.clipArtItems);
                // Both dialogs get the shared variables, help callback and clip art loader. They
                // are created once and reused on each opening.
                shapeForm = new ShapeForm(ToolTipForm.staticVariables, null, FormMain.ShowHelp, formMain.LoadClipart);
                clipArtForm = new ShapeForm(ToolTipForm.staticVariables, null, FormMain.ShowHelp, formMain.LoadClipart);
                // Repeats the designer setting of DrawLayerBackground on the preview.
                picImage.DrawLayerBackground = false;
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Call this before each showing. It resets the rotation, picks the combo entry and
        /// localises all labels for the current language. It does not render.
        /// </summary>
        public void Init(EffectType effectType) {
            // Init only sets up controls and does not render. The flag is cleared even if setup
            // throws, because the exception is caught.
            updating = true;

            // The gradient control is initialised before the combo box is filled, because filling
            // can raise change events.
            mcGradientControl.Init(ToolTipForm.staticVariables, FormMain.ShowHelp);

            try {
                language = ToolTipForm.staticVariables.language;

                this.effectType = effectType;
                Utility.GetIcon(ToolTipForm.staticVariables, this, effectType);
                // Each Init starts the object unrotated.
                xoffset = yoffset = 0;

                cancelButton.Text = LP.Text(language, LanguageItem._CANCEL);
                helpButton.Text = LP.Text(language, LanguageItem._HELP);

                int index = cmbType.SelectedIndex;
                // Planet effects always start on the first object. Other effects keep the previous
                // selection across Init calls.
                if (index < 0 || IsPlanet())
                    index = 0;
                // Filling and selecting raises SelectedIndexChanged. Its Apply call returns early
                // because updating is set, but the cylinder colour group's visibility is still
                // updated.
                Util.Init3DComboBox(cmbType, language, index);

                lblObject.Text = LP.Text(language, LanguageItem._OBJECT);
                lblRandom.Text = LP.Text(language, LanguageItem._RANDOM);
                radioColor.Text = LP.Text(language, LanguageItem._COLOR);
                radioShape.Text = LP.Text(language, LanguageItem._SHAPE);
                radioImage.Text = LP.Text(language, LanguageItem._IMAGE);
                radioGradient.Text = LP.Text(language, LanguageItem._GRADIENT);
                radioClipArt.Text = LP.Text(language, LanguageItem._CLIP_ART);
                lblCylinderColor.Text = LP.Text(language, LanguageItem._CYLINDER_COLOR);
                chkAutoCylinderColor.Text = LP.Text(language, LanguageItem._AUTO_COLOR);

                // The window title is the localised effect name.
                Text = LP.Name(language, effectType);
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            updating = false;
        }

        // set image reference
        public Bitmap MapImage {
            // Returns the external picture, or null when the skin controls are in use.
            get { return image; }
            set {
                image = value;
                // The skin options are hidden while a picture is mapped, and shown again when it
                // is set to null.
                groupSkin.Visible = (image == null);
                // Renders at once and keeps the current rotation offsets.
                Apply(false);
            }
        }

        /// <summary>
        /// The three planet effect types share two rules: Init resets the object selection and
        /// Apply drops the shadow.
        /// </summary>
        private bool IsPlanet() {
            return (effectType == EffectType._PLANET ||
                effectType == EffectType._PLANET_NO_RING ||
                effectType == EffectType._PLANET_RING);
        }

        /// <summary>
        /// While Init or Random set controls, the updating flag suppresses the many change events
        /// they trigger. The caller renders once afterwards.
        /// </summary>
        private void Apply(bool reset) {
            // Makes one preview render from the current controls. When reset is true, the rotation
            // offsets go back to 0 first.
            if (updating)
                return;
            try {
                // The wait cursor covers the render. The default cursor is restored after the try
                // block, even when an exception was caught.
                Cursor = Cursors.WaitCursor;
                if (reset)
                    xoffset = yoffset = 0;
                Image imgTmp = null;
                // The preview leaves a 20 px margin inside the panel and renders at 180 dpi.
                Bitmap b = Apply(false, panelImage.Width - 20, panelImage.Height - 20, 180f, 180f);
                if (b != null) {
                    // The old preview is disposed only after the new bitmap is shown. If rendering
                    // returns null, the previous preview stays.
                    imgTmp = picImage.Image;
                    Utility.FitPicture(panelImage, picImage, b);
                    if (imgTmp != null) {
                        imgTmp.Dispose();
                        imgTmp = null;
                    }
                }
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            Cursor = Cursors.Default;
        }

        // apply the effect
        public Bitmap Apply(bool clearImages, int w, int h, float horizontalResolution, float verticalResolution) {
            // Repaints the form before the render starts.
            Refresh();
            Bitmap b = null;
            try {
                Cursor = Cursors.WaitCursor;

                // A new mapper is built from the selected combo entry on each call, then given the
                // current colour, shadow and rotation settings.
                MapImage map = Util.Get3DEffect(cmbType);
                map.CylinderColor = btnCylinderColor.BackColor;
                map.AutoCylinderColor = chkAutoCylinderColor.Checked;
                // Planets are rendered without a shadow.
                map.Shadow = !IsPlanet();
                map.XOffset = xoffset;
                map.YOffset = yoffset;
                // The mapper gets max together with the offsets, so it can relate offsets 0..max-1
                // to a full turn.
                map.Max = max;

                // A picture set through MapImage takes precedence over every skin option.
                if (image != null) {
                    // The picture skins are mapped as they are. Only the generated skins below use
                    // w, h and the resolutions.
                    b = map.Apply(image);
                } else if (radioImage.Checked && srcImg != null) {
                    // Used only when the Image radio is checked and a file loaded. Otherwise
                    // control falls through to the other radio checks.
                    b = map.Apply(srcImg);
                } else if (radioGradient.Checked) {
                    // The cached skin keeps the size it was first created at. Pass clearImages =
                    // true whenever w/h or the resolution differ from the call that built it. The
                    // cache is also rebuilt when a handler has disposed it and set it to null.
                    if ((gradientImg == null) | clearImages) {
                        Utility.DisposeImage(ref gradientImg);
                        gradientImg = MyImage.NewImage(w, h, horizontalResolution, verticalResolution);
                        mcGradientControl.GetGradient().Apply(ref gradientImg);
                    }
                    // All three cached skins follow the same pattern: drop the old bitmap, create
                    // a blank one at the requested size and resolution, paint the skin onto it,
                    // then map it.
                    b = map.Apply(gradientImg);
                } else if (radioShape.Checked) {
                    if ((shapeImg == null) | clearImages) {
                        Utility.DisposeImage(ref shapeImg);
                        shapeImg = MyImage.NewImage(w, h, horizontalResolution, verticalResolution);
                        shape.Apply(ref shapeImg);
                    }
                    b = map.Apply(shapeImg);
                } else if (radioClipArt.Checked) {
                    if ((clipArtImg == null) | clearImages) {
                        Utility.DisposeImage(ref clipArtImg);
                        clipArtImg = MyImage.NewImage(w, h, horizontalResolution, verticalResolution);
                        clipArt.Apply(ref clipArtImg);
                    }
                    b = map.Apply(clipArtImg);
                } else {
                    // The solid colour skin is built fresh on each call and mapped in place, not
                    // cached.
                    b = MyImage.NewImage(w, h, btnColor.BackColor, horizontalResolution, verticalResolution);
                    // The colour skin is mapped in place, so the returned bitmap is the same
                    // object that was just created.
                    map.Apply(ref b);
                }
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            // Returns null when any step threw, after the error box is shown.
            return b;
        }

        private void btnOpen_Click(object sender, EventArgs e) {
            OpenFile();
        }

        /// <summary>
        /// Asks for a file and loads it as the Image skin. The call does nothing more when the
        /// dialog returns an empty path.
        /// </summary>
        private void OpenFile() {
            try {
                file = Utility.OpenFile(file);
                if (file != "") {
                    Refresh();
                    // The old picture is disposed before loading. If loading returns null, srcImg
                    // stays null and the radio selection is left alone.
                    Utility.DisposeImage(ref srcImg);
                    srcImg = Util.FromFile(formMain, file);
                    if (srcImg != null) {
                        // Checking the radio fires radioImage_CheckedChanged, which renders. Only
                        // call Apply when it is already checked, so the preview is not built
                        // twice.
                        if (!radioImage.Checked)
                            radioImage.Checked = true;
                        else
                            Apply(true);
                    }
                }
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void cmbType_SelectedIndexChanged(object sender, EventArgs e) {
            // The cylinder colour group applies only to combo entries 1 and 2.
            groupCylinderColor.Visible = (cmbType.SelectedIndex == 1 || cmbType.SelectedIndex == 2);
            // Repaints before the render, so the changed combo text is drawn first.
            Refresh();
            Apply(false);
        }

        private void btnColor_Click(object sender, EventArgs e) {
            button_Click(btnColor);
        }

        private void btnCylinderColor_Click(object sender, EventArgs e) {
            button_Click(btnCylinderColor);
        }

        private void button_Click(Button button) {
            // Util.SetColor is handed the updating flag, the shared picker and the button.
            // Rendering is done by the button's BackColorChanged handlers.
            Util.SetColor(updating, colorPickerForm, button);
        }

        private void btnColor_BackColorChanged(object sender, EventArgs e) {
            // Renders even when another skin is checked. Random sets this colour while updating is
            // raised, so no render happens there.
            Apply(false);
        }

        private void btnCylinderColor_BackColorChanged(object sender, EventArgs e) {
            // Clearing the check fires chkAutoCylinderColor_CheckedChanged, which re-renders.
            // Applying here as well would render twice. A picked or chosen colour therefore always
            // switches auto colour off.
            if (chkAutoCylinderColor.Checked)
                chkAutoCylinderColor.Checked = false;
            else
                Apply(false);
        }

        /// <summary>
        /// CheckedChanged fires for both the radio losing the check and the one gaining it. Only
        /// the newly checked one renders.
        /// </summary>
        private void radioColor_CheckedChanged(object sender, EventArgs e) {
            if (!updating && radioColor.Checked)
                Apply(false);
        }

        private void radioGradient_CheckedChanged(object sender, EventArgs e) {
            if (!updating && radioGradient.Checked)
                Apply(false);
        }

        private void radioShape_CheckedChanged(object sender, EventArgs e) {
            if (!updating && radioShape.Checked)
                Apply(false);
        }

        private void radioClipArt_CheckedChanged(object sender, EventArgs e) {
            if (!updating && radioClipArt.Checked)
                Apply(false);
        }

        /// <summary>
        /// Choosing Image with nothing loaded opens the file dialog instead of rendering.
        /// </summary>
        private void radioImage_CheckedChanged(object sender, EventArgs e) {
            // A cancelled or failed load leaves Image checked with no picture. Apply then falls
            // through to the other skins, and at that point none of their radios is checked, so
            // the colour skin is used.
            if (!updating && radioImage.Checked) {
                if (srcImg != null)
                    Apply(false);
                else
                    OpenFile();
            }
        }

        private void btnShape_Click(object sender, EventArgs e) {
            // The caller's cursor is saved and restored on every path, including errors.
            Cursor cursor = Cursor;
            try {
                Refresh();
                Cursor = Cursors.WaitCursor;

                // Init runs on each opening. The dialog keeps its canvas between openings.
                shapeForm.Init();
                // A blank 400x400 white canvas is given only the first time. Later openings reuse
                // the dialog's image.
                if (shapeForm.Image == null)
                    shapeForm.Image = MyImage.NewImage(400, 400, Color.White, 180f, 180f);
                // The dialog edits this Shape object directly, so accepted changes need no copying
                // back.
                shapeForm.Filter = shape;

                // This snapshot is taken before the dialog opens. If the dialog is cancelled, the
                // edited shape is disposed and this one takes its place. If it is accepted, the
                // snapshot is disposed instead.
                Shape tmp = new Shape(shape);

                // The original cursor is restored before the modal dialog, so the dialog does not
                // open under the wait cursor.
                Cursor = cursor;

                if (shapeForm.ShowDialog() == DialogResult.OK) {
                    // Drops the cached shape skin so the next Apply repaints it from the edited
                    // settings.
                    Utility.DisposeImage(ref shapeImg);
                    tmp.Dispose();
                    tmp = null;

                    if (!radioShape.Checked)
                        radioShape.Checked = true;
                    else
                        Apply(true);
                } else {
                    // The edited object is disposed and the pre-dialog copy takes its place.
                    shape.Dispose();
                    shape = tmp;
                }

            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            Cursor = cursor;
        }

        /// <summary>
        /// Works like the shape button, with clip art fields and its own dialog instance.
        /// </summary>
        private void btnClipArt_Click(object sender, EventArgs e) {
            Cursor cursor = Cursor;
            try {
                Refresh();
                Cursor = Cursors.WaitCursor;

                clipArtForm.Init();
                if (clipArtForm.Image == null)
                    clipArtForm.Image = MyImage.NewImage(400, 400, Color.White, 180f, 180f);
                clipArtForm.Filter = clipArt;

                Shape tmp = new Shape(clipArt);

                Cursor = cursor;

                if (clipArtForm.ShowDialog() == DialogResult.OK) {
                    // Drops the cached clip art skin so the next render rebuilds it from the
                    // accepted settings.
                    Utility.DisposeImage(ref clipArtImg);
                    tmp.Dispose();
                    tmp = null;

                    if (!radioClipArt.Checked)
                        radioClipArt.Checked = true;
                    else
                        Apply(false);
                } else {
                    clipArt.Dispose();
                    clipArt = tmp;
                }

            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
            Cursor = cursor;
        }

        private void chkAutoCylinderColor_CheckedChanged(object sender, EventArgs e) {
            // Called both by the user and when a picked colour clears the check. Either way the
            // render reflects the new setting.
            Apply(false);
        }

        private void btnRandom_Click(object sender, EventArgs e) {
            // Random is given the preview width minus the same 20 px margin that the private Apply
            // uses.
            Random(panelImage.Width - 20);
            // One render after all random changes, which Random itself does not perform.
            Apply(false);
        }

        /// <summary>
        /// Sets random controls with rendering suppressed. The caller must call Apply afterwards.
        /// </summary>
        public void Random(int w) {
            // Setting the combo box, radios and colour here raises change events. The updating
            // flag makes each of them skip rendering.
            updating = true;

            try {
                Random rndm = new Random();

                // Half the time the object is drawn from the first five entries only, so those
                // come up more often than the rest.
                if (Utility.Rand(rndm, 2) == 0)
                    cmbType.SelectedIndex = Utility.Rand(rndm, 5);
                else
                    cmbType.SelectedIndex = Utility.Rand(rndm, cmbType.Items.Count);

                // A picture supplied through MapImage leaves the skin settings untouched.
                if (image == null) {
                    // The Image skin is only offered once a file has been loaded.
                    int i = Utility.Rand(rndm, srcImg == null ? 4 : 5);
                    // Re-drawing on 0 makes the plain colour skin less likely than the others.
                    if (i == 0)
                        i = Utility.Rand(rndm, (srcImg == null ? 4 : 5));
                    // The skin colour is randomised on every call, whichever skin is chosen. It is
                    // used only when i is 0.
                    btnColor.BackColor = PMS.RandomColor(rndm, false);
                    if (i == 0)
                        radioColor.Checked = true;
                    else if (i == 1) {
                        radioGradient.Checked = true;
                        // New random gradient values go to the gradient control.
                        mcGradientControl.RandomValues(rndm);
                        // Dropping the cached bitmap forces Apply to rebuild it from the new
                        // random values.
                        Utility.DisposeImage(ref gradientImg);
                    } else if (i == 2) {
                        radioShape.Checked = true;
                        // RandomValues uses w for the random layout. The lines after it then fix
                        // the size and switch off the effects.
                        shape.RandomValues(w);
                        // Size is fixed and gradients, outline and 3D are turned off, so the
                        // mapped skin is a flat filled shape.
                        shape.Width = shape.Height = 90;
                        shape.Background = true;
                        shape.mcGradient1.GradientType = GradientType.NONE;
                        shape.mcGradient2.GradientType = GradientType.NONE;
                        shape.UseGradient3 = false;
                        shape.Fill = true;
                        shape.D3Effect = false;
                        shape.Outline = false;
                        Utility.DisposeImage(ref shapeImg);
                    } else if (i == 3) {
                        radioClipArt.Checked = true;
                        clipArt.RandomValues(w);
                        clipArt.Width = clipArt.Height = 90;
                        clipArt.Background = true;
                        clipArt.mcGradient1.GradientType = GradientType.NONE;
                        clipArt.mcGradient2.GradientType = GradientType.NONE;
                        clipArt.UseGradient3 = false;
                        clipArt.Fill = true;
                        clipArt.D3Effect = false;
                        clipArt.Outline = false;
                        Utility.DisposeImage(ref clipArtImg);
                    } else if (i == 4)
                        radioImage.Checked = true;
                }

                // Random always turns auto cylinder colour back on.
                chkAutoCylinderColor.Checked = true;
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }

            updating = false;
        }

        private void btnPick_Click(object sender, EventArgs e) {
            // A second click while picking changes nothing. Picking ends at the next mouse-down.
            if (!pickColor) {
                // starts picking color
                pickColor = true;
                // Capturing the mouse routes the next click to D3ObjectForm_MouseDown even outside
                // the form. The point is converted to screen coordinates before the pixel is read.
                Capture = true;
                Cursor = cursorColorPick;
            }
        }

        /// <summary>
        /// Handles the click that ends picking. The left button takes the colour under the cursor,
        /// and any other button just cancels.
        /// </summary>
        private void D3ObjectForm_MouseDown(object sender, MouseEventArgs e) {
            if (!pickColor)
                return;
            if (e.Button == MouseButtons.Left) {
                // picks color under cursor
                try {
                    // A display DC is created and released on every read, so no handle is held
                    // between mouse events.
                    IntPtr hdc = CreateDC("Display", null, null, IntPtr.Zero);
                    // The mouse position is in form client coordinates. Converting it to screen
                    // coordinates matches the display DC.
                    Point pt = PointToScreen(new Point(e.X, e.Y));
                    int c = GetPixel(hdc, pt.X, pt.Y);
                    DeleteDC(hdc);
                    // GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the low byte.
                    // For example 0x00112233 gives R=0x33, G=0x22, B=0x11.
                    Color color = Color.FromArgb((c & 0x000000FF), (c & 0x0000FF00) >> 8, (c & 0x00FF0000) >> 16);
                    // This fires btnCylinderColor_BackColorChanged, which turns off auto colour
                    // and re-renders.
                    btnCylinderColor.BackColor = color;
                } catch (Exception ex) {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
            }

            // Picking ends after any single click. Only the left button takes the colour.
            pickColor = false;
            Capture = false;

            Cursor = Cursors.Default;
            // Hides the readout, which MouseMove showed.
            colorPick.Visible = false;
        }

        /// <summary>
        /// While picking, reads the pixel under the cursor on every move and shows it in the
        /// readout next to the cursor.
        /// </summary>
        private void D3ObjectForm_MouseMove(object sender, MouseEventArgs e) {

            if (!pickColor)
                return;

            // continues picking color
            try {
                IntPtr hdc = CreateDC("Display", null, null, IntPtr.Zero);
                Point pt = PointToScreen(new Point(e.X, e.Y));
                int c = GetPixel(hdc, pt.X, pt.Y);
                DeleteDC(hdc);
                // The readout sits 16 px right of and below the cursor. It flips to the other side
                // when it would cross the client edge. With a client width of 750 and a width of
                // 292, any X above 442 flips to X - 308.
                colorPick.Location = new Point(e.X + 16 > ClientRectangle.Width - colorPick.Width ? e.X - colorPick.Width - 16 : e.X + 16,
                    e.Y + 16 > ClientRectangle.Height - colorPick.Height ? e.Y - colorPick.Height - 20 : e.Y + 16);
                // The raw COLORREF is passed on without the channel split used on click.
                colorPick.color = c;
                colorPick.Visible = true;
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void helpButton_Click(object sender, EventArgs e) {
            // The help topic follows the effect type set in Init.
            FormMain.ShowHelp(effectType);
        }

        /// <summary>
        /// Each arrow gives a step of -1, 0 or +1 per axis. Up and left increase an offset, and
        /// down and right decrease it. Example: Up gives (0, +1) and DownRight gives (-1, -1).
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e) {
            MoveImage(0, 1);
        }

        private void btnUpRight_Click(object sender, EventArgs e) {
            MoveImage(-1, 1);
        }

        private void btnRight_Click(object sender, EventArgs e) {
            MoveImage(-1, 0);
        }

        private void btnDownRight_Click(object sender, EventArgs e) {
            MoveImage(-1, -1);
        }

        private void btnDown_Click(object sender, EventArgs e) {
            MoveImage(0, -1);
        }

        private void btnDownLeft_Click(object sender, EventArgs e) {
            MoveImage(1, -1);
        }

        private void btnLeft_Click(object sender, EventArgs e) {
            MoveImage(1, 0);
        }

        private void btnUpLeft_Click(object sender, EventArgs e) {
            MoveImage(1, 1);
        }

        /// <summary>
        /// Offsets wrap around inside 0..max-1. With max = 20, 0 + (-1) becomes 19 and 19 + 1
        /// becomes 20, which wraps to 0. The wrap checks only handle steps of ±1.
        /// </summary>
        private void MoveImage(int dx, int dy) {
            xoffset += dx;
            if (xoffset < 0)
                xoffset = max - 1;
            if (xoffset == max)
                xoffset = 0;
            yoffset += dy;
            if (yoffset < 0)
                yoffset = max - 1;
            if (yoffset == max)
                yoffset = 0;
            // Apply(false) keeps the new offsets, because a reset would undo the step.
            Apply(false);
        }

        /// <summary>
        /// Fired when the gradient control's settings change.
        /// </summary>
        private void mcGradientControl_MCGradientChanged(object sender, EventArgs e) {
            // The cached gradient is dropped first, so either path below rebuilds it from the
            // changed settings.
            Utility.DisposeImage(ref gradientImg);
            if (!radioGradient.Checked)
                radioGradient.Checked = true;
            else
                Apply(false);
        }

        private void D3ObjectForm_Load(object sender, EventArgs e) {
            try {
                // Replaces the designer background of the preview panel with the shared background
                // colour.
                panelImage.BackColor = ToolTipForm.staticVariables.bgColor;
            } catch (Exception ex) {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        protected override void Dispose(bool disposing) {
            // Only the designer container is disposed here before the base class disposes the
            // controls.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates all controls, sets their layout and connects every event handler used above. The
        /// handlers fire later, during Init, Random and user input.
        /// </summary>
        private void InitializeComponent() {
            panelImage = new Panel();
            picImage = new PreviewPicture();
            colorPick = new ColorPick();
            cmbType = new ComboBox();
            btnColor = new Button();
            lblObject = new Label();
            groupSkin = new GroupBox();
            mcGradientControl = new MCGradientControl();
            btnShape = new ButtonShape();
            radioClipArt = new RadioButton();
            btnClipArt = new ButtonClipArt();
            radioColor = new RadioButton();
            radioShape = new RadioButton();
            radioImage = new RadioButton();
            radioGradient = new RadioButton();
            btnOpen = new ButtonFolder();
            cancelButton = new Button();
            okButton = new Button();
            helpButton = new Button();
            lblRandom = new Label();
            groupCylinderColor = new GroupBox();
            btnPick = new ButtonPick();
            lblCylinderColor = new Label();
            chkAutoCylinderColor = new CheckBox();
            btnCylinderColor = new Button();
            groupBox1 = new Panel();
            btnDownRight = new ButtonDownRight();
            btnDownLeft = new ButtonDownLeft();
            btnUpRight = new ButtonUpRight();
            btnUpLeft = new ButtonUpLeft();
            btnRight = new ButtonRight();
            btnDown = new ButtonDown();
            btnLeft = new ButtonLeft();
            btnUp = new ButtonUp();
            btnRandom = new ButtonRandom();
            panelImage.SuspendLayout();
            groupSkin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(btnShape)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnClipArt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnOpen)).BeginInit();
            groupCylinderColor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(btnPick)).BeginInit();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(btnDownRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnDownLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnUpRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnUpLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnRandom)).BeginInit();
            SuspendLayout();
            //
            // panelImage
            //
            panelImage.BackColor = Color.FromArgb(144, 153, 174);
            panelImage.BorderStyle = BorderStyle.FixedSingle;
            panelImage.Controls.Add(picImage);
            panelImage.Controls.Add(colorPick);
            panelImage.Location = new Point(12, 12);
            panelImage.Name = "panelImage";
            panelImage.Size = new Size(500, 500);
            panelImage.TabIndex = 7;
            //
            // picImage
            //
            picImage.DrawLayerBackground = false;
            picImage.Image = null;
            picImage.Location = new Point(12, 12);
            picImage.Name = "picImage";
            picImage.Size = new Size(120, 120);
            picImage.TabIndex = 6;
            //
            // colorPick
            //
            colorPick.BackColor = SystemColors.Control;
            colorPick.BorderStyle = BorderStyle.FixedSingle;
            colorPick.color = 0;
            colorPick.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            colorPick.Location = new Point(160, 216);
            colorPick.Name = "colorPick";
            colorPick.Size = new Size(292, 82);
            colorPick.TabIndex = 133;
            colorPick.Visible = false;
            //
            // cmbType
            //
            cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbType.Location = new Point(520, 40);
            cmbType.Name = "cmbType";
            cmbType.Size = new Size(220, 28);
            cmbType.TabIndex = 75;
            cmbType.SelectedIndexChanged += new EventHandler(cmbType_SelectedIndexChanged);
            //
            // btnColor
            //
            btnColor.BackColor = Color.DeepSkyBlue;
            btnColor.FlatStyle = FlatStyle.Flat;
            btnColor.Location = new Point(180, 24);
            btnColor.Name = "btnColor";
            btnColor.Size = new Size(28, 28);
            btnColor.TabIndex = 118;
            btnColor.UseVisualStyleBackColor = true;
            btnColor.BackColorChanged += new EventHandler(btnColor_BackColorChanged);
            btnColor.Click += new EventHandler(btnColor_Click);
            //
            // lblObject
            //
            lblObject.AutoSize = true;
            lblObject.Location = new Point(520, 16);
            lblObject.Name = "lblObject";
            lblObject.Size = new Size(53, 20);
            lblObject.TabIndex = 125;
            lblObject.Text = "Object";
            //
            // groupSkin
            //
            groupSkin.Controls.Add(mcGradientControl);
            groupSkin.Controls.Add(btnShape);
            groupSkin.Controls.Add(radioClipArt);
            groupSkin.Controls.Add(btnClipArt);
            groupSkin.Controls.Add(radioColor);
            groupSkin.Controls.Add(radioShape);
            groupSkin.Controls.Add(radioImage);
            groupSkin.Controls.Add(radioGradient);
            groupSkin.Controls.Add(btnOpen);
            groupSkin.Controls.Add(btnColor);
            groupSkin.Location = new Point(524, 108);
            groupSkin.Name = "groupSkin";
            groupSkin.Size = new Size(216, 188);
            groupSkin.TabIndex = 126;
            groupSkin.TabStop = false;
            //
            // mcGradientControl
            //
            mcGradientControl.Location = new Point(180, 56);
            mcGradientControl.Name = "mcGradientControl";
            mcGradientControl.Size = new Size(28, 28);
            mcGradientControl.TabIndex = 167;
            mcGradientControl.MCGradientChanged += new EventHandler(mcGradientControl_MCGradientChanged);
            //
            // btnShape
            //
            btnShape.Location = new Point(180, 88);
            btnShape.Name = "btnShape";
            btnShape.Size = new Size(28, 28);
            btnShape.TabIndex = 168;
            btnShape.Click += new EventHandler(btnShape_Click);
            //
            // radioClipArt
            //
            radioClipArt.AutoSize = true;
            radioClipArt.Location = new Point(12, 124);
            radioClipArt.Name = "radioClipArt";
            radioClipArt.Size = new Size(80, 24);
            radioClipArt.TabIndex = 129;
            radioClipArt.Text = "Clip Art";
            radioClipArt.UseVisualStyleBackColor = true;
            radioClipArt.CheckedChanged += new EventHandler(radioClipArt_CheckedChanged);
            //
            // btnClipArt
            //
            btnClipArt.Location = new Point(180, 120);
            btnClipArt.Name = "btnClipArt";
            btnClipArt.Size = new Size(28, 28);
            btnClipArt.TabIndex = 168;
            btnClipArt.Click += new EventHandler(btnClipArt_Click);
            //
            // radioColor
            //
            radioColor.AutoSize = true;
            radioColor.Checked = true;
            radioColor.Location = new Point(12, 28);
            radioColor.Name = "radioColor";
            radioColor.Size = new Size(66, 24);
            radioColor.TabIndex = 128;
            radioColor.TabStop = true;
            radioColor.Text = "Color";
            radioColor.UseVisualStyleBackColor = true;
            radioColor.CheckedChanged += new EventHandler(radioColor_CheckedChanged);
            //
            // radioShape
            //
            radioShape.AutoSize = true;
            radioShape.Location = new Point(12, 92);
            radioShape.Name = "radioShape";
            radioShape.Size = new Size(71, 24);
            radioShape.TabIndex = 126;
            radioShape.Text = "Shape";
            radioShape.UseVisualStyleBackColor = true;
            radioShape.CheckedChanged += new EventHandler(radioShape_CheckedChanged);
            //
            // radioImage
            //
            radioImage.AutoSize = true;
            radioImage.Location = new Point(12, 156);
            radioImage.Name = "radioImage";
            radioImage.Size = new Size(72, 24);
            radioImage.TabIndex = 125;
            radioImage.Text = "Image";
            radioImage.UseVisualStyleBackColor = true;
            radioImage.CheckedChanged += new EventHandler(radioImage_CheckedChanged);
            //
            // radioGradient
            //
            radioGradient.AutoSize = true;
            radioGradient.Location = new Point(12, 60);
            radioGradient.Name = "radioGradient";
            radioGradient.Size = new Size(87, 24);
            radioGradient.TabIndex = 124;
            radioGradient.Text = "Gradient";
            radioGradient.UseVisualStyleBackColor = true;
            radioGradient.CheckedChanged += new EventHandler(radioGradient_CheckedChanged);
            //
            // btnOpen
            //
            btnOpen.Location = new Point(180, 152);
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new Size(28, 28);
            btnOpen.TabIndex = 168;
            btnOpen.Click += new EventHandler(btnOpen_Click);
            //
            // cancelButton
            //
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(308, 524);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(100, 28);
            cancelButton.TabIndex = 128;
            cancelButton.Text = "Cancel";
            //
            // okButton
            //
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(204, 524);
            okButton.Name = "okButton";
            okButton.Size = new Size(100, 28);
            okButton.TabIndex = 127;
            okButton.Text = "OK";
            //
            // helpButton
            //
            helpButton.Location = new Point(412, 524);
            helpButton.Name = "helpButton";
            helpButton.Size = new Size(100, 28);
            helpButton.TabIndex = 129;
            helpButton.Text = "Help";
            helpButton.Click += new EventHandler(helpButton_Click);
            //
            // lblRandom
            //
            lblRandom.AutoSize = true;
            lblRandom.Location = new Point(552, 80);
            lblRandom.Name = "lblRandom";
            lblRandom.Size = new Size(65, 20);
            lblRandom.TabIndex = 131;
            lblRandom.Text = "Random";
            //
            // groupCylinderColor
            //
            groupCylinderColor.Controls.Add(btnPick);
            groupCylinderColor.Controls.Add(lblCylinderColor);
            groupCylinderColor.Controls.Add(chkAutoCylinderColor);
            groupCylinderColor.Controls.Add(btnCylinderColor);
            groupCylinderColor.Location = new Point(524, 304);
            groupCylinderColor.Name = "groupCylinderColor";
            groupCylinderColor.Size = new Size(215, 84);
            groupCylinderColor.TabIndex = 132;
            groupCylinderColor.TabStop = false;
            //
            // btnPick
            //
            btnPick.Location = new Point(180, 24);
            btnPick.Name = "btnPick";
            btnPick.Size = new Size(28, 28);
            btnPick.TabIndex = 0;
            btnPick.Click += new EventHandler(btnPick_Click);
            //
            // lblCylinderColor
            //
            lblCylinderColor.AutoSize = true;
            lblCylinderColor.Location = new Point(12, 24);
            lblCylinderColor.Name = "lblCylinderColor";
            lblCylinderColor.Size = new Size(103, 20);
            lblCylinderColor.TabIndex = 130;
            lblCylinderColor.Text = "Cylinder Color";
            //
            // chkAutoCylinderColor
            //
            chkAutoCylinderColor.AutoSize = true;
            chkAutoCylinderColor.Checked = true;
            chkAutoCylinderColor.CheckState = CheckState.Checked;
            chkAutoCylinderColor.Location = new Point(12, 52);
            chkAutoCylinderColor.Name = "chkAutoCylinderColor";
            chkAutoCylinderColor.Size = new Size(103, 24);
            chkAutoCylinderColor.TabIndex = 129;
            chkAutoCylinderColor.Text = "Auto Color";
            chkAutoCylinderColor.UseVisualStyleBackColor = true;
            chkAutoCylinderColor.CheckedChanged += new EventHandler(chkAutoCylinderColor_CheckedChanged);
            //
            // btnCylinderColor
            //
            btnCylinderColor.BackColor = Color.White;
            btnCylinderColor.FlatStyle = FlatStyle.Flat;
            btnCylinderColor.Location = new Point(148, 24);
            btnCylinderColor.Name = "btnCylinderColor";
            btnCylinderColor.Size = new Size(28, 28);
            btnCylinderColor.TabIndex = 118;
            btnCylinderColor.UseVisualStyleBackColor = true;
            btnCylinderColor.BackColorChanged += new EventHandler(btnCylinderColor_BackColorChanged);
            btnCylinderColor.Click += new EventHandler(btnCylinderColor_Click);
            //
            // groupBox1
            //
            groupBox1.Controls.Add(btnDownRight);
            groupBox1.Controls.Add(btnDownLeft);
            groupBox1.Controls.Add(btnUpRight);
            groupBox1.Controls.Add(btnUpLeft);
            groupBox1.Controls.Add(btnRight);
            groupBox1.Controls.Add(btnDown);
            groupBox1.Controls.Add(btnLeft);
            groupBox1.Controls.Add(btnUp);
            groupBox1.Location = new Point(576, 396);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(112, 112);
            groupBox1.TabIndex = 142;
            //
            // btnDownRight
            //
            btnDownRight.Location = new Point(76, 76);
            btnDownRight.Name = "btnDownRight";
            btnDownRight.Size = new Size(28, 28);
            btnDownRight.TabIndex = 0;
            btnDownRight.Click += new EventHandler(btnDownRight_Click);
            //
            // btnDownLeft
            //
            btnDownLeft.Location = new Point(12, 76);
            btnDownLeft.Name = "btnDownLeft";
            btnDownLeft.Size = new Size(28, 28);
            btnDownLeft.TabIndex = 1;
            btnDownLeft.Click += new EventHandler(btnDownLeft_Click);
            //
            // btnUpRight
            //
            btnUpRight.Location = new Point(76, 12);
            btnUpRight.Name = "btnUpRight";
            btnUpRight.Size = new Size(28, 28);
            btnUpRight.TabIndex = 2;
            btnUpRight.Click += new EventHandler(btnUpRight_Click);
            //
            // btnUpLeft
            //
            btnUpLeft.Location = new Point(12, 12);
            btnUpLeft.Name = "btnUpLeft";
            btnUpLeft.Size = new Size(28, 28);
            btnUpLeft.TabIndex = 3;
            btnUpLeft.Click += new EventHandler(btnUpLeft_Click);
            //
            // btnRight
            //
            btnRight.Location = new Point(76, 44);
            btnRight.Name = "btnRight";
            btnRight.Size = new Size(28, 28);
            btnRight.TabIndex = 4;
            btnRight.Click += new EventHandler(btnRight_Click);
            //
            // btnDown
            //
            btnDown.Location = new Point(44, 76);
            btnDown.Name = "btnDown";
            btnDown.Size = new Size(28, 28);
            btnDown.TabIndex = 5;
            btnDown.Click += new EventHandler(btnDown_Click);
            //
            // btnLeft
            //
            btnLeft.Location = new Point(12, 44);
            btnLeft.Name = "btnLeft";
            btnLeft.Size = new Size(28, 28);
            btnLeft.TabIndex = 6;
            btnLeft.Click += new EventHandler(btnLeft_Click);
            //
            // btnUp
            //
            btnUp.Location = new Point(44, 12);
            btnUp.Name = "btnUp";
            btnUp.Size = new Size(28, 28);
            btnUp.TabIndex = 7;
            btnUp.Click += new EventHandler(btnUp_Click);
            //
            // btnRandom
            //
            btnRandom.Location = new Point(520, 76);
            btnRandom.Name = "btnRandom";
            btnRandom.Size = new Size(28, 28);
            btnRandom.TabIndex = 143;
            btnRandom.Click += new EventHandler(btnRandom_Click);
            //
            // D3ObjectForm
            //
            ClientSize = new Size(750, 561);
            Controls.Add(groupBox1);
            Controls.Add(btnRandom);
            Controls.Add(lblRandom);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(helpButton);
            Controls.Add(groupSkin);
            Controls.Add(lblObject);
            Controls.Add(cmbType);
            Controls.Add(panelImage);
            Controls.Add(groupCylinderColor);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Name = "D3ObjectForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "3D Object";
            Load += new EventHandler(D3ObjectForm_Load);
            MouseDown += new MouseEventHandler(D3ObjectForm_MouseDown);
            MouseMove += new MouseEventHandler(D3ObjectForm_MouseMove);
            panelImage.ResumeLayout(false);
            groupSkin.ResumeLayout(false);
            groupSkin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(btnShape)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnClipArt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnOpen)).EndInit();
            groupCylinderColor.ResumeLayout(false);
            groupCylinderColor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(btnPick)).EndInit();
            groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(btnDownRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnDownLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnUpRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnUpLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnRandom)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
