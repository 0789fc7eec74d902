/*
 * Shows a modal settings dialog for an image effect and, depending on how the user closes it,
 * applies the effect to the document, adds it to a collage, or drops the working copy of the
 * filter. Preview asks LP.GetPreviewIndex which path to take: -1 goes to Preview1, which picks a
 * form by effect type; -2 and -3 go to Preview2, whose forms can turn the result into separate
 * layers; any other value goes to Preview0, which picks one of the numbered PreviewForm dialogs.
 * All three paths get their filter from GetFilter, which can clone it, loads its saved settings
 * and puts it in preview mode. They all end in the same way: apply and store the filter on OK or
 * Yes, or pass it to HandleCollage or HandleCancel. The dialog forms are kept in fields, created
 * on first use and reused by later calls, so their state carries over from one call to the next.
 * The host form shows a wait cursor while a call is set up, and the cursor saved at the start is
 * put back at the end.
 */
using PopArtLibrary;
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
using System.Collections.Generic;

namespace Velnefen
{
    /// <summary>
    /// Holds one cached dialog per kind of preview. A dialog is created the first time it is needed
    /// and never recreated, so constructor arguments such as clip-art lists come from the first
    /// call that builds it.
    /// </summary>
    internal class PreviewHandler
    {
        /// <summary>
        /// Numbered preview dialogs used by Preview0; each field matches the preview index of the
        /// same number.
        /// </summary>
        private RenleZa.PreviewForm1 previewForm1;
        private RenleZa.PreviewForm2 previewForm2;
        private PreviewForm3 previewForm3;
        private RenleZa.PreviewForm4 previewForm4;
        private RenleZa.PreviewForm5 previewForm5;
        private RenleZa.PreviewForm6 previewForm6;
        private RenleZa.PreviewForm16 PreviewForm16;
        private RenleZa.PreviewForm26 previewForm26;
        private RenleZa.PreviewForm36 previewForm36;
        private RenleZa.PreviewForm45 previewForm45;
        private GalleryWrapForm galleryWrapForm;
        /// <summary>
        /// Shared by seven clip-art based effect types in Preview1, and built with the clip-art
        /// list of the first of those calls.
        /// </summary>
        private ClipArtSelectionForm tomSlaughterForm;
        private LichtensteinForm lichtensteinForm;
        private AsciiArtForm asciiArtForm;
        private PartyForm partyForm;
        private PopArtLibrary.BasicEffectForm basicEffectForm;
        /// <summary>
        /// A second BasicEffectForm, kept apart from basicEffectForm so the NeonGlow2 dialog keeps
        /// its own state.
        /// </summary>
        private PopArtLibrary.BasicEffectForm neonGlow2Form;
        private PictureFrameForm pictureFrameForm;
        private TessellationForm tessellationForm;
        private TextureForm textureForm;
        private CustomFilterForm customFilterForm;
        private WatermarkForm watermarkForm;

        /// <summary>
        /// Dialogs chosen by effect type in Preview1 and Preview2 rather than by a numbered index.
        /// </summary>
        private RenleZa.LinearGradientForm linearGradientForm;
        private CurvesForm curvesForm;
        private LevelsForm levelsForm;
        private GrammyArtForm grammyArtForm;
        private TypoEffectForm typoEffectForm;
        private PuzzleForm puzzleForm;
        private PolaroidForm polaroidForm;
        private GalateaForm galateaForm;
        private FlagsForm flagsForm;
        private GridLinesForm gridLinesForm;
        private RenleZa.MCGradientForm mcGradientForm;
        private MCShapeForm mcShapeForm;        
        private RenleZa.ShapeForm shapeForm;        
        private MCEscherForm mcEscherForm;
        private PopArtLibrary.MazeFromClipArtForm mazeFromClipArtForm;
        private VectorizeForm vectorizeForm;
        private VectorThresholdForm vectorThresholdForm;
        /// <summary>
        /// A second VectorizeForm, kept apart from vectorizeForm so VectorPopArt and Vectorize each
        /// keep their own dialog state.
        /// </summary>
        private VectorizeForm vectorPopArtForm;

        /// <summary>
        /// Builds four of the numbered dialogs in advance. Calling it again replaces them with new
        /// instances. Preview0 still creates any of these on demand if Init was never called.
        /// </summary>
        public void Init()
        {
            previewForm1 = new RenleZa.PreviewForm1(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
            previewForm2 = new RenleZa.PreviewForm2(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
            previewForm3 = new PreviewForm3();
            previewForm4 = new RenleZa.PreviewForm4(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
        }

        /// <summary>
        /// Entry point. Any exception is reported through MyMsgBox.ErrorBoxDev, and the method then
        /// returns false. The Preview2 route always passes true for cloneFilter, whatever the
        /// caller asked for.
        /// </summary>
        public bool Preview(Form form, Document doc, FilterCollection filterCollection, EffectType effectType, Bitmap bm, List<ClipArtItem> clipArtItems, bool cloneFilter)
        {
            try
            {
                // For example, index -3 sends the call to Preview2 with previewIndex -3, which
                // opens the threshold dialog whatever the effect type. An index of 5 falls through
                // to Preview0 and opens previewForm5.
                int previewIndex = LP.GetPreviewIndex(effectType);
                if (previewIndex == -1)
                    return Preview1(form, doc, filterCollection, effectType, bm, clipArtItems, cloneFilter);
                else if (previewIndex == -2 || previewIndex == -3)
                    return Preview2(form, doc, filterCollection, effectType, bm, clipArtItems, true, previewIndex);
                else
                    return Preview0(form, doc, filterCollection, effectType, bm, clipArtItems, cloneFilter);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return false;
        }

        /// <summary>
        /// Handles the numbered preview dialogs. It returns true only when the user accepts the
        /// dialog outside a collage. An unmatched index leaves the result at Cancel, so the cancel
        /// handling runs without any dialog being shown.
        /// </summary>
        public bool Preview0(Form form, Document doc, FilterCollection filterCollection, EffectType effectType, Bitmap bm, List<ClipArtItem> clipArtItems, bool cloneFilter)
        {
            // Saved so it can be restored after the try block, including when an exception was
            // caught.
            Cursor cursor = form.Cursor;
            bool applied = false;

            try
            {
                // The exact type is compared, so a subclass of FormMain is treated as a plain form
                // here and gets no collage or layer handling.
                FormMain formMain = form.GetType() == typeof(FormMain) ? form as FormMain : null;
                int previewIndex = LP.GetPreviewIndex(effectType);
                // Null when there is neither a document nor a collection, or when fetching failed.
                // Nothing has changed yet at that point, so returning early is harmless.
                IFilter filter = GetFilter(doc, filterCollection, effectType, cloneFilter);
                if (filter == null)
                    return applied;
                
                // These indices apply the filter directly with no dialog: into the collage when
                // the host is a collage, otherwise to the document. The method still returns the
                // initial false in this case.
                if (previewIndex == 0 || previewIndex == -1 || previewIndex == -2)
                {
                    if (formMain != null && formMain.IsCollage)
                        formMain.AddCollageEffectBitmap(filter, bm,null, true);
                    else if (doc != null)
                        doc.Apply(filter);
                    return applied;
                }
                
                System.Windows.Forms.DialogResult dr = DialogResult.Cancel;
                // Clip-art effects get the host form's own clipArtItems here; the clipArtItems
                // parameter is not used on this path.
                if (formMain != null && NeedClipArt(filter.GetEffectType()))
                    filter.SetClipArtItems(formMain.clipArtItems, ToolTipForm.staticVariables.language);

                // The wait cursor covers creating the dialog, and each branch restores the cursor
                // just before ShowDialog, so the cursor is normal while the dialog is open.
                form.Cursor = Cursors.WaitCursor;
                if (previewIndex == 1)
                {
                    if (previewForm1 == null)
                        previewForm1 = new RenleZa.PreviewForm1(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    previewForm1.Filter = filter;
                    previewForm1.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm1.ShowDialog();
                }
                else if (previewIndex == 2)
                {
                    if (previewForm2 == null)
                        previewForm2 = new RenleZa.PreviewForm2(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    previewForm2.Filter = filter;
                    previewForm2.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm2.ShowDialog();
                }
                else if (previewIndex == 3)
                {
                    if (previewForm3 == null)
                        previewForm3 = new PreviewForm3();
                    previewForm3.Filter = filter;
                    previewForm3.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm3.ShowDialog();
                }
                else if (previewIndex == 4)
                {
                    if (previewForm4 == null)
                        previewForm4 = new RenleZa.PreviewForm4(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    previewForm4.Filter = filter;
                    previewForm4.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm4.ShowDialog();
                }
                else if (previewIndex == 5)
                {
                    if (previewForm5 == null)
                        previewForm5 = new RenleZa.PreviewForm5(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    previewForm5.Filter = filter;
                    previewForm5.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm5.ShowDialog();
                }
                else if (previewIndex == 6)
                {
                    if (previewForm6 == null)
                        previewForm6 = new RenleZa.PreviewForm6(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    previewForm6.Filter = filter;
                    previewForm6.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm6.ShowDialog();
                }
                else if (previewIndex == 16)
                {
                    if (PreviewForm16 == null)
                        PreviewForm16 = new RenleZa.PreviewForm16(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    PreviewForm16.Filter = filter;
                    PreviewForm16.Image = bm;
                    form.Cursor = cursor;
                    dr = PreviewForm16.ShowDialog();
                }
                else if (previewIndex == 26)
                {
                    if (previewForm26 == null)
                        previewForm26 = new RenleZa.PreviewForm26(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    previewForm26.Filter = filter;
                    previewForm26.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm26.ShowDialog();
                }
                else if (previewIndex == 36)
                {
                    if (previewForm36 == null)
                        previewForm36 = new RenleZa.PreviewForm36(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    previewForm36.Filter = filter;
                    previewForm36.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm36.ShowDialog();
                }
                else if (previewIndex == 45)
                {
                    if (previewForm45 == null)
                        previewForm45 = new RenleZa.PreviewForm45(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    previewForm45.Filter = filter;
                    previewForm45.Image = bm;
                    form.Cursor = cursor;
                    dr = previewForm45.ShowDialog();
                }

                // Yes and OK both mean the user accepted. Yes also asks for the result as layers
                // when that is possible.
                if (dr == System.Windows.Forms.DialogResult.Yes || dr == System.Windows.Forms.DialogResult.OK)
                    form.Refresh();

                // A collage host takes the result as a collage bitmap, and the document branch
                // below is skipped entirely.
                if (formMain != null && formMain.IsCollage)
                    HandleCollage(dr, formMain, bm, filterCollection, effectType, filter, cloneFilter);
                else
                {
                    // Layer export is switched off first, so it is on only if the Yes branch below
                    // turns it on for this run.
                    filter.ExportLayers(false);
                    bool exportLayersToDoc = false; ;
                    // Yes is turned into OK so the single accept branch below runs. Layers are
                    // exported only when the filter's info allows ExportAsLayers and the host is
                    // exactly FormMain; otherwise Yes behaves like a plain OK.
                    if (dr == System.Windows.Forms.DialogResult.Yes )
                    {
                        //don't let the doc create more layers.
                        dr = System.Windows.Forms.DialogResult.OK;
                        if (filter.GetFilterInfo().ExportAsLayers)
                        {
                            if (form.GetType() == typeof(FormMain))
                            {
                                filter.ExportLayers(true);
                                exportLayersToDoc = true;
                            }
                        }
                    }
                    if (dr == System.Windows.Forms.DialogResult.OK)
                    {
                        if (doc != null)
                        {
                            // Preview mode was switched on in GetFilter. It is switched off so
                            // doc.Apply runs the filter in full rather than as a preview.
                            filter.IsPreview(false);
                            doc.Apply(filter);
                        }

                        // Only a cloned filter is written back, replacing the stored filter for
                        // this effect type so the accepted settings are kept. The document's own
                        // collection is used when there is a document.
                        if (cloneFilter)
                        {
                            if (doc != null)
                                doc.filterCollection.SetFilter(effectType, filter);
                            else
                                filterCollection.SetFilter(effectType, filter);
                        }

                        // Runs after doc.Apply. The layer info the filter gathered while exporting
                        // is handed to the main form, which adds the layers.
                        if (exportLayersToDoc && formMain != null)
                        {
                            //attempt to add the layers back to the doc.
                            formMain.ApplyEffectAsLayers(effectType, null, filter.GetLayerInfo(ToolTipForm.staticVariables.language), false);
                        }

                        applied = true;
                    }
                    else
                        HandleCancel(doc, filterCollection, effectType, filter, cloneFilter);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }

            // Reached after both normal completion and a caught exception, but not after the early
            // returns inside the try block.
            form.Cursor = cursor;
            return applied;
        }

        /// <summary>
        /// Handles dialogs chosen by effect type. The flow matches Preview0, except that the
        /// clip-art list comes from the parameter and the host form keeps the wait cursor until the
        /// method ends.
        /// </summary>
        public bool Preview1(Form form, Document doc, FilterCollection filterCollection, EffectType effectType, Bitmap bm, List<ClipArtItem> clipArtItems, bool cloneFilter)
        {
            Cursor cursor = form.Cursor;
            bool applied = false;

            try
            {
                System.Windows.Forms.DialogResult dr = DialogResult.Cancel;
                IFilter filter = GetFilter(doc, filterCollection, effectType, cloneFilter);
                if (filter == null)
                    return applied;

                // Uses the clipArtItems argument, unlike Preview0, which reads the list from the
                // main form.
                if (NeedClipArt(effectType))
                    filter.SetClipArtItems(clipArtItems, ToolTipForm.staticVariables.language);

                form.Cursor = Cursors.WaitCursor;
                // Each branch follows the same pattern: create the dialog once, call Init again on
                // every use, then give it the filter and the source bitmap before showing it.
                // Effect types with no branch leave the result at Cancel.
                if(effectType == EffectType.AsciiArt)
                {
                    if (asciiArtForm == null)
                        asciiArtForm = new AsciiArtForm();
                    asciiArtForm.Init();
                    asciiArtForm.Filter = filter;
                    asciiArtForm.Image = bm;
                    dr = asciiArtForm.ShowDialog();
                }
                else if(effectType == EffectType.BasicEffect)
                {
                    if (basicEffectForm == null)
                        basicEffectForm = new PopArtLibrary.BasicEffectForm();
                    // This dialog's Init takes the shared static settings, the random-image source
                    // and the help callback. Other dialogs receive these in their constructor
                    // instead.
                    basicEffectForm.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    basicEffectForm.Filter = filter;
                    basicEffectForm.Image = bm;
                    dr = basicEffectForm.ShowDialog();
                }
                else if (effectType == EffectType.NeonGlow2)
                {
                    if (neonGlow2Form == null)
                        neonGlow2Form = new PopArtLibrary.BasicEffectForm();
                    neonGlow2Form.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    neonGlow2Form.Filter = filter;
                    neonGlow2Form.Image = bm;
                    dr = neonGlow2Form.ShowDialog();
                }
                else if (effectType == EffectType.Curves) 
                {
                    if (curvesForm == null)
                        curvesForm = new CurvesForm();
                    curvesForm.Init();
                    curvesForm.Filter = filter;
                    curvesForm.Image = bm;
                    dr = curvesForm.ShowDialog();
                }
                else if (effectType == EffectType.Levels) 
                {
                    if (levelsForm == null)
                        levelsForm = new LevelsForm();
                    levelsForm.Init();
                    levelsForm.Filter = filter;
                    levelsForm.Image = bm;
                    dr = levelsForm.ShowDialog();
                }
                else if (effectType == EffectType.Flags) 
                {
                    if (flagsForm == null)
                        flagsForm = new FlagsForm();
                    flagsForm.Init();
                    flagsForm.Filter = filter;
                    flagsForm.Image = bm;
                    dr = flagsForm.ShowDialog();
                }
                else if (effectType == EffectType.PictureFrame) 
                {
                    if (pictureFrameForm == null)
                        pictureFrameForm = new PictureFrameForm();
                    pictureFrameForm.Init();
                    pictureFrameForm.Filter = filter;
                    pictureFrameForm.Image = bm;
                    dr = pictureFrameForm.ShowDialog();
                }
                else if (effectType == EffectType.GalleryWrap) 
                {
                    if (galleryWrapForm == null)
                        galleryWrapForm = new GalleryWrapForm(ToolTipForm.staticVariables);
                    galleryWrapForm.Init();
                    galleryWrapForm.Filter = filter;
                    galleryWrapForm.Image = bm;
                    dr = galleryWrapForm.ShowDialog();
                }
                else if (effectType == EffectType.GridLines) 
                {
                    if (gridLinesForm == null)
                        gridLinesForm = new GridLinesForm();
                    gridLinesForm.Init();
                    gridLinesForm.Filter = filter;
                    gridLinesForm.Image = bm;
                    dr = gridLinesForm.ShowDialog();
                }
                else if (effectType == EffectType.TomSlaughtersLetterArt ||
                    effectType == EffectType.JazzLandscape ||
                    effectType == EffectType.ManhattanMuralArt ||
                    effectType == EffectType.TestPatternArt ||
                    effectType == EffectType.TimelessArt ||
                    effectType == EffectType.Relief3 ||
                    effectType == EffectType.Relief) 
                {
                    if (tomSlaughterForm == null)
                        tomSlaughterForm = new ClipArtSelectionForm(clipArtItems);
                    tomSlaughterForm.Init();
                    tomSlaughterForm.Filter = filter;
                    tomSlaughterForm.Image = bm;
                    dr = tomSlaughterForm.ShowDialog();
                }
                else if (effectType == EffectType.Lichtenstein) 
                {
                    if (lichtensteinForm == null)
                        lichtensteinForm = new LichtensteinForm();
                    lichtensteinForm.Init();
                    lichtensteinForm.Filter = filter;
                    lichtensteinForm.Image = bm;
                    dr = lichtensteinForm.ShowDialog();
                }
                else if (effectType == EffectType.MazeFromClipArt) 
                {
                    // Built once with the clip-art list from its first call. Init is not called
                    // again on later uses.
                    if (mazeFromClipArtForm == null)
                        mazeFromClipArtForm = new PopArtLibrary.MazeFromClipArtForm(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp, clipArtItems);
                    mazeFromClipArtForm.Filter = filter;
                    mazeFromClipArtForm.Image = bm;
                    dr = mazeFromClipArtForm.ShowDialog();
                }
                else if (effectType == EffectType.MCEscher) 
                {
                    if (mcEscherForm == null)
                        mcEscherForm = new MCEscherForm();
                    mcEscherForm.Init();
                    mcEscherForm.Filter = filter;
                    mcEscherForm.Image = bm;
                    dr = mcEscherForm.ShowDialog();
                }
                else if (effectType == EffectType.LinearGradient) 
                {
                    // Like BasicEffectForm, these gradient dialogs receive the shared settings
                    // through Init on every use, not through the constructor.
                    if (linearGradientForm == null)
                        linearGradientForm = new RenleZa.LinearGradientForm();
                    linearGradientForm.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    linearGradientForm.Filter = filter;
                    linearGradientForm.Image = bm;
                    dr = linearGradientForm.ShowDialog();
                }
                else if (effectType == EffectType.MCGradient) 
                {
                    if (mcGradientForm == null)
                        mcGradientForm = new RenleZa.MCGradientForm();
                    mcGradientForm.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp);
                    mcGradientForm.Filter = filter;
                    mcGradientForm.Image = bm;
                    dr = mcGradientForm.ShowDialog();
                }
                else if (effectType == EffectType.MCShape) 
                {
                    if (mcShapeForm == null)
                        mcShapeForm = new MCShapeForm();
                    mcShapeForm.Init();
                    mcShapeForm.Filter = filter;
                    mcShapeForm.Image = bm;
                    dr = mcShapeForm.ShowDialog();
                }
                else if (effectType == EffectType.Shape || 
                    effectType == EffectType.ShapeSquares)
                {
                    if (shapeForm == null)
                        shapeForm = new RenleZa.ShapeForm(ToolTipForm.staticVariables, FormMain.randomImagesForm, FormMain.ShowHelp, null);
                    shapeForm.Init();
                    shapeForm.Filter = filter;
                    shapeForm.Image = bm;
                    dr = shapeForm.ShowDialog();
                }
                else if (effectType == EffectType.Pow || 
                    effectType == EffectType.Tada || 
                    effectType == EffectType.Confetti) 
                {
                    if (partyForm == null)
                        partyForm = new PartyForm();
                    partyForm.Init();
                    partyForm.Filter = filter;
                    partyForm.Image = bm;
                    dr = partyForm.ShowDialog();
                }
                else if (effectType == EffectType.Triangles || 
                    effectType == EffectType.Tiles3 || 
                    effectType == EffectType.Layers)  
                {
                    if(tessellationForm == null)
                        tessellationForm = new TessellationForm();
                    tessellationForm.Init();
                    tessellationForm.Filter = filter;
                    tessellationForm.Image = bm;
                    dr = tessellationForm.ShowDialog();
                }
                else if (effectType == EffectType.Texture) 
                {
                    if (textureForm == null)
                        textureForm = new TextureForm();
                    textureForm.Init();
                    textureForm.Filter = filter;
                    textureForm.Image = bm;
                    dr = textureForm.ShowDialog();
                }
                else if (effectType == EffectType.CustomFilter) 
                {
                    if (customFilterForm == null)
                        customFilterForm = new CustomFilterForm();
                    customFilterForm.Init();
                    customFilterForm.Filter = filter;
                    customFilterForm.Image = bm;
                    dr = customFilterForm.ShowDialog();
                }
                else if (effectType == EffectType.Watermark) 
                {
                    if (watermarkForm == null)
                        watermarkForm = new WatermarkForm();
                    watermarkForm.Init();
                    watermarkForm.Filter = filter;
                    watermarkForm.Image = bm;
                    dr = watermarkForm.ShowDialog();
                }


                // The host is repainted after an accept, before the collage or document handling
                // runs.
                if (dr == System.Windows.Forms.DialogResult.Yes || dr == System.Windows.Forms.DialogResult.OK)
                    form.Refresh();

                // Resolved only after the dialog closes, using the same exact-type check as
                // Preview0.
                FormMain formMain = form.GetType() == typeof(FormMain) ? form as FormMain : null;
                if (formMain != null && formMain.IsCollage)
                {
                    HandleCollage(dr, formMain, bm, filterCollection, effectType, filter, cloneFilter);
                }
                else
                {
                    // Same accept logic as Preview0: layer export off by default, Yes turned into
                    // OK, and layers only for an exact FormMain when the filter allows them.
                    filter.ExportLayers(false);
                    bool exportLayersToDoc = false; ;
                    if (dr == System.Windows.Forms.DialogResult.Yes)
                    {
                        //don't let the doc create more layers.
                        dr = System.Windows.Forms.DialogResult.OK;
                        if (filter.GetFilterInfo().ExportAsLayers)
                        {
                            if (form.GetType() == typeof(FormMain))
                            {
                                filter.ExportLayers(true);
                                exportLayersToDoc = true;
                            }
                        }
                    }
                    if (dr == System.Windows.Forms.DialogResult.OK)
                    {
                        if (doc != null)
                        {
                            filter.IsPreview(false);
                            doc.Apply(filter);
                        }

                        // As in Preview0, only a clone replaces the stored filter, and the
                        // document's collection is preferred.
                        if (cloneFilter)
                        {
                            if (doc != null)
                                doc.filterCollection.SetFilter(effectType, filter);
                            else
                                filterCollection.SetFilter(effectType, filter);
                        }

                        if (exportLayersToDoc && form.GetType() == typeof(FormMain))
                        {
                            //attempt to add the layers back to the doc.
                            formMain.ApplyEffectAsLayers(effectType, null, filter.GetLayerInfo(ToolTipForm.staticVariables.language), false);
                        }
                        applied = true;
                    }
                    else
                        HandleCancel(doc, filterCollection, effectType, filter, cloneFilter);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }

            form.Cursor = cursor;
            return applied;
        }

        /// <summary>
        /// Handles dialogs that can produce layers, plus the threshold dialog used for index -3. On
        /// Yes, when the host is FormMain and its layer node is not selected, the effect's layers
        /// are built here and added to the main form. The result is then set back to Yes, so
        /// nothing is applied to the document a second time.
        /// </summary>
        public bool Preview2(Form form, Document doc, FilterCollection filterCollection, EffectType effectType, Bitmap bm, List<ClipArtItem> clipArtItems, bool cloneFilter, int previewIndex)
        {
            Cursor cursor = form.Cursor;
            // Set before GetFilter runs, unlike the other paths, and restored just before the
            // dialog opens.
            form.Cursor = Cursors.WaitCursor;
            bool applied = false;

            try
            {
                FormMain formMain = form.GetType() == typeof(FormMain) ? form as FormMain : null;
                // Worked out once and used both for the dialogs' path argument and for choosing
                // the collage branch.
                bool isCollage = formMain != null && formMain.IsCollage;
                IFilter filter = GetFilter(doc, filterCollection, effectType, cloneFilter);
                if (filter == null)
                    return applied;

                Form previewForm = null;
                // Index -3 always uses the threshold dialog, whatever the effect type.
                if (previewIndex == -3)
                {
                    if (vectorThresholdForm == null)
                        vectorThresholdForm = new VectorThresholdForm();
                    // The dialog gets the document's path, or an empty string in a collage or when
                    // there is no document.
                    vectorThresholdForm.Init(ToolTipForm.staticVariables, isCollage || doc == null ? string.Empty : doc.Path);
                    vectorThresholdForm.Filter = filter;
                    vectorThresholdForm.Image = bm;
                    previewForm = vectorThresholdForm;
                }
                else if(effectType == EffectType.PopArtGalatea)
                {
                    if (galateaForm == null)
                        galateaForm = new GalateaForm();
                    galateaForm.Init();
                    galateaForm.Filter = filter;
                    galateaForm.Image = bm;
                    previewForm = galateaForm;
                }
                else
                {
                    if (effectType == EffectType.GrammyArt || 
                        effectType == EffectType.GrammyArtSuperRemix ||
                        effectType == EffectType.GrammyArtFilter ||
                        effectType == EffectType.GrammyArtRemix)
                    {
                        if (grammyArtForm == null)
                            grammyArtForm = new GrammyArtForm();
                        grammyArtForm.Init();
                        grammyArtForm.Filter = filter;
                        grammyArtForm.Image = bm;
                        previewForm = grammyArtForm;
                    }
                    else if(effectType == EffectType.TypographyMosaic)
                    {
                        if (typoEffectForm == null)
                            typoEffectForm = new TypoEffectForm();
                        typoEffectForm.Init();
                        typoEffectForm.Filter = filter;
                        typoEffectForm.Image = bm;
                        previewForm = typoEffectForm;
                    }
                    else if (effectType == EffectType.Puzzle)
                    {
                        if (puzzleForm == null)
                            puzzleForm = new PuzzleForm();
                        puzzleForm.Init();
                        puzzleForm.Filter = filter;
                        puzzleForm.Image = bm;
                        previewForm = puzzleForm;
                    }
                    else if (effectType == EffectType.PolaroidMirror90 ||
                        effectType == EffectType.Polaroid90Rotated ||
                        effectType == EffectType.PolaroidMirror180 ||
                        effectType == EffectType.Polaroid ||
                        effectType == EffectType.PolaroidRotated ||
                        effectType == EffectType.PolaroidMirror270 ||
                        effectType == EffectType.Polaroid90)
                    {
                        if (polaroidForm == null)
                            polaroidForm = new PolaroidForm(null);
                        polaroidForm.Init();
                        polaroidForm.Filter = filter;
                        polaroidForm.Image = bm;
                        previewForm = polaroidForm;
                    }
                    else if (effectType == EffectType.Vectorize)
                    {
                        if (vectorizeForm == null)
                            vectorizeForm = new VectorizeForm();
                        vectorizeForm.Init(ToolTipForm.staticVariables, isCollage || doc == null ? string.Empty : doc.Path);
                        vectorizeForm.Filter = filter;
                        vectorizeForm.Image = bm;
                        previewForm = vectorizeForm;
                    }
                    else if (effectType == EffectType.VectorPopArt)
                    {
                        if (vectorPopArtForm == null)
                            vectorPopArtForm = new VectorizeForm();
                        vectorPopArtForm.Init(ToolTipForm.staticVariables, isCollage || doc == null ? string.Empty : doc.Path);
                        vectorPopArtForm.Filter = filter;
                        vectorPopArtForm.Image = bm;
                        previewForm = vectorPopArtForm;
                    }
                }
             
                form.Cursor = cursor;
                // No dialog matches this effect type, so the method returns false. HandleCancel is
                // not called for the filter fetched above.
                if (previewForm == null)
                    return false;

                // This inner try reports errors from the dialog and the apply steps. The outer try
                // covers errors during setup.
                try
                {
                    System.Windows.Forms.DialogResult dr = previewForm.ShowDialog();
                    if (isCollage)
                    {
                        HandleCollage(dr, formMain, bm, filterCollection, effectType, filter, cloneFilter);
                    }
                    else
                    {
                        // Yes asks for layers. That is attempted only when the host is exactly
                        // FormMain and its layer manager node is not selected; otherwise dr stays
                        // OK and the result is applied below as a flat image.
                        if (dr == System.Windows.Forms.DialogResult.Yes)
                        {
                            //dont' let the doc create it's layers.
                            dr = System.Windows.Forms.DialogResult.OK;
                            if (form.GetType() == typeof(FormMain))
                            {
                                if (!formMain.doc.lm.node.selected)
                                {
                                    // Renders the threshold effect in full with layer export on
                                    // and preview mode off, then switches export off again. The
                                    // temporary threshold bitmap is disposed as soon as
                                    // ApplyEffect has used it.
                                    if (effectType == EffectType.OilPainting || previewIndex == -3)
                                    {
                                        formMain.Refresh();
                                        VectorThreshold vectorThreshold = vectorThresholdForm.Filter as VectorThreshold;
                                        vectorThreshold.ExportLayers(true);
                                        vectorThreshold.IsPreview(false);
                                        using (Bitmap bmThreshold = vectorThreshold.ApplyThreshold(bm, false))
                                        {
                                            vectorThreshold.ApplyEffect(bm, bmThreshold, ToolTipForm.staticVariables.language);
                                        }
                                        vectorThreshold.ExportLayers(false);
                                        // bgImg and the gathered layer info go to the main form,
                                        // which builds the layers.
                                        formMain.ApplyEffectAsLayers(effectType, vectorThreshold.bgImg, vectorThreshold.GetLayerInfo(ToolTipForm.staticVariables.language), false);
                                        dr = System.Windows.Forms.DialogResult.Yes; //don't let the doc create another layer.
                                    }
                                    else if (effectType == EffectType.Puzzle)
                                    {
                                        formMain.Refresh();
                                        // Uses the puzzle filter's bgImg and the layer info it
                                        // already holds from the dialog. There is no separate full
                                        // render step here.
                                        formMain.ApplyEffectAsLayers(effectType, (puzzleForm.Filter as Puzzle).bgImg, puzzleForm.Filter.GetLayerInfo(ToolTipForm.staticVariables.language), false);
                                        dr = System.Windows.Forms.DialogResult.Yes; //don't let the doc create another layer.
                                    }
                                    else if (effectType == EffectType.Vectorize)
                                    {
                                        formMain.Refresh();
                                        Vectorize vect = vectorizeForm.Filter as Vectorize;
                                        // No export or render step runs first. The layer info
                                        // comes from the filter as the dialog left it, and this
                                        // call passes true as the last argument, unlike the
                                        // threshold and puzzle calls.
                                        formMain.ApplyEffectAsLayers(effectType, null, vect.GetLayerInfo(ToolTipForm.staticVariables.language), true);
                                        dr = System.Windows.Forms.DialogResult.Yes; //don't let the doc create another layer.
                                    }
                                    else if (effectType == EffectType.VectorPopArt)
                                    {
                                        formMain.Refresh();
                                        Vectorize vect = vectorPopArtForm.Filter as Vectorize;
                                        vect.ExportLayers(true);
                                        vect.IsPreview(false);
                                        // Draws the polygons in full with export on. The layerInfo
                                        // field filled by that draw is then passed directly,
                                        // rather than through GetLayerInfo.
                                        vect.DrawPolygons(bm, false, ToolTipForm.staticVariables.language);
                                        formMain.ApplyEffectAsLayers(effectType, vect.bgImg, vect.layerInfo, true);
                                        dr = System.Windows.Forms.DialogResult.Yes; //don't let the doc create another layer.
                                    }
                                    else if (effectType == EffectType.PopArtGalatea)
                                    {
                                        formMain.Refresh();
                                        Galatea vect = galateaForm.Filter as Galatea;
                                        vect.ExportLayers(true);
                                        vect.IsPreview(false);
                                        // Runs Galatea in full over the source bitmap with export
                                        // on, so bgImg and the layer info reflect a full render,
                                        // not the preview.
                                        vect.Apply(bm);
                                        vect.ExportLayers(false);
                                        formMain.ApplyEffectAsLayers(effectType, vect.bgImg, vect.GetLayerInfo(ToolTipForm.staticVariables.language), false);
                                        dr = System.Windows.Forms.DialogResult.Yes; //don't let the doc create another layer.
                                    }
                                }
                            }
                        }

                        // A plain accept: the result image is taken from the dialog that produced
                        // it and applied to the document.
                        if (dr == System.Windows.Forms.DialogResult.OK)
                        {
                            form.Refresh();
                            if (doc != null)
                            {
                                // Most dialogs already hold their result in Image. Polaroid
                                // computes its result from the source bitmap when asked.
                                Bitmap bm2 = null;
                                if(previewIndex == -3)
                                    bm2 = vectorThresholdForm.Image;
                                else if (effectType == EffectType.PopArtGalatea)
                                    bm2 = galateaForm.Image;
                                else
                                {
                                    if (effectType == EffectType.GrammyArt ||
                                        effectType == EffectType.GrammyArtSuperRemix ||
                                        effectType == EffectType.GrammyArtFilter ||
                                        effectType == EffectType.GrammyArtRemix)
                                        bm2 = grammyArtForm.Image;
                                    else if (effectType == EffectType.TypographyMosaic)
                                        bm2 = typoEffectForm.Image;
                                    else if (effectType == EffectType.Puzzle)
                                        bm2 = puzzleForm.Image;
                                    else if (effectType == EffectType.Vectorize)
                                        bm2 = vectorizeForm.Image;
                                    else if (effectType == EffectType.VectorPopArt)
                                        bm2 = vectorPopArtForm.Image;
                                    else if (effectType == EffectType.PolaroidMirror90 ||
                                        effectType == EffectType.Polaroid90Rotated ||
                                        effectType == EffectType.PolaroidMirror180 ||
                                        effectType == EffectType.Polaroid ||
                                        effectType == EffectType.PolaroidRotated ||
                                        effectType == EffectType.PolaroidMirror270 ||
                                        effectType == EffectType.Polaroid90)
                                    {
                                        bm2 = polaroidForm.GetResult(bm);
                                    }
                                }
                                 


                                // The result is wrapped in a CloneImage filter so the document
                                // applies it like any other effect. The wrapper is disposed right
                                // after.
                                if (bm2 != null)
                                {
                                    CloneImage ci = new CloneImage(effectType, bm2);
                                    doc.Apply(ci);
                                    ci.Dispose();
                                    ci = null;
                                }
                                // Recorded as the main form's last filter only when the host is
                                // exactly FormMain and there is a document.
                                if (form.GetType() == typeof(FormMain))
                                    formMain.SetLastFilter(filter);
                            }
                            // Unlike Preview0 and Preview1, the filter is stored back on accept
                            // whether or not it was cloned.
                            if (doc != null)
                                doc.filterCollection.SetFilter(effectType, filter);
                            else
                                filterCollection.SetFilter(effectType, filter);
                            applied = true;
                        }
                        else
                            HandleCancel(doc, filterCollection, effectType, filter, cloneFilter);
                    }
                    // Runs for every result that gets this far, whether collage, accept or cancel,
                    // and pairs with the OpenFilter call in GetFilter.
                    FormMain.settings.SaveFilter(filter);
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(ex);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            form.Cursor = cursor;
            return applied;
        }

        /// <summary>
        /// True for MazeFromClipArt, ClipArtMosaic, Expression, and any type that
        /// TomSlaughter.IsTomSlaughter accepts.
        /// </summary>
        public bool NeedClipArt(EffectType effectType)
        {
            return effectType == EffectType.MazeFromClipArt || 
                effectType == EffectType.ClipArtMosaic || 
                effectType == EffectType.Expression || TomSlaughter.IsTomSlaughter(effectType);
        }

        /// <summary>
        /// An accept adds the effect's bitmap to the collage. Anything else goes to HandleCancel
        /// with no document, so the stored filter is looked up in filterCollection.
        /// </summary>
        private void HandleCollage(System.Windows.Forms.DialogResult dialogResult, FormMain formMain, Bitmap bm, FilterCollection filterCollection, EffectType effectType, IFilter filter, bool cloneFilter)
        {
            if (dialogResult == System.Windows.Forms.DialogResult.Yes || dialogResult == System.Windows.Forms.DialogResult.OK)
                formMain.AddCollageEffectBitmap(filter, bm, null, true);
            else
                HandleCancel(null, filterCollection, effectType, filter, cloneFilter);
        }

        /// <summary>
        /// Acts only on a cloned filter. The filter stored for the effect type is fetched again
        /// without cloning and passed to the clone's CloneFavorites, and then the clone is
        /// disposed. Setting the parameter to null affects only this method; the caller's reference
        /// is unchanged.
        /// </summary>
        public void HandleCancel(Document doc, FilterCollection filterCollection, EffectType effectType, IFilter filter, bool cloneFilter)
        {
            try
            {
                if (cloneFilter)
                {
                    // Fetching without a clone still runs OpenFilter and switches the stored
                    // filter into preview mode.
                    IFilter filter2 = GetFilter(doc, filterCollection, effectType, false);
                    filter.GetFilterInfo().CloneFavorites(filter2);
                    filter.Dispose();
                    filter = null;
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// The document's filters take precedence over filterCollection. If both are null the
        /// result is null. An exception, such as cloning a missing filter, is reported and null is
        /// returned.
        /// </summary>
        private IFilter GetFilter(Document doc, FilterCollection filterCollection, EffectType effectType, bool cloneFilter)
        {
            IFilter filter = null;
            try
            {
                if (doc != null)
                    filter = cloneFilter ? doc.GetFilter(effectType).Clone() : doc.GetFilter(effectType);
                else if (filterCollection != null)
                    filter = cloneFilter ? filterCollection.GetFilter(effectType).Clone() : filterCollection.GetFilter(effectType);
                if (filter != null)
                {
                    // Every filter handed out, clone or not, has its saved settings loaded and is
                    // left in preview mode. The accept paths switch preview mode off before a full
                    // apply.
                    FormMain.settings.OpenFilter(filter);
                    filter.IsPreview(true);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            return filter;
        }
    }


}
