/*
 * A three-step wizard dialog that builds a list of animation frames running from a first image to
 * a last frame, which is a second image, a filtered copy of the first, or a solid colour. The step
 * field picks the page: SetStatus shows panelFameCount at step 0 (type, frame count, duration,
 * direction) and panelImage at step 1 (first and last frame). At step 2 it hides both, which
 * leaves the transition controls and the preview that sit on the form itself. Loaded images are
 * kept both full size (srcImg, dstImg) and as thumbnails (the _s fields). Bitmaps renders the
 * frames from either set: the preview uses the thumbnails through a one-shot timerPreview and a
 * repeating timerFrame, and callers can ask for the full-size set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using RenleZa;
using AdobeColorPicker;
using PopArtLibrary;
using Velnefen.Controls;

namespace Velnefen
{
	/// <summary>
	/// Animation Wizard
	/// </summary>
	public class AnimationWizardForm : Form
	{
		/// <summary>
		/// Stays -1 until Init copies the language from the shared static variables.
		/// </summary>
		private int language = -1;
		/// <summary>
		/// Set while the constructor fills the combo boxes, so their SelectedIndexChanged handlers
		/// return early instead of checking a radio and starting a preview.
		/// </summary>
		private bool updating = false;
		/// <summary>
		/// Table built by Util.InitDuration and indexed by listDuration.SelectedIndex; Preview uses
		/// the selected entry directly as the frame timer interval in milliseconds.
		/// </summary>
		private int[] duration = null;
		/// <summary>
		/// Current wizard page, kept between 0 and 2 by the Back and Next handlers; prevStep holds
		/// the value from the last SetStatus call so forward moves can be told apart from backward
		/// ones.
		/// </summary>
		private int step = 0;
		private int prevStep = 0;
		/// <summary>
		/// Icons painted by Transition_DrawItem, indexed by combo item index; the push combo reuses
		/// bmSlide.
		/// </summary>
		private Bitmap[] bmEdge = null;
		private Bitmap[] bmSlide = null;
		private Bitmap[] bmStretch = null;
		/// <summary>
		/// Full-size first-frame image; srcImg_s is its thumbnail sized for panelImage1 and is the
		/// source for the preview, effect and colour thumbnails.
		/// </summary>
		private Bitmap srcImg = null;
		private Bitmap srcImg_s = null;
		/// <summary>
		/// Full-size last-frame image from the second Browse button; dstImg_s is its thumbnail.
		/// </summary>
		private Bitmap dstImg = null;
		private Bitmap dstImg_s = null;
		/// <summary>
		/// Last-frame thumbnails shown in picImage2 in effect and colour mode; each is rebuilt and
		/// the old bitmap disposed when the source or setting changes.
		/// </summary>
		private Bitmap effectImg_s = null;
		private Bitmap colorImg_s = null;
		/// <summary>
		/// Created once and reused by btnColor_Click, which passes it the current colour each time.
		/// </summary>
		private ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);
		/// <summary>
		/// Frames the preview is cycling through, owned by this form and disposed when Preview
		/// replaces them; previewIndex is the next frame timerFrame_Tick will show.
		/// </summary>
		private Bitmap[] previewImg = null;
		private int previewIndex = 0;
		private Button helpButton;
		private Button cancelButton;
		private Button okButton;
		private ComboBox cmbFrameCount;
		private Label lblNumberOfFrames;
		private Label lblDuration;
		private Label lblSeconds;
		public ComboBox listDuration;
		private Panel panelImage1;
		private Panel panelImage2;
		private RadioButton radioArtisticEffect;
		private RadioButton radioTwoImages;
		private Button btnNext;
		private RadioButton radioSolidColor;
		private PictureBox picSolidColor;
		private Button btnBrowse2;
		public TextBox txtImage2;
		private Button btnBack;
		private Panel panel1;
		private PictureBox picArtisticEffects;
		private Button btnBrowse1;
		public TextBox txtImage1;
		private Label lblFirstFrame;
		private Panel panelFameCount;
		private Label lblSelectFrameCount;
		private Label lblSelectFrameCountDescription;
		private EffectControl effectControl;
		private RadioButton radioForward;
		private RadioButton radioForwardBackward;
		private Label lblSelectTransitionEffect;
		/// <summary>
		/// These four arrays map a combo's SelectedIndex to a TransitionEffect, so each array must
		/// have at least as many entries as its combo has items (10, 4, 4 and 2).
		/// </summary>
		private TransitionEffect[] edge = { TransitionEffect.EDGE_RSTRIPE, TransitionEffect.EDGE_LSTRIPE, TransitionEffect.EDGE_BSTRIPE, TransitionEffect.EDGE_TSTRIPE, TransitionEffect.EDGE_DSTRIPE, TransitionEffect.EDGE_BLINDS, TransitionEffect.EDGE_VBLINDS, TransitionEffect.EDGE_BOX, TransitionEffect.EDGE_CROSS, TransitionEffect.EDGE_CORNER };
		private TransitionEffect[] slide = { TransitionEffect.SLIDE_LEFT, TransitionEffect.SLIDE_RIGHT, TransitionEffect.SLIDE_TOP, TransitionEffect.SLIDE_BOTTOM };
		private TransitionEffect[] push = { TransitionEffect.PUSH_LEFT, TransitionEffect.PUSH_RIGHT, TransitionEffect.PUSH_TOP, TransitionEffect.PUSH_BOTTOM };
		private TransitionEffect[] stretch = { TransitionEffect.STRETCH_H, TransitionEffect.STRETCH_V };
		private ComboBox cmbEdge;
		private RadioButton radioFade;
		private RadioButton radioEdge;
		private RadioButton radioEffect;
		private RadioButton radioImage;
		private RadioButton radioColor;
		private Button btnColor;
		private Panel panel2;
		private Panel panelImage;
		private Label lblSelectFirstLastFrame;
		private Label lblLastFrame;
		private RadioButton radioPush;
		private RadioButton radioSlide;
		private ComboBox cmbPush;
		private ComboBox cmbSlide;
		private PictureBox pictureTwoImages;
		private Panel panelPreview;
		private Label lblPreview;
		private Timer timerPreview;
		private Timer timerFrame;
		private PictureBox picPreview;
		private ComboBox cmbStretch;
		private RadioButton radioStretch;
		private Panel panel3;
		private Panel panel4;
		private IContainer components;
		private PreviewPicture picImage1;
		private PreviewPicture picImage2;
		
		/// <summary>
		/// Loads the icons and fills the combo boxes with updating set; Init must still be called
		/// afterwards to set the localised texts and show the first page.
		/// </summary>
		public AnimationWizardForm()
		{
			InitializeComponent();
			
			RenleZa.SortTabIndex sort = new RenleZa.SortTabIndex();
			sort.Sort(this);
			
			RenleZa.Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.ANIMATION_WIZARD);
			
			// Keeps the SelectedIndex assignments below from running the combo handlers, which
			// would check a transition radio and enable the preview timer.
			updating = true;
			try
			{
				Width = 800;
				
				// Both step panels fill the client area on top of the transition controls;
				// SetStatus then shows at most one of them, and the controls underneath become
				// visible on step 2.
				panelImage.Dock = panelFameCount.Dock = DockStyle.Fill;
				panelFameCount.BringToFront();
				panelImage.BringToFront();

				// Item i holds the frame count i + 2, which Bitmaps relies on: index 8 selects 10
				// frames.
				for (int frame = 2; frame <= 1000; frame++)
				{
					cmbFrameCount.Items.Add(frame.ToString());
				}
				cmbFrameCount.SelectedIndex = 8;
				duration = Util.InitDuration(listDuration, 200, 5);

				System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
				bmEdge = new Bitmap[10];				
				bmEdge[0] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.lstripes.bmp");
				bmEdge[1] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.rstripes.bmp");
				bmEdge[2] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.tstripes.bmp");
				bmEdge[3] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.bstripes.bmp");
				bmEdge[4] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.dstripes.bmp");
				bmEdge[5] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.vline.bmp");
				bmEdge[6] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.hline.bmp");
				bmEdge[7] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.box.bmp");
				bmEdge[8] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.cross.bmp");
				bmEdge[9] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.corner.bmp");
				bmSlide = new Bitmap[4];
				bmSlide[0] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.left.bmp");
				bmSlide[1] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.right.bmp");
				bmSlide[2] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.top.bmp");
				bmSlide[3] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.bottom.bmp");
				bmStretch = new Bitmap[2];
				bmStretch[0] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.vline.bmp");
				bmStretch[1] = RenleZa.MyImage.FromResource(myAssembly, "Velnefen.Animation.Transitions.hline.bmp");
				
				// Clear drops the designer's placeholder items; each item text is just its index,
				// and the owner-draw handler paints the matching icon instead of the text.
				cmbEdge.Items.Clear();
				cmbSlide.Items.Clear();
				cmbPush.Items.Clear();
				cmbStretch.Items.Clear();
				for (int transition = 0; transition < bmEdge.Length; transition++)
				{
					cmbEdge.Items.Add(transition.ToString());
				}
				for (int transition = 0; transition < bmSlide.Length; transition++)
				{
					cmbSlide.Items.Add(transition.ToString());
				}
				// Push uses the slide icon count (4), which matches the four entries in the push
				// array.
				for (int transition = 0; transition < bmSlide.Length; transition++)
				{
					cmbPush.Items.Add(transition.ToString());
				}
				for (int transition = 0; transition < bmStretch.Length; transition++)
				{
					cmbStretch.Items.Add(transition.ToString());
				}
				cmbEdge.SelectedIndex = 0;
				cmbSlide.SelectedIndex = 0;
				cmbPush.SelectedIndex = 0;
				cmbStretch.SelectedIndex = 0;
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			// Reset outside the try so the combo handlers work again even if loading failed.
			updating = false;
		}
		
		/// <summary>
		/// Applies the shared language to every caption, initialises the effect control and shows
		/// the first page; call before showing the dialog.
		/// </summary>
		public void Init()
		{
			this.language = ToolTipForm.staticVariables.language;
			
			helpButton.Text = RenleZa.LP.Text(language, LanguageItem.HELP);
			cancelButton.Text = RenleZa.LP.Text(language, LanguageItem.CANCEL);
			btnBack.Text = "< " + RenleZa.LP.Text(language, LanguageItem.BACK);
			btnNext.Text = RenleZa.LP.Text(language, LanguageItem.NEXT) + " >";
			okButton.Text = RenleZa.LP.Text(language, LanguageItem.FINISH); // Finish
			
			radioTwoImages.Text = RenleZa.LP.Text(language, LanguageItem.IMAGE); // Two images
			radioArtisticEffect.Text = RenleZa.LP.Text(language, LanguageItem.EFFECT); // Artistic effect
			radioSolidColor.Text = RenleZa.LP.Text(language, LanguageItem.COLOR); // Solid color
			
			lblSelectFrameCount.Text = RenleZa.LP.Text(language, LanguageItem.ANIMATION_WIZARD_SELECT_FRAME_COUNT_TEXT);
			lblSelectFrameCountDescription.Text = RenleZa.LP.Text(language, LanguageItem.ANIMATION_WIZARD_SELECT_FRAME_COUNT_DESCRIPTION_TEXT);
			lblNumberOfFrames.Text = RenleZa.LP.Text(language, LanguageItem.NUMBER_OF_FRAMES);
			lblDuration.Text = RenleZa.LP.Text(language, LanguageItem.DURATION);
			lblSeconds.Text = RenleZa.LP.Text(language, LanguageItem.SECONDS);
			radioForward.Text = btnBrowse2.Text = RenleZa.LP.Text(language, LanguageItem.ANIMATION_WIZARD_FORWARD_ONLY); // Create forward animation only
			radioForwardBackward.Text = btnBrowse2.Text = RenleZa.LP.Text(language, LanguageItem.ANIMATION_WIZARD_FORWARD_BACKWARD); // Create forward and backward animation
			
			lblSelectFirstLastFrame.Text = RenleZa.LP.Text(language, LanguageItem.ANIMATION_WIZARD_SELECT_FIRST_LAST_FRAME_TEXT);
			lblFirstFrame.Text = RenleZa.LP.Text(language, LanguageItem.FIRST_FRAME);
			lblLastFrame.Text = RenleZa.LP.Text(language, LanguageItem.LAST_FRAME);
			radioImage.Text = RenleZa.LP.Text(language, LanguageItem.IMAGE);
			radioEffect.Text = RenleZa.LP.Text(language, LanguageItem.EFFECT);
			radioColor.Text = RenleZa.LP.Text(language, LanguageItem.COLOR);
			
			btnBrowse1.Text = btnBrowse2.Text = RenleZa.LP.Text(language, LanguageItem.BUTTON_BROWSE);
			lblSelectTransitionEffect.Text = RenleZa.LP.Text(language, LanguageItem.ANIMATION_WIZARD_SELECT_TRANSITION_EFFECT_TEXT);
			radioFade.Text = RenleZa.LP.Text(language, LanguageItem.FADE);
			radioEdge.Text = RenleZa.LP.Text(language, LanguageItem.EDGE_WIPE);
			radioSlide.Text = RenleZa.LP.Text(language, LanguageItem.SLIDE);
			radioPush.Text = RenleZa.LP.Text(language, LanguageItem.PUSH);
			radioStretch.Text = RenleZa.LP.Text(language, LanguageItem.STRETCH);
			
			lblPreview.Text = RenleZa.LP.Text(language, LanguageItem.PREVIEW);

			Text = RenleZa.LP.Name(language, EffectType.ANIMATION_WIZARD);
			
			effectControl.Init(-1);
			SetStatus();
		}

		/// <summary>
		/// Returns all frames, with the first image at index 0 and the last frame at
		/// forwardOnlyFrames, or null when no image is loaded or an error occurs. With thumbs true
		/// it works on thumbnails and caps the count at 50 frames. Example, forward only with 10
		/// frames: forwardOnlyFrames is 9, index 9 holds the end frame and indices 1 to 8 are
		/// transitions.
		/// </summary>
		public Bitmap[] Bitmaps(bool thumbs)
		{
			try
			{
				if (srcImg == null && dstImg == null)
					return null;
				
				// With only a last image loaded, a first image is made from it with
				// MyImage.NewImage and stored in srcImg and srcImg_s, so later calls reuse it.
				if (srcImg == null)
				{
					srcImg_s = MyImage.NewImage(dstImg_s);
					srcImg = MyImage.NewImage(dstImg);
				}
				
				int frames = cmbFrameCount.SelectedIndex + 2;
				if (thumbs)
					frames = Math.Min(50, frames);
				// Forward and backward: an odd count is rounded up and half is the forward part.
				// Example, 9 frames becomes 10, forwardOnlyFrames is 5, indices 0 to 5 run forward
				// and 6 to 9 copy 4 down to 1, so the loop returns smoothly to index 0.
				int forwardOnlyFrames = frames - 1;
				if (ForwardBackward)
				{
					if (frames % 2 == 1)
						frames++;
					forwardOnlyFrames = frames / 2;
				}
				
				Bitmap srcBitmap = null;
				Bitmap dstBitmap = null;
				if (thumbs)
					srcBitmap = srcImg_s;
				else
					srcBitmap = srcImg;
				
				Bitmap[] bitmaps = new Bitmap[frames];
				bitmaps[0] = MyImage.Clone(srcBitmap);
				
				// Chooses the last frame by the step-1 mode: a solid colour image the size of the
				// first frame, the effect filter applied to it, or a clone of the second image; if
				// none applies, a white image of the same size is used.
				if (radioColor.Checked)
					dstBitmap = MyImage.NewImage(bitmaps[0], btnColor.BackColor);
				else if (radioEffect.Checked)
					dstBitmap = Filter.Apply(bitmaps[0]);
				else if (radioImage.Checked)
				{
					if (thumbs)
						dstBitmap = MyImage.Clone(dstImg_s);
					else
						dstBitmap = MyImage.Clone(dstImg);
				}
				if (dstBitmap == null)
					dstBitmap = MyImage.NewImage(bitmaps[0], Color.White);

				// The transition needs both endpoints the same size. If one image fits inside the
				// other, ScaleSmart rebuilds the one being replaced to match. Otherwise both are
				// scaled to the smaller width and smaller height: 300x100 with 200x150 gives
				// 200x100.
				if (srcBitmap.Width != dstBitmap.Width || srcBitmap.Height != dstBitmap.Height)
				{
					if (srcBitmap.Width <= dstBitmap.Width && srcBitmap.Height <= dstBitmap.Height)
					{
						Bitmap tmp = MyImage.ScaleSmart(srcBitmap, dstBitmap);
						dstBitmap.Dispose();
						dstBitmap = tmp;
					}
					else if (srcBitmap.Width >= dstBitmap.Width && srcBitmap.Height >= dstBitmap.Height)
					{
						Bitmap tmp = MyImage.ScaleSmart(dstBitmap, srcBitmap);
						bitmaps[0].Dispose();
						bitmaps[0] = tmp;
					}
					else
					{
						int newWidth = Math.Min(srcBitmap.Width, dstBitmap.Width);
						int newHeight = Math.Min(srcBitmap.Height, dstBitmap.Height);
						Bitmap bitmap1 = MyImage.ScaleSmart(srcBitmap, newWidth, newHeight);
						Bitmap bitmap2 = MyImage.ScaleSmart(dstBitmap, newWidth, newHeight);
						bitmaps[0].Dispose();
						bitmaps[0] = bitmap1;
						dstBitmap.Dispose();
						dstBitmap = bitmap2;
					}
				}
				
				bitmaps[forwardOnlyFrames] = dstBitmap;
				if (bitmaps[0] == null || bitmaps[forwardOnlyFrames] == null)
				{
					return null;
				}
				// Each intermediate frame is computed from the two endpoint bitmaps, given its
				// position frame out of forwardOnlyFrames and the effect chosen on step 2.
				Transition transition = new Transition(this.TransitionEffect);
				
				for (int frame = 1; frame < forwardOnlyFrames; frame++)
				{
					bitmaps[frame] = transition.Apply(bitmaps[0], bitmaps[forwardOnlyFrames], frame, forwardOnlyFrames);
				}

				if (ForwardBackward)
				{
					// Copies rather than shares bitmaps, so disposing each element of the array,
					// as Preview does, never disposes the same bitmap twice.
					for (int frame = 1; frame < forwardOnlyFrames; frame++)
					{
						bitmaps[forwardOnlyFrames + frame] = MyImage.Clone(bitmaps[forwardOnlyFrames - frame]);
					}
				}
				
				return bitmaps;
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			return null;
		}
		
		/// <summary>
		/// Reads the duration table entry for the selected list item.
		/// </summary>
		public int Duration
		{
			get
			{ return this.duration[this.listDuration.SelectedIndex]; }
		}
		
		/// <summary>
		/// The first checked transition radio decides the result, and its combo index selects the
		/// variant. When no radio is checked, or the lookup throws (for example with SelectedIndex
		/// -1), FADE is returned after the error is reported.
		/// </summary>
		private TransitionEffect TransitionEffect
		{
			get
			{
				try
				{
					if (this.radioFade.Checked)
						return TransitionEffect.FADE;
					if (this.radioEdge.Checked)
						return (this.edge[this.cmbEdge.SelectedIndex]);
					if (this.radioSlide.Checked)
						return (this.slide[this.cmbSlide.SelectedIndex]);
					if (this.radioPush.Checked)
						return (this.push[this.cmbPush.SelectedIndex]);
					if (this.radioStretch.Checked)
						return (this.stretch[this.cmbStretch.SelectedIndex]);
				}
				catch (Exception exc)
				{
					RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
				}
				return TransitionEffect.FADE;
			}
		}
		
		private bool ForwardBackward
		{
			get
			{ return this.radioForwardBackward.Checked; }
		}
		
		/// <summary>
		/// Filter currently chosen in the effect control; SetEffectImg checks it for null before
		/// use.
		/// </summary>
		private RenleZa.IFilter Filter
		{
			get
			{ return this.effectControl.Filter; }
		}
		
		/// <summary>
		/// Disposes the designer container, which owns the two timers created with it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Designer-generated layout: the transition radios, combos and preview are placed on the
		/// form itself, behind the two step panels that the constructor docks to fill.
		/// </summary>
		private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnimationWizardForm));
            this.helpButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.panelImage1 = new System.Windows.Forms.Panel();
            this.picImage1 = new RenleZa.PreviewPicture();
            this.listDuration = new System.Windows.Forms.ComboBox();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.lblDuration = new System.Windows.Forms.Label();
            this.lblNumberOfFrames = new System.Windows.Forms.Label();
            this.cmbFrameCount = new System.Windows.Forms.ComboBox();
            this.btnBrowse2 = new System.Windows.Forms.Button();
            this.txtImage2 = new System.Windows.Forms.TextBox();
            this.panelImage2 = new System.Windows.Forms.Panel();
            this.picImage2 = new RenleZa.PreviewPicture();
            this.pictureTwoImages = new System.Windows.Forms.PictureBox();
            this.picArtisticEffects = new System.Windows.Forms.PictureBox();
            this.picSolidColor = new System.Windows.Forms.PictureBox();
            this.radioSolidColor = new System.Windows.Forms.RadioButton();
            this.radioArtisticEffect = new System.Windows.Forms.RadioButton();
            this.radioTwoImages = new System.Windows.Forms.RadioButton();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnBrowse1 = new System.Windows.Forms.Button();
            this.txtImage1 = new System.Windows.Forms.TextBox();
            this.lblFirstFrame = new System.Windows.Forms.Label();
            this.panelFameCount = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.radioForward = new System.Windows.Forms.RadioButton();
            this.radioForwardBackward = new System.Windows.Forms.RadioButton();
            this.lblSelectFrameCountDescription = new System.Windows.Forms.Label();
            this.lblSelectFrameCount = new System.Windows.Forms.Label();
            this.lblSelectTransitionEffect = new System.Windows.Forms.Label();
            this.cmbEdge = new System.Windows.Forms.ComboBox();
            this.radioFade = new System.Windows.Forms.RadioButton();
            this.radioEdge = new System.Windows.Forms.RadioButton();
            this.radioEffect = new System.Windows.Forms.RadioButton();
            this.radioImage = new System.Windows.Forms.RadioButton();
            this.radioColor = new System.Windows.Forms.RadioButton();
            this.btnColor = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panelImage = new System.Windows.Forms.Panel();
            this.lblLastFrame = new System.Windows.Forms.Label();
            this.lblSelectFirstLastFrame = new System.Windows.Forms.Label();
            this.radioPush = new System.Windows.Forms.RadioButton();
            this.radioSlide = new System.Windows.Forms.RadioButton();
            this.cmbPush = new System.Windows.Forms.ComboBox();
            this.cmbSlide = new System.Windows.Forms.ComboBox();
            this.panelPreview = new System.Windows.Forms.Panel();
            this.picPreview = new System.Windows.Forms.PictureBox();
            this.lblPreview = new System.Windows.Forms.Label();
            this.timerPreview = new System.Windows.Forms.Timer(this.components);
            this.timerFrame = new System.Windows.Forms.Timer(this.components);
            this.cmbStretch = new System.Windows.Forms.ComboBox();
            this.radioStretch = new System.Windows.Forms.RadioButton();
            this.effectControl = new Velnefen.Controls.EffectControl();
            this.panelImage1.SuspendLayout();
            this.panelImage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTwoImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picArtisticEffects)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSolidColor)).BeginInit();
            this.panel1.SuspendLayout();
            this.panelFameCount.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panelImage.SuspendLayout();
            this.panelPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // helpButton
            // 
            this.helpButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.helpButton.Location = new System.Drawing.Point(512, 12);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(100, 28);
            this.helpButton.TabIndex = 60;
            this.helpButton.Text = "Help";
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cancelButton.Location = new System.Drawing.Point(408, 12);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 28);
            this.cancelButton.TabIndex = 59;
            this.cancelButton.Text = "Cancel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.okButton.Location = new System.Drawing.Point(272, 12);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 28);
            this.okButton.TabIndex = 58;
            this.okButton.Text = "Finish";
            this.okButton.Visible = false;
            // 
            // panelImage1
            // 
            this.panelImage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelImage1.Controls.Add(this.picImage1);
            this.panelImage1.Location = new System.Drawing.Point(20, 112);
            this.panelImage1.Name = "panelImage1";
            this.panelImage1.Size = new System.Drawing.Size(160, 160);
            this.panelImage1.TabIndex = 7;
            // 
            // picImage1
            // 
            this.picImage1.Image = null;
            this.picImage1.Location = new System.Drawing.Point(10, 9);
            this.picImage1.Name = "picImage1";
            this.picImage1.Size = new System.Drawing.Size(76, 74);
            this.picImage1.TabIndex = 7;
            // 
            // listDuration
            // 
            this.listDuration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listDuration.Location = new System.Drawing.Point(168, 46);
            this.listDuration.Name = "listDuration";
            this.listDuration.Size = new System.Drawing.Size(67, 28);
            this.listDuration.TabIndex = 75;
            // 
            // lblSeconds
            // 
            this.lblSeconds.AutoSize = true;
            this.lblSeconds.Location = new System.Drawing.Point(245, 51);
            this.lblSeconds.Name = "lblSeconds";
            this.lblSeconds.Size = new System.Drawing.Size(64, 20);
            this.lblSeconds.TabIndex = 74;
            this.lblSeconds.Text = "Seconds";
            // 
            // lblDuration
            // 
            this.lblDuration.AutoSize = true;
            this.lblDuration.Location = new System.Drawing.Point(10, 51);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new System.Drawing.Size(67, 20);
            this.lblDuration.TabIndex = 73;
            this.lblDuration.Text = "Duration";
            // 
            // lblNumberOfFrames
            // 
            this.lblNumberOfFrames.AutoSize = true;
            this.lblNumberOfFrames.Location = new System.Drawing.Point(10, 14);
            this.lblNumberOfFrames.Name = "lblNumberOfFrames";
            this.lblNumberOfFrames.Size = new System.Drawing.Size(130, 20);
            this.lblNumberOfFrames.TabIndex = 72;
            this.lblNumberOfFrames.Text = "Number of frames";
            // 
            // cmbFrameCount
            // 
            this.cmbFrameCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFrameCount.Location = new System.Drawing.Point(168, 9);
            this.cmbFrameCount.Name = "cmbFrameCount";
            this.cmbFrameCount.Size = new System.Drawing.Size(67, 28);
            this.cmbFrameCount.TabIndex = 70;
            // 
            // btnBrowse2
            // 
            this.btnBrowse2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnBrowse2.Location = new System.Drawing.Point(448, 16);
            this.btnBrowse2.Name = "btnBrowse2";
            this.btnBrowse2.Size = new System.Drawing.Size(100, 28);
            this.btnBrowse2.TabIndex = 139;
            this.btnBrowse2.Text = "Browse...";
            this.btnBrowse2.Click += new System.EventHandler(this.btnBrowse2_Click);
            // 
            // txtImage2
            // 
            this.txtImage2.Enabled = false;
            this.txtImage2.Location = new System.Drawing.Point(108, 18);
            this.txtImage2.Name = "txtImage2";
            this.txtImage2.Size = new System.Drawing.Size(316, 27);
            this.txtImage2.TabIndex = 140;
            // 
            // panelImage2
            // 
            this.panelImage2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelImage2.Controls.Add(this.picImage2);
            this.panelImage2.Location = new System.Drawing.Point(20, 316);
            this.panelImage2.Name = "panelImage2";
            this.panelImage2.Size = new System.Drawing.Size(160, 160);
            this.panelImage2.TabIndex = 141;
            // 
            // picImage2
            // 
            this.picImage2.Image = null;
            this.picImage2.Location = new System.Drawing.Point(10, 9);
            this.picImage2.Name = "picImage2";
            this.picImage2.Size = new System.Drawing.Size(76, 74);
            this.picImage2.TabIndex = 6;
            // 
            // pictureTwoImages
            // 
            this.pictureTwoImages.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureTwoImages.Image = ((System.Drawing.Image)(resources.GetObject("pictureTwoImages.Image")));
            this.pictureTwoImages.Location = new System.Drawing.Point(20, 212);
            this.pictureTwoImages.Name = "pictureTwoImages";
            this.pictureTwoImages.Size = new System.Drawing.Size(102, 77);
            this.pictureTwoImages.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureTwoImages.TabIndex = 147;
            this.pictureTwoImages.TabStop = false;
            this.pictureTwoImages.Click += new System.EventHandler(this.pictureTwoImages_Click);
            // 
            // picArtisticEffects
            // 
            this.picArtisticEffects.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picArtisticEffects.Image = ((System.Drawing.Image)(resources.GetObject("picArtisticEffects.Image")));
            this.picArtisticEffects.Location = new System.Drawing.Point(20, 300);
            this.picArtisticEffects.Name = "picArtisticEffects";
            this.picArtisticEffects.Size = new System.Drawing.Size(102, 77);
            this.picArtisticEffects.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picArtisticEffects.TabIndex = 142;
            this.picArtisticEffects.TabStop = false;
            this.picArtisticEffects.Click += new System.EventHandler(this.picArtisticEffects_Click);
            // 
            // picSolidColor
            // 
            this.picSolidColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picSolidColor.Image = ((System.Drawing.Image)(resources.GetObject("picSolidColor.Image")));
            this.picSolidColor.Location = new System.Drawing.Point(20, 388);
            this.picSolidColor.Name = "picSolidColor";
            this.picSolidColor.Size = new System.Drawing.Size(102, 77);
            this.picSolidColor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picSolidColor.TabIndex = 8;
            this.picSolidColor.TabStop = false;
            this.picSolidColor.Click += new System.EventHandler(this.picSolidColor_Click);
            // 
            // radioSolidColor
            // 
            this.radioSolidColor.AutoSize = true;
            this.radioSolidColor.Location = new System.Drawing.Point(155, 416);
            this.radioSolidColor.Name = "radioSolidColor";
            this.radioSolidColor.Size = new System.Drawing.Size(66, 24);
            this.radioSolidColor.TabIndex = 2;
            this.radioSolidColor.Text = "Color";
            this.radioSolidColor.UseVisualStyleBackColor = true;
            // 
            // radioArtisticEffect
            // 
            this.radioArtisticEffect.AutoSize = true;
            this.radioArtisticEffect.Location = new System.Drawing.Point(155, 328);
            this.radioArtisticEffect.Name = "radioArtisticEffect";
            this.radioArtisticEffect.Size = new System.Drawing.Size(68, 24);
            this.radioArtisticEffect.TabIndex = 1;
            this.radioArtisticEffect.Text = "Effect";
            this.radioArtisticEffect.UseVisualStyleBackColor = true;
            // 
            // radioTwoImages
            // 
            this.radioTwoImages.AutoSize = true;
            this.radioTwoImages.Checked = true;
            this.radioTwoImages.Location = new System.Drawing.Point(156, 240);
            this.radioTwoImages.Name = "radioTwoImages";
            this.radioTwoImages.Size = new System.Drawing.Size(72, 24);
            this.radioTwoImages.TabIndex = 0;
            this.radioTwoImages.TabStop = true;
            this.radioTwoImages.Text = "Image";
            this.radioTwoImages.UseVisualStyleBackColor = true;
            // 
            // btnNext
            // 
            this.btnNext.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnNext.Location = new System.Drawing.Point(272, 12);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(100, 28);
            this.btnNext.TabIndex = 143;
            this.btnNext.Text = "Next >";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnBack
            // 
            this.btnBack.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnBack.Location = new System.Drawing.Point(168, 12);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(100, 28);
            this.btnBack.TabIndex = 144;
            this.btnBack.Text = "< Back";
            this.btnBack.Visible = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.helpButton);
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.btnBack);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Controls.Add(this.btnNext);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 500);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1538, 53);
            this.panel1.TabIndex = 145;
            // 
            // btnBrowse1
            // 
            this.btnBrowse1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnBrowse1.Location = new System.Drawing.Point(656, 176);
            this.btnBrowse1.Name = "btnBrowse1";
            this.btnBrowse1.Size = new System.Drawing.Size(100, 28);
            this.btnBrowse1.TabIndex = 88;
            this.btnBrowse1.Text = "Browse...";
            this.btnBrowse1.Click += new System.EventHandler(this.btnBrowse1_Click);
            // 
            // txtImage1
            // 
            this.txtImage1.Enabled = false;
            this.txtImage1.Location = new System.Drawing.Point(196, 176);
            this.txtImage1.Name = "txtImage1";
            this.txtImage1.Size = new System.Drawing.Size(444, 27);
            this.txtImage1.TabIndex = 89;
            // 
            // lblFirstFrame
            // 
            this.lblFirstFrame.AutoSize = true;
            this.lblFirstFrame.Location = new System.Drawing.Point(20, 84);
            this.lblFirstFrame.Name = "lblFirstFrame";
            this.lblFirstFrame.Size = new System.Drawing.Size(81, 20);
            this.lblFirstFrame.TabIndex = 138;
            this.lblFirstFrame.Text = "First Frame";
            // 
            // panelFameCount
            // 
            this.panelFameCount.Controls.Add(this.panel4);
            this.panelFameCount.Controls.Add(this.panel3);
            this.panelFameCount.Controls.Add(this.pictureTwoImages);
            this.panelFameCount.Controls.Add(this.picArtisticEffects);
            this.panelFameCount.Controls.Add(this.picSolidColor);
            this.panelFameCount.Controls.Add(this.lblSelectFrameCountDescription);
            this.panelFameCount.Controls.Add(this.radioSolidColor);
            this.panelFameCount.Controls.Add(this.lblSelectFrameCount);
            this.panelFameCount.Controls.Add(this.radioArtisticEffect);
            this.panelFameCount.Controls.Add(this.radioTwoImages);
            this.panelFameCount.Location = new System.Drawing.Point(1312, 40);
            this.panelFameCount.Name = "panelFameCount";
            this.panelFameCount.Size = new System.Drawing.Size(768, 496);
            this.panelFameCount.TabIndex = 146;
            // 
            // panel4
            // 
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Controls.Add(this.lblNumberOfFrames);
            this.panel4.Controls.Add(this.listDuration);
            this.panel4.Controls.Add(this.cmbFrameCount);
            this.panel4.Controls.Add(this.lblSeconds);
            this.panel4.Controls.Add(this.lblDuration);
            this.panel4.Location = new System.Drawing.Point(288, 212);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(466, 83);
            this.panel4.TabIndex = 152;
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.radioForward);
            this.panel3.Controls.Add(this.radioForwardBackward);
            this.panel3.Location = new System.Drawing.Point(288, 308);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(466, 83);
            this.panel3.TabIndex = 151;
            // 
            // radioForward
            // 
            this.radioForward.AutoSize = true;
            this.radioForward.Checked = true;
            this.radioForward.Location = new System.Drawing.Point(10, 14);
            this.radioForward.Name = "radioForward";
            this.radioForward.Size = new System.Drawing.Size(232, 24);
            this.radioForward.TabIndex = 150;
            this.radioForward.TabStop = true;
            this.radioForward.Text = "Create forward animation only";
            this.radioForward.UseVisualStyleBackColor = true;
            // 
            // radioForwardBackward
            // 
            this.radioForwardBackward.AutoSize = true;
            this.radioForwardBackward.Location = new System.Drawing.Point(12, 48);
            this.radioForwardBackward.Name = "radioForwardBackward";
            this.radioForwardBackward.Size = new System.Drawing.Size(297, 24);
            this.radioForwardBackward.TabIndex = 149;
            this.radioForwardBackward.Text = "Create forward and backward animation";
            this.radioForwardBackward.UseVisualStyleBackColor = true;
            // 
            // lblSelectFrameCountDescription
            // 
            this.lblSelectFrameCountDescription.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectFrameCountDescription.Location = new System.Drawing.Point(20, 83);
            this.lblSelectFrameCountDescription.Name = "lblSelectFrameCountDescription";
            this.lblSelectFrameCountDescription.Size = new System.Drawing.Size(732, 115);
            this.lblSelectFrameCountDescription.TabIndex = 147;
            this.lblSelectFrameCountDescription.Text = resources.GetString("lblSelectFrameCountDescription.Text");
            // 
            // lblSelectFrameCount
            // 
            this.lblSelectFrameCount.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectFrameCount.Location = new System.Drawing.Point(20, 20);
            this.lblSelectFrameCount.Name = "lblSelectFrameCount";
            this.lblSelectFrameCount.Size = new System.Drawing.Size(732, 51);
            this.lblSelectFrameCount.TabIndex = 146;
            this.lblSelectFrameCount.Text = "Select the animation type, frame count and duration:";
            this.lblSelectFrameCount.Click += new System.EventHandler(this.lblSelectFrameCount_Click);
            // 
            // lblSelectTransitionEffect
            // 
            this.lblSelectTransitionEffect.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectTransitionEffect.Location = new System.Drawing.Point(24, 23);
            this.lblSelectTransitionEffect.Name = "lblSelectTransitionEffect";
            this.lblSelectTransitionEffect.Size = new System.Drawing.Size(736, 51);
            this.lblSelectTransitionEffect.TabIndex = 149;
            this.lblSelectTransitionEffect.Text = "Select the transition effect:";
            // 
            // cmbEdge
            // 
            this.cmbEdge.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbEdge.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEdge.IntegralHeight = false;
            this.cmbEdge.ItemHeight = 56;
            this.cmbEdge.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3"});
            this.cmbEdge.Location = new System.Drawing.Point(188, 157);
            this.cmbEdge.Name = "cmbEdge";
            this.cmbEdge.Size = new System.Drawing.Size(85, 62);
            this.cmbEdge.TabIndex = 151;
            this.cmbEdge.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbEdge_DrawItem);
            this.cmbEdge.SelectedIndexChanged += new System.EventHandler(this.cmbEdge_SelectedIndexChanged);
            // 
            // radioFade
            // 
            this.radioFade.AutoSize = true;
            this.radioFade.Checked = true;
            this.radioFade.Location = new System.Drawing.Point(29, 99);
            this.radioFade.Name = "radioFade";
            this.radioFade.Size = new System.Drawing.Size(61, 24);
            this.radioFade.TabIndex = 153;
            this.radioFade.TabStop = true;
            this.radioFade.Text = "Fade";
            this.radioFade.UseVisualStyleBackColor = true;
            this.radioFade.CheckedChanged += new System.EventHandler(this.radioFade_CheckedChanged);
            // 
            // radioEdge
            // 
            this.radioEdge.AutoSize = true;
            this.radioEdge.Location = new System.Drawing.Point(29, 176);
            this.radioEdge.Name = "radioEdge";
            this.radioEdge.Size = new System.Drawing.Size(103, 24);
            this.radioEdge.TabIndex = 154;
            this.radioEdge.Text = "Edge Wipe";
            this.radioEdge.UseVisualStyleBackColor = true;
            this.radioEdge.CheckedChanged += new System.EventHandler(this.radioEdge_CheckedChanged);
            // 
            // radioEffect
            // 
            this.radioEffect.AutoSize = true;
            this.radioEffect.Location = new System.Drawing.Point(16, 68);
            this.radioEffect.Name = "radioEffect";
            this.radioEffect.Size = new System.Drawing.Size(68, 24);
            this.radioEffect.TabIndex = 155;
            this.radioEffect.Text = "Effect";
            this.radioEffect.UseVisualStyleBackColor = true;
            this.radioEffect.CheckedChanged += new System.EventHandler(this.radioEffect_CheckedChanged);
            // 
            // radioImage
            // 
            this.radioImage.AutoSize = true;
            this.radioImage.Checked = true;
            this.radioImage.Location = new System.Drawing.Point(16, 20);
            this.radioImage.Name = "radioImage";
            this.radioImage.Size = new System.Drawing.Size(72, 24);
            this.radioImage.TabIndex = 156;
            this.radioImage.TabStop = true;
            this.radioImage.Text = "Image";
            this.radioImage.UseVisualStyleBackColor = true;
            this.radioImage.CheckedChanged += new System.EventHandler(this.radioImage_CheckedChanged);
            // 
            // radioColor
            // 
            this.radioColor.AutoSize = true;
            this.radioColor.Location = new System.Drawing.Point(16, 120);
            this.radioColor.Name = "radioColor";
            this.radioColor.Size = new System.Drawing.Size(66, 24);
            this.radioColor.TabIndex = 157;
            this.radioColor.Text = "Color";
            this.radioColor.UseVisualStyleBackColor = true;
            this.radioColor.CheckedChanged += new System.EventHandler(this.radioColor_CheckedChanged);
            // 
            // btnColor
            // 
            this.btnColor.BackColor = System.Drawing.Color.White;
            this.btnColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnColor.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnColor.Location = new System.Drawing.Point(108, 116);
            this.btnColor.Name = "btnColor";
            this.btnColor.Size = new System.Drawing.Size(28, 28);
            this.btnColor.TabIndex = 158;
            this.btnColor.UseVisualStyleBackColor = true;
            this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.radioImage);
            this.panel2.Controls.Add(this.btnColor);
            this.panel2.Controls.Add(this.txtImage2);
            this.panel2.Controls.Add(this.radioColor);
            this.panel2.Controls.Add(this.btnBrowse2);
            this.panel2.Controls.Add(this.effectControl);
            this.panel2.Controls.Add(this.radioEffect);
            this.panel2.Location = new System.Drawing.Point(196, 316);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(560, 160);
            this.panel2.TabIndex = 159;
            // 
            // panelImage
            // 
            this.panelImage.Controls.Add(this.lblLastFrame);
            this.panelImage.Controls.Add(this.lblSelectFirstLastFrame);
            this.panelImage.Controls.Add(this.panel2);
            this.panelImage.Controls.Add(this.lblFirstFrame);
            this.panelImage.Controls.Add(this.panelImage1);
            this.panelImage.Controls.Add(this.panelImage2);
            this.panelImage.Controls.Add(this.btnBrowse1);
            this.panelImage.Controls.Add(this.txtImage1);
            this.panelImage.Location = new System.Drawing.Point(504, 0);
            this.panelImage.Name = "panelImage";
            this.panelImage.Size = new System.Drawing.Size(768, 496);
            this.panelImage.TabIndex = 160;
            // 
            // lblLastFrame
            // 
            this.lblLastFrame.AutoSize = true;
            this.lblLastFrame.Location = new System.Drawing.Point(20, 292);
            this.lblLastFrame.Name = "lblLastFrame";
            this.lblLastFrame.Size = new System.Drawing.Size(80, 20);
            this.lblLastFrame.TabIndex = 160;
            this.lblLastFrame.Text = "Last Frame";
            // 
            // lblSelectFirstLastFrame
            // 
            this.lblSelectFirstLastFrame.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectFirstLastFrame.Location = new System.Drawing.Point(20, 20);
            this.lblSelectFirstLastFrame.Name = "lblSelectFirstLastFrame";
            this.lblSelectFirstLastFrame.Size = new System.Drawing.Size(736, 51);
            this.lblSelectFirstLastFrame.TabIndex = 150;
            this.lblSelectFirstLastFrame.Text = "Select the first frame and the last frame:";
            // 
            // radioPush
            // 
            this.radioPush.AutoSize = true;
            this.radioPush.Location = new System.Drawing.Point(29, 352);
            this.radioPush.Name = "radioPush";
            this.radioPush.Size = new System.Drawing.Size(60, 24);
            this.radioPush.TabIndex = 161;
            this.radioPush.Text = "Push";
            this.radioPush.UseVisualStyleBackColor = true;
            this.radioPush.CheckedChanged += new System.EventHandler(this.radioPush_CheckedChanged);
            // 
            // radioSlide
            // 
            this.radioSlide.AutoSize = true;
            this.radioSlide.Location = new System.Drawing.Point(29, 264);
            this.radioSlide.Name = "radioSlide";
            this.radioSlide.Size = new System.Drawing.Size(63, 24);
            this.radioSlide.TabIndex = 162;
            this.radioSlide.Text = "Slide";
            this.radioSlide.UseVisualStyleBackColor = true;
            this.radioSlide.CheckedChanged += new System.EventHandler(this.radioSlide_CheckedChanged);
            // 
            // cmbPush
            // 
            this.cmbPush.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbPush.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPush.IntegralHeight = false;
            this.cmbPush.ItemHeight = 56;
            this.cmbPush.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3"});
            this.cmbPush.Location = new System.Drawing.Point(188, 333);
            this.cmbPush.Name = "cmbPush";
            this.cmbPush.Size = new System.Drawing.Size(85, 62);
            this.cmbPush.TabIndex = 165;
            this.cmbPush.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbPush_DrawItem);
            this.cmbPush.SelectedIndexChanged += new System.EventHandler(this.cmbPush_SelectedIndexChanged);
            // 
            // cmbSlide
            // 
            this.cmbSlide.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbSlide.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSlide.IntegralHeight = false;
            this.cmbSlide.ItemHeight = 56;
            this.cmbSlide.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3"});
            this.cmbSlide.Location = new System.Drawing.Point(188, 245);
            this.cmbSlide.Name = "cmbSlide";
            this.cmbSlide.Size = new System.Drawing.Size(85, 62);
            this.cmbSlide.TabIndex = 166;
            this.cmbSlide.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbSlide_DrawItem);
            this.cmbSlide.SelectedIndexChanged += new System.EventHandler(this.cmbSlide_SelectedIndexChanged);
            // 
            // panelPreview
            // 
            this.panelPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPreview.Controls.Add(this.picPreview);
            this.panelPreview.Location = new System.Drawing.Point(432, 127);
            this.panelPreview.Name = "panelPreview";
            this.panelPreview.Size = new System.Drawing.Size(163, 157);
            this.panelPreview.TabIndex = 169;
            // 
            // picPreview
            // 
            this.picPreview.BackColor = System.Drawing.Color.Transparent;
            this.picPreview.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picPreview.ErrorImage")));
            this.picPreview.Location = new System.Drawing.Point(14, 14);
            this.picPreview.Name = "picPreview";
            this.picPreview.Size = new System.Drawing.Size(64, 64);
            this.picPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picPreview.TabIndex = 6;
            this.picPreview.TabStop = false;
            // 
            // lblPreview
            // 
            this.lblPreview.AutoSize = true;
            this.lblPreview.Location = new System.Drawing.Point(432, 100);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(60, 20);
            this.lblPreview.TabIndex = 170;
            this.lblPreview.Text = "Preview";
            // 
            // timerPreview
            // 
            this.timerPreview.Tick += new System.EventHandler(this.timerPreview_Tick);
            // 
            // timerFrame
            // 
            this.timerFrame.Tick += new System.EventHandler(this.timerFrame_Tick);
            // 
            // cmbStretch
            // 
            this.cmbStretch.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbStretch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStretch.IntegralHeight = false;
            this.cmbStretch.ItemHeight = 56;
            this.cmbStretch.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3"});
            this.cmbStretch.Location = new System.Drawing.Point(188, 420);
            this.cmbStretch.Name = "cmbStretch";
            this.cmbStretch.Size = new System.Drawing.Size(85, 62);
            this.cmbStretch.TabIndex = 172;
            this.cmbStretch.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbStretch_DrawItem);
            this.cmbStretch.SelectedIndexChanged += new System.EventHandler(this.cmbStretch_SelectedIndexChanged);
            // 
            // radioStretch
            // 
            this.radioStretch.AutoSize = true;
            this.radioStretch.Location = new System.Drawing.Point(29, 440);
            this.radioStretch.Name = "radioStretch";
            this.radioStretch.Size = new System.Drawing.Size(76, 24);
            this.radioStretch.TabIndex = 171;
            this.radioStretch.Text = "Stretch";
            this.radioStretch.UseVisualStyleBackColor = true;
            this.radioStretch.CheckedChanged += new System.EventHandler(this.radioStretch_CheckedChanged);
            // 
            // effectControl
            // 
            this.effectControl.BackColor = System.Drawing.Color.Transparent;
            this.effectControl.Image = null;
            this.effectControl.Location = new System.Drawing.Point(108, 68);
            this.effectControl.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.effectControl.Name = "effectControl";
            this.effectControl.Size = new System.Drawing.Size(440, 30);
            this.effectControl.TabIndex = 147;
            this.effectControl.FilterChanged += new System.EventHandler(this.effectControl_FilterChanged);
            this.effectControl.SetImage += new System.EventHandler(this.effectControl_SetImage);
            // 
            // AnimationWizardForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1538, 553);
            this.Controls.Add(this.panelFameCount);
            this.Controls.Add(this.panelImage);
            this.Controls.Add(this.cmbStretch);
            this.Controls.Add(this.radioStretch);
            this.Controls.Add(this.lblPreview);
            this.Controls.Add(this.cmbSlide);
            this.Controls.Add(this.cmbPush);
            this.Controls.Add(this.radioSlide);
            this.Controls.Add(this.radioPush);
            this.Controls.Add(this.radioEdge);
            this.Controls.Add(this.radioFade);
            this.Controls.Add(this.lblSelectTransitionEffect);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cmbEdge);
            this.Controls.Add(this.panelPreview);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AnimationWizardForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Animation Wizard";
            this.panelImage1.ResumeLayout(false);
            this.panelImage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureTwoImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picArtisticEffects)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSolidColor)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panelFameCount.ResumeLayout(false);
            this.panelFameCount.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panelImage.ResumeLayout(false);
            this.panelImage.PerformLayout();
            this.panelPreview.ResumeLayout(false);
            this.panelPreview.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		
		private void helpButton_Click(object sender, System.EventArgs e)
		{
			FormMain.ShowHelp(EffectType.ANIMATION_WIZARD);
		}
		
		private void btnBrowse1_Click(object sender, System.EventArgs e)
		{
			OpenFile(1);
		}
		
		private void btnBrowse2_Click(object sender, System.EventArgs e)
		{
			OpenFile(2);
		}
		
		/// <summary>
		/// index 1 loads the first image and index 2 the last. The current path is passed to the
		/// file dialog as a starting point, and an empty result means nothing was chosen. SetStatus
		/// runs afterwards so the Next button reflects the new image.
		/// </summary>
		private void OpenFile(int index)
		{
			Cursor previousCursor = this.Cursor;
			
			try
			{
				string fileName = "";
				if (index == 1)
					fileName = (txtImage1.Text.Length > 0 ? txtImage1.Text : "");
				else
					fileName = (txtImage2.Text.Length > 0 ? txtImage2.Text : "");
				fileName = RenleZa.Utility.OpenFile(fileName);
				if (fileName != "")
				{
					// Repaints the form after the dialog closes, before the slow image load begins
					// under the wait cursor.
					this.Refresh();
					this.Cursor = Cursors.WaitCursor;
					if (index == 1)
					{
						txtImage1.Text = fileName;
						srcImg = RenleZa.MyImage.FromFile(fileName);
						if (srcImg != null)
						{
							try
							{
								// The new thumbnail, 16 pixels smaller than the panel's client
								// area in each direction, is shown first and the old one disposed
								// afterwards, so picImage1 never holds a disposed bitmap.
								Bitmap tmp = this.srcImg_s;
								srcImg_s = MyImage.CreateThumbnail(srcImg, panelImage1.ClientRectangle.Width - 16, panelImage1.ClientRectangle.Height - 16);
								RenleZa.Utility.FitPicture(panelImage1, picImage1, srcImg_s);
								RenleZa.Utility.DisposeImage(ref tmp);
								
								// The effect control gets the full-size image, and the last-frame
								// thumbnail is rebuilt if effect or colour mode is active, since
								// both derive from the first image.
								effectControl.Image = srcImg;
								SetEffectImg();
								SetColorImg();
							}
							catch (Exception exc)
							{
								MyMsgBox.ErrorBoxDev(this, exc);
							}
						}
					}
					else
					{
						txtImage2.Text = fileName;
						dstImg = RenleZa.MyImage.FromFile(fileName);
						
						// Loading a second image switches the last frame to image mode; if the
						// radio was already checked, the explicit SetDstImg call below still
						// refreshes the thumbnail.
						if (!radioImage.Checked)
							radioImage.Checked = true;
						
						SetDstImg();
					}
				}
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			SetStatus();
			this.Cursor = previousCursor;
		}
		
		/// <summary>
		/// Refreshes the last-frame thumbnail in image mode only; with no second image loaded it
		/// clears picImage2. It sizes against panelImage1, which the designer makes the same
		/// 160x160 as panelImage2.
		/// </summary>
		private void SetDstImg()
		{
			Cursor previousCursor = this.Cursor;
			
			try
			{
				if (radioImage.Checked)
				{
					if (dstImg == null)
					{
						picImage2.Image = null;
					}
					else
					{
						this.Cursor = Cursors.WaitCursor;
						
						Bitmap tmp = this.dstImg_s;
						dstImg_s = MyImage.CreateThumbnail(dstImg, panelImage1.ClientRectangle.Width - 16, panelImage1.ClientRectangle.Height - 16);
						RenleZa.Utility.FitPicture(panelImage2, picImage2, dstImg_s);
						RenleZa.Utility.DisposeImage(ref tmp);
					}
				}
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			this.Cursor = previousCursor;
		}
		
		/// <summary>
		/// Applies the current filter to the first-image thumbnail, not the full image, and shows
		/// the result stretched in picImage2. Does nothing until a first image is loaded and effect
		/// mode is selected.
		/// </summary>
		private void SetEffectImg()
		{
			Cursor previousCursor = this.Cursor;
			
			try
			{
				if (this.srcImg_s != null && this.radioEffect.Checked)
				{
					this.Cursor = Cursors.WaitCursor;
					RenleZa.IFilter filter = Filter;
					if (filter != null)
					{
						Bitmap tmp = this.effectImg_s;
						effectImg_s = filter.Apply(srcImg_s);
						this.picImage2.SizeMode = PictureBoxSizeMode.StretchImage;
						RenleZa.Utility.FitPicture(panelImage2, this.picImage2, this.effectImg_s);
						RenleZa.Utility.DisposeImage(ref tmp);
					}
				}
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			this.Cursor = previousCursor;
		}
		
		/// <summary>
		/// Builds a solid image the size of the first-image thumbnail in the colour stored as
		/// btnColor's BackColor. Needs a first image and colour mode.
		/// </summary>
		private void SetColorImg()
		{
			Cursor previousCursor = this.Cursor;
			
			try
			{
				if (this.srcImg_s != null && this.radioColor.Checked)
				{
					this.Cursor = Cursors.WaitCursor;
					Bitmap tmp = this.colorImg_s;
					colorImg_s = MyImage.NewImage(this.srcImg_s, this.btnColor.BackColor);
					RenleZa.Utility.FitPicture(this.panelImage2, this.picImage2, this.colorImg_s);
					RenleZa.Utility.DisposeImage(ref tmp);
				}
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			this.Cursor = previousCursor;
		}
		
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			step = Math.Max(0, step - 1);
			SetStatus();
		}
		
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			step = Math.Min(2, step + 1);
			SetStatus();
		}
		
		/// <summary>
		/// Shows the panel and buttons for the current step. On entering step 1 from step 0 it
		/// copies the step-0 animation type into the step-1 radios; returning from step 2 keeps the
		/// user's step-1 choice. Those assignments raise CheckedChanged handlers that call
		/// SetStatus again.
		/// </summary>
		private void SetStatus()
		{
			try
			{
				panelFameCount.Visible = (step == 0);
				panelImage.Visible = (step == 1);
				btnBack.Visible = (step > 0);
				btnNext.Visible = (step < 2);
				okButton.Visible = (step == 2);
				if (step == 1)
				{
					if (step > prevStep)
					{
						radioImage.Checked = radioTwoImages.Checked;
						radioEffect.Checked = radioArtisticEffect.Checked;
						radioColor.Checked = radioSolidColor.Checked;
					}
					// Next on step 1 needs a first image, or image mode with a last image, because
					// Bitmaps can derive the missing first image from the last one.
					this.btnNext.Visible = (this.srcImg != null || (this.radioImage.Checked && this.dstImg != null));
				}
				// Entering step 2 arms the one-shot preview timer; prevStep is updated below even
				// if an error was reported.
				timerPreview.Enabled = (step == 2);
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			prevStep = step;
		}
		
		private void effectControl_FilterChanged(object sender, System.EventArgs e)
		{
			SetEffectImg();
		}

		private void cmbEdge_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			this.Transition_DrawItem(e, true, false);
		}
		
		private void cmbSlide_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			this.Transition_DrawItem(e, false, false);
		}
		
		private void cmbPush_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			this.Transition_DrawItem(e, false, false);
		}
		
		private void cmbStretch_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			this.Transition_DrawItem(e, false, true);
		}
		
		/// <summary>
		/// Paints one combo item as an icon. Index -1, used when nothing is selected, is skipped.
		/// isStretch takes precedence over isEdge, and neither means the slide icons. The focused
		/// item is drawn on the highlight colour.
		/// </summary>
		private void Transition_DrawItem(System.Windows.Forms.DrawItemEventArgs e, bool isEdge, bool isStretch)
		{
			if ((e.Index < 0) || (e.Index >= this.bmEdge.Length))
			{
				return;
			}
			try
			{
				Graphics graphics = e.Graphics;
				if ((e.State & DrawItemState.Focus) == 0)
				{
					graphics.FillRectangle(SystemBrushes.Window, e.Bounds);   //If the item is not selected yet, fill the item with background color(in this case, fill with White color)
				}
				else
				{
					graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);   //If the item is selected, fill the item with highlighted color(in this case, fill with Light Blue color)
				}
				graphics.DrawImage(isStretch? this.bmStretch[e.Index]: isEdge ? this.bmEdge[e.Index] : this.bmSlide[e.Index], e.Bounds.X + 4, e.Bounds.Y + 4);
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
		}
		
		/// <summary>
		/// Clicking a step-0 picture selects the radio beside it.
		/// </summary>
		private void pictureTwoImages_Click(object sender, System.EventArgs e)
		{
			this.radioTwoImages.Checked = true;
		}
		
		private void picArtisticEffects_Click(object sender, System.EventArgs e)
		{
			this.radioArtisticEffect.Checked = true;
		}
		
		private void picSolidColor_Click(object sender, System.EventArgs e)
		{
			this.radioSolidColor.Checked = true;
		}
		
		/// <summary>
		/// The chosen colour is stored as btnColor's BackColor, which SetColorImg and Bitmaps read;
		/// after a cancelled dialog the thumbnail is simply rebuilt with the old colour.
		/// </summary>
		private void btnColor_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.colorPickerForm.Init(ToolTipForm.staticVariables, this.btnColor.BackColor);
				if (this.colorPickerForm.ShowDialog() == DialogResult.OK)
					this.btnColor.BackColor = this.colorPickerForm.PrimaryColor;
				
				SetColorImg();
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
		}
		
		/// <summary>
		/// CheckedChanged fires for both the radio being cleared and the one being set, so only the
		/// newly checked radio refreshes the last-frame thumbnail and the Next state.
		/// </summary>
		private void radioImage_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioImage.Checked)
			{
				SetDstImg();
				SetStatus();
			}
		}
		
		private void radioEffect_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioEffect.Checked)
			{
				this.SetEffectImg();
				SetStatus();
			}
		}
		
		private void radioColor_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioColor.Checked)
			{
				this.SetColorImg();
				SetStatus();
			}
		}
		
		/// <summary>
		/// Builds thumbnail frames and hands them to timerFrame. picPreview is cleared before the
		/// old frames are disposed so it never paints a disposed bitmap. When Bitmaps returns null,
		/// the previous animation keeps running.
		/// </summary>
		private void Preview()
		{
			Cursor previousCursor = this.Cursor;
			
			try
			{
				this.Cursor = Cursors.WaitCursor;
				Bitmap[] bitmaps = Bitmaps(true);
				
				if (bitmaps != null)
				{
					try
					{
						picPreview.Image = null;
						if (previewImg != null)
						{
							for (int i = 0; i < previewImg.Length; i++)
							{
								if (previewImg[i] != null)
								{
									previewImg[i].Dispose();
									previewImg[i] = null;
								}
							}
							previewImg = null;
						}
						previewImg = bitmaps;
						previewIndex = 0;
						timerFrame.Interval = Duration;
						timerFrame.Enabled = true;
						
						// Centres the preview in its panel: a 100-pixel-wide frame in a 161-pixel
						// client area gets Left 30.
						picPreview.Left = (panelPreview.ClientRectangle.Width - bitmaps[0].Width) / 2;
						picPreview.Top = (panelPreview.ClientRectangle.Height - bitmaps[0].Height) / 2;
					}
					catch (Exception exc)
					{
						RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
					}
				}
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			this.Cursor = previousCursor;
		}
		
		/// <summary>
		/// Shows the next preview frame and wraps back to 0 after the last one; with no frames it
		/// clears the picture and stops itself.
		/// </summary>
		private void timerFrame_Tick(object sender, System.EventArgs e)
		{
			try
			{
				if (previewImg != null && previewImg.Length > 0)
				{
					if (previewIndex < 0 || previewIndex >= previewImg.Length)
					{
						previewIndex = 0;
					}
					
					if (previewImg[previewIndex] != null)
					{
						picPreview.Image = previewImg[previewIndex];
					}
					previewIndex++;
					return;
				}
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
			
			picPreview.Image = null;
			timerFrame.Enabled = false;
		}
		
		/// <summary>
		/// One-shot: any transition or combo change re-arms it, so several quick changes within one
		/// interval lead to a single Preview call.
		/// </summary>
		private void timerPreview_Tick(object sender, System.EventArgs e)
		{
			Preview();
			timerPreview.Enabled = false;
		}
		
		/// <summary>
		/// Each transition radio re-arms the preview only when it becomes checked.
		/// </summary>
		private void radioFade_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioFade.Checked)
			{
				this.timerPreview.Enabled = true;
			}
		}
		
		private void radioEdge_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioEdge.Checked)
			{
				this.timerPreview.Enabled = true;
			}
		}
		
		private void radioSlide_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioSlide.Checked)
			{
				this.timerPreview.Enabled = true;
			}
		}
		
		private void radioPush_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioPush.Checked)
			{
				this.timerPreview.Enabled = true;
			}
		}
		
		private void radioStretch_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioStretch.Checked)
			{
				this.timerPreview.Enabled = true;
			}
		}
		
		/// <summary>
		/// Picking a variant also selects its transition type and re-arms the preview, except while
		/// the constructor is filling the combos.
		/// </summary>
		private void cmbEdge_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (updating) return;
			
			radioEdge.Checked = true;
			this.timerPreview.Enabled = true;
		}
		
		private void cmbSlide_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (updating) return;
			
			radioSlide.Checked = true;
			this.timerPreview.Enabled = true;
		}
		
		private void cmbPush_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (updating) return;
			
			radioPush.Checked = true;
			this.timerPreview.Enabled = true;
		}
		
		private void cmbStretch_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (updating) return;
			
			this.radioStretch.Checked = true;
			this.timerPreview.Enabled = true;
		}
		
		/// <summary>
		/// Gives the effect control the full-size first image and has it run its own preview.
		/// </summary>
		private void effectControl_SetImage(object sender, System.EventArgs e)
		{
			try
			{
				this.effectControl.Image = this.srcImg;
				this.effectControl.Preview();
			}
			catch (Exception exc)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, exc);
			}
		}
		
		private void lblSelectFrameCount_Click(object sender, System.EventArgs e)
		{
			
		}
	}
}
