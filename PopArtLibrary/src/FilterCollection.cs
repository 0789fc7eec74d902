/*
 * Keeps one image-effect object per EffectType and lets callers swap or clear it. The collection
 * disposes whatever it drops. GetFilter and SetFilter both go through the private Filter switch,
 * with a flag that selects build-on-demand or replace mode. Each of them swallows exceptions, so a
 * failed build shows up as null and a failed store as a silent no-op. Each case section owns one
 * field. Some classes are built several times with different EffectType values, one object per
 * kind, while a few sections stack labels so that several kinds share one field. Calls may come in
 * any order, and a slot that has been emptied is rebuilt on the next get.
 */
using System;


using System.Drawing;


using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Keeps at most one effect object per effect kind, built on first request and kept until
    /// replaced. The collection disposes any object it drops, so a stored effect belongs to the
    /// collection. Example: GetFilter(Curves) twice returns the same instance. SetFilter(Curves, x)
    /// disposes that instance and stores x, so the next GetFilter(Curves) returns x.
    /// SetFilter(Curves, null) disposes x and empties the slot, so the next GetFilter(Curves)
    /// builds a fresh Curves.
    /// </summary>
    public class FilterCollection : IFilterCollection
    {
        /// <summary>
        /// One field per effect kind, each null until first requested. Several fields share a class
        /// (for example, Sachiko, Polaroid, ChannelFilter and TomSlaughter). Such a class serves
        /// several kinds, and each kind keeps its own instance built with that kind, so storing
        /// into one of them leaves the others alone.
        /// </summary>
        BrightnessContrast filter1;
        /// <summary>
        /// Every field here is written only inside the Filter switch, and each field is named in
        /// exactly one case section. A get or set for one kind therefore never reads or changes
        /// another kind's field.
        /// </summary>
        Curves filter2;
        CyanMagentaYellowKey filter3;
        GammaCorrection filter4;
        GaussianBlur filter5;
        HSLFiltering filter6;
        HSLLinear filter7;
        HSLCorrection filter8;
        Levels filter9;
        Mean filter10;
        RedGreenBlue filter11;
        Sharpen filter12;
        TransparencyFromColor filter13;
        /// <summary>
        /// This is the first of three UnsharpMask fields. The others are filter82 and filter84, and
        /// each is filled by its own case with that case's kind.
        /// </summary>
        UnsharpMask filter14;
        Coupe filter15;
        BasicEffect filter16;
        BrooklynBridge1 filter17;
        BrooklynBridge2 filter18;
        BrooklynBridge3 filter19;
        Guns filter20;
        KarenKain filter21;
        MildredScheel filter22;
        /// <summary>
        /// filter23 and filter24 both hold Sachiko objects. The kind an object was built for is
        /// fixed by its constructor argument, not by the field that holds it.
        /// </summary>
        Sachiko filter23;
        Sachiko filter24;
        SpeedSkater1 filter25;
        /// <summary>
        /// filter26 and filter27 hold SpeedSkater objects built with SpeedSkater2 and SpeedSkater4.
        /// filter25 holds the separate SpeedSkater1 class.
        /// </summary>
        SpeedSkater filter26;
        SpeedSkater filter27;
        WillyBrandt filter28;
        GIFQuality filter29;
        JPGQuality filter30;
        AdvancedMultiply filter31;
        CanvasSize filter32;
        ContentAwareScale filter33;
        Crop filter34;
        DropShadow filter35;
        ImageFill filter36;
        GalleryWrap filter37;
        Multiply filter38;
        Offset filter39;
        Resize filter40;
        Watermark filter41;
        /// <summary>
        /// This is one of four MCGradient fields. filter42, filter66, filter302 and filter337 are
        /// filled with MCGradient4, ColorGradient5pt, ColorGradient7pt and MCGradient, in that
        /// order.
        /// </summary>
        MCGradient filter42;
        Buddha1 filter43;
        Buddha2 filter44;
        CocaCola2 filter45;
        Dots filter46;
        /// <summary>
        /// filter47, filter48 and filter49 hold Elvis objects for Elvis1, Elvis3 and Elvis5.
        /// </summary>
        Elvis filter47;
        Elvis filter48;
        Elvis filter49;
        Halftone filter50;
        Martini filter51;
        NeonArt filter52;
        NeonGlow2 filter53;
        Lichtenstein filter54;
        EndlessSummer filter55;
        YesWeCan filter56;
        ClearImage filter57;
        RedEyeRemoval filter58;
        AddNoise filter59;
        Despeckle filter60;
        EdgePreservingBlur filter61;
        Median filter62;
        ChannelFiltering filter63;
        /// <summary>
        /// There are six ChannelFilter fields: filter64, 65, 67, 69, 70 and 71. filter66 falls
        /// among them in the numbering but holds an MCGradient.
        /// </summary>
        ChannelFilter filter64;
        ChannelFilter filter65;
        MCGradient filter66;
        ChannelFilter filter67;
        Hue filter68;
        ChannelFilter filter69;
        ChannelFilter filter70;
        ChannelFilter filter71;
        BevelEdges filter72;
        Cube filter73;
        MapImage filter74;
        Photobend filter75;
        Photofold filter76;
        BlackPencil filter77;
        /// <summary>
        /// There are fourteen TomSlaughter fields in all: filter78 and 79, filter288 to 292, and
        /// filter345 to 351. Each is filled with the kind of its own case.
        /// </summary>
        TomSlaughter filter78;
        TomSlaughter filter79;
        ColorAccent filter80;
        DiscoLights filter81;
        UnsharpMask filter82;
        Graffiti filter83;
        UnsharpMask filter84;
        /// <summary>
        /// This field is typed PhotoMosaicSimple, though its case label is MosaicSimple.
        /// </summary>
        PhotoMosaicSimple filter85;
        Posterize filter86;
        Psychedelic filter87;
        Sketch filter88;
        Solarize filter89;
        StainedGlass filter90;
        StreetArtStencil filter91;
        ThresholdLines filter92;
        UrbanInk filter93;
        Correlation filter94;
        MotionBlur filter95;
        RadialBlur filter96;
        SpinBlur filter97;
        ZoomBlur filter98;
        /// <summary>
        /// There are nineteen Polaroid fields in all: filter99, filter195 to 199, filter201 to 204
        /// and filter352 to 360. filter200 sits between them but holds PolaroidPhoto, a separate
        /// class.
        /// </summary>
        Polaroid filter99;
        Grayscale filter100;
        /// <summary>
        /// filter101 and filter102 hold Holga objects for HolgaNormal and HolgaVignetted.
        /// </summary>
        Holga filter101;
        Holga filter102;
        Invert filter103;
        InvertLuminance filter104;
        ReduceColors filter105;
        ReplaceColor filter106;
        RotateChannels filter107;
        Sepia filter108;
        BrickWall filter109;
        Checkerboard filter110;
        /// <summary>
        /// There are four RenderWaves fields: filter111, 115, 119 and 127. They are filled for
        /// ChromeSpheres, Lines, RenderWaves and Waves.
        /// </summary>
        RenderWaves filter111;
        ColoredCircles filter112;
        Fifties filter113;
        Honeycomb filter114;
        RenderWaves filter115;
        Maze filter116;
        RandomSizedDots filter117;
        Rays filter118;
        RenderWaves filter119;
        RetroCircles filter120;
        /// <summary>
        /// filter121 and filter122 hold RetroPopCircles objects for RetroPopCircles1 and
        /// RetroPopCircles2.
        /// </summary>
        RetroPopCircles filter121;
        RetroPopCircles filter122;
        RetroPopSquares filter123;
        RetroSquares filter124;
        /// <summary>
        /// filter125 pairs with filter261, and filter126 pairs with filter263. Each pair shares a
        /// class but is filled by two different kinds.
        /// </summary>
        TechnoDots filter125;
        TechnoSquares filter126;
        RenderWaves filter127;
        BendImage filter128;
        Bulge filter129;
        CurledPage filter130;
        Curls filter131;
        DistortFlag filter132;
        Fold filter133;
        Glass filter134;
        InsideOut filter135;
        Pixelate filter136;
        PolarCoordinates filter137;
        PolarInversion filter138;
        Ripple filter139;
        Shift filter140;
        Skew filter141;
        Sphere filter142;
        Swirl filter143;
        TimeWarp filter144;
        Twist filter145;
        Waves filter146;
        Contour filter147;
        GlowingEdges filter148;
        Laplace filter149;
        Outline filter150;
        Sobel filter151;
        Canny filter152;
        /// <summary>
        /// There are three Flags fields: filter153, 154 and 336, for CustomFlag, AddFlag and Flags.
        /// </summary>
        Flags filter153;
        Flags filter154;
        /// <summary>
        /// There are four FrameBrush fields: filter155, 157, 158 and filter361 at the end of the
        /// list. They serve FrameBrush1, FrameBrush2, FrameBrush3 and FrameBrush.
        /// </summary>
        FrameBrush filter155;
        /// <summary>
        /// filter156 and filter163 hold InsideCircles objects for InsideCircles and InsideCircles2.
        /// </summary>
        InsideCircles filter156;
        FrameBrush filter157;
        FrameBrush filter158;
        /// <summary>
        /// filter159 and filter247 hold Meander objects for Meander and Meander2.
        /// </summary>
        Meander filter159;
        OutsideFrame filter160;
        PictureFrame filter161;
        /// <summary>
        /// filter162 and filter165 hold Stripes objects for Stripes and Stripes2.
        /// </summary>
        Stripes filter162;
        InsideCircles filter163;
        Squares filter164;
        Stripes filter165;
        Vignette filter166;
        /// <summary>
        /// filter167 and filter168 hold Lego objects for Lego1 and Lego2.
        /// </summary>
        Lego filter167;
        Lego filter168;
        Puzzle filter169;
        SlidingPuzzle filter170;
        Tetris filter171;
        Kaleidoscope30 filter172;
        Kaleidoscope45 filter173;
        Kaleidoscope60 filter174;
        KaleidoscopeDouble filter175;
        KaleidoscopePattern filter176;
        RandomKaleidoscope filter177;
        KaleidoscopeSeamlessTile filter178;
        ArcadeStyle filter179;
        HexagonMaze filter180;
        MazeFromClipArt filter181;
        MazeFromShape filter182;
        MazeGenerator filter183;
        PacMan filter184;
        TankBattalion filter185;
        Cubism filter186;
        Impressionism filter187;
        Klee filter188;
        Mondriaan filter189;
        MondriaanMosaic filter190;
        OilPainting filter191;
        Pointillism filter192;
        /// <summary>
        /// Two case labels reach this field, ToneA and PopArtGalatea, so both kinds read and
        /// replace this one Galatea object.
        /// </summary>
        Galatea filter193;
        TridemK filter194;
        Polaroid filter195;
        Polaroid filter196;
        Polaroid filter197;
        Polaroid filter198;
        Polaroid filter199;
        PolaroidPhoto filter200;
        Polaroid filter201;
        Polaroid filter202;
        Polaroid filter203;
        Polaroid filter204;
        Mirror filter205;
        TileReflection filter206;
        WaterReflection filter207;
        WetFloorReflection filter208;
        BloodSplatters filter209;
        Canvas filter210;
        /// <summary>
        /// filter211 and filter212 hold Clouds objects for Cloud1 and SkyGlow.
        /// </summary>
        Clouds filter211;
        Clouds filter212;
        Rain filter213;
        Rainbow filter214;
        /// <summary>
        /// filter215 and filter234 hold Sand objects for Sand and ColoredSand.
        /// </summary>
        Sand filter215;
        Snow filter216;
        Stars filter217;
        WaterDrop filter218;
        WaterDrops filter219;
        BackgroundOfDollarBills filter220;
        Blueprint filter221;
        CloudsPortrait filter222;
        DiscoBall filter223;
        DollarBill filter224;
        DollarBillsInACircle filter225;
        DrosteEffect filter226;
        /// <summary>
        /// This field is typed FadeToEffect, and its case label is FadeTo.
        /// </summary>
        FadeToEffect filter227;
        MoneySky filter228;
        Movie filter229;
        NightVision filter230;
        OldPhoto filter231;
        OutOfBounds filter232;
        PhotosInTheSky filter233;
        Sand filter234;
        TheMatrix filter235;
        TiltShift filter236;
        BrokenGlass filter237;
        Extrude filter238;
        FrostedGlass filter239;
        ImageOnFire filter240;
        Shatter filter241;
        Smooth filter242;
        StarLens filter243;
        Wind filter244;
        /// <summary>
        /// There are three Tessellation fields: filter245, 248 and 249, for Layers, Tiles3 and
        /// Triangles.
        /// </summary>
        Tessellation filter245;
        MCEscher filter246;
        Meander filter247;
        Tessellation filter248;
        Tessellation filter249;
        Emboss filter250;
        /// <summary>
        /// filter251 and filter258 hold Engraved objects for Engraved and Engraved2.
        /// </summary>
        Engraved filter251;
        MosaicTiles filter252;
        PaintingOnCrackedWall filter253;
        ReliefMap filter254;
        SeamlessBackground filter255;
        SeamlessTile filter256;
        Texture filter257;
        Engraved filter258;
        WovenPhoto filter259;
        /// <summary>
        /// filter260 and filter262 hold Dithering objects. The FSDitheringSeps case fills
        /// filter260, and the FSDithering case fills filter262.
        /// </summary>
        Dithering filter260;
        TechnoDots filter261;
        Dithering filter262;
        TechnoSquares filter263;
        Threshold filter264;
        AsciiArt filter265;
        /// <summary>
        /// Four case labels reach this field, GrammyArt and its three remix kinds, so one GrammyArt
        /// object serves all four.
        /// </summary>
        GrammyArt filter266;
        SkyWriting filter267;
        /// <summary>
        /// The TypoEffect and TypographyMosaic labels both reach this field, so the two kinds share
        /// one object.
        /// </summary>
        TypoEffect filter268;
        /// <summary>
        /// The five RotateFlip fields, filter269 to 273, are each built with a fixed RotateFlipType
        /// value rather than an EffectType.
        /// </summary>
        RotateFlip filter269;
        RotateFlip filter270;
        RotateFlip filter271;
        RotateFlip filter272;
        RotateFlip filter273;
        RotateByAngle filter274;
        /// <summary>
        /// There are seven Panels fields, filter275 to 281, one per Panels kind.
        /// </summary>
        Panels filter275;
        Panels filter276;
        Panels filter277;
        Panels filter278;
        Panels filter279;
        Panels filter280;
        Panels filter281;
        /// <summary>
        /// filter282 to 284 hold PopArtGirls objects and filter285 to 287 hold Ruminations objects.
        /// There are three of each, one per Blue, Green or Red kind.
        /// </summary>
        PopArtGirls filter282;
        PopArtGirls filter283;
        PopArtGirls filter284;
        Ruminations filter285;
        Ruminations filter286;
        Ruminations filter287;
        TomSlaughter filter288;
        TomSlaughter filter289;
        TomSlaughter filter290;
        TomSlaughter filter291;
        TomSlaughter filter292;
        /// <summary>
        /// filter293 and filter294 hold DodgeBurn objects for DodgeBurnBlue and DodgeBurnRed.
        /// </summary>
        DodgeBurn filter293;
        DodgeBurn filter294;
        CornerPin filter295;
        MeshWarp filter296;
        FourColorGradient filter297;
        SolidColor filter298;
        ConicalGradient filter299;
        /// <summary>
        /// filter300 and filter301 hold Gradient objects for Horizontal2 and Veertikal2.
        /// </summary>
        Gradient filter300;
        Gradient filter301;
        MCGradient filter302;
        RetroPen filter303;
        TetrisPen filter304;
        ContentAwareFill filter305;
        GridLines filter306;
        /// <summary>
        /// The LeafMC and MCShape labels both reach this field, so the two kinds share this MCShape
        /// object.
        /// </summary>
        MCShape filter307;
        /// <summary>
        /// There are four Shape fields. filter308 and 309 serve Ellipse1 and Ellipse2, and
        /// filter338 and 339 serve Shape and ShapeSquares.
        /// </summary>
        Shape filter308;
        Shape filter309;
        /// <summary>
        /// Each of the six Whisky fields, filter310 to 315, holds a different class.
        /// </summary>
        Whisky1 filter310;
        Whisky4 filter311;
        Whisky3 filter312;
        Whisky6 filter313;
        Whisky2 filter314;
        Whisky5 filter315;
        /// <summary>
        /// filter316 to 318 hold FrameParty objects, one per Jam kind.
        /// </summary>
        FrameParty filter316;
        FrameParty filter317;
        FrameParty filter318;
        /// <summary>
        /// filter319 to 323 hold RotateChannels objects for the five Blue kinds. filter107 holds
        /// the RotateChannels0 object.
        /// </summary>
        RotateChannels filter319;
        RotateChannels filter320;
        RotateChannels filter321;
        RotateChannels filter322;
        RotateChannels filter323;
        BlackMask filter324;
        /// <summary>
        /// There are five VectorThresholdBackground fields: filter325, 327, 331, 332 and 333.
        /// filter326 sits among them but holds AboriginalArt.
        /// </summary>
        VectorThresholdBackground filter325;
        AboriginalArt filter326;
        VectorThresholdBackground filter327;
        Banksy filter328;
        /// <summary>
        /// There are four Vectorize fields: filter329 and 330 here, and filter343 and 344 further
        /// down.
        /// </summary>
        Vectorize filter329;
        Vectorize filter330;
        VectorThresholdBackground filter331;
        VectorThresholdBackground filter332;
        VectorThresholdBackground filter333;
        /// <summary>
        /// filter334 and filter335 hold TripleElvis objects for TripleElvisFour and TripleElvisOne.
        /// </summary>
        TripleElvis filter334;
        TripleElvis filter335;
        Flags filter336;
        MCGradient filter337;
        Shape filter338;
        Shape filter339;
        TypographicPortrait filter340;
        /// <summary>
        /// filter343 is built with the Vectorize kind and filter344 with Vectorize_popArt. The case
        /// label for filter344 is VectorPopArt.
        /// </summary>
        Vectorize filter343;
        Vectorize filter344;
        TomSlaughter filter345;
        TomSlaughter filter346;
        TomSlaughter filter347;
        TomSlaughter filter348;
        TomSlaughter filter349;
        TomSlaughter filter350;
        TomSlaughter filter351;
        Polaroid filter352;
        Polaroid filter353;
        Polaroid filter354;
        Polaroid filter355;
        Polaroid filter356;
        Polaroid filter357;
        Polaroid filter358;
        Polaroid filter359;
        Polaroid filter360;
        /// <summary>
        /// This field is declared last, but the FrameBrush case uses it. That case sits between the
        /// FrameBrush3 and Meander cases in the switch.
        /// </summary>
        FrameBrush filter361;

        /// <summary>
        /// Returns the stored effect for the kind, building it on first use. Returns null for kinds
        /// with no case and when building throws. Because the catch is empty, the cause of a failed
        /// build is not reported.
        /// </summary>
        public IFilter GetFilter(EffectType effectType)
        {
            // Trace of a failed build: the first GetFilter(Curves) throws inside the Curves
            // constructor. filter2 is never assigned, the catch runs and null comes back. A second
            // GetFilter(Curves) then runs the constructor again.
            try
            {
                // The filter argument is not read when get is true, so null is passed.
                return Filter(effectType, null, true);
            }
            catch { }

            // This line is also reached for kinds the switch has no case for, because Filter
            // returns null for them without throwing. From the result alone a caller cannot tell
            // an unknown kind from a failed build.
            return null;
        }
        /// <summary>
        /// Hands filter to the collection for this kind. Any different object held before is
        /// disposed here, so the caller must not go on using the object it replaced. Any exception
        /// is swallowed, including the cast failure for a filter of the wrong class. On such a
        /// failure the old object may already be disposed and the slot empty.
        /// </summary>
        public void SetFilter(EffectType effectType, IFilter filter)
        {
            // Set mode constructs nothing. Exceptions here can come only from the stored object's
            // Equals or Dispose, or from the cast of the new object.
            try
            {
                // The returned slot content is not needed by callers of SetFilter and is dropped.
                Filter(effectType, filter, false);
            }
            catch { }
        }
        /// <summary>
        /// Does both jobs. With get true, filter is ignored: the slot for effectType is filled if
        /// empty and then returned. With get false, filter replaces what the slot holds, and the
        /// slot's new content is returned. Kinds without a case return null in both modes and
        /// change no slot.
        /// </summary>
        IFilter Filter(EffectType effectType, IFilter filter, bool get)
        {
            // There is no default branch. Any kind without a case falls through to the final null,
            // so no slot is built, replaced or disposed for it.
            switch (effectType)
            {
                // Trace with the same object: filter1 holds b and SetFilter(BrightnessContrast, b)
                // arrives. If b.Equals(b) is true, as it is by default, the dispose block is
                // skipped, the cast stores b again and b is returned.
                case EffectType.BrightnessContrast:
                    // A slot is built only when it is empty. Later gets return the same object,
                    // with whatever settings it has taken on since. If the constructor throws,
                    // nothing is assigned, so the slot stays null and the next get tries again.
                    if (get && filter1 == null)
                    {
                        // The constructor takes no arguments. A fresh BrightnessContrast built
                        // after a clearing set therefore carries only its constructor's defaults,
                        // not the settings of the object that was disposed.
                        filter1 = new BrightnessContrast();
                    }
                    // Set mode never builds an effect. It only replaces or clears the slot with
                    // what the caller passed.
                    if (!get)
                    {
                        // Only an object that differs from the incoming one by Equals is disposed.
                        // This lets a caller store back the instance it got from GetFilter without
                        // that instance being disposed under it. Under reference equality, null
                        // never matches, so a stored object is always disposed when null is
                        // passed.
                        if (filter1 != null && !filter1.Equals(filter))
                        {
                            // If Dispose throws, the lines below are skipped and the old object
                            // stays in the slot. SetFilter then swallows the exception.
                            filter1.Dispose();
                            // Clearing the slot before the cast below matters. If the cast throws,
                            // the slot is left empty rather than pointing at the object just
                            // disposed. Otherwise a later GetFilter would hand out that disposed
                            // object, because a non-null slot is never rebuilt.
                            filter1 = null;
                        }
                        // A null filter casts to null, so a set with null disposes the old object
                        // and leaves the slot empty. A filter of another class throws
                        // InvalidCastException here, after the old object is already disposed.
                        // SetFilter swallows that exception, and the slot stays empty.
                        filter1 = (BrightnessContrast)filter;
                    }
                    // Both modes return the slot itself. In set mode this is the object just
                    // stored, or null when null was passed.
                    return filter1;
                // Curves has a field of its own, filter2, which no other case reads or writes.
                // Sets under other kinds never reach this object.
                case EffectType.Curves:
                    if (get && filter2 == null)
                    {
                        filter2 = new Curves();
                    }
                    if (!get)
                    {
                        if (filter2 != null && !filter2.Equals(filter))
                        {
                            // Trace with a wrong class: filter2 holds c and a Levels object
                            // arrives. c.Equals on that object is false, so c is disposed and the
                            // slot is cleared. The cast then throws and SetFilter swallows the
                            // exception, so the next GetFilter(Curves) builds a new Curves.
                            filter2.Dispose();
                            filter2 = null;
                        }
                        filter2 = (Curves)filter;
                    }
                    return filter2;
                // A set that arrives before any get finds filter3 null. It skips the dispose block
                // and simply stores the object, so that call disposes nothing.
                case EffectType.CyanMagentaYellowKey:
                    if (get && filter3 == null)
                    {
                        filter3 = new CyanMagentaYellowKey();
                    }
                    if (!get)
                    {
                        if (filter3 != null && !filter3.Equals(filter))
                        {
                            filter3.Dispose();
                            filter3 = null;
                        }
                        filter3 = (CyanMagentaYellowKey)filter;
                    }
                    return filter3;
                // A get after a set returns exactly the object that was set. The build step runs
                // only while filter4 is null, and the collection never copies or rebuilds a stored
                // object.
                case EffectType.GammaCorrection:
                    if (get && filter4 == null)
                    {
                        filter4 = new GammaCorrection();
                    }
                    if (!get)
                    {
                        if (filter4 != null && !filter4.Equals(filter))
                        {
                            filter4.Dispose();
                            filter4 = null;
                        }
                        filter4 = (GammaCorrection)filter;
                    }
                    return filter4;
                // SetFilter(GaussianBlur, null) on an empty filter5 disposes nothing and leaves
                // the slot null. The next GetFilter(GaussianBlur) then builds a new object.
                case EffectType.GaussianBlur:
                    if (get && filter5 == null)
                    {
                        filter5 = new GaussianBlur();
                    }
                    if (!get)
                    {
                        if (filter5 != null && !filter5.Equals(filter))
                        {
                            filter5.Dispose();
                            filter5 = null;
                        }
                        filter5 = (GaussianBlur)filter;
                    }
                    return filter5;
                // HSLFiltering, HSLLinear and HSLCorrection are separate classes kept in separate
                // fields, filter6 to filter8. An HSLLinear object passed to this case fails the
                // cast below unless it also derives from HSLFiltering.
                case EffectType.HSLFiltering:
                    if (get && filter6 == null)
                    {
                        filter6 = new HSLFiltering();
                    }
                    if (!get)
                    {
                        if (filter6 != null && !filter6.Equals(filter))
                        {
                            filter6.Dispose();
                            filter6 = null;
                        }
                        filter6 = (HSLFiltering)filter;
                    }
                    return filter6;
                // The cast into filter7 accepts an HSLLinear object or null. Passing null stores
                // null, so a set with null amounts to dispose and empty.
                case EffectType.HSLLinear:
                    if (get && filter7 == null)
                    {
                        filter7 = new HSLLinear();
                    }
                    if (!get)
                    {
                        if (filter7 != null && !filter7.Equals(filter))
                        {
                            filter7.Dispose();
                            filter7 = null;
                        }
                        filter7 = (HSLLinear)filter;
                    }
                    return filter7;
                // The old HSLCorrection is disposed before the new one is stored, and nothing
                // reads filter8 in between. Once this call returns normally, the slot never
                // exposes the disposed object.
                case EffectType.HSLCorrection:
                    if (get && filter8 == null)
                    {
                        filter8 = new HSLCorrection();
                    }
                    if (!get)
                    {
                        if (filter8 != null && !filter8.Equals(filter))
                        {
                            filter8.Dispose();
                            filter8 = null;
                        }
                        filter8 = (HSLCorrection)filter;
                    }
                    return filter8;
                // Levels is built with no arguments. A get returns the stored object itself, so
                // settings a caller changes on it are still there on the next get of Levels.
                case EffectType.Levels:
                    if (get && filter9 == null)
                    {
                        filter9 = new Levels();
                    }
                    if (!get)
                    {
                        if (filter9 != null && !filter9.Equals(filter))
                        {
                            filter9.Dispose();
                            filter9 = null;
                        }
                        filter9 = (Levels)filter;
                    }
                    return filter9;
                // filter10 is filled once and then reused. Only a set under Mean, with another
                // object or with null, makes a later get return something other than the first
                // Mean built.
                case EffectType.Mean:
                    if (get && filter10 == null)
                    {
                        filter10 = new Mean();
                    }
                    if (!get)
                    {
                        if (filter10 != null && !filter10.Equals(filter))
                        {
                            filter10.Dispose();
                            filter10 = null;
                        }
                        filter10 = (Mean)filter;
                    }
                    return filter10;
                // The check calls the stored RedGreenBlue's own Equals, so that class's Equals
                // decides whether an incoming object counts as a replacement.
                case EffectType.RedGreenBlue:
                    if (get && filter11 == null)
                    {
                        filter11 = new RedGreenBlue();
                    }
                    if (!get)
                    {
                        if (filter11 != null && !filter11.Equals(filter))
                        {
                            filter11.Dispose();
                            filter11 = null;
                        }
                        filter11 = (RedGreenBlue)filter;
                    }
                    return filter11;
                // Another Sharpen arriving in set mode causes the held one to be disposed first.
                // Setting the same Sharpen again leaves it alone.
                case EffectType.Sharpen:
                    if (get && filter12 == null)
                    {
                        filter12 = new Sharpen();
                    }
                    if (!get)
                    {
                        if (filter12 != null && !filter12.Equals(filter))
                        {
                            filter12.Dispose();
                            filter12 = null;
                        }
                        filter12 = (Sharpen)filter;
                    }
                    return filter12;
                // After SetFilter(TransparencyFromColor, other), any reference a caller got
                // earlier from GetFilter for this kind points to the old object. The collection
                // has already disposed that object here.
                case EffectType.TransparencyFromColor:
                    if (get && filter13 == null)
                    {
                        filter13 = new TransparencyFromColor();
                    }
                    if (!get)
                    {
                        if (filter13 != null && !filter13.Equals(filter))
                        {
                            filter13.Dispose();
                            filter13 = null;
                        }
                        filter13 = (TransparencyFromColor)filter;
                    }
                    return filter13;
                // UnsharpMask is built with the kind. The FormalDress1 and JoePublic kinds use
                // this class too, each in its own slot.
                case EffectType.UnsharpMask:
                    if (get && filter14 == null)
                    {
                        // The kind passed here is always UnsharpMask, because only that label
                        // reaches this section. FormalDress1 and JoePublic build their own objects
                        // in their own sections.
                        filter14 = new UnsharpMask(effectType);
                    }
                    if (!get)
                    {
                        if (filter14 != null && !filter14.Equals(filter))
                        {
                            filter14.Dispose();
                            filter14 = null;
                        }
                        // The cast checks only the class, so an UnsharpMask built for FormalDress1
                        // or JoePublic would be accepted into filter14.
                        filter14 = (UnsharpMask)filter;
                    }
                    return filter14;
                // The null test comes before Equals because Equals is an instance call. On an
                // empty filter15 the && stops there, and no NullReferenceException arises.
                case EffectType.Coupe:
                    if (get && filter15 == null)
                    {
                        filter15 = new Coupe();
                    }
                    if (!get)
                    {
                        if (filter15 != null && !filter15.Equals(filter))
                        {
                            filter15.Dispose();
                            filter15 = null;
                        }
                        filter15 = (Coupe)filter;
                    }
                    return filter15;
                // Getting BasicEffect never disposes anything, whatever filter16 holds. Disposal
                // happens only in set mode.
                case EffectType.BasicEffect:
                    if (get && filter16 == null)
                    {
                        filter16 = new BasicEffect();
                    }
                    if (!get)
                    {
                        if (filter16 != null && !filter16.Equals(filter))
                        {
                            filter16.Dispose();
                            filter16 = null;
                        }
                        filter16 = (BasicEffect)filter;
                    }
                    return filter16;
                // BrooklynBridge1, 2 and 3 are three classes, each built bare in its own field,
                // filter17 to filter19.
                case EffectType.BrooklynBridge1:
                    if (get && filter17 == null)
                    {
                        filter17 = new BrooklynBridge1();
                    }
                    if (!get)
                    {
                        if (filter17 != null && !filter17.Equals(filter))
                        {
                            filter17.Dispose();
                            filter17 = null;
                        }
                        filter17 = (BrooklynBridge1)filter;
                    }
                    return filter17;
                // The cast accepts a BrooklynBridge2, any class derived from it, or null. Anything
                // else throws after the held object has already been disposed and cleared.
                case EffectType.BrooklynBridge2:
                    if (get && filter18 == null)
                    {
                        filter18 = new BrooklynBridge2();
                    }
                    if (!get)
                    {
                        if (filter18 != null && !filter18.Equals(filter))
                        {
                            filter18.Dispose();
                            filter18 = null;
                        }
                        filter18 = (BrooklynBridge2)filter;
                    }
                    return filter18;
                // Two GetFilter(BrooklynBridge3) calls with no set between them return the same
                // reference.
                case EffectType.BrooklynBridge3:
                    if (get && filter19 == null)
                    {
                        filter19 = new BrooklynBridge3();
                    }
                    if (!get)
                    {
                        if (filter19 != null && !filter19.Equals(filter))
                        {
                            filter19.Dispose();
                            filter19 = null;
                        }
                        filter19 = (BrooklynBridge3)filter;
                    }
                    return filter19;
                // Trace: GetFilter(Guns) builds g into filter20. SetFilter(Guns, h) disposes g and
                // stores h. GetFilter(Guns) now returns h without building anything.
                case EffectType.Guns:
                    if (get && filter20 == null)
                    {
                        filter20 = new Guns();
                    }
                    if (!get)
                    {
                        if (filter20 != null && !filter20.Equals(filter))
                        {
                            filter20.Dispose();
                            filter20 = null;
                        }
                        filter20 = (Guns)filter;
                    }
                    return filter20;
                // filter21 is built at most once while it stays filled. After the build, the null
                // test fails on every later get until a set clears or replaces the object.
                case EffectType.KarenKain:
                    if (get && filter21 == null)
                    {
                        filter21 = new KarenKain();
                    }
                    if (!get)
                    {
                        if (filter21 != null && !filter21.Equals(filter))
                        {
                            filter21.Dispose();
                            filter21 = null;
                        }
                        filter21 = (KarenKain)filter;
                    }
                    return filter21;
                // Set mode for MildredScheel never calls the constructor, so SetFilter cannot fill
                // filter22 with a default object. Only a get can do that.
                case EffectType.MildredScheel:
                    if (get && filter22 == null)
                    {
                        filter22 = new MildredScheel();
                    }
                    if (!get)
                    {
                        if (filter22 != null && !filter22.Equals(filter))
                        {
                            filter22.Dispose();
                            filter22 = null;
                        }
                        filter22 = (MildredScheel)filter;
                    }
                    return filter22;
                // SachikoBlue and SachikoRed share the Sachiko class and are told apart only by
                // the kind given to the constructor.
                case EffectType.SachikoBlue:
                    if (get && filter23 == null)
                    {
                        // effectType is always SachikoBlue here, because it is the only label on
                        // this section, so the object is built with SachikoBlue.
                        filter23 = new Sachiko(effectType);
                    }
                    if (!get)
                    {
                        if (filter23 != null && !filter23.Equals(filter))
                        {
                            filter23.Dispose();
                            filter23 = null;
                        }
                        // Because the cast checks only the class, a Sachiko built with SachikoRed
                        // would be accepted into the SachikoBlue slot.
                        filter23 = (Sachiko)filter;
                    }
                    return filter23;
                // Separate Sachiko slot for SachikoRed. Setting this slot does not touch the
                // SachikoBlue instance.
                case EffectType.SachikoRed:
                    if (get && filter24 == null)
                    {
                        // This object is built with SachikoRed. It is a different instance from
                        // the one in filter23 even though both have the same class.
                        filter24 = new Sachiko(effectType);
                    }
                    if (!get)
                    {
                        if (filter24 != null && !filter24.Equals(filter))
                        {
                            filter24.Dispose();
                            filter24 = null;
                        }
                        filter24 = (Sachiko)filter;
                    }
                    return filter24;
                // SpeedSkater1 has a class of its own built without a kind. SpeedSkater2 and
                // SpeedSkater4 share the SpeedSkater class instead.
                case EffectType.SpeedSkater1:
                    if (get && filter25 == null)
                    {
                        // The SpeedSkater1 class is built without a kind, unlike the SpeedSkater
                        // class in the next two sections.
                        filter25 = new SpeedSkater1();
                    }
                    if (!get)
                    {
                        if (filter25 != null && !filter25.Equals(filter))
                        {
                            filter25.Dispose();
                            filter25 = null;
                        }
                        filter25 = (SpeedSkater1)filter;
                    }
                    return filter25;
                // The SpeedSkater class is built with the kind. SpeedSkater4 below has its own
                // instance.
                case EffectType.SpeedSkater2:
                    if (get && filter26 == null)
                    {
                        // This object is built with SpeedSkater2. filter26 and filter27 hold two
                        // independent SpeedSkater objects, so settings changed on one are not seen
                        // through the other.
                        filter26 = new SpeedSkater(effectType);
                    }
                    if (!get)
                    {
                        if (filter26 != null && !filter26.Equals(filter))
                        {
                            filter26.Dispose();
                            filter26 = null;
                        }
                        filter26 = (SpeedSkater)filter;
                    }
                    return filter26;
                // Second SpeedSkater slot, built with SpeedSkater4.
                case EffectType.SpeedSkater4:
                    if (get && filter27 == null)
                    {
                        // Trace: GetFilter(SpeedSkater2) and GetFilter(SpeedSkater4) return two
                        // different objects. SetFilter(SpeedSkater4, null) disposes only the
                        // second, and the first stays in filter26.
                        filter27 = new SpeedSkater(effectType);
                    }
                    if (!get)
                    {
                        if (filter27 != null && !filter27.Equals(filter))
                        {
                            filter27.Dispose();
                            filter27 = null;
                        }
                        filter27 = (SpeedSkater)filter;
                    }
                    return filter27;
                // Dispose comes before the store. When a set replaces the object, the old
                // WillyBrandt is finished with before the new one appears in filter28.
                case EffectType.WillyBrandt:
                    if (get && filter28 == null)
                    {
                        filter28 = new WillyBrandt();
                    }
                    if (!get)
                    {
                        if (filter28 != null && !filter28.Equals(filter))
                        {
                            filter28.Dispose();
                            filter28 = null;
                        }
                        filter28 = (WillyBrandt)filter;
                    }
                    return filter28;
                // GIFQuality and JPGQuality, in the next section, are separate classes kept in
                // filter29 and filter30.
                case EffectType.GIFQuality:
                    if (get && filter29 == null)
                    {
                        filter29 = new GIFQuality();
                    }
                    if (!get)
                    {
                        if (filter29 != null && !filter29.Equals(filter))
                        {
                            filter29.Dispose();
                            filter29 = null;
                        }
                        filter29 = (GIFQuality)filter;
                    }
                    return filter29;
                // Trace: with filter30 holding j, SetFilter(JPGQuality, null) disposes j, stores
                // null and returns null. GetFilter(JPGQuality) then builds a new JPGQuality.
                case EffectType.JPGQuality:
                    if (get && filter30 == null)
                    {
                        filter30 = new JPGQuality();
                    }
                    if (!get)
                    {
                        if (filter30 != null && !filter30.Equals(filter))
                        {
                            filter30.Dispose();
                            filter30 = null;
                        }
                        filter30 = (JPGQuality)filter;
                    }
                    return filter30;
                // AdvancedMultiply and Multiply are different classes kept in filter31 and
                // filter38. Each case builds only its own class.
                case EffectType.AdvancedMultiply:
                    if (get && filter31 == null)
                    {
                        filter31 = new AdvancedMultiply();
                    }
                    if (!get)
                    {
                        if (filter31 != null && !filter31.Equals(filter))
                        {
                            filter31.Dispose();
                            filter31 = null;
                        }
                        filter31 = (AdvancedMultiply)filter;
                    }
                    return filter31;
                // CanvasSize is built bare. Because there is no default branch, a kind that merely
                // looks like this one still returns null unless it has its own label.
                case EffectType.CanvasSize:
                    if (get && filter32 == null)
                    {
                        filter32 = new CanvasSize();
                    }
                    if (!get)
                    {
                        if (filter32 != null && !filter32.Equals(filter))
                        {
                            filter32.Dispose();
                            filter32 = null;
                        }
                        filter32 = (CanvasSize)filter;
                    }
                    return filter32;
                // ContentAwareScale, in filter33, and ContentAwareFill, in filter305, are separate
                // classes with separate cases.
                case EffectType.ContentAwareScale:
                    if (get && filter33 == null)
                    {
                        filter33 = new ContentAwareScale();
                    }
                    if (!get)
                    {
                        if (filter33 != null && !filter33.Equals(filter))
                        {
                            filter33.Dispose();
                            filter33 = null;
                        }
                        filter33 = (ContentAwareScale)filter;
                    }
                    return filter33;
                // Trace with an empty slot: SetFilter(Crop, k) finds filter34 null, skips Dispose,
                // stores k and returns k. The next GetFilter(Crop) returns k without building.
                case EffectType.Crop:
                    if (get && filter34 == null)
                    {
                        filter34 = new Crop();
                    }
                    if (!get)
                    {
                        if (filter34 != null && !filter34.Equals(filter))
                        {
                            filter34.Dispose();
                            filter34 = null;
                        }
                        filter34 = (Crop)filter;
                    }
                    return filter34;
                // Handing the same DropShadow to SetFilter twice disposes nothing either time.
                // Each call finds the object already stored and passes the Equals test.
                case EffectType.DropShadow:
                    if (get && filter35 == null)
                    {
                        filter35 = new DropShadow();
                    }
                    if (!get)
                    {
                        if (filter35 != null && !filter35.Equals(filter))
                        {
                            filter35.Dispose();
                            filter35 = null;
                        }
                        filter35 = (DropShadow)filter;
                    }
                    return filter35;
                // ImageFill is built bare, so an object GetFilter builds carries only the
                // constructor's defaults until a caller changes it.
                case EffectType.ImageFill:
                    if (get && filter36 == null)
                    {
                        filter36 = new ImageFill();
                    }
                    if (!get)
                    {
                        if (filter36 != null && !filter36.Equals(filter))
                        {
                            filter36.Dispose();
                            filter36 = null;
                        }
                        filter36 = (ImageFill)filter;
                    }
                    return filter36;
                // filter37 holds one GalleryWrap for the whole life of the collection unless a set
                // under GalleryWrap replaces or clears it.
                case EffectType.GalleryWrap:
                    if (get && filter37 == null)
                    {
                        filter37 = new GalleryWrap();
                    }
                    if (!get)
                    {
                        if (filter37 != null && !filter37.Equals(filter))
                        {
                            filter37.Dispose();
                            filter37 = null;
                        }
                        filter37 = (GalleryWrap)filter;
                    }
                    return filter37;
                // A Multiply set here disposes the held Multiply only. The AdvancedMultiply in
                // filter31 is not touched.
                case EffectType.Multiply:
                    if (get && filter38 == null)
                    {
                        filter38 = new Multiply();
                    }
                    if (!get)
                    {
                        if (filter38 != null && !filter38.Equals(filter))
                        {
                            filter38.Dispose();
                            filter38 = null;
                        }
                        filter38 = (Multiply)filter;
                    }
                    return filter38;
                // The stored Offset is returned by reference. A caller that changes it changes
                // what every later GetFilter(Offset) sees.
                case EffectType.Offset:
                    if (get && filter39 == null)
                    {
                        filter39 = new Offset();
                    }
                    if (!get)
                    {
                        if (filter39 != null && !filter39.Equals(filter))
                        {
                            filter39.Dispose();
                            filter39 = null;
                        }
                        filter39 = (Offset)filter;
                    }
                    return filter39;
                // A set that passes a Crop or another class here disposes the held Resize, clears
                // filter40 and then fails the cast, leaving the slot empty.
                case EffectType.Resize:
                    if (get && filter40 == null)
                    {
                        filter40 = new Resize();
                    }
                    if (!get)
                    {
                        if (filter40 != null && !filter40.Equals(filter))
                        {
                            filter40.Dispose();
                            filter40 = null;
                        }
                        filter40 = (Resize)filter;
                    }
                    return filter40;
                // filter41 is only ever assigned a Watermark built here, an object cast from the
                // caller, or null.
                case EffectType.Watermark:
                    if (get && filter41 == null)
                    {
                        filter41 = new Watermark();
                    }
                    if (!get)
                    {
                        if (filter41 != null && !filter41.Equals(filter))
                        {
                            filter41.Dispose();
                            filter41 = null;
                        }
                        filter41 = (Watermark)filter;
                    }
                    return filter41;
                // MCGradient also serves ColorGradient5pt and ColorGradient7pt. Each of the three
                // kinds builds its own instance with its kind.
                case EffectType.MCGradient4:
                    if (get && filter42 == null)
                    {
                        // effectType is MCGradient4 here. The MCGradient kind itself has a
                        // separate section near the end, with its own object in filter337.
                        filter42 = new MCGradient(effectType);
                    }
                    if (!get)
                    {
                        if (filter42 != null && !filter42.Equals(filter))
                        {
                            filter42.Dispose();
                            filter42 = null;
                        }
                        filter42 = (MCGradient)filter;
                    }
                    return filter42;
                // Buddha1 and Buddha2 are two classes kept in filter43 and filter44, and neither
                // case builds the other.
                case EffectType.Buddha1:
                    if (get && filter43 == null)
                    {
                        filter43 = new Buddha1();
                    }
                    if (!get)
                    {
                        if (filter43 != null && !filter43.Equals(filter))
                        {
                            filter43.Dispose();
                            filter43 = null;
                        }
                        filter43 = (Buddha1)filter;
                    }
                    return filter43;
                // Trace: GetFilter(Buddha2) builds into filter44. SetFilter(Buddha1, null) then
                // empties filter43 only, and filter44 keeps its object.
                case EffectType.Buddha2:
                    if (get && filter44 == null)
                    {
                        filter44 = new Buddha2();
                    }
                    if (!get)
                    {
                        if (filter44 != null && !filter44.Equals(filter))
                        {
                            filter44.Dispose();
                            filter44 = null;
                        }
                        filter44 = (Buddha2)filter;
                    }
                    return filter44;
                // CocaCola2 is built with no arguments. The case label and the class carry the
                // same name.
                case EffectType.CocaCola2:
                    if (get && filter45 == null)
                    {
                        filter45 = new CocaCola2();
                    }
                    if (!get)
                    {
                        if (filter45 != null && !filter45.Equals(filter))
                        {
                            filter45.Dispose();
                            filter45 = null;
                        }
                        filter45 = (CocaCola2)filter;
                    }
                    return filter45;
                // Dots is a bare class in filter46. Several pattern sections further down also
                // draw dots, but each keeps its own field.
                case EffectType.Dots:
                    if (get && filter46 == null)
                    {
                        filter46 = new Dots();
                    }
                    if (!get)
                    {
                        if (filter46 != null && !filter46.Equals(filter))
                        {
                            filter46.Dispose();
                            filter46 = null;
                        }
                        filter46 = (Dots)filter;
                    }
                    return filter46;
                // Elvis1, Elvis3 and Elvis5 share the Elvis class, each built with its own kind.
                case EffectType.Elvis1:
                    if (get && filter47 == null)
                    {
                        // This object is built with Elvis1. The TripleElvis sections further down
                        // use a different class and their own fields.
                        filter47 = new Elvis(effectType);
                    }
                    if (!get)
                    {
                        if (filter47 != null && !filter47.Equals(filter))
                        {
                            filter47.Dispose();
                            filter47 = null;
                        }
                        filter47 = (Elvis)filter;
                    }
                    return filter47;
                // Elvis slot for Elvis3.
                case EffectType.Elvis3:
                    if (get && filter48 == null)
                    {
                        // Trace: GetFilter(Elvis1) returns e. SetFilter(Elvis3, e) disposes any
                        // Elvis3 object and stores e, so filter47 and filter48 then hold the same
                        // object.
                        filter48 = new Elvis(effectType);
                    }
                    if (!get)
                    {
                        if (filter48 != null && !filter48.Equals(filter))
                        {
                            filter48.Dispose();
                            filter48 = null;
                        }
                        filter48 = (Elvis)filter;
                    }
                    return filter48;
                // Elvis slot for Elvis5. Any Elvis object passes the cast here, including one
                // built for another Elvis kind.
                case EffectType.Elvis5:
                    if (get && filter49 == null)
                    {
                        // When one object sits in two Elvis slots, a later set that replaces it in
                        // either slot disposes it, and the other slot keeps returning that same
                        // object.
                        filter49 = new Elvis(effectType);
                    }
                    if (!get)
                    {
                        if (filter49 != null && !filter49.Equals(filter))
                        {
                            filter49.Dispose();
                            filter49 = null;
                        }
                        filter49 = (Elvis)filter;
                    }
                    return filter49;
                // Halftone lives in filter50. A get builds it once, and every later get hands back
                // that instance.
                case EffectType.Halftone:
                    if (get && filter50 == null)
                    {
                        filter50 = new Halftone();
                    }
                    if (!get)
                    {
                        if (filter50 != null && !filter50.Equals(filter))
                        {
                            filter50.Dispose();
                            filter50 = null;
                        }
                        filter50 = (Halftone)filter;
                    }
                    return filter50;
                // Martini is built bare. A set with null disposes the held Martini and leaves
                // filter51 empty until the next get.
                case EffectType.Martini:
                    if (get && filter51 == null)
                    {
                        filter51 = new Martini();
                    }
                    if (!get)
                    {
                        if (filter51 != null && !filter51.Equals(filter))
                        {
                            filter51.Dispose();
                            filter51 = null;
                        }
                        filter51 = (Martini)filter;
                    }
                    return filter51;
                // NeonArt and NeonGlow2, in the next section, are separate classes kept in
                // filter52 and filter53.
                case EffectType.NeonArt:
                    if (get && filter52 == null)
                    {
                        filter52 = new NeonArt();
                    }
                    if (!get)
                    {
                        if (filter52 != null && !filter52.Equals(filter))
                        {
                            filter52.Dispose();
                            filter52 = null;
                        }
                        filter52 = (NeonArt)filter;
                    }
                    return filter52;
                // The cast into filter53 throws for any class other than NeonGlow2 or a subclass
                // of it. That happens after the old object is already gone.
                case EffectType.NeonGlow2:
                    if (get && filter53 == null)
                    {
                        filter53 = new NeonGlow2();
                    }
                    if (!get)
                    {
                        if (filter53 != null && !filter53.Equals(filter))
                        {
                            filter53.Dispose();
                            filter53 = null;
                        }
                        filter53 = (NeonGlow2)filter;
                    }
                    return filter53;
                // Lichtenstein is built without a kind. A GetFilter after a failed set, with the
                // slot now empty, builds a new object with defaults.
                case EffectType.Lichtenstein:
                    if (get && filter54 == null)
                    {
                        filter54 = new Lichtenstein();
                    }
                    if (!get)
                    {
                        if (filter54 != null && !filter54.Equals(filter))
                        {
                            filter54.Dispose();
                            filter54 = null;
                        }
                        filter54 = (Lichtenstein)filter;
                    }
                    return filter54;
                // EndlessSummer sits in filter55. The check against the incoming object runs only
                // in set mode, never during a get.
                case EffectType.EndlessSummer:
                    if (get && filter55 == null)
                    {
                        filter55 = new EndlessSummer();
                    }
                    if (!get)
                    {
                        if (filter55 != null && !filter55.Equals(filter))
                        {
                            filter55.Dispose();
                            filter55 = null;
                        }
                        filter55 = (EndlessSummer)filter;
                    }
                    return filter55;
                // YesWeCan is constructed bare, and its slot is filled lazily on the first
                // request.
                case EffectType.YesWeCan:
                    if (get && filter56 == null)
                    {
                        filter56 = new YesWeCan();
                    }
                    if (!get)
                    {
                        if (filter56 != null && !filter56.Equals(filter))
                        {
                            filter56.Dispose();
                            filter56 = null;
                        }
                        filter56 = (YesWeCan)filter;
                    }
                    return filter56;
                // ClearImage is the only class under this kind but is still built with the kind.
                case EffectType.ClearImageMode1:
                    if (get && filter57 == null)
                    {
                        // Only the ClearImageMode1 label reaches this section, so the kind given
                        // to ClearImage is always ClearImageMode1.
                        filter57 = new ClearImage(effectType);
                    }
                    if (!get)
                    {
                        if (filter57 != null && !filter57.Equals(filter))
                        {
                            filter57.Dispose();
                            filter57 = null;
                        }
                        filter57 = (ClearImage)filter;
                    }
                    return filter57;
                // RedEyeRemoval sits in filter58. Passing the stored object back to SetFilter
                // leaves it undisposed and stored.
                case EffectType.RedEyeRemoval:
                    if (get && filter58 == null)
                    {
                        filter58 = new RedEyeRemoval();
                    }
                    if (!get)
                    {
                        if (filter58 != null && !filter58.Equals(filter))
                        {
                            filter58.Dispose();
                            filter58 = null;
                        }
                        filter58 = (RedEyeRemoval)filter;
                    }
                    return filter58;
                // AddNoise is built bare. After a set stores a caller's object, the collection
                // treats that object as its own and disposes it on the next replacement.
                case EffectType.AddNoise:
                    if (get && filter59 == null)
                    {
                        filter59 = new AddNoise();
                    }
                    if (!get)
                    {
                        if (filter59 != null && !filter59.Equals(filter))
                        {
                            filter59.Dispose();
                            filter59 = null;
                        }
                        filter59 = (AddNoise)filter;
                    }
                    return filter59;
                // Despeckle has its own field, filter60. Clearing it has no effect on the Median
                // or EdgePreservingBlur objects in neighbouring sections.
                case EffectType.Despeckle:
                    if (get && filter60 == null)
                    {
                        filter60 = new Despeckle();
                    }
                    if (!get)
                    {
                        if (filter60 != null && !filter60.Equals(filter))
                        {
                            filter60.Dispose();
                            filter60 = null;
                        }
                        filter60 = (Despeckle)filter;
                    }
                    return filter60;
                // EdgePreservingBlur, in filter61, is filled on first get. A set before that
                // stores the caller's object without disposing anything.
                case EffectType.EdgePreservingBlur:
                    if (get && filter61 == null)
                    {
                        filter61 = new EdgePreservingBlur();
                    }
                    if (!get)
                    {
                        if (filter61 != null && !filter61.Equals(filter))
                        {
                            filter61.Dispose();
                            filter61 = null;
                        }
                        filter61 = (EdgePreservingBlur)filter;
                    }
                    return filter61;
                // Median is built bare. Two gets return the same object, and a set with a
                // different Median disposes that object.
                case EffectType.Median:
                    if (get && filter62 == null)
                    {
                        filter62 = new Median();
                    }
                    if (!get)
                    {
                        if (filter62 != null && !filter62.Equals(filter))
                        {
                            filter62.Dispose();
                            filter62 = null;
                        }
                        filter62 = (Median)filter;
                    }
                    return filter62;
                // ChannelFiltering is a different class from ChannelFilter. The six kinds that
                // follow use ChannelFilter.
                case EffectType.ChannelFiltering:
                    if (get && filter63 == null)
                    {
                        // ChannelFiltering is built without a kind. Only this one label reaches
                        // the section.
                        filter63 = new ChannelFiltering();
                    }
                    if (!get)
                    {
                        if (filter63 != null && !filter63.Equals(filter))
                        {
                            filter63.Dispose();
                            filter63 = null;
                        }
                        filter63 = (ChannelFiltering)filter;
                    }
                    return filter63;
                // ChannelFilter serves Bytes, Floats, Colors, Halfword, Oddword and Colorword,
                // each with its own slot built with its own kind.
                case EffectType.Bytes:
                    if (get && filter64 == null)
                    {
                        // This object is built with Bytes. The other five ChannelFilter sections
                        // each pass their own kind and keep their own object.
                        filter64 = new ChannelFilter(effectType);
                    }
                    if (!get)
                    {
                        if (filter64 != null && !filter64.Equals(filter))
                        {
                            filter64.Dispose();
                            filter64 = null;
                        }
                        filter64 = (ChannelFilter)filter;
                    }
                    return filter64;
                // ChannelFilter slot for Floats.
                case EffectType.Floats:
                    if (get && filter65 == null)
                    {
                        // This object is built with Floats, so filter64 and filter65 never hold
                        // the same object unless a caller stores one object under both kinds.
                        filter65 = new ChannelFilter(effectType);
                    }
                    if (!get)
                    {
                        if (filter65 != null && !filter65.Equals(filter))
                        {
                            filter65.Dispose();
                            filter65 = null;
                        }
                        filter65 = (ChannelFilter)filter;
                    }
                    return filter65;
                // An MCGradient built with ColorGradient5pt, kept apart from the MCGradient4 and
                // ColorGradient7pt instances.
                case EffectType.ColorGradient5pt:
                    if (get && filter66 == null)
                    {
                        // This object is built with ColorGradient5pt. A set here leaves the
                        // MCGradient4 object in filter42 as it was.
                        filter66 = new MCGradient(effectType);
                    }
                    if (!get)
                    {
                        if (filter66 != null && !filter66.Equals(filter))
                        {
                            filter66.Dispose();
                            filter66 = null;
                        }
                        filter66 = (MCGradient)filter;
                    }
                    return filter66;
                // ChannelFilter slot for Colors. The Hue case that follows uses a class of its
                // own.
                case EffectType.Colors:
                    if (get && filter67 == null)
                    {
                        // This object is built with Colors. The cast checks only the ChannelFilter
                        // class, not which of the six kinds built the object.
                        filter67 = new ChannelFilter(effectType);
                    }
                    if (!get)
                    {
                        if (filter67 != null && !filter67.Equals(filter))
                        {
                            filter67.Dispose();
                            filter67 = null;
                        }
                        filter67 = (ChannelFilter)filter;
                    }
                    return filter67;
                // Hue is a bare class in filter68. A ChannelFilter passed here fails the cast
                // unless it also derives from Hue.
                case EffectType.Hue:
                    if (get && filter68 == null)
                    {
                        filter68 = new Hue();
                    }
                    if (!get)
                    {
                        if (filter68 != null && !filter68.Equals(filter))
                        {
                            filter68.Dispose();
                            filter68 = null;
                        }
                        filter68 = (Hue)filter;
                    }
                    return filter68;
                // ChannelFilter slot for Halfword.
                case EffectType.Halfword:
                    if (get && filter69 == null)
                    {
                        // This object is built with Halfword, and its settings apply only to the
                        // object stored in filter69.
                        filter69 = new ChannelFilter(effectType);
                    }
                    if (!get)
                    {
                        if (filter69 != null && !filter69.Equals(filter))
                        {
                            filter69.Dispose();
                            filter69 = null;
                        }
                        filter69 = (ChannelFilter)filter;
                    }
                    return filter69;
                // ChannelFilter slot for Oddword.
                case EffectType.Oddword:
                    if (get && filter70 == null)
                    {
                        // This object is built with Oddword. A set with null here empties filter70
                        // alone.
                        filter70 = new ChannelFilter(effectType);
                    }
                    if (!get)
                    {
                        if (filter70 != null && !filter70.Equals(filter))
                        {
                            filter70.Dispose();
                            filter70 = null;
                        }
                        filter70 = (ChannelFilter)filter;
                    }
                    return filter70;
                // ChannelFilter slot for Colorword, the last of the six kinds sharing this class.
                case EffectType.Colorword:
                    if (get && filter71 == null)
                    {
                        // This object is built with Colorword. As in the other ChannelFilter
                        // slots, a caller's object stored here is disposed by the next replacing
                        // set.
                        filter71 = new ChannelFilter(effectType);
                    }
                    if (!get)
                    {
                        if (filter71 != null && !filter71.Equals(filter))
                        {
                            filter71.Dispose();
                            filter71 = null;
                        }
                        filter71 = (ChannelFilter)filter;
                    }
                    return filter71;
                // BevelEdges is built bare. filter72 is returned in both modes, and GetFilter
                // hands that value to the caller.
                case EffectType.BevelEdges:
                    if (get && filter72 == null)
                    {
                        filter72 = new BevelEdges();
                    }
                    if (!get)
                    {
                        if (filter72 != null && !filter72.Equals(filter))
                        {
                            filter72.Dispose();
                            filter72 = null;
                        }
                        filter72 = (BevelEdges)filter;
                    }
                    return filter72;
                // Cube sits in filter73. A get never disposes it, and a set disposes it only when
                // the incoming object is not equal to it.
                case EffectType.Cube:
                    if (get && filter73 == null)
                    {
                        filter73 = new Cube();
                    }
                    if (!get)
                    {
                        if (filter73 != null && !filter73.Equals(filter))
                        {
                            filter73.Dispose();
                            filter73 = null;
                        }
                        filter73 = (Cube)filter;
                    }
                    return filter73;
                // MapImage is built with no arguments on the first request and reused afterwards.
                case EffectType.MapImage:
                    if (get && filter74 == null)
                    {
                        filter74 = new MapImage();
                    }
                    if (!get)
                    {
                        if (filter74 != null && !filter74.Equals(filter))
                        {
                            filter74.Dispose();
                            filter74 = null;
                        }
                        filter74 = (MapImage)filter;
                    }
                    return filter74;
                // Photobend and Photofold, in the next section, are separate classes kept in
                // filter75 and filter76.
                case EffectType.Photobend:
                    if (get && filter75 == null)
                    {
                        filter75 = new Photobend();
                    }
                    if (!get)
                    {
                        if (filter75 != null && !filter75.Equals(filter))
                        {
                            filter75.Dispose();
                            filter75 = null;
                        }
                        filter75 = (Photobend)filter;
                    }
                    return filter75;
                // Trace: SetFilter(Photofold, x) with filter76 empty stores x.
                // SetFilter(Photofold, y) then disposes x and stores y.
                case EffectType.Photofold:
                    if (get && filter76 == null)
                    {
                        filter76 = new Photofold();
                    }
                    if (!get)
                    {
                        if (filter76 != null && !filter76.Equals(filter))
                        {
                            filter76.Dispose();
                            filter76 = null;
                        }
                        filter76 = (Photofold)filter;
                    }
                    return filter76;
                // BlackPencil is built bare. Its slot stays filled until a set under BlackPencil
                // changes it.
                case EffectType.BlackPencil:
                    if (get && filter77 == null)
                    {
                        filter77 = new BlackPencil();
                    }
                    if (!get)
                    {
                        if (filter77 != null && !filter77.Equals(filter))
                        {
                            filter77.Dispose();
                            filter77 = null;
                        }
                        filter77 = (BlackPencil)filter;
                    }
                    return filter77;
                // TomSlaughter serves seven kinds. This one and SwampMonster are here;
                // AquarellaSpring, Debonair, PlasticPuppet, PotionOfLove and ThePhantom come
                // later. Each kind keeps its own instance built with that kind.
                case EffectType.TomSlaughterInverted:
                    if (get && filter78 == null)
                    {
                        // This object is built with TomSlaughterInverted. Twelve more TomSlaughter
                        // slots appear later in the switch, each with its own object.
                        filter78 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter78 != null && !filter78.Equals(filter))
                        {
                            filter78.Dispose();
                            filter78 = null;
                        }
                        filter78 = (TomSlaughter)filter;
                    }
                    return filter78;
                // TomSlaughter slot for TomSlaughterSwampMonster.
                case EffectType.TomSlaughterSwampMonster:
                    if (get && filter79 == null)
                    {
                        // This object is built with TomSlaughterSwampMonster, and only a set under
                        // this kind can replace it.
                        filter79 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter79 != null && !filter79.Equals(filter))
                        {
                            filter79.Dispose();
                            filter79 = null;
                        }
                        filter79 = (TomSlaughter)filter;
                    }
                    return filter79;
                // ColorAccent is built bare in filter80. A wrong-class set disposes it and leaves
                // the slot empty.
                case EffectType.ColorAccent:
                    if (get && filter80 == null)
                    {
                        filter80 = new ColorAccent();
                    }
                    if (!get)
                    {
                        if (filter80 != null && !filter80.Equals(filter))
                        {
                            filter80.Dispose();
                            filter80 = null;
                        }
                        filter80 = (ColorAccent)filter;
                    }
                    return filter80;
                // DiscoLights, in filter81, is a separate class from the DiscoBall section further
                // down.
                case EffectType.DiscoLights:
                    if (get && filter81 == null)
                    {
                        filter81 = new DiscoLights();
                    }
                    if (!get)
                    {
                        if (filter81 != null && !filter81.Equals(filter))
                        {
                            filter81.Dispose();
                            filter81 = null;
                        }
                        filter81 = (DiscoLights)filter;
                    }
                    return filter81;
                // Shares the UnsharpMask class with the UnsharpMask and JoePublic kinds, but keeps
                // a separate instance built with FormalDress1.
                case EffectType.FormalDress1:
                    if (get && filter82 == null)
                    {
                        // This object is built with FormalDress1. A set here disposes only the
                        // object in filter82.
                        filter82 = new UnsharpMask(effectType);
                    }
                    if (!get)
                    {
                        if (filter82 != null && !filter82.Equals(filter))
                        {
                            filter82.Dispose();
                            filter82 = null;
                        }
                        filter82 = (UnsharpMask)filter;
                    }
                    return filter82;
                // Graffiti is built bare. The same instance comes back from every get until a set
                // under Graffiti changes it.
                case EffectType.Graffiti:
                    if (get && filter83 == null)
                    {
                        filter83 = new Graffiti();
                    }
                    if (!get)
                    {
                        if (filter83 != null && !filter83.Equals(filter))
                        {
                            filter83.Dispose();
                            filter83 = null;
                        }
                        filter83 = (Graffiti)filter;
                    }
                    return filter83;
                // A third UnsharpMask slot, built with JoePublic. The cast only checks the class,
                // so any UnsharpMask object is accepted here whatever kind it was built with.
                case EffectType.JoePublic:
                    if (get && filter84 == null)
                    {
                        // This object is built with JoePublic. Two gets return the same object
                        // from filter84.
                        filter84 = new UnsharpMask(effectType);
                    }
                    if (!get)
                    {
                        if (filter84 != null && !filter84.Equals(filter))
                        {
                            filter84.Dispose();
                            filter84 = null;
                        }
                        filter84 = (UnsharpMask)filter;
                    }
                    return filter84;
                // The MosaicSimple kind is served by the PhotoMosaicSimple class.
                case EffectType.MosaicSimple:
                    if (get && filter85 == null)
                    {
                        // The class built here is PhotoMosaicSimple, with no kind, and a set must
                        // pass an object of that class.
                        filter85 = new PhotoMosaicSimple();
                    }
                    if (!get)
                    {
                        if (filter85 != null && !filter85.Equals(filter))
                        {
                            filter85.Dispose();
                            filter85 = null;
                        }
                        filter85 = (PhotoMosaicSimple)filter;
                    }
                    return filter85;
                // Posterize is built bare. A set with the held object itself is a no-op apart from
                // the re-store.
                case EffectType.Posterize:
                    if (get && filter86 == null)
                    {
                        filter86 = new Posterize();
                    }
                    if (!get)
                    {
                        if (filter86 != null && !filter86.Equals(filter))
                        {
                            filter86.Dispose();
                            filter86 = null;
                        }
                        filter86 = (Posterize)filter;
                    }
                    return filter86;
                // Psychedelic sits in filter87. Gets never dispose it, and sets dispose it only
                // when replacing it.
                case EffectType.Psychedelic:
                    if (get && filter87 == null)
                    {
                        filter87 = new Psychedelic();
                    }
                    if (!get)
                    {
                        if (filter87 != null && !filter87.Equals(filter))
                        {
                            filter87.Dispose();
                            filter87 = null;
                        }
                        filter87 = (Psychedelic)filter;
                    }
                    return filter87;
                // Sketch is built with no arguments. After a clearing set, the next get builds a
                // new object with default settings.
                case EffectType.Sketch:
                    if (get && filter88 == null)
                    {
                        filter88 = new Sketch();
                    }
                    if (!get)
                    {
                        if (filter88 != null && !filter88.Equals(filter))
                        {
                            filter88.Dispose();
                            filter88 = null;
                        }
                        filter88 = (Sketch)filter;
                    }
                    return filter88;
                // Solarize in filter89: a set with another Solarize disposes the held one before
                // storing the new one.
                case EffectType.Solarize:
                    if (get && filter89 == null)
                    {
                        filter89 = new Solarize();
                    }
                    if (!get)
                    {
                        if (filter89 != null && !filter89.Equals(filter))
                        {
                            filter89.Dispose();
                            filter89 = null;
                        }
                        filter89 = (Solarize)filter;
                    }
                    return filter89;
                // StainedGlass is built bare. Trace: get builds s, set null disposes s, and get
                // builds a new one.
                case EffectType.StainedGlass:
                    if (get && filter90 == null)
                    {
                        filter90 = new StainedGlass();
                    }
                    if (!get)
                    {
                        if (filter90 != null && !filter90.Equals(filter))
                        {
                            filter90.Dispose();
                            filter90 = null;
                        }
                        filter90 = (StainedGlass)filter;
                    }
                    return filter90;
                // StreetArtStencil has its own field, filter91. The cast below requires a
                // StreetArtStencil or null.
                case EffectType.StreetArtStencil:
                    if (get && filter91 == null)
                    {
                        filter91 = new StreetArtStencil();
                    }
                    if (!get)
                    {
                        if (filter91 != null && !filter91.Equals(filter))
                        {
                            filter91.Dispose();
                            filter91 = null;
                        }
                        filter91 = (StreetArtStencil)filter;
                    }
                    return filter91;
                // ThresholdLines, in filter92, is a separate class from the Threshold section
                // further down.
                case EffectType.ThresholdLines:
                    if (get && filter92 == null)
                    {
                        filter92 = new ThresholdLines();
                    }
                    if (!get)
                    {
                        if (filter92 != null && !filter92.Equals(filter))
                        {
                            filter92.Dispose();
                            filter92 = null;
                        }
                        filter92 = (ThresholdLines)filter;
                    }
                    return filter92;
                // UrbanInk is built bare and kept in filter93 until a set under UrbanInk replaces
                // it.
                case EffectType.UrbanInk:
                    if (get && filter93 == null)
                    {
                        filter93 = new UrbanInk();
                    }
                    if (!get)
                    {
                        if (filter93 != null && !filter93.Equals(filter))
                        {
                            filter93.Dispose();
                            filter93 = null;
                        }
                        filter93 = (UrbanInk)filter;
                    }
                    return filter93;
                // Correlation is the only class under this kind, yet it is built with the kind.
                case EffectType.Correlation:
                    if (get && filter94 == null)
                    {
                        // Only the Correlation label reaches this section, so the constructor
                        // always receives Correlation.
                        filter94 = new Correlation(effectType);
                    }
                    if (!get)
                    {
                        if (filter94 != null && !filter94.Equals(filter))
                        {
                            filter94.Dispose();
                            filter94 = null;
                        }
                        filter94 = (Correlation)filter;
                    }
                    return filter94;
                // MotionBlur, RadialBlur, SpinBlur and ZoomBlur are four classes in four fields,
                // filter95 to filter98, each built bare.
                case EffectType.MotionBlur:
                    if (get && filter95 == null)
                    {
                        filter95 = new MotionBlur();
                    }
                    if (!get)
                    {
                        if (filter95 != null && !filter95.Equals(filter))
                        {
                            filter95.Dispose();
                            filter95 = null;
                        }
                        filter95 = (MotionBlur)filter;
                    }
                    return filter95;
                // The cast into filter96 takes only a RadialBlur, a subclass of it, or null. Any
                // other class leaves the slot empty after its old object is disposed.
                case EffectType.RadialBlur:
                    if (get && filter96 == null)
                    {
                        filter96 = new RadialBlur();
                    }
                    if (!get)
                    {
                        if (filter96 != null && !filter96.Equals(filter))
                        {
                            filter96.Dispose();
                            filter96 = null;
                        }
                        filter96 = (RadialBlur)filter;
                    }
                    return filter96;
                // SpinBlur is built on first get. A set that arrives before any get stores the
                // caller's object without disposing anything.
                case EffectType.SpinBlur:
                    if (get && filter97 == null)
                    {
                        filter97 = new SpinBlur();
                    }
                    if (!get)
                    {
                        if (filter97 != null && !filter97.Equals(filter))
                        {
                            filter97.Dispose();
                            filter97 = null;
                        }
                        filter97 = (SpinBlur)filter;
                    }
                    return filter97;
                // ZoomBlur in filter98: the stored object is returned by reference, so callers
                // share one instance.
                case EffectType.ZoomBlur:
                    if (get && filter98 == null)
                    {
                        filter98 = new ZoomBlur();
                    }
                    if (!get)
                    {
                        if (filter98 != null && !filter98.Equals(filter))
                        {
                            filter98.Dispose();
                            filter98 = null;
                        }
                        filter98 = (ZoomBlur)filter;
                    }
                    return filter98;
                // Polaroid serves ten kinds: Polaroid1 here, plus NaturalColorPolaroid1, 2, 4, 6,
                // 7, 8, 9 and FadedPolaroid3 and 7. Each has its own slot built with its own kind.
                case EffectType.Polaroid1:
                    if (get && filter99 == null)
                    {
                        // This object is built with Polaroid1. The eighteen other Polaroid slots
                        // each keep an object built with their own kind.
                        filter99 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter99 != null && !filter99.Equals(filter))
                        {
                            filter99.Dispose();
                            filter99 = null;
                        }
                        filter99 = (Polaroid)filter;
                    }
                    return filter99;
                // Grayscale is built bare. A set with null disposes the held object and empties
                // filter100.
                case EffectType.Grayscale:
                    if (get && filter100 == null)
                    {
                        filter100 = new Grayscale();
                    }
                    if (!get)
                    {
                        if (filter100 != null && !filter100.Equals(filter))
                        {
                            filter100.Dispose();
                            filter100 = null;
                        }
                        filter100 = (Grayscale)filter;
                    }
                    return filter100;
                // HolgaNormal and HolgaVignetted share the Holga class, each built with its own
                // kind.
                case EffectType.HolgaNormal:
                    if (get && filter101 == null)
                    {
                        // This object is built with HolgaNormal. A set here disposes only
                        // filter101's object.
                        filter101 = new Holga(effectType);
                    }
                    if (!get)
                    {
                        if (filter101 != null && !filter101.Equals(filter))
                        {
                            filter101.Dispose();
                            filter101 = null;
                        }
                        filter101 = (Holga)filter;
                    }
                    return filter101;
                // Holga slot for HolgaVignetted.
                case EffectType.HolgaVignetted:
                    if (get && filter102 == null)
                    {
                        // This object is built with HolgaVignetted. The cast would also accept a
                        // Holga built with HolgaNormal.
                        filter102 = new Holga(effectType);
                    }
                    if (!get)
                    {
                        if (filter102 != null && !filter102.Equals(filter))
                        {
                            filter102.Dispose();
                            filter102 = null;
                        }
                        filter102 = (Holga)filter;
                    }
                    return filter102;
                // Invert, in filter103, and InvertLuminance, in filter104, are separate classes
                // with separate cases.
                case EffectType.Invert:
                    if (get && filter103 == null)
                    {
                        filter103 = new Invert();
                    }
                    if (!get)
                    {
                        if (filter103 != null && !filter103.Equals(filter))
                        {
                            filter103.Dispose();
                            filter103 = null;
                        }
                        filter103 = (Invert)filter;
                    }
                    return filter103;
                // Trace: GetFilter(InvertLuminance) twice returns one object. A set with a
                // different InvertLuminance disposes that object and stores the new one.
                case EffectType.InvertLuminance:
                    if (get && filter104 == null)
                    {
                        filter104 = new InvertLuminance();
                    }
                    if (!get)
                    {
                        if (filter104 != null && !filter104.Equals(filter))
                        {
                            filter104.Dispose();
                            filter104 = null;
                        }
                        filter104 = (InvertLuminance)filter;
                    }
                    return filter104;
                // ReduceColors is built with no arguments, filled lazily and reused.
                case EffectType.ReduceColors:
                    if (get && filter105 == null)
                    {
                        filter105 = new ReduceColors();
                    }
                    if (!get)
                    {
                        if (filter105 != null && !filter105.Equals(filter))
                        {
                            filter105.Dispose();
                            filter105 = null;
                        }
                        filter105 = (ReduceColors)filter;
                    }
                    return filter105;
                // ReplaceColor sits in filter106. A wrong-class set here disposes it and leaves
                // the slot null.
                case EffectType.ReplaceColor:
                    if (get && filter106 == null)
                    {
                        filter106 = new ReplaceColor();
                    }
                    if (!get)
                    {
                        if (filter106 != null && !filter106.Equals(filter))
                        {
                            filter106.Dispose();
                            filter106 = null;
                        }
                        filter106 = (ReplaceColor)filter;
                    }
                    return filter106;
                // RotateChannels serves RotateChannels0 here and five Blue kinds near the end of
                // the switch. Each kind keeps its own slot.
                case EffectType.RotateChannels0:
                    if (get && filter107 == null)
                    {
                        // This object is built with RotateChannels0. The five Blue kinds near the
                        // end keep their own RotateChannels objects.
                        filter107 = new RotateChannels(effectType);
                    }
                    if (!get)
                    {
                        if (filter107 != null && !filter107.Equals(filter))
                        {
                            filter107.Dispose();
                            filter107 = null;
                        }
                        filter107 = (RotateChannels)filter;
                    }
                    return filter107;
                // Sepia is built bare. The same object is returned from every get until a set
                // under Sepia replaces it.
                case EffectType.Sepia:
                    if (get && filter108 == null)
                    {
                        filter108 = new Sepia();
                    }
                    if (!get)
                    {
                        if (filter108 != null && !filter108.Equals(filter))
                        {
                            filter108.Dispose();
                            filter108 = null;
                        }
                        filter108 = (Sepia)filter;
                    }
                    return filter108;
                // BrickWall, in filter109, is filled on first get and disposed only by a replacing
                // set.
                case EffectType.BrickWall:
                    if (get && filter109 == null)
                    {
                        filter109 = new BrickWall();
                    }
                    if (!get)
                    {
                        if (filter109 != null && !filter109.Equals(filter))
                        {
                            filter109.Dispose();
                            filter109 = null;
                        }
                        filter109 = (BrickWall)filter;
                    }
                    return filter109;
                // Checkerboard is built bare. Passing the stored instance back to SetFilter keeps
                // it alive.
                case EffectType.Checkerboard:
                    if (get && filter110 == null)
                    {
                        filter110 = new Checkerboard();
                    }
                    if (!get)
                    {
                        if (filter110 != null && !filter110.Equals(filter))
                        {
                            filter110.Dispose();
                            filter110 = null;
                        }
                        filter110 = (Checkerboard)filter;
                    }
                    return filter110;
                // The RenderWaves class serves ChromeSpheres, Lines, RenderWaves and Waves, each
                // with its own slot built with that kind.
                case EffectType.ChromeSpheres:
                    if (get && filter111 == null)
                    {
                        // This object is built with ChromeSpheres. The class is RenderWaves, so
                        // the cast below takes any RenderWaves object.
                        filter111 = new RenderWaves(effectType);
                    }
                    if (!get)
                    {
                        if (filter111 != null && !filter111.Equals(filter))
                        {
                            filter111.Dispose();
                            filter111 = null;
                        }
                        filter111 = (RenderWaves)filter;
                    }
                    return filter111;
                // ColoredCircles is built bare in filter112. It is separate from RetroCircles and
                // the RetroPopCircles slots.
                case EffectType.ColoredCircles:
                    if (get && filter112 == null)
                    {
                        filter112 = new ColoredCircles();
                    }
                    if (!get)
                    {
                        if (filter112 != null && !filter112.Equals(filter))
                        {
                            filter112.Dispose();
                            filter112 = null;
                        }
                        filter112 = (ColoredCircles)filter;
                    }
                    return filter112;
                // Fifties is built with no arguments. After a clearing set, the next get builds a
                // fresh Fifties.
                case EffectType.Fifties:
                    if (get && filter113 == null)
                    {
                        filter113 = new Fifties();
                    }
                    if (!get)
                    {
                        if (filter113 != null && !filter113.Equals(filter))
                        {
                            filter113.Dispose();
                            filter113 = null;
                        }
                        filter113 = (Fifties)filter;
                    }
                    return filter113;
                // Honeycomb sits in filter114. The null test keeps Equals from being called on an
                // empty slot.
                case EffectType.Honeycomb:
                    if (get && filter114 == null)
                    {
                        filter114 = new Honeycomb();
                    }
                    if (!get)
                    {
                        if (filter114 != null && !filter114.Equals(filter))
                        {
                            filter114.Dispose();
                            filter114 = null;
                        }
                        filter114 = (Honeycomb)filter;
                    }
                    return filter114;
                // RenderWaves slot for the Lines kind.
                case EffectType.Lines:
                    if (get && filter115 == null)
                    {
                        // This object is built with Lines into filter115, separate from the other
                        // three RenderWaves objects.
                        filter115 = new RenderWaves(effectType);
                    }
                    if (!get)
                    {
                        if (filter115 != null && !filter115.Equals(filter))
                        {
                            filter115.Dispose();
                            filter115 = null;
                        }
                        filter115 = (RenderWaves)filter;
                    }
                    return filter115;
                // Maze is built bare. The maze sections further down (HexagonMaze,
                // MazeFromClipArt, MazeFromShape, MazeGenerator) use their own classes and fields.
                case EffectType.Maze:
                    if (get && filter116 == null)
                    {
                        filter116 = new Maze();
                    }
                    if (!get)
                    {
                        if (filter116 != null && !filter116.Equals(filter))
                        {
                            filter116.Dispose();
                            filter116 = null;
                        }
                        filter116 = (Maze)filter;
                    }
                    return filter116;
                // RandomSizedDots is built on first get and reused after that.
                case EffectType.RandomSizedDots:
                    if (get && filter117 == null)
                    {
                        filter117 = new RandomSizedDots();
                    }
                    if (!get)
                    {
                        if (filter117 != null && !filter117.Equals(filter))
                        {
                            filter117.Dispose();
                            filter117 = null;
                        }
                        filter117 = (RandomSizedDots)filter;
                    }
                    return filter117;
                // Rays in filter118: a set with a different Rays disposes the held one first.
                case EffectType.Rays:
                    if (get && filter118 == null)
                    {
                        filter118 = new Rays();
                    }
                    if (!get)
                    {
                        if (filter118 != null && !filter118.Equals(filter))
                        {
                            filter118.Dispose();
                            filter118 = null;
                        }
                        filter118 = (Rays)filter;
                    }
                    return filter118;
                // RenderWaves slot for the RenderWaves kind itself.
                case EffectType.RenderWaves:
                    if (get && filter119 == null)
                    {
                        // This object is built with the RenderWaves kind, and filter119 keeps it
                        // apart from the Waves and Lines objects.
                        filter119 = new RenderWaves(effectType);
                    }
                    if (!get)
                    {
                        if (filter119 != null && !filter119.Equals(filter))
                        {
                            filter119.Dispose();
                            filter119 = null;
                        }
                        filter119 = (RenderWaves)filter;
                    }
                    return filter119;
                // RetroCircles is built bare and differs in class from the RetroPopCircles
                // sections that follow.
                case EffectType.RetroCircles:
                    if (get && filter120 == null)
                    {
                        filter120 = new RetroCircles();
                    }
                    if (!get)
                    {
                        if (filter120 != null && !filter120.Equals(filter))
                        {
                            filter120.Dispose();
                            filter120 = null;
                        }
                        filter120 = (RetroCircles)filter;
                    }
                    return filter120;
                // RetroPopCircles1 and RetroPopCircles2 share one class, each built with its kind.
                case EffectType.RetroPopCircles1:
                    if (get && filter121 == null)
                    {
                        // This object is built with RetroPopCircles1, and filter121 holds it.
                        filter121 = new RetroPopCircles(effectType);
                    }
                    if (!get)
                    {
                        if (filter121 != null && !filter121.Equals(filter))
                        {
                            filter121.Dispose();
                            filter121 = null;
                        }
                        filter121 = (RetroPopCircles)filter;
                    }
                    return filter121;
                // RetroPopCircles slot for RetroPopCircles2.
                case EffectType.RetroPopCircles2:
                    if (get && filter122 == null)
                    {
                        // This object is built with RetroPopCircles2. Trace:
                        // SetFilter(RetroPopCircles2, null) disposes this object while filter121
                        // keeps its own.
                        filter122 = new RetroPopCircles(effectType);
                    }
                    if (!get)
                    {
                        if (filter122 != null && !filter122.Equals(filter))
                        {
                            filter122.Dispose();
                            filter122 = null;
                        }
                        filter122 = (RetroPopCircles)filter;
                    }
                    return filter122;
                // RetroPopSquares and RetroSquares, in the next section, are two bare classes in
                // filter123 and filter124.
                case EffectType.RetroPopSquares:
                    if (get && filter123 == null)
                    {
                        filter123 = new RetroPopSquares();
                    }
                    if (!get)
                    {
                        if (filter123 != null && !filter123.Equals(filter))
                        {
                            filter123.Dispose();
                            filter123 = null;
                        }
                        filter123 = (RetroPopSquares)filter;
                    }
                    return filter123;
                // RetroSquares is filled lazily. A set with the same object disposes nothing.
                case EffectType.RetroSquares:
                    if (get && filter124 == null)
                    {
                        filter124 = new RetroSquares();
                    }
                    if (!get)
                    {
                        if (filter124 != null && !filter124.Equals(filter))
                        {
                            filter124.Dispose();
                            filter124 = null;
                        }
                        filter124 = (RetroSquares)filter;
                    }
                    return filter124;
                // TechnoDots1 and TechnoDots share the TechnoDots class but use different slots,
                // the other being filter261.
                case EffectType.TechnoDots1:
                    if (get && filter125 == null)
                    {
                        // This object is built with TechnoDots1. The TechnoDots kind builds a
                        // second object of this class into filter261.
                        filter125 = new TechnoDots(effectType);
                    }
                    if (!get)
                    {
                        if (filter125 != null && !filter125.Equals(filter))
                        {
                            filter125.Dispose();
                            filter125 = null;
                        }
                        filter125 = (TechnoDots)filter;
                    }
                    return filter125;
                // TechnoSquares1 and TechnoSquares share the TechnoSquares class, the other slot
                // being filter263.
                case EffectType.TechnoSquares1:
                    if (get && filter126 == null)
                    {
                        // This object is built with TechnoSquares1. The TechnoSquares kind builds
                        // its own object into filter263.
                        filter126 = new TechnoSquares(effectType);
                    }
                    if (!get)
                    {
                        if (filter126 != null && !filter126.Equals(filter))
                        {
                            filter126.Dispose();
                            filter126 = null;
                        }
                        filter126 = (TechnoSquares)filter;
                    }
                    return filter126;
                // The Waves kind is served by RenderWaves, not by the Waves class. The Waves class
                // sits under Waves3.
                case EffectType.Waves:
                    if (get && filter127 == null)
                    {
                        // This object is built with the Waves kind as a RenderWaves, so a
                        // Waves-class object passed here fails the cast unless it derives from
                        // RenderWaves.
                        filter127 = new RenderWaves(effectType);
                    }
                    if (!get)
                    {
                        if (filter127 != null && !filter127.Equals(filter))
                        {
                            filter127.Dispose();
                            filter127 = null;
                        }
                        filter127 = (RenderWaves)filter;
                    }
                    return filter127;
                // BendImage is built bare in filter128, one of the distortion sections that runs
                // through Twist.
                case EffectType.BendImage:
                    if (get && filter128 == null)
                    {
                        filter128 = new BendImage();
                    }
                    if (!get)
                    {
                        if (filter128 != null && !filter128.Equals(filter))
                        {
                            filter128.Dispose();
                            filter128 = null;
                        }
                        filter128 = (BendImage)filter;
                    }
                    return filter128;
                // Bulge is built with no arguments. Its slot changes only through this section.
                case EffectType.Bulge:
                    if (get && filter129 == null)
                    {
                        filter129 = new Bulge();
                    }
                    if (!get)
                    {
                        if (filter129 != null && !filter129.Equals(filter))
                        {
                            filter129.Dispose();
                            filter129 = null;
                        }
                        filter129 = (Bulge)filter;
                    }
                    return filter129;
                // CurledPage sits in filter130, and a get returns the stored object itself.
                case EffectType.CurledPage:
                    if (get && filter130 == null)
                    {
                        filter130 = new CurledPage();
                    }
                    if (!get)
                    {
                        if (filter130 != null && !filter130.Equals(filter))
                        {
                            filter130.Dispose();
                            filter130 = null;
                        }
                        filter130 = (CurledPage)filter;
                    }
                    return filter130;
                // Curls is built bare. A set that replaces it disposes the old Curls before
                // storing the new one.
                case EffectType.Curls:
                    if (get && filter131 == null)
                    {
                        filter131 = new Curls();
                    }
                    if (!get)
                    {
                        if (filter131 != null && !filter131.Equals(filter))
                        {
                            filter131.Dispose();
                            filter131 = null;
                        }
                        filter131 = (Curls)filter;
                    }
                    return filter131;
                // DistortFlag, in filter132, is a separate class from the Flags slots further
                // down.
                case EffectType.DistortFlag:
                    if (get && filter132 == null)
                    {
                        filter132 = new DistortFlag();
                    }
                    if (!get)
                    {
                        if (filter132 != null && !filter132.Equals(filter))
                        {
                            filter132.Dispose();
                            filter132 = null;
                        }
                        filter132 = (DistortFlag)filter;
                    }
                    return filter132;
                // Fold is built bare. Trace: SetFilter(Fold, null) on an empty slot does nothing
                // and returns null.
                case EffectType.Fold:
                    if (get && filter133 == null)
                    {
                        filter133 = new Fold();
                    }
                    if (!get)
                    {
                        if (filter133 != null && !filter133.Equals(filter))
                        {
                            filter133.Dispose();
                            filter133 = null;
                        }
                        filter133 = (Fold)filter;
                    }
                    return filter133;
                // Glass, in filter134, is separate from the FrostedGlass and BrokenGlass classes
                // further down.
                case EffectType.Glass:
                    if (get && filter134 == null)
                    {
                        filter134 = new Glass();
                    }
                    if (!get)
                    {
                        if (filter134 != null && !filter134.Equals(filter))
                        {
                            filter134.Dispose();
                            filter134 = null;
                        }
                        filter134 = (Glass)filter;
                    }
                    return filter134;
                // InsideOut is built on first get. A set before any get stores the caller's object
                // without disposing anything.
                case EffectType.InsideOut:
                    if (get && filter135 == null)
                    {
                        filter135 = new InsideOut();
                    }
                    if (!get)
                    {
                        if (filter135 != null && !filter135.Equals(filter))
                        {
                            filter135.Dispose();
                            filter135 = null;
                        }
                        filter135 = (InsideOut)filter;
                    }
                    return filter135;
                // Pixelate sits in filter136. Gets share one instance across all callers.
                case EffectType.Pixelate:
                    if (get && filter136 == null)
                    {
                        filter136 = new Pixelate();
                    }
                    if (!get)
                    {
                        if (filter136 != null && !filter136.Equals(filter))
                        {
                            filter136.Dispose();
                            filter136 = null;
                        }
                        filter136 = (Pixelate)filter;
                    }
                    return filter136;
                // PolarCoordinates and PolarInversion, in the next section, are separate classes
                // kept in filter137 and filter138.
                case EffectType.PolarCoordinates:
                    if (get && filter137 == null)
                    {
                        filter137 = new PolarCoordinates();
                    }
                    if (!get)
                    {
                        if (filter137 != null && !filter137.Equals(filter))
                        {
                            filter137.Dispose();
                            filter137 = null;
                        }
                        filter137 = (PolarCoordinates)filter;
                    }
                    return filter137;
                // The cast into filter138 accepts PolarInversion or null. Null leaves the slot
                // empty after the dispose.
                case EffectType.PolarInversion:
                    if (get && filter138 == null)
                    {
                        filter138 = new PolarInversion();
                    }
                    if (!get)
                    {
                        if (filter138 != null && !filter138.Equals(filter))
                        {
                            filter138.Dispose();
                            filter138 = null;
                        }
                        filter138 = (PolarInversion)filter;
                    }
                    return filter138;
                // Ripple is built bare. After a clearing set, the next get builds a new Ripple.
                case EffectType.Ripple:
                    if (get && filter139 == null)
                    {
                        filter139 = new Ripple();
                    }
                    if (!get)
                    {
                        if (filter139 != null && !filter139.Equals(filter))
                        {
                            filter139.Dispose();
                            filter139 = null;
                        }
                        filter139 = (Ripple)filter;
                    }
                    return filter139;
                // Shift, in filter140, is filled lazily and disposed only when a set replaces it.
                case EffectType.Shift:
                    if (get && filter140 == null)
                    {
                        filter140 = new Shift();
                    }
                    if (!get)
                    {
                        if (filter140 != null && !filter140.Equals(filter))
                        {
                            filter140.Dispose();
                            filter140 = null;
                        }
                        filter140 = (Shift)filter;
                    }
                    return filter140;
                // Skew is built with no arguments. A set with the same Skew leaves it stored and
                // undisposed.
                case EffectType.Skew:
                    if (get && filter141 == null)
                    {
                        filter141 = new Skew();
                    }
                    if (!get)
                    {
                        if (filter141 != null && !filter141.Equals(filter))
                        {
                            filter141.Dispose();
                            filter141 = null;
                        }
                        filter141 = (Skew)filter;
                    }
                    return filter141;
                // Sphere sits in filter142. A wrong-class set disposes it and leaves the slot
                // null.
                case EffectType.Sphere:
                    if (get && filter142 == null)
                    {
                        filter142 = new Sphere();
                    }
                    if (!get)
                    {
                        if (filter142 != null && !filter142.Equals(filter))
                        {
                            filter142.Dispose();
                            filter142 = null;
                        }
                        filter142 = (Sphere)filter;
                    }
                    return filter142;
                // Swirl, Twist and TimeWarp each have their own bare class and field.
                case EffectType.Swirl:
                    if (get && filter143 == null)
                    {
                        filter143 = new Swirl();
                    }
                    if (!get)
                    {
                        if (filter143 != null && !filter143.Equals(filter))
                        {
                            filter143.Dispose();
                            filter143 = null;
                        }
                        filter143 = (Swirl)filter;
                    }
                    return filter143;
                // TimeWarp is built on first get. The same object returns on every later get.
                case EffectType.TimeWarp:
                    if (get && filter144 == null)
                    {
                        filter144 = new TimeWarp();
                    }
                    if (!get)
                    {
                        if (filter144 != null && !filter144.Equals(filter))
                        {
                            filter144.Dispose();
                            filter144 = null;
                        }
                        filter144 = (TimeWarp)filter;
                    }
                    return filter144;
                // Twist in filter145: replacing it disposes the old Twist inside this call.
                case EffectType.Twist:
                    if (get && filter145 == null)
                    {
                        filter145 = new Twist();
                    }
                    if (!get)
                    {
                        if (filter145 != null && !filter145.Equals(filter))
                        {
                            filter145.Dispose();
                            filter145 = null;
                        }
                        filter145 = (Twist)filter;
                    }
                    return filter145;
                // The Waves class is used only for Waves3 and is built without a kind.
                case EffectType.Waves3:
                    if (get && filter146 == null)
                    {
                        // The Waves class takes no kind. The Waves kind itself builds a
                        // RenderWaves in filter127.
                        filter146 = new Waves();
                    }
                    if (!get)
                    {
                        if (filter146 != null && !filter146.Equals(filter))
                        {
                            filter146.Dispose();
                            filter146 = null;
                        }
                        filter146 = (Waves)filter;
                    }
                    return filter146;
                // Contour is built bare, the first of the edge sections that runs through
                // CannyOptimal.
                case EffectType.Contour:
                    if (get && filter147 == null)
                    {
                        filter147 = new Contour();
                    }
                    if (!get)
                    {
                        if (filter147 != null && !filter147.Equals(filter))
                        {
                            filter147.Dispose();
                            filter147 = null;
                        }
                        filter147 = (Contour)filter;
                    }
                    return filter147;
                // GlowingEdges sits in filter148. A set with another GlowingEdges disposes the
                // held one first.
                case EffectType.GlowingEdges:
                    if (get && filter148 == null)
                    {
                        filter148 = new GlowingEdges();
                    }
                    if (!get)
                    {
                        if (filter148 != null && !filter148.Equals(filter))
                        {
                            filter148.Dispose();
                            filter148 = null;
                        }
                        filter148 = (GlowingEdges)filter;
                    }
                    return filter148;
                // Laplace is built bare. The stored object is shared by every caller that gets it.
                case EffectType.Laplace:
                    if (get && filter149 == null)
                    {
                        filter149 = new Laplace();
                    }
                    if (!get)
                    {
                        if (filter149 != null && !filter149.Equals(filter))
                        {
                            filter149.Dispose();
                            filter149 = null;
                        }
                        filter149 = (Laplace)filter;
                    }
                    return filter149;
                // Outline, in filter150, is filled lazily and rebuilt only after a set empties it.
                case EffectType.Outline:
                    if (get && filter150 == null)
                    {
                        filter150 = new Outline();
                    }
                    if (!get)
                    {
                        if (filter150 != null && !filter150.Equals(filter))
                        {
                            filter150.Dispose();
                            filter150 = null;
                        }
                        filter150 = (Outline)filter;
                    }
                    return filter150;
                // Sobel is built with no arguments. A set with the stored instance disposes
                // nothing.
                case EffectType.Sobel:
                    if (get && filter151 == null)
                    {
                        filter151 = new Sobel();
                    }
                    if (!get)
                    {
                        if (filter151 != null && !filter151.Equals(filter))
                        {
                            filter151.Dispose();
                            filter151 = null;
                        }
                        filter151 = (Sobel)filter;
                    }
                    return filter151;
                // The CannyOptimal kind is served by the Canny class, built without a kind.
                case EffectType.CannyOptimal:
                    if (get && filter152 == null)
                    {
                        // The Canny class gets no argument, so the built object does not know it
                        // was requested as CannyOptimal.
                        filter152 = new Canny();
                    }
                    if (!get)
                    {
                        if (filter152 != null && !filter152.Equals(filter))
                        {
                            filter152.Dispose();
                            filter152 = null;
                        }
                        filter152 = (Canny)filter;
                    }
                    return filter152;
                // CustomFlag and AddFlag share the Flags class, each built with its own kind.
                case EffectType.CustomFlag:
                    if (get && filter153 == null)
                    {
                        // This object is built with CustomFlag and kept apart from the AddFlag and
                        // Flags objects.
                        filter153 = new Flags(effectType);
                    }
                    if (!get)
                    {
                        if (filter153 != null && !filter153.Equals(filter))
                        {
                            filter153.Dispose();
                            filter153 = null;
                        }
                        filter153 = (Flags)filter;
                    }
                    return filter153;
                // Flags slot for AddFlag.
                case EffectType.AddFlag:
                    if (get && filter154 == null)
                    {
                        // This object is built with AddFlag into filter154. The cast would also
                        // accept a Flags built for CustomFlag.
                        filter154 = new Flags(effectType);
                    }
                    if (!get)
                    {
                        if (filter154 != null && !filter154.Equals(filter))
                        {
                            filter154.Dispose();
                            filter154 = null;
                        }
                        filter154 = (Flags)filter;
                    }
                    return filter154;
                // FrameBrush1, FrameBrush2 and FrameBrush3 share one class. The InsideCircles case
                // sits between the first and the second.
                case EffectType.FrameBrush1:
                    if (get && filter155 == null)
                    {
                        // This object is built with FrameBrush1. Three other FrameBrush objects
                        // exist, one per kind.
                        filter155 = new FrameBrush(effectType);
                    }
                    if (!get)
                    {
                        if (filter155 != null && !filter155.Equals(filter))
                        {
                            filter155.Dispose();
                            filter155 = null;
                        }
                        filter155 = (FrameBrush)filter;
                    }
                    return filter155;
                // InsideCircles serves this kind and InsideCircles2, each built with its kind.
                case EffectType.InsideCircles:
                    if (get && filter156 == null)
                    {
                        // This object is built with InsideCircles. InsideCircles2 builds its own
                        // object later in the switch.
                        filter156 = new InsideCircles(effectType);
                    }
                    if (!get)
                    {
                        if (filter156 != null && !filter156.Equals(filter))
                        {
                            filter156.Dispose();
                            filter156 = null;
                        }
                        filter156 = (InsideCircles)filter;
                    }
                    return filter156;
                // FrameBrush slot for FrameBrush2.
                case EffectType.FrameBrush2:
                    if (get && filter157 == null)
                    {
                        // This object is built with FrameBrush2 into filter157.
                        filter157 = new FrameBrush(effectType);
                    }
                    if (!get)
                    {
                        if (filter157 != null && !filter157.Equals(filter))
                        {
                            filter157.Dispose();
                            filter157 = null;
                        }
                        filter157 = (FrameBrush)filter;
                    }
                    return filter157;
                // FrameBrush slot for FrameBrush3.
                case EffectType.FrameBrush3:
                    if (get && filter158 == null)
                    {
                        // This object is built with FrameBrush3 into filter158.
                        filter158 = new FrameBrush(effectType);
                    }
                    if (!get)
                    {
                        if (filter158 != null && !filter158.Equals(filter))
                        {
                            filter158.Dispose();
                            filter158 = null;
                        }
                        filter158 = (FrameBrush)filter;
                    }
                    return filter158;
                // FrameBrush slot for the FrameBrush command (BrushForm).
                case EffectType.FrameBrush:
                    if (get && filter361 == null)
                    {
                        // This object is built with the FrameBrush kind into filter361, the
                        // last-declared field.
                        filter361 = new FrameBrush(effectType);
                    }
                    if (!get)
                    {
                        if (filter361 != null && !filter361.Equals(filter))
                        {
                            filter361.Dispose();
                            filter361 = null;
                        }
                        filter361 = (FrameBrush)filter;
                    }
                    return filter361;
                // Meander serves Meander and Meander2, each with its own slot built with its kind.
                case EffectType.Meander:
                    if (get && filter159 == null)
                    {
                        // This object is built with Meander. Meander2 builds its own object into
                        // filter247.
                        filter159 = new Meander(effectType);
                    }
                    if (!get)
                    {
                        if (filter159 != null && !filter159.Equals(filter))
                        {
                            filter159.Dispose();
                            filter159 = null;
                        }
                        filter159 = (Meander)filter;
                    }
                    return filter159;
                // OutsideFrame is built bare in filter160. A get returns the stored object each
                // time.
                case EffectType.OutsideFrame:
                    if (get && filter160 == null)
                    {
                        filter160 = new OutsideFrame();
                    }
                    if (!get)
                    {
                        if (filter160 != null && !filter160.Equals(filter))
                        {
                            filter160.Dispose();
                            filter160 = null;
                        }
                        filter160 = (OutsideFrame)filter;
                    }
                    return filter160;
                // PictureFrame is built with no arguments. A clearing set disposes it, and the
                // next get rebuilds it.
                case EffectType.PictureFrame:
                    if (get && filter161 == null)
                    {
                        filter161 = new PictureFrame();
                    }
                    if (!get)
                    {
                        if (filter161 != null && !filter161.Equals(filter))
                        {
                            filter161.Dispose();
                            filter161 = null;
                        }
                        filter161 = (PictureFrame)filter;
                    }
                    return filter161;
                // Stripes serves Stripes and Stripes2, each built with its kind.
                case EffectType.Stripes:
                    if (get && filter162 == null)
                    {
                        // This object is built with Stripes into filter162.
                        filter162 = new Stripes(effectType);
                    }
                    if (!get)
                    {
                        if (filter162 != null && !filter162.Equals(filter))
                        {
                            filter162.Dispose();
                            filter162 = null;
                        }
                        filter162 = (Stripes)filter;
                    }
                    return filter162;
                // InsideCircles slot for InsideCircles2, separate from the InsideCircles instance.
                case EffectType.InsideCircles2:
                    if (get && filter163 == null)
                    {
                        // This object is built with InsideCircles2. The cast checks only the
                        // InsideCircles class.
                        filter163 = new InsideCircles(effectType);
                    }
                    if (!get)
                    {
                        if (filter163 != null && !filter163.Equals(filter))
                        {
                            filter163.Dispose();
                            filter163 = null;
                        }
                        filter163 = (InsideCircles)filter;
                    }
                    return filter163;
                // Squares is built bare in filter164. It is a separate class from RetroSquares and
                // TechnoSquares.
                case EffectType.Squares:
                    if (get && filter164 == null)
                    {
                        filter164 = new Squares();
                    }
                    if (!get)
                    {
                        if (filter164 != null && !filter164.Equals(filter))
                        {
                            filter164.Dispose();
                            filter164 = null;
                        }
                        filter164 = (Squares)filter;
                    }
                    return filter164;
                // Stripes slot for Stripes2.
                case EffectType.Stripes2:
                    if (get && filter165 == null)
                    {
                        // This object is built with Stripes2. A set here leaves filter162
                        // untouched.
                        filter165 = new Stripes(effectType);
                    }
                    if (!get)
                    {
                        if (filter165 != null && !filter165.Equals(filter))
                        {
                            filter165.Dispose();
                            filter165 = null;
                        }
                        filter165 = (Stripes)filter;
                    }
                    return filter165;
                // Vignette is built bare. Replacing it disposes the old Vignette within the set
                // call.
                case EffectType.Vignette:
                    if (get && filter166 == null)
                    {
                        filter166 = new Vignette();
                    }
                    if (!get)
                    {
                        if (filter166 != null && !filter166.Equals(filter))
                        {
                            filter166.Dispose();
                            filter166 = null;
                        }
                        filter166 = (Vignette)filter;
                    }
                    return filter166;
                // Lego1 and Lego2 share the Lego class, each built with its kind.
                case EffectType.Lego1:
                    if (get && filter167 == null)
                    {
                        // This object is built with Lego1 into filter167.
                        filter167 = new Lego(effectType);
                    }
                    if (!get)
                    {
                        if (filter167 != null && !filter167.Equals(filter))
                        {
                            filter167.Dispose();
                            filter167 = null;
                        }
                        filter167 = (Lego)filter;
                    }
                    return filter167;
                // Lego slot for Lego2.
                case EffectType.Lego2:
                    if (get && filter168 == null)
                    {
                        // This object is built with Lego2. Trace: GetFilter(Lego1) and
                        // GetFilter(Lego2) return two different objects.
                        filter168 = new Lego(effectType);
                    }
                    if (!get)
                    {
                        if (filter168 != null && !filter168.Equals(filter))
                        {
                            filter168.Dispose();
                            filter168 = null;
                        }
                        filter168 = (Lego)filter;
                    }
                    return filter168;
                // Puzzle and SlidingPuzzle, in the next section, are separate bare classes kept in
                // filter169 and filter170.
                case EffectType.Puzzle:
                    if (get && filter169 == null)
                    {
                        filter169 = new Puzzle();
                    }
                    if (!get)
                    {
                        if (filter169 != null && !filter169.Equals(filter))
                        {
                            filter169.Dispose();
                            filter169 = null;
                        }
                        filter169 = (Puzzle)filter;
                    }
                    return filter169;
                // SlidingPuzzle is filled lazily. A set with null disposes it and empties the
                // slot.
                case EffectType.SlidingPuzzle:
                    if (get && filter170 == null)
                    {
                        filter170 = new SlidingPuzzle();
                    }
                    if (!get)
                    {
                        if (filter170 != null && !filter170.Equals(filter))
                        {
                            filter170.Dispose();
                            filter170 = null;
                        }
                        filter170 = (SlidingPuzzle)filter;
                    }
                    return filter170;
                // Tetris, in filter171, is separate from the TetrisPen section further down.
                case EffectType.Tetris:
                    if (get && filter171 == null)
                    {
                        filter171 = new Tetris();
                    }
                    if (!get)
                    {
                        if (filter171 != null && !filter171.Equals(filter))
                        {
                            filter171.Dispose();
                            filter171 = null;
                        }
                        filter171 = (Tetris)filter;
                    }
                    return filter171;
                // Kaleidoscope30, 45 and 60 are three classes, each built bare in its own field,
                // filter172 to filter174.
                case EffectType.Kaleidoscope30:
                    if (get && filter172 == null)
                    {
                        filter172 = new Kaleidoscope30();
                    }
                    if (!get)
                    {
                        if (filter172 != null && !filter172.Equals(filter))
                        {
                            filter172.Dispose();
                            filter172 = null;
                        }
                        filter172 = (Kaleidoscope30)filter;
                    }
                    return filter172;
                // The cast into filter173 accepts only Kaleidoscope45, a subclass of it, or null.
                case EffectType.Kaleidoscope45:
                    if (get && filter173 == null)
                    {
                        filter173 = new Kaleidoscope45();
                    }
                    if (!get)
                    {
                        if (filter173 != null && !filter173.Equals(filter))
                        {
                            filter173.Dispose();
                            filter173 = null;
                        }
                        filter173 = (Kaleidoscope45)filter;
                    }
                    return filter173;
                // Kaleidoscope60 is built on first get and reused until a set under this kind
                // changes it.
                case EffectType.Kaleidoscope60:
                    if (get && filter174 == null)
                    {
                        filter174 = new Kaleidoscope60();
                    }
                    if (!get)
                    {
                        if (filter174 != null && !filter174.Equals(filter))
                        {
                            filter174.Dispose();
                            filter174 = null;
                        }
                        filter174 = (Kaleidoscope60)filter;
                    }
                    return filter174;
                // KaleidoscopeDouble sits in filter175. A set with the stored object disposes
                // nothing.
                case EffectType.KaleidoscopeDouble:
                    if (get && filter175 == null)
                    {
                        filter175 = new KaleidoscopeDouble();
                    }
                    if (!get)
                    {
                        if (filter175 != null && !filter175.Equals(filter))
                        {
                            filter175.Dispose();
                            filter175 = null;
                        }
                        filter175 = (KaleidoscopeDouble)filter;
                    }
                    return filter175;
                // KaleidoscopePattern is built bare. Replacing it disposes the old object first.
                case EffectType.KaleidoscopePattern:
                    if (get && filter176 == null)
                    {
                        filter176 = new KaleidoscopePattern();
                    }
                    if (!get)
                    {
                        if (filter176 != null && !filter176.Equals(filter))
                        {
                            filter176.Dispose();
                            filter176 = null;
                        }
                        filter176 = (KaleidoscopePattern)filter;
                    }
                    return filter176;
                // RandomKaleidoscope sits in filter177. Gets return one shared instance.
                case EffectType.RandomKaleidoscope:
                    if (get && filter177 == null)
                    {
                        filter177 = new RandomKaleidoscope();
                    }
                    if (!get)
                    {
                        if (filter177 != null && !filter177.Equals(filter))
                        {
                            filter177.Dispose();
                            filter177 = null;
                        }
                        filter177 = (RandomKaleidoscope)filter;
                    }
                    return filter177;
                // KaleidoscopeSeamlessTile is a bare class in filter178, separate from the
                // SeamlessTile section further down.
                case EffectType.KaleidoscopeSeamlessTile:
                    if (get && filter178 == null)
                    {
                        filter178 = new KaleidoscopeSeamlessTile();
                    }
                    if (!get)
                    {
                        if (filter178 != null && !filter178.Equals(filter))
                        {
                            filter178.Dispose();
                            filter178 = null;
                        }
                        filter178 = (KaleidoscopeSeamlessTile)filter;
                    }
                    return filter178;
                // ArcadeStyle is built with no arguments. A wrong-class set leaves filter179
                // empty.
                case EffectType.ArcadeStyle:
                    if (get && filter179 == null)
                    {
                        filter179 = new ArcadeStyle();
                    }
                    if (!get)
                    {
                        if (filter179 != null && !filter179.Equals(filter))
                        {
                            filter179.Dispose();
                            filter179 = null;
                        }
                        filter179 = (ArcadeStyle)filter;
                    }
                    return filter179;
                // HexagonMaze, in filter180, is separate from the other maze classes and fields.
                case EffectType.HexagonMaze:
                    if (get && filter180 == null)
                    {
                        filter180 = new HexagonMaze();
                    }
                    if (!get)
                    {
                        if (filter180 != null && !filter180.Equals(filter))
                        {
                            filter180.Dispose();
                            filter180 = null;
                        }
                        filter180 = (HexagonMaze)filter;
                    }
                    return filter180;
                // MazeFromClipArt is built bare and filled lazily.
                case EffectType.MazeFromClipArt:
                    if (get && filter181 == null)
                    {
                        filter181 = new MazeFromClipArt();
                    }
                    if (!get)
                    {
                        if (filter181 != null && !filter181.Equals(filter))
                        {
                            filter181.Dispose();
                            filter181 = null;
                        }
                        filter181 = (MazeFromClipArt)filter;
                    }
                    return filter181;
                // MazeFromShape sits in filter182. A set before any get stores the caller's object
                // without disposing anything.
                case EffectType.MazeFromShape:
                    if (get && filter182 == null)
                    {
                        filter182 = new MazeFromShape();
                    }
                    if (!get)
                    {
                        if (filter182 != null && !filter182.Equals(filter))
                        {
                            filter182.Dispose();
                            filter182 = null;
                        }
                        filter182 = (MazeFromShape)filter;
                    }
                    return filter182;
                // MazeGenerator is built with no arguments. After a clearing set, the next get
                // rebuilds it.
                case EffectType.MazeGenerator:
                    if (get && filter183 == null)
                    {
                        filter183 = new MazeGenerator();
                    }
                    if (!get)
                    {
                        if (filter183 != null && !filter183.Equals(filter))
                        {
                            filter183.Dispose();
                            filter183 = null;
                        }
                        filter183 = (MazeGenerator)filter;
                    }
                    return filter183;
                // PacMan sits in filter184, and the same instance serves every get.
                case EffectType.PacMan:
                    if (get && filter184 == null)
                    {
                        filter184 = new PacMan();
                    }
                    if (!get)
                    {
                        if (filter184 != null && !filter184.Equals(filter))
                        {
                            filter184.Dispose();
                            filter184 = null;
                        }
                        filter184 = (PacMan)filter;
                    }
                    return filter184;
                // TankBattalion is built bare. Replacing it disposes the old object.
                case EffectType.TankBattalion:
                    if (get && filter185 == null)
                    {
                        filter185 = new TankBattalion();
                    }
                    if (!get)
                    {
                        if (filter185 != null && !filter185.Equals(filter))
                        {
                            filter185.Dispose();
                            filter185 = null;
                        }
                        filter185 = (TankBattalion)filter;
                    }
                    return filter185;
                // Cubism is built bare in filter186, the first of the painting-style sections that
                // runs through Pointillism.
                case EffectType.Cubism:
                    if (get && filter186 == null)
                    {
                        filter186 = new Cubism();
                    }
                    if (!get)
                    {
                        if (filter186 != null && !filter186.Equals(filter))
                        {
                            filter186.Dispose();
                            filter186 = null;
                        }
                        filter186 = (Cubism)filter;
                    }
                    return filter186;
                // Impressionism is filled on first get. A set with null disposes it.
                case EffectType.Impressionism:
                    if (get && filter187 == null)
                    {
                        filter187 = new Impressionism();
                    }
                    if (!get)
                    {
                        if (filter187 != null && !filter187.Equals(filter))
                        {
                            filter187.Dispose();
                            filter187 = null;
                        }
                        filter187 = (Impressionism)filter;
                    }
                    return filter187;
                // Klee sits in filter188. A set with the stored Klee keeps it alive.
                case EffectType.Klee:
                    if (get && filter188 == null)
                    {
                        filter188 = new Klee();
                    }
                    if (!get)
                    {
                        if (filter188 != null && !filter188.Equals(filter))
                        {
                            filter188.Dispose();
                            filter188 = null;
                        }
                        filter188 = (Klee)filter;
                    }
                    return filter188;
                // Mondriaan and MondriaanMosaic, in the next section, are separate classes kept in
                // filter189 and filter190.
                case EffectType.Mondriaan:
                    if (get && filter189 == null)
                    {
                        filter189 = new Mondriaan();
                    }
                    if (!get)
                    {
                        if (filter189 != null && !filter189.Equals(filter))
                        {
                            filter189.Dispose();
                            filter189 = null;
                        }
                        filter189 = (Mondriaan)filter;
                    }
                    return filter189;
                // The cast into filter190 accepts only MondriaanMosaic, a subclass of it, or null.
                case EffectType.MondriaanMosaic:
                    if (get && filter190 == null)
                    {
                        filter190 = new MondriaanMosaic();
                    }
                    if (!get)
                    {
                        if (filter190 != null && !filter190.Equals(filter))
                        {
                            filter190.Dispose();
                            filter190 = null;
                        }
                        filter190 = (MondriaanMosaic)filter;
                    }
                    return filter190;
                // OilPainting is built bare and shared by every caller that gets it.
                case EffectType.OilPainting:
                    if (get && filter191 == null)
                    {
                        filter191 = new OilPainting();
                    }
                    if (!get)
                    {
                        if (filter191 != null && !filter191.Equals(filter))
                        {
                            filter191.Dispose();
                            filter191 = null;
                        }
                        filter191 = (OilPainting)filter;
                    }
                    return filter191;
                // Pointillism sits in filter192. A wrong-class set leaves the slot empty.
                case EffectType.Pointillism:
                    if (get && filter192 == null)
                    {
                        filter192 = new Pointillism();
                    }
                    if (!get)
                    {
                        if (filter192 != null && !filter192.Equals(filter))
                        {
                            filter192.Dispose();
                            filter192 = null;
                        }
                        filter192 = (Pointillism)filter;
                    }
                    return filter192;
                // The ToneA and PopArtGalatea kinds are served by the Galatea class and share its slot.
                case EffectType.ToneA:
                case EffectType.PopArtGalatea:
                    if (get && filter193 == null)
                    {
                        // Galatea takes no kind, so the object is the same whichever of the two
                        // labels asks first. Trace: GetFilter(ToneA) builds g,
                        // GetFilter(PopArtGalatea) returns g, and SetFilter(PopArtGalatea, null)
                        // disposes g for both kinds.
                        filter193 = new Galatea();
                    }
                    if (!get)
                    {
                        if (filter193 != null && !filter193.Equals(filter))
                        {
                            filter193.Dispose();
                            filter193 = null;
                        }
                        filter193 = (Galatea)filter;
                    }
                    return filter193;
                // TridemK is built bare in filter194. A get returns the stored object.
                case EffectType.TridemK:
                    if (get && filter194 == null)
                    {
                        filter194 = new TridemK();
                    }
                    if (!get)
                    {
                        if (filter194 != null && !filter194.Equals(filter))
                        {
                            filter194.Dispose();
                            filter194 = null;
                        }
                        filter194 = (TridemK)filter;
                    }
                    return filter194;
                // Polaroid slot for NaturalColorPolaroid1, separate from the Polaroid1 instance.
                case EffectType.NaturalColorPolaroid1:
                    if (get && filter195 == null)
                    {
                        // This object is built with NaturalColorPolaroid1 into filter195.
                        filter195 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter195 != null && !filter195.Equals(filter))
                        {
                            filter195.Dispose();
                            filter195 = null;
                        }
                        filter195 = (Polaroid)filter;
                    }
                    return filter195;
                // Polaroid slot for NaturalColorPolaroid2.
                case EffectType.NaturalColorPolaroid2:
                    if (get && filter196 == null)
                    {
                        // This object is built with NaturalColorPolaroid2 into filter196.
                        filter196 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter196 != null && !filter196.Equals(filter))
                        {
                            filter196.Dispose();
                            filter196 = null;
                        }
                        filter196 = (Polaroid)filter;
                    }
                    return filter196;
                // Polaroid slot for NaturalColorPolaroid6.
                case EffectType.NaturalColorPolaroid6:
                    if (get && filter197 == null)
                    {
                        // This object is built with NaturalColorPolaroid6 into filter197.
                        filter197 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter197 != null && !filter197.Equals(filter))
                        {
                            filter197.Dispose();
                            filter197 = null;
                        }
                        filter197 = (Polaroid)filter;
                    }
                    return filter197;
                // Polaroid slot for FadedPolaroid3.
                case EffectType.FadedPolaroid3:
                    if (get && filter198 == null)
                    {
                        // This object is built with FadedPolaroid3 into filter198.
                        filter198 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter198 != null && !filter198.Equals(filter))
                        {
                            filter198.Dispose();
                            filter198 = null;
                        }
                        filter198 = (Polaroid)filter;
                    }
                    return filter198;
                // Polaroid slot for FadedPolaroid7.
                case EffectType.FadedPolaroid7:
                    if (get && filter199 == null)
                    {
                        // This object is built with FadedPolaroid7 into filter199.
                        filter199 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter199 != null && !filter199.Equals(filter))
                        {
                            filter199.Dispose();
                            filter199 = null;
                        }
                        filter199 = (Polaroid)filter;
                    }
                    return filter199;
                // PolaroidPhoto is a different class from Polaroid and is built without a kind.
                case EffectType.PolaroidPhoto:
                    if (get && filter200 == null)
                    {
                        filter200 = new PolaroidPhoto();
                    }
                    if (!get)
                    {
                        if (filter200 != null && !filter200.Equals(filter))
                        {
                            filter200.Dispose();
                            filter200 = null;
                        }
                        // Only a PolaroidPhoto, a subclass of it, or null passes this cast. A
                        // Polaroid fails it unless it derives from PolaroidPhoto.
                        filter200 = (PolaroidPhoto)filter;
                    }
                    return filter200;
                // Polaroid slot for NaturalColorPolaroid4. The cases for this class do not follow
                // the kind numbers.
                case EffectType.NaturalColorPolaroid4:
                    if (get && filter201 == null)
                    {
                        // This object is built with NaturalColorPolaroid4 into filter201.
                        filter201 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter201 != null && !filter201.Equals(filter))
                        {
                            filter201.Dispose();
                            filter201 = null;
                        }
                        filter201 = (Polaroid)filter;
                    }
                    return filter201;
                // Polaroid slot for NaturalColorPolaroid8.
                case EffectType.NaturalColorPolaroid8:
                    if (get && filter202 == null)
                    {
                        // This object is built with NaturalColorPolaroid8 into filter202.
                        filter202 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter202 != null && !filter202.Equals(filter))
                        {
                            filter202.Dispose();
                            filter202 = null;
                        }
                        filter202 = (Polaroid)filter;
                    }
                    return filter202;
                // Polaroid slot for NaturalColorPolaroid7.
                case EffectType.NaturalColorPolaroid7:
                    if (get && filter203 == null)
                    {
                        // This object is built with NaturalColorPolaroid7 into filter203.
                        filter203 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter203 != null && !filter203.Equals(filter))
                        {
                            filter203.Dispose();
                            filter203 = null;
                        }
                        filter203 = (Polaroid)filter;
                    }
                    return filter203;
                // Polaroid slot for NaturalColorPolaroid9, the last of the ten Polaroid kinds.
                case EffectType.NaturalColorPolaroid9:
                    if (get && filter204 == null)
                    {
                        // This object is built with NaturalColorPolaroid9 into filter204.
                        filter204 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter204 != null && !filter204.Equals(filter))
                        {
                            filter204.Dispose();
                            filter204 = null;
                        }
                        filter204 = (Polaroid)filter;
                    }
                    return filter204;
                // Mirror is built bare in filter205, the first of four reflection sections.
                case EffectType.Mirror:
                    if (get && filter205 == null)
                    {
                        filter205 = new Mirror();
                    }
                    if (!get)
                    {
                        if (filter205 != null && !filter205.Equals(filter))
                        {
                            filter205.Dispose();
                            filter205 = null;
                        }
                        filter205 = (Mirror)filter;
                    }
                    return filter205;
                // TileReflection sits in filter206. A set with another TileReflection disposes the
                // held one first.
                case EffectType.TileReflection:
                    if (get && filter206 == null)
                    {
                        filter206 = new TileReflection();
                    }
                    if (!get)
                    {
                        if (filter206 != null && !filter206.Equals(filter))
                        {
                            filter206.Dispose();
                            filter206 = null;
                        }
                        filter206 = (TileReflection)filter;
                    }
                    return filter206;
                // WaterReflection is built bare. Its slot is separate from the WaterDrop and
                // WaterDrops slots.
                case EffectType.WaterReflection:
                    if (get && filter207 == null)
                    {
                        filter207 = new WaterReflection();
                    }
                    if (!get)
                    {
                        if (filter207 != null && !filter207.Equals(filter))
                        {
                            filter207.Dispose();
                            filter207 = null;
                        }
                        filter207 = (WaterReflection)filter;
                    }
                    return filter207;
                // WetFloorReflection is filled lazily and disposed only by a replacing set.
                case EffectType.WetFloorReflection:
                    if (get && filter208 == null)
                    {
                        filter208 = new WetFloorReflection();
                    }
                    if (!get)
                    {
                        if (filter208 != null && !filter208.Equals(filter))
                        {
                            filter208.Dispose();
                            filter208 = null;
                        }
                        filter208 = (WetFloorReflection)filter;
                    }
                    return filter208;
                // BloodSplatters is built bare. A set with null empties filter209.
                case EffectType.BloodSplatters:
                    if (get && filter209 == null)
                    {
                        filter209 = new BloodSplatters();
                    }
                    if (!get)
                    {
                        if (filter209 != null && !filter209.Equals(filter))
                        {
                            filter209.Dispose();
                            filter209 = null;
                        }
                        filter209 = (BloodSplatters)filter;
                    }
                    return filter209;
                // Canvas sits in filter210. Two gets return the same Canvas object.
                case EffectType.Canvas:
                    if (get && filter210 == null)
                    {
                        filter210 = new Canvas();
                    }
                    if (!get)
                    {
                        if (filter210 != null && !filter210.Equals(filter))
                        {
                            filter210.Dispose();
                            filter210 = null;
                        }
                        filter210 = (Canvas)filter;
                    }
                    return filter210;
                // Cloud1 and SkyGlow share the Clouds class, each built with its own kind.
                case EffectType.Cloud1:
                    if (get && filter211 == null)
                    {
                        // This object is built with Cloud1. SkyGlow builds its own Clouds object
                        // into filter212.
                        filter211 = new Clouds(effectType);
                    }
                    if (!get)
                    {
                        if (filter211 != null && !filter211.Equals(filter))
                        {
                            filter211.Dispose();
                            filter211 = null;
                        }
                        filter211 = (Clouds)filter;
                    }
                    return filter211;
                // Clouds slot for SkyGlow.
                case EffectType.SkyGlow:
                    if (get && filter212 == null)
                    {
                        // This object is built with SkyGlow. It is separate from CloudsPortrait,
                        // which is another class.
                        filter212 = new Clouds(effectType);
                    }
                    if (!get)
                    {
                        if (filter212 != null && !filter212.Equals(filter))
                        {
                            filter212.Dispose();
                            filter212 = null;
                        }
                        filter212 = (Clouds)filter;
                    }
                    return filter212;
                // Rain is built bare in filter213. Replacing it disposes the old Rain.
                case EffectType.Rain:
                    if (get && filter213 == null)
                    {
                        filter213 = new Rain();
                    }
                    if (!get)
                    {
                        if (filter213 != null && !filter213.Equals(filter))
                        {
                            filter213.Dispose();
                            filter213 = null;
                        }
                        filter213 = (Rain)filter;
                    }
                    return filter213;
                // Rainbow is built with no arguments and filled on first get.
                case EffectType.Rainbow:
                    if (get && filter214 == null)
                    {
                        filter214 = new Rainbow();
                    }
                    if (!get)
                    {
                        if (filter214 != null && !filter214.Equals(filter))
                        {
                            filter214.Dispose();
                            filter214 = null;
                        }
                        filter214 = (Rainbow)filter;
                    }
                    return filter214;
                // Sand serves Sand and ColoredSand, each with its own slot built with its kind.
                case EffectType.Sand:
                    if (get && filter215 == null)
                    {
                        // This object is built with Sand. ColoredSand builds its own Sand object
                        // into filter234.
                        filter215 = new Sand(effectType);
                    }
                    if (!get)
                    {
                        if (filter215 != null && !filter215.Equals(filter))
                        {
                            filter215.Dispose();
                            filter215 = null;
                        }
                        filter215 = (Sand)filter;
                    }
                    return filter215;
                // Snow is built bare. A set with the same Snow disposes nothing.
                case EffectType.Snow:
                    if (get && filter216 == null)
                    {
                        filter216 = new Snow();
                    }
                    if (!get)
                    {
                        if (filter216 != null && !filter216.Equals(filter))
                        {
                            filter216.Dispose();
                            filter216 = null;
                        }
                        filter216 = (Snow)filter;
                    }
                    return filter216;
                // Stars sits in filter217. A wrong-class set disposes it and leaves the slot
                // empty.
                case EffectType.Stars:
                    if (get && filter217 == null)
                    {
                        filter217 = new Stars();
                    }
                    if (!get)
                    {
                        if (filter217 != null && !filter217.Equals(filter))
                        {
                            filter217.Dispose();
                            filter217 = null;
                        }
                        filter217 = (Stars)filter;
                    }
                    return filter217;
                // WaterDrop and WaterDrops, in the next section, are separate classes kept in
                // filter218 and filter219.
                case EffectType.WaterDrop:
                    if (get && filter218 == null)
                    {
                        filter218 = new WaterDrop();
                    }
                    if (!get)
                    {
                        if (filter218 != null && !filter218.Equals(filter))
                        {
                            filter218.Dispose();
                            filter218 = null;
                        }
                        filter218 = (WaterDrop)filter;
                    }
                    return filter218;
                // The cast into filter219 accepts WaterDrops, a subclass of it, or null.
                case EffectType.WaterDrops:
                    if (get && filter219 == null)
                    {
                        filter219 = new WaterDrops();
                    }
                    if (!get)
                    {
                        if (filter219 != null && !filter219.Equals(filter))
                        {
                            filter219.Dispose();
                            filter219 = null;
                        }
                        filter219 = (WaterDrops)filter;
                    }
                    return filter219;
                // BackgroundOfDollarBills is built bare, one of three dollar-bill classes with
                // their own fields.
                case EffectType.BackgroundOfDollarBills:
                    if (get && filter220 == null)
                    {
                        filter220 = new BackgroundOfDollarBills();
                    }
                    if (!get)
                    {
                        if (filter220 != null && !filter220.Equals(filter))
                        {
                            filter220.Dispose();
                            filter220 = null;
                        }
                        filter220 = (BackgroundOfDollarBills)filter;
                    }
                    return filter220;
                // Blueprint sits in filter221. Its object is reused across gets.
                case EffectType.Blueprint:
                    if (get && filter221 == null)
                    {
                        filter221 = new Blueprint();
                    }
                    if (!get)
                    {
                        if (filter221 != null && !filter221.Equals(filter))
                        {
                            filter221.Dispose();
                            filter221 = null;
                        }
                        filter221 = (Blueprint)filter;
                    }
                    return filter221;
                // CloudsPortrait is a bare class in filter222, separate from the Clouds slots.
                case EffectType.CloudsPortrait:
                    if (get && filter222 == null)
                    {
                        filter222 = new CloudsPortrait();
                    }
                    if (!get)
                    {
                        if (filter222 != null && !filter222.Equals(filter))
                        {
                            filter222.Dispose();
                            filter222 = null;
                        }
                        filter222 = (CloudsPortrait)filter;
                    }
                    return filter222;
                // DiscoBall is built with no arguments. A clearing set disposes it, and the next
                // get rebuilds it.
                case EffectType.DiscoBall:
                    if (get && filter223 == null)
                    {
                        filter223 = new DiscoBall();
                    }
                    if (!get)
                    {
                        if (filter223 != null && !filter223.Equals(filter))
                        {
                            filter223.Dispose();
                            filter223 = null;
                        }
                        filter223 = (DiscoBall)filter;
                    }
                    return filter223;
                // DollarBill sits in filter224. A set with another DollarBill disposes the held
                // one.
                case EffectType.DollarBill:
                    if (get && filter224 == null)
                    {
                        filter224 = new DollarBill();
                    }
                    if (!get)
                    {
                        if (filter224 != null && !filter224.Equals(filter))
                        {
                            filter224.Dispose();
                            filter224 = null;
                        }
                        filter224 = (DollarBill)filter;
                    }
                    return filter224;
                // DollarBillsInACircle is built bare in filter225.
                case EffectType.DollarBillsInACircle:
                    if (get && filter225 == null)
                    {
                        filter225 = new DollarBillsInACircle();
                    }
                    if (!get)
                    {
                        if (filter225 != null && !filter225.Equals(filter))
                        {
                            filter225.Dispose();
                            filter225 = null;
                        }
                        filter225 = (DollarBillsInACircle)filter;
                    }
                    return filter225;
                // DrosteEffect is filled lazily and kept until a set under this kind changes it.
                case EffectType.DrosteEffect:
                    if (get && filter226 == null)
                    {
                        filter226 = new DrosteEffect();
                    }
                    if (!get)
                    {
                        if (filter226 != null && !filter226.Equals(filter))
                        {
                            filter226.Dispose();
                            filter226 = null;
                        }
                        filter226 = (DrosteEffect)filter;
                    }
                    return filter226;
                // The FadeTo kind is served by the FadeToEffect class.
                case EffectType.FadeTo:
                    if (get && filter227 == null)
                    {
                        filter227 = new FadeToEffect();
                    }
                    if (!get)
                    {
                        if (filter227 != null && !filter227.Equals(filter))
                        {
                            filter227.Dispose();
                            filter227 = null;
                        }
                        // The cast requires FadeToEffect, the class built above, and not a class
                        // named after the kind.
                        filter227 = (FadeToEffect)filter;
                    }
                    return filter227;
                // MoneySky is built bare in filter228, separate from the dollar-bill sections.
                case EffectType.MoneySky:
                    if (get && filter228 == null)
                    {
                        filter228 = new MoneySky();
                    }
                    if (!get)
                    {
                        if (filter228 != null && !filter228.Equals(filter))
                        {
                            filter228.Dispose();
                            filter228 = null;
                        }
                        filter228 = (MoneySky)filter;
                    }
                    return filter228;
                // Movie sits in filter229. Gets share one instance.
                case EffectType.Movie:
                    if (get && filter229 == null)
                    {
                        filter229 = new Movie();
                    }
                    if (!get)
                    {
                        if (filter229 != null && !filter229.Equals(filter))
                        {
                            filter229.Dispose();
                            filter229 = null;
                        }
                        filter229 = (Movie)filter;
                    }
                    return filter229;
                // NightVision is built bare. A set with null disposes it and empties the slot.
                case EffectType.NightVision:
                    if (get && filter230 == null)
                    {
                        filter230 = new NightVision();
                    }
                    if (!get)
                    {
                        if (filter230 != null && !filter230.Equals(filter))
                        {
                            filter230.Dispose();
                            filter230 = null;
                        }
                        filter230 = (NightVision)filter;
                    }
                    return filter230;
                // OldPhoto is filled on first get. A set with the stored object keeps it.
                case EffectType.OldPhoto:
                    if (get && filter231 == null)
                    {
                        filter231 = new OldPhoto();
                    }
                    if (!get)
                    {
                        if (filter231 != null && !filter231.Equals(filter))
                        {
                            filter231.Dispose();
                            filter231 = null;
                        }
                        filter231 = (OldPhoto)filter;
                    }
                    return filter231;
                // OutOfBounds sits in filter232. Replacing it disposes the old object within the
                // call.
                case EffectType.OutOfBounds:
                    if (get && filter232 == null)
                    {
                        filter232 = new OutOfBounds();
                    }
                    if (!get)
                    {
                        if (filter232 != null && !filter232.Equals(filter))
                        {
                            filter232.Dispose();
                            filter232 = null;
                        }
                        filter232 = (OutOfBounds)filter;
                    }
                    return filter232;
                // PhotosInTheSky is built bare in filter233.
                case EffectType.PhotosInTheSky:
                    if (get && filter233 == null)
                    {
                        filter233 = new PhotosInTheSky();
                    }
                    if (!get)
                    {
                        if (filter233 != null && !filter233.Equals(filter))
                        {
                            filter233.Dispose();
                            filter233 = null;
                        }
                        filter233 = (PhotosInTheSky)filter;
                    }
                    return filter233;
                // Second Sand slot, built with ColoredSand.
                case EffectType.ColoredSand:
                    if (get && filter234 == null)
                    {
                        // This object is built with ColoredSand into filter234. Trace: a set under
                        // Sand leaves this object untouched.
                        filter234 = new Sand(effectType);
                    }
                    if (!get)
                    {
                        if (filter234 != null && !filter234.Equals(filter))
                        {
                            filter234.Dispose();
                            filter234 = null;
                        }
                        filter234 = (Sand)filter;
                    }
                    return filter234;
                // TheMatrix is built bare. The same object returns on every get.
                case EffectType.TheMatrix:
                    if (get && filter235 == null)
                    {
                        filter235 = new TheMatrix();
                    }
                    if (!get)
                    {
                        if (filter235 != null && !filter235.Equals(filter))
                        {
                            filter235.Dispose();
                            filter235 = null;
                        }
                        filter235 = (TheMatrix)filter;
                    }
                    return filter235;
                // TiltShift sits in filter236. A wrong-class set leaves the slot empty.
                case EffectType.TiltShift:
                    if (get && filter236 == null)
                    {
                        filter236 = new TiltShift();
                    }
                    if (!get)
                    {
                        if (filter236 != null && !filter236.Equals(filter))
                        {
                            filter236.Dispose();
                            filter236 = null;
                        }
                        filter236 = (TiltShift)filter;
                    }
                    return filter236;
                // BrokenGlass is built bare, separate from Glass and FrostedGlass.
                case EffectType.BrokenGlass:
                    if (get && filter237 == null)
                    {
                        filter237 = new BrokenGlass();
                    }
                    if (!get)
                    {
                        if (filter237 != null && !filter237.Equals(filter))
                        {
                            filter237.Dispose();
                            filter237 = null;
                        }
                        filter237 = (BrokenGlass)filter;
                    }
                    return filter237;
                // Extrude is filled lazily in filter238.
                case EffectType.Extrude:
                    if (get && filter238 == null)
                    {
                        filter238 = new Extrude();
                    }
                    if (!get)
                    {
                        if (filter238 != null && !filter238.Equals(filter))
                        {
                            filter238.Dispose();
                            filter238 = null;
                        }
                        filter238 = (Extrude)filter;
                    }
                    return filter238;
                // FrostedGlass is built with no arguments. Replacing it disposes the old object.
                case EffectType.FrostedGlass:
                    if (get && filter239 == null)
                    {
                        filter239 = new FrostedGlass();
                    }
                    if (!get)
                    {
                        if (filter239 != null && !filter239.Equals(filter))
                        {
                            filter239.Dispose();
                            filter239 = null;
                        }
                        filter239 = (FrostedGlass)filter;
                    }
                    return filter239;
                // ImageOnFire sits in filter240. A set before any get stores the caller's object
                // without disposing anything.
                case EffectType.ImageOnFire:
                    if (get && filter240 == null)
                    {
                        filter240 = new ImageOnFire();
                    }
                    if (!get)
                    {
                        if (filter240 != null && !filter240.Equals(filter))
                        {
                            filter240.Dispose();
                            filter240 = null;
                        }
                        filter240 = (ImageOnFire)filter;
                    }
                    return filter240;
                // Shatter is built bare. A set with the same Shatter keeps it alive.
                case EffectType.Shatter:
                    if (get && filter241 == null)
                    {
                        filter241 = new Shatter();
                    }
                    if (!get)
                    {
                        if (filter241 != null && !filter241.Equals(filter))
                        {
                            filter241.Dispose();
                            filter241 = null;
                        }
                        filter241 = (Shatter)filter;
                    }
                    return filter241;
                // Smooth sits in filter242, and every caller that gets it shares the instance.
                case EffectType.Smooth:
                    if (get && filter242 == null)
                    {
                        filter242 = new Smooth();
                    }
                    if (!get)
                    {
                        if (filter242 != null && !filter242.Equals(filter))
                        {
                            filter242.Dispose();
                            filter242 = null;
                        }
                        filter242 = (Smooth)filter;
                    }
                    return filter242;
                // StarLens is built bare. A clearing set disposes it, and the next get rebuilds
                // it.
                case EffectType.StarLens:
                    if (get && filter243 == null)
                    {
                        filter243 = new StarLens();
                    }
                    if (!get)
                    {
                        if (filter243 != null && !filter243.Equals(filter))
                        {
                            filter243.Dispose();
                            filter243 = null;
                        }
                        filter243 = (StarLens)filter;
                    }
                    return filter243;
                // Wind sits in filter244, built on first get.
                case EffectType.Wind:
                    if (get && filter244 == null)
                    {
                        filter244 = new Wind();
                    }
                    if (!get)
                    {
                        if (filter244 != null && !filter244.Equals(filter))
                        {
                            filter244.Dispose();
                            filter244 = null;
                        }
                        filter244 = (Wind)filter;
                    }
                    return filter244;
                // Tessellation serves Layers, Tiles3 and Triangles, each built with its own kind.
                case EffectType.Layers:
                    if (get && filter245 == null)
                    {
                        // This object is built with Layers. Tiles3 and Triangles build their own
                        // Tessellation objects.
                        filter245 = new Tessellation(effectType);
                    }
                    if (!get)
                    {
                        if (filter245 != null && !filter245.Equals(filter))
                        {
                            filter245.Dispose();
                            filter245 = null;
                        }
                        filter245 = (Tessellation)filter;
                    }
                    return filter245;
                // MCEscher is a bare class in filter246, separate from the Tessellation slots
                // around it.
                case EffectType.MCEscher:
                    if (get && filter246 == null)
                    {
                        filter246 = new MCEscher();
                    }
                    if (!get)
                    {
                        if (filter246 != null && !filter246.Equals(filter))
                        {
                            filter246.Dispose();
                            filter246 = null;
                        }
                        filter246 = (MCEscher)filter;
                    }
                    return filter246;
                // Second Meander slot, built with Meander2.
                case EffectType.Meander2:
                    if (get && filter247 == null)
                    {
                        // This object is built with Meander2. A set here leaves the Meander object
                        // in filter159 untouched.
                        filter247 = new Meander(effectType);
                    }
                    if (!get)
                    {
                        if (filter247 != null && !filter247.Equals(filter))
                        {
                            filter247.Dispose();
                            filter247 = null;
                        }
                        filter247 = (Meander)filter;
                    }
                    return filter247;
                // Tessellation slot for Tiles3.
                case EffectType.Tiles3:
                    if (get && filter248 == null)
                    {
                        // This object is built with Tiles3 into filter248.
                        filter248 = new Tessellation(effectType);
                    }
                    if (!get)
                    {
                        if (filter248 != null && !filter248.Equals(filter))
                        {
                            filter248.Dispose();
                            filter248 = null;
                        }
                        filter248 = (Tessellation)filter;
                    }
                    return filter248;
                // Tessellation slot for Triangles.
                case EffectType.Triangles:
                    if (get && filter249 == null)
                    {
                        // This object is built with Triangles into filter249.
                        filter249 = new Tessellation(effectType);
                    }
                    if (!get)
                    {
                        if (filter249 != null && !filter249.Equals(filter))
                        {
                            filter249.Dispose();
                            filter249 = null;
                        }
                        filter249 = (Tessellation)filter;
                    }
                    return filter249;
                // The Emboss2 kind is served by the Emboss class, built without a kind.
                case EffectType.Emboss2:
                    if (get && filter250 == null)
                    {
                        // The Emboss class gets no argument, so the object does not know it was
                        // requested as Emboss2.
                        filter250 = new Emboss();
                    }
                    if (!get)
                    {
                        if (filter250 != null && !filter250.Equals(filter))
                        {
                            filter250.Dispose();
                            filter250 = null;
                        }
                        filter250 = (Emboss)filter;
                    }
                    return filter250;
                // Engraved serves Engraved and Engraved2, each built with its kind.
                case EffectType.Engraved:
                    if (get && filter251 == null)
                    {
                        // This object is built with Engraved. Engraved2 builds its own object into
                        // filter258.
                        filter251 = new Engraved(effectType);
                    }
                    if (!get)
                    {
                        if (filter251 != null && !filter251.Equals(filter))
                        {
                            filter251.Dispose();
                            filter251 = null;
                        }
                        filter251 = (Engraved)filter;
                    }
                    return filter251;
                // MosaicTiles is built bare in filter252, separate from the PhotoMosaicSimple
                // section.
                case EffectType.MosaicTiles:
                    if (get && filter252 == null)
                    {
                        filter252 = new MosaicTiles();
                    }
                    if (!get)
                    {
                        if (filter252 != null && !filter252.Equals(filter))
                        {
                            filter252.Dispose();
                            filter252 = null;
                        }
                        filter252 = (MosaicTiles)filter;
                    }
                    return filter252;
                // PaintingOnCrackedWall is filled lazily and reused.
                case EffectType.PaintingOnCrackedWall:
                    if (get && filter253 == null)
                    {
                        filter253 = new PaintingOnCrackedWall();
                    }
                    if (!get)
                    {
                        if (filter253 != null && !filter253.Equals(filter))
                        {
                            filter253.Dispose();
                            filter253 = null;
                        }
                        filter253 = (PaintingOnCrackedWall)filter;
                    }
                    return filter253;
                // ReliefMap sits in filter254. It is a separate class from the TomSlaughter
                // objects built for Relief and Relief3.
                case EffectType.ReliefMap:
                    if (get && filter254 == null)
                    {
                        filter254 = new ReliefMap();
                    }
                    if (!get)
                    {
                        if (filter254 != null && !filter254.Equals(filter))
                        {
                            filter254.Dispose();
                            filter254 = null;
                        }
                        filter254 = (ReliefMap)filter;
                    }
                    return filter254;
                // SeamlessBackground and SeamlessTile, in the next section, are separate bare
                // classes kept in filter255 and filter256.
                case EffectType.SeamlessBackground:
                    if (get && filter255 == null)
                    {
                        filter255 = new SeamlessBackground();
                    }
                    if (!get)
                    {
                        if (filter255 != null && !filter255.Equals(filter))
                        {
                            filter255.Dispose();
                            filter255 = null;
                        }
                        filter255 = (SeamlessBackground)filter;
                    }
                    return filter255;
                // The cast into filter256 accepts SeamlessTile, a subclass of it, or null.
                case EffectType.SeamlessTile:
                    if (get && filter256 == null)
                    {
                        filter256 = new SeamlessTile();
                    }
                    if (!get)
                    {
                        if (filter256 != null && !filter256.Equals(filter))
                        {
                            filter256.Dispose();
                            filter256 = null;
                        }
                        filter256 = (SeamlessTile)filter;
                    }
                    return filter256;
                // Texture is built bare in filter257. Replacing it disposes the old object.
                case EffectType.Texture:
                    if (get && filter257 == null)
                    {
                        filter257 = new Texture();
                    }
                    if (!get)
                    {
                        if (filter257 != null && !filter257.Equals(filter))
                        {
                            filter257.Dispose();
                            filter257 = null;
                        }
                        filter257 = (Texture)filter;
                    }
                    return filter257;
                // Second Engraved slot, built with Engraved2.
                case EffectType.Engraved2:
                    if (get && filter258 == null)
                    {
                        // This object is built with Engraved2. The cast checks only the Engraved
                        // class.
                        filter258 = new Engraved(effectType);
                    }
                    if (!get)
                    {
                        if (filter258 != null && !filter258.Equals(filter))
                        {
                            filter258.Dispose();
                            filter258 = null;
                        }
                        filter258 = (Engraved)filter;
                    }
                    return filter258;
                // WovenPhoto is built bare. A set with null empties filter259.
                case EffectType.WovenPhoto:
                    if (get && filter259 == null)
                    {
                        filter259 = new WovenPhoto();
                    }
                    if (!get)
                    {
                        if (filter259 != null && !filter259.Equals(filter))
                        {
                            filter259.Dispose();
                            filter259 = null;
                        }
                        filter259 = (WovenPhoto)filter;
                    }
                    return filter259;
                // This section builds its Dithering object with FSDitheringRandom rather than with
                // its own label. The object in filter260 is therefore constructed with a different
                // kind than the one requested.
                case EffectType.FSDitheringSeps:
                    if (get && filter260 == null)
                    {
                        filter260 = new Dithering(EffectType.FSDitheringRandom);
                    }
                    if (!get)
                    {
                        if (filter260 != null && !filter260.Equals(filter))
                        {
                            filter260.Dispose();
                            filter260 = null;
                        }
                        // Any Dithering passes this cast, including one built for FSDithering.
                        filter260 = (Dithering)filter;
                    }
                    return filter260;
                // Second TechnoDots slot, built with TechnoDots. It is separate from the
                // TechnoDots1 instance.
                case EffectType.TechnoDots:
                    if (get && filter261 == null)
                    {
                        // This object is built with the TechnoDots kind. It is a different
                        // instance from the TechnoDots1 object in filter125.
                        filter261 = new TechnoDots(effectType);
                    }
                    if (!get)
                    {
                        if (filter261 != null && !filter261.Equals(filter))
                        {
                            filter261.Dispose();
                            filter261 = null;
                        }
                        filter261 = (TechnoDots)filter;
                    }
                    return filter261;
                // This Dithering object is built with its own label, FSDithering. filter262 and
                // filter260 therefore hold Dithering objects built with different kinds.
                case EffectType.FSDithering:
                    if (get && filter262 == null)
                    {
                        filter262 = new Dithering(effectType);
                    }
                    if (!get)
                    {
                        if (filter262 != null && !filter262.Equals(filter))
                        {
                            filter262.Dispose();
                            filter262 = null;
                        }
                        filter262 = (Dithering)filter;
                    }
                    return filter262;
                // Second TechnoSquares slot, built with TechnoSquares.
                case EffectType.TechnoSquares:
                    if (get && filter263 == null)
                    {
                        // This object is built with the TechnoSquares kind into filter263.
                        filter263 = new TechnoSquares(effectType);
                    }
                    if (!get)
                    {
                        if (filter263 != null && !filter263.Equals(filter))
                        {
                            filter263.Dispose();
                            filter263 = null;
                        }
                        filter263 = (TechnoSquares)filter;
                    }
                    return filter263;
                // Threshold is built bare in filter264, separate from ThresholdLines and the
                // VectorThresholdBackground slots.
                case EffectType.Threshold:
                    if (get && filter264 == null)
                    {
                        filter264 = new Threshold();
                    }
                    if (!get)
                    {
                        if (filter264 != null && !filter264.Equals(filter))
                        {
                            filter264.Dispose();
                            filter264 = null;
                        }
                        filter264 = (Threshold)filter;
                    }
                    return filter264;
                // AsciiArt sits in filter265. A get returns the stored object.
                case EffectType.AsciiArt:
                    if (get && filter265 == null)
                    {
                        filter265 = new AsciiArt();
                    }
                    if (!get)
                    {
                        if (filter265 != null && !filter265.Equals(filter))
                        {
                            filter265.Dispose();
                            filter265 = null;
                        }
                        filter265 = (AsciiArt)filter;
                    }
                    return filter265;
                // The Grammy art remixes are the GrammyArt class, built without a kind, and share its slot.
                case EffectType.GrammyArt:
                case EffectType.GrammyArtSuperRemix:
                case EffectType.GrammyArtFilter:
                case EffectType.GrammyArtRemix:
                    if (get && filter266 == null)
                    {
                        // GrammyArt takes no kind, so all four labels get the same object. Trace:
                        // GetFilter(GrammyArt) builds a, SetFilter(GrammyArtRemix, b) disposes a
                        // and stores b, and GetFilter(GrammyArtFilter) then returns b.
                        filter266 = new GrammyArt();
                    }
                    if (!get)
                    {
                        if (filter266 != null && !filter266.Equals(filter))
                        {
                            filter266.Dispose();
                            filter266 = null;
                        }
                        filter266 = (GrammyArt)filter;
                    }
                    return filter266;
                // SkyWriting is built bare in filter267. Replacing it disposes the old object.
                case EffectType.SkyWriting:
                    if (get && filter267 == null)
                    {
                        filter267 = new SkyWriting();
                    }
                    if (!get)
                    {
                        if (filter267 != null && !filter267.Equals(filter))
                        {
                            filter267.Dispose();
                            filter267 = null;
                        }
                        filter267 = (SkyWriting)filter;
                    }
                    return filter267;
                // TypographyMosaic is the TypoEffect class, built without a kind, and shares its slot.
                case EffectType.TypoEffect:
                case EffectType.TypographyMosaic:
                    if (get && filter268 == null)
                    {
                        // TypoEffect takes no kind. A set under TypographyMosaic therefore
                        // replaces the object that TypoEffect gets as well.
                        filter268 = new TypoEffect();
                    }
                    if (!get)
                    {
                        if (filter268 != null && !filter268.Equals(filter))
                        {
                            filter268.Dispose();
                            filter268 = null;
                        }
                        filter268 = (TypoEffect)filter;
                    }
                    return filter268;
                // RotateNoneFlipX mirrors the image left to right without turning it.
                case EffectType.FlipX:
                    if (get && filter269 == null)
                    {
                        // The RotateFlip objects receive a System.Drawing RotateFlipType value,
                        // not the EffectType of their case.
                        filter269 = new RotateFlip(RotateFlipType.RotateNoneFlipX);
                    }
                    if (!get)
                    {
                        if (filter269 != null && !filter269.Equals(filter))
                        {
                            filter269.Dispose();
                            filter269 = null;
                        }
                        // Any RotateFlip passes this cast, including one built with another
                        // RotateFlipType, so a set can place a rotation in the FlipX slot.
                        filter269 = (RotateFlip)filter;
                    }
                    return filter269;
                // Rotate180FlipX is the same transform as RotateNoneFlipY in System.Drawing, so
                // this slot flips the image top to bottom.
                case EffectType.FlipY:
                    if (get && filter270 == null)
                    {
                        // The FlipY object is built once with this value, and later gets return
                        // that same object.
                        filter270 = new RotateFlip(RotateFlipType.Rotate180FlipX);
                    }
                    if (!get)
                    {
                        if (filter270 != null && !filter270.Equals(filter))
                        {
                            filter270.Dispose();
                            filter270 = null;
                        }
                        filter270 = (RotateFlip)filter;
                    }
                    return filter270;
                // A half turn with no mirroring.
                case EffectType.Rotate180:
                    if (get && filter271 == null)
                    {
                        // Two gets under Rotate180 return the same RotateFlip object.
                        filter271 = new RotateFlip(RotateFlipType.Rotate180FlipNone);
                    }
                    if (!get)
                    {
                        if (filter271 != null && !filter271.Equals(filter))
                        {
                            filter271.Dispose();
                            filter271 = null;
                        }
                        filter271 = (RotateFlip)filter;
                    }
                    return filter271;
                // RotateFlipType turns clockwise, so 270 degrees here is a quarter turn
                // counterclockwise.
                case EffectType.Rotate270:
                    if (get && filter272 == null)
                    {
                        // The Rotate270 object in filter272 is separate from the Rotate90 object
                        // in filter273.
                        filter272 = new RotateFlip(RotateFlipType.Rotate270FlipNone);
                    }
                    if (!get)
                    {
                        if (filter272 != null && !filter272.Equals(filter))
                        {
                            filter272.Dispose();
                            filter272 = null;
                        }
                        filter272 = (RotateFlip)filter;
                    }
                    return filter272;
                // A quarter turn clockwise with no mirroring.
                case EffectType.Rotate90:
                    if (get && filter273 == null)
                    {
                        // Trace: SetFilter(Rotate90, null) disposes filter273's object, and the
                        // next GetFilter(Rotate90) builds a new one with Rotate90FlipNone.
                        filter273 = new RotateFlip(RotateFlipType.Rotate90FlipNone);
                    }
                    if (!get)
                    {
                        if (filter273 != null && !filter273.Equals(filter))
                        {
                            filter273.Dispose();
                            filter273 = null;
                        }
                        filter273 = (RotateFlip)filter;
                    }
                    return filter273;
                // RotateByAngle is built bare in filter274, unlike the five RotateFlip sections,
                // which each get a fixed RotateFlipType.
                case EffectType.RotateByAngle:
                    if (get && filter274 == null)
                    {
                        filter274 = new RotateByAngle();
                    }
                    if (!get)
                    {
                        if (filter274 != null && !filter274.Equals(filter))
                        {
                            filter274.Dispose();
                            filter274 = null;
                        }
                        filter274 = (RotateByAngle)filter;
                    }
                    return filter274;
                // Panels serves seven kinds: PanelsCenter through PanelsUpDown. Each kind has its
                // own slot built with that kind.
                case EffectType.PanelsCenter:
                    if (get && filter275 == null)
                    {
                        // This object is built with PanelsCenter. Each of the six other Panels
                        // sections builds its own object.
                        filter275 = new Panels(effectType);
                    }
                    if (!get)
                    {
                        if (filter275 != null && !filter275.Equals(filter))
                        {
                            filter275.Dispose();
                            filter275 = null;
                        }
                        filter275 = (Panels)filter;
                    }
                    return filter275;
                // Panels slot for PanelsCtrCtr.
                case EffectType.PanelsCtrCtr:
                    if (get && filter276 == null)
                    {
                        // This object is built with PanelsCtrCtr into filter276.
                        filter276 = new Panels(effectType);
                    }
                    if (!get)
                    {
                        if (filter276 != null && !filter276.Equals(filter))
                        {
                            filter276.Dispose();
                            filter276 = null;
                        }
                        filter276 = (Panels)filter;
                    }
                    return filter276;
                // Panels slot for PanelsOneFour.
                case EffectType.PanelsOneFour:
                    if (get && filter277 == null)
                    {
                        // This object is built with PanelsOneFour into filter277.
                        filter277 = new Panels(effectType);
                    }
                    if (!get)
                    {
                        if (filter277 != null && !filter277.Equals(filter))
                        {
                            filter277.Dispose();
                            filter277 = null;
                        }
                        filter277 = (Panels)filter;
                    }
                    return filter277;
                // Panels slot for PanelsStacked.
                case EffectType.PanelsStacked:
                    if (get && filter278 == null)
                    {
                        // This object is built with PanelsStacked into filter278.
                        filter278 = new Panels(effectType);
                    }
                    if (!get)
                    {
                        if (filter278 != null && !filter278.Equals(filter))
                        {
                            filter278.Dispose();
                            filter278 = null;
                        }
                        filter278 = (Panels)filter;
                    }
                    return filter278;
                // Panels slot for PanelsTripleS.
                case EffectType.PanelsTripleS:
                    if (get && filter279 == null)
                    {
                        // This object is built with PanelsTripleS into filter279.
                        filter279 = new Panels(effectType);
                    }
                    if (!get)
                    {
                        if (filter279 != null && !filter279.Equals(filter))
                        {
                            filter279.Dispose();
                            filter279 = null;
                        }
                        filter279 = (Panels)filter;
                    }
                    return filter279;
                // Panels slot for PanelsTwoPice.
                case EffectType.PanelsTwoPice:
                    if (get && filter280 == null)
                    {
                        // This object is built with PanelsTwoPice into filter280.
                        filter280 = new Panels(effectType);
                    }
                    if (!get)
                    {
                        if (filter280 != null && !filter280.Equals(filter))
                        {
                            filter280.Dispose();
                            filter280 = null;
                        }
                        filter280 = (Panels)filter;
                    }
                    return filter280;
                // Panels slot for PanelsUpDown, the last of the seven.
                case EffectType.PanelsUpDown:
                    if (get && filter281 == null)
                    {
                        // This object is built with PanelsUpDown into filter281.
                        filter281 = new Panels(effectType);
                    }
                    if (!get)
                    {
                        if (filter281 != null && !filter281.Equals(filter))
                        {
                            filter281.Dispose();
                            filter281 = null;
                        }
                        filter281 = (Panels)filter;
                    }
                    return filter281;
                // PopArtGirls serves the Blue, Green and Red kinds, each built with its own kind.
                case EffectType.PopArtGirlsBlue:
                    if (get && filter282 == null)
                    {
                        // This object is built with PopArtGirlsBlue into filter282.
                        filter282 = new PopArtGirls(effectType);
                    }
                    if (!get)
                    {
                        if (filter282 != null && !filter282.Equals(filter))
                        {
                            filter282.Dispose();
                            filter282 = null;
                        }
                        filter282 = (PopArtGirls)filter;
                    }
                    return filter282;
                // PopArtGirls slot for PopArtGirlsGreen.
                case EffectType.PopArtGirlsGreen:
                    if (get && filter283 == null)
                    {
                        // This object is built with PopArtGirlsGreen into filter283.
                        filter283 = new PopArtGirls(effectType);
                    }
                    if (!get)
                    {
                        if (filter283 != null && !filter283.Equals(filter))
                        {
                            filter283.Dispose();
                            filter283 = null;
                        }
                        filter283 = (PopArtGirls)filter;
                    }
                    return filter283;
                // PopArtGirls slot for PopArtGirlsRed.
                case EffectType.PopArtGirlsRed:
                    if (get && filter284 == null)
                    {
                        // This object is built with PopArtGirlsRed into filter284.
                        filter284 = new PopArtGirls(effectType);
                    }
                    if (!get)
                    {
                        if (filter284 != null && !filter284.Equals(filter))
                        {
                            filter284.Dispose();
                            filter284 = null;
                        }
                        filter284 = (PopArtGirls)filter;
                    }
                    return filter284;
                // Ruminations serves the Blue, Green and Red kinds, each built with its own kind.
                case EffectType.RuminationsBlue:
                    if (get && filter285 == null)
                    {
                        // This object is built with RuminationsBlue into filter285.
                        filter285 = new Ruminations(effectType);
                    }
                    if (!get)
                    {
                        if (filter285 != null && !filter285.Equals(filter))
                        {
                            filter285.Dispose();
                            filter285 = null;
                        }
                        filter285 = (Ruminations)filter;
                    }
                    return filter285;
                // Ruminations slot for RuminationsGreen.
                case EffectType.RuminationsGreen:
                    if (get && filter286 == null)
                    {
                        // This object is built with RuminationsGreen into filter286.
                        filter286 = new Ruminations(effectType);
                    }
                    if (!get)
                    {
                        if (filter286 != null && !filter286.Equals(filter))
                        {
                            filter286.Dispose();
                            filter286 = null;
                        }
                        filter286 = (Ruminations)filter;
                    }
                    return filter286;
                // Ruminations slot for RuminationsRed.
                case EffectType.RuminationsRed:
                    if (get && filter287 == null)
                    {
                        // This object is built with RuminationsRed into filter287.
                        filter287 = new Ruminations(effectType);
                    }
                    if (!get)
                    {
                        if (filter287 != null && !filter287.Equals(filter))
                        {
                            filter287.Dispose();
                            filter287 = null;
                        }
                        filter287 = (Ruminations)filter;
                    }
                    return filter287;
                // TomSlaughter slot for TomSlaughterAquarellaSpring, kept apart from the two
                // TomSlaughter kinds earlier in the switch.
                case EffectType.TomSlaughterAquarellaSpring:
                    if (get && filter288 == null)
                    {
                        // This object is built with TomSlaughterAquarellaSpring into filter288.
                        filter288 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter288 != null && !filter288.Equals(filter))
                        {
                            filter288.Dispose();
                            filter288 = null;
                        }
                        filter288 = (TomSlaughter)filter;
                    }
                    return filter288;
                // TomSlaughter slot for TomSlaughterDebonair.
                case EffectType.TomSlaughterDebonair:
                    if (get && filter289 == null)
                    {
                        // This object is built with TomSlaughterDebonair into filter289.
                        filter289 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter289 != null && !filter289.Equals(filter))
                        {
                            filter289.Dispose();
                            filter289 = null;
                        }
                        filter289 = (TomSlaughter)filter;
                    }
                    return filter289;
                // TomSlaughter slot for TomSlaughterPlasticPuppet.
                case EffectType.TomSlaughterPlasticPuppet:
                    if (get && filter290 == null)
                    {
                        // This object is built with TomSlaughterPlasticPuppet into filter290.
                        filter290 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter290 != null && !filter290.Equals(filter))
                        {
                            filter290.Dispose();
                            filter290 = null;
                        }
                        filter290 = (TomSlaughter)filter;
                    }
                    return filter290;
                // TomSlaughter slot for TomSlaughterPotionOfLove.
                case EffectType.TomSlaughterPotionOfLove:
                    if (get && filter291 == null)
                    {
                        // This object is built with TomSlaughterPotionOfLove into filter291.
                        filter291 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter291 != null && !filter291.Equals(filter))
                        {
                            filter291.Dispose();
                            filter291 = null;
                        }
                        filter291 = (TomSlaughter)filter;
                    }
                    return filter291;
                // TomSlaughter slot for TomSlaughterThePhantom, the seventh kind on this class.
                case EffectType.TomSlaughterThePhantom:
                    if (get && filter292 == null)
                    {
                        // This object is built with TomSlaughterThePhantom into filter292.
                        filter292 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter292 != null && !filter292.Equals(filter))
                        {
                            filter292.Dispose();
                            filter292 = null;
                        }
                        filter292 = (TomSlaughter)filter;
                    }
                    return filter292;
                // DodgeBurnBlue and DodgeBurnRed share the DodgeBurn class, each built with its
                // kind.
                case EffectType.DodgeBurnBlue:
                    if (get && filter293 == null)
                    {
                        // This object is built with DodgeBurnBlue into filter293.
                        filter293 = new DodgeBurn(effectType);
                    }
                    if (!get)
                    {
                        if (filter293 != null && !filter293.Equals(filter))
                        {
                            filter293.Dispose();
                            filter293 = null;
                        }
                        filter293 = (DodgeBurn)filter;
                    }
                    return filter293;
                // DodgeBurn slot for DodgeBurnRed.
                case EffectType.DodgeBurnRed:
                    if (get && filter294 == null)
                    {
                        // This object is built with DodgeBurnRed. A set here leaves filter293 as
                        // it was.
                        filter294 = new DodgeBurn(effectType);
                    }
                    if (!get)
                    {
                        if (filter294 != null && !filter294.Equals(filter))
                        {
                            filter294.Dispose();
                            filter294 = null;
                        }
                        filter294 = (DodgeBurn)filter;
                    }
                    return filter294;
                // CornerPin is built bare in filter295. Replacing it disposes the old object.
                case EffectType.CornerPin:
                    if (get && filter295 == null)
                    {
                        filter295 = new CornerPin();
                    }
                    if (!get)
                    {
                        if (filter295 != null && !filter295.Equals(filter))
                        {
                            filter295.Dispose();
                            filter295 = null;
                        }
                        filter295 = (CornerPin)filter;
                    }
                    return filter295;
                // MeshWarp sits in filter296 and is filled on first get.
                case EffectType.MeshWarp:
                    if (get && filter296 == null)
                    {
                        filter296 = new MeshWarp();
                    }
                    if (!get)
                    {
                        if (filter296 != null && !filter296.Equals(filter))
                        {
                            filter296.Dispose();
                            filter296 = null;
                        }
                        filter296 = (MeshWarp)filter;
                    }
                    return filter296;
                // FourColorGradient is the only class under this kind but is built with the kind.
                case EffectType.FourColorGradient:
                    if (get && filter297 == null)
                    {
                        // Only the FourColorGradient label reaches this section, so the
                        // constructor always receives FourColorGradient.
                        filter297 = new FourColorGradient(effectType);
                    }
                    if (!get)
                    {
                        if (filter297 != null && !filter297.Equals(filter))
                        {
                            filter297.Dispose();
                            filter297 = null;
                        }
                        filter297 = (FourColorGradient)filter;
                    }
                    return filter297;
                // SolidColor is built bare. A set with null disposes it and empties filter298.
                case EffectType.SolidColor:
                    if (get && filter298 == null)
                    {
                        filter298 = new SolidColor();
                    }
                    if (!get)
                    {
                        if (filter298 != null && !filter298.Equals(filter))
                        {
                            filter298.Dispose();
                            filter298 = null;
                        }
                        filter298 = (SolidColor)filter;
                    }
                    return filter298;
                // The Conical kind is served by the ConicalGradient class.
                case EffectType.Conical:
                    if (get && filter299 == null)
                    {
                        // ConicalGradient gets no argument, and the cast requires that class.
                        filter299 = new ConicalGradient();
                    }
                    if (!get)
                    {
                        if (filter299 != null && !filter299.Equals(filter))
                        {
                            filter299.Dispose();
                            filter299 = null;
                        }
                        filter299 = (ConicalGradient)filter;
                    }
                    return filter299;
                // Horizontal2 and Veertikal2 share the Gradient class, each built with its own
                // kind.
                case EffectType.Horizontal2:
                    if (get && filter300 == null)
                    {
                        // This object is built with Horizontal2 into filter300.
                        filter300 = new Gradient(effectType);
                    }
                    if (!get)
                    {
                        if (filter300 != null && !filter300.Equals(filter))
                        {
                            filter300.Dispose();
                            filter300 = null;
                        }
                        filter300 = (Gradient)filter;
                    }
                    return filter300;
                // Gradient slot for Veertikal2.
                case EffectType.Veertikal2:
                    if (get && filter301 == null)
                    {
                        // This object is built with Veertikal2 into filter301.
                        filter301 = new Gradient(effectType);
                    }
                    if (!get)
                    {
                        if (filter301 != null && !filter301.Equals(filter))
                        {
                            filter301.Dispose();
                            filter301 = null;
                        }
                        filter301 = (Gradient)filter;
                    }
                    return filter301;
                // Third MCGradient slot, built with ColorGradient7pt.
                case EffectType.ColorGradient7pt:
                    if (get && filter302 == null)
                    {
                        // This object is built with ColorGradient7pt into filter302.
                        filter302 = new MCGradient(effectType);
                    }
                    if (!get)
                    {
                        if (filter302 != null && !filter302.Equals(filter))
                        {
                            filter302.Dispose();
                            filter302 = null;
                        }
                        filter302 = (MCGradient)filter;
                    }
                    return filter302;
                // RetroPen and TetrisPen, in the next section, are separate bare classes kept in
                // filter303 and filter304.
                case EffectType.RetroPen:
                    if (get && filter303 == null)
                    {
                        filter303 = new RetroPen();
                    }
                    if (!get)
                    {
                        if (filter303 != null && !filter303.Equals(filter))
                        {
                            filter303.Dispose();
                            filter303 = null;
                        }
                        filter303 = (RetroPen)filter;
                    }
                    return filter303;
                // The cast into filter304 accepts TetrisPen, a subclass of it, or null.
                case EffectType.TetrisPen:
                    if (get && filter304 == null)
                    {
                        filter304 = new TetrisPen();
                    }
                    if (!get)
                    {
                        if (filter304 != null && !filter304.Equals(filter))
                        {
                            filter304.Dispose();
                            filter304 = null;
                        }
                        filter304 = (TetrisPen)filter;
                    }
                    return filter304;
                // ContentAwareFill is built bare in filter305. A set before any get stores the
                // caller's object without disposing anything.
                case EffectType.ContentAwareFill:
                    if (get && filter305 == null)
                    {
                        filter305 = new ContentAwareFill();
                    }
                    if (!get)
                    {
                        if (filter305 != null && !filter305.Equals(filter))
                        {
                            filter305.Dispose();
                            filter305 = null;
                        }
                        filter305 = (ContentAwareFill)filter;
                    }
                    return filter305;
                // GridLines sits in filter306. Two gets return the same object.
                case EffectType.GridLines:
                    if (get && filter306 == null)
                    {
                        filter306 = new GridLines();
                    }
                    if (!get)
                    {
                        if (filter306 != null && !filter306.Equals(filter))
                        {
                            filter306.Dispose();
                            filter306 = null;
                        }
                        filter306 = (GridLines)filter;
                    }
                    return filter306;
                // The LeafMC and MCShape kinds are served by MCShape, built without a kind, and share its slot.
                case EffectType.LeafMC:
                case EffectType.MCShape:
                    if (get && filter307 == null)
                    {
                        // MCShape takes no kind, so the object is the same whichever of the two
                        // labels asks first. A set under either kind replaces it for both.
                        filter307 = new MCShape();
                    }
                    if (!get)
                    {
                        if (filter307 != null && !filter307.Equals(filter))
                        {
                            filter307.Dispose();
                            filter307 = null;
                        }
                        filter307 = (MCShape)filter;
                    }
                    return filter307;
                // Ellipse1 and Ellipse2 share the Shape class, each built with its own kind.
                case EffectType.Ellipse1:
                    if (get && filter308 == null)
                    {
                        // This object is built with Ellipse1 into filter308.
                        filter308 = new Shape(effectType);
                    }
                    if (!get)
                    {
                        if (filter308 != null && !filter308.Equals(filter))
                        {
                            filter308.Dispose();
                            filter308 = null;
                        }
                        filter308 = (Shape)filter;
                    }
                    return filter308;
                // Shape slot for Ellipse2.
                case EffectType.Ellipse2:
                    if (get && filter309 == null)
                    {
                        // This object is built with Ellipse2 into filter309.
                        filter309 = new Shape(effectType);
                    }
                    if (!get)
                    {
                        if (filter309 != null && !filter309.Equals(filter))
                        {
                            filter309.Dispose();
                            filter309 = null;
                        }
                        filter309 = (Shape)filter;
                    }
                    return filter309;
                // The six Whisky kinds each have a class of their own, and the class numbers do
                // not follow case order. WhiskyBrandt maps to Whisky1, WhisBlkWalkersDay to
                // Whisky4, WhisBlkWalkerDark to Whisky3, WhisBlkWalkerOld to Whisky6,
                // WhisBlkWalkDayNght to Whisky2, and WhisBlkWlkYngOld to Whisky5.
                case EffectType.WhiskyBrandt:
                    if (get && filter310 == null)
                    {
                        // This object is built bare into filter310. Each of the other five Whisky
                        // sections fills its own field.
                        filter310 = new Whisky1();
                    }
                    if (!get)
                    {
                        if (filter310 != null && !filter310.Equals(filter))
                        {
                            filter310.Dispose();
                            filter310 = null;
                        }
                        filter310 = (Whisky1)filter;
                    }
                    return filter310;
                // WhisBlkWalkersDay keeps its object in filter311. A set here disposes only that
                // object.
                case EffectType.WhisBlkWalkersDay:
                    if (get && filter311 == null)
                    {
                        filter311 = new Whisky4();
                    }
                    if (!get)
                    {
                        if (filter311 != null && !filter311.Equals(filter))
                        {
                            filter311.Dispose();
                            filter311 = null;
                        }
                        filter311 = (Whisky4)filter;
                    }
                    return filter311;
                // WhisBlkWalkerDark keeps its object in filter312. The cast requires Whisky3, a
                // subclass of it, or null.
                case EffectType.WhisBlkWalkerDark:
                    if (get && filter312 == null)
                    {
                        filter312 = new Whisky3();
                    }
                    if (!get)
                    {
                        if (filter312 != null && !filter312.Equals(filter))
                        {
                            filter312.Dispose();
                            filter312 = null;
                        }
                        filter312 = (Whisky3)filter;
                    }
                    return filter312;
                // WhisBlkWalkerOld keeps its object in filter313, filled on first get.
                case EffectType.WhisBlkWalkerOld:
                    if (get && filter313 == null)
                    {
                        filter313 = new Whisky6();
                    }
                    if (!get)
                    {
                        if (filter313 != null && !filter313.Equals(filter))
                        {
                            filter313.Dispose();
                            filter313 = null;
                        }
                        filter313 = (Whisky6)filter;
                    }
                    return filter313;
                // WhisBlkWalkDayNght keeps its object in filter314. A set with the stored object
                // disposes nothing.
                case EffectType.WhisBlkWalkDayNght:
                    if (get && filter314 == null)
                    {
                        filter314 = new Whisky2();
                    }
                    if (!get)
                    {
                        if (filter314 != null && !filter314.Equals(filter))
                        {
                            filter314.Dispose();
                            filter314 = null;
                        }
                        filter314 = (Whisky2)filter;
                    }
                    return filter314;
                // WhisBlkWlkYngOld keeps its object in filter315. A clearing set disposes it, and
                // the next get rebuilds it.
                case EffectType.WhisBlkWlkYngOld:
                    if (get && filter315 == null)
                    {
                        filter315 = new Whisky5();
                    }
                    if (!get)
                    {
                        if (filter315 != null && !filter315.Equals(filter))
                        {
                            filter315.Dispose();
                            filter315 = null;
                        }
                        filter315 = (Whisky5)filter;
                    }
                    return filter315;
                // FrameParty serves FrameParty1Jam, 2Jam and 3Jam, each built with its own kind.
                case EffectType.FrameParty1Jam:
                    if (get && filter316 == null)
                    {
                        // This object is built with FrameParty1Jam into filter316.
                        filter316 = new FrameParty(effectType);
                    }
                    if (!get)
                    {
                        if (filter316 != null && !filter316.Equals(filter))
                        {
                            filter316.Dispose();
                            filter316 = null;
                        }
                        filter316 = (FrameParty)filter;
                    }
                    return filter316;
                // FrameParty slot for FrameParty2Jam.
                case EffectType.FrameParty2Jam:
                    if (get && filter317 == null)
                    {
                        // This object is built with FrameParty2Jam into filter317.
                        filter317 = new FrameParty(effectType);
                    }
                    if (!get)
                    {
                        if (filter317 != null && !filter317.Equals(filter))
                        {
                            filter317.Dispose();
                            filter317 = null;
                        }
                        filter317 = (FrameParty)filter;
                    }
                    return filter317;
                // FrameParty slot for FrameParty3Jam.
                case EffectType.FrameParty3Jam:
                    if (get && filter318 == null)
                    {
                        // This object is built with FrameParty3Jam into filter318.
                        filter318 = new FrameParty(effectType);
                    }
                    if (!get)
                    {
                        if (filter318 != null && !filter318.Equals(filter))
                        {
                            filter318.Dispose();
                            filter318 = null;
                        }
                        filter318 = (FrameParty)filter;
                    }
                    return filter318;
                // RotateChannels slot for RotateChannels3Blue, separate from the RotateChannels0
                // instance.
                case EffectType.RotateChannels3Blue:
                    if (get && filter319 == null)
                    {
                        // This object is built with RotateChannels3Blue into filter319.
                        filter319 = new RotateChannels(effectType);
                    }
                    if (!get)
                    {
                        if (filter319 != null && !filter319.Equals(filter))
                        {
                            filter319.Dispose();
                            filter319 = null;
                        }
                        filter319 = (RotateChannels)filter;
                    }
                    return filter319;
                // RotateChannels slot for RotateChannels8Blue.
                case EffectType.RotateChannels8Blue:
                    if (get && filter320 == null)
                    {
                        // This object is built with RotateChannels8Blue into filter320.
                        filter320 = new RotateChannels(effectType);
                    }
                    if (!get)
                    {
                        if (filter320 != null && !filter320.Equals(filter))
                        {
                            filter320.Dispose();
                            filter320 = null;
                        }
                        filter320 = (RotateChannels)filter;
                    }
                    return filter320;
                // RotateChannels slot for RotateChannels9Blue.
                case EffectType.RotateChannels9Blue:
                    if (get && filter321 == null)
                    {
                        // This object is built with RotateChannels9Blue into filter321.
                        filter321 = new RotateChannels(effectType);
                    }
                    if (!get)
                    {
                        if (filter321 != null && !filter321.Equals(filter))
                        {
                            filter321.Dispose();
                            filter321 = null;
                        }
                        filter321 = (RotateChannels)filter;
                    }
                    return filter321;
                // RotateChannels slot for RotateChannels12Blue.
                case EffectType.RotateChannels12Blue:
                    if (get && filter322 == null)
                    {
                        // This object is built with RotateChannels12Blue into filter322.
                        filter322 = new RotateChannels(effectType);
                    }
                    if (!get)
                    {
                        if (filter322 != null && !filter322.Equals(filter))
                        {
                            filter322.Dispose();
                            filter322 = null;
                        }
                        filter322 = (RotateChannels)filter;
                    }
                    return filter322;
                // RotateChannels slot for RotateChannels15Blue.
                case EffectType.RotateChannels15Blue:
                    if (get && filter323 == null)
                    {
                        // This object is built with RotateChannels15Blue into filter323.
                        filter323 = new RotateChannels(effectType);
                    }
                    if (!get)
                    {
                        if (filter323 != null && !filter323.Equals(filter))
                        {
                            filter323.Dispose();
                            filter323 = null;
                        }
                        filter323 = (RotateChannels)filter;
                    }
                    return filter323;
                // BlackMask is built bare in filter324. Replacing it disposes the old object.
                case EffectType.BlackMask:
                    if (get && filter324 == null)
                    {
                        filter324 = new BlackMask();
                    }
                    if (!get)
                    {
                        if (filter324 != null && !filter324.Equals(filter))
                        {
                            filter324.Dispose();
                            filter324 = null;
                        }
                        filter324 = (BlackMask)filter;
                    }
                    return filter324;
                // VectorThresholdBackground serves Ochreledge1, Ochreledge2, VectraMono2,
                // VectraTech and VectorTribe5. Each has its own slot built with that kind. The
                // AboriginalArt case between them uses another class.
                case EffectType.Ochreledge1:
                    if (get && filter325 == null)
                    {
                        // This object is built with Ochreledge1 into filter325.
                        filter325 = new VectorThresholdBackground(effectType);
                    }
                    if (!get)
                    {
                        if (filter325 != null && !filter325.Equals(filter))
                        {
                            filter325.Dispose();
                            filter325 = null;
                        }
                        filter325 = (VectorThresholdBackground)filter;
                    }
                    return filter325;
                // AboriginalArt is built bare in filter326, although the sections around it build
                // VectorThresholdBackground objects.
                case EffectType.AboriginalArt:
                    if (get && filter326 == null)
                    {
                        filter326 = new AboriginalArt();
                    }
                    if (!get)
                    {
                        if (filter326 != null && !filter326.Equals(filter))
                        {
                            filter326.Dispose();
                            filter326 = null;
                        }
                        filter326 = (AboriginalArt)filter;
                    }
                    return filter326;
                // VectorThresholdBackground slot for Ochreledge2.
                case EffectType.Ochreledge2:
                    if (get && filter327 == null)
                    {
                        // This object is built with Ochreledge2 into filter327.
                        filter327 = new VectorThresholdBackground(effectType);
                    }
                    if (!get)
                    {
                        if (filter327 != null && !filter327.Equals(filter))
                        {
                            filter327.Dispose();
                            filter327 = null;
                        }
                        filter327 = (VectorThresholdBackground)filter;
                    }
                    return filter327;
                // The BanksyResizable kind is served by the Banksy class.
                case EffectType.BanksyResizable:
                    if (get && filter328 == null)
                    {
                        // The Banksy class gets no argument, and the cast requires that class.
                        filter328 = new Banksy();
                    }
                    if (!get)
                    {
                        if (filter328 != null && !filter328.Equals(filter))
                        {
                            filter328.Dispose();
                            filter328 = null;
                        }
                        filter328 = (Banksy)filter;
                    }
                    return filter328;
                // VectorLight and VectorLanes share the Vectorize class, each built with its kind.
                case EffectType.VectorLight:
                    if (get && filter329 == null)
                    {
                        // This object is built with VectorLight into filter329.
                        filter329 = new Vectorize(effectType);
                    }
                    if (!get)
                    {
                        if (filter329 != null && !filter329.Equals(filter))
                        {
                            filter329.Dispose();
                            filter329 = null;
                        }
                        filter329 = (Vectorize)filter;
                    }
                    return filter329;
                // Vectorize slot for VectorLanes.
                case EffectType.VectorLanes:
                    if (get && filter330 == null)
                    {
                        // This object is built with VectorLanes into filter330.
                        filter330 = new Vectorize(effectType);
                    }
                    if (!get)
                    {
                        if (filter330 != null && !filter330.Equals(filter))
                        {
                            filter330.Dispose();
                            filter330 = null;
                        }
                        filter330 = (Vectorize)filter;
                    }
                    return filter330;
                // VectorThresholdBackground slot for VectraMono2.
                case EffectType.VectraMono2:
                    if (get && filter331 == null)
                    {
                        // This object is built with VectraMono2 into filter331.
                        filter331 = new VectorThresholdBackground(effectType);
                    }
                    if (!get)
                    {
                        if (filter331 != null && !filter331.Equals(filter))
                        {
                            filter331.Dispose();
                            filter331 = null;
                        }
                        filter331 = (VectorThresholdBackground)filter;
                    }
                    return filter331;
                // VectorThresholdBackground slot for VectraTech.
                case EffectType.VectraTech:
                    if (get && filter332 == null)
                    {
                        // This object is built with VectraTech into filter332.
                        filter332 = new VectorThresholdBackground(effectType);
                    }
                    if (!get)
                    {
                        if (filter332 != null && !filter332.Equals(filter))
                        {
                            filter332.Dispose();
                            filter332 = null;
                        }
                        filter332 = (VectorThresholdBackground)filter;
                    }
                    return filter332;
                // VectorThresholdBackground slot for VectorTribe5, the fifth kind on this class.
                case EffectType.VectorTribe5:
                    if (get && filter333 == null)
                    {
                        // This object is built with VectorTribe5 into filter333.
                        filter333 = new VectorThresholdBackground(effectType);
                    }
                    if (!get)
                    {
                        if (filter333 != null && !filter333.Equals(filter))
                        {
                            filter333.Dispose();
                            filter333 = null;
                        }
                        filter333 = (VectorThresholdBackground)filter;
                    }
                    return filter333;
                // TripleElvisFour and TripleElvisOne share the TripleElvis class, each built with
                // its own kind.
                case EffectType.TripleElvisFour:
                    if (get && filter334 == null)
                    {
                        // This object is built with TripleElvisFour into filter334.
                        filter334 = new TripleElvis(effectType);
                    }
                    if (!get)
                    {
                        if (filter334 != null && !filter334.Equals(filter))
                        {
                            filter334.Dispose();
                            filter334 = null;
                        }
                        filter334 = (TripleElvis)filter;
                    }
                    return filter334;
                // TripleElvis slot for TripleElvisOne.
                case EffectType.TripleElvisOne:
                    if (get && filter335 == null)
                    {
                        // This object is built with TripleElvisOne into filter335.
                        filter335 = new TripleElvis(effectType);
                    }
                    if (!get)
                    {
                        if (filter335 != null && !filter335.Equals(filter))
                        {
                            filter335.Dispose();
                            filter335 = null;
                        }
                        filter335 = (TripleElvis)filter;
                    }
                    return filter335;
                // Flags slot for Flags, the kind of the flags dialog.
                case EffectType.Flags:
                    if (get && filter336 == null)
                    {
                        // This object is built with the Flags kind into filter336. It is separate
                        // from the CustomFlag and AddFlag objects.
                        filter336 = new Flags(effectType);
                    }
                    if (!get)
                    {
                        if (filter336 != null && !filter336.Equals(filter))
                        {
                            filter336.Dispose();
                            filter336 = null;
                        }
                        filter336 = (Flags)filter;
                    }
                    return filter336;
                // MCGradient slot for MCGradient, the kind of the multi-colour gradient dialog.
                case EffectType.MCGradient:
                    if (get && filter337 == null)
                    {
                        // This object is built with the MCGradient kind into filter337, the fourth
                        // MCGradient slot.
                        filter337 = new MCGradient(effectType);
                    }
                    if (!get)
                    {
                        if (filter337 != null && !filter337.Equals(filter))
                        {
                            filter337.Dispose();
                            filter337 = null;
                        }
                        filter337 = (MCGradient)filter;
                    }
                    return filter337;
                // Shape and ShapeSquares share the Shape class, each built with its own kind.
                case EffectType.Shape:
                    if (get && filter338 == null)
                    {
                        // This object is built with the Shape kind into filter338.
                        filter338 = new Shape(effectType);
                    }
                    if (!get)
                    {
                        if (filter338 != null && !filter338.Equals(filter))
                        {
                            filter338.Dispose();
                            filter338 = null;
                        }
                        filter338 = (Shape)filter;
                    }
                    return filter338;
                // This object is built with ShapeSquares into filter339. It is separate from the
                // Shape kind's filter338 and the two Ellipse slots.
                case EffectType.ShapeSquares:
                    if (get && filter339 == null)
                    {
                        filter339 = new Shape(effectType);
                    }
                    if (!get)
                    {
                        if (filter339 != null && !filter339.Equals(filter))
                        {
                            filter339.Dispose();
                            filter339 = null;
                        }
                        filter339 = (Shape)filter;
                    }
                    return filter339;
                // TypographicPortrait, built bare in filter340, is a separate class from
                // TypoEffect, whose slot two kinds share.
                case EffectType.TypographicPortrait:
                    if (get && filter340 == null)
                    {
                        filter340 = new TypographicPortrait();
                    }
                    if (!get)
                    {
                        if (filter340 != null && !filter340.Equals(filter))
                        {
                            filter340.Dispose();
                            filter340 = null;
                        }
                        filter340 = (TypographicPortrait)filter;
                    }
                    return filter340;
                // Vectorize slot for Vectorize. VectorPopArt is built as Vectorize_popArt, the kind
                // Vectorize checks for its pop-art mode.
                case EffectType.Vectorize:
                    if (get && filter343 == null)
                    {
                        // This object is built with the Vectorize kind into filter343.
                        filter343 = new Vectorize(effectType);
                    }
                    if (!get)
                    {
                        if (filter343 != null && !filter343.Equals(filter))
                        {
                            filter343.Dispose();
                            filter343 = null;
                        }
                        filter343 = (Vectorize)filter;
                    }
                    return filter343;
                // VectorPopArt keeps its own slot, filter344. It does not share an object with the
                // Vectorize kind, even though both build the Vectorize class.
                case EffectType.VectorPopArt:
                    if (get && filter344 == null)
                    {
                        filter344 = new Vectorize(EffectType.Vectorize_popArt);
                    }
                    if (!get)
                    {
                        if (filter344 != null && !filter344.Equals(filter))
                        {
                            filter344.Dispose();
                            filter344 = null;
                        }
                        filter344 = (Vectorize)filter;
                    }
                    return filter344;
                // The seven kinds of the clip-art selection dialog share the TomSlaughter class, each built
                // with its own kind.
                case EffectType.TomSlaughtersLetterArt:
                    if (get && filter345 == null)
                    {
                        // This object is built with TomSlaughtersLetterArt into filter345.
                        filter345 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter345 != null && !filter345.Equals(filter))
                        {
                            filter345.Dispose();
                            filter345 = null;
                        }
                        filter345 = (TomSlaughter)filter;
                    }
                    return filter345;
                // JazzLandscape builds a TomSlaughter with its own kind into filter346.
                case EffectType.JazzLandscape:
                    if (get && filter346 == null)
                    {
                        filter346 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter346 != null && !filter346.Equals(filter))
                        {
                            filter346.Dispose();
                            filter346 = null;
                        }
                        filter346 = (TomSlaughter)filter;
                    }
                    return filter346;
                // ManhattanMuralArt builds a TomSlaughter with its own kind into filter347.
                case EffectType.ManhattanMuralArt:
                    if (get && filter347 == null)
                    {
                        filter347 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter347 != null && !filter347.Equals(filter))
                        {
                            filter347.Dispose();
                            filter347 = null;
                        }
                        filter347 = (TomSlaughter)filter;
                    }
                    return filter347;
                // TestPatternArt builds a TomSlaughter with its own kind into filter348.
                case EffectType.TestPatternArt:
                    if (get && filter348 == null)
                    {
                        filter348 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter348 != null && !filter348.Equals(filter))
                        {
                            filter348.Dispose();
                            filter348 = null;
                        }
                        filter348 = (TomSlaughter)filter;
                    }
                    return filter348;
                // TimelessArt builds a TomSlaughter with its own kind into filter349.
                case EffectType.TimelessArt:
                    if (get && filter349 == null)
                    {
                        filter349 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter349 != null && !filter349.Equals(filter))
                        {
                            filter349.Dispose();
                            filter349 = null;
                        }
                        filter349 = (TomSlaughter)filter;
                    }
                    return filter349;
                // Relief3 builds a TomSlaughter with its own kind into filter350. It is separate
                // from the ReliefMap class.
                case EffectType.Relief3:
                    if (get && filter350 == null)
                    {
                        filter350 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter350 != null && !filter350.Equals(filter))
                        {
                            filter350.Dispose();
                            filter350 = null;
                        }
                        filter350 = (TomSlaughter)filter;
                    }
                    return filter350;
                // Relief builds a TomSlaughter with its own kind into filter351.
                case EffectType.Relief:
                    if (get && filter351 == null)
                    {
                        filter351 = new TomSlaughter(effectType);
                    }
                    if (!get)
                    {
                        if (filter351 != null && !filter351.Equals(filter))
                        {
                            filter351.Dispose();
                            filter351 = null;
                        }
                        filter351 = (TomSlaughter)filter;
                    }
                    return filter351;
                // The seven kinds of the Polaroid dialog and Polaroid2 and Polaroid3 share the Polaroid
                // class, each built with its own kind.
                case EffectType.PolaroidMirror90:
                    if (get && filter352 == null)
                    {
                        // This object is built with PolaroidMirror90 into filter352.
                        filter352 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter352 != null && !filter352.Equals(filter))
                        {
                            filter352.Dispose();
                            filter352 = null;
                        }
                        filter352 = (Polaroid)filter;
                    }
                    return filter352;
                // Polaroid90Rotated builds a Polaroid with its own kind into filter353.
                case EffectType.Polaroid90Rotated:
                    if (get && filter353 == null)
                    {
                        filter353 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter353 != null && !filter353.Equals(filter))
                        {
                            filter353.Dispose();
                            filter353 = null;
                        }
                        filter353 = (Polaroid)filter;
                    }
                    return filter353;
                // PolaroidMirror180 builds a Polaroid with its own kind into filter354.
                case EffectType.PolaroidMirror180:
                    if (get && filter354 == null)
                    {
                        filter354 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter354 != null && !filter354.Equals(filter))
                        {
                            filter354.Dispose();
                            filter354 = null;
                        }
                        filter354 = (Polaroid)filter;
                    }
                    return filter354;
                // The Polaroid kind builds a Polaroid with that kind into filter355. It is
                // separate from Polaroid1 in filter99.
                case EffectType.Polaroid:
                    if (get && filter355 == null)
                    {
                        filter355 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter355 != null && !filter355.Equals(filter))
                        {
                            filter355.Dispose();
                            filter355 = null;
                        }
                        filter355 = (Polaroid)filter;
                    }
                    return filter355;
                // PolaroidRotated builds a Polaroid with its own kind into filter356.
                case EffectType.PolaroidRotated:
                    if (get && filter356 == null)
                    {
                        filter356 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter356 != null && !filter356.Equals(filter))
                        {
                            filter356.Dispose();
                            filter356 = null;
                        }
                        filter356 = (Polaroid)filter;
                    }
                    return filter356;
                // PolaroidMirror270 builds a Polaroid with its own kind into filter357.
                case EffectType.PolaroidMirror270:
                    if (get && filter357 == null)
                    {
                        filter357 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter357 != null && !filter357.Equals(filter))
                        {
                            filter357.Dispose();
                            filter357 = null;
                        }
                        filter357 = (Polaroid)filter;
                    }
                    return filter357;
                // Polaroid90 builds a Polaroid with its own kind into filter358.
                case EffectType.Polaroid90:
                    if (get && filter358 == null)
                    {
                        filter358 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter358 != null && !filter358.Equals(filter))
                        {
                            filter358.Dispose();
                            filter358 = null;
                        }
                        filter358 = (Polaroid)filter;
                    }
                    return filter358;
                // Polaroid2 builds a Polaroid with its own kind into filter359.
                case EffectType.Polaroid2:
                    if (get && filter359 == null)
                    {
                        filter359 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter359 != null && !filter359.Equals(filter))
                        {
                            filter359.Dispose();
                            filter359 = null;
                        }
                        filter359 = (Polaroid)filter;
                    }
                    return filter359;
                // Polaroid3 builds a Polaroid with its own kind into filter360, the last case in
                // the switch.
                case EffectType.Polaroid3:
                    if (get && filter360 == null)
                    {
                        filter360 = new Polaroid(effectType);
                    }
                    if (!get)
                    {
                        if (filter360 != null && !filter360.Equals(filter))
                        {
                            filter360.Dispose();
                            filter360 = null;
                        }
                        filter360 = (Polaroid)filter;
                    }
                    return filter360;
            }
            // Reached only for kinds with no case. In set mode the passed filter is neither stored
            // nor disposed, so it stays with the caller.
            return null;
        }
    }
}
