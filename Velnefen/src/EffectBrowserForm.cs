/*
 * Shows a window with a tree of effect categories on the left and an owner-drawn, multi-column
 * list of effect previews on the right, and returns the effect the user picks. The caller sets
 * Image, which keeps a reduced copy as the preview source, and calls BuildTree, which rebuilds the
 * tree only when the shared language has changed. Clicking a node fills the list with string keys.
 * DrawItem resolves each key to a cached EffectBrowserItem and draws its bitmap made from the
 * preview. A double-click or Enter copies that item's filter into Filter and closes the form with
 * DialogResult.OK.
 */
using RenleZa;
namespace Velnefen
{
    public class EffectBrowserForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Each category array below lists the leaves under one tree folder, in display order. The
        /// same EffectType may appear in several arrays and is then shown in each folder. Preview
        /// items are cached by key rather than by folder, so an effect listed twice shares one
        /// cached item.
        /// </summary>
        private EffectType[] distortTypes = { EffectType.atomisk, EffectType.blockTexture, EffectType.distortingPencil, EffectType.fisheyeWarp, EffectType.glassSphereRefractionWarp, EffectType.helix, EffectType.holePunchInterference, EffectType.ink, EffectType.inkdrop, EffectType.liquidWarp, EffectType.lonerZigzag, EffectType.microLens, EffectType.pearlsOfLove, EffectType.rayTrace1, EffectType.rayTrace2, EffectType.refractWarp, EffectType.waterColor, EffectType.whirlPinch, EffectType.atomiskCustom };
        private EffectType[] imageTypes = { EffectType.alphaPremultiply, EffectType.countColors, EffectType.pointSample, EffectType.premultiplyAlpha };
        private EffectType[] blurTypes = { EffectType.GaussianBlur, EffectType.aBlockBlur, EffectType.boxBlur, EffectType.aGrayishBlurOhYeah, EffectType.MotionBlur, EffectType.motionBlurCircle };
        private EffectType[] colorsTypes = { EffectType.normalization, EffectType.BrightnessContrast, EffectType.shadows, EffectType.highlight, EffectType.midtone, EffectType.shadowsHighlightsTest, EffectType.shadowsHighlightsTest2, EffectType.colorBalanceRgb, EffectType.colorEqualize, EffectType.cyberDyne, EffectType.desaturateMinMaxCom, EffectType.desaturateMinMaxMean, EffectType.hueSaturationLightness, EffectType.applyColor };
        private EffectType[] edgeTypes = { EffectType.edgeStencil, EffectType.edgeDetection, EffectType.edgeDetectionMean, EffectType.edgeSketch, EffectType.edgeSketchMean, EffectType.findEdge };
        private EffectType[] twocolorsTypes = { EffectType.duotoneMapping, EffectType.List2ColorPastel, EffectType.List2Colorhyacinthviolethyssop, EffectType.List2ColorBluesandRedsshades, EffectType.List2ColorBrowntoCream };
        private EffectType[] artisticTypes = { EffectType.blackAndWhitPencilPosterizeLinearLight, EffectType.blackAndWhitePencilPosterizeScreen, EffectType.cutOut, EffectType.diffuseGlow, EffectType.doubleStrike, EffectType.ethereal, EffectType.hairyPotter, EffectType.novutoHEW4PerfectPortrait, EffectType.peelingReflections, EffectType.pencilZigzag, EffectType.pitch, EffectType.cyberDyne, EffectType.powerZone, EffectType.sweptAngle, EffectType.textileAndPosterizePattern, EffectType.theRain, EffectType.wip, EffectType.atomiskArtistic };
        private EffectType[] paintingTypes = { EffectType.bas, EffectType.blasted, EffectType.blasted2, EffectType.cutInHalf, EffectType.puppetMinimalism, EffectType.miniC, EffectType.parselmouth, EffectType.passionate, EffectType.puppetGalaxy, EffectType.inTheStreet };
        private EffectType[] flagsTypes = { EffectType.Flags, EffectType.unitedStates };
        private EffectType[] frameTypes = { EffectType.f1BlackAndWhiteDepthOfField, EffectType.f10dualToneTollBooth, EffectType.f11doublePhoto, EffectType.f12filmRoll, EffectType.f13negatifRoll, EffectType.f14dermatatorSet, EffectType.f15derniereAnnee, EffectType.f2business, EffectType.f3clipboardApp, EffectType.f4contemporary, EffectType.f5Geometric, EffectType.f6julia, EffectType.f7Christmas };
        private EffectType[] gamesTypes = { EffectType.scrabble, EffectType.csScrabble, EffectType.risk, EffectType.monopoly, EffectType.chess, EffectType.Maze };
        private EffectType[] mazeTypes = { EffectType.Maze, EffectType.mazeBlank, EffectType.mazeArmorAll, EffectType.mazePSIndexedColor, EffectType.mazeCuriousChanges, EffectType.mazeOilPastel, EffectType.mazeRadialGlow };
        private EffectType[] reflectionTypes = { EffectType.bubbleCupReflectionZigzag, EffectType.clockRingsReflectionZigzag, EffectType.softSpotlightReflection, EffectType.StainedGlass };
        private EffectType[] designTypes = { EffectType.afghanistan, EffectType.afghanistanCircle, EffectType.afghanistanDotToDot, EffectType.bintogedel, EffectType.bintogedel_PSMaze, EffectType.carpet_8855, EffectType.carpet_8856, EffectType.carpet_8859, EffectType.confetti_1443, EffectType.carpet_8858, EffectType.carpet_8854, EffectType.carpet_hexagon, EffectType.filigree_2135, EffectType.filigree_2137, EffectType.Filigree_2140, EffectType.henna_7634, EffectType.henna_7636, EffectType.Henna_7640, EffectType.Henna_7642, EffectType.Manipur };
        private EffectType[] renderTypes = { EffectType.addHolesWarp, EffectType.bulbulator, EffectType.cellular, EffectType.cotton, EffectType.fiber, EffectType.leaveStar, EffectType.maple, EffectType.paper, EffectType.shapeRender, EffectType.sieve, EffectType.sketchZigzagLineDrawing };
        private EffectType[] d3Types = { EffectType.bas_relief, EffectType.fish, EffectType.fossils, EffectType.hexagon, EffectType.inTheStreet, EffectType.staircase };
        private EffectType[] textureTypes = { EffectType.cracking, EffectType.ecoBag, EffectType.pixelation, EffectType.polkadotColorize, EffectType.rock, EffectType.rockAsian, EffectType.rockIndustrial, EffectType.rock2, EffectType.scales };
        private EffectType[] typographicTypes = { EffectType.textCompoundBoldItalicUnderline, EffectType.textCirclingItUp, EffectType.WordToWordMatching, EffectType.textAbove, EffectType.textAlong, EffectType.textOn, EffectType.textOver };
        private EffectType[] specialTypes = { EffectType.autoMorph, EffectType.automaticNotes, EffectType.binTogeDel, EffectType.cubistCeramic, EffectType.embroidery, EffectType.flippingBox, EffectType.flippingTripleBox, EffectType.followMe, EffectType.goPastelGoToTown, EffectType.jigZag, EffectType.marine, EffectType.mergeAndZigzigger, EffectType.notesOnYourMind, EffectType.pointStar, EffectType.hypnotic, EffectType.oldVhs, EffectType.osmium };
        private EffectType[] stylizeTypes = { EffectType.cartridgePopArt, EffectType.southParkStylize, EffectType.lensCrackWarp, EffectType.outwardsInwardsFromFourCorners, EffectType.potdization, EffectType.bandir, EffectType.noddleIt, EffectType.smashWarp };
        private EffectType[] polaroidTypes = { EffectType.polaroid6, EffectType.polaroid7, EffectType.Polaroid1, EffectType.Polaroid3, EffectType.polaroid8, EffectType.Polaroid2, EffectType.polaroid9, EffectType.polaroid10, EffectType.polaroid5, EffectType.polaroid4 };
        private EffectType[] kaleidoscopeTypes = { EffectType.hexagonMossaic, EffectType.Mirror, EffectType.rose, EffectType.sweepHand, EffectType.sweepHandCircle, EffectType.triangle, EffectType.triangleRandomPixels };
        private EffectType[] tessellationTypes = { EffectType.voluNeedle, EffectType.knitting, EffectType.patchWork, EffectType.pearlMosaic, EffectType.stainedGlassMosaic };
        private EffectType[] robertRauschenbergTypes = { EffectType.robertRauschenberg1, EffectType.robertRauschenberg2, EffectType.robertRauschenberg3 };
        private EffectType[] tomslaughterTypes = { EffectType.tomSlaughter3, EffectType.tomSlaughter4, EffectType.tomSlaughter1, EffectType.tomSlaughter2, EffectType.tomSlaughter5 };
        private EffectType[] popArtGirlsTypes = { EffectType.girls1, EffectType.girls2, EffectType.girls3 };
        private EffectType[] whiskyAGoGoTypes = { EffectType.WhiskyBrandt, EffectType.WhisBlkWlkYngOld, EffectType.WhisBlkWalkerDark, EffectType.WhisBlkWalkDayNght, EffectType.WhisBlkWalkerOld, EffectType.WhisBlkWalkersDay };
        private EffectType[] velnefenWarholTypes = { EffectType.velnefenWarhol12, EffectType.velnefenWarhol13, EffectType.velnefenWarhol7, EffectType.velnefenWarhol8, EffectType.velnefenWarhol5, EffectType.velnefenWarhol6, EffectType.velnefenWarhol4, EffectType.velnefenWarhol1, EffectType.velnefenWarhol2, EffectType.velnefenWarhol3, EffectType.velnefenWarhol9, EffectType.velnefenWarhol10, EffectType.velnefenWarhol11 };
        private EffectType[] panelsTypes = { EffectType.panels1, EffectType.panels2, EffectType.panels3, EffectType.panels4, EffectType.panels5, EffectType.panels6, EffectType.panels7 };
        private EffectType[] miscallenousTypes = { EffectType.popArt2, EffectType.popArt3, EffectType.popArt6, EffectType.popArt7, EffectType.popArt8, EffectType.popArt9, EffectType.popArt11, EffectType.popArt12, EffectType.duotoneMapping, EffectType.popArt1, EffectType.popArt4, EffectType.popArt5, EffectType.popArt10, EffectType.popArt13 };
        private EffectType[] shapeTypes = { EffectType.basicShapes, EffectType.sf1Mothership, EffectType.sf2NavalShips, EffectType.sf3NavalShipss };
        private EffectType[] gradientTypes = { EffectType.gradientRectangle, EffectType.gradientStripes, EffectType.gradientMosaic, EffectType.gradientAtomisk, EffectType.gradientHexagon };
        private EffectType[] colorizeTypes = { EffectType.hueSaturationLightness, EffectType.hueSat, EffectType.buildingColors, EffectType.desaturate, EffectType.dualColorPalette, EffectType.duoTone2, EffectType.duoTone3, EffectType.grayShades };
        private EffectType[] colorBalanceTypes = { EffectType.normalization, EffectType.colorEqualize };
        private EffectType[] addRemoveNoiseTypes = { EffectType.noise, EffectType.dither, EffectType.aBlockBlur, EffectType.Despeckle };
        private EffectType[] sharpenTypes = { EffectType.Sharpen, EffectType.GaussianBlur, EffectType.UnsharpMask, EffectType.sharpenMore };
        /// <summary>
        /// Effects whose filter is cloned for every parameter variant when their leaf is clicked.
        /// Each variant item then holds its own filter instance. Effects not listed here share a
        /// single instance across all their variants. CloneFilter tests membership with a linear
        /// scan.
        /// </summary>
        private EffectType[] cloneTypes = { EffectType.hairyPotter, EffectType.wip, EffectType.List2ColorPastel, EffectType.List2Colorhyacinthviolethyssop, EffectType.triangleRandomPixels, EffectType.afghanistan, EffectType.afghanistanCircle, EffectType.afghanistanDotToDot, EffectType.bintogedel_PSMaze, EffectType.carpet_8855, EffectType.carpet_8856, EffectType.carpet_8858, EffectType.carpet_8854, EffectType.carpet_hexagon, EffectType.filigree_2135, EffectType.filigree_2137, EffectType.Filigree_2140, EffectType.henna_7634, EffectType.henna_7636, EffectType.Henna_7640, EffectType.Henna_7642, EffectType.Manipur, EffectType.addHolesWarp, EffectType.risk, EffectType.Maze, EffectType.mazeBlank, EffectType.mazeArmorAll, EffectType.mazeOilPastel, EffectType.goPastelGoToTown, EffectType.theRain, EffectType.f15derniereAnnee, EffectType.f2business, EffectType.f3clipboardApp, EffectType.f4contemporary, EffectType.f5Geometric, EffectType.f6julia, EffectType.gradientRectangle, EffectType.gradientStripes, EffectType.gradientMosaic, EffectType.gradientAtomisk, EffectType.hueSaturationLightness, EffectType.sf2NavalShips, EffectType.sf3NavalShipss };

        /// <summary>
        /// Language the tree was last built for. The starting value of -1 means no tree has been
        /// built yet, so the first BuildTree call builds it for any nonnegative language value.
        /// AddNode reads this field, so BuildTree must assign it before adding any nodes.
        /// </summary>
        private int language = -1;
        /// <summary>
        /// Main form passed to the constructor; NodeClick reads its clipArtItems for effects that
        /// need clip art.
        /// </summary>
        private FormMain formMain;
        /// <summary>
        /// Filter picked by the user. SetFilter assigns it just before closing with OK, and callers
        /// read it after that.
        /// </summary>
        private RenleZa.IFilter filter;
        /// <summary>
        /// Image as handed in by the caller. Only srcImg, made from it, is disposed by this form.
        /// </summary>
        private System.Drawing.Bitmap orgImg;
        /// <summary>
        /// Preview source owned by this form, at most EFFECT_BROWSER_IMG_SIZE on each side. It is
        /// replaced on every Image assignment. While it is null, DrawItem draws nothing.
        /// </summary>
        private System.Drawing.Bitmap srcImg;
        /// <summary>
        /// Cache of preview items, looked up by key through GetItem. The shown code only adds
        /// entries, so items survive node changes and image changes; only their bitmaps are
        /// released when the image changes.
        /// </summary>
        private System.Collections.Generic.List<EffectBrowserItem> browserItems = new System.Collections.Generic.List<EffectBrowserItem>();
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Written by SetFilter with the chosen item's filter; it can also be preset by the caller.
        /// </summary>
        public RenleZa.IFilter Filter
        {
            get { return this.filter; }
            set { this.filter = value; }
        }
        /// <summary>
        /// Assigning a new image rebuilds the preview source and invalidates every cached
        /// thumbnail. Set it before the list is drawn.
        /// </summary>
        public System.Drawing.Bitmap Image
        {
            get { return this.orgImg; }
            set
            {
                try
                {
                    // The reference is stored first, so even if a later step throws, the getter
                    // returns the new value.
                    this.orgImg = value;

                    // Releases the previous preview before a new one is made; DisposeImage takes
                    // the field by ref so it can clear it.
                    RenleZa.Utility.DisposeImage(ref this.srcImg);
                    // An image that already fits within the limit on both sides is cloned as it
                    // is. Larger images are never enlarged, and smaller ones are not shrunk.
                    if (this.orgImg.Width <= RenleZa.Settings.EFFECT_BROWSER_IMG_SIZE
                        && this.orgImg.Height <= RenleZa.Settings.EFFECT_BROWSER_IMG_SIZE)
                    {
                        this.srcImg = (System.Drawing.Bitmap)this.orgImg.Clone();
                    }
                    else
                    {
                        int width, height;
                        // The longer side is scaled to the limit and the other side keeps the
                        // aspect ratio, with truncating integer division. For example, if the
                        // limit were 256, a 1024×768 image would give width 256 and height
                        // 256×768/1024 = 192.
                        if (this.orgImg.Width >= this.orgImg.Height)
                        {
                            width = System.Math.Min(RenleZa.Settings.EFFECT_BROWSER_IMG_SIZE, this.orgImg.Width);
                            height = (width * this.orgImg.Height) / this.orgImg.Width;
                        }
                        else
                        {
                            height = System.Math.Min(RenleZa.Settings.EFFECT_BROWSER_IMG_SIZE, this.orgImg.Height);
                            width = (height * this.orgImg.Width) / this.orgImg.Height;
                        }
                        // Bicubic resize into a new bitmap. The Resize object is disposed right
                        // after Apply, but the bitmap it returns is kept as srcImg.
                        RenleZa.Resize filter = new RenleZa.Resize(width, height, System.Drawing.Drawing2D.InterpolationMode.Bicubic);
                        this.srcImg = filter.Apply(this.orgImg);
                        filter.Dispose();
                    }

                    // Releases the bitmaps each cached item made from the previous image, so later
                    // draws do not show previews of the old picture.
                    for (int i = 0; i < this.browserItems.Count; i++)
                    {
                        if (this.browserItems[i] != null)
                            this.browserItems[i].DisposeBitmap();
                    }

                    // The loop visits only top-level nodes. None of them has a parent, so each one
                    // is expanded.
                    for (int i = 0; i < this.treeView1.Nodes.Count; i++)
                    {
                        System.Windows.Forms.TreeNode node = this.treeView1.Nodes[i];
                        if (node.Parent == null) node.Expand();
                        else node.Collapse();
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure, including a null value reaching orgImg.Width, is reported
                    // through ErrorBoxDev and not rethrown. In that case srcImg stays disposed and
                    // the list draws nothing.
                    RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
                }

            }
        }

        /// <summary>
        /// Builds the controls, then runs the tab-order sort and icon setup over them. formMain is
        /// kept for its clip-art list. The tree stays empty until BuildTree is called.
        /// </summary>
        public EffectBrowserForm(FormMain formMain)
        {
            this.InitializeComponent();
            RenleZa.SortTabIndex si = new RenleZa.SortTabIndex();
            si.Sort(this);

            RenleZa.Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.EffectBrowser);
            this.formMain = formMain;
        }

        /// <summary>
        /// Rebuilds the whole tree from the category arrays in the current shared language. It is
        /// skipped when that language matches the last build, so calling it before every showing
        /// costs nothing unless the language changed. Folders use images 0 and 1 (closed and open).
        /// Leaves use image 2 and carry their EffectType in Tag, which NodeClick depends on.
        /// </summary>
        public void BuildTree()
        {
            try
            {
                // Skipping here keeps the existing nodes and any expansion state when the language
                // is unchanged.
                if (this.language == ToolTipForm.staticVariables.language) return;
                this.language = ToolTipForm.staticVariables.language;
                RenleZa.LP lp = new RenleZa.LP(this.language);

                // The window title is set from the localized name of the browser itself; NodeClick
                // later appends the selected node's text.
                this.Text = lp.Name(EffectType.EffectBrowser);

                // Clearing drops every node. The browserItems cache is not touched, so previews
                // already made are reused after a language change.
                this.treeView1.Nodes.Clear();
                System.Windows.Forms.TreeNode nodeImage = new System.Windows.Forms.TreeNode(lp.Name(EffectType.image), 0, 1);
                this.treeView1.Nodes.Add(nodeImage);
                AddNodes(nodeImage, this.imageTypes);

                System.Windows.Forms.TreeNode nodeBlur = new System.Windows.Forms.TreeNode(lp.Name(EffectType.blur), 0, 1);
                System.Windows.Forms.TreeNode nodeColors = new System.Windows.Forms.TreeNode(lp.Name(EffectType.colors), 0, 1);
                System.Windows.Forms.TreeNode nodeDistort = new System.Windows.Forms.TreeNode(lp.Name(EffectType.distort), 0, 1);
                System.Windows.Forms.TreeNode nodeEdge = new System.Windows.Forms.TreeNode(lp.Name(EffectType.edge), 0, 1);
                System.Windows.Forms.TreeNode nodeTwoColors = new System.Windows.Forms.TreeNode(lp.Name(EffectType.twoColors), 0, 1);
                System.Windows.Forms.TreeNode nodeD3 = new System.Windows.Forms.TreeNode(lp.Name(EffectType.d3), 0, 1);
                System.Windows.Forms.TreeNode nodeArtistic = new System.Windows.Forms.TreeNode(lp.Name(EffectType.artistic), 0, 1);
                System.Windows.Forms.TreeNode nodePainting = new System.Windows.Forms.TreeNode(lp.Name(EffectType.painting), 0, 1);
                System.Windows.Forms.TreeNode nodeFlags = new System.Windows.Forms.TreeNode(lp.Name(EffectType.flags), 0, 1);
                System.Windows.Forms.TreeNode nodeFrame = new System.Windows.Forms.TreeNode(lp.Name(EffectType.frame), 0, 1);
                System.Windows.Forms.TreeNode nodeGames = new System.Windows.Forms.TreeNode(lp.Name(EffectType.games), 0, 1);
                System.Windows.Forms.TreeNode nodeMaze = new System.Windows.Forms.TreeNode(lp.Name(EffectType.mazes), 0, 1);
                System.Windows.Forms.TreeNode nodeReflection = new System.Windows.Forms.TreeNode(lp.Name(EffectType.reflection), 0, 1);
                System.Windows.Forms.TreeNode nodeSpecial = new System.Windows.Forms.TreeNode(lp.Name(EffectType.special), 0, 1);
                System.Windows.Forms.TreeNode nodeStylize = new System.Windows.Forms.TreeNode(lp.Name(EffectType.stylize), 0, 1);
                System.Windows.Forms.TreeNode nodeTexture = new System.Windows.Forms.TreeNode(lp.Name(EffectType.texture), 0, 1);
                System.Windows.Forms.TreeNode nodeTypographic = new System.Windows.Forms.TreeNode(lp.Name(EffectType.typographic), 0, 1);
                System.Windows.Forms.TreeNode nodeDesign = new System.Windows.Forms.TreeNode(lp.Name(EffectType.design), 0, 1);
                System.Windows.Forms.TreeNode nodeKaleidoscope = new System.Windows.Forms.TreeNode(lp.Name(EffectType.kaleidoscope), 0, 1);
                System.Windows.Forms.TreeNode nodeTessellation = new System.Windows.Forms.TreeNode(lp.Name(EffectType.tessellation), 0, 1);
                System.Windows.Forms.TreeNode nodeRender = new System.Windows.Forms.TreeNode(lp.Name(EffectType.render), 0, 1);
                System.Windows.Forms.TreeNode nodePolaroid = new System.Windows.Forms.TreeNode(lp.Name(EffectType.polaroid), 0, 1);
                // The order of this child array sets the on-screen order of the art filter
                // subfolders, independent of the AddNodes calls below. For example, render is
                // shown before tessellation even though tessellation is filled first.
                System.Windows.Forms.TreeNode nodeArtFilter = new System.Windows.Forms.TreeNode(lp.Name(EffectType.artFilter), 0, 1, new System.Windows.Forms.TreeNode[] { nodeBlur, nodeColors, nodeDistort, nodeEdge, nodeTwoColors, nodeD3, nodeArtistic, nodePainting, nodeFlags, nodeFrame, nodeGames, nodeMaze, nodeReflection, nodeSpecial, nodeStylize, nodeTypographic, nodeDesign, nodeKaleidoscope, nodeRender, nodeTessellation, nodeTexture, nodePolaroid });
                this.treeView1.Nodes.Add(nodeArtFilter);

                AddNodes(nodeBlur, this.blurTypes);
                AddNodes(nodeColors, this.colorsTypes);
                AddNodes(nodeDistort, this.distortTypes);
                AddNodes(nodeEdge, this.edgeTypes);
                AddNodes(nodeTwoColors, this.twocolorsTypes);
                AddNodes(nodeD3, this.d3Types);
                AddNodes(nodeArtistic, this.artisticTypes);
                AddNodes(nodePainting, this.paintingTypes);
                AddNodes(nodeFlags, this.flagsTypes);
                AddNodes(nodeFrame, this.frameTypes);
                AddNodes(nodeGames, this.gamesTypes);
                AddNodes(nodeMaze, this.mazeTypes);
                AddNodes(nodeReflection, this.reflectionTypes);
                AddNodes(nodeSpecial, this.specialTypes);
                AddNodes(nodeStylize, this.stylizeTypes);
                AddNodes(nodeTexture, this.textureTypes);
                AddNodes(nodeTypographic, this.typographicTypes);
                AddNodes(nodeDesign, this.designTypes);
                AddNodes(nodeKaleidoscope, this.kaleidoscopeTypes);
                AddNodes(nodeTessellation, this.tessellationTypes);
                AddNodes(nodeRender, this.renderTypes);
                AddNodes(nodePolaroid, this.polaroidTypes);

                // Subfolders of the pop art folder are created here and attached after its five
                // direct leaves.
                System.Windows.Forms.TreeNode robertRauschenberg = new System.Windows.Forms.TreeNode(lp.Name(EffectType.robertRauschenberg), 0, 1);
                System.Windows.Forms.TreeNode tomslaughter = new System.Windows.Forms.TreeNode(lp.Name(EffectType.tomSlaughter), 0, 1);
                System.Windows.Forms.TreeNode girls = new System.Windows.Forms.TreeNode(lp.Name(EffectType.girls), 0, 1);
                System.Windows.Forms.TreeNode whiskyAGoGo = new System.Windows.Forms.TreeNode(lp.Name(EffectType.whiskyAGoGo), 0, 1);
                System.Windows.Forms.TreeNode panels = new System.Windows.Forms.TreeNode(lp.Name(EffectType.panels), 0, 1);
                // Unlike the other folders, this label comes from a LanguageItem text rather than
                // an EffectType name.
                System.Windows.Forms.TreeNode nodePopArt = new System.Windows.Forms.TreeNode(lp.Text(LanguageItem.popArt), 0, 1);
                this.treeView1.Nodes.Add(nodePopArt);
                // These five leaves come first in the pop art folder. The five subfolders come
                // next, and the miscallenousTypes leaves from AddNodes are appended after the
                // subfolders.
                this.AddNode(nodePopArt, EffectType.velnefenWarhol);
                this.AddNode(nodePopArt, EffectType.palette);
                this.AddNode(nodePopArt, EffectType.popIt);
                this.AddNode(nodePopArt, EffectType.southPark);
                this.AddNode(nodePopArt, EffectType.linichtensteinPopArtHalftone);
                nodePopArt.Nodes.Add(robertRauschenberg);
                nodePopArt.Nodes.Add(tomslaughter);
                nodePopArt.Nodes.Add(girls);
                nodePopArt.Nodes.Add(whiskyAGoGo);
                nodePopArt.Nodes.Add(panels);

                this.AddNodes(nodePopArt, this.miscallenousTypes);
                this.AddNodes(robertRauschenberg, this.robertRauschenbergTypes);
                this.AddNodes(tomslaughter, this.tomslaughterTypes);
                this.AddNodes(girls, this.popArtGirlsTypes);
                this.AddNodes(whiskyAGoGo, this.whiskyAGoGoTypes);
                this.AddNodes(panels, this.panelsTypes);

                // This folder label is a fixed string and is not translated by the language
                // setting.
                System.Windows.Forms.TreeNode nodeVelnefenWarhol = new System.Windows.Forms.TreeNode("Velnefen Warhol", 0, 1);
                this.treeView1.Nodes.Add(nodeVelnefenWarhol);
                this.AddNodes(nodeVelnefenWarhol, this.velnefenWarholTypes);

                System.Windows.Forms.TreeNode nodeShape = new System.Windows.Forms.TreeNode(lp.Name(EffectType.shape), 0, 1);
                System.Windows.Forms.TreeNode nodeGradient = new System.Windows.Forms.TreeNode(lp.Name(EffectType.gradient), 0, 1);
                // Shapes folder with two subfolders and no direct leaves. Clicking it lists
                // nothing, because only direct leaf children are listed.
                System.Windows.Forms.TreeNode nodeShapes = new System.Windows.Forms.TreeNode(lp.Name(EffectType.shapes), 0, 1, new System.Windows.Forms.TreeNode[] { nodeShape, nodeGradient });
                this.treeView1.Nodes.Add(nodeShapes);

                this.AddNodes(nodeShape, this.shapeTypes);
                this.AddNodes(nodeGradient, this.gradientTypes);

                System.Windows.Forms.TreeNode nodeColorize = new System.Windows.Forms.TreeNode(lp.Name(EffectType.colorize), 0, 1);
                System.Windows.Forms.TreeNode nodeColorBalance = new System.Windows.Forms.TreeNode(lp.Name(EffectType.colorBalance), 0, 1);
                System.Windows.Forms.TreeNode nodeAddRemoveNoise = new System.Windows.Forms.TreeNode(lp.Name(EffectType.addNoise), 0, 1);
                // Label made from two localized names joined with " / ".
                System.Windows.Forms.TreeNode nodeSharpen = new System.Windows.Forms.TreeNode(lp.Name(EffectType.blur) + " / " + lp.Name(EffectType.unsharpMask), 0, 1);
                System.Windows.Forms.TreeNode nodeImaging = new System.Windows.Forms.TreeNode(lp.Name(EffectType.imaging), 0, 1, new System.Windows.Forms.TreeNode[] { nodeColorize, nodeColorBalance, nodeAddRemoveNoise, nodeSharpen });
                this.treeView1.Nodes.Add(nodeImaging);

                // Direct leaves of the imaging folder. Nodes.Add appends, so they appear after its
                // four subfolders.
                this.AddNode(nodeImaging, EffectType.desaturateMinMax);
                this.AddNode(nodeImaging, EffectType.addNoiseMono);
                this.AddNode(nodeImaging, EffectType.dual);
                this.AddNode(nodeImaging, EffectType.Grayscale);
                this.AddNode(nodeImaging, EffectType.Median);
                this.AddNode(nodeImaging, EffectType.softBlur);
                this.AddNode(nodeImaging, EffectType.dust);

                this.AddNodes(nodeColorize, this.colorizeTypes);
                this.AddNodes(nodeColorBalance, this.colorBalanceTypes);
                this.AddNodes(nodeAddRemoveNoise, this.addRemoveNoiseTypes);
                this.AddNodes(nodeSharpen, this.sharpenTypes);
            }
            catch (System.Exception ex)
            {
                // Errors are reported and not rethrown. language has already been updated by then,
                // so a failed build is not retried until the language changes again.
                RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
            }


        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Frees the preview copy this form made. The caller's original image is not disposed
            // here.
            RenleZa.Utility.DisposeImage(ref this.srcImg);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The method required for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EffectBrowserForm));
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.BackColor = System.Drawing.SystemColors.Window;
            this.listBox1.ColumnWidth = 226;
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBox1.IntegralHeight = false;
            this.listBox1.ItemHeight = 255;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.MultiColumn = true;
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(553, 553);
            this.listBox1.TabIndex = 0;
            this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
            this.listBox1.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
            this.listBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox1_KeyDown);
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(225, 553);
            this.treeView1.TabIndex = 1;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder-horizontal.png");
            this.imageList1.Images.SetKeyName(1, "folder-horizontal-open.png");
            this.imageList1.Images.SetKeyName(2, "image.png");
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listBox1);
            this.splitContainer1.Size = new System.Drawing.Size(782, 553);
            this.splitContainer1.SplitterDistance = 225;
            this.splitContainer1.TabIndex = 2;
            // 
            // EffectBrowserForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            this.ClientSize = new System.Drawing.Size(782, 553);
            this.Controls.Add(this.splitContainer1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "EffectBrowserForm";
            this.ShowIcon = false;
            this.Text = "Effect Browser";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The background object passed to every EffectBrowserItem.GetBitmap call when a thumbnail
        /// is drawn.
        /// </summary>
        RenleZa.LayerBackGround layerBackGround = new RenleZa.LayerBackGround(4);
        /// <summary>
        /// Font used to measure and draw the captions under the thumbnails.
        /// </summary>
        System.Drawing.Font font = RenleZa.Fonts.GetSegoeUI(9f);
        /// <summary>
        /// 3-pixel highlight pen used to frame the focused item.
        /// </summary>
        System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.SystemColors.Highlight, 3f);
        /// <summary>
        /// One brush reused for backgrounds and text. DrawItem changes its Color before each use,
        /// so the order of those assignments matters.
        /// </summary>
        System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.Window);
        /// <summary>
        /// Maps an EffectType to its filter instance. NodeClick treats a null result as an effect
        /// with no implementation and does not list it.
        /// </summary>
        public PopArtLibrary.FilterCollection filterCollection = new PopArtLibrary.FilterCollection();

        /// <summary>
        /// Adds one leaf per array element in array order. An exception is reported once and stops
        /// the remaining elements of that array.
        /// </summary>
        private void AddNodes(System.Windows.Forms.TreeNode parent, EffectType[] effectType)
        {
            try
            {
                for (int j = 0; j < effectType.Length; j++)
                {
                    this.AddNode(parent, effectType[j]);
                }
            }
            catch (System.Exception ex)
            {
                RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Creates a leaf labelled with the name of the effect for this.language, using image 2 for
        /// both states. The EffectType in Tag is what NodeClick and the folder listing read back.
        /// </summary>
        private void AddNode(System.Windows.Forms.TreeNode parent, EffectType effectType)
        {
            try
            {
                System.Windows.Forms.TreeNode node = new System.Windows.Forms.TreeNode(RenleZa.LP.Name(this.language, effectType), 2, 2);
                node.Tag = effectType;
                parent.Nodes.Add(node);
            }
            catch (System.Exception ex)
            {
                RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Draws one list cell: a framed square thumbnail area sized from the cell width, with the
        /// caption centered below it. The item text and bitmap come from the cached
        /// EffectBrowserItem for the cell's key. When no item matches, the caption is empty and the
        /// plain preview is drawn. Nothing is drawn for index -1 or while there is no preview.
        /// </summary>
        private void listBox1_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            if (e.Index < 0 || this.srcImg == null) return;

            try
            {
                System.Drawing.Graphics g = e.Graphics;


                string text = "";
                System.Drawing.Bitmap img = null;

                string locKey = this.listBox1.Items[e.Index].ToString();
                EffectBrowserItem item = this.GetItem(locKey);
                if (item != null)
                {
                    text = item.GetText(this.language);
                    img = item.GetBitmap(this.srcImg, this.layerBackGround);
                }

                // All three rectangles are squares whose height is taken from the cell width,
                // leaving the rest of the taller cell for the caption. For a 226-pixel column:
                // rect is 210×210 at offset 8, rect2 is 214×214 at 6, and rect3 is 216×216 at 5.
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(e.Bounds.X + 8, e.Bounds.Y + 8, e.Bounds.Width - 8 * 2, e.Bounds.Width - 8 * 2);
                System.Drawing.Rectangle rect2 = new System.Drawing.Rectangle(e.Bounds.X + 6, e.Bounds.Y + 6, e.Bounds.Width - 6 * 2, e.Bounds.Width - 6 * 2);
                System.Drawing.Rectangle rect3 = new System.Drawing.Rectangle(e.Bounds.X + 5, e.Bounds.Y + 5, e.Bounds.Width - 5 * 2, e.Bounds.Width - 5 * 2);

                // Unfocused cells get a bevel. The background is filled, then a gray frame with
                // black right and bottom edges is drawn. rect2 is then inset by 1 pixel on each
                // side and light gray inner edges are added. Focused cells get only the thick
                // highlight frame.
                if ((e.State & System.Windows.Forms.DrawItemState.Focus) == 0)
                {
                    solidBrush.Color = System.Drawing.SystemColors.Window;
                    g.FillRectangle(solidBrush, e.Bounds);

                    g.DrawRectangle(System.Drawing.Pens.Gray, rect2);
                    g.DrawLine(System.Drawing.Pens.Black, rect2.X + rect2.Width, rect2.Y, rect2.X + rect2.Width, rect2.Y + rect2.Height);
                    g.DrawLine(System.Drawing.Pens.Black, rect2.X, rect2.Y + rect2.Height, rect2.X + rect2.Width, rect2.Y + rect2.Height);

                    rect2.X += 1;
                    rect2.Y += 1;
                    rect2.Width -= 2;
                    rect2.Height -= 2;
                    g.DrawLine(System.Drawing.Pens.LightGray, rect2.X + rect2.Width, rect2.Y, rect2.X + rect2.Width, rect2.Y + rect2.Height);
                    g.DrawLine(System.Drawing.Pens.LightGray, rect2.X, rect2.Y + rect2.Height, rect2.X + rect2.Width, rect2.Y + rect2.Height);
                }
                else
                    g.DrawRectangle(this.pen, rect3);

                // The caption wraps at rect2's width and is centered on it, 5 pixels below rect2's
                // bottom. For example, an unfocused 226-wide cell has rect2 at Y+7 with height
                // 212, so the text starts at Y+224 of the 255-pixel cell.
                System.Drawing.SizeF sz = g.MeasureString(text, this.font, rect2.Width);
                rect3 = new System.Drawing.Rectangle(rect2.X + (int)((rect2.Width - sz.Width) / 2f),
                    rect2.Y + rect2.Height + 5, (int)sz.Width + 1, (int)sz.Height + 1);

                // The caption background is painted first and the brush color is switched to the
                // text color afterwards, because the same brush draws both.
                if ((e.State & System.Windows.Forms.DrawItemState.Focus) == 0)
                {
                    solidBrush.Color = System.Drawing.SystemColors.Window;
                    e.Graphics.FillRectangle(solidBrush, rect3);

                    solidBrush.Color = System.Drawing.Color.Black;
                }
                else
                {
                    solidBrush.Color = System.Drawing.SystemColors.Highlight;
                    e.Graphics.FillRectangle(this.solidBrush, rect3);

                    solidBrush.Color = System.Drawing.Color.White;
                }

                g.DrawString(text, this.font, solidBrush, rect3);

                // Falls back to the unfiltered preview when the item produced no bitmap or no item
                // was found.
                if (img == null) img = this.srcImg;
                // Fits the bitmap inside rect without enlarging it and keeps its aspect ratio. For
                // example, a 400×300 bitmap in a 210 square gives width 210 and height 210×300/400
                // = 157. It is then centered with Y offset (210−157)/2 = 26.
                int width = rect.Width, height = rect.Height;
                if (img.Width >= img.Height)
                {
                    width = System.Math.Min(rect.Width, img.Width);
                    height = (width * img.Height) / img.Width;
                }
                else
                {
                    height = System.Math.Min(rect.Height, img.Height);
                    width = (height * img.Width) / img.Height;
                }
                rect.X = rect.X + (rect.Width - width) / 2;
                rect.Y = rect.Y + (rect.Height - height) / 2;
                rect.Width = width;
                rect.Height = height;

                // Draws the whole source bitmap, scaled into the centered rectangle.
                g.DrawImage(img, rect, 0, 0, img.Width, img.Height, System.Drawing.GraphicsUnit.Pixel);
            }
            catch(System.Exception ex)
            {
                RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Linear search that returns the first non-null item whose Match accepts the key. It
        /// returns null when nothing matches or when the search throws.
        /// </summary>
        private EffectBrowserItem GetItem(string key)
        {
            try
            {
                for (int i = 0; i < this.browserItems.Count; i++)
                {
                    if (this.browserItems[i] != null && this.browserItems[i].Match(key))
                        return this.browserItems[i];
                }
            }
            catch (System.Exception ex)
            {
                RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
            }
            return null;
        }
        
        /// <summary>
        /// True when the effect is in cloneTypes, meaning each parameter variant gets its own
        /// filter clone.
        /// </summary>
        private bool CloneFilter(EffectType effectType)
        {
            for (int i = 0; i < this.cloneTypes.Length; i++)
            {
                if (this.cloneTypes[i] == effectType) return true;
            }

            return false;
        }

        /// <summary>
        /// Both tree events call NodeClick, so a single click on a new node can run it twice. That
        /// is harmless, because items already cached are found by GetItem and not added again.
        /// </summary>
        private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            this.NodeClick(this.treeView1.SelectedNode);
        }

        /// <summary>
        /// Fires even when the clicked node is already selected, so clicking it again refreshes the
        /// list.
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            this.NodeClick(e.Node);
        }

        /// <summary>
        /// Rebuilds the list for the given node and adds any missing preview items to the cache. A
        /// leaf lists its parameter variants, and a folder lists its direct leaf children with one
        /// entry each. The list holds only string keys, which DrawItem and SetFilter resolve
        /// through browserItems.
        /// </summary>
        private void NodeClick(System.Windows.Forms.TreeNode node)
        {
            try
            {

                this.Text = RenleZa.LP.Name(language, EffectType.EffectBrowser) + " - " + node.Text;
                listBox1.Items.Clear();

                // A leaf is a node with no children and image index 2. Any other node is treated
                // as a folder.
                if (node.FirstNode == null && node.ImageIndex == 2)
                {
                    EffectType effectType = (EffectType)node.Tag;
                    RenleZa.IFilter filter = this.filterCollection.GetFilter(effectType);

                    // These effects are given the main form's clip-art items and the current
                    // language before their previews are made.
                    if (PopArtLibrary.TomSlaughter.IsTomSlaughter(effectType) || effectType == EffectType.mazeOilPastel || effectType == EffectType.carpet_8859 || effectType == EffectType.confetti_1443)
                        filter.SetClipArtItems(this.formMain.clipArtItems, this.language);

                    // The key is the enum name, the same one the folder listing uses. A
                    // zero-parameter effect therefore shares one cached item between its leaf view
                    // and its folder view.
                    string key = effectType.ToString();
                    if (filter != null)
                    {
                        // With no parameters, the effect is listed once and its item is created
                        // with index 0.
                        if(filter.GetParamCount() == 0)
                        {
                            listBox1.Items.Add(key);
                            if (this.GetItem(key) == null)
                                this.browserItems.Add(new EffectBrowserItem(key, filter, 0, false, 0));
                        }
                        else
                        {
                            string key2 = key;
                            bool cloneFilter = this.CloneFilter(effectType);
                            // One entry per parameter index, keyed with a 1-based suffix. For
                            // example, an effect named blur with 3 parameters lists blur1, blur2
                            // and blur3, built with indices 0, 1 and 2.
                            for (int i = 0; i < filter.GetParamCount(); i++)
                            {
                                key2 = key + (i + 1).ToString();
                                if (this.GetItem(key2) == null)
                                {
                                    // Cloned filters keep the variants independent. Otherwise
                                    // every variant item refers to the same filter object.
                                    RenleZa.IFilter f2 = (cloneFilter) ? filter.Clone() : filter;
                                    this.browserItems.Add(new EffectBrowserItem(key2, f2, i, cloneFilter, 1));
                                }
                                listBox1.Items.Add(key2);
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < node.Nodes.Count; i++)
                    {
                        // Only effect leaves are listed, and of them only those some class
                        // implements. Child category folders have no EffectType in their Tag.
                        if (node.Nodes[i].ImageIndex == 2 && this.filterCollection.GetFilter((EffectType)node.Nodes[i].Tag) != null)
                        {
                            // Folder entries use the unsuffixed key and a single item built from
                            // the filter's main parameter index.
                            EffectType effectType = (EffectType)node.Nodes[i].Tag;
                            string key = effectType.ToString();
                            listBox1.Items.Add(key);
                            if (this.GetItem(key) == null)
                            {
                                // This second lookup runs only when no cached item exists, so the
                                // clip-art setup is not repeated for effects already cached.
                                RenleZa.IFilter filter = this.filterCollection.GetFilter(effectType);

                                if (PopArtLibrary.TomSlaughter.IsTomSlaughter(effectType) || effectType == EffectType.mazeOilPastel || effectType == EffectType.carpet_8859 || effectType == EffectType.confetti_1443)
                                    filter.SetClipArtItems(this.formMain.clipArtItems, this.language);

                                this.browserItems.Add(new EffectBrowserItem(key, filter, filter.GetParamMainIndex(), false, 0));

                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An error while handling one node is reported, and the list keeps whatever
                // entries were added before it.
                RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        /// <summary>
        /// Resolves the selected key to its cached item, publishes that item's filter through
        /// Filter, and closes with OK. If nothing is selected or no item matches, the form stays
        /// open and Filter is unchanged.
        /// </summary>
        private void SetFilter()
        {
            try
            {
                if (this.listBox1.SelectedIndex != -1)
                {
                    string key = this.listBox1.Items[this.listBox1.SelectedIndex].ToString();

                    for (int i = 0; i < this.browserItems.Count; i++)
                    {
                        if (this.browserItems[i] != null && this.browserItems[i].Match(key))
                        {
                            // The Filter property is assigned before DialogResult, so the caller
                            // sees it as soon as the dialog returns.
                            this.Filter = this.browserItems[i].Filter;
                            this.DialogResult = System.Windows.Forms.DialogResult.OK;
                            Close();
                            return;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void listBox1_DoubleClick(object sender, System.EventArgs e)
        {
            this.SetFilter();
        }

        /// <summary>
        /// Enter acts like a double-click, but only when a list entry is selected.
        /// </summary>
        private void listBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return 
                && this.listBox1.SelectedIndex != -1)
            {
                this.SetFilter();
            }
        }
    }
}
