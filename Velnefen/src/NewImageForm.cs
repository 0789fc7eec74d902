/*
 * Dialog that collects a pixel size, background colour, transparency and resolution for a new
 * image, or, in animation mode, a frame count, a frame duration and either a new size or an image
 * file to open. The pixel size lives in imageWidth and imageHeight. The text boxes, unit combo,
 * resolution control, preset combo and orientation radios all write into those two fields through
 * UpdateSize, SetPresetSize or PortraitLandscape, and UpdateSizeBoxes writes them back in the
 * chosen unit. The shared updating flag stops the handlers from reacting to values the code writes
 * itself. Init must run before the form is shown, and the public properties read the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
using Velnefen;

namespace RenleZa
{
   /// <summary>
   /// Two constructors are offered: one takes the main window, the other a separate StaticVariables
   /// and a help callback. Both leave captions, combo lists and the visible group layout to Init.
   /// </summary>
   public class NewImageForm : System.Windows.Forms.Form
   {
      private System.Windows.Forms.Label lblWidth;
      private System.Windows.Forms.Label lblHeight;
      private System.Windows.Forms.GroupBox groupBoxSizeInPixels;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.Label label5;
      private System.Windows.Forms.GroupBox groupBoxSize;
      private System.Windows.Forms.Label lblMemory;
      private System.Windows.Forms.Label label3;
      private System.Windows.Forms.Label lblPresetSize;
      private System.Windows.Forms.ComboBox cmbPresetSize;
      private System.Windows.Forms.Panel panel1;
      private System.Windows.Forms.GroupBox groupFrames;
      private System.Windows.Forms.ComboBox cmbFrameCount;
      private System.Windows.Forms.Label lblNumberOfFrames;
      private System.Windows.Forms.Label lblDuration;
      private System.Windows.Forms.Label lblSeconds;
      public System.Windows.Forms.ComboBox listDuration;
      public System.Windows.Forms.RadioButton radioNewImage;
      public System.Windows.Forms.RadioButton radioOpenImage;
      private System.Windows.Forms.GroupBox groupBoxImage;
      private System.Windows.Forms.Button btnBrowse;
      public System.Windows.Forms.TextBox txtImage;
      private System.Windows.Forms.Panel panel2;
      private System.Windows.Forms.RadioButton radioLandscape;
      private System.Windows.Forms.RadioButton radioPortrait;
      private PreviewPicture picNewImage;
      private PreviewPicture picImage;
      private System.Windows.Forms.PictureBox picPortrait;
      private System.Windows.Forms.PictureBox picLandscape;
      private System.Windows.Forms.GroupBox groupOrientation;
      private System.Windows.Forms.Button helpButton;
      private System.Windows.Forms.Button cancelButton;
      private System.Windows.Forms.Button okButton;
      private System.Windows.Forms.GroupBox groupBox2;
      private RenleZa.Controls.ColorAndPicker colorAndPicker;
      private System.Windows.Forms.CheckBox chkTransparent;
      private RenleZa.Controls.FloatControl floatControlResolution;
      private System.Windows.Forms.Label lblHeight2;
      private System.Windows.Forms.Label lblColor;
      private System.Windows.Forms.ComboBox cmbPixelsPerUnit;
      private System.Windows.Forms.Label lblResolution;
      private System.Windows.Forms.TextBox heightBox;
      private System.Windows.Forms.PictureBox pictureBox10;
      private System.Windows.Forms.ComboBox cmbUnit;
      private System.Windows.Forms.Label lblWidth2;
      private System.Windows.Forms.TextBox widthBox;

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;

      /// <summary>
      /// Language the captions and combo lists were last built for; starting at -1 makes the first
      /// Init differ from any non-negative language index and build them.
      /// </summary>
      private int language = -1;

      /// <summary>
      /// Stays null when the StaticVariables constructor is used, and is passed as it stands to
      /// Util.FromFile when an image is opened.
      /// </summary>
      private FormMain formMain;
      private HelpDelegate helpDelegate;
      /// <summary>
      /// The field initializer runs before either constructor body, so the second constructor
      /// replaces this value only after the chained constructor has finished.
      /// </summary>
      private StaticVariables staticVariables = ToolTipForm.staticVariables;

      /// <summary>
      /// Index-aligned with aWidth and aHeight, and its length fixes where the business card and
      /// postcard groups start in the preset combo.
      /// </summary>
      private string[] aNames = new string[] {"A0  84.1 × 118.9 cm", "A1  59.4 × 84.1 cm", "A2  42.0 × 59.4 cm",
                                              "A3  29.7 × 42.0 cm", "A4  21.0 × 29.7 cm", "A5  14.8 × 21.0 cm",
                                              "A6  10.5 × 14.8 cm", "A7  7.4 × 10.5 cm", "A8  5.2 × 7.4 cm" };

      private string[] businessCardNames = new string[] {"85 × 55 mm", "90 × 55 mm", "91 × 55 mm", // In mm resolution
                                                         "85.60 × 53.98 mm (Credit card)", "74 × 52 mm (A8)",
                                                         // In inches resolution
                                                         "3.5 × 2 inch (U.S. Standard)", "3.5 × 1.5 inch (Slim)", "2 × 2 inch (Square)" };

      private string[] postcardNames = new string[] {"297 × 210 mm (A4)", "210 × 148 mm (A5)", "148 × 105 mm (A6)", "148 × 100 mm", // In mm resolution
                                                     // In inches resolution
                                                     "6 × 4 inch", "6 × 4.25 inch",
                                                     "7 × 5 inch", "8.5 × 5.5 inch", "9 × 6 inch", "11 × 6 inch" };

      /// <summary>
      /// Pixel presets used as they stand, independent of the resolution; presetWidth.Length is the
      /// first offset subtracted in SetPresetSize.
      /// </summary>
      private int[] presetWidth = new int[] { 16, 24, 32, 64, 100, 640, 800, 800, 1024, 1600 };
      private int[] presetHeight = new int[] { 16, 24, 32, 64, 100, 480, 600, 800, 768, 1200 };

      /// <summary>
      /// A series sizes in tenths of a centimetre, so SetPresetSize multiplies by pixels per
      /// centimetre and divides by 10.
      /// </summary>
      private int[] aWidth = new int[] { 841, 594, 420, 297, 210, 148, 105, 74, 52 }; // 1/10 cm
      private int[] aHeight = new int[] { 1189, 841, 594, 420, 297, 210, 148, 105, 74 }; // 1/10 cm

      /// <summary>
      /// Business card sizes mix units: the first five entries are in thousandths of a centimetre,
      /// the last three in tenths of an inch, matching the "mm" and "inch" texts in
      /// businessCardNames at the same index.
      /// </summary>
      private int[] businessCardWidth = new int[] {8500, 9000, 9100, 8560, 7400, // 1/1000 cm 
                                                   35, 35, 20}; // 1/10 inch
      private int[] businessCardHeight = new int[] {5500, 5500, 5500, 5398, 5200, // 1/1000 cm
                                                    20, 15, 20}; // 1/10 inch

      /// <summary>
      /// Postcard sizes mix units: the first four entries are in tenths of a centimetre, the rest
      /// in hundredths of an inch. SetPresetSize picks the divisor from whether the item text
      /// contains "mm", so postcardNames and these arrays must stay index-aligned.
      /// </summary>
      private int[] postcardWidth = new int[] { 297, 210, 148, 148, // 1/10 cm
                                                600, 600, 700, 850, 900, 1100}; // 1/100 inch
      private int[] postcardHeight = new int[] { 210, 148, 105, 100, // 1/10 cm
                                                 400, 425, 500, 550, 600, 600 }; // 1/100 inch

      private const int DEFAULT_FACTOR = 1;
      /// <summary>
      /// Passed as it stands to Util.InitDuration when the duration list is filled.
      /// </summary>
      private const int DEFAULT_PERCENTAGE = 100;

      /// <summary>
      /// The authoritative pixel size. Text box input reaches it through UpdateSize, which clamps
      /// it, while presets and orientation swaps assign it directly; the text boxes only display
      /// it.
      /// </summary>
      private int imageWidth;
      private int imageHeight;

      /// <summary>
      /// Both fields describe one resolution linked by 2.54, for example 180 ppi and 70.87 pixels
      /// per centimetre; SetResolution keeps them in step.
      /// </summary>
      private float pixelPerInch;
      private float pixelPerCm;

      /// <summary>
      /// Guard flag set by the constructor, Init and UpdateSizeBoxes while they write controls, so
      /// TextChanged, SelectedIndexChanged and orientation handlers return instead of feeding those
      /// writes back.
      /// </summary>
      private bool updating;

      /// <summary>
      /// Set by Init; it decides which groups are visible and whether UpdateMemory fills the pixel
      /// and memory labels.
      /// </summary>
      private bool animation;
      /// <summary>
      /// Values returned by Util.InitDuration, read by Duration at the position selected in
      /// listDuration.
      /// </summary>
      private int[] duration;

      /// <summary>
      /// Image loaded through the Browse button; each new load replaces it and disposes the
      /// previous one.
      /// </summary>
      private Bitmap bm;
      /// <summary>
      /// Used by panelImage_Paint to draw the preview background when transparency is checked.
      /// </summary>
      private LayerBackGround layerBackGround = new LayerBackGround();

      public NewImageForm(FormMain formMain)
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         // Runs after InitializeComponent, so every control exists when the tab order is sorted.
         SortTabIndex sortTabIndex = new SortTabIndex();
         sortTabIndex.Sort(this);

         // Set while controls are filled so their change handlers do not parse the boxes or reset
         // the preset selection.
         updating = true;

         try
         {
            this.formMain = formMain;

            // The designer client area is 1517 pixels wide so both column sets can be edited side
            // by side; at runtime the form is cut to one column, and the next two lines move the
            // animation groups onto the still-image positions.
            this.Size = new System.Drawing.Size(730, 600);

            // The animation group boxes share positions with the still-image groups, and Init
            // shows only one of each pair.
            groupBoxImage.Location = groupBoxSize.Location;
            groupFrames.Location = groupBoxSizeInPixels.Location;

            imageWidth = 1024;
            imageHeight = 768;

            // Written while updating is set, so widthBox_TextChanged and heightBox_TextChanged
            // return without parsing.
            widthBox.Text = imageWidth.ToString();
            heightBox.Text = imageHeight.ToString();

            colorAndPicker.Color = Color.White;

            // If setting Value raises ValueChanged, SetResolution runs while cmbPixelsPerUnit has
            // no selection yet (index -1), takes its else branch and stores 180 as pixels per
            // centimetre; the next two lines then set the intended 180 pixels per inch.
            floatControlResolution.SetMinMax(1, 1000);
            floatControlResolution.Value = 180;

            pixelPerInch = 180;
            pixelPerCm = pixelPerInch / 2.54f;

            // Frame count
            for (int i = 1; i < 1001; i++)
            {
               cmbFrameCount.Items.Add(i.ToString());
            }

            cmbFrameCount.SelectedIndex = 0;
            // animation is still false here, so the pixel and memory labels are filled for the
            // default 1024 × 768.
            UpdateMemory();

            // Duration
            duration = Util.InitDuration(listDuration, 200, DEFAULT_PERCENTAGE);
         }
         catch { }

         // Reached even when the empty catch above swallowed an exception, so the dialog never
         // stays in updating mode.
         updating = false;
      }

      /// <summary>
      /// The dialog of a program without Velnefen's main window (the fractal program): its own
      /// StaticVariables, and help goes to helpDelegate.
      /// </summary>
      public NewImageForm(StaticVariables staticVariables, HelpDelegate helpDelegate)
         : this((FormMain)null)
      {
         // formMain stays null here, so helpButton_Click uses helpDelegate whenever it is set, and
         // Util.FromFile receives null.
         this.staticVariables = staticVariables;
         this.helpDelegate = helpDelegate;
      }

      public void Init()
      {
         // The parameterless form prepares the still-image layout.
         Init(false);
      }

      public void Init(bool animation)
      {
         updating = true;

         try
         {
            // Called on every Init, not only when the language changes, so the picker always uses
            // the current StaticVariables.
            colorAndPicker.Init(staticVariables);

            this.animation = animation;

            // Captions and combo lists are rebuilt only when the program language has changed
            // since the last call. Each combo's selected index is kept across the rebuild, falling
            // back to 0 when nothing was selected.
            if (language != staticVariables.language)
            {
               language = staticVariables.language;

               #region My language
               lblWidth.Text = LP.Text(language, LanguageItem.id_width);
               lblWidth2.Text = LP.Text(language, LanguageItem.id_width);

               lblHeight.Text = LP.Text(language, LanguageItem.id_height);
               lblHeight2.Text = LP.Text(language, LanguageItem.id_height);

               helpButton.Text = LP.Text(language, LanguageItem.id_help);
               cancelButton.Text = LP.Text(language, LanguageItem.id_cancel);

               groupBoxSizeInPixels.Text = LP.Text(language, LanguageItem.id_sizeInPixels);

               lblNumberOfFrames.Text = LP.Text(language, LanguageItem.id_numberOfFrames);
               lblDuration.Text = LP.Text(language, LanguageItem.id_duration);
               lblSeconds.Text = LP.Text(language, LanguageItem.id_seconds);

               lblMemory.Text = LP.Text(language, LanguageItem.id_memory);

               groupBoxSize.Text = LP.Text(language, LanguageItem.id_size);

               chkTransparent.Text = LP.Text(language, LanguageItem.id_transparent);
               lblColor.Text = LP.Text(language, LanguageItem.id_backgroundColor);

               lblPresetSize.Text = LP.Text(language, LanguageItem.id_presetSize);

               lblResolution.Text = LP.Text(language, LanguageItem.id_resolution);

               radioNewImage.Text = LP.Text(language, LanguageItem.id_newImage);
               radioOpenImage.Text = LP.Text(language, LanguageItem.id_openImage);

               groupBoxImage.Text = LP.Text(language, LanguageItem.id_image);
               btnBrowse.Text = LP.Text(language, LanguageItem.id_browse);

               groupOrientation.Text = LP.Text(language, LanguageItem.id_orientation);
               radioLandscape.Text = LP.Text(language, LanguageItem.id_landscape);
               radioPortrait.Text = LP.Text(language, LanguageItem.id_portrait);

               // Combo Boxes
               int index = Math.Max(0, cmbUnit.SelectedIndex);
               // Clearing and refilling raise SelectedIndexChanged; with updating set,
               // UpdateSizeBoxes returns at once, so the size boxes keep their text.
               cmbUnit.Items.Clear();
               cmbUnit.Items.AddRange(new object[] { LP.Text(language, LanguageItem.id_pixel),
                                                   LP.Text(language, LanguageItem.id_inch),
                                                   LP.Text(language, LanguageItem.id_cm) });
               cmbUnit.SelectedIndex = index;

               index = Math.Max(0, cmbPixelsPerUnit.SelectedIndex);
               // Its SelectedIndexChanged reaches SetResolution, which has no updating guard of
               // its own: it recomputes both resolution fields from the control but leaves the
               // preset and the boxes alone.
               cmbPixelsPerUnit.Items.Clear();
               cmbPixelsPerUnit.Items.AddRange(new object[] { LP.Text(language, LanguageItem.id_pixelsPerInch),
                                                            LP.Text(language, LanguageItem.id_pixelsPerCm) });
               cmbPixelsPerUnit.SelectedIndex = index;

               // Preset size
               index = Math.Max(0, cmbPresetSize.SelectedIndex);
               cmbPresetSize.Items.Clear();
               // The blank first entry stands for a custom size. SetPresetSize and the offsets it
               // uses depend on it being at index 0.
               cmbPresetSize.Items.Add("");

               // Three captions, matched by position to the first three business card entries
               // below.
               string[] cardKinds = new string[] { LP.Text(language, LanguageItem.id_poster),
                                         LP.Text(language, LanguageItem.id_passcard),
                                         LP.Text(language, LanguageItem.id_additional) };

               for (int i = 0; i < presetWidth.Length; i++)
               {
                  // Item text such as "640 × 480 px"; this text holds no "mm", and SetPresetSize
                  // reads only the numeric arrays for this group.
                  cmbPresetSize.Items.Add(presetWidth[i].ToString() + " × " + presetHeight[i].ToString() + " px");
               }

               for (int i = 0; i < aNames.Length; i++)
               {
                  cmbPresetSize.Items.Add(aNames[i]);
               }

               for (int i = 0; i < businessCardNames.Length; i++)
               {
                  // Only the first three business cards get a kind suffix. The suffix follows the
                  // position in cardKinds, and the "mm" test later reads the whole item text.
                  cmbPresetSize.Items.Add(LP.Text(language, LanguageItem.id_businessCard) + " " + businessCardNames[i] + (i < cardKinds.Length ? " (" + cardKinds[i] + ")" : ""));
               }

               for (int i = 0; i < postcardNames.Length; i++)
               {
                  cmbPresetSize.Items.Add(LP.Text(language, LanguageItem.id_postcard) + " " + postcardNames[i]);
               }

               // Restoring the index raises SelectedIndexChanged, but SetPresetSize returns while
               // updating is set, so the stored size is not recomputed.
               cmbPresetSize.SelectedIndex = index;
               #endregion

            }

            // In animation mode the size group is shown only for a new image and the image group
            // only for an open image, matching the radio button handlers below.
            if (animation)
            {
               groupBoxSizeInPixels.Visible = false;
               groupFrames.Visible = true;
               // The two radios are exclusive, so exactly one of the size and image groups shows.
               groupBoxSize.Visible = radioNewImage.Checked;
               groupBoxImage.Visible = radioOpenImage.Checked;

               Text = LP.Name(language, EffectType.ANIMATION_GENERATOR);
               Utility.GetIcon(staticVariables, this, EffectType.ANIMATION_GENERATOR);
            }
            else
            {
               // Still-image mode hides the frame and image groups whatever the radio state, since
               // the radios live in the hidden groupFrames.
               groupBoxSizeInPixels.Visible = groupBoxSize.Visible = true;
               groupFrames.Visible = groupBoxImage.Visible = false;
               Text = LP.Name(language, EffectType.NEW_IMAGE);
               Utility.GetIcon(staticVariables, this, EffectType.NEW_IMAGE);
            }
         }
         catch { }
         updating = false;
      }

      public int ImageWidth
      {
         get { return imageWidth; }
      }

      public int ImageHeight
      {
         get { return imageHeight; }
      }

      public Color ImageColor
      {
         get
         {
            if (chkTransparent.Checked)
            {
               // Transparency is kept as the chosen RGB with alpha 0, so the colour is still
               // available.
               return Color.FromArgb(0, colorAndPicker.Color.R, colorAndPicker.Color.G, colorAndPicker.Color.B);
            }
            else
            {
               return colorAndPicker.Color;
            }
         }
      }

      /// <summary>
      /// Always pixels per inch, whichever unit cmbPixelsPerUnit shows; a centimetre entry is
      /// converted by SetResolution.
      /// </summary>
      public float ImageResolution
      {
         get { return pixelPerInch; }
      }

      public int FrameCount
      {
         // Adds one because item i of cmbFrameCount holds the number i + 1.
         get { return cmbFrameCount.SelectedIndex + 1; }
      }

      public int Duration
      {
         // The duration array is index-aligned with the items listDuration was filled with.
         get { return duration[listDuration.SelectedIndex]; }
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewImageForm));
         this.lblWidth = new System.Windows.Forms.Label();
         this.lblHeight = new System.Windows.Forms.Label();
         this.groupBoxSizeInPixels = new System.Windows.Forms.GroupBox();
         this.label3 = new System.Windows.Forms.Label();
         this.lblMemory = new System.Windows.Forms.Label();
         this.label5 = new System.Windows.Forms.Label();
         this.label4 = new System.Windows.Forms.Label();
         this.groupBoxSize = new System.Windows.Forms.GroupBox();
         this.groupBox2 = new System.Windows.Forms.GroupBox();
         this.colorAndPicker = new RenleZa.Controls.ColorAndPicker();
         this.chkTransparent = new System.Windows.Forms.CheckBox();
         this.floatControlResolution = new RenleZa.Controls.FloatControl();
         this.lblHeight2 = new System.Windows.Forms.Label();
         this.lblColor = new System.Windows.Forms.Label();
         this.cmbPixelsPerUnit = new System.Windows.Forms.ComboBox();
         this.lblResolution = new System.Windows.Forms.Label();
         this.heightBox = new System.Windows.Forms.TextBox();
         this.pictureBox10 = new System.Windows.Forms.PictureBox();
         this.cmbUnit = new System.Windows.Forms.ComboBox();
         this.lblWidth2 = new System.Windows.Forms.Label();
         this.widthBox = new System.Windows.Forms.TextBox();
         this.groupOrientation = new System.Windows.Forms.GroupBox();
         this.picLandscape = new System.Windows.Forms.PictureBox();
         this.picPortrait = new System.Windows.Forms.PictureBox();
         this.radioPortrait = new System.Windows.Forms.RadioButton();
         this.radioLandscape = new System.Windows.Forms.RadioButton();
         this.panel1 = new System.Windows.Forms.Panel();
         this.picNewImage = new RenleZa.PreviewPicture();
         this.lblPresetSize = new System.Windows.Forms.Label();
         this.cmbPresetSize = new System.Windows.Forms.ComboBox();
         this.groupFrames = new System.Windows.Forms.GroupBox();
         this.radioOpenImage = new System.Windows.Forms.RadioButton();
         this.radioNewImage = new System.Windows.Forms.RadioButton();
         this.listDuration = new System.Windows.Forms.ComboBox();
         this.lblSeconds = new System.Windows.Forms.Label();
         this.lblDuration = new System.Windows.Forms.Label();
         this.lblNumberOfFrames = new System.Windows.Forms.Label();
         this.cmbFrameCount = new System.Windows.Forms.ComboBox();
         this.groupBoxImage = new System.Windows.Forms.GroupBox();
         this.panel2 = new System.Windows.Forms.Panel();
         this.picImage = new RenleZa.PreviewPicture();
         this.btnBrowse = new System.Windows.Forms.Button();
         this.txtImage = new System.Windows.Forms.TextBox();
         this.helpButton = new System.Windows.Forms.Button();
         this.cancelButton = new System.Windows.Forms.Button();
         this.okButton = new System.Windows.Forms.Button();
         this.groupBoxSizeInPixels.SuspendLayout();
         this.groupBoxSize.SuspendLayout();
         this.groupBox2.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox10)).BeginInit();
         this.groupOrientation.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.picLandscape)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.picPortrait)).BeginInit();
         this.panel1.SuspendLayout();
         this.groupFrames.SuspendLayout();
         this.groupBoxImage.SuspendLayout();
         this.panel2.SuspendLayout();
         this.SuspendLayout();
         // 
         // lblWidth
         // 
         this.lblWidth.AutoSize = true;
         this.lblWidth.Location = new System.Drawing.Point(14, 28);
         this.lblWidth.Name = "lblWidth";
         this.lblWidth.Size = new System.Drawing.Size(49, 20);
         this.lblWidth.TabIndex = 3;
         this.lblWidth.Text = "Width";
         // 
         // lblHeight
         // 
         this.lblHeight.AutoSize = true;
         this.lblHeight.Location = new System.Drawing.Point(254, 28);
         this.lblHeight.Name = "lblHeight";
         this.lblHeight.Size = new System.Drawing.Size(54, 20);
         this.lblHeight.TabIndex = 5;
         this.lblHeight.Text = "Height";
         // 
         // groupBoxSizeInPixels
         // 
         this.groupBoxSizeInPixels.Controls.Add(this.label3);
         this.groupBoxSizeInPixels.Controls.Add(this.lblMemory);
         this.groupBoxSizeInPixels.Controls.Add(this.lblWidth);
         this.groupBoxSizeInPixels.Controls.Add(this.lblHeight);
         this.groupBoxSizeInPixels.Controls.Add(this.label5);
         this.groupBoxSizeInPixels.Controls.Add(this.label4);
         this.groupBoxSizeInPixels.Location = new System.Drawing.Point(8, 8);
         this.groupBoxSizeInPixels.Name = "groupBoxSizeInPixels";
         this.groupBoxSizeInPixels.Size = new System.Drawing.Size(694, 88);
         this.groupBoxSizeInPixels.TabIndex = 61;
         this.groupBoxSizeInPixels.TabStop = false;
         this.groupBoxSizeInPixels.Text = "Size in pixels / Memory";
         // 
         // label3
         // 
         this.label3.AutoSize = true;
         this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
         this.label3.Location = new System.Drawing.Point(16, 56);
         this.label3.Name = "label3";
         this.label3.Size = new System.Drawing.Size(50, 20);
         this.label3.TabIndex = 65;
         this.label3.Text = "label3";
         // 
         // lblMemory
         // 
         this.lblMemory.AutoSize = true;
         this.lblMemory.Location = new System.Drawing.Point(475, 28);
         this.lblMemory.Name = "lblMemory";
         this.lblMemory.Size = new System.Drawing.Size(64, 20);
         this.lblMemory.TabIndex = 64;
         this.lblMemory.Text = "Memory";
         // 
         // label5
         // 
         this.label5.AutoSize = true;
         this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
         this.label5.Location = new System.Drawing.Point(477, 56);
         this.label5.Name = "label5";
         this.label5.Size = new System.Drawing.Size(50, 20);
         this.label5.TabIndex = 63;
         this.label5.Text = "label5";
         // 
         // label4
         // 
         this.label4.AutoSize = true;
         this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
         this.label4.Location = new System.Drawing.Point(256, 56);
         this.label4.Name = "label4";
         this.label4.Size = new System.Drawing.Size(50, 20);
         this.label4.TabIndex = 62;
         this.label4.Text = "label4";
         // 
         // groupBoxSize
         // 
         this.groupBoxSize.Controls.Add(this.groupBox2);
         this.groupBoxSize.Controls.Add(this.groupOrientation);
         this.groupBoxSize.Controls.Add(this.panel1);
         this.groupBoxSize.Controls.Add(this.lblPresetSize);
         this.groupBoxSize.Controls.Add(this.cmbPresetSize);
         this.groupBoxSize.Location = new System.Drawing.Point(10, 102);
         this.groupBoxSize.Name = "groupBoxSize";
         this.groupBoxSize.Size = new System.Drawing.Size(694, 394);
         this.groupBoxSize.TabIndex = 62;
         this.groupBoxSize.TabStop = false;
         this.groupBoxSize.Text = "Size";
         // 
         // groupBox2
         // 
         this.groupBox2.Controls.Add(this.colorAndPicker);
         this.groupBox2.Controls.Add(this.chkTransparent);
         this.groupBox2.Controls.Add(this.floatControlResolution);
         this.groupBox2.Controls.Add(this.lblHeight2);
         this.groupBox2.Controls.Add(this.lblColor);
         this.groupBox2.Controls.Add(this.cmbPixelsPerUnit);
         this.groupBox2.Controls.Add(this.lblResolution);
         this.groupBox2.Controls.Add(this.heightBox);
         this.groupBox2.Controls.Add(this.pictureBox10);
         this.groupBox2.Controls.Add(this.cmbUnit);
         this.groupBox2.Controls.Add(this.lblWidth2);
         this.groupBox2.Controls.Add(this.widthBox);
         this.groupBox2.Location = new System.Drawing.Point(12, 24);
         this.groupBox2.Name = "groupBox2";
         this.groupBox2.Size = new System.Drawing.Size(316, 192);
         this.groupBox2.TabIndex = 80;
         this.groupBox2.TabStop = false;
         // 
         // colorAndPicker
         // 
         this.colorAndPicker.Color = System.Drawing.Color.White;
         this.colorAndPicker.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.colorAndPicker.Location = new System.Drawing.Point(68, 156);
         this.colorAndPicker.Margin = new System.Windows.Forms.Padding(4);
         this.colorAndPicker.Name = "colorAndPicker";
         this.colorAndPicker.Size = new System.Drawing.Size(68, 32);
         this.colorAndPicker.TabIndex = 119;
         this.colorAndPicker.ColorChanged += new System.EventHandler(this.colorAndPicker_ColorChanged);
         // 
         // chkTransparent
         // 
         this.chkTransparent.AutoSize = true;
         this.chkTransparent.Location = new System.Drawing.Point(140, 160);
         this.chkTransparent.Name = "chkTransparent";
         this.chkTransparent.Size = new System.Drawing.Size(108, 24);
         this.chkTransparent.TabIndex = 79;
         this.chkTransparent.Text = "Transparent";
         this.chkTransparent.CheckedChanged += new System.EventHandler(this.chkTransparent_CheckedChanged);
         // 
         // floatControlResolution
         // 
         this.floatControlResolution.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.floatControlResolution.Location = new System.Drawing.Point(12, 116);
         this.floatControlResolution.Margin = new System.Windows.Forms.Padding(4);
         this.floatControlResolution.Name = "floatControlResolution";
         this.floatControlResolution.Size = new System.Drawing.Size(150, 32);
         this.floatControlResolution.TabIndex = 68;
         this.floatControlResolution.Value = 0F;
         this.floatControlResolution.ValueChanged += new System.EventHandler(this.floatControlResolution_ValueChanged);
         // 
         // lblHeight2
         // 
         this.lblHeight2.AutoSize = true;
         this.lblHeight2.Location = new System.Drawing.Point(12, 60);
         this.lblHeight2.Name = "lblHeight2";
         this.lblHeight2.Size = new System.Drawing.Size(54, 20);
         this.lblHeight2.TabIndex = 5;
         this.lblHeight2.Text = "Height";
         // 
         // lblColor
         // 
         this.lblColor.AutoSize = true;
         this.lblColor.Location = new System.Drawing.Point(12, 160);
         this.lblColor.Name = "lblColor";
         this.lblColor.Size = new System.Drawing.Size(45, 20);
         this.lblColor.TabIndex = 68;
         this.lblColor.Text = "Color";
         // 
         // cmbPixelsPerUnit
         // 
         this.cmbPixelsPerUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbPixelsPerUnit.Items.AddRange(new object[] {
            "Pixels per inch",
            "Pixels per centimeter"});
         this.cmbPixelsPerUnit.Location = new System.Drawing.Point(168, 116);
         this.cmbPixelsPerUnit.Name = "cmbPixelsPerUnit";
         this.cmbPixelsPerUnit.Size = new System.Drawing.Size(140, 28);
         this.cmbPixelsPerUnit.TabIndex = 74;
         this.cmbPixelsPerUnit.SelectedIndexChanged += new System.EventHandler(this.cmbPixelsPerUnit_SelectedIndexChanged);
         // 
         // lblResolution
         // 
         this.lblResolution.AutoSize = true;
         this.lblResolution.Location = new System.Drawing.Point(12, 92);
         this.lblResolution.Name = "lblResolution";
         this.lblResolution.Size = new System.Drawing.Size(79, 20);
         this.lblResolution.TabIndex = 73;
         this.lblResolution.Text = "Resolution";
         // 
         // heightBox
         // 
         this.heightBox.Location = new System.Drawing.Point(91, 60);
         this.heightBox.MaxLength = 8;
         this.heightBox.Name = "heightBox";
         this.heightBox.Size = new System.Drawing.Size(66, 27);
         this.heightBox.TabIndex = 6;
         this.heightBox.TextChanged += new System.EventHandler(this.heightBox_TextChanged);
         // 
         // pictureBox10
         // 
         this.pictureBox10.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox10.Image")));
         this.pictureBox10.Location = new System.Drawing.Point(164, 32);
         this.pictureBox10.Name = "pictureBox10";
         this.pictureBox10.Size = new System.Drawing.Size(12, 50);
         this.pictureBox10.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
         this.pictureBox10.TabIndex = 72;
         this.pictureBox10.TabStop = false;
         // 
         // cmbUnit
         // 
         this.cmbUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbUnit.Items.AddRange(new object[] {
            "Pixel",
            "Inch",
            "Centimeter"});
         this.cmbUnit.Location = new System.Drawing.Point(184, 44);
         this.cmbUnit.Name = "cmbUnit";
         this.cmbUnit.Size = new System.Drawing.Size(124, 28);
         this.cmbUnit.TabIndex = 69;
         this.cmbUnit.SelectedIndexChanged += new System.EventHandler(this.cmbUnit_SelectedIndexChanged);
         // 
         // lblWidth2
         // 
         this.lblWidth2.AutoSize = true;
         this.lblWidth2.Location = new System.Drawing.Point(12, 28);
         this.lblWidth2.Name = "lblWidth2";
         this.lblWidth2.Size = new System.Drawing.Size(49, 20);
         this.lblWidth2.TabIndex = 3;
         this.lblWidth2.Text = "Width";
         // 
         // widthBox
         // 
         this.widthBox.Location = new System.Drawing.Point(91, 27);
         this.widthBox.MaxLength = 8;
         this.widthBox.Name = "widthBox";
         this.widthBox.Size = new System.Drawing.Size(66, 27);
         this.widthBox.TabIndex = 4;
         this.widthBox.TextChanged += new System.EventHandler(this.widthBox_TextChanged);
         // 
         // groupOrientation
         // 
         this.groupOrientation.Controls.Add(this.picLandscape);
         this.groupOrientation.Controls.Add(this.picPortrait);
         this.groupOrientation.Controls.Add(this.radioPortrait);
         this.groupOrientation.Controls.Add(this.radioLandscape);
         this.groupOrientation.Location = new System.Drawing.Point(12, 284);
         this.groupOrientation.Name = "groupOrientation";
         this.groupOrientation.Size = new System.Drawing.Size(317, 97);
         this.groupOrientation.TabIndex = 79;
         this.groupOrientation.TabStop = false;
         this.groupOrientation.Text = "Orientation";
         // 
         // picLandscape
         // 
         this.picLandscape.Image = ((System.Drawing.Image)(resources.GetObject("picLandscape.Image")));
         this.picLandscape.Location = new System.Drawing.Point(8, 64);
         this.picLandscape.Name = "picLandscape";
         this.picLandscape.Size = new System.Drawing.Size(24, 24);
         this.picLandscape.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
         this.picLandscape.TabIndex = 81;
         this.picLandscape.TabStop = false;
         this.picLandscape.Click += new System.EventHandler(this.picLandscape_Click);
         // 
         // picPortrait
         // 
         this.picPortrait.Image = ((System.Drawing.Image)(resources.GetObject("picPortrait.Image")));
         this.picPortrait.Location = new System.Drawing.Point(8, 28);
         this.picPortrait.Name = "picPortrait";
         this.picPortrait.Size = new System.Drawing.Size(24, 24);
         this.picPortrait.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
         this.picPortrait.TabIndex = 68;
         this.picPortrait.TabStop = false;
         this.picPortrait.Click += new System.EventHandler(this.picPortrait_Click);
         // 
         // radioPortrait
         // 
         this.radioPortrait.AutoSize = true;
         this.radioPortrait.Location = new System.Drawing.Point(48, 28);
         this.radioPortrait.Name = "radioPortrait";
         this.radioPortrait.Size = new System.Drawing.Size(78, 24);
         this.radioPortrait.TabIndex = 79;
         this.radioPortrait.Text = "Portrait";
         this.radioPortrait.UseVisualStyleBackColor = true;
         this.radioPortrait.CheckedChanged += new System.EventHandler(this.radioPortrait_CheckedChanged);
         // 
         // radioLandscape
         // 
         this.radioLandscape.AutoSize = true;
         this.radioLandscape.Checked = true;
         this.radioLandscape.Location = new System.Drawing.Point(48, 64);
         this.radioLandscape.Name = "radioLandscape";
         this.radioLandscape.Size = new System.Drawing.Size(100, 24);
         this.radioLandscape.TabIndex = 80;
         this.radioLandscape.TabStop = true;
         this.radioLandscape.Text = "Landscape";
         this.radioLandscape.UseVisualStyleBackColor = true;
         this.radioLandscape.CheckedChanged += new System.EventHandler(this.radioLandscape_CheckedChanged);
         // 
         // panel1
         // 
         this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(144)))), ((int)(((byte)(153)))), ((int)(((byte)(174)))));
         this.panel1.Controls.Add(this.picNewImage);
         this.panel1.Location = new System.Drawing.Point(346, 23);
         this.panel1.Name = "panel1";
         this.panel1.Size = new System.Drawing.Size(336, 323);
         this.panel1.TabIndex = 77;
         // 
         // picNewImage
         // 
         this.picNewImage.BackColor = System.Drawing.Color.White;
         this.picNewImage.Image = null;
         this.picNewImage.Location = new System.Drawing.Point(67, 60);
         this.picNewImage.Name = "picNewImage";
         this.picNewImage.Size = new System.Drawing.Size(77, 74);
         this.picNewImage.TabIndex = 2;
         // 
         // lblPresetSize
         // 
         this.lblPresetSize.AutoSize = true;
         this.lblPresetSize.Location = new System.Drawing.Point(12, 224);
         this.lblPresetSize.Name = "lblPresetSize";
         this.lblPresetSize.Size = new System.Drawing.Size(80, 20);
         this.lblPresetSize.TabIndex = 63;
         this.lblPresetSize.Text = "Preset Size";
         // 
         // cmbPresetSize
         // 
         this.cmbPresetSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbPresetSize.DropDownWidth = 540;
         this.cmbPresetSize.Location = new System.Drawing.Point(12, 247);
         this.cmbPresetSize.MaxDropDownItems = 16;
         this.cmbPresetSize.Name = "cmbPresetSize";
         this.cmbPresetSize.Size = new System.Drawing.Size(317, 28);
         this.cmbPresetSize.TabIndex = 76;
         this.cmbPresetSize.SelectedIndexChanged += new System.EventHandler(this.cmbPresetSize_SelectedIndexChanged);
         // 
         // groupFrames
         // 
         this.groupFrames.Controls.Add(this.radioOpenImage);
         this.groupFrames.Controls.Add(this.radioNewImage);
         this.groupFrames.Controls.Add(this.listDuration);
         this.groupFrames.Controls.Add(this.lblSeconds);
         this.groupFrames.Controls.Add(this.lblDuration);
         this.groupFrames.Controls.Add(this.lblNumberOfFrames);
         this.groupFrames.Controls.Add(this.cmbFrameCount);
         this.groupFrames.Location = new System.Drawing.Point(784, 8);
         this.groupFrames.Name = "groupFrames";
         this.groupFrames.Size = new System.Drawing.Size(694, 84);
         this.groupFrames.TabIndex = 66;
         this.groupFrames.TabStop = false;
         // 
         // radioOpenImage
         // 
         this.radioOpenImage.AutoSize = true;
         this.radioOpenImage.Location = new System.Drawing.Point(364, 52);
         this.radioOpenImage.Name = "radioOpenImage";
         this.radioOpenImage.Size = new System.Drawing.Size(112, 24);
         this.radioOpenImage.TabIndex = 77;
         this.radioOpenImage.Text = "Open Image";
         this.radioOpenImage.UseVisualStyleBackColor = true;
         this.radioOpenImage.CheckedChanged += new System.EventHandler(this.radioOpenImage_CheckedChanged);
         // 
         // radioNewImage
         // 
         this.radioNewImage.AutoSize = true;
         this.radioNewImage.Checked = true;
         this.radioNewImage.Location = new System.Drawing.Point(364, 20);
         this.radioNewImage.Name = "radioNewImage";
         this.radioNewImage.Size = new System.Drawing.Size(106, 24);
         this.radioNewImage.TabIndex = 76;
         this.radioNewImage.TabStop = true;
         this.radioNewImage.Text = "New Image";
         this.radioNewImage.UseVisualStyleBackColor = true;
         this.radioNewImage.CheckedChanged += new System.EventHandler(this.radioNewImage_CheckedChanged);
         // 
         // listDuration
         // 
         this.listDuration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.listDuration.Location = new System.Drawing.Point(173, 51);
         this.listDuration.Name = "listDuration";
         this.listDuration.Size = new System.Drawing.Size(67, 28);
         this.listDuration.TabIndex = 75;
         // 
         // lblSeconds
         // 
         this.lblSeconds.AutoSize = true;
         this.lblSeconds.Location = new System.Drawing.Point(248, 56);
         this.lblSeconds.Name = "lblSeconds";
         this.lblSeconds.Size = new System.Drawing.Size(64, 20);
         this.lblSeconds.TabIndex = 74;
         this.lblSeconds.Text = "Seconds";
         // 
         // lblDuration
         // 
         this.lblDuration.AutoSize = true;
         this.lblDuration.Location = new System.Drawing.Point(16, 56);
         this.lblDuration.Name = "lblDuration";
         this.lblDuration.Size = new System.Drawing.Size(67, 20);
         this.lblDuration.TabIndex = 73;
         this.lblDuration.Text = "Duration";
         // 
         // lblNumberOfFrames
         // 
         this.lblNumberOfFrames.AutoSize = true;
         this.lblNumberOfFrames.Location = new System.Drawing.Point(16, 28);
         this.lblNumberOfFrames.Name = "lblNumberOfFrames";
         this.lblNumberOfFrames.Size = new System.Drawing.Size(130, 20);
         this.lblNumberOfFrames.TabIndex = 72;
         this.lblNumberOfFrames.Text = "Number of frames";
         // 
         // cmbFrameCount
         // 
         this.cmbFrameCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbFrameCount.Location = new System.Drawing.Point(173, 18);
         this.cmbFrameCount.Name = "cmbFrameCount";
         this.cmbFrameCount.Size = new System.Drawing.Size(67, 28);
         this.cmbFrameCount.TabIndex = 70;
         // 
         // groupBoxImage
         // 
         this.groupBoxImage.Controls.Add(this.panel2);
         this.groupBoxImage.Controls.Add(this.btnBrowse);
         this.groupBoxImage.Controls.Add(this.txtImage);
         this.groupBoxImage.Location = new System.Drawing.Point(782, 102);
         this.groupBoxImage.Name = "groupBoxImage";
         this.groupBoxImage.Size = new System.Drawing.Size(692, 394);
         this.groupBoxImage.TabIndex = 67;
         this.groupBoxImage.TabStop = false;
         this.groupBoxImage.Text = "Image";
         // 
         // panel2
         // 
         this.panel2.Controls.Add(this.picImage);
         this.panel2.Location = new System.Drawing.Point(192, 72);
         this.panel2.Name = "panel2";
         this.panel2.Size = new System.Drawing.Size(312, 300);
         this.panel2.TabIndex = 92;
         // 
         // picImage
         // 
         this.picImage.Image = null;
         this.picImage.Location = new System.Drawing.Point(96, 83);
         this.picImage.Name = "picImage";
         this.picImage.Size = new System.Drawing.Size(72, 69);
         this.picImage.TabIndex = 1;
         // 
         // btnBrowse
         // 
         this.btnBrowse.ForeColor = System.Drawing.SystemColors.ControlText;
         this.btnBrowse.Location = new System.Drawing.Point(572, 28);
         this.btnBrowse.Name = "btnBrowse";
         this.btnBrowse.Size = new System.Drawing.Size(112, 28);
         this.btnBrowse.TabIndex = 90;
         this.btnBrowse.Text = "Browse...";
         this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
         // 
         // txtImage
         // 
         this.txtImage.Location = new System.Drawing.Point(14, 30);
         this.txtImage.Name = "txtImage";
         this.txtImage.ReadOnly = true;
         this.txtImage.Size = new System.Drawing.Size(552, 27);
         this.txtImage.TabIndex = 91;
         // 
         // helpButton
         // 
         this.helpButton.ForeColor = System.Drawing.SystemColors.ControlText;
         this.helpButton.Location = new System.Drawing.Point(412, 508);
         this.helpButton.Name = "helpButton";
         this.helpButton.Size = new System.Drawing.Size(100, 28);
         this.helpButton.TabIndex = 70;
         this.helpButton.Text = "Help";
         this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
         // 
         // cancelButton
         // 
         this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
         this.cancelButton.Location = new System.Drawing.Point(308, 508);
         this.cancelButton.Name = "cancelButton";
         this.cancelButton.Size = new System.Drawing.Size(100, 28);
         this.cancelButton.TabIndex = 69;
         this.cancelButton.Text = "Cancel";
         // 
         // okButton
         // 
         this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
         this.okButton.Location = new System.Drawing.Point(204, 508);
         this.okButton.Name = "okButton";
         this.okButton.Size = new System.Drawing.Size(100, 28);
         this.okButton.TabIndex = 68;
         this.okButton.Text = "OK";
         // 
         // NewImageForm
         // 
         this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
         this.ClientSize = new System.Drawing.Size(1517, 553);
         this.Controls.Add(this.helpButton);
         this.Controls.Add(this.cancelButton);
         this.Controls.Add(this.okButton);
         this.Controls.Add(this.groupBoxImage);
         this.Controls.Add(this.groupBoxSize);
         this.Controls.Add(this.groupFrames);
         this.Controls.Add(this.groupBoxSizeInPixels);
         this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
         this.MaximizeBox = false;
         this.Name = "NewImageForm";
         this.ShowIcon = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "New Image";
         this.Load += new System.EventHandler(this.NewImageForm_Load);
         this.groupBoxSizeInPixels.ResumeLayout(false);
         this.groupBoxSizeInPixels.PerformLayout();
         this.groupBoxSize.ResumeLayout(false);
         this.groupBoxSize.PerformLayout();
         this.groupBox2.ResumeLayout(false);
         this.groupBox2.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox10)).EndInit();
         this.groupOrientation.ResumeLayout(false);
         this.groupOrientation.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.picLandscape)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.picPortrait)).EndInit();
         this.panel1.ResumeLayout(false);
         this.groupFrames.ResumeLayout(false);
         this.groupFrames.PerformLayout();
         this.groupBoxImage.ResumeLayout(false);
         this.groupBoxImage.PerformLayout();
         this.panel2.ResumeLayout(false);
         this.ResumeLayout(false);

      }
      #endregion

      private void widthBox_TextChanged(object sender, System.EventArgs e)
      {
         // Also returns while UpdateSizeBoxes rewrites the boxes, so rounded inch or centimetre
         // text is never parsed back over the exact pixel size.
         if (updating)
         {
            return;
         }

         try
         {
            // Both boxes are parsed with the invariant culture, so the decimal separator is always
            // '.', matching what UpdateSizeBoxes writes. A half-typed or empty box throws and
            // shows the developer error box.
            float width = float.Parse(widthBox.Text, System.Globalization.NumberFormatInfo.InvariantInfo);
            float height = float.Parse(heightBox.Text, System.Globalization.NumberFormatInfo.InvariantInfo);

            // Converts with the unit currently selected in cmbUnit, then clamps.
            UpdateSize(width, height);

            UpdateMemory();

            // A typed size no longer matches any preset, so the preset selection falls back to the
            // blank entry. SetPresetSize ignores index 0, so this does not loop back into the
            // size.
            cmbPresetSize.SelectedIndex = 0;
         }
         catch(Exception ex)
         {
            MyMsgBox.ErrorBoxDev(this, ex);
         } 
      }

      /// <summary>
      /// Mirrors widthBox_TextChanged; both boxes are re-read so the untouched one is converted
      /// with the same unit as the edited one.
      /// </summary>
      private void heightBox_TextChanged(object sender, System.EventArgs e)
      {
         if (updating)
         {
            return;
         }

         try
         {
            float width = float.Parse(widthBox.Text, System.Globalization.NumberFormatInfo.InvariantInfo);
            float height = float.Parse(heightBox.Text, System.Globalization.NumberFormatInfo.InvariantInfo);

            UpdateSize(width, height);

            UpdateMemory();

            cmbPresetSize.SelectedIndex = 0;
         }
         catch (Exception ex)
         {
            MyMsgBox.ErrorBoxDev(this, ex);
         } 
      }

      private void helpButton_Click(object sender, System.EventArgs e)
      {
         // Without a callback, help goes through the static FormMain.ShowHelp, which needs no
         // FormMain instance.
         if (helpDelegate != null) helpDelegate(EffectType.NEW_IMAGE);
         else FormMain.ShowHelp(EffectType.NEW_IMAGE);
      }

      private void cmbUnit_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         // Only the displayed numbers change; imageWidth and imageHeight stay as they are.
         UpdateSizeBoxes();
      }
      
      private void UpdateSizeBoxes()
      {
         // Returning while updating is already set means this method never clears a flag that the
         // constructor or Init set.
         if (updating)
         {
            return;
         }

         // Writing the text boxes below raises TextChanged. The flag stops those handlers from
         // parsing the rounded values back and overwriting imageWidth and imageHeight.
         updating = true;
          
         try
         {
            // Index -1, before Init has filled the combo, matches no branch and leaves the boxes
            // as they are.
            if (cmbUnit.SelectedIndex == 0)
            {
               widthBox.Text = imageWidth.ToString();
               heightBox.Text = imageHeight.ToString();
            }
            else if (cmbUnit.SelectedIndex == 1)
            {
               // Displayed inch and centimetre values are rounded to two decimals, while the pixel
               // size stays in imageWidth and imageHeight, so switching units repeatedly does not
               // drift.
               widthBox.Text = Math.Round(imageWidth / pixelPerInch, 2).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
               // Example: 1024 pixels at 180 ppi shows as 5.69 inch; at 70.87 pixels per
               // centimetre the same width shows as 14.45 cm.
               heightBox.Text = Math.Round(imageHeight / pixelPerInch, 2).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            else if (cmbUnit.SelectedIndex == 2)
            {
               widthBox.Text = Math.Round(imageWidth / pixelPerCm, 2).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
               heightBox.Text = Math.Round(imageHeight / pixelPerCm, 2).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
         }
         catch (Exception ex)
         {
            MyMsgBox.ErrorBoxDev(this, ex);
         }

         // Cleared after the catch, so an exception while writing does not leave the handlers
         // disabled.
         updating = false;
      }

      private void UpdateSize(float width, float height)
      {
         if (cmbUnit.SelectedIndex == 0)
         {
            // Pixel input is truncated, not rounded, so "99.9" becomes 99.
            imageWidth = (int)width;
            imageHeight = (int)height;
         }
         else if (cmbUnit.SelectedIndex == 1)
         {
            // Example: 5.69 inch at 180 ppi gives 1024.2, truncated to 1024, so re-entering a
            // displayed value lands back on the pixel count.
            imageWidth = (int)(width * pixelPerInch);
            imageHeight = (int)(height * pixelPerInch);
         }
         else if (cmbUnit.SelectedIndex == 2)
         {
            imageWidth = (int)(width * pixelPerCm);
            // With no unit selected (index -1) none of the branches runs and only the clamp below
            // touches the previous size.
            imageHeight = (int)(height * pixelPerCm);
         }

         // Sizes are clamped to 1..10000 pixels, so zero, negative or huge input never reaches the
         // bitmap size. The text box keeps what was typed, though.
         imageWidth = Math.Max(1, Math.Min(10000, imageWidth));
         imageHeight = Math.Max(1, Math.Min(10000, imageHeight));
      }

      private void UpdateMemory()
      {
         try
         {
            // The preview is resized first, so it follows the size in animation mode too, where
            // the labels are hidden.
            UpdatePanelImage();

            // The pixel and memory labels belong to the group that is hidden in animation mode, so
            // they are only updated for still images.
            if (!animation)
            {
               // Estimate at four bytes per pixel. Example: 1024 × 768 × 4 / 1048576 = 3 MB.
               float mb = imageWidth * (float)imageHeight * 4f / (1024f * 1024f);

               // Example: 1600 × 1200 × 4 bytes gives 7.32 after rounding to two decimals.
               mb = (float)Math.Round(mb, 2);

               label3.Text = imageWidth.ToString() + " Pixels";
               label4.Text = imageHeight.ToString() + " Pixels";
               label5.Text = mb.ToString() + " Mb";
            }
         }
         catch (Exception ex)
         {
            MyMsgBox.ErrorBoxDev(this, ex);
         }
      }

      private void cmbPresetSize_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         SetPresetSize();
      }

      private void SetPresetSize()
      {
         // Index 0 is the blank entry, and it is also set whenever the user types a size or
         // changes the resolution, so reaching this point means the user actually chose a preset.
         if (updating || cmbPresetSize.SelectedIndex == 0)
         {
            return;
         }

         try
         {
            // With the current array lengths (10, 9, 8 and 10), combo indices 1–10 are pixel
            // sizes, 11–19 A series, 20–27 business cards and 28–37 postcards; index 30, for
            // example, gives postcard index 2.
            int width = 0;
            int height = 0;

            // Combo layout is one blank entry, then standard pixel sizes, A series, business
            // cards, postcards, so every group offset subtracts the lengths of the groups before
            // it plus one for the blank entry. Reordering or resizing any preset array shifts
            // every later group.
            if(cmbPresetSize.SelectedIndex - presetWidth.Length - aWidth.Length - businessCardWidth.Length - 1 >= 0)
            {
               // Postcard
               int index = cmbPresetSize.SelectedIndex - presetWidth.Length - aWidth.Length - businessCardWidth.Length - 1;

               // The unit is chosen by searching the displayed text for "mm", so a translation of
               // the business card or postcard word that contains "mm" would switch inch entries
               // to the centimetre formula.
               if (cmbPresetSize.SelectedItem.ToString().Contains("mm"))
               {
                  // Example: the A6 postcard 148 × 105 at 180 ppi gives 1048 × 744 pixels after
                  // truncation.
                  width = (int)(postcardWidth[index] * pixelPerCm / 10f);
                  height = (int)(postcardHeight[index] * pixelPerCm / 10f);
               }
               else
               {
                  // Example: 600 at 180 ppi gives 600 * 180 / 100 = 1080 pixels.
                  width = (int)(postcardWidth[index] * pixelPerInch / 100f);
                  height = (int)(postcardHeight[index] * pixelPerInch / 100f);
               }
            }
            else if (cmbPresetSize.SelectedIndex - presetWidth.Length - aWidth.Length - 1 >= 0)
            {
               // Business Card
               int index = cmbPresetSize.SelectedIndex - presetWidth.Length - aWidth.Length - 1;

               if (cmbPresetSize.SelectedItem.ToString().Contains("mm"))
               {
                  // Example: 8500 at 180 ppi gives 8500 * (180 / 2.54) / 1000 = 602 pixels after
                  // truncation.
                  width = (int)(businessCardWidth[index] * pixelPerCm / 1000f);
                  height = (int)(businessCardHeight[index] * pixelPerCm / 1000f);
               }
               else
               {
                  // Example: 35 × 20 tenths of an inch at 180 ppi gives 630 × 360 pixels.
                  width = (int)(businessCardWidth[index] * pixelPerInch / 10f);
                  height = (int)(businessCardHeight[index] * pixelPerInch / 10f);
               }
            }
            else if (cmbPresetSize.SelectedIndex - presetWidth.Length - 1 >= 0)
            {
               // A series
               int index = cmbPresetSize.SelectedIndex - presetWidth.Length - 1;

               // Example: A4 width 210 at 180 ppi gives 210 * 70.87 / 10 = 1488 pixels.
               width = (int)(aWidth[index] * pixelPerCm / 10f);
               height = (int)(aHeight[index] * pixelPerCm / 10f);
            }
            else if (cmbPresetSize.SelectedIndex - 1 >= 0)
            {
               // Standard 
               int index = cmbPresetSize.SelectedIndex - 1;

               // Pixel presets ignore the resolution, so changing it later leaves these sizes as
               // they are.
               width = presetWidth[index];
               height = presetHeight[index];
            }
            else
            {
               return;
            }

            // w is the shorter side and h the longer side, so the preset arrays can be listed in
            // either orientation and the radio buttons alone decide which side becomes the width.
            int w = width > height ? height : width;
            int h = width > height ? width : height;

            // Example: A4 at 180 ppi computes 1488 × 2104; portrait keeps that, landscape makes it
            // 2104 × 1488.
            if (radioPortrait.Checked)
            {
               imageWidth = w;
               imageHeight = h;
            }
            else
            {
               imageWidth = h;
               imageHeight = w;
            }

            // UpdateSizeBoxes sets updating while writing the boxes, so their TextChanged handlers
            // do not reset the preset to the blank entry just chosen.
            UpdateSizeBoxes();

            UpdateMemory();
         }
         catch(Exception ex)
         {
            MyMsgBox.ErrorBoxDev(this, ex);
         }
      }

      private void floatControlResolution_ValueChanged(object sender, System.EventArgs e)
      {
         SetResolution();
      }

      private void cmbPixelsPerUnit_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         SetResolution();
      }

      private void SetResolution()
      {
         // Index 0 means the control holds pixels per inch. Otherwise it holds pixels per
         // centimetre, and the other unit is derived through 2.54, so both fields always describe
         // the same resolution.
         if (cmbPixelsPerUnit.SelectedIndex == 0)
         {
            // Example: entering 72 with pixels per centimetre selected gives 182.88 ppi through
            // the else branch.
            pixelPerInch = floatControlResolution.Value;
            pixelPerCm = pixelPerInch / 2.54f;
         }
         else
         {
            pixelPerCm = floatControlResolution.Value;
            pixelPerInch = pixelPerCm * 2.54f;
         }

         // While Init or the constructor runs, the preset selection is left alone so a restored
         // preset is not reset to blank by the resolution change.
         if (!updating)
         {
            // The pixel size is kept while the physical size it stands for changes, so the preset
            // no longer describes it and the selection falls back to the blank entry.
            cmbPresetSize.SelectedIndex = 0;
         }

         // Example: 1024 pixels reads 5.69 inch at 180 ppi and 3.41 at 300 ppi; only the displayed
         // numbers change.
         UpdateSizeBoxes();
      }

      private void colorAndPicker_ColorChanged(object sender, System.EventArgs e)
      {
         // The preview's back colour follows the picker; ImageColor reads the picker itself when
         // asked, not this copy.
         picNewImage.BackColor = colorAndPicker.Color;
         picNewImage.Invalidate();
      }

      private void chkTransparent_CheckedChanged(object sender, System.EventArgs e)
      {
         // Only a repaint is needed, because ImageColor checks the box each time it is read.
         picNewImage.Invalidate();
      }

      private void UpdatePanelImage()
      {
         try
         {
            int width = imageWidth;
            int height = imageHeight;

            // Preview is scaled to fit the panel along its longer side, keeping the aspect ratio
            // with integer math. Example: 1024 × 768 in a 336-wide panel gives 336 × 252. Sizes
            // that already fit are shown at actual pixel size.
            if (width > height)
            {
               if (width > panel1.ClientRectangle.Width)
               {
                  width = panel1.ClientRectangle.Width;
                  // Integer math truncates, so the scaled side can be a pixel short of the exact
                  // ratio.
                  height = width * imageHeight / imageWidth;
               }
            }
            else
            {
               // Example: 768 × 1024 in a 323-high panel scales to 242 × 323.
               if (height > panel1.ClientRectangle.Height)
               {
                  height = panel1.ClientRectangle.Height;
                  width = height * imageWidth / imageHeight;
               }
            }

            picNewImage.Width = width;
            picNewImage.Height = height;
            // Centres the preview; for 336 × 252 in a 336 × 323 panel the location is (0, 35).
            picNewImage.Location = new Point((panel1.ClientRectangle.Width - width) / 2,
                                                (panel1.ClientRectangle.Height - height) / 2);
         }
         catch (Exception ex)
         {
            MyMsgBox.ErrorBoxDev(this, ex);
         }
      }

      private void panelImage_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
      {
         if (chkTransparent.Checked)
         {
            layerBackGround.Draw(e.Graphics, picNewImage.ClientRectangle, null, 0f);
         }
         else
         {
            e.Graphics.Clear(colorAndPicker.Color);
         }
      }

      private void radioNewImage_CheckedChanged(object sender, System.EventArgs e)
      {
         // These radios sit in groupFrames, which only animation mode shows, so the toggles happen
         // only there.
         groupBoxSize.Visible = radioNewImage.Checked;
      }

      private void radioOpenImage_CheckedChanged(object sender, System.EventArgs e)
      {
         groupBoxImage.Visible = radioOpenImage.Checked;
      }

      private void btnBrowse_Click(object sender, System.EventArgs e)
      {
         try
         {
            // The current path seeds the file dialog; an empty return value is treated as cancel
            // and changes nothing.
            string fileName = Utility.OpenFile(txtImage.Text.Length > 0 ? txtImage.Text : "");

            if (fileName != "")
            {
               // Repaints the dialog after the file dialog closes, before the wait cursor is shown
               // during loading.
               Refresh();
               Cursor = Cursors.WaitCursor;

               txtImage.Text = fileName;

               // The previous bitmap is disposed only after the new one is loaded and the preview
               // is reassigned, so picImage never shows an already disposed image.
               Bitmap old = bm;

               bm = Util.FromFile(formMain, fileName);

               // A failed load (null) clears the preview, while txtImage keeps the chosen file
               // name.
               if (bm != null)
               {
                  Utility.FitPicture(panel2, picImage, bm);
               }
               else
               {
                  picImage.Image = null;
               }

               Utility.DisposeImage(ref old);
            }
         }
         catch (Exception ex)
         {
            MyMsgBox.ErrorBoxDev(this, ex);
         }

         // Runs after the catch as well, so a failed load still restores the normal cursor.
         Cursor = Cursors.Default;
      }

      private void picLandscape_Click(object sender, System.EventArgs e)
      {
         // Checking the radio raises its CheckedChanged, which does the actual work.
         radioLandscape.Checked = true;
      }

      private void picPortrait_Click(object sender, System.EventArgs e)
      {
         radioPortrait.Checked = true;
      }

      private void radioLandscape_CheckedChanged(object sender, System.EventArgs e)
      {
         // Checking one radio unchecks the other, so both handlers fire and PortraitLandscape runs
         // twice; the second run finds the shape already matching, or recomputes the same preset.
         PortraitLandscape();
      }

      private void radioPortrait_CheckedChanged(object sender, System.EventArgs e)
      {
         PortraitLandscape();
      }

      private void PortraitLandscape()
      {
         // Skipped while the constructor or Init runs, so restoring controls never swaps the size.
         if (updating)
         {
            return;
         }

         // Without a preset, orientation just swaps width and height, and only when the current
         // shape disagrees with the chosen radio button. With a preset, the preset is recomputed
         // so its shorter side follows the orientation.
         if (cmbPresetSize.SelectedIndex <= 0)
         {
            try
            {
               int width = imageWidth;
               int height = imageHeight;

               // Square images satisfy both conditions, so they are never swapped.
               if (radioLandscape.Checked && (width >= height) ||
                  radioPortrait.Checked && (height >= width))
               {
                  return;
               }

               // Example: 1024 × 768 with portrait chosen becomes 768 × 1024.
               imageWidth = height;
               imageHeight = width;

               UpdateSizeBoxes();

               UpdateMemory();
            }
            catch (Exception ex)
            {
               MyMsgBox.ErrorBoxDev(this, ex);
            }
         }
         else
         {
            // Recomputes the preset from its arrays with the current resolution rather than
            // swapping the current fields.
            SetPresetSize();
         }
      }

      private void NewImageForm_Load(object sender, System.EventArgs e)
      {
         try
         {
            // Runs at load, after both constructors, so the second constructor's StaticVariables
            // supplies the colour.
            panel1.BackColor = staticVariables.bgColor;
         }
         catch (Exception ex)
         {
            MyMsgBox.ErrorBoxDev(this, ex);
         }
      }
   }
}
