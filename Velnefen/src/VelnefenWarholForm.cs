/*
 * Runs a dialog that either applies a grid-style pop art effect (BasicWarhol) to one image or,
 * when built with multiply set, only tiles images into a grid. Edits to sliders, checkboxes,
 * colour swatches and collage controls go through event handlers that write into the shared bw
 * object and then call Apply. Apply renders a collage through ApplyCollage, a plain multiplied
 * grid, a vectorized result or the effect itself, and passes the bitmap to previewControl. The
 * updating flag is the shared guard: code that sets controls itself raises it so that the handlers
 * it triggers return early. The caller must set Image and call the public Init before the form is
 * shown, because Shown runs the first Apply against orgImg and bw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using RenleZa;
using PopArtLibrary;
using CollageMaker;

namespace Velnefen {
    public partial class VelnefenWarholForm : Form {

        /// <summary>
        /// True puts the form in image-multiplying mode. Only the Images tab is shown there, and
        /// the colour and control refresh methods return at once.
        /// </summary>
        private bool multiply = false;        
        /// <summary>
        /// Main window that supplies extra images through Open and GetBasicWarhol. When it is null
        /// the form runs as a batch editor (see IsBatch).
        /// </summary>
        private FormMain formMain = null;        
        private StaticVariables staticVariables = null;        
        private HelpDelegate helpDelegate = null;                    
        /// <summary>
        /// Set together by the public Init. listImageNames is filled from names, and its selected
        /// index is passed with images to the image order calls, so both arrays are indexed alike.
        /// </summary>
        private Bitmap[] images = null;
        private BasicWarhol[] basicWarhol = null;
        private string[] names = null;
        /// <summary>
        /// Position of the edited image within images. InitImageOrder resets the grid from it, and
        /// btnOpenImage_Click adds one to it when a new image arrives.
        /// </summary>
        private int orgImageIndex = 0;           
        /// <summary>
        /// Re-entrancy guard: while it is true, the handlers and Apply return without rendering.
        /// Most callers save the old value, set it to true and restore it afterwards, so a nested
        /// update leaves the outer state as it was.
        /// </summary>
        private bool updating = false;
        /// <summary>
        /// orgImg is the unmodified input and dstImg the last rendered result. The Image setter
        /// fills both with separate clones of the assigned bitmap.
        /// </summary>
        private Bitmap orgImg = null;
        private Bitmap dstImg = null;        
        /// <summary>
        /// bw holds the effect settings being edited. customWarhol is a second instance, built for
        /// the same filter in Init, that the single-colour editor opened from a swatch works on.
        /// </summary>
        private BasicWarhol bw;
        private BasicWarhol customWarhol;
        private WarholForm warholForm = null;
        public bool freeze = false;
        /// <summary>
        /// Sample images read from MySettings in the constructor. UpdateWarholColors recolours them
        /// into the swatch thumbnails for each filter.
        /// </summary>
        private Bitmap b_che;
        private Bitmap b_marilyn;
        private Bitmap b_selfportrait;
        private Bitmap b_coca;
        private Bitmap b_coupe;
        private Bitmap b_selfportret;
        private Bitmap b_mao;
        private Bitmap b_dollarsign;        
        public bool isCollage = false;        
        /// <summary>
        /// Set once the effect photos have been copied into collageControl, so that switching to
        /// collage mode again does not copy them a second time.
        /// </summary>
        public bool collageControlCopyMade = false;
        private CollageControl collageControl;
        private int language = -1;
        /// <summary>
        /// Swatch thumbnails cached per filter and colour set. UpdateWarholColors fills the row of
        /// the current filter, and UpdateWarholControls puts that row into the picture boxes.
        /// </summary>
        private Bitmap[,] bm_colors = new Bitmap[BasicWarhol.FILTER_COUNT, BasicWarhol.COLOR_COUNT];
        private Vectorize vectorize = new Vectorize(EffectType.VECTORIZE);
        private string path = string.Empty;
        /// <summary>
        /// When false, the next collage render reuses the existing effect photos and only processes
        /// empty slots. Apply sets it back to true after each collage render, so a handler that
        /// clears it affects one render only.
        /// </summary>
        public bool updateCollageImages = true;

        public VelnefenWarholForm(
            FormMain formMain,            
            StaticVariables staticVariables,
            HelpDelegate helpDelegate,
            bool multiply
        ) {
            // Must run first: every later statement reads or changes controls that the designer
            // code creates.
            this.InitializeComponent();

            new SortTabIndex().Sort(this);
            
            this.formMain = formMain;            
            this.staticVariables = staticVariables;
            this.helpDelegate = helpDelegate;
            this.multiply = multiply;

            // A failure while the layout is set up is reported in the developer error box instead
            // of aborting construction, so the form still opens.
            try {
                previewControl.SizeMode = PictureBoxSizeMode.StretchImage;
                previewControl.EventsOnly = true;
                // Start values for the two modes. The multiply branch below then hides more
                // controls, and the effect branch shows them again.
                this.chkMultiply.Visible = !multiply;
                this.chkTransparent.Visible = multiply;

                // Multiply mode shows only the Images tab, with no toolbar and no refresh or
                // export buttons. Its history is initialised with both flags false.
                if (multiply) {
                    this.toolStripEffects.Visible = this.isCollage = false;
                    this.chkMultiply.Visible = this.chkVectorize.Visible = false;
                    this.chkTransparent.Visible = true;

                    previewControl.InitHistory(false, false);

                    this.tabControlWarhol.TabPages.Clear();
                    this.tabControlWarhol.TabPages.Add(tabPageImages);
                    
                    btnRefresh.Visible = false;
                    this.btnExportAsSVG.Visible = this.btnOKExportAsLayers.Visible = false;
                    // Places OK and Cancel 8 pixels apart around the middle of panel2. For
                    // example, with panel2 at 736 and OK at 100 wide, OK starts at 264 and Cancel
                    // at 372.
                    btnOK.Left = panel2.Width / 2 - btnOK.Width - 4;
                    btnCancel.Left = panel2.Width / 2 + 4;
                }
                else {
                    this.chkMultiply.Visible = this.chkVectorize.Visible = true;
                    this.chkTransparent.Visible = false;
                    
                    // In batch mode there is no source window, so only the General tab is kept,
                    // combining and vectorizing are hidden, and both layer and SVG export are
                    // disabled.
                    if (IsBatch) {
                        previewControl.InitHistory(false, false);

                        this.tabControlWarhol.TabPages.Clear();
                        this.tabControlWarhol.TabPages.Add(tabPageGeneral);

                        this.chkCombine.Visible = this.chkVectorize.Visible = this.btnResetCombine.Visible = false;
                        this.btnOKExportAsLayers.Enabled = this.btnExportAsSVG.Enabled = false;
                    }
                    else {
                        previewControl.InitHistory(true, true);
                    }

                    this.tabControlWarhol.SelectedIndex = 0;

                    // Init takes minimum, maximum and start value: contrast runs 0 to 16 starting
                    // at 8, and threshold runs 0 to 255 starting at 128.
                    trackContrast.Init(0, 16, 8);
                    trackContrast.IsThreshold = true;
                    trackThreshold.Init(0, 255, 128);
                    trackThreshold.IsThreshold = true;

                    // Loaded once per form and never reloaded. UpdateWarholColors recolours these
                    // bitmaps for the swatch row of the current filter.
                    b_che = MySettings.Che;
                    b_marilyn = MySettings.Marilyn;
                    b_coupe = MySettings.Coupe;
                    b_selfportret = MySettings.Selfportret;
                    b_coca = MySettings.Coca;
                    b_selfportrait = MySettings.Selfportrait;
                    b_mao = MySettings.Mao;
                    b_dollarsign = MySettings.Dollarsign;
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Fills the collage tab from collageControl: the aspect ratio list, the photo count slider
        /// and the template list. updating is held for the whole fill, so the SelectedIndexChanged
        /// handlers raised here return early and do not reset or render the collage.
        /// </summary>
        public void InitCollage() {
            bool b = updating;
            try {
                this.updating = true;

                this.listAspectRatioCollage.Items.Clear();
                this.listAspectRatioCollage.Items.Add("1 : 1");
                this.listAspectRatioCollage.Items.Add("4 : 3");
                this.listAspectRatioCollage.Items.Add("3 : 4");
                this.listAspectRatioCollage.Items.Add("3 : 2");
                this.listAspectRatioCollage.Items.Add("2 : 3");
                this.listAspectRatioCollage.Items.Add("16 : 9");
                this.listAspectRatioCollage.Items.Add("9 : 16");
                this.listAspectRatioCollage.Items.Add("1.41 : 1 - ISO A");
                this.listAspectRatioCollage.Items.Add("1 : 1.41 - ISO A");
                // The position of each entry in the list above is the AspectRatio value stored in
                // collageControl, so the order of the Add calls must not change.
                this.listAspectRatioCollage.SelectedIndex = this.collageControl.AspectRatio;

                this.trackPhotoCountCollage.Init(
                    Collage.MIN_PHOTOS, 
                    Collage.MAX_PHOTOS, 
                    this.collageControl.PhotoCount
                );
                
                // Runs while updating is still true, so selecting the stored template here does
                // not fire a reset or a render.
                UpdateTemplates(this.collageControl.TemplateIndex);
            }
            catch(Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }

            this.updating = b;
        }

        /// <summary>
        /// Rebuilds the owner-drawn template list. Each item is only its template number, and
        /// DrawTemplate paints the layout. The SelectedIndex assignment raises
        /// listTemplate_SelectedIndexChanged, which resets the collage and renders unless updating
        /// is set, so callers outside InitCollage get a fresh render from here.
        /// </summary>
        private void UpdateTemplates(int index) {
            try {
                this.listTemplate.Items.Clear();
                for(int i = 0; i < this.collageControl.collage.TemplateCount; i++) {
                    this.listTemplate.Items.Add(i);
                }
                this.listTemplate.SelectedIndex = index;
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Paints one template entry: a dark background over the full item, a white card inset
        /// within it, and the template's photo rectangles on the card. The rectangles of the
        /// current collageControl template use the highlight brush.
        /// </summary>
        private void DrawTemplate(Graphics g, int index, Rectangle bounds) {
            try {
                // The owner-draw event can pass index -1, for example when the list is empty, and
                // nothing is drawn then.
                if(index < 0) return;
                // Insets the card 8 pixels left and right and 4 pixels top and bottom. A 360 by
                // 170 item gives a card of 344 by 162 at offset (8, 4).
                Rectangle rt = new Rectangle(
                    bounds.X + 8,
                    bounds.Y + 4,
                    bounds.Width - 16,
                    bounds.Height - 8
                );
                g.FillRectangle(SystemBrushes.ControlDark, bounds);
                g.FillRectangle(Brushes.White, rt);
                CollageMaker.CollageTemplate t = this.collageControl.collage.GetTemplate(index);
                if (t != null) {
                    for (int i = 0; i < t.count; i++) {
                        // getRectangle works in card-local coordinates with a gap of 8, so the
                        // card's offset is added before filling.
                        RectangleF rtf = t.getRectangle(i, rt.Width, rt.Height, 8);
                        rtf.X += rt.X;
                        rtf.Y += rt.Y;
                        g.FillRectangle(
                            index == this.collageControl.TemplateIndex ? SystemBrushes.Highlight : this.collageControl.rectBrush, 
                            rtf
                        );
                    }
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Makes the clicked template the active one and starts the collage over with it. The
        /// photos keep their effects because updateCollageImages is cleared before Apply.
        /// </summary>
        private void listTemplate_SelectedIndexChanged(object sender, EventArgs e) {
            if (this.updating) return;
            
            this.collageControl.TemplateIndex = this.listTemplate.SelectedIndex;
            this.collageControl.ResetCollage();

            // Redraws every item so that the highlight moves from the old template to the new one.
            this.listTemplate.Invalidate();

            this.updateCollageImages = false;
            Apply();
        }

        private void listTemplate_DrawItem(object sender, DrawItemEventArgs e) {
            DrawTemplate(e.Graphics, e.Index, e.Bounds);
        }

        /// <summary>
        /// Switching the aspect ratio resets the collage layout but keeps the processed photos, so
        /// the next render only lays them out again.
        /// </summary>
        private void listAspectRatioCollage_SelectedIndexChanged(object sender, EventArgs e) {
            if (this.updating) return;

            this.collageControl.AspectRatio = this.listAspectRatioCollage.SelectedIndex;
            this.collageControl.ResetCollage();

            this.updateCollageImages = false;
            Apply();
        }

        /// <summary>
        /// A new photo count changes which templates exist, so the list is rebuilt and template 0
        /// is selected. That selection raises listTemplate_SelectedIndexChanged, which renders the
        /// collage.
        /// </summary>
        private void trackPhotoCountCollage_SliderMouseUp(object sender, EventArgs e) {
            if (this.updating) return;

            this.collageControl.PhotoCount = this.trackPhotoCountCollage.Value;
            
            UpdateTemplates(0);
        }

        private void btnRandomCollage_Click(object sender, EventArgs e) {
            // Next(n) returns 0 to n-1, so adding MIN_PHOTOS gives a count from MIN_PHOTOS to
            // MAX_PHOTOS inclusive. With limits 2 and 6, Next(5) gives 0 to 4 and t becomes 2 to
            // 6.
            int t = Collage.MIN_PHOTOS + this.bw.rand.Next(1 + Collage.MAX_PHOTOS - Collage.MIN_PHOTOS);
            this.collageControl.PhotoCount = this.trackPhotoCountCollage.Value = t;

            // Clears collageControl's current source and selection indexes before the new layout
            // is chosen.
            this.collageControl.srcIndex = -1;
            this.collageControl.curIndex = 0;

            // Picks a random template among those available for t. UpdateTemplates selects it,
            // which triggers the reset and the render.
            UpdateTemplates(this.bw.rand.Next(this.collageControl.collage.GetTemplateCount(t)));
        }

        /// <summary>
        /// Copies the collage controls into bw's collage fields. ApplyCollage reads them from
        /// there, and btnOK_Click calls this before saving, so the saved filter carries the collage
        /// layout.
        /// </summary>
        private void SetCollageParameters() {
            this.bw.isCollage = this.isCollage;
            this.bw.collageBorder = this.trackSpacing.Value;
            this.bw.collageBorderColor = this.colorAndPickerBackground.Color;
            this.bw.collageTransparent = this.chkTransparent.Checked;
            this.bw.collageTemplate = this.listTemplate.SelectedIndex;
            this.bw.collageAspectRatio = this.listAspectRatioCollage.SelectedIndex;
            this.bw.collagePhotoCount = this.trackPhotoCountCollage.Value;
        }

        /// <summary>
        /// Renders a collage. It first pushes bw's collage settings into cc. It then runs the
        /// effect on each slot, or only on slots without an effect photo when applyWarhol is false,
        /// and draws all slots into a new bitmap. Its size comes from the largest source side and
        /// the aspect ratio. On any exception it returns null.
        /// </summary>
        public static Bitmap ApplyCollage(
            CollageControl cc,
            BasicWarhol bw,
            bool applyWarhol,
            bool isBatchForm
        ) {
            try {
                // cc takes its layout from bw and not from the controls, so a batch caller that
                // only has a configured BasicWarhol gets the same result as the dialog.
                cc.Border = bw.collageBorder;
                cc.BorderColor = bw.collageBorderColor;
                cc.Transparent = bw.collageTransparent;
                cc.AspectRatio = bw.collageAspectRatio;
                cc.PhotoCount = bw.collagePhotoCount;
                cc.TemplateIndex = bw.collageTemplate;
                int cnt = 0;
                int photoCount = cc.PhotoCount;
                int index = -1;
                List<int> list = new List<int>();
                // Collects the slots that have their own source image. Slots without one borrow
                // from this list further down.
                for (int i = 0; i < Collage.MAX_PHOTOS; i++) {
                    if (cc.GetWarholSource(i) != null) {
                        list.Add(i);
                    }
                }
                // When no slot has a source, no effect runs, index stays -1, and the output is an
                // empty canvas 2000 pixels wide.
                if (list.Count > 0) {
                    int k = 0;
                    int prev = -1;
                    for (int i = 0; i < photoCount; i++) {
                        // With applyWarhol false, slots that already hold an effect photo are
                        // skipped. This is how layout-only changes avoid running the effect again.
                        if (applyWarhol || cc.effectPhoto[i] == null) {
                            Bitmap bm = cc.GetWarholSource(i);
                            if (bm == null) {
                                // An empty slot borrows the next source round-robin, skipping one
                                // step when that source was used by the slot just before. With
                                // sources in slots 0 and 2 and a count of 4: slot 1 would take 0,
                                // which equals prev, so it takes 2; slot 3 takes 0.
                                int j = list[k];
                                if (j == prev) {
                                    ++k;
                                    if (k >= list.Count) k = 0;
                                    j = list[k];
                                }
                                ++k;
                                if (k >= list.Count) k = 0;
                                bm = cc.GetWarholSource(j);
                                prev = j;
                            }
                            else {
                                // A slot with its own image also becomes prev, so the slot after
                                // it does not borrow that same image.
                                prev = i;
                            }
                            // index ends as the longest side, in width or height, of any processed
                            // source. It sets the canvas width further down.
                            if (bm.Width > index) index = bm.Width;
                            if (bm.Height > index) index = bm.Height;
                            bw.disposeImages = true;
                            // cnt counts every slot, skipped ones included, so each slot's
                            // position is passed to bw.Apply whether or not earlier slots were
                            // processed.
                            Bitmap bm2 = bw.Apply(bm, null, null, cnt);
                            cc.AddEffectBitmap(bm2, i, true);
                        }
                        ++cnt;
                    }
                }
                // The canvas is twice the longest source side, capped at 2000 except for batch
                // runs. A longest side of 800 gives 1600, and 1500 gives 3000, which becomes 2000
                // in the dialog.
                int maxSize = 2000;
                int bmWidth = index == -1 ? maxSize : 2 * index;
                if (bmWidth > maxSize && !isBatchForm) bmWidth = maxSize;

                Size sz = cc.GetAspectRatio();
                // The height follows the aspect ratio with integer division. At a ratio of 4 by 3
                // and a width of 1600, the height is 3 * 1600 / 4 = 1200.
                int bmHeight = sz.Height * bmWidth / sz.Width;
                
                // The new bitmap is created at 180 by 180 resolution.
                Bitmap bm3 = MyImage.NewImage(bmWidth, bmHeight, 180f, 180f);
                cc.DrawBitmap(bm3);
                return bm3;
            }
            catch {
            }
            // Reached only after an exception. Apply then keeps its previous dstImg because it
            // only assigns a non-null result.
            return null;
        }

        #region properties

        /// <summary>
        /// Batch mode is identified only by the absence of the main window, as the constructor and
        /// the batch path receive no FormMain.
        /// </summary>
        private bool IsBatch {
            get { return this.formMain == null; }
        }
        #endregion properties

        #region methods

        /// <summary>
        /// Entry point the caller uses to supply images and settings. It stores the arrays and path
        /// and copies effect photos into the collage for interactive collage use. It refills the
        /// collage tab and then runs the private Init, which binds bwarhol and refreshes every
        /// control.
        /// </summary>
        public void Init(
            bool isCollage,
            CollageControl collageControl,
            Bitmap[] images, 
            string[] names, 
            BasicWarhol[] basicWarhol,
            BasicWarhol bwarhol,
            string path
        ) {
            this.isCollage = isCollage;
            this.collageControl = collageControl;
            this.images = images;
            this.names = names;
            this.basicWarhol = basicWarhol;
            this.path = path;
            // The thumbnail grid control shows the same array that Apply passes to bw.
            this.warholImagesControl.Images = images;
            this.collageControlCopyMade = false;
            // The copy is made only in interactive collage mode. btnCollage_Click makes it later,
            // once, if the form starts in grid mode.
            if(isCollage && !IsBatch) {
                collageControl.CopyEffectPhotos(true);
                this.collageControlCopyMade = true;
            }
            InitCollage();
            
            // Must come after InitCollage: the private Init ends in UpdateWarholControls, which
            // reads the collage border and colour back into the shared controls.
            Init(bwarhol);
        }

        /// <summary>
        /// Refreshes localised texts when the language has changed, fills the image name list, and
        /// then, if bwarhol is given, binds it as bw. Binding loads saved filter settings into it,
        /// connects it to the preview and rebuilds the swatches and control layout. Passing null
        /// keeps the current bw and only refreshes names and texts.
        /// </summary>
        private void Init(BasicWarhol bwarhol) {
            colorAndPickerBackground.Init(staticVariables);
            colorAndPickerSignature.Init(staticVariables);
            // Replaced on every call, so earlier vectorize settings and layers do not carry over
            // to a new image or mode.
            this.vectorize = new Vectorize(EffectType.VECTORIZE);

            // language starts at -1, so the texts are always set on the first call and are only
            // set again when the shared language setting changes.
            if (language != staticVariables.language) {
                language = staticVariables.language;

                LP lp = new LP(language);

                btnOKExportAsLayers.Text = lp.Text((LanguageItem)283);
                btnCancel.Text = lp.Text((LanguageItem)174);
            
                // The list is refilled because its first two entries are localised. The order must
                // stay the same, since cmbMode.SelectedIndex is stored as bw.binarizationMethod.
                cmbMode.Items.Clear();
                cmbMode.Items.AddRange(
                    new string[] { 
                        lp.Text((LanguageItem)626),
                        lp.Text((LanguageItem)259),
                        "Floyd-Steinberg",
                        "Burkes",
                        "Stucki"
                    }
                );

                tabPageGeneral.Text = lp.Text((LanguageItem)318);
                tabPageImages.Text = lp.Text((LanguageItem)353);
                lblWidth.Text = lp.Text((LanguageItem)1687);
                lblHeight.Text = lp.Text((LanguageItem)1688);
                lblSpacing.Text = lp.Text((LanguageItem)159) + " (%)";
                chkCombine.Text = lp.Text((LanguageItem)1691);
                chkMultiply.Text = lp.Text((LanguageItem)1690);
                chkTransparent.Text = lp.Text((LanguageItem)645);
                chkSignature.Text = lp.Text((LanguageItem)1692);
                lblPopArtOpacity.Text = lp.Text((LanguageItem)1693);
                lblPopArtBlur.Text = lp.Text((LanguageItem)1694);
                lblPopArtContrast.Text = lp.Text((LanguageItem)1695);
                lblPopArtLevels.Text = lp.Text((LanguageItem)1696);
                lblPopArtMode.Text = lp.Text((LanguageItem)1698);
                lblPopArtThreshold.Text = lp.Text((LanguageItem)626);
                btnRefresh.Text = lp.Text((LanguageItem)507);
                chkNone.Text = lp.Text((LanguageItem)428);
                chkAllColors.Text = lp.Text((LanguageItem)121);

                this.tabPageVectorize.Text = lp.Text((LanguageItem)1743);
                this.chkVectorize.Text = lp.Text((LanguageItem)1751);
                this.groupBoxPolygons.Text = lp.Text((LanguageItem)1742);
                // The vectorize info object applies its own settings to the polygon size slider
                // and its label.
                this.vectorize.info.InitIntParameter(2, language, this.trackPolygonSize, this.lblSize);
                this.chkCurve.Text = lp.Text((LanguageItem)1760);

                this.btnGrid.Text = lp.Text((LanguageItem)333);
                this.btnCollage.Text = lp.Text((LanguageItem)204);
                
                this.chkTransparent.Text = lp.Text((LanguageItem)645);
                this.tabPageCollage.Text = lp.Text((LanguageItem)204);
                this.lblAspectRatioCollage.Text = lp.Text((LanguageItem)145);
                this.lblPhotoCountCollage.Text = lp.Text((LanguageItem)228);
            }

            // Held while the name list is refilled, so that selecting entry 0 does not run
            // listImageNames_SelectedIndexChanged and reorder the grid.
            bool b = updating;
            this.updating = true;
            if (names != null) {
                try {
                    listImageNames.Items.Clear();
                    for (int i = 0; i < names.Length; i++) listImageNames.Items.Add(names[i]);
                    listImageNames.SelectedIndex = 0;
                }
                catch (Exception exc) {
                    MyMsgBox.ErrorBoxDev(this, exc);
                }
            }

            this.updating = b;
            if (bwarhol != null) {
                try {
                    this.orgImageIndex = 0;
                    this.bw = bwarhol;
                    // The custom colour editor gets its own instance built for the same filter, so
                    // editing one swatch never changes bw until the dialog is confirmed.
                    this.customWarhol = new BasicWarhol(staticVariables, this.bw.Filter);
                    // Overwrites bwarhol's values with the settings saved for this filter, so the
                    // dialog opens with the last used values.
                    staticVariables.settings.OpenFilter(this.bw);
                    
                    // Batch runs always tile the image. The interactive editor starts with
                    // vectorizing off and hides that option for the Coupe filter.
                    if (IsBatch) this.bw.multiply = true;
                    else if(!multiply) {
                        this.chkVectorize.Checked = false;
                        this.chkVectorize.Visible = !(this.bw.Filter == BasicWarhol.FILTER_COUPE);
                    }

                    previewControl.Filter = this.bw;
                    previewControl.Init(staticVariables, null);
                    this.warholImagesControl.BasicWarhol = this.bw;
                    
                    Utility.GetIcon(staticVariables, this, bw.GetEffectType());
                    this.Text = (multiply ? "" : "Velnefen Warhol - ") + LP.Name(language, this.bw.GetEffectType());
                }
                catch (Exception exc) {
                    MyMsgBox.ErrorBoxDev(this, exc);
                }
                // Order matters: cached images from the previous settings are dropped, then the
                // swatch thumbnails are rebuilt for the current filter, then UpdateWarholControls
                // shows those thumbnails and bw's values.
                DisposeImages();
                UpdateWarholColors();
                UpdateWarholControls();
            }
        }

        /// <summary>
        /// Drops cached images in bw and in every non-null entry of basicWarhol. Apply calls this
        /// when contrast or blur change, so that the next render rebuilds them.
        /// </summary>
        private void DisposeImages() {
            try {
                bw.DisposeImages();
                if (basicWarhol != null)
                    for (int i = 0; i < basicWarhol.Length; i++)
                        if (basicWarhol[i] != null) basicWarhol[i].DisposeImages();
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Returns a new image built from the current result and bw's background colour, rendering
        /// first if no valid result exists yet.
        /// </summary>
        public Bitmap bgImage {
            get {
                if(!Utility.ValidBitmap(dstImg)) Apply(false);
                return MyImage.NewImage(dstImg, bw.backcolor);
            }
        }

        /// <summary>
        /// Builds the layers for export. In vectorize mode it draws the polygons again with layer
        /// export on and the preview off; otherwise bw describes the layers. Each layer's bitmap is
        /// then cut from dstImg at that layer's Selection rectangle. An exception gives an empty
        /// list.
        /// </summary>
        public List<LayerInfo> GetLayerInfo() {
            try {
                List<LayerInfo> list;
                if(this.chkVectorize.Checked) {
                    this.vectorize.ExportLayers(true);
                    this.vectorize.IsPreview(false);
                    this.vectorize.DrawPolygons(this.orgImg, false, this.language);
                    list = this.vectorize.layerInfo;
                }
                else {
                    list = bw.GetLayerInfo(language);
                }

                // Skips rendering when there are no layers. When the render still leaves no valid
                // result, the layers are returned without bitmaps.
                if(list.Count > 0) {
                    if(!Utility.ValidBitmap(dstImg)) Apply(false);
                    if(Utility.ValidBitmap(dstImg)) {
                        for(int i = 0; i < list.Count; i++) {
                            // Clone with a rectangle copies only that area. A Selection that
                            // reaches outside dstImg makes Clone throw, and the catch below then
                            // returns an empty list.
                            list[i].bm = dstImg.Clone(list[i].Selection, dstImg.PixelFormat);
                        }
                    }
                }
                return list;

            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            return new List<LayerInfo>();
        }

        /// <summary>
        /// Reading renders on demand when no valid result exists. Setting stores two independent
        /// clones: orgImg as the source for every render and dstImg as the first result, so the
        /// preview shows the input until Apply runs. A null value is ignored.
        /// </summary>
        public Bitmap Image {
            get { 
                if (!Utility.ValidBitmap(dstImg)) Apply(false);
                return dstImg; 
            }
            set {
                if (value != null) {
                    try {
                        orgImg = (Bitmap)value.Clone();
                        previewControl.Image = orgImg;
                        warholImagesControl.Image = orgImg;
                        dstImg = (Bitmap)value.Clone();
                        previewControl.FitPicture(dstImg, true, true, false);
                    }
                    catch (Exception exc) {
                        MyMsgBox.ErrorBoxDev(this, exc);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes bw's state into the controls and sets which controls are visible for the current
        /// mode and filter. With colorsOnly it only refreshes the colour checkboxes, All/None and
        /// swatches. Returns at once in multiply mode. updating is held throughout, so the control
        /// assignments here do not trigger renders.
        /// </summary>
        private void UpdateWarholControls(bool colorsOnly = false) {
            if (multiply) return;
            bool b = updating;
            updating = true;
            try {
                if (!colorsOnly) {
                    warholImagesControl.Invalidate();
                    // Vectorizing applies only outside collage mode. Because it always tiles,
                    // Multiply is forced on and locked while it is active.
                    bool vec = !isCollage && chkVectorize.Checked;
                    btnGrid.Checked = !isCollage;
                    btnCollage.Checked = isCollage;
                    if (vec) {
                        chkMultiply.Checked = true;
                        chkMultiply.Enabled = false;
                        tabControlWarhol.TabPages.Clear();
                        tabControlWarhol.TabPages.Add(tabPageGeneral);
                        // Adds the Vectorize page through the Controls collection, after General.
                        tabControlWarhol.Controls.Add(this.tabPageVectorize);
                        tabControlWarhol.SelectedIndex = 0;
                    }
                    else {
                        chkMultiply.Enabled = true;
                        tabControlWarhol.TabPages.Clear();
                        tabControlWarhol.TabPages.Add(tabPageGeneral);
                        // Tabs: General always; Images only for an interactive grid; Collage only
                        // in collage mode. In collage mode Collage is therefore at index 1, which
                        // btnCollage_Click selects.
                        if(!this.isCollage && !IsBatch) tabControlWarhol.TabPages.Add(tabPageImages);
                        if (isCollage) tabControlWarhol.TabPages.Add(tabPageCollage);
                        tabControlWarhol.SelectedIndex = 0;
                    }
                    lblWidth.Visible = this.trackWidth.Visible = !isCollage;
                    lblHeight.Visible = this.trackHeight.Visible = !isCollage;
                    // Coupe cannot be vectorized, and batch mode has no vectorize output, so the
                    // checkbox is hidden in both cases.
                    chkVectorize.Visible = !isCollage && !IsBatch && !(this.bw.Filter == BasicWarhol.FILTER_COUPE);
                    chkMultiply.Visible = (!isCollage);
                    chkCombine.Visible = btnResetCombine.Visible = !vec && !isCollage;
                    if (IsBatch) btnResetCombine.Visible = false;
                    chkSignature.Visible = colorAndPickerSignature.Visible = !vec && !isCollage;
                    chkTransparent.Visible = isCollage;
                    lblPopArtOpacity.Visible = trackTransparency.Visible = !vec;
                    lblPopArtBlur.Visible = trackBlur.Visible = !vec;
                    lblPopArtContrast.Visible = trackContrast.Visible = true;
                    lblPopArtLevels.Visible = lblPopArtThreshold.Visible = lblPopArtMode.Visible = false;
                    trackLevels.Visible = trackThreshold.Visible = cmbMode.Visible = false;
                    // Filter-specific panels. Coupe replaces opacity and contrast with Levels. The
                    // first self-portrait filter replaces them with Threshold, and shows the
                    // dithering mode only when not vectorizing. All other filters use opacity,
                    // blur and contrast.
                    if (bw.Filter == BasicWarhol.FILTER_COUPE) {
                        lblPopArtOpacity.Visible = trackTransparency.Visible = false;
                        lblPopArtContrast.Visible = trackContrast.Visible = false;
                        lblPopArtLevels.Visible = trackLevels.Visible = true;
                    }
                    else if (bw.Filter == BasicWarhol.FILTER_SELF_PORTRAIT1) {
                        lblPopArtOpacity.Visible = trackTransparency.Visible = false;
                        lblPopArtContrast.Visible = trackContrast.Visible = false;
                        lblPopArtThreshold.Visible = trackThreshold.Visible = true;
                        lblPopArtMode.Visible = cmbMode.Visible = !vec;
                    }

                    // Collage mode shows the collage border and colour in the spacing and
                    // background controls instead of bw's grid values, because the same controls
                    // serve both modes.
                    trackWidth.Value = bw.width;
                    trackHeight.Value = bw.height;
                    this.trackSpacing.Value = this.isCollage ? this.collageControl.Border : bw.spacing;
                    this.colorAndPickerBackground.Color = this.isCollage ? this.collageControl.BorderColor : bw.backcolor;
                    this.colorAndPickerSignature.Color = bw.textcolor;
                    chkMultiply.Checked = bw.multiply;
                    chkCombine.Checked = bw.combine;
                    chkTransparent.Checked = bw.transparent;
                    chkSignature.Checked = bw.signature;

                    // In collage mode the collage's own transparency wins over bw's, so this
                    // second assignment overrides the one just above.
                    if(isCollage) {
                        chkTransparent.Checked = this.collageControl.Transparent;
                    }

                    trackTransparency.Value = bw.transparency;
                    trackBlur.Value = bw.blur;
                    trackContrast.Value = bw.contrast;
                    trackThreshold.Value = bw.threshold;
                    trackLevels.Value = bw.levels;
                    cmbMode.SelectedIndex = bw.binarizationMethod;
                    // Layer export needs the interactive grid, and SVG export needs a vectorized
                    // result.
                    this.btnOKExportAsLayers.Enabled = !IsBatch && !isCollage;
                    this.btnExportAsSVG.Enabled = vec;
                }

                // Colour set i maps to chkColor(i+1), so the ten checkboxes mirror bw.Checked for
                // indexes 0 to 9.
                chkColor1.Checked = bw.Checked(0);
                chkColor2.Checked = bw.Checked(1);
                chkColor3.Checked = bw.Checked(2);
                chkColor4.Checked = bw.Checked(3);
                chkColor5.Checked = bw.Checked(4);
                chkColor6.Checked = bw.Checked(5);
                chkColor7.Checked = bw.Checked(6);
                chkColor8.Checked = bw.Checked(7);
                chkColor9.Checked = bw.Checked(8);
                chkColor10.Checked = bw.Checked(9);
                UpdateWarholAllNone();

                // wc_len gives the number of colour sets of the current filter. Only that many
                // swatch and checkbox pairs are shown; with 4, pairs 1 to 4 are visible and 5 to
                // 10 hidden.
                int cnt = bw.wc_len[bw.Filter];
                picColor1.Visible = chkColor1.Visible = cnt >= 1;
                picColor2.Visible = chkColor2.Visible = cnt >= 2;
                picColor3.Visible = chkColor3.Visible = cnt >= 3;
                picColor4.Visible = chkColor4.Visible = cnt >= 4;
                picColor5.Visible = chkColor5.Visible = cnt >= 5;
                picColor6.Visible = chkColor6.Visible = cnt >= 6;
                picColor7.Visible = chkColor7.Visible = cnt >= 7;
                picColor8.Visible = chkColor8.Visible = cnt >= 8;
                picColor9.Visible = chkColor9.Visible = cnt >= 9;
                picColor10.Visible = chkColor10.Visible = cnt >= 10;

                // Thumbnails are assigned only for visible swatches, so hidden ones keep whatever
                // image they last showed.
                if (cnt >= 1) picColor1.Image = bm_colors[bw.Filter, 0];
                if (cnt >= 2) picColor2.Image = bm_colors[bw.Filter, 1];
                if (cnt >= 3) picColor3.Image = bm_colors[bw.Filter, 2];
                if (cnt >= 4) picColor4.Image = bm_colors[bw.Filter, 3];
                if (cnt >= 5) picColor5.Image = bm_colors[bw.Filter, 4];
                if (cnt >= 6) picColor6.Image = bm_colors[bw.Filter, 5];
                if (cnt >= 7) picColor7.Image = bm_colors[bw.Filter, 6];
                if (cnt >= 8) picColor8.Image = bm_colors[bw.Filter, 7];
                if (cnt >= 9) picColor9.Image = bm_colors[bw.Filter, 8];
                if (cnt >= 10) picColor10.Image = bm_colors[bw.Filter, 9];
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            updating = b;
        }

        private void UpdateWarholFilter(int filter) {
            UpdateWarholFilter(filter, false);
        }

        /// <summary>
        /// Switches bw to another filter and rebuilds the controls. If the filter is unchanged and
        /// force is false, it only renders. With force set the caller is expected to render,
        /// because Apply is skipped here.
        /// </summary>
        public void UpdateWarholFilter(int filter, bool force) {
            if (bw.Filter == filter && !force) {
                Apply();
                return;
            }
            bool b = updating;
            updating = true;
            try {
                bw.Filter = filter;
                UpdateWarholControls();
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            updating = b;
            if (!force) Apply();
        }

        /// <summary>
        /// Sets the All and None checkboxes from bw's checked colour sets for the current filter.
        /// updating is held so that these assignments do not run their handlers, which would reset
        /// every colour. When the filter has no colour sets, both loops are skipped and both boxes
        /// end up checked.
        /// </summary>
        private void UpdateWarholAllNone() {
            if (multiply) return;

            bool b = updating;
            updating = true;
            try {
                int cnt = bw.wc_len[bw.Filter];

                bool all = true;
                for (int i = 0; i < cnt; i++) {
                    if (!bw.Checked(i)) {
                        all = false;
                        break;
                    }
                }
                chkAllColors.Checked = all;

                bool none = true;
                for (int i = 0; i < cnt; i++) {
                    if (bw.Checked(i)) {
                        none = false;
                        break;
                    }
                }
                chkNone.Checked = none;
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            updating = b;
        }

        /// <summary>
        /// Builds the swatch thumbnails of one filter by recolouring a sample image. Each three
        /// bytes of c form one RGB source colour; colour set i maps them to its own colours through
        /// ReplaceColor. count gives how many source colours are used, up to four.
        /// </summary>
        private void UpdateWarholColors(Bitmap img, int filter, int count, byte[] c) {
            try {
                if(multiply) return;

                for (int i = 0; i < bw.wc_len[filter]; i++) {
                    // Only the first count entries are filled. With count 3, bytes 0 to 8 give
                    // three colours and bytes 9 to 11 are not read.
                    Color[] tcl = new Color[count];
                    if (count > 0) tcl[0] = Color.FromArgb(c[0], c[1], c[2]);
                    if (count > 1) tcl[1] = Color.FromArgb(c[3], c[4], c[5]);
                    if (count > 2) tcl[2] = Color.FromArgb(c[6], c[7], c[8]);
                    if (count > 3) tcl[3] = Color.FromArgb(c[9], c[10], c[11]);
                    // The ReplaceColor instance is disposed right after use, and only its output
                    // bitmap is kept in the cache.
                    ReplaceColor g = new ReplaceColor(tcl, bw.wc[filter, i].Colors, count, 0);
                    bm_colors[filter, i] = g.Apply(img);
                    g.Dispose();
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Chooses the sample image and source colours for bw's current filter and rebuilds that
        /// filter's thumbnail row. Each branch returns after it matches, so only the current filter
        /// is rebuilt. A filter matching no branch keeps its old row.
        /// </summary>
        public void UpdateWarholColors() {
            try {
                if (multiply) return;

                // Marilyn and Ten Marilyns share one sample and one set of source colours; the
                // other filters each have their own sample.
                int filter = BasicWarhol.FILTER_CHE;
                if (bw.Filter == filter) {
                    byte[] c = new byte[] { 
                        0, 0, 0, 
                        255, 0, 0, 
                        255, 255, 255 
                    };
                    UpdateWarholColors((Bitmap)b_che, filter, 3, c);
                    return;
                }

                filter = BasicWarhol.FILTER_MARILYN;
                if (bw.Filter == filter) {
                    byte[] c = new byte[] { 
                        0, 0, 0, 
                        255, 0, 0, 
                        255, 255, 0, 
                        255, 255, 255 
                    };
                    UpdateWarholColors((Bitmap)b_marilyn, filter, 4, c);
                    return;
                }

                filter = BasicWarhol.FILTER_TEN_MARILYNS;
                if (bw.Filter == filter) {
                    byte[] c = new byte[] { 
                        0, 0, 0, 
                        255, 0, 0, 
                        255, 255, 0, 
                        255, 255, 255 
                    };
                    UpdateWarholColors((Bitmap)b_marilyn, filter, 4, c);
                    return;
                }

                filter = BasicWarhol.FILTER_COUPE;
                if (bw.Filter == filter) {
                    // Coupe thumbnails are not recoloured by palette. FilterCoupe runs on a clone
                    // of the sample with the first colour of each set.
                    for (int i = 0; i < bw.wc_len[filter]; i++) {
                        Bitmap bm = (Bitmap)b_coupe.Clone();
                        bm_colors[filter, i] = BasicWarhol.FilterCoupe(
                            bm,
                            bw.wc[filter, i].Colors[0].R,
                            bw.wc[filter, i].Colors[0].G,
                            bw.wc[filter, i].Colors[0].B,
                            0
                        );
                    }
                    return;
                }

                filter = BasicWarhol.FILTER_SELF_PORTRAIT1;
                if (bw.Filter == filter) {
                    byte[] c = new byte[6] {
                        0, 0, 0, 
                        255, 255, 255
                    };
                    UpdateWarholColors((Bitmap)b_selfportret, filter, 2, c);
                    return;
                }

                filter = BasicWarhol.FILTER_MERCEDES;
                // Mercedes thumbnails are PNG resources numbered from 1, one per colour set, read
                // from this assembly.
                if (bw.Filter == filter) {
                    Assembly asm = Assembly.GetExecutingAssembly();
                    for (int i = 0; i < bw.wc_len[filter]; i++) {
                        string s = "Velnefen.Resources.VelnefenWarhol.car" + (i + 1).ToString() + ".png";
                        bm_colors[filter, i] = MyImage.FromResource(asm, s);
                        // Slot 8 is loaded from the same resource as slot 5.
                        if (i == 5) bm_colors[filter, 8] = MyImage.FromResource(asm, s);
                    }
                    return;
                }

                filter = BasicWarhol.FILTER_COCACOLA;
                if (bw.Filter == filter) {
                    byte[] c = new byte[9] {   
                        0, 0, 0, 
                        255, 0, 0, 
                        255, 255, 255
                    };
                    UpdateWarholColors((Bitmap)b_coca, filter, 3, c);
                    return;
                }

                filter = BasicWarhol.FILTER_SELF_PORTRAIT2;
                if (bw.Filter == filter) {
                    byte[] c = new byte[9] {   
                        0, 0, 0, 
                        255, 0, 0, 
                        255, 255, 255
                    };
                    UpdateWarholColors((Bitmap)b_selfportrait, filter, 3, c);
                    return;
                }

                filter = BasicWarhol.FILTER_MAO;
                if (bw.Filter == filter) {
                    byte[] c = new byte[9] {
                        255, 255, 255,
                        0, 255, 0, 
                        255, 0, 0
                    };
                    UpdateWarholColors((Bitmap)b_mao, filter, 3, c);
                    return;
                }

                filter = BasicWarhol.FILTER_DOLLAR_SIGN;
                if (bw.Filter == filter) {
                    byte[] c = new byte[9] {   
                        0, 0, 0, 
                        255, 0, 0, 
                        255, 255, 255
                    };
                    UpdateWarholColors(b_dollarsign, filter, 3, c);
                    return;
                }
            }
            catch(Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }
        #endregion methods

        #region events

        #region test
        /// <summary>
        /// Puts the selected image into the grid cell chosen in warholImagesControl. Without
        /// Combine, the order is first reset so that every cell shows the edited image. It then
        /// renders exactly once: checking Combine runs chkCombine_CheckedChanged, which renders,
        /// and otherwise Apply is called here.
        /// </summary>
        private void listImageNames_SelectedIndexChanged(object sender, EventArgs e) {
            if (updating || bw == null) return;
            try {
                if (!chkCombine.Checked) {
                    bw.InitImageOrder(images, orgImageIndex);
                }
                bw.SetImageOrder(images, warholImagesControl.Index, listImageNames.SelectedIndex);
                warholImagesControl.Invalidate();

                if (!chkCombine.Checked) {
                    chkCombine.Checked = true;
                }
                else {
                    Apply();
                }

            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// When the user picks a grid cell, the name list is moved to that cell's image, or to the
        /// edited image when Combine is off. updating keeps that selection from running
        /// listImageNames_SelectedIndexChanged and changing the grid.
        /// </summary>
        private void warholImagesControl_IndexChanged(object sender, EventArgs e) {
            bool b = updating;
            updating = true;
            try {
                if (bw.combine) {
                    listImageNames.SelectedIndex = bw.GetImageIndex(images, warholImagesControl.Index);
                }
                else {
                    listImageNames.SelectedIndex = orgImageIndex;
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            updating = b;
        }

        /// <summary>
        /// Returns the grid to bw's default image order and renders once, either through the
        /// Combine handler or directly.
        /// </summary>
        private void btnResetCombine_Click(object sender, EventArgs e) {
            if (updating || bw == null) return;
            try {
                bw.ResetImageOrder(images);
                warholImagesControl.Invalidate();

                if (!chkCombine.Checked) {
                    chkCombine.Checked = true;
                }
                else {
                    Apply();
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Runs even while updating so that bw always matches the checkbox. Only the render is
        /// skipped. Turning Multiply off also turns Combine off, since combining needs a tiled
        /// grid.
        /// </summary>
        private void chkMultiply_CheckedChanged(object sender, EventArgs e) {
            try {                
                bw.multiply = chkMultiply.Checked;
                if (!chkMultiply.Checked) bw.combine = chkCombine.Checked = false;

                warholImagesControl.Invalidate();

                if (!updating) Apply();
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Checking Combine also checks Multiply. The thumbnail grid is only repainted while it is
        /// visible.
        /// </summary>
        private void chkCombine_CheckedChanged(object sender, EventArgs e) {
            try {
                bw.combine = chkCombine.Checked;
                if (chkCombine.Checked && !chkMultiply.Checked) bw.multiply = chkMultiply.Checked = true;

                if(warholImagesControl.Visible) warholImagesControl.Invalidate();

                if (!updating) Apply();
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        /// <summary>
        /// Transparency only affects how the collage is drawn, so the existing effect photos are
        /// reused.
        /// </summary>
        private void chkTransparent_CheckedChanged(object sender, EventArgs e) {
            if(this.updating) return;
            this.updateCollageImages = false;
            Apply();
        }

        /// <summary>
        /// The background colour is the collage border colour, so a change is a layout-only render.
        /// </summary>
        private void colorAndPickerBackground_ColorChanged(object sender, EventArgs e) {
            if (this.updating) return;

            this.updateCollageImages = false;
            Apply();
        }

        private void chkSignature_CheckedChanged(object sender, EventArgs e) {
            if (updating) return;

            Apply();
        }

        private void colorAndPickerSignature_ColorChanged(object sender, EventArgs e) {
            if (updating) return;

            Apply();
        }

        #endregion test

        #region colors

        private void chkColor1_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(0, chkColor1);
        }

        private void chkColor2_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(1, chkColor2);
        }

        private void chkColor3_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(2, chkColor3);
        }

        private void chkColor4_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(3, chkColor4);
        }

        private void chkColor5_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(4, chkColor5);
        }

        private void chkColor6_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(5, chkColor6);
        }

        private void chkColor7_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(6, chkColor7);
        }

        private void chkColor8_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(7, chkColor8);
        }

        private void chkColor9_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(8, chkColor9);
        }

        private void chkColor10_CheckedChanged(object sender, EventArgs e) {
            chkColor_CheckedChanged(9, chkColor10);
        }

        /// <summary>
        /// Stores the checked state of one colour set and updates All/None. No render happens here;
        /// the preview changes on the next Apply, for example from Refresh.
        /// </summary>
        private void chkColor_CheckedChanged(int index, CheckBox chkColor) {
            if (updating) return;
            bw.Checked(index, chkColor.Checked);
            UpdateWarholAllNone();
        }

        #endregion colors

        #region customcolors
        private void picColor1_Click(object sender, EventArgs e) {
            picCustom_Click(0);
        }

        private void picColor2_Click(object sender, EventArgs e) {
            picCustom_Click(1);
        }

        private void picColor3_Click(object sender, EventArgs e) {
            picCustom_Click(2);
        }

        private void picColor4_Click(object sender, EventArgs e) {
            picCustom_Click(3);
        }

        private void picColor5_Click(object sender, EventArgs e) {
            picCustom_Click(4);
        }

        private void picColor6_Click(object sender, EventArgs e) {
            picCustom_Click(5);
        }

        private void picColor7_Click(object sender, EventArgs e) {
            picCustom_Click(6);
        }

        private void picColor8_Click(object sender, EventArgs e) {
            picCustom_Click(7);
        }

        private void picColor9_Click(object sender, EventArgs e) {
            picCustom_Click(8);
        }

        private void picColor10_Click(object sender, EventArgs e) {
            picCustom_Click(9);
        }

        private void picCustom0_Click(object sender, EventArgs e) {
            picCustom_Click(0);
        }

        private void picCustom1_Click(object sender, EventArgs e) {
            picCustom_Click(1);
        }

        /// <summary>
        /// Opens the single-colour editor for colour set index. customWarhol is set up as a 1 by 1
        /// grid with only that set checked and the current slider values. If the dialog returns OK,
        /// the edited colours are copied back into bw, the swatches are rebuilt and the result is
        /// rendered.
        /// </summary>
        private void picCustom_Click(int index) {
            Cursor c = this.Cursor;
            try {
                this.Cursor = Cursors.WaitCursor;

                // The editor form is created once and reused, so Init runs again each time to pick
                // up the current settings and help.
                if (this.warholForm == null) this.warholForm = new WarholForm();
                warholForm.Init(this.staticVariables, this.helpDelegate);

                customWarhol.Filter = bw.Filter;
                customWarhol.index = index;
                // Only the clicked colour set stays checked, so the editor previews that one
                // colour set alone.
                for (int i = 0; i < BasicWarhol.COLOR_COUNT; i++) customWarhol.Checked(i, i == index);
                customWarhol.CopyColors(bw, index);
                // Width and height 1, spacing 0, white background, black text and multiply,
                // combine and signature off give a single cell. The remaining arguments repeat the
                // main form's sliders so the preview matches.
                customWarhol.SetParams(
                    1,
                    1,
                    0,
                    Color.White,
                    Color.Black,
                    false,
                    false,
                    false,
                    trackContrast.Value,
                    trackTransparency.Value,
                    trackBlur.Value,
                    trackLevels.Value,
                    trackThreshold.Value,
                    cmbMode.SelectedIndex,
                    false
                );

                warholForm.Image = orgImg;
                warholForm.Filter = customWarhol;
                customWarhol.isCustomColorsPreview = true;

                // The cursor is restored before ShowDialog so the modal editor does not open under
                // the wait cursor.
                this.Cursor = c;
                if (warholForm.ShowDialog() == DialogResult.OK) {
                    bw.CopyColors(customWarhol, index);
                    UpdateWarholColors();
                    UpdateWarholControls(true);
                    Apply();
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }

            this.Cursor = c;
        }
        #endregion customcolors

        #region menu
        /// <summary>
        /// The first Apply call with apply false copies the current slider values into bw without
        /// rendering or adding history. Random colours then start from what is on screen. Swatches
        /// and controls are rebuilt before the final render.
        /// </summary>
        private void RandomValues() {
            Cursor c = this.Cursor;
            try {
                this.Cursor = Cursors.WaitCursor;
                Apply(false, false, false);
                bw.RandomColors();
                UpdateWarholColors();
                UpdateWarholControls();
                Apply();
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            this.Cursor = c;
        }

        private void DefaultValues() {
            Cursor c = this.Cursor;
            try {
                this.Cursor = Cursors.WaitCursor;
                Apply(false, false, false);
                bw.Reset();
                UpdateWarholColors();
                UpdateWarholControls();
                Apply();
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            this.Cursor = c;
        }

        /// <summary>
        /// Loads filter settings from the first line of a chosen text file, which matches the
        /// single line SaveWarhol writes. Errors while reading go to the user error box, and other
        /// failures go to the developer box.
        /// </summary>
        private void OpenWarhol() {
            Cursor c = this.Cursor;
            try {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.FileName = this.bw.Name(staticVariables.language);
                ofd.Filter = MyFilter.OpenDialogFilter(true, true);
                if (ofd.ShowDialog() == DialogResult.Cancel) return;
                if (ofd.FileName.Trim() == "") return;

                this.Cursor = Cursors.WaitCursor;

                StreamReader sr = new StreamReader(ofd.FileName.Trim());
                try {
                    string line;
                    if ((line = sr.ReadLine()) != null) {
                        int filter = bw.Filter;
                        bw.Open(line);
                        UpdateWarholColors();
                        // When the file names another filter, the controls are rebuilt for it with
                        // force, so that no render happens before the swatches and controls are
                        // refreshed.
                        if (filter != bw.Filter) UpdateWarholFilter(bw.Filter, true);
                        UpdateWarholControls();
                        Apply();
                    }
                }
                catch (Exception exc) {
                    MyMsgBox.ErrorBox(this, exc, staticVariables);
                }
                sr.Close();
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            this.Cursor = c;
        }

        /// <summary>
        /// Writes bw.Save() as a single line, in the format OpenWarhol reads back with bw.Open.
        /// </summary>
        private void SaveWarhol() {
            Cursor c = this.Cursor;
            try {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.FileName = this.bw.Name(staticVariables.language);
                sfd.Filter = MyFilter.SaveDialogFilter(true, false);
                if (sfd.ShowDialog() == DialogResult.Cancel) return;
                if (sfd.FileName.Trim() == "") return;
                try {
                    this.Cursor = Cursors.WaitCursor;
                    StreamWriter sw = File.CreateText(sfd.FileName);
                    sw.WriteLine(bw.Save());
                    sw.Close();
                }
                catch (Exception exc) {
                    MyMsgBox.ErrorBox(this, exc, this.staticVariables);
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            this.Cursor = c;
        }
        #endregion menu

        #region controls
        
        /// <summary>
        /// Acts only when checked: it unchecks None, checks every colour set, refreshes the colour
        /// controls and renders. Unchecking All changes nothing. updating is cleared on exit rather
        /// than set back to its earlier value.
        /// </summary>
        private void chkAllColors_CheckedChanged(object sender, EventArgs e) {
            if (this.updating) {
                return;
            }
            this.updating = true;
            try {
                if (this.chkAllColors.Checked) {
                    this.chkNone.Checked = false;
                    this.bw.InitCheckboxes(true, false);
                    UpdateWarholControls(true);
                    Apply();
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            this.updating = false;
        }

        /// <summary>
        /// Mirror of chkAllColors_CheckedChanged: checking None clears every colour set and All.
        /// Apply then finds no checked colour and skips the effect.
        /// </summary>
        private void chkNone_CheckedChanged(object sender, EventArgs e) {
            if (this.updating) {
                return;
            }
            this.updating = true;
            try {
                if (this.chkNone.Checked) {
                    this.chkAllColors.Checked = false;
                    this.bw.InitCheckboxes(false, false);
                    UpdateWarholControls(true);
                    Apply();
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            this.updating = false;
        }

        private void btnRefresh_Click(object sender, EventArgs e) {
            Apply();
        }

        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e) {
            Apply();
        }

        /// <summary>
        /// bw.width is updated even while updating is set, so that the thumbnail grid shows the new
        /// column count. Only the render waits.
        /// </summary>
        private void trackWidth_SliderMouseUp(object sender, EventArgs e) {
            if (this.bw == null) {
                return;
            }
            this.bw.width = this.trackWidth.Value;
            this.warholImagesControl.Invalidate();

            if (this.updating) {
                return;
            }
            Apply();
        }

        private void trackHeight_SliderMouseUp(object sender, EventArgs e) {
            if (this.bw == null) {
                return;
            }
            this.bw.height = this.trackHeight.Value;
            this.warholImagesControl.Invalidate();

            if (this.updating) {
                return;
            }
            Apply();
        }

        /// <summary>
        /// Spacing is the collage border in collage mode, so the effect photos are reused there.
        /// </summary>
        private void trackSpacing_SliderMouseUp(object sender, EventArgs e) {
            this.updateCollageImages = false;
            Apply();
        }

        private void trackTransparency_SliderMouseUp(object sender, EventArgs e) {
            Apply();
        }

        private void trackThreshold_SliderMouseUp(object sender, EventArgs e) {
            Apply();
        }

        private void trackBlur_SliderMouseUp(object sender, EventArgs e) {
            Apply();
        }

        private void trackColor_SliderMouseUp(object sender, EventArgs e) {
            Apply();
        }
        private void trackLevels_SliderMouseUp(object sender, EventArgs e) {
            Apply();
        }

        private void trackContrast_SliderMouseUp(object sender, EventArgs e) {
            Apply();
        }

        /// <summary>
        /// The only caller that passes rotate as true, for this one render.
        /// </summary>
        private void picRotate_Click(object sender, EventArgs e) {
            Apply(true, true, true);
        }

        /// <summary>
        /// Centres the button strip horizontally in the bottom panel and fits the current result to
        /// the new preview size.
        /// </summary>
        private void VelnefenWarholForm_Resize(object sender, EventArgs e) {
            this.panel2.Left = (this.panelButtons.ClientRectangle.Width - this.panel2.Width) / 2;
            previewControl.FitPicture(dstImg, false);
        }
        #endregion controls

        #region preview
        private void Apply() {
            Apply(true, false, true);
        }

        private void Apply(bool addToHistory) {
            Apply(true, false, addToHistory);
        }

        /// <summary>
        /// Central render. apply false only copies the controls into bw; multiply mode ignores such
        /// calls. rotate is passed through to bw. addToHistory decides whether the result is added
        /// to the preview history. Does nothing while updating is set. Errors are shown in the user
        /// error box, and the cursor is restored afterwards.
        /// </summary>
        public void Apply(bool apply, bool rotate, bool addToHistory) { 
            if (updating) {
                return;
            }
            if (this.multiply && !apply) {
                return;
            }
            Cursor c = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try {
                // A signature in the background colour would not be visible, so it is switched to
                // black when the two colours match.
                if(colorAndPickerSignature.Color == colorAndPickerBackground.Color) {
                    colorAndPickerSignature.Color = Color.Black;
                }
                // Repaints the form before a possibly long render, so that the wait cursor and the
                // latest control state are shown.
                this.Refresh();

                // Collage: bw temporarily becomes a single cell with spacing 0 and multiply,
                // combine and signature off, so each photo gets the effect on its own. The saved
                // grid values are restored afterwards. Spacing and background colour are taken
                // from the controls so that the shared controls stay consistent.
                if(isCollage) {
                    int bwWidth = bw.width;
                    int bwHeight = bw.height;
                    bool bwMul = bw.multiply;
                    bool bwCom = bw.combine;
                    bool bwSig = bw.signature;
                    
                    bw.SetParams(
                        1,
                        1,
                        0,
                        bw.backcolor,
                        bw.textcolor,                        
                        false,
                        false,
                        false,
                        trackContrast.Value,
                        trackTransparency.Value,
                        trackBlur.Value,
                        trackLevels.Value,
                        trackThreshold.Value,
                        cmbMode.SelectedIndex,
                        rotate
                    );

                    SetCollageParameters();
                    // Passes updateCollageImages, so a handler that cleared it gets a layout-only
                    // render. A null result leaves the previous dstImg in place.
                    Bitmap bm = ApplyCollage(this.collageControl, this.bw, this.updateCollageImages, false);
                    if (bm != null) this.dstImg = bm;

                    this.updateCollageImages = true;
                    bw.width = bwWidth;
                    bw.height = bwHeight;
                    bw.spacing = this.trackSpacing.Value;
                    bw.backcolor = this.colorAndPickerBackground.Color;
                    bw.multiply = bwMul;
                    bw.combine = bwCom;
                    bw.signature = bwSig;
                    previewControl.FitPicture(dstImg, true, false, addToHistory);
                }
                else {
                    // Multiply mode only tiles orgImg and the extra images, with no effect and no
                    // colour checks.
                    if (multiply) {
                        bw.SetParams(
                            trackWidth.Value,
                            trackHeight.Value,
                            trackSpacing.Value,
                            colorAndPickerBackground.Color,
                            chkTransparent.Checked,
                            chkCombine.Checked
                        );
                        dstImg = bw.Multiply(orgImg, images);
                        previewControl.FitPicture(dstImg, true, false, addToHistory);
                    }
                    else {
                        // True when at least one colour checkbox is checked. With none checked the
                        // controls are still copied into bw, but no effect render runs.
                        bool b = (new bool[] {
                                chkColor1.Checked,
                                chkColor2.Checked,
                                chkColor3.Checked,
                                chkColor4.Checked,
                                chkColor5.Checked,
                                chkColor6.Checked,
                                chkColor7.Checked,
                                chkColor8.Checked,
                                chkColor9.Checked,
                                chkColor10.Checked 
                            }).Count(cb => cb) > 0;

                        // Compares the sliders with the values bw still holds from the last
                        // render. Cached images are dropped only when contrast or blur differ.
                        if (apply & b) {
                            if (trackContrast.Value != bw.contrast || trackBlur.Value != bw.blur) {
                                DisposeImages();
                            }
                        }
                        bw.SetParams(
                            trackWidth.Value,
                            trackHeight.Value,
                            trackSpacing.Value,
                            colorAndPickerBackground.Color,
                            colorAndPickerSignature.Color,
                            chkMultiply.Checked,
                            chkCombine.Checked,
                            chkSignature.Checked,
                            trackContrast.Value,
                            trackTransparency.Value,
                            trackBlur.Value,
                            trackLevels.Value,
                            trackThreshold.Value,
                            cmbMode.SelectedIndex,
                            rotate
                        );

                        if (apply & b) {
                            if(this.chkVectorize.Checked) {
                                Vectorize(addToHistory);
                            }
                            else {
                                if (trackContrast.Value != bw.contrast || trackBlur.Value != bw.blur) {
                                    DisposeImages();
                                }
                                // The effect runs on a clone so orgImg stays unmodified. The clone
                                // is disposed by the using block, and dstImg is the separate
                                // bitmap that bw.Apply returns.
                                using(Bitmap bm = (Bitmap)orgImg.Clone()) {
                                    dstImg = bw.Apply(bm, images, this.basicWarhol, -1);
                                    previewControl.FitPicture(dstImg, true, false, addToHistory);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBox(this, exc, this.staticVariables);
            }
            this.Cursor = c;
        }

        /// <summary>
        /// Paints the form before the first render, which goes to the history.
        /// </summary>
        private void VelnefenWarholForm_Shown(object sender, EventArgs e) {
            this.Refresh();
            Apply(true);
        }

        // Preview Events
        private void previewControl_RefreshControls(object sender, RefreshControlsEventArgs e) {
            // Rebuilds swatches and controls from bw and then renders. The event says whether the
            // result goes into the history.
            UpdateWarholColors();
            UpdateWarholControls();
            Apply(e.AddToHistory);
        }

        private void previewControl_DefaultValues(object sender, EventArgs e) {
            DefaultValues();
        }

        private void previewControl_RandomValues(object sender, EventArgs e) {
            RandomValues();
        }

        private void previewControl_OpenFilter(object sender, EventArgs e) {
            OpenWarhol();
        }

        private void previewControl_SaveFilter(object sender, EventArgs e) {
            SaveWarhol();
        }

        private void previewControl_Help(object sender, EventArgs e) {
            if (helpDelegate != null) helpDelegate(bw.GetEffectType());
        }
        #endregion preview

        /// <summary>
        /// Asks the main window to open another image. If exactly one image was added, the form is
        /// set up again with the new list without binding a new filter (bwarhol is null). The new
        /// image is wired into the grid and the last name is selected, and the result is rendered
        /// once.
        /// </summary>
        private void btnOpenImage_Click(object sender, EventArgs e) {
            if (this.formMain == null) { 
                return;
            }
            bool b = updating;
            updating = true;
            try {
                this.formMain.Open();
                Bitmap[] bms = this.formMain.images;
                // Any other change in the image count, such as a cancelled open, leaves the form
                // as it was.
                if (bms.Length == this.images.Length + 1) {
                    ++this.orgImageIndex;
                    this.Init(
                        this.isCollage,
                        this.collageControl,
                        bms,
                        this.formMain.imageNames,
                        this.formMain.GetBasicWarhol(this.bw.Filter),
                        null,
                        this.path
                    );

                    if (!this.chkCombine.Checked) {
                        this.bw.InitImageOrder(this.images, this.orgImageIndex);
                    }
                    else {
                        this.bw.IncreaseImageOrder(this.images);
                    }

                    // Assigns image 0 to the cell selected in the thumbnail grid.
                    this.bw.SetImageOrder(this.images, this.warholImagesControl.Index, 0);
                    this.listImageNames.SelectedIndex = this.listImageNames.Items.Count - 1;
                    this.warholImagesControl.Invalidate();
                    // updating is restored before the render below, because Apply returns at once
                    // while it is set.
                    updating = b;

                    if (!this.chkCombine.Checked) {
                        this.chkCombine.Checked = true;
                    }
                    else {
                        this.Apply();
                    }

                }
            }
            catch (Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            updating = b;
        }

        /// <summary>
        /// Stores the collage layout in bw and saves the filter settings before closing with OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e) {
            SetCollageParameters();
            staticVariables.settings.SaveFilter(this.bw);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnOKExportAsLayers_Click(object sender, EventArgs e) {
            SetCollageParameters();
            staticVariables.settings.SaveFilter(this.bw);
            // Yes instead of OK lets the caller tell a layer export apart from a plain OK.
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        #region vectorize

        /// <summary>
        /// Rebuilds tabs and visibility for the new vectorize state and renders at once. Does
        /// nothing in multiply mode, where the option is hidden.
        /// </summary>
        private void chkVectorize_CheckedChanged(object sender, EventArgs e) {
            if (this.multiply) return;
            
            UpdateWarholControls();
            this.Refresh();
            Apply();
        }

        private void chkCurve_CheckedChanged(object sender, EventArgs e) {
            if(this.chkVectorize.Checked) {
                this.Refresh();
                Apply();
            }
        }

        private void trackPolygonSize_SliderMouseUp(object sender, EventArgs e) {
            if (this.chkVectorize.Checked) {
                this.Refresh();
                Apply();
            }
        }

        /// <summary>
        /// Turns orgImg into polygons using the pop art palettes. Short runs (fewer than 3 steps)
        /// go through a single Apply call. Longer runs show the coloured image and each
        /// segmentation pass in the preview, with DoEvents so the screen updates, before building
        /// and drawing the polygons. On any exception the result falls back to a copy of the
        /// original.
        /// </summary>
        private void Vectorize(bool addToHistory) {
            if(updating || orgImg == null || this.vectorize == null) return;
            
            try {
                // Mao uses 4 colours; other filters use bw's own colour count.
                this.vectorize.ColorCount = this.bw.Filter == BasicWarhol.FILTER_MAO ? 4 : this.bw.ColorCount;
                this.vectorize.PolygonSize = this.trackPolygonSize.Value;
                this.vectorize.Threshold = this.trackThreshold.Value;
                this.vectorize.Contrast = this.trackContrast.Value;
                this.vectorize.MultiplyWidth = this.trackWidth.Value;
                this.vectorize.MultiplyHeight = this.trackHeight.Value;
                this.vectorize.Spacing = this.trackSpacing.Value;
                this.vectorize.Curve = this.chkCurve.Checked;
                this.vectorize.FindCircles = false;
                this.vectorize.FindRectangles = false;
                this.vectorize.PopArtColors = true;
                this.vectorize.Grayscale = false;
                this.vectorize.TransparentBackground = false;
                this.vectorize.Invert = false;
                this.vectorize.info.Color1 = this.colorAndPickerBackground.Color;
                
                // Palettes must be set before the clone below is processed, because the steps
                // colour each grid cell from them.
                SetPopArtColors();

                using(Bitmap bm = (Bitmap)this.orgImg.Clone()) {
                    if(vectorize.StepCount < 3) {
                        this.dstImg = this.vectorize.Apply(bm);
                    }
                    else {
                        using(Bitmap bm2 = this.vectorize.Step1_ColorImage(bm)) {
                            if(bm2 != null) {
                                Bitmap bm3 = (Bitmap)bm2.Clone();
                                previewControl.FitPicture(bm3, true, false, false);
                                System.Windows.Forms.Application.DoEvents();
                                int i = 1;
                                bool b = false;
                                bm3 = vectorize.Step2_ColorSegments(bm2, i, out b);
                                // Segmentation runs passes 1, 2, 3 and so on until a pass returns
                                // no bitmap or reports through b that it is finished. Each
                                // intermediate bitmap is shown as it arrives.
                                while(bm3 != null && !b) {
                                    previewControl.FitPicture(bm3, true, false, false);
                                    System.Windows.Forms.Application.DoEvents();
                                    bm3 = vectorize.Step2_ColorSegments(bm2, ++i, out b);
                                }
                            }
                        }
                        vectorize.Step3_Polygons(bm);
                        this.dstImg = vectorize.Step4_DrawPolygons(bm);
                    }
                }
            }
            catch {
                this.dstImg = (Bitmap)orgImg.Clone();
            }
            previewControl.FitPicture(dstImg, true, false, addToHistory);                              
        }

        /// <summary>
        /// Gives each grid cell a palette from bw's selected colour sets, row by row, starting over
        /// when the list runs out. A 3 by 2 grid with 4 sets gives 0, 1, 2 in the first row and 3,
        /// 0, 1 in the second.
        /// </summary>
        private void SetPopArtColors() {
            List<Color[]> l = this.bw.GetSelectedColors();
            int cnt = 0;
            for (int j = 0; j < this.trackHeight.Value; j++) {
                for (int i = 0; i < this.trackWidth.Value; i++) {
                    vectorize.SetPopArtPalette(i, j, l[cnt]);
                    vectorize.SetPopArtPalette(i, j, true);
                    ++cnt;
                    if(cnt >= l.Count) cnt = 0;
                }
            }
        }

        /// <summary>
        /// Exports the vectorize layers as SVG to path, with the background colour. The last
        /// argument is whether the vectorize spacing is above zero. Does nothing unless vectorizing
        /// is on. The cursor is reset to the default afterwards, not to its earlier value.
        /// </summary>
        private void btnExportAsSVG_Click(object sender, EventArgs e) {
            if(!this.chkVectorize.Checked) return;
            this.Cursor = Cursors.WaitCursor;
            try {                
                MyImage.ExportAsSVG(
                    this, 
                    this.path,
                    this.vectorize.GetLayerInfo(this.language, true),
                    this.vectorize.GetSize(),
                    this.vectorize.info.Color1,
                    this.vectorize.GetSpace() > 0,
                    this.staticVariables
                );
            }
            catch(Exception exc) {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
            this.Cursor = Cursors.Default;
        }
        #endregion vectorize

        /// <summary>
        /// Leaves collage mode; Init then rebuilds the tabs and controls for the grid before
        /// rendering.
        /// </summary>
        private void btnGrid_Click(object sender, EventArgs e) {
            this.isCollage = false;
            Init(this.bw);
            Apply();
        }

        /// <summary>
        /// Enters collage mode. Effect photos are copied into the collage once per Init, unless
        /// that has already been done or the form is in batch mode.
        /// </summary>
        private void btnCollage_Click(object sender, EventArgs e) {
            this.isCollage = true;
            if(!this.collageControlCopyMade && !IsBatch) {
                this.collageControl.CopyEffectPhotos(true);
                this.collageControlCopyMade = true;
            }
            Init(this.bw);
            // In collage mode the tabs are General and Collage, so index 1 opens the collage
            // settings.
            this.tabControlWarhol.SelectedIndex = 1;
            Apply();

        }
        #endregion events
    }
}
