/*
 * Keeps one lazily created filter instance per handled effect-type value and lets callers read or
 * replace it. GetFilter and SetFilter both call the private Filter switch, which works on one
 * dedicated field per handled value. A get creates the instance on first use and then keeps
 * returning that same object. A set disposes the previous instance unless it equals the incoming
 * one, then stores the incoming one. Values with no case fall to default and yield null. Both
 * public methods catch and discard every exception, and no locking guards the fields.
 */
using System;
using RenleZa;

namespace Velnefen {
	/// <summary>
	/// Implements RenleZa.IFilterCollection over a fixed set of typed fields rather than a
	/// dictionary, so each handled value has its own compile-time type and cast. Instances replaced
	/// through SetFilter are disposed here, so callers hand over the new filter and give up the old
	/// one.
	/// </summary>
	public class FilterCollection : RenleZa.IFilterCollection 
	{
		/// <summary>
		/// Each field caches the instance for exactly one effect value and is read or written only
		/// by that value's case in Filter. Null means never requested, cleared by a set with null,
		/// or cleared just before a cast failed. Two values never share an object, even when their
		/// fields have the same type.
		/// </summary>
		private RandomImage filter1;
		/// <summary>
		/// First of three Ruminations slots, with filter106 and filter107; they serve 1, 298 and
		/// 299, and each is built with its own value.
		/// </summary>
		private Ruminations filter2;
		/// <summary>
		/// The field and the cast use the unqualified AddNoise, while case 3 constructs it through
		/// the RenleZa-qualified name.
		/// </summary>
		private AddNoise filter3;
		/// <summary>
		/// First of seven TomSlaughter slots (filter4, 24, 30, 31, 90, 218, 248) for values 5, 57,
		/// 69, 70, 234, 582 and 677. Each one receives its own value at construction.
		/// </summary>
		private TomSlaughter filter4;
		private AdvancedMultiply filter5;
		private AsciiArt filter6;
		private BasicEffect filter7;
		private BendImage filter8;
		private BevelEdges filter9;
		/// <summary>
		/// First of ten Polaroid slots (filter10, 34, 89, 99, 100, 161, 162, 201, 246, 247) for
		/// values 40, 87, 233, 291, 292, 473, 474, 551, 675 and 676.
		/// </summary>
		private Polaroid filter10;
		private BlackMask filter11;
		private BlackPencil filter12;
		private BloodSplatters filter13;
		/// <summary>
		/// First of six ChannelFilter slots (filter14, 44, 85, 120, 173, 264) for values 44, 105,
		/// 228, 357, 493 and 694.
		/// </summary>
		private ChannelFilter filter14;
		private BrightnessContrast filter15;
		private BrokenGlass filter16;
		private BrooklynBridge1 filter17;
		private BrooklynBridge2 filter18;
		private BrooklynBridge3 filter19;
		private Buddha1 filter20;
		private Buddha2 filter21;
		private Bulge filter22;
		/// <summary>
		/// Shares its type with filter50; they are built with 56 and 119 respectively.
		/// </summary>
		private DodgeBurn filter23;
		private TomSlaughter filter24;
		private Canvas filter25;
		private CanvasSize filter26;
		private ChannelFiltering filter27;
		private Checkerboard filter28;
		private ClearImage filter29;
		private TomSlaughter filter30;
		private TomSlaughter filter31;
		/// <summary>
		/// Shares its type with filter62; they serve 74 and 198.
		/// </summary>
		private Clouds filter32;
		private CocaCola2 filter33;
		private Polaroid filter34;
		private ColorAccent filter35;
		private ColoredCircles filter36;
		private ConicalGradient filter37;
		private Contour filter38;
		private Coupe filter39;
		private Cube filter40;
		private CurledPage filter41;
		private Curls filter42;
		private Curves filter43;
		private ChannelFilter filter44;
		private CyanMagentaYellowKey filter45;
		private Despeckle filter46;
		private DiscoBall filter47;
		private DiscoLights filter48;
		/// <summary>
		/// Paired with filter60. This one is constructed with 117 although it serves 114, while
		/// filter60 is constructed with 173, its own value.
		/// </summary>
		private Dithering filter49;
		private DodgeBurn filter50;
		private Dots filter51;
		private DropShadow filter52;
		private EdgePreservingBlur filter53;
		/// <summary>
		/// First of three Elvis slots for 166, 167 and 168.
		/// </summary>
		private Elvis filter54;
		private Elvis filter55;
		private Elvis filter56;
		private Emboss filter57;
		private EndlessSummer filter58;
		/// <summary>
		/// Shares its type with filter253; they serve 171 and 682.
		/// </summary>
		private Engraved filter59;
		private Dithering filter60;
		private FadeToEffect filter61;
		private Clouds filter62;
		/// <summary>
		/// Flags slots for 199 and 200, with filter64.
		/// </summary>
		private Flags filter63;
		private Flags filter64;
		private Fold filter65;
		private FourColorGradient filter66;
		/// <summary>
		/// First of four MCGradient slots; the others, filter123 to filter125, serve 385 to 387,
		/// and this one serves 205.
		/// </summary>
		private MCGradient filter67;
		private FrameBrush filter68;
		/// <summary>
		/// FrameParty slots for 210, 211 and 212, through filter71.
		/// </summary>
		private FrameParty filter69;
		private FrameParty filter70;
		private FrameParty filter71;
		private FrostedGlass filter72;
		private Galatea filter73;
		private GalleryWrap filter74;
		private GammaCorrection filter75;
		private GaussianBlur filter76;
		private GIFQuality filter77;
		private Glass filter78;
		/// <summary>
		/// First of three UnsharpMask slots (filter79, 137, 242) for 222, 404 and 640.
		/// </summary>
		private UnsharpMask filter79;
		private GlowingEdges filter80;
		/// <summary>
		/// Shares its type with filter236; they serve 224 and 630.
		/// </summary>
		private RenleZa.Gradient filter81;
		private Graffiti filter82;
		private GrammyArt filter83;
		private Grayscale filter84;
		private ChannelFilter filter85;
		private GridLines filter86;
		private Guns filter87;
		private Halftone filter88;
		private Polaroid filter89;
		private TomSlaughter filter90;
		/// <summary>
		/// Holga slots for 255 and 256.
		/// </summary>
		private Holga filter91;
		private Holga filter92;
		private HSLCorrection filter93;
		private HSLFiltering filter94;
		private HSLLinear filter95;
		private Hue filter96;
		private ImageOnFire filter97;
		private Impressionism filter98;
		private Polaroid filter99;
		private Polaroid filter100;
		/// <summary>
		/// Shares its type with filter103; they serve 293 and 295, with 294 in between going to
		/// InsideOut.
		/// </summary>
		private InsideCircles filter101;
		private InsideOut filter102;
		private InsideCircles filter103;
		private Invert filter104;
		private InvertLuminance filter105;
		private Ruminations filter106;
		private Ruminations filter107;
		private JPGQuality filter108;
		private Kaleidoscope30 filter109;
		private Kaleidoscope45 filter110;
		private Kaleidoscope60 filter111;
		private KaleidoscopeDouble filter112;
		private KaleidoscopePattern filter113;
		private KaleidoscopeSeamlessTile filter114;
		private KarenKain filter115;
		private Klee filter116;
		private Laplace filter117;
		private Levels filter118;
		private Lichtenstein filter119;
		private ChannelFilter filter120;
		private MapImage filter121;
		private MCEscher filter122;
		private MCGradient filter123;
		private MCGradient filter124;
		private MCGradient filter125;
		private MCShape filter126;
		private Mean filter127;
		/// <summary>
		/// Meander slots for 390 and 391.
		/// </summary>
		private Meander filter128;
		private Meander filter129;
		private Median filter130;
		private MildredScheel filter131;
		private Mondriaan filter132;
		private MosaicTiles filter133;
		private MotionBlur filter134;
		private Multiply filter135;
		private NeonArt filter136;
		private UnsharpMask filter137;
		private NeonGlow2 filter138;
		private NightVision filter139;
		private Offset filter140;
		private OilPainting filter141;
		private OldPhoto filter142;
		private Outline filter143;
		private OutOfBounds filter144;
		private OutsideFrame filter145;
		/// <summary>
		/// First of seven Panels slots, filter146 to filter152, for the consecutive values 434 to
		/// 440.
		/// </summary>
		private Panels filter146;
		private Panels filter147;
		private Panels filter148;
		private Panels filter149;
		private Panels filter150;
		private Panels filter151;
		private Panels filter152;
		private Photobend filter153;
		private Photofold filter154;
		private PhotoMosaicSimple filter155;
		private PictureFrame filter156;
		private Pixelate filter157;
		private Pointillism filter158;
		private PolarCoordinates filter159;
		private PolarInversion filter160;
		private Polaroid filter161;
		private Polaroid filter162;
		/// <summary>
		/// PopArtGirls slots for 478, 479 and 480.
		/// </summary>
		private PopArtGirls filter163;
		private PopArtGirls filter164;
		private PopArtGirls filter165;
		private Posterize filter166;
		private Psychedelic filter167;
		private Puzzle filter168;
		private RadialBlur filter169;
		/// <summary>
		/// Shares its type with filter217; they serve 488 and 581.
		/// </summary>
		private Stripes filter170;
		private RandomKaleidoscope filter171;
		private RandomSizedDots filter172;
		private ChannelFilter filter173;
		private RedEyeRemoval filter174;
		private RedGreenBlue filter175;
		private ReliefMap filter176;
		/// <summary>
		/// RenderWaves slots for the consecutive values 497 to 500.
		/// </summary>
		private RenderWaves filter177;
		private RenderWaves filter178;
		private RenderWaves filter179;
		private RenderWaves filter180;
		private ReplaceColor filter181;
		private Resize filter182;
		private RetroPen filter183;
		/// <summary>
		/// RetroPopCircles slots for 505 and 506.
		/// </summary>
		private RetroPopCircles filter184;
		private RetroPopCircles filter185;
		private RetroPopSquares filter186;
		private Ripple filter187;
		private RotateByAngle filter188;
		/// <summary>
		/// First of six RotateChannels slots: this one for 514, and filter219 to filter223 for 584
		/// to 588.
		/// </summary>
		private RotateChannels filter189;
		/// <summary>
		/// Sachiko slots for 515 and 516.
		/// </summary>
		private Sachiko filter190;
		private Sachiko filter191;
		/// <summary>
		/// Sand slots for 517 and 518.
		/// </summary>
		private Sand filter192;
		private Sand filter193;
		private SeamlessBackground filter194;
		private SeamlessTile filter195;
		private Sepia filter196;
		/// <summary>
		/// Shape slots for 544 and 545.
		/// </summary>
		private Shape filter197;
		private Shape filter198;
		private Sharpen filter199;
		private Shift filter200;
		private Polaroid filter201;
		private Sketch filter202;
		private Skew filter203;
		private SkyWriting filter204;
		private Smooth filter205;
		private Sobel filter206;
		private Solarize filter207;
		private SolidColor filter208;
		/// <summary>
		/// SpeedSkater slots for 561, 562 and 563.
		/// </summary>
		private SpeedSkater filter209;
		private SpeedSkater filter210;
		private SpeedSkater filter211;
		private Sphere filter212;
		private SpinBlur filter213;
		private Squares filter214;
		private StarLens filter215;
		private Stars filter216;
		private Stripes filter217;
		private TomSlaughter filter218;
		private RotateChannels filter219;
		private RotateChannels filter220;
		private RotateChannels filter221;
		private RotateChannels filter222;
		private RotateChannels filter223;
		private Swirl filter224;
		/// <summary>
		/// TechnoDots for 591; filter239 serves 633.
		/// </summary>
		private TechnoDots filter225;
		/// <summary>
		/// TechnoSquares for 592; filter240 serves 634.
		/// </summary>
		private TechnoSquares filter226;
		/// <summary>
		/// Tessellation slots for 594, 595 and 596.
		/// </summary>
		private Tessellation filter227;
		private Tessellation filter228;
		private Tessellation filter229;
		private Texture filter230;
		private TheMatrix filter231;
		private Threshold filter232;
		private ThresholdLines filter233;
		private TileReflection filter234;
		private TimeWarp filter235;
		private RenleZa.Gradient filter236;
		private TridemK filter237;
		private Twist filter238;
		private TechnoDots filter239;
		private TechnoSquares filter240;
		private TypoEffect filter241;
		private UnsharpMask filter242;
		private UrbanInk filter243;
		private Correlation filter244;
		private Vignette filter245;
		private Polaroid filter246;
		private Polaroid filter247;
		private TomSlaughter filter248;
		private WaterDrop filter249;
		private WaterDrops filter250;
		private Watermark filter251;
		private WaterReflection filter252;
		private Engraved filter253;
		private Waves filter254;
		private WetFloorReflection filter255;
		private Whisky1 filter256;
		private Whisky2 filter257;
		private Whisky3 filter258;
		private Whisky4 filter259;
		private Whisky5 filter260;
		private Whisky6 filter261;
		private WillyBrandt filter262;
		private Wind filter263;
		private ChannelFilter filter264;
		private YesWeCan filter265;
		private ZoomBlur filter266;
		private Honeycomb filter267;
		private Rays filter268;
		private RetroSquares filter269;
		private Fifties filter270;
		private Movie filter271;
		private Rain filter272;
		private Rainbow filter273;
		private Snow filter274;
		private CornerPin filter275;
		/// <summary>
		/// Slot for 709, the highest handled value; anything above it falls to default.
		/// </summary>
		private MeshWarp filter276;

		/// <summary>
		/// Returns the cached instance for effectType and creates it on first request. For example,
		/// two calls with (EffectType)33 build one AsciiArt and return that same object both times.
		/// Unhandled values such as 2 reach the default case and return null.
		/// </summary>
		public IFilter GetFilter(RenleZa.EffectType effectType) {
			try {
				// Passing null as the filter is harmless here, because the get flag keeps Filter
				// away from the cast.
				return Filter(effectType,null,true);
			}
			catch {
			}

			// Reached only when Filter threw, for example from a constructor. The field then stays
			// null, so the next call tries to construct again.
			return null;
		}
		
		/// <summary>
		/// Stores filter as the instance for effectType and disposes the instance it replaces. The
		/// result of Filter is dropped and exceptions are discarded, so the caller gets no signal
		/// of success. For a value with no case, the call changes nothing and the passed filter is
		/// neither stored nor disposed.
		/// </summary>
		public void SetFilter(RenleZa.EffectType effectType,IFilter filter) {
			try {
			
				// If filter's type does not match the slot, the cast inside Filter throws. By then
				// a differing old instance has already been disposed and cleared, so the slot ends
				// up null and the next GetFilter builds a new one. Passing null empties the slot
				// the same way but without throwing.
				Filter(effectType,filter,false);
			}
			catch {
			}			
		}

		/// <summary>
		/// Does the work for both public methods. When get is true, filter is ignored and the slot
		/// is filled lazily; when it is false, filter replaces the slot. Every case has the same
		/// shape and differs only in its field, its type and its constructor argument. The value
		/// returned is the field after the step.
		/// </summary>
		private IFilter Filter(RenleZa.EffectType effectType,IFilter filter,bool get) {
		
		
			// Cases are matched on the enum's underlying integer. They are sparse (0, 1, 3, 5, 7,
			// 33 and so on), so every gap goes to default.
			switch(effectType) {

				// Trace for the pattern every case follows. A get on an empty slot builds
				// RandomImage with 0 and returns it, and a later get skips creation. A set with
				// another RandomImage disposes the cached one and stores the new one. A set with
				// the cached object itself disposes nothing.
				case (EffectType)(0): {
					// Creation happens only on get, so a set never instantiates a default filter,
					// even into an empty slot.
					if(get && filter1 == null)
						filter1 = new RandomImage(effectType);
					
					// On the set path, the incoming filter takes the slot whatever was there
					// before.
					if(!get) {
						// Equals is the stored object's own method; with default reference
						// equality it matches only the identical object. When it matches, the old
						// instance is kept, because it is about to be stored again and disposing
						// it would leave a disposed object in the slot.
						if(filter1 != null && !filter1.Equals(filter)) {
							filter1.Dispose();
							// The field is cleared before the cast, so if the cast throws, the
							// slot holds null rather than a disposed object.
							filter1 = null;
						}
						
						// Null passes the explicit cast and empties the slot. An object of another
						// type throws InvalidCastException, which the public callers discard.
						filter1 = (RandomImage)filter;
					}
					
					// On get this is the cached or new instance; on set it is the filter just
					// stored, which SetFilter ignores.
					return filter1; 
				}
				// Ruminations built with 1; the slots for 298 and 299 hold separate Ruminations
				// objects.
				case (EffectType)(1): {
					if(get && filter2 == null)
						filter2 = new Ruminations(effectType);
					
					if(!get) {
						if(filter2 != null && !filter2.Equals(filter)) {
							filter2.Dispose();
							filter2 = null;
						}
						
						filter2 = (Ruminations)filter;
					}
					
					return filter2; 
				}
				// Value 2 has no case and returns null. Here AddNoise is created with no effect
				// value.
				case (EffectType)(3): {
					if(get && filter3 == null)
						filter3 = new RenleZa.AddNoise();
					
					if(!get) {
						if(filter3 != null && !filter3.Equals(filter)) {
							filter3.Dispose();
							filter3 = null;
						}
						
						filter3 = (AddNoise)filter;
					}
					
					return filter3; 
				}
				// First TomSlaughter slot, built with 5; 4 and 6 fall to default.
				case (EffectType)(5): {
					if(get && filter4 == null)
						filter4 = new TomSlaughter(effectType);
					
					if(!get) {
						if(filter4 != null && !filter4.Equals(filter)) {
							filter4.Dispose();
							filter4 = null;
						}
						
						filter4 = (TomSlaughter)filter;
					}
					
					return filter4; 
				}
				// AdvancedMultiply is created without the effect value; 6 is unhandled.
				case (EffectType)(7): {
					if(get && filter5 == null)
						filter5 = new AdvancedMultiply();
					
					if(!get) {
						if(filter5 != null && !filter5.Equals(filter)) {
							filter5.Dispose();
							filter5 = null;
						}
						
						filter5 = (AdvancedMultiply)filter;
					}
					
					return filter5; 
				}
				// Values 8 through 32 have no case. AsciiArt is built without arguments.
				case (EffectType)(33): {
					if(get && filter6 == null)
						filter6 = new AsciiArt();
					
					if(!get) {
						if(filter6 != null && !filter6.Equals(filter)) {
							filter6.Dispose();
							filter6 = null;
						}
						
						filter6 = (AsciiArt)filter;
					}
					
					return filter6; 
				}
				// Value 34 is unhandled. BasicEffect gets no constructor argument.
				case (EffectType)(35): {
					if(get && filter7 == null)
						filter7 = new BasicEffect();
					
					if(!get) {
						if(filter7 != null && !filter7.Equals(filter)) {
							filter7.Dispose();
							filter7 = null;
						}
						
						filter7 = (BasicEffect)filter;
					}
					
					return filter7; 
				}
				// Values 36 and 37 fall to default. From here, 38 to 44 each have a case.
				case (EffectType)(38): {
					if(get && filter8 == null)
						filter8 = new BendImage();
					
					if(!get) {
						if(filter8 != null && !filter8.Equals(filter)) {
							filter8.Dispose();
							filter8 = null;
						}
						
						filter8 = (BendImage)filter;
					}
					
					return filter8; 
				}
				// BevelEdges slot; Dispose reaches it only when a set supplies a different object.
				case (EffectType)(39): {
					if(get && filter9 == null)
						filter9 = new BevelEdges();
					
					if(!get) {
						if(filter9 != null && !filter9.Equals(filter)) {
							filter9.Dispose();
							filter9 = null;
						}
						
						filter9 = (BevelEdges)filter;
					}
					
					return filter9; 
				}
				// First Polaroid slot, constructed with 40 so it stays separate from the nine
				// later Polaroid slots.
				case (EffectType)(40): {
					if(get && filter10 == null)
						filter10 = new Polaroid(effectType);
					
					if(!get) {
						if(filter10 != null && !filter10.Equals(filter)) {
							filter10.Dispose();
							filter10 = null;
						}
						
						filter10 = (Polaroid)filter;
					}
					
					return filter10; 
				}
				// BlackMask, created without arguments on first get.
				case (EffectType)(41): {
					if(get && filter11 == null)
						filter11 = new BlackMask();
					
					if(!get) {
						if(filter11 != null && !filter11.Equals(filter)) {
							filter11.Dispose();
							filter11 = null;
						}
						
						filter11 = (BlackMask)filter;
					}
					
					return filter11; 
				}
				// BlackPencil slot; a set with null disposes it and leaves the slot empty until
				// the next get.
				case (EffectType)(42): {
					if(get && filter12 == null)
						filter12 = new BlackPencil();
					
					if(!get) {
						if(filter12 != null && !filter12.Equals(filter)) {
							filter12.Dispose();
							filter12 = null;
						}
						
						filter12 = (BlackPencil)filter;
					}
					
					return filter12; 
				}
				// BloodSplatters slot.
				case (EffectType)(43): {
					if(get && filter13 == null)
						filter13 = new BloodSplatters();
					
					if(!get) {
						if(filter13 != null && !filter13.Equals(filter)) {
							filter13.Dispose();
							filter13 = null;
						}
						
						filter13 = (BloodSplatters)filter;
					}
					
					return filter13; 
				}
				// First ChannelFilter slot, built with 44; values 45 and 46 after it are
				// unhandled.
				case (EffectType)(44): {
					if(get && filter14 == null)
						filter14 = new ChannelFilter(effectType);
					
					if(!get) {
						if(filter14 != null && !filter14.Equals(filter)) {
							filter14.Dispose();
							filter14 = null;
						}
						
						filter14 = (ChannelFilter)filter;
					}
					
					return filter14; 
				}
				// BrightnessContrast; 45 and 46 return null.
				case (EffectType)(47): {
					if(get && filter15 == null)
						filter15 = new BrightnessContrast();
					
					if(!get) {
						if(filter15 != null && !filter15.Equals(filter)) {
							filter15.Dispose();
							filter15 = null;
						}
						
						filter15 = (BrightnessContrast)filter;
					}
					
					return filter15; 
				}
				// BrokenGlass, created without arguments.
				case (EffectType)(48): {
					if(get && filter16 == null)
						filter16 = new BrokenGlass();
					
					if(!get) {
						if(filter16 != null && !filter16.Equals(filter)) {
							filter16.Dispose();
							filter16 = null;
						}
						
						filter16 = (BrokenGlass)filter;
					}
					
					return filter16; 
				}
				// BrooklynBridge1, 2 and 3 are three distinct types, so each has its own field and
				// cast.
				case (EffectType)(49): {
					if(get && filter17 == null)
						filter17 = new BrooklynBridge1();
					
					if(!get) {
						if(filter17 != null && !filter17.Equals(filter)) {
							filter17.Dispose();
							filter17 = null;
						}
						
						filter17 = (BrooklynBridge1)filter;
					}
					
					return filter17; 
				}
				// BrooklynBridge2 slot for 50.
				case (EffectType)(50): {
					if(get && filter18 == null)
						filter18 = new BrooklynBridge2();
					
					if(!get) {
						if(filter18 != null && !filter18.Equals(filter)) {
							filter18.Dispose();
							filter18 = null;
						}
						
						filter18 = (BrooklynBridge2)filter;
					}
					
					return filter18; 
				}
				// BrooklynBridge3 slot for 51; 52 after it is unhandled.
				case (EffectType)(51): {
					if(get && filter19 == null)
						filter19 = new BrooklynBridge3();
					
					if(!get) {
						if(filter19 != null && !filter19.Equals(filter)) {
							filter19.Dispose();
							filter19 = null;
						}
						
						filter19 = (BrooklynBridge3)filter;
					}
					
					return filter19; 
				}
				// Buddha1 slot; value 52 has no case.
				case (EffectType)(53): {
					if(get && filter20 == null)
						filter20 = new Buddha1();
					
					if(!get) {
						if(filter20 != null && !filter20.Equals(filter)) {
							filter20.Dispose();
							filter20 = null;
						}
						
						filter20 = (Buddha1)filter;
					}
					
					return filter20; 
				}
				// Buddha2 slot, a separate type from Buddha1.
				case (EffectType)(54): {
					if(get && filter21 == null)
						filter21 = new Buddha2();
					
					if(!get) {
						if(filter21 != null && !filter21.Equals(filter)) {
							filter21.Dispose();
							filter21 = null;
						}
						
						filter21 = (Buddha2)filter;
					}
					
					return filter21; 
				}
				// Bulge, created without arguments.
				case (EffectType)(55): {
					if(get && filter22 == null)
						filter22 = new Bulge();
					
					if(!get) {
						if(filter22 != null && !filter22.Equals(filter)) {
							filter22.Dispose();
							filter22 = null;
						}
						
						filter22 = (Bulge)filter;
					}
					
					return filter22; 
				}
				// DodgeBurn built with 56; the slot for 119 holds a second, independent DodgeBurn.
				case (EffectType)(56): {
					if(get && filter23 == null)
						filter23 = new DodgeBurn(effectType);
					
					if(!get) {
						if(filter23 != null && !filter23.Equals(filter)) {
							filter23.Dispose();
							filter23 = null;
						}
						
						filter23 = (DodgeBurn)filter;
					}
					
					return filter23; 
				}
				// Second TomSlaughter slot, built with 57; 58 is unhandled.
				case (EffectType)(57): {
					if(get && filter24 == null)
						filter24 = new TomSlaughter(effectType);
					
					if(!get) {
						if(filter24 != null && !filter24.Equals(filter)) {
							filter24.Dispose();
							filter24 = null;
						}
						
						filter24 = (TomSlaughter)filter;
					}
					
					return filter24; 
				}
				// Canvas slot; value 58 falls to default.
				case (EffectType)(59): {
					if(get && filter25 == null)
						filter25 = new Canvas();
					
					if(!get) {
						if(filter25 != null && !filter25.Equals(filter)) {
							filter25.Dispose();
							filter25 = null;
						}
						
						filter25 = (Canvas)filter;
					}
					
					return filter25; 
				}
				// CanvasSize slot, a separate type from Canvas.
				case (EffectType)(60): {
					if(get && filter26 == null)
						filter26 = new CanvasSize();
					
					if(!get) {
						if(filter26 != null && !filter26.Equals(filter)) {
							filter26.Dispose();
							filter26 = null;
						}
						
						filter26 = (CanvasSize)filter;
					}
					
					return filter26; 
				}
				// The cast here requires ChannelFiltering, so the ChannelFilter slots stay
				// separate.
				case (EffectType)(61): {
					if(get && filter27 == null)
						filter27 = new ChannelFiltering();
					
					if(!get) {
						if(filter27 != null && !filter27.Equals(filter)) {
							filter27.Dispose();
							filter27 = null;
						}
						
						filter27 = (ChannelFiltering)filter;
					}
					
					return filter27; 
				}
				// Value 62 is unhandled. Checkerboard is built without arguments.
				case (EffectType)(63): {
					if(get && filter28 == null)
						filter28 = new Checkerboard();
					
					if(!get) {
						if(filter28 != null && !filter28.Equals(filter)) {
							filter28.Dispose();
							filter28 = null;
						}
						
						filter28 = (Checkerboard)filter;
					}
					
					return filter28; 
				}
				// Values 64 and 65 fall to default. ClearImage slot.
				case (EffectType)(66): {
					if(get && filter29 == null)
						filter29 = new ClearImage();
					
					if(!get) {
						if(filter29 != null && !filter29.Equals(filter)) {
							filter29.Dispose();
							filter29 = null;
						}
						
						filter29 = (ClearImage)filter;
					}
					
					return filter29; 
				}
				// Third TomSlaughter slot, built with 69; 67 and 68 are unhandled.
				case (EffectType)(69): {
					if(get && filter30 == null)
						filter30 = new TomSlaughter(effectType);
					
					if(!get) {
						if(filter30 != null && !filter30.Equals(filter)) {
							filter30.Dispose();
							filter30 = null;
						}
						
						filter30 = (TomSlaughter)filter;
					}
					
					return filter30; 
				}
				// Fourth TomSlaughter slot, built with 70, independent of the slot for 69.
				case (EffectType)(70): {
					if(get && filter31 == null)
						filter31 = new TomSlaughter(effectType);
					
					if(!get) {
						if(filter31 != null && !filter31.Equals(filter)) {
							filter31.Dispose();
							filter31 = null;
						}
						
						filter31 = (TomSlaughter)filter;
					}
					
					return filter31; 
				}
				// Values 71 to 73 are unhandled. Clouds is built with 74; the slot for 198 holds
				// another Clouds.
				case (EffectType)(74): {
					if(get && filter32 == null)
						filter32 = new Clouds(effectType);
					
					if(!get) {
						if(filter32 != null && !filter32.Equals(filter)) {
							filter32.Dispose();
							filter32 = null;
						}
						
						filter32 = (Clouds)filter;
					}
					
					return filter32; 
				}
				// Values 75 to 85 have no case. CocaCola2 slot.
				case (EffectType)(86): {
					if(get && filter33 == null)
						filter33 = new CocaCola2();
					
					if(!get) {
						if(filter33 != null && !filter33.Equals(filter)) {
							filter33.Dispose();
							filter33 = null;
						}
						
						filter33 = (CocaCola2)filter;
					}
					
					return filter33; 
				}
				// Second Polaroid slot, built with 87.
				case (EffectType)(87): {
					if(get && filter34 == null)
						filter34 = new Polaroid(effectType);
					
					if(!get) {
						if(filter34 != null && !filter34.Equals(filter)) {
							filter34.Dispose();
							filter34 = null;
						}
						
						filter34 = (Polaroid)filter;
					}
					
					return filter34; 
				}
				// ColorAccent slot; 89 and 90 after it are unhandled.
				case (EffectType)(88): {
					if(get && filter35 == null)
						filter35 = new ColorAccent();
					
					if(!get) {
						if(filter35 != null && !filter35.Equals(filter)) {
							filter35.Dispose();
							filter35 = null;
						}
						
						filter35 = (ColorAccent)filter;
					}
					
					return filter35; 
				}
				// ColoredCircles, with 89 and 90 falling to default.
				case (EffectType)(91): {
					if(get && filter36 == null)
						filter36 = new ColoredCircles();
					
					if(!get) {
						if(filter36 != null && !filter36.Equals(filter)) {
							filter36.Dispose();
							filter36 = null;
						}
						
						filter36 = (ColoredCircles)filter;
					}
					
					return filter36; 
				}
				// Values 92 and 93 are unhandled. ConicalGradient slot.
				case (EffectType)(94): {
					if(get && filter37 == null)
						filter37 = new ConicalGradient();
					
					if(!get) {
						if(filter37 != null && !filter37.Equals(filter)) {
							filter37.Dispose();
							filter37 = null;
						}
						
						filter37 = (ConicalGradient)filter;
					}
					
					return filter37; 
				}
				// Contour slot; 96 is unhandled.
				case (EffectType)(95): {
					if(get && filter38 == null)
						filter38 = new Contour();
					
					if(!get) {
						if(filter38 != null && !filter38.Equals(filter)) {
							filter38.Dispose();
							filter38 = null;
						}
						
						filter38 = (Contour)filter;
					}
					
					return filter38; 
				}
				// Coupe, created without arguments.
				case (EffectType)(97): {
					if(get && filter39 == null)
						filter39 = new Coupe();
					
					if(!get) {
						if(filter39 != null && !filter39.Equals(filter)) {
							filter39.Dispose();
							filter39 = null;
						}
						
						filter39 = (Coupe)filter;
					}
					
					return filter39; 
				}
				// Values 98 and 99 fall to default. Cube slot.
				case (EffectType)(100): {
					if(get && filter40 == null)
						filter40 = new Cube();
					
					if(!get) {
						if(filter40 != null && !filter40.Equals(filter)) {
							filter40.Dispose();
							filter40 = null;
						}
						
						filter40 = (Cube)filter;
					}
					
					return filter40; 
				}
				// Value 101 is unhandled. CurledPage slot.
				case (EffectType)(102): {
					if(get && filter41 == null)
						filter41 = new CurledPage();
					
					if(!get) {
						if(filter41 != null && !filter41.Equals(filter)) {
							filter41.Dispose();
							filter41 = null;
						}
						
						filter41 = (CurledPage)filter;
					}
					
					return filter41; 
				}
				// Curls slot, consecutive with 102 and 104.
				case (EffectType)(103): {
					if(get && filter42 == null)
						filter42 = new Curls();
					
					if(!get) {
						if(filter42 != null && !filter42.Equals(filter)) {
							filter42.Dispose();
							filter42 = null;
						}
						
						filter42 = (Curls)filter;
					}
					
					return filter42; 
				}
				// Curves slot; a set with a different Curves disposes the cached one.
				case (EffectType)(104): {
					if(get && filter43 == null)
						filter43 = new Curves();
					
					if(!get) {
						if(filter43 != null && !filter43.Equals(filter)) {
							filter43.Dispose();
							filter43 = null;
						}
						
						filter43 = (Curves)filter;
					}
					
					return filter43; 
				}
				// Second ChannelFilter slot, built with 105.
				case (EffectType)(105): {
					if(get && filter44 == null)
						filter44 = new ChannelFilter(effectType);
					
					if(!get) {
						if(filter44 != null && !filter44.Equals(filter)) {
							filter44.Dispose();
							filter44 = null;
						}
						
						filter44 = (ChannelFilter)filter;
					}
					
					return filter44; 
				}
				// CyanMagentaYellowKey; 107 to 109 after it are unhandled.
				case (EffectType)(106): {
					if(get && filter45 == null)
						filter45 = new CyanMagentaYellowKey();
					
					if(!get) {
						if(filter45 != null && !filter45.Equals(filter)) {
							filter45.Dispose();
							filter45 = null;
						}
						
						filter45 = (CyanMagentaYellowKey)filter;
					}
					
					return filter45; 
				}
				// Values 107 to 109 have no case. Despeckle slot.
				case (EffectType)(110): {
					if(get && filter46 == null)
						filter46 = new Despeckle();
					
					if(!get) {
						if(filter46 != null && !filter46.Equals(filter)) {
							filter46.Dispose();
							filter46 = null;
						}
						
						filter46 = (Despeckle)filter;
					}
					
					return filter46; 
				}
				// Value 111 is unhandled. DiscoBall slot.
				case (EffectType)(112): {
					if(get && filter47 == null)
						filter47 = new DiscoBall();
					
					if(!get) {
						if(filter47 != null && !filter47.Equals(filter)) {
							filter47.Dispose();
							filter47 = null;
						}
						
						filter47 = (DiscoBall)filter;
					}
					
					return filter47; 
				}
				// DiscoLights slot.
				case (EffectType)(113): {
					if(get && filter48 == null)
						filter48 = new DiscoLights();
					
					if(!get) {
						if(filter48 != null && !filter48.Equals(filter)) {
							filter48.Dispose();
							filter48 = null;
						}
						
						filter48 = (DiscoLights)filter;
					}
					
					return filter48; 
				}
				// The constructor gets 117, not this case's own value 114. Value 117 has no case
				// of its own, so GetFilter with 117 returns null.
				case (EffectType)(114): {
					if(get && filter49 == null)
						filter49 = new Dithering((EffectType)(117));
					
					if(!get) {
						if(filter49 != null && !filter49.Equals(filter)) {
							filter49.Dispose();
							filter49 = null;
						}
						
						filter49 = (Dithering)filter;
					}
					
					return filter49; 
				}
				// Values 115 to 118 are unhandled. Second DodgeBurn, built with 119.
				case (EffectType)(119): {
					if(get && filter50 == null)
						filter50 = new DodgeBurn(effectType);
					
					if(!get) {
						if(filter50 != null && !filter50.Equals(filter)) {
							filter50.Dispose();
							filter50 = null;
						}
						
						filter50 = (DodgeBurn)filter;
					}
					
					return filter50; 
				}
				// Value 120 is unhandled. Dots slot.
				case (EffectType)(121): {
					if(get && filter51 == null)
						filter51 = new Dots();
					
					if(!get) {
						if(filter51 != null && !filter51.Equals(filter)) {
							filter51.Dispose();
							filter51 = null;
						}
						
						filter51 = (Dots)filter;
					}
					
					return filter51; 
				}
				// DropShadow slot; 123 and 124 after it fall to default.
				case (EffectType)(122): {
					if(get && filter52 == null)
						filter52 = new DropShadow();
					
					if(!get) {
						if(filter52 != null && !filter52.Equals(filter)) {
							filter52.Dispose();
							filter52 = null;
						}
						
						filter52 = (DropShadow)filter;
					}
					
					return filter52; 
				}
				// EdgePreservingBlur for 125. Then a run of forty values, 126 to 165, has no case.
				case (EffectType)(125): {
					if(get && filter53 == null)
						filter53 = new EdgePreservingBlur();
					
					if(!get) {
						if(filter53 != null && !filter53.Equals(filter)) {
							filter53.Dispose();
							filter53 = null;
						}
						
						filter53 = (EdgePreservingBlur)filter;
					}
					
					return filter53; 
				}
				// First Elvis slot, built with 166; 167 and 168 each get their own Elvis.
				case (EffectType)(166): {
					if(get && filter54 == null)
						filter54 = new Elvis(effectType);
					
					if(!get) {
						if(filter54 != null && !filter54.Equals(filter)) {
							filter54.Dispose();
							filter54 = null;
						}
						
						filter54 = (Elvis)filter;
					}
					
					return filter54; 
				}
				// Second Elvis slot, built with 167.
				case (EffectType)(167): {
					if(get && filter55 == null)
						filter55 = new Elvis(effectType);
					
					if(!get) {
						if(filter55 != null && !filter55.Equals(filter)) {
							filter55.Dispose();
							filter55 = null;
						}
						
						filter55 = (Elvis)filter;
					}
					
					return filter55; 
				}
				// Third Elvis slot, built with 168.
				case (EffectType)(168): {
					if(get && filter56 == null)
						filter56 = new Elvis(effectType);
					
					if(!get) {
						if(filter56 != null && !filter56.Equals(filter)) {
							filter56.Dispose();
							filter56 = null;
						}
						
						filter56 = (Elvis)filter;
					}
					
					return filter56; 
				}
				// Emboss slot.
				case (EffectType)(169): {
					if(get && filter57 == null)
						filter57 = new Emboss();
					
					if(!get) {
						if(filter57 != null && !filter57.Equals(filter)) {
							filter57.Dispose();
							filter57 = null;
						}
						
						filter57 = (Emboss)filter;
					}
					
					return filter57; 
				}
				// EndlessSummer, created without arguments.
				case (EffectType)(170): {
					if(get && filter58 == null)
						filter58 = new EndlessSummer();
					
					if(!get) {
						if(filter58 != null && !filter58.Equals(filter)) {
							filter58.Dispose();
							filter58 = null;
						}
						
						filter58 = (EndlessSummer)filter;
					}
					
					return filter58; 
				}
				// Engraved built with 171; the slot for 682 holds the other Engraved.
				case (EffectType)(171): {
					if(get && filter59 == null)
						filter59 = new Engraved(effectType);
					
					if(!get) {
						if(filter59 != null && !filter59.Equals(filter)) {
							filter59.Dispose();
							filter59 = null;
						}
						
						filter59 = (Engraved)filter;
					}
					
					return filter59; 
				}
				// Value 172 is unhandled. This Dithering is built with its own value, 173, unlike
				// the one for 114.
				case (EffectType)(173): {
					if(get && filter60 == null)
						filter60 = new Dithering(effectType);
					
					if(!get) {
						if(filter60 != null && !filter60.Equals(filter)) {
							filter60.Dispose();
							filter60 = null;
						}
						
						filter60 = (Dithering)filter;
					}
					
					return filter60; 
				}
				// FadeToEffect for 174. Values 175 to 197 follow with no case.
				case (EffectType)(174): {
					if(get && filter61 == null)
						filter61 = new FadeToEffect();
					
					if(!get) {
						if(filter61 != null && !filter61.Equals(filter)) {
							filter61.Dispose();
							filter61 = null;
						}
						
						filter61 = (FadeToEffect)filter;
					}
					
					return filter61; 
				}
				// Second Clouds slot, built with 198.
				case (EffectType)(198): {
					if(get && filter62 == null)
						filter62 = new Clouds(effectType);
					
					if(!get) {
						if(filter62 != null && !filter62.Equals(filter)) {
							filter62.Dispose();
							filter62 = null;
						}
						
						filter62 = (Clouds)filter;
					}
					
					return filter62; 
				}
				// Flags built with 199.
				case (EffectType)(199): {
					if(get && filter63 == null)
						filter63 = new Flags(effectType);
					
					if(!get) {
						if(filter63 != null && !filter63.Equals(filter)) {
							filter63.Dispose();
							filter63 = null;
						}
						
						filter63 = (Flags)filter;
					}
					
					return filter63; 
				}
				// Flags built with 200, separate from the 199 slot; 201 and 202 are unhandled.
				case (EffectType)(200): {
					if(get && filter64 == null)
						filter64 = new Flags(effectType);
					
					if(!get) {
						if(filter64 != null && !filter64.Equals(filter)) {
							filter64.Dispose();
							filter64 = null;
						}
						
						filter64 = (Flags)filter;
					}
					
					return filter64; 
				}
				// Fold slot; 201 and 202 fall to default.
				case (EffectType)(203): {
					if(get && filter65 == null)
						filter65 = new Fold();
					
					if(!get) {
						if(filter65 != null && !filter65.Equals(filter)) {
							filter65.Dispose();
							filter65 = null;
						}
						
						filter65 = (Fold)filter;
					}
					
					return filter65; 
				}
				// FourColorGradient is the only slot of its type but still receives its value.
				case (EffectType)(204): {
					if(get && filter66 == null)
						filter66 = new FourColorGradient(effectType);
					
					if(!get) {
						if(filter66 != null && !filter66.Equals(filter)) {
							filter66.Dispose();
							filter66 = null;
						}
						
						filter66 = (FourColorGradient)filter;
					}
					
					return filter66; 
				}
				// First MCGradient, built with 205; 385 to 387 hold the others.
				case (EffectType)(205): {
					if(get && filter67 == null)
						filter67 = new MCGradient(effectType);
					
					if(!get) {
						if(filter67 != null && !filter67.Equals(filter)) {
							filter67.Dispose();
							filter67 = null;
						}
						
						filter67 = (MCGradient)filter;
					}
					
					return filter67; 
				}
				// FrameBrush for 206; 207 to 209 are unhandled.
				case (EffectType)(206): {
					if(get && filter68 == null)
						filter68 = new FrameBrush();
					
					if(!get) {
						if(filter68 != null && !filter68.Equals(filter)) {
							filter68.Dispose();
							filter68 = null;
						}
						
						filter68 = (FrameBrush)filter;
					}
					
					return filter68; 
				}
				// First FrameParty slot, built with 210.
				case (EffectType)(210): {
					if(get && filter69 == null)
						filter69 = new FrameParty(effectType);
					
					if(!get) {
						if(filter69 != null && !filter69.Equals(filter)) {
							filter69.Dispose();
							filter69 = null;
						}
						
						filter69 = (FrameParty)filter;
					}
					
					return filter69; 
				}
				// Second FrameParty, built with 211.
				case (EffectType)(211): {
					if(get && filter70 == null)
						filter70 = new FrameParty(effectType);
					
					if(!get) {
						if(filter70 != null && !filter70.Equals(filter)) {
							filter70.Dispose();
							filter70 = null;
						}
						
						filter70 = (FrameParty)filter;
					}
					
					return filter70; 
				}
				// Third FrameParty, built with 212.
				case (EffectType)(212): {
					if(get && filter71 == null)
						filter71 = new FrameParty(effectType);
					
					if(!get) {
						if(filter71 != null && !filter71.Equals(filter)) {
							filter71.Dispose();
							filter71 = null;
						}
						
						filter71 = (FrameParty)filter;
					}
					
					return filter71; 
				}
				// FrostedGlass slot.
				case (EffectType)(213): {
					if(get && filter72 == null)
						filter72 = new FrostedGlass();
					
					if(!get) {
						if(filter72 != null && !filter72.Equals(filter)) {
							filter72.Dispose();
							filter72 = null;
						}
						
						filter72 = (FrostedGlass)filter;
					}
					
					return filter72; 
				}
				// Galatea slot; 215 after it is unhandled.
				case (EffectType)(214): {
					if(get && filter73 == null)
						filter73 = new Galatea();
					
					if(!get) {
						if(filter73 != null && !filter73.Equals(filter)) {
							filter73.Dispose();
							filter73 = null;
						}
						
						filter73 = (Galatea)filter;
					}
					
					return filter73; 
				}
				// GalleryWrap, with 215 falling to default.
				case (EffectType)(216): {
					if(get && filter74 == null)
						filter74 = new GalleryWrap();
					
					if(!get) {
						if(filter74 != null && !filter74.Equals(filter)) {
							filter74.Dispose();
							filter74 = null;
						}
						
						filter74 = (GalleryWrap)filter;
					}
					
					return filter74; 
				}
				// GammaCorrection slot.
				case (EffectType)(217): {
					if(get && filter75 == null)
						filter75 = new GammaCorrection();
					
					if(!get) {
						if(filter75 != null && !filter75.Equals(filter)) {
							filter75.Dispose();
							filter75 = null;
						}
						
						filter75 = (GammaCorrection)filter;
					}
					
					return filter75; 
				}
				// GaussianBlur; 219 after it is unhandled.
				case (EffectType)(218): {
					if(get && filter76 == null)
						filter76 = new GaussianBlur();
					
					if(!get) {
						if(filter76 != null && !filter76.Equals(filter)) {
							filter76.Dispose();
							filter76 = null;
						}
						
						filter76 = (GaussianBlur)filter;
					}
					
					return filter76; 
				}
				// GIFQuality slot; value 219 has no case.
				case (EffectType)(220): {
					if(get && filter77 == null)
						filter77 = new GIFQuality();
					
					if(!get) {
						if(filter77 != null && !filter77.Equals(filter)) {
							filter77.Dispose();
							filter77 = null;
						}
						
						filter77 = (GIFQuality)filter;
					}
					
					return filter77; 
				}
				// Glass slot.
				case (EffectType)(221): {
					if(get && filter78 == null)
						filter78 = new Glass();
					
					if(!get) {
						if(filter78 != null && !filter78.Equals(filter)) {
							filter78.Dispose();
							filter78 = null;
						}
						
						filter78 = (Glass)filter;
					}
					
					return filter78; 
				}
				// First UnsharpMask, built with 222; the slots for 404 and 640 are separate.
				case (EffectType)(222): {
					if(get && filter79 == null)
						filter79 = new UnsharpMask(effectType);
					
					if(!get) {
						if(filter79 != null && !filter79.Equals(filter)) {
							filter79.Dispose();
							filter79 = null;
						}
						
						filter79 = (UnsharpMask)filter;
					}
					
					return filter79; 
				}
				// GlowingEdges slot.
				case (EffectType)(223): {
					if(get && filter80 == null)
						filter80 = new GlowingEdges();
					
					if(!get) {
						if(filter80 != null && !filter80.Equals(filter)) {
							filter80.Dispose();
							filter80 = null;
						}
						
						filter80 = (GlowingEdges)filter;
					}
					
					return filter80; 
				}
				// RenleZa.Gradient built with 224; the slot for 630 holds a second one.
				case (EffectType)(224): {
					if(get && filter81 == null)
						filter81 = new RenleZa.Gradient(effectType);
					
					if(!get) {
						if(filter81 != null && !filter81.Equals(filter)) {
							filter81.Dispose();
							filter81 = null;
						}
						
						filter81 = (RenleZa.Gradient)filter;
					}
					
					return filter81; 
				}
				// Graffiti slot.
				case (EffectType)(225): {
					if(get && filter82 == null)
						filter82 = new Graffiti();
					
					if(!get) {
						if(filter82 != null && !filter82.Equals(filter)) {
							filter82.Dispose();
							filter82 = null;
						}
						
						filter82 = (Graffiti)filter;
					}
					
					return filter82; 
				}
				// GrammyArt slot.
				case (EffectType)(226): {
					if(get && filter83 == null)
						filter83 = new GrammyArt();
					
					if(!get) {
						if(filter83 != null && !filter83.Equals(filter)) {
							filter83.Dispose();
							filter83 = null;
						}
						
						filter83 = (GrammyArt)filter;
					}
					
					return filter83; 
				}
				// Grayscale, created without arguments.
				case (EffectType)(227): {
					if(get && filter84 == null)
						filter84 = new Grayscale();
					
					if(!get) {
						if(filter84 != null && !filter84.Equals(filter)) {
							filter84.Dispose();
							filter84 = null;
						}
						
						filter84 = (Grayscale)filter;
					}
					
					return filter84; 
				}
				// Third ChannelFilter slot, built with 228.
				case (EffectType)(228): {
					if(get && filter85 == null)
						filter85 = new ChannelFilter(effectType);
					
					if(!get) {
						if(filter85 != null && !filter85.Equals(filter)) {
							filter85.Dispose();
							filter85 = null;
						}
						
						filter85 = (ChannelFilter)filter;
					}
					
					return filter85; 
				}
				// GridLines slot.
				case (EffectType)(229): {
					if(get && filter86 == null)
						filter86 = new GridLines();
					
					if(!get) {
						if(filter86 != null && !filter86.Equals(filter)) {
							filter86.Dispose();
							filter86 = null;
						}
						
						filter86 = (GridLines)filter;
					}
					
					return filter86; 
				}
				// Guns slot.
				case (EffectType)(230): {
					if(get && filter87 == null)
						filter87 = new Guns();
					
					if(!get) {
						if(filter87 != null && !filter87.Equals(filter)) {
							filter87.Dispose();
							filter87 = null;
						}
						
						filter87 = (Guns)filter;
					}
					
					return filter87; 
				}
				// Halftone for 231; 232 after it is unhandled.
				case (EffectType)(231): {
					if(get && filter88 == null)
						filter88 = new Halftone();
					
					if(!get) {
						if(filter88 != null && !filter88.Equals(filter)) {
							filter88.Dispose();
							filter88 = null;
						}
						
						filter88 = (Halftone)filter;
					}
					
					return filter88; 
				}
				// Third Polaroid slot, built with 233; value 232 has no case.
				case (EffectType)(233): {
					if(get && filter89 == null)
						filter89 = new Polaroid(effectType);
					
					if(!get) {
						if(filter89 != null && !filter89.Equals(filter)) {
							filter89.Dispose();
							filter89 = null;
						}
						
						filter89 = (Polaroid)filter;
					}
					
					return filter89; 
				}
				// Fifth TomSlaughter, built with 234. Values 235 to 254 follow with no case.
				case (EffectType)(234): {
					if(get && filter90 == null)
						filter90 = new TomSlaughter(effectType);
					
					if(!get) {
						if(filter90 != null && !filter90.Equals(filter)) {
							filter90.Dispose();
							filter90 = null;
						}
						
						filter90 = (TomSlaughter)filter;
					}
					
					return filter90; 
				}
				// First Holga, built with 255.
				case (EffectType)(255): {
					if(get && filter91 == null)
						filter91 = new Holga(effectType);
					
					if(!get) {
						if(filter91 != null && !filter91.Equals(filter)) {
							filter91.Dispose();
							filter91 = null;
						}
						
						filter91 = (Holga)filter;
					}
					
					return filter91; 
				}
				// Second Holga, built with 256. Values 257 to 275 after it are unhandled.
				case (EffectType)(256): {
					if(get && filter92 == null)
						filter92 = new Holga(effectType);
					
					if(!get) {
						if(filter92 != null && !filter92.Equals(filter)) {
							filter92.Dispose();
							filter92 = null;
						}
						
						filter92 = (Holga)filter;
					}
					
					return filter92; 
				}
				// HSLCorrection slot.
				case (EffectType)(276): {
					if(get && filter93 == null)
						filter93 = new HSLCorrection();
					
					if(!get) {
						if(filter93 != null && !filter93.Equals(filter)) {
							filter93.Dispose();
							filter93 = null;
						}
						
						filter93 = (HSLCorrection)filter;
					}
					
					return filter93; 
				}
				// RenleZa.HSLFiltering, referenced through its qualified name in the creation and
				// the cast.
				case (EffectType)(277): {
					if(get && filter94 == null)
						filter94 = new RenleZa.HSLFiltering();
					
					if(!get) {
						if(filter94 != null && !filter94.Equals(filter)) {
							filter94.Dispose();
							filter94 = null;
						}
						
						filter94 = (RenleZa.HSLFiltering)filter;
					}
					
					return filter94; 
				}
				// RenleZa.HSLLinear slot.
				case (EffectType)(278): {
					if(get && filter95 == null)
						filter95 = new RenleZa.HSLLinear();
					
					if(!get) {
						if(filter95 != null && !filter95.Equals(filter)) {
							filter95.Dispose();
							filter95 = null;
						}
						
						filter95 = (RenleZa.HSLLinear)filter;
					}
					
					return filter95; 
				}
				// RenleZa.Hue for 279; 280 to 286 have no case.
				case (EffectType)(279): {
					if(get && filter96 == null)
						filter96 = new RenleZa.Hue();
					
					if(!get) {
						if(filter96 != null && !filter96.Equals(filter)) {
							filter96.Dispose();
							filter96 = null;
						}
						
						filter96 = (RenleZa.Hue)filter;
					}
					
					return filter96; 
				}
				// ImageOnFire slot; 288 and 289 after it are unhandled.
				case (EffectType)(287): {
					if(get && filter97 == null)
						filter97 = new ImageOnFire();
					
					if(!get) {
						if(filter97 != null && !filter97.Equals(filter)) {
							filter97.Dispose();
							filter97 = null;
						}
						
						filter97 = (ImageOnFire)filter;
					}
					
					return filter97; 
				}
				// Impressionism slot.
				case (EffectType)(290): {
					if(get && filter98 == null)
						filter98 = new Impressionism();
					
					if(!get) {
						if(filter98 != null && !filter98.Equals(filter)) {
							filter98.Dispose();
							filter98 = null;
						}
						
						filter98 = (Impressionism)filter;
					}
					
					return filter98; 
				}
				// Fourth Polaroid, built with 291.
				case (EffectType)(291): {
					if(get && filter99 == null)
						filter99 = new Polaroid(effectType);
					
					if(!get) {
						if(filter99 != null && !filter99.Equals(filter)) {
							filter99.Dispose();
							filter99 = null;
						}
						
						filter99 = (Polaroid)filter;
					}
					
					return filter99; 
				}
				// Fifth Polaroid, built with 292.
				case (EffectType)(292): {
					if(get && filter100 == null)
						filter100 = new Polaroid(effectType);
					
					if(!get) {
						if(filter100 != null && !filter100.Equals(filter)) {
							filter100.Dispose();
							filter100 = null;
						}
						
						filter100 = (Polaroid)filter;
					}
					
					return filter100; 
				}
				// InsideCircles built with 293; the InsideCircles for 295 is a separate object.
				case (EffectType)(293): {
					if(get && filter101 == null)
						filter101 = new InsideCircles(effectType);
					
					if(!get) {
						if(filter101 != null && !filter101.Equals(filter)) {
							filter101.Dispose();
							filter101 = null;
						}
						
						filter101 = (InsideCircles)filter;
					}
					
					return filter101; 
				}
				// InsideOut sits between the two InsideCircles slots.
				case (EffectType)(294): {
					if(get && filter102 == null)
						filter102 = new InsideOut();
					
					if(!get) {
						if(filter102 != null && !filter102.Equals(filter)) {
							filter102.Dispose();
							filter102 = null;
						}
						
						filter102 = (InsideOut)filter;
					}
					
					return filter102; 
				}
				// Second InsideCircles, built with 295.
				case (EffectType)(295): {
					if(get && filter103 == null)
						filter103 = new InsideCircles(effectType);
					
					if(!get) {
						if(filter103 != null && !filter103.Equals(filter)) {
							filter103.Dispose();
							filter103 = null;
						}
						
						filter103 = (InsideCircles)filter;
					}
					
					return filter103; 
				}
				// Invert slot.
				case (EffectType)(296): {
					if(get && filter104 == null)
						filter104 = new Invert();
					
					if(!get) {
						if(filter104 != null && !filter104.Equals(filter)) {
							filter104.Dispose();
							filter104 = null;
						}
						
						filter104 = (Invert)filter;
					}
					
					return filter104; 
				}
				// InvertLuminance slot.
				case (EffectType)(297): {
					if(get && filter105 == null)
						filter105 = new InvertLuminance();
					
					if(!get) {
						if(filter105 != null && !filter105.Equals(filter)) {
							filter105.Dispose();
							filter105 = null;
						}
						
						filter105 = (InvertLuminance)filter;
					}
					
					return filter105; 
				}
				// Second Ruminations, built with 298.
				case (EffectType)(298): {
					if(get && filter106 == null)
						filter106 = new Ruminations(effectType);
					
					if(!get) {
						if(filter106 != null && !filter106.Equals(filter)) {
							filter106.Dispose();
							filter106 = null;
						}
						
						filter106 = (Ruminations)filter;
					}
					
					return filter106; 
				}
				// Third Ruminations, built with 299.
				case (EffectType)(299): {
					if(get && filter107 == null)
						filter107 = new Ruminations(effectType);
					
					if(!get) {
						if(filter107 != null && !filter107.Equals(filter)) {
							filter107.Dispose();
							filter107 = null;
						}
						
						filter107 = (Ruminations)filter;
					}
					
					return filter107; 
				}
				// JPGQuality for 300; 301 after it is unhandled.
				case (EffectType)(300): {
					if(get && filter108 == null)
						filter108 = new JPGQuality();
					
					if(!get) {
						if(filter108 != null && !filter108.Equals(filter)) {
							filter108.Dispose();
							filter108 = null;
						}
						
						filter108 = (JPGQuality)filter;
					}
					
					return filter108; 
				}
				// Kaleidoscope30 slot; 302 to 310 are all handled.
				case (EffectType)(302): {
					if(get && filter109 == null)
						filter109 = new Kaleidoscope30();
					
					if(!get) {
						if(filter109 != null && !filter109.Equals(filter)) {
							filter109.Dispose();
							filter109 = null;
						}
						
						filter109 = (Kaleidoscope30)filter;
					}
					
					return filter109; 
				}
				// Kaleidoscope45 has its own field and cast.
				case (EffectType)(303): {
					if(get && filter110 == null)
						filter110 = new Kaleidoscope45();
					
					if(!get) {
						if(filter110 != null && !filter110.Equals(filter)) {
							filter110.Dispose();
							filter110 = null;
						}
						
						filter110 = (Kaleidoscope45)filter;
					}
					
					return filter110; 
				}
				// Kaleidoscope60 slot.
				case (EffectType)(304): {
					if(get && filter111 == null)
						filter111 = new Kaleidoscope60();
					
					if(!get) {
						if(filter111 != null && !filter111.Equals(filter)) {
							filter111.Dispose();
							filter111 = null;
						}
						
						filter111 = (Kaleidoscope60)filter;
					}
					
					return filter111; 
				}
				// KaleidoscopeDouble slot.
				case (EffectType)(305): {
					if(get && filter112 == null)
						filter112 = new KaleidoscopeDouble();
					
					if(!get) {
						if(filter112 != null && !filter112.Equals(filter)) {
							filter112.Dispose();
							filter112 = null;
						}
						
						filter112 = (KaleidoscopeDouble)filter;
					}
					
					return filter112; 
				}
				// KaleidoscopePattern slot.
				case (EffectType)(306): {
					if(get && filter113 == null)
						filter113 = new KaleidoscopePattern();
					
					if(!get) {
						if(filter113 != null && !filter113.Equals(filter)) {
							filter113.Dispose();
							filter113 = null;
						}
						
						filter113 = (KaleidoscopePattern)filter;
					}
					
					return filter113; 
				}
				// KaleidoscopeSeamlessTile slot.
				case (EffectType)(307): {
					if(get && filter114 == null)
						filter114 = new KaleidoscopeSeamlessTile();
					
					if(!get) {
						if(filter114 != null && !filter114.Equals(filter)) {
							filter114.Dispose();
							filter114 = null;
						}
						
						filter114 = (KaleidoscopeSeamlessTile)filter;
					}
					
					return filter114; 
				}
				// KarenKain slot.
				case (EffectType)(308): {
					if(get && filter115 == null)
						filter115 = new KarenKain();
					
					if(!get) {
						if(filter115 != null && !filter115.Equals(filter)) {
							filter115.Dispose();
							filter115 = null;
						}
						
						filter115 = (KarenKain)filter;
					}
					
					return filter115; 
				}
				// Klee slot.
				case (EffectType)(309): {
					if(get && filter116 == null)
						filter116 = new Klee();
					
					if(!get) {
						if(filter116 != null && !filter116.Equals(filter)) {
							filter116.Dispose();
							filter116 = null;
						}
						
						filter116 = (Klee)filter;
					}
					
					return filter116; 
				}
				// RenleZa.Laplace for 310. Values 311 to 347 follow with no case.
				case (EffectType)(310): {
					if(get && filter117 == null)
						filter117 = new RenleZa.Laplace();
					
					if(!get) {
						if(filter117 != null && !filter117.Equals(filter)) {
							filter117.Dispose();
							filter117 = null;
						}
						
						filter117 = (RenleZa.Laplace)filter;
					}
					
					return filter117; 
				}
				// RenleZa.Levels slot.
				case (EffectType)(348): {
					if(get && filter118 == null)
						filter118 = new RenleZa.Levels();
					
					if(!get) {
						if(filter118 != null && !filter118.Equals(filter)) {
							filter118.Dispose();
							filter118 = null;
						}
						
						filter118 = (RenleZa.Levels)filter;
					}
					
					return filter118; 
				}
				// RenleZa.Lichtenstein for 349; 350 to 356 are unhandled.
				case (EffectType)(349): {
					if(get && filter119 == null)
						filter119 = new RenleZa.Lichtenstein();
					
					if(!get) {
						if(filter119 != null && !filter119.Equals(filter)) {
							filter119.Dispose();
							filter119 = null;
						}
						
						filter119 = (RenleZa.Lichtenstein)filter;
					}
					
					return filter119; 
				}
				// Fourth ChannelFilter, built with 357. Values 358 to 369 have no case.
				case (EffectType)(357): {
					if(get && filter120 == null)
						filter120 = new ChannelFilter(effectType);
					
					if(!get) {
						if(filter120 != null && !filter120.Equals(filter)) {
							filter120.Dispose();
							filter120 = null;
						}
						
						filter120 = (ChannelFilter)filter;
					}
					
					return filter120; 
				}
				// MapImage for 370; 371 to 383 are unhandled.
				case (EffectType)(370): {
					if(get && filter121 == null)
						filter121 = new MapImage();
					
					if(!get) {
						if(filter121 != null && !filter121.Equals(filter)) {
							filter121.Dispose();
							filter121 = null;
						}
						
						filter121 = (MapImage)filter;
					}
					
					return filter121; 
				}
				// MCEscher slot.
				case (EffectType)(384): {
					if(get && filter122 == null)
						filter122 = new MCEscher();
					
					if(!get) {
						if(filter122 != null && !filter122.Equals(filter)) {
							filter122.Dispose();
							filter122 = null;
						}
						
						filter122 = (MCEscher)filter;
					}
					
					return filter122; 
				}
				// Second MCGradient, built with 385.
				case (EffectType)(385): {
					if(get && filter123 == null)
						filter123 = new MCGradient(effectType);
					
					if(!get) {
						if(filter123 != null && !filter123.Equals(filter)) {
							filter123.Dispose();
							filter123 = null;
						}
						
						filter123 = (MCGradient)filter;
					}
					
					return filter123; 
				}
				// Third MCGradient, built with 386.
				case (EffectType)(386): {
					if(get && filter124 == null)
						filter124 = new MCGradient(effectType);
					
					if(!get) {
						if(filter124 != null && !filter124.Equals(filter)) {
							filter124.Dispose();
							filter124 = null;
						}
						
						filter124 = (MCGradient)filter;
					}
					
					return filter124; 
				}
				// Fourth MCGradient, built with 387.
				case (EffectType)(387): {
					if(get && filter125 == null)
						filter125 = new MCGradient(effectType);
					
					if(!get) {
						if(filter125 != null && !filter125.Equals(filter)) {
							filter125.Dispose();
							filter125 = null;
						}
						
						filter125 = (MCGradient)filter;
					}
					
					return filter125; 
				}
				// MCShape slot.
				case (EffectType)(388): {
					if(get && filter126 == null)
						filter126 = new MCShape();
					
					if(!get) {
						if(filter126 != null && !filter126.Equals(filter)) {
							filter126.Dispose();
							filter126 = null;
						}
						
						filter126 = (MCShape)filter;
					}
					
					return filter126; 
				}
				// RenleZa.Mean slot.
				case (EffectType)(389): {
					if(get && filter127 == null)
						filter127 = new RenleZa.Mean();
					
					if(!get) {
						if(filter127 != null && !filter127.Equals(filter)) {
							filter127.Dispose();
							filter127 = null;
						}
						
						filter127 = (RenleZa.Mean)filter;
					}
					
					return filter127; 
				}
				// Meander built with 390.
				case (EffectType)(390): {
					if(get && filter128 == null)
						filter128 = new Meander(effectType);
					
					if(!get) {
						if(filter128 != null && !filter128.Equals(filter)) {
							filter128.Dispose();
							filter128 = null;
						}
						
						filter128 = (Meander)filter;
					}
					
					return filter128; 
				}
				// Meander built with 391; 392 after it is unhandled.
				case (EffectType)(391): {
					if(get && filter129 == null)
						filter129 = new Meander(effectType);
					
					if(!get) {
						if(filter129 != null && !filter129.Equals(filter)) {
							filter129.Dispose();
							filter129 = null;
						}
						
						filter129 = (Meander)filter;
					}
					
					return filter129; 
				}
				// RenleZa.Median; value 392 has no case.
				case (EffectType)(393): {
					if(get && filter130 == null)
						filter130 = new RenleZa.Median();
					
					if(!get) {
						if(filter130 != null && !filter130.Equals(filter)) {
							filter130.Dispose();
							filter130 = null;
						}
						
						filter130 = (RenleZa.Median)filter;
					}
					
					return filter130; 
				}
				// MildredScheel; 394 and 396 around it are unhandled.
				case (EffectType)(395): {
					if(get && filter131 == null)
						filter131 = new MildredScheel();
					
					if(!get) {
						if(filter131 != null && !filter131.Equals(filter)) {
							filter131.Dispose();
							filter131 = null;
						}
						
						filter131 = (MildredScheel)filter;
					}
					
					return filter131; 
				}
				// RenleZa.Mondriaan; 398 after it has no case.
				case (EffectType)(397): {
					if(get && filter132 == null)
						filter132 = new RenleZa.Mondriaan();
					
					if(!get) {
						if(filter132 != null && !filter132.Equals(filter)) {
							filter132.Dispose();
							filter132 = null;
						}
						
						filter132 = (RenleZa.Mondriaan)filter;
					}
					
					return filter132; 
				}
				// MosaicTiles slot.
				case (EffectType)(399): {
					if(get && filter133 == null)
						filter133 = new MosaicTiles();
					
					if(!get) {
						if(filter133 != null && !filter133.Equals(filter)) {
							filter133.Dispose();
							filter133 = null;
						}
						
						filter133 = (MosaicTiles)filter;
					}
					
					return filter133; 
				}
				// RenleZa.MotionBlur; 401 after it is unhandled.
				case (EffectType)(400): {
					if(get && filter134 == null)
						filter134 = new RenleZa.MotionBlur();
					
					if(!get) {
						if(filter134 != null && !filter134.Equals(filter)) {
							filter134.Dispose();
							filter134 = null;
						}
						
						filter134 = (RenleZa.MotionBlur)filter;
					}
					
					return filter134; 
				}
				// RenleZa.Multiply slot.
				case (EffectType)(402): {
					if(get && filter135 == null)
						filter135 = new RenleZa.Multiply();
					
					if(!get) {
						if(filter135 != null && !filter135.Equals(filter)) {
							filter135.Dispose();
							filter135 = null;
						}
						
						filter135 = (RenleZa.Multiply)filter;
					}
					
					return filter135; 
				}
				// NeonArt slot.
				case (EffectType)(403): {
					if(get && filter136 == null)
						filter136 = new NeonArt();
					
					if(!get) {
						if(filter136 != null && !filter136.Equals(filter)) {
							filter136.Dispose();
							filter136 = null;
						}
						
						filter136 = (NeonArt)filter;
					}
					
					return filter136; 
				}
				// Second UnsharpMask, built with 404.
				case (EffectType)(404): {
					if(get && filter137 == null)
						filter137 = new UnsharpMask(effectType);
					
					if(!get) {
						if(filter137 != null && !filter137.Equals(filter)) {
							filter137.Dispose();
							filter137 = null;
						}
						
						filter137 = (UnsharpMask)filter;
					}
					
					return filter137; 
				}
				// NeonGlow2 for 405; 406 has no case.
				case (EffectType)(405): {
					if(get && filter138 == null)
						filter138 = new NeonGlow2();
					
					if(!get) {
						if(filter138 != null && !filter138.Equals(filter)) {
							filter138.Dispose();
							filter138 = null;
						}
						
						filter138 = (NeonGlow2)filter;
					}
					
					return filter138; 
				}
				// NightVision; 408 and 409 after it are unhandled.
				case (EffectType)(407): {
					if(get && filter139 == null)
						filter139 = new NightVision();
					
					if(!get) {
						if(filter139 != null && !filter139.Equals(filter)) {
							filter139.Dispose();
							filter139 = null;
						}
						
						filter139 = (NightVision)filter;
					}
					
					return filter139; 
				}
				// Offset for 410; 411 and 412 have no case.
				case (EffectType)(410): {
					if(get && filter140 == null)
						filter140 = new Offset();
					
					if(!get) {
						if(filter140 != null && !filter140.Equals(filter)) {
							filter140.Dispose();
							filter140 = null;
						}
						
						filter140 = (Offset)filter;
					}
					
					return filter140; 
				}
				// OilPainting; 414 to 416 follow unhandled.
				case (EffectType)(413): {
					if(get && filter141 == null)
						filter141 = new OilPainting();
					
					if(!get) {
						if(filter141 != null && !filter141.Equals(filter)) {
							filter141.Dispose();
							filter141 = null;
						}
						
						filter141 = (OilPainting)filter;
					}
					
					return filter141; 
				}
				// OldPhoto for 417. Values 418 to 427 have no case.
				case (EffectType)(417): {
					if(get && filter142 == null)
						filter142 = new OldPhoto();
					
					if(!get) {
						if(filter142 != null && !filter142.Equals(filter)) {
							filter142.Dispose();
							filter142 = null;
						}
						
						filter142 = (OldPhoto)filter;
					}
					
					return filter142; 
				}
				// RenleZa.Outline; 429 is unhandled.
				case (EffectType)(428): {
					if(get && filter143 == null)
						filter143 = new RenleZa.Outline();
					
					if(!get) {
						if(filter143 != null && !filter143.Equals(filter)) {
							filter143.Dispose();
							filter143 = null;
						}
						
						filter143 = (RenleZa.Outline)filter;
					}
					
					return filter143; 
				}
				// OutOfBounds slot.
				case (EffectType)(430): {
					if(get && filter144 == null)
						filter144 = new OutOfBounds();
					
					if(!get) {
						if(filter144 != null && !filter144.Equals(filter)) {
							filter144.Dispose();
							filter144 = null;
						}
						
						filter144 = (OutOfBounds)filter;
					}
					
					return filter144; 
				}
				// OutsideFrame for 431; 432 and 433 are unhandled.
				case (EffectType)(431): {
					if(get && filter145 == null)
						filter145 = new OutsideFrame();
					
					if(!get) {
						if(filter145 != null && !filter145.Equals(filter)) {
							filter145.Dispose();
							filter145 = null;
						}
						
						filter145 = (OutsideFrame)filter;
					}
					
					return filter145; 
				}
				// First of seven Panels slots, built with 434.
				case (EffectType)(434): {
					if(get && filter146 == null)
						filter146 = new Panels(effectType);
					
					if(!get) {
						if(filter146 != null && !filter146.Equals(filter)) {
							filter146.Dispose();
							filter146 = null;
						}
						
						filter146 = (Panels)filter;
					}
					
					return filter146; 
				}
				// Panels built with 435.
				case (EffectType)(435): {
					if(get && filter147 == null)
						filter147 = new Panels(effectType);
					
					if(!get) {
						if(filter147 != null && !filter147.Equals(filter)) {
							filter147.Dispose();
							filter147 = null;
						}
						
						filter147 = (Panels)filter;
					}
					
					return filter147; 
				}
				// Panels built with 436.
				case (EffectType)(436): {
					if(get && filter148 == null)
						filter148 = new Panels(effectType);
					
					if(!get) {
						if(filter148 != null && !filter148.Equals(filter)) {
							filter148.Dispose();
							filter148 = null;
						}
						
						filter148 = (Panels)filter;
					}
					
					return filter148; 
				}
				// Panels built with 437.
				case (EffectType)(437): {
					if(get && filter149 == null)
						filter149 = new Panels(effectType);
					
					if(!get) {
						if(filter149 != null && !filter149.Equals(filter)) {
							filter149.Dispose();
							filter149 = null;
						}
						
						filter149 = (Panels)filter;
					}
					
					return filter149; 
				}
				// Panels built with 438.
				case (EffectType)(438): {
					if(get && filter150 == null)
						filter150 = new Panels(effectType);
					
					if(!get) {
						if(filter150 != null && !filter150.Equals(filter)) {
							filter150.Dispose();
							filter150 = null;
						}
						
						filter150 = (Panels)filter;
					}
					
					return filter150; 
				}
				// Panels built with 439.
				case (EffectType)(439): {
					if(get && filter151 == null)
						filter151 = new Panels(effectType);
					
					if(!get) {
						if(filter151 != null && !filter151.Equals(filter)) {
							filter151.Dispose();
							filter151 = null;
						}
						
						filter151 = (Panels)filter;
					}
					
					return filter151; 
				}
				// Last Panels, built with 440. Values 441 to 461 follow with no case.
				case (EffectType)(440): {
					if(get && filter152 == null)
						filter152 = new Panels(effectType);
					
					if(!get) {
						if(filter152 != null && !filter152.Equals(filter)) {
							filter152.Dispose();
							filter152 = null;
						}
						
						filter152 = (Panels)filter;
					}
					
					return filter152; 
				}
				// Photobend; 463 after it is unhandled.
				case (EffectType)(462): {
					if(get && filter153 == null)
						filter153 = new Photobend();
					
					if(!get) {
						if(filter153 != null && !filter153.Equals(filter)) {
							filter153.Dispose();
							filter153 = null;
						}
						
						filter153 = (Photobend)filter;
					}
					
					return filter153; 
				}
				// Photofold, a separate type from Photobend.
				case (EffectType)(464): {
					if(get && filter154 == null)
						filter154 = new Photofold();
					
					if(!get) {
						if(filter154 != null && !filter154.Equals(filter)) {
							filter154.Dispose();
							filter154 = null;
						}
						
						filter154 = (Photofold)filter;
					}
					
					return filter154; 
				}
				// PhotoMosaicSimple; 465 before it has no case.
				case (EffectType)(466): {
					if(get && filter155 == null)
						filter155 = new PhotoMosaicSimple();
					
					if(!get) {
						if(filter155 != null && !filter155.Equals(filter)) {
							filter155.Dispose();
							filter155 = null;
						}
						
						filter155 = (PhotoMosaicSimple)filter;
					}
					
					return filter155; 
				}
				// PictureFrame for 467; 468 is unhandled.
				case (EffectType)(467): {
					if(get && filter156 == null)
						filter156 = new PictureFrame();
					
					if(!get) {
						if(filter156 != null && !filter156.Equals(filter)) {
							filter156.Dispose();
							filter156 = null;
						}
						
						filter156 = (PictureFrame)filter;
					}
					
					return filter156; 
				}
				// Pixelate slot.
				case (EffectType)(469): {
					if(get && filter157 == null)
						filter157 = new Pixelate();
					
					if(!get) {
						if(filter157 != null && !filter157.Equals(filter)) {
							filter157.Dispose();
							filter157 = null;
						}
						
						filter157 = (Pixelate)filter;
					}
					
					return filter157; 
				}
				// Pointillism slot.
				case (EffectType)(470): {
					if(get && filter158 == null)
						filter158 = new Pointillism();
					
					if(!get) {
						if(filter158 != null && !filter158.Equals(filter)) {
							filter158.Dispose();
							filter158 = null;
						}
						
						filter158 = (Pointillism)filter;
					}
					
					return filter158; 
				}
				// PolarCoordinates slot.
				case (EffectType)(471): {
					if(get && filter159 == null)
						filter159 = new PolarCoordinates();
					
					if(!get) {
						if(filter159 != null && !filter159.Equals(filter)) {
							filter159.Dispose();
							filter159 = null;
						}
						
						filter159 = (PolarCoordinates)filter;
					}
					
					return filter159; 
				}
				// PolarInversion slot.
				case (EffectType)(472): {
					if(get && filter160 == null)
						filter160 = new PolarInversion();
					
					if(!get) {
						if(filter160 != null && !filter160.Equals(filter)) {
							filter160.Dispose();
							filter160 = null;
						}
						
						filter160 = (PolarInversion)filter;
					}
					
					return filter160; 
				}
				// Sixth Polaroid, built with 473.
				case (EffectType)(473): {
					if(get && filter161 == null)
						filter161 = new Polaroid(effectType);
					
					if(!get) {
						if(filter161 != null && !filter161.Equals(filter)) {
							filter161.Dispose();
							filter161 = null;
						}
						
						filter161 = (Polaroid)filter;
					}
					
					return filter161; 
				}
				// Seventh Polaroid, built with 474. Values 475 to 477 have no case.
				case (EffectType)(474): {
					if(get && filter162 == null)
						filter162 = new Polaroid(effectType);
					
					if(!get) {
						if(filter162 != null && !filter162.Equals(filter)) {
							filter162.Dispose();
							filter162 = null;
						}
						
						filter162 = (Polaroid)filter;
					}
					
					return filter162; 
				}
				// First PopArtGirls, built with 478.
				case (EffectType)(478): {
					if(get && filter163 == null)
						filter163 = new PopArtGirls(effectType);
					
					if(!get) {
						if(filter163 != null && !filter163.Equals(filter)) {
							filter163.Dispose();
							filter163 = null;
						}
						
						filter163 = (PopArtGirls)filter;
					}
					
					return filter163; 
				}
				// Second PopArtGirls, built with 479.
				case (EffectType)(479): {
					if(get && filter164 == null)
						filter164 = new PopArtGirls(effectType);
					
					if(!get) {
						if(filter164 != null && !filter164.Equals(filter)) {
							filter164.Dispose();
							filter164 = null;
						}
						
						filter164 = (PopArtGirls)filter;
					}
					
					return filter164; 
				}
				// Third PopArtGirls, built with 480; 481 is unhandled.
				case (EffectType)(480): {
					if(get && filter165 == null)
						filter165 = new PopArtGirls(effectType);
					
					if(!get) {
						if(filter165 != null && !filter165.Equals(filter)) {
							filter165.Dispose();
							filter165 = null;
						}
						
						filter165 = (PopArtGirls)filter;
					}
					
					return filter165; 
				}
				// RenleZa.Posterize; 483 after it has no case.
				case (EffectType)(482): {
					if(get && filter166 == null)
						filter166 = new RenleZa.Posterize();
					
					if(!get) {
						if(filter166 != null && !filter166.Equals(filter)) {
							filter166.Dispose();
							filter166 = null;
						}
						
						filter166 = (RenleZa.Posterize)filter;
					}
					
					return filter166; 
				}
				// Psychedelic slot.
				case (EffectType)(484): {
					if(get && filter167 == null)
						filter167 = new Psychedelic();
					
					if(!get) {
						if(filter167 != null && !filter167.Equals(filter)) {
							filter167.Dispose();
							filter167 = null;
						}
						
						filter167 = (Psychedelic)filter;
					}
					
					return filter167; 
				}
				// Puzzle for 485; 486 is unhandled.
				case (EffectType)(485): {
					if(get && filter168 == null)
						filter168 = new Puzzle();
					
					if(!get) {
						if(filter168 != null && !filter168.Equals(filter)) {
							filter168.Dispose();
							filter168 = null;
						}
						
						filter168 = (Puzzle)filter;
					}
					
					return filter168; 
				}
				// RenleZa.RadialBlur slot.
				case (EffectType)(487): {
					if(get && filter169 == null)
						filter169 = new RenleZa.RadialBlur();
					
					if(!get) {
						if(filter169 != null && !filter169.Equals(filter)) {
							filter169.Dispose();
							filter169 = null;
						}
						
						filter169 = (RenleZa.RadialBlur)filter;
					}
					
					return filter169; 
				}
				// Stripes built with 488; the Stripes for 581 is a separate object.
				case (EffectType)(488): {
					if(get && filter170 == null)
						filter170 = new Stripes(effectType);
					
					if(!get) {
						if(filter170 != null && !filter170.Equals(filter)) {
							filter170.Dispose();
							filter170 = null;
						}
						
						filter170 = (Stripes)filter;
					}
					
					return filter170; 
				}
				// RandomKaleidoscope; 489 and 491 are unhandled.
				case (EffectType)(490): {
					if(get && filter171 == null)
						filter171 = new RandomKaleidoscope();
					
					if(!get) {
						if(filter171 != null && !filter171.Equals(filter)) {
							filter171.Dispose();
							filter171 = null;
						}
						
						filter171 = (RandomKaleidoscope)filter;
					}
					
					return filter171; 
				}
				// RandomSizedDots slot.
				case (EffectType)(492): {
					if(get && filter172 == null)
						filter172 = new RandomSizedDots();
					
					if(!get) {
						if(filter172 != null && !filter172.Equals(filter)) {
							filter172.Dispose();
							filter172 = null;
						}
						
						filter172 = (RandomSizedDots)filter;
					}
					
					return filter172; 
				}
				// Fifth ChannelFilter, built with 493.
				case (EffectType)(493): {
					if(get && filter173 == null)
						filter173 = new ChannelFilter(effectType);
					
					if(!get) {
						if(filter173 != null && !filter173.Equals(filter)) {
							filter173.Dispose();
							filter173 = null;
						}
						
						filter173 = (ChannelFilter)filter;
					}
					
					return filter173; 
				}
				// RedEyeRemoval slot.
				case (EffectType)(494): {
					if(get && filter174 == null)
						filter174 = new RedEyeRemoval();
					
					if(!get) {
						if(filter174 != null && !filter174.Equals(filter)) {
							filter174.Dispose();
							filter174 = null;
						}
						
						filter174 = (RedEyeRemoval)filter;
					}
					
					return filter174; 
				}
				// RenleZa.RedGreenBlue slot.
				case (EffectType)(495): {
					if(get && filter175 == null)
						filter175 = new RenleZa.RedGreenBlue();
					
					if(!get) {
						if(filter175 != null && !filter175.Equals(filter)) {
							filter175.Dispose();
							filter175 = null;
						}
						
						filter175 = (RenleZa.RedGreenBlue)filter;
					}
					
					return filter175; 
				}
				// ReliefMap slot.
				case (EffectType)(496): {
					if(get && filter176 == null)
						filter176 = new ReliefMap();
					
					if(!get) {
						if(filter176 != null && !filter176.Equals(filter)) {
							filter176.Dispose();
							filter176 = null;
						}
						
						filter176 = (ReliefMap)filter;
					}
					
					return filter176; 
				}
				// First of four RenderWaves, built with 497.
				case (EffectType)(497): {
					if(get && filter177 == null)
						filter177 = new RenderWaves(effectType);
					
					if(!get) {
						if(filter177 != null && !filter177.Equals(filter)) {
							filter177.Dispose();
							filter177 = null;
						}
						
						filter177 = (RenderWaves)filter;
					}
					
					return filter177; 
				}
				// RenderWaves built with 498.
				case (EffectType)(498): {
					if(get && filter178 == null)
						filter178 = new RenderWaves(effectType);
					
					if(!get) {
						if(filter178 != null && !filter178.Equals(filter)) {
							filter178.Dispose();
							filter178 = null;
						}
						
						filter178 = (RenderWaves)filter;
					}
					
					return filter178; 
				}
				// RenderWaves built with 499.
				case (EffectType)(499): {
					if(get && filter179 == null)
						filter179 = new RenderWaves(effectType);
					
					if(!get) {
						if(filter179 != null && !filter179.Equals(filter)) {
							filter179.Dispose();
							filter179 = null;
						}
						
						filter179 = (RenderWaves)filter;
					}
					
					return filter179; 
				}
				// Last RenderWaves, built with 500; 501 is unhandled.
				case (EffectType)(500): {
					if(get && filter180 == null)
						filter180 = new RenderWaves(effectType);
					
					if(!get) {
						if(filter180 != null && !filter180.Equals(filter)) {
							filter180.Dispose();
							filter180 = null;
						}
						
						filter180 = (RenderWaves)filter;
					}
					
					return filter180; 
				}
				// RenleZa.ReplaceColor slot.
				case (EffectType)(502): {
					if(get && filter181 == null)
						filter181 = new RenleZa.ReplaceColor();
					
					if(!get) {
						if(filter181 != null && !filter181.Equals(filter)) {
							filter181.Dispose();
							filter181 = null;
						}
						
						filter181 = (RenleZa.ReplaceColor)filter;
					}
					
					return filter181; 
				}
				// RenleZa.Resize slot.
				case (EffectType)(503): {
					if(get && filter182 == null)
						filter182 = new RenleZa.Resize();
					
					if(!get) {
						if(filter182 != null && !filter182.Equals(filter)) {
							filter182.Dispose();
							filter182 = null;
						}
						
						filter182 = (RenleZa.Resize)filter;
					}
					
					return filter182; 
				}
				// RetroPen slot.
				case (EffectType)(504): {
					if(get && filter183 == null)
						filter183 = new RetroPen();
					
					if(!get) {
						if(filter183 != null && !filter183.Equals(filter)) {
							filter183.Dispose();
							filter183 = null;
						}
						
						filter183 = (RetroPen)filter;
					}
					
					return filter183; 
				}
				// RetroPopCircles built with 505.
				case (EffectType)(505): {
					if(get && filter184 == null)
						filter184 = new RetroPopCircles(effectType);
					
					if(!get) {
						if(filter184 != null && !filter184.Equals(filter)) {
							filter184.Dispose();
							filter184 = null;
						}
						
						filter184 = (RetroPopCircles)filter;
					}
					
					return filter184; 
				}
				// RetroPopCircles built with 506, independent of the slot for 505.
				case (EffectType)(506): {
					if(get && filter185 == null)
						filter185 = new RetroPopCircles(effectType);
					
					if(!get) {
						if(filter185 != null && !filter185.Equals(filter)) {
							filter185.Dispose();
							filter185 = null;
						}
						
						filter185 = (RetroPopCircles)filter;
					}
					
					return filter185; 
				}
				// RetroPopSquares slot.
				case (EffectType)(507): {
					if(get && filter186 == null)
						filter186 = new RetroPopSquares();
					
					if(!get) {
						if(filter186 != null && !filter186.Equals(filter)) {
							filter186.Dispose();
							filter186 = null;
						}
						
						filter186 = (RetroPopSquares)filter;
					}
					
					return filter186; 
				}
				// Ripple for 508. Values 509 to 512 have no case.
				case (EffectType)(508): {
					if(get && filter187 == null)
						filter187 = new Ripple();
					
					if(!get) {
						if(filter187 != null && !filter187.Equals(filter)) {
							filter187.Dispose();
							filter187 = null;
						}
						
						filter187 = (Ripple)filter;
					}
					
					return filter187; 
				}
				// RenleZa.RotateByAngle slot.
				case (EffectType)(513): {
					if(get && filter188 == null)
						filter188 = new RenleZa.RotateByAngle();
					
					if(!get) {
						if(filter188 != null && !filter188.Equals(filter)) {
							filter188.Dispose();
							filter188 = null;
						}
						
						filter188 = (RenleZa.RotateByAngle)filter;
					}
					
					return filter188; 
				}
				// First RotateChannels, built with 514; 584 to 588 hold five more.
				case (EffectType)(514): {
					if(get && filter189 == null)
						filter189 = new RenleZa.RotateChannels(effectType);
					
					if(!get) {
						if(filter189 != null && !filter189.Equals(filter)) {
							filter189.Dispose();
							filter189 = null;
						}
						
						filter189 = (RenleZa.RotateChannels)filter;
					}
					
					return filter189; 
				}
				// Sachiko built with 515.
				case (EffectType)(515): {
					if(get && filter190 == null)
						filter190 = new Sachiko(effectType);
					
					if(!get) {
						if(filter190 != null && !filter190.Equals(filter)) {
							filter190.Dispose();
							filter190 = null;
						}
						
						filter190 = (Sachiko)filter;
					}
					
					return filter190; 
				}
				// Sachiko built with 516.
				case (EffectType)(516): {
					if(get && filter191 == null)
						filter191 = new Sachiko(effectType);
					
					if(!get) {
						if(filter191 != null && !filter191.Equals(filter)) {
							filter191.Dispose();
							filter191 = null;
						}
						
						filter191 = (Sachiko)filter;
					}
					
					return filter191; 
				}
				// Sand built with 517.
				case (EffectType)(517): {
					if(get && filter192 == null)
						filter192 = new Sand(effectType);
					
					if(!get) {
						if(filter192 != null && !filter192.Equals(filter)) {
							filter192.Dispose();
							filter192 = null;
						}
						
						filter192 = (Sand)filter;
					}
					
					return filter192; 
				}
				// Sand built with 518.
				case (EffectType)(518): {
					if(get && filter193 == null)
						filter193 = new Sand(effectType);
					
					if(!get) {
						if(filter193 != null && !filter193.Equals(filter)) {
							filter193.Dispose();
							filter193 = null;
						}
						
						filter193 = (Sand)filter;
					}
					
					return filter193; 
				}
				// SeamlessBackground slot.
				case (EffectType)(519): {
					if(get && filter194 == null)
						filter194 = new SeamlessBackground();
					
					if(!get) {
						if(filter194 != null && !filter194.Equals(filter)) {
							filter194.Dispose();
							filter194 = null;
						}
						
						filter194 = (SeamlessBackground)filter;
					}
					
					return filter194; 
				}
				// SeamlessTile for 520. Values 521 to 540 follow with no case.
				case (EffectType)(520): {
					if(get && filter195 == null)
						filter195 = new SeamlessTile();
					
					if(!get) {
						if(filter195 != null && !filter195.Equals(filter)) {
							filter195.Dispose();
							filter195 = null;
						}
						
						filter195 = (SeamlessTile)filter;
					}
					
					return filter195; 
				}
				// RenleZa.Sepia; 542 and 543 are unhandled.
				case (EffectType)(541): {
					if(get && filter196 == null)
						filter196 = new RenleZa.Sepia();
					
					if(!get) {
						if(filter196 != null && !filter196.Equals(filter)) {
							filter196.Dispose();
							filter196 = null;
						}
						
						filter196 = (RenleZa.Sepia)filter;
					}
					
					return filter196; 
				}
				// RenleZa.Shape built with 544.
				case (EffectType)(544): {
					if(get && filter197 == null)
						filter197 = new RenleZa.Shape(effectType);
					
					if(!get) {
						if(filter197 != null && !filter197.Equals(filter)) {
							filter197.Dispose();
							filter197 = null;
						}
						
						filter197 = (RenleZa.Shape)filter;
					}
					
					return filter197; 
				}
				// RenleZa.Shape built with 545; 546 and 547 have no case.
				case (EffectType)(545): {
					if(get && filter198 == null)
						filter198 = new RenleZa.Shape(effectType);
					
					if(!get) {
						if(filter198 != null && !filter198.Equals(filter)) {
							filter198.Dispose();
							filter198 = null;
						}
						
						filter198 = (RenleZa.Shape)filter;
					}
					
					return filter198; 
				}
				// RenleZa.Sharpen; 549 is unhandled.
				case (EffectType)(548): {
					if(get && filter199 == null)
						filter199 = new RenleZa.Sharpen();
					
					if(!get) {
						if(filter199 != null && !filter199.Equals(filter)) {
							filter199.Dispose();
							filter199 = null;
						}
						
						filter199 = (RenleZa.Sharpen)filter;
					}
					
					return filter199; 
				}
				// Shift slot.
				case (EffectType)(550): {
					if(get && filter200 == null)
						filter200 = new Shift();
					
					if(!get) {
						if(filter200 != null && !filter200.Equals(filter)) {
							filter200.Dispose();
							filter200 = null;
						}
						
						filter200 = (Shift)filter;
					}
					
					return filter200; 
				}
				// Eighth Polaroid, built with 551.
				case (EffectType)(551): {
					if(get && filter201 == null)
						filter201 = new Polaroid(effectType);
					
					if(!get) {
						if(filter201 != null && !filter201.Equals(filter)) {
							filter201.Dispose();
							filter201 = null;
						}
						
						filter201 = (Polaroid)filter;
					}
					
					return filter201; 
				}
				// Sketch slot.
				case (EffectType)(552): {
					if(get && filter202 == null)
						filter202 = new Sketch();
					
					if(!get) {
						if(filter202 != null && !filter202.Equals(filter)) {
							filter202.Dispose();
							filter202 = null;
						}
						
						filter202 = (Sketch)filter;
					}
					
					return filter202; 
				}
				// Skew slot.
				case (EffectType)(553): {
					if(get && filter203 == null)
						filter203 = new Skew();
					
					if(!get) {
						if(filter203 != null && !filter203.Equals(filter)) {
							filter203.Dispose();
							filter203 = null;
						}
						
						filter203 = (Skew)filter;
					}
					
					return filter203; 
				}
				// SkyWriting for 554; 555 has no case.
				case (EffectType)(554): {
					if(get && filter204 == null)
						filter204 = new SkyWriting();
					
					if(!get) {
						if(filter204 != null && !filter204.Equals(filter)) {
							filter204.Dispose();
							filter204 = null;
						}
						
						filter204 = (SkyWriting)filter;
					}
					
					return filter204; 
				}
				// RenleZa.Smooth; 557 is unhandled.
				case (EffectType)(556): {
					if(get && filter205 == null)
						filter205 = new RenleZa.Smooth();
					
					if(!get) {
						if(filter205 != null && !filter205.Equals(filter)) {
							filter205.Dispose();
							filter205 = null;
						}
						
						filter205 = (RenleZa.Smooth)filter;
					}
					
					return filter205; 
				}
				// RenleZa.Sobel slot.
				case (EffectType)(558): {
					if(get && filter206 == null)
						filter206 = new RenleZa.Sobel();
					
					if(!get) {
						if(filter206 != null && !filter206.Equals(filter)) {
							filter206.Dispose();
							filter206 = null;
						}
						
						filter206 = (RenleZa.Sobel)filter;
					}
					
					return filter206; 
				}
				// Solarize slot.
				case (EffectType)(559): {
					if(get && filter207 == null)
						filter207 = new Solarize();
					
					if(!get) {
						if(filter207 != null && !filter207.Equals(filter)) {
							filter207.Dispose();
							filter207 = null;
						}
						
						filter207 = (Solarize)filter;
					}
					
					return filter207; 
				}
				// SolidColor slot.
				case (EffectType)(560): {
					if(get && filter208 == null)
						filter208 = new SolidColor();
					
					if(!get) {
						if(filter208 != null && !filter208.Equals(filter)) {
							filter208.Dispose();
							filter208 = null;
						}
						
						filter208 = (SolidColor)filter;
					}
					
					return filter208; 
				}
				// First SpeedSkater, built with 561.
				case (EffectType)(561): {
					if(get && filter209 == null)
						filter209 = new SpeedSkater(effectType);
					
					if(!get) {
						if(filter209 != null && !filter209.Equals(filter)) {
							filter209.Dispose();
							filter209 = null;
						}
						
						filter209 = (SpeedSkater)filter;
					}
					
					return filter209; 
				}
				// Second SpeedSkater, built with 562.
				case (EffectType)(562): {
					if(get && filter210 == null)
						filter210 = new SpeedSkater(effectType);
					
					if(!get) {
						if(filter210 != null && !filter210.Equals(filter)) {
							filter210.Dispose();
							filter210 = null;
						}
						
						filter210 = (SpeedSkater)filter;
					}
					
					return filter210; 
				}
				// Third SpeedSkater, built with 563.
				case (EffectType)(563): {
					if(get && filter211 == null)
						filter211 = new SpeedSkater(effectType);
					
					if(!get) {
						if(filter211 != null && !filter211.Equals(filter)) {
							filter211.Dispose();
							filter211 = null;
						}
						
						filter211 = (SpeedSkater)filter;
					}
					
					return filter211; 
				}
				// Sphere slot.
				case (EffectType)(564): {
					if(get && filter212 == null)
						filter212 = new Sphere();
					
					if(!get) {
						if(filter212 != null && !filter212.Equals(filter)) {
							filter212.Dispose();
							filter212 = null;
						}
						
						filter212 = (Sphere)filter;
					}
					
					return filter212; 
				}
				// RenleZa.SpinBlur for 565; 566 and 567 are unhandled.
				case (EffectType)(565): {
					if(get && filter213 == null)
						filter213 = new RenleZa.SpinBlur();
					
					if(!get) {
						if(filter213 != null && !filter213.Equals(filter)) {
							filter213.Dispose();
							filter213 = null;
						}
						
						filter213 = (RenleZa.SpinBlur)filter;
					}
					
					return filter213; 
				}
				// Squares for 568. Values 569 to 578 have no case.
				case (EffectType)(568): {
					if(get && filter214 == null)
						filter214 = new Squares();
					
					if(!get) {
						if(filter214 != null && !filter214.Equals(filter)) {
							filter214.Dispose();
							filter214 = null;
						}
						
						filter214 = (Squares)filter;
					}
					
					return filter214; 
				}
				// StarLens slot.
				case (EffectType)(579): {
					if(get && filter215 == null)
						filter215 = new StarLens();
					
					if(!get) {
						if(filter215 != null && !filter215.Equals(filter)) {
							filter215.Dispose();
							filter215 = null;
						}
						
						filter215 = (StarLens)filter;
					}
					
					return filter215; 
				}
				// Stars slot.
				case (EffectType)(580): {
					if(get && filter216 == null)
						filter216 = new Stars();
					
					if(!get) {
						if(filter216 != null && !filter216.Equals(filter)) {
							filter216.Dispose();
							filter216 = null;
						}
						
						filter216 = (Stars)filter;
					}
					
					return filter216; 
				}
				// Second Stripes, built with 581.
				case (EffectType)(581): {
					if(get && filter217 == null)
						filter217 = new Stripes(effectType);
					
					if(!get) {
						if(filter217 != null && !filter217.Equals(filter)) {
							filter217.Dispose();
							filter217 = null;
						}
						
						filter217 = (Stripes)filter;
					}
					
					return filter217; 
				}
				// Sixth TomSlaughter, built with 582; 583 is unhandled.
				case (EffectType)(582): {
					if(get && filter218 == null)
						filter218 = new TomSlaughter(effectType);
					
					if(!get) {
						if(filter218 != null && !filter218.Equals(filter)) {
							filter218.Dispose();
							filter218 = null;
						}
						
						filter218 = (TomSlaughter)filter;
					}
					
					return filter218; 
				}
				// Second RotateChannels, built with 584.
				case (EffectType)(584): {
					if(get && filter219 == null)
						filter219 = new RenleZa.RotateChannels(effectType);
					
					if(!get) {
						if(filter219 != null && !filter219.Equals(filter)) {
							filter219.Dispose();
							filter219 = null;
						}
						
						filter219 = (RenleZa.RotateChannels)filter;
					}
					
					return filter219; 
				}
				// RotateChannels built with 585.
				case (EffectType)(585): {
					if(get && filter220 == null)
						filter220 = new RenleZa.RotateChannels(effectType);
					
					if(!get) {
						if(filter220 != null && !filter220.Equals(filter)) {
							filter220.Dispose();
							filter220 = null;
						}
						
						filter220 = (RenleZa.RotateChannels)filter;
					}
					
					return filter220; 
				}
				// RotateChannels built with 586.
				case (EffectType)(586): {
					if(get && filter221 == null)
						filter221 = new RenleZa.RotateChannels(effectType);
					
					if(!get) {
						if(filter221 != null && !filter221.Equals(filter)) {
							filter221.Dispose();
							filter221 = null;
						}
						
						filter221 = (RenleZa.RotateChannels)filter;
					}
					
					return filter221; 
				}
				// RotateChannels built with 587.
				case (EffectType)(587): {
					if(get && filter222 == null)
						filter222 = new RenleZa.RotateChannels(effectType);
					
					if(!get) {
						if(filter222 != null && !filter222.Equals(filter)) {
							filter222.Dispose();
							filter222 = null;
						}
						
						filter222 = (RenleZa.RotateChannels)filter;
					}
					
					return filter222; 
				}
				// Last RotateChannels, built with 588.
				case (EffectType)(588): {
					if(get && filter223 == null)
						filter223 = new RenleZa.RotateChannels(effectType);
					
					if(!get) {
						if(filter223 != null && !filter223.Equals(filter)) {
							filter223.Dispose();
							filter223 = null;
						}
						
						filter223 = (RenleZa.RotateChannels)filter;
					}
					
					return filter223; 
				}
				// Swirl for 589; 590 has no case.
				case (EffectType)(589): {
					if(get && filter224 == null)
						filter224 = new Swirl();
					
					if(!get) {
						if(filter224 != null && !filter224.Equals(filter)) {
							filter224.Dispose();
							filter224 = null;
						}
						
						filter224 = (Swirl)filter;
					}
					
					return filter224; 
				}
				// TechnoDots built with 591; 633 holds another.
				case (EffectType)(591): {
					if(get && filter225 == null)
						filter225 = new TechnoDots(effectType);
					
					if(!get) {
						if(filter225 != null && !filter225.Equals(filter)) {
							filter225.Dispose();
							filter225 = null;
						}
						
						filter225 = (TechnoDots)filter;
					}
					
					return filter225; 
				}
				// TechnoSquares built with 592; 593 is unhandled.
				case (EffectType)(592): {
					if(get && filter226 == null)
						filter226 = new TechnoSquares(effectType);
					
					if(!get) {
						if(filter226 != null && !filter226.Equals(filter)) {
							filter226.Dispose();
							filter226 = null;
						}
						
						filter226 = (TechnoSquares)filter;
					}
					
					return filter226; 
				}
				// First Tessellation, built with 594.
				case (EffectType)(594): {
					if(get && filter227 == null)
						filter227 = new Tessellation(effectType);
					
					if(!get) {
						if(filter227 != null && !filter227.Equals(filter)) {
							filter227.Dispose();
							filter227 = null;
						}
						
						filter227 = (Tessellation)filter;
					}
					
					return filter227; 
				}
				// Tessellation built with 595.
				case (EffectType)(595): {
					if(get && filter228 == null)
						filter228 = new Tessellation(effectType);
					
					if(!get) {
						if(filter228 != null && !filter228.Equals(filter)) {
							filter228.Dispose();
							filter228 = null;
						}
						
						filter228 = (Tessellation)filter;
					}
					
					return filter228; 
				}
				// Tessellation built with 596. Values 597 to 607 have no case.
				case (EffectType)(596): {
					if(get && filter229 == null)
						filter229 = new Tessellation(effectType);
					
					if(!get) {
						if(filter229 != null && !filter229.Equals(filter)) {
							filter229.Dispose();
							filter229 = null;
						}
						
						filter229 = (Tessellation)filter;
					}
					
					return filter229; 
				}
				// Texture slot.
				case (EffectType)(608): {
					if(get && filter230 == null)
						filter230 = new Texture();
					
					if(!get) {
						if(filter230 != null && !filter230.Equals(filter)) {
							filter230.Dispose();
							filter230 = null;
						}
						
						filter230 = (Texture)filter;
					}
					
					return filter230; 
				}
				// TheMatrix slot.
				case (EffectType)(609): {
					if(get && filter231 == null)
						filter231 = new TheMatrix();
					
					if(!get) {
						if(filter231 != null && !filter231.Equals(filter)) {
							filter231.Dispose();
							filter231 = null;
						}
						
						filter231 = (TheMatrix)filter;
					}
					
					return filter231; 
				}
				// RenleZa.Threshold slot.
				case (EffectType)(610): {
					if(get && filter232 == null)
						filter232 = new RenleZa.Threshold();
					
					if(!get) {
						if(filter232 != null && !filter232.Equals(filter)) {
							filter232.Dispose();
							filter232 = null;
						}
						
						filter232 = (RenleZa.Threshold)filter;
					}
					
					return filter232; 
				}
				// ThresholdLines, a separate type from Threshold.
				case (EffectType)(611): {
					if(get && filter233 == null)
						filter233 = new ThresholdLines();
					
					if(!get) {
						if(filter233 != null && !filter233.Equals(filter)) {
							filter233.Dispose();
							filter233 = null;
						}
						
						filter233 = (ThresholdLines)filter;
					}
					
					return filter233; 
				}
				// TileReflection slot.
				case (EffectType)(612): {
					if(get && filter234 == null)
						filter234 = new TileReflection();
					
					if(!get) {
						if(filter234 != null && !filter234.Equals(filter)) {
							filter234.Dispose();
							filter234 = null;
						}
						
						filter234 = (TileReflection)filter;
					}
					
					return filter234; 
				}
				// TimeWarp for 613. Values 614 to 629 have no case.
				case (EffectType)(613): {
					if(get && filter235 == null)
						filter235 = new TimeWarp();
					
					if(!get) {
						if(filter235 != null && !filter235.Equals(filter)) {
							filter235.Dispose();
							filter235 = null;
						}
						
						filter235 = (TimeWarp)filter;
					}
					
					return filter235; 
				}
				// Second RenleZa.Gradient, built with 630.
				case (EffectType)(630): {
					if(get && filter236 == null)
						filter236 = new RenleZa.Gradient(effectType);
					
					if(!get) {
						if(filter236 != null && !filter236.Equals(filter)) {
							filter236.Dispose();
							filter236 = null;
						}
						
						filter236 = (RenleZa.Gradient)filter;
					}
					
					return filter236; 
				}
				// TridemK slot.
				case (EffectType)(631): {
					if(get && filter237 == null)
						filter237 = new TridemK();
					
					if(!get) {
						if(filter237 != null && !filter237.Equals(filter)) {
							filter237.Dispose();
							filter237 = null;
						}
						
						filter237 = (TridemK)filter;
					}
					
					return filter237; 
				}
				// RenleZa.Twist slot.
				case (EffectType)(632): {
					if(get && filter238 == null)
						filter238 = new RenleZa.Twist();
					
					if(!get) {
						if(filter238 != null && !filter238.Equals(filter)) {
							filter238.Dispose();
							filter238 = null;
						}
						
						filter238 = (RenleZa.Twist)filter;
					}
					
					return filter238; 
				}
				// Second TechnoDots, built with 633.
				case (EffectType)(633): {
					if(get && filter239 == null)
						filter239 = new TechnoDots(effectType);
					
					if(!get) {
						if(filter239 != null && !filter239.Equals(filter)) {
							filter239.Dispose();
							filter239 = null;
						}
						
						filter239 = (TechnoDots)filter;
					}
					
					return filter239; 
				}
				// Second TechnoSquares, built with 634.
				case (EffectType)(634): {
					if(get && filter240 == null)
						filter240 = new TechnoSquares(effectType);
					
					if(!get) {
						if(filter240 != null && !filter240.Equals(filter)) {
							filter240.Dispose();
							filter240 = null;
						}
						
						filter240 = (TechnoSquares)filter;
					}
					
					return filter240; 
				}
				// TypoEffect for 635; 636 to 639 are unhandled.
				case (EffectType)(635): {
					if(get && filter241 == null)
						filter241 = new TypoEffect();
					
					if(!get) {
						if(filter241 != null && !filter241.Equals(filter)) {
							filter241.Dispose();
							filter241 = null;
						}
						
						filter241 = (TypoEffect)filter;
					}
					
					return filter241; 
				}
				// Third UnsharpMask, built with 640 and named through RenleZa here.
				case (EffectType)(640): {
					if(get && filter242 == null)
						filter242 = new RenleZa.UnsharpMask(effectType);
					
					if(!get) {
						if(filter242 != null && !filter242.Equals(filter)) {
							filter242.Dispose();
							filter242 = null;
						}
						
						filter242 = (RenleZa.UnsharpMask)filter;
					}
					
					return filter242; 
				}
				// UrbanInk slot.
				case (EffectType)(641): {
					if(get && filter243 == null)
						filter243 = new UrbanInk();
					
					if(!get) {
						if(filter243 != null && !filter243.Equals(filter)) {
							filter243.Dispose();
							filter243 = null;
						}
						
						filter243 = (UrbanInk)filter;
					}
					
					return filter243; 
				}
				// RenleZa.Correlation is the only slot of its type but still receives 642. Values
				// 643 to 673 follow with no case.
				case (EffectType)(642): {
					if(get && filter244 == null)
						filter244 = new RenleZa.Correlation(effectType);
					
					if(!get) {
						if(filter244 != null && !filter244.Equals(filter)) {
							filter244.Dispose();
							filter244 = null;
						}
						
						filter244 = (RenleZa.Correlation)filter;
					}
					
					return filter244; 
				}
				// Vignette slot.
				case (EffectType)(674): {
					if(get && filter245 == null)
						filter245 = new Vignette();
					
					if(!get) {
						if(filter245 != null && !filter245.Equals(filter)) {
							filter245.Dispose();
							filter245 = null;
						}
						
						filter245 = (Vignette)filter;
					}
					
					return filter245; 
				}
				// Ninth Polaroid, built with 675.
				case (EffectType)(675): {
					if(get && filter246 == null)
						filter246 = new Polaroid(effectType);
					
					if(!get) {
						if(filter246 != null && !filter246.Equals(filter)) {
							filter246.Dispose();
							filter246 = null;
						}
						
						filter246 = (Polaroid)filter;
					}
					
					return filter246; 
				}
				// Tenth Polaroid, built with 676.
				case (EffectType)(676): {
					if(get && filter247 == null)
						filter247 = new Polaroid(effectType);
					
					if(!get) {
						if(filter247 != null && !filter247.Equals(filter)) {
							filter247.Dispose();
							filter247 = null;
						}
						
						filter247 = (Polaroid)filter;
					}
					
					return filter247; 
				}
				// Seventh and last TomSlaughter, built with 677.
				case (EffectType)(677): {
					if(get && filter248 == null)
						filter248 = new TomSlaughter(effectType);
					
					if(!get) {
						if(filter248 != null && !filter248.Equals(filter)) {
							filter248.Dispose();
							filter248 = null;
						}
						
						filter248 = (TomSlaughter)filter;
					}
					
					return filter248; 
				}
				// WaterDrop slot.
				case (EffectType)(678): {
					if(get && filter249 == null)
						filter249 = new WaterDrop();
					
					if(!get) {
						if(filter249 != null && !filter249.Equals(filter)) {
							filter249.Dispose();
							filter249 = null;
						}
						
						filter249 = (WaterDrop)filter;
					}
					
					return filter249; 
				}
				// WaterDrops, a separate type from WaterDrop.
				case (EffectType)(679): {
					if(get && filter250 == null)
						filter250 = new WaterDrops();
					
					if(!get) {
						if(filter250 != null && !filter250.Equals(filter)) {
							filter250.Dispose();
							filter250 = null;
						}
						
						filter250 = (WaterDrops)filter;
					}
					
					return filter250; 
				}
				// Watermark slot.
				case (EffectType)(680): {
					if(get && filter251 == null)
						filter251 = new Watermark();
					
					if(!get) {
						if(filter251 != null && !filter251.Equals(filter)) {
							filter251.Dispose();
							filter251 = null;
						}
						
						filter251 = (Watermark)filter;
					}
					
					return filter251; 
				}
				// WaterReflection slot.
				case (EffectType)(681): {
					if(get && filter252 == null)
						filter252 = new WaterReflection();
					
					if(!get) {
						if(filter252 != null && !filter252.Equals(filter)) {
							filter252.Dispose();
							filter252 = null;
						}
						
						filter252 = (WaterReflection)filter;
					}
					
					return filter252; 
				}
				// Second Engraved, built with 682.
				case (EffectType)(682): {
					if(get && filter253 == null)
						filter253 = new Engraved(effectType);
					
					if(!get) {
						if(filter253 != null && !filter253.Equals(filter)) {
							filter253.Dispose();
							filter253 = null;
						}
						
						filter253 = (Engraved)filter;
					}
					
					return filter253; 
				}
				// RenleZa.Waves slot.
				case (EffectType)(683): {
					if(get && filter254 == null)
						filter254 = new RenleZa.Waves();
					
					if(!get) {
						if(filter254 != null && !filter254.Equals(filter)) {
							filter254.Dispose();
							filter254 = null;
						}
						
						filter254 = (RenleZa.Waves)filter;
					}
					
					return filter254; 
				}
				// WetFloorReflection for 684; 685 is unhandled.
				case (EffectType)(684): {
					if(get && filter255 == null)
						filter255 = new WetFloorReflection();
					
					if(!get) {
						if(filter255 != null && !filter255.Equals(filter)) {
							filter255.Dispose();
							filter255 = null;
						}
						
						filter255 = (WetFloorReflection)filter;
					}
					
					return filter255; 
				}
				// Whisky1 to Whisky6 are six distinct types, each with its own field and cast.
				case (EffectType)(686): {
					if(get && filter256 == null)
						filter256 = new Whisky1();
					
					if(!get) {
						if(filter256 != null && !filter256.Equals(filter)) {
							filter256.Dispose();
							filter256 = null;
						}
						
						filter256 = (Whisky1)filter;
					}
					
					return filter256; 
				}
				// Whisky2 slot.
				case (EffectType)(687): {
					if(get && filter257 == null)
						filter257 = new Whisky2();
					
					if(!get) {
						if(filter257 != null && !filter257.Equals(filter)) {
							filter257.Dispose();
							filter257 = null;
						}
						
						filter257 = (Whisky2)filter;
					}
					
					return filter257; 
				}
				// Whisky3 slot.
				case (EffectType)(688): {
					if(get && filter258 == null)
						filter258 = new Whisky3();
					
					if(!get) {
						if(filter258 != null && !filter258.Equals(filter)) {
							filter258.Dispose();
							filter258 = null;
						}
						
						filter258 = (Whisky3)filter;
					}
					
					return filter258; 
				}
				// Whisky4 slot.
				case (EffectType)(689): {
					if(get && filter259 == null)
						filter259 = new Whisky4();
					
					if(!get) {
						if(filter259 != null && !filter259.Equals(filter)) {
							filter259.Dispose();
							filter259 = null;
						}
						
						filter259 = (Whisky4)filter;
					}
					
					return filter259; 
				}
				// Whisky5 slot.
				case (EffectType)(690): {
					if(get && filter260 == null)
						filter260 = new Whisky5();
					
					if(!get) {
						if(filter260 != null && !filter260.Equals(filter)) {
							filter260.Dispose();
							filter260 = null;
						}
						
						filter260 = (Whisky5)filter;
					}
					
					return filter260; 
				}
				// Whisky6 slot.
				case (EffectType)(691): {
					if(get && filter261 == null)
						filter261 = new Whisky6();
					
					if(!get) {
						if(filter261 != null && !filter261.Equals(filter)) {
							filter261.Dispose();
							filter261 = null;
						}
						
						filter261 = (Whisky6)filter;
					}
					
					return filter261; 
				}
				// WillyBrandt slot.
				case (EffectType)(692): {
					if(get && filter262 == null)
						filter262 = new WillyBrandt();
					
					if(!get) {
						if(filter262 != null && !filter262.Equals(filter)) {
							filter262.Dispose();
							filter262 = null;
						}
						
						filter262 = (WillyBrandt)filter;
					}
					
					return filter262; 
				}
				// Wind slot.
				case (EffectType)(693): {
					if(get && filter263 == null)
						filter263 = new Wind();
					
					if(!get) {
						if(filter263 != null && !filter263.Equals(filter)) {
							filter263.Dispose();
							filter263 = null;
						}
						
						filter263 = (Wind)filter;
					}
					
					return filter263; 
				}
				// Sixth and last ChannelFilter, built with 694.
				case (EffectType)(694): {
					if(get && filter264 == null)
						filter264 = new ChannelFilter(effectType);
					
					if(!get) {
						if(filter264 != null && !filter264.Equals(filter)) {
							filter264.Dispose();
							filter264 = null;
						}
						
						filter264 = (ChannelFilter)filter;
					}
					
					return filter264; 
				}
				// YesWeCan slot.
				case (EffectType)(695): {
					if(get && filter265 == null)
						filter265 = new YesWeCan();
					
					if(!get) {
						if(filter265 != null && !filter265.Equals(filter)) {
							filter265.Dispose();
							filter265 = null;
						}
						
						filter265 = (YesWeCan)filter;
					}
					
					return filter265; 
				}
				// RenleZa.ZoomBlur for 696. Values 697 to 699 have no case.
				case (EffectType)(696): {
					if(get && filter266 == null)
						filter266 = new RenleZa.ZoomBlur();
					
					if(!get) {
						if(filter266 != null && !filter266.Equals(filter)) {
							filter266.Dispose();
							filter266 = null;
						}
						
						filter266 = (RenleZa.ZoomBlur)filter;
					}
					
					return filter266; 
				}
				// Honeycomb slot.
				case (EffectType)(700): {
					if(get && filter267 == null)
						filter267 = new Honeycomb();
					
					if(!get) {
						if(filter267 != null && !filter267.Equals(filter)) {
							filter267.Dispose();
							filter267 = null;
						}
						
						filter267 = (Honeycomb)filter;
					}
					
					return filter267; 
				}
				// Rays slot.
				case (EffectType)(701): {
					if(get && filter268 == null)
						filter268 = new Rays();
					
					if(!get) {
						if(filter268 != null && !filter268.Equals(filter)) {
							filter268.Dispose();
							filter268 = null;
						}
						
						filter268 = (Rays)filter;
					}
					
					return filter268; 
				}
				// RetroSquares slot.
				case (EffectType)(702): {
					if(get && filter269 == null)
						filter269 = new RetroSquares();
					
					if(!get) {
						if(filter269 != null && !filter269.Equals(filter)) {
							filter269.Dispose();
							filter269 = null;
						}
						
						filter269 = (RetroSquares)filter;
					}
					
					return filter269; 
				}
				// Fifties slot.
				case (EffectType)(703): {
					if(get && filter270 == null)
						filter270 = new Fifties();
					
					if(!get) {
						if(filter270 != null && !filter270.Equals(filter)) {
							filter270.Dispose();
							filter270 = null;
						}
						
						filter270 = (Fifties)filter;
					}
					
					return filter270; 
				}
				// Movie slot.
				case (EffectType)(704): {
					if(get && filter271 == null)
						filter271 = new Movie();
					
					if(!get) {
						if(filter271 != null && !filter271.Equals(filter)) {
							filter271.Dispose();
							filter271 = null;
						}
						
						filter271 = (Movie)filter;
					}
					
					return filter271; 
				}
				// Rain slot.
				case (EffectType)(705): {
					if(get && filter272 == null)
						filter272 = new Rain();
					
					if(!get) {
						if(filter272 != null && !filter272.Equals(filter)) {
							filter272.Dispose();
							filter272 = null;
						}
						
						filter272 = (Rain)filter;
					}
					
					return filter272; 
				}
				// Rainbow slot.
				case (EffectType)(706): {
					if(get && filter273 == null)
						filter273 = new Rainbow();
					
					if(!get) {
						if(filter273 != null && !filter273.Equals(filter)) {
							filter273.Dispose();
							filter273 = null;
						}
						
						filter273 = (Rainbow)filter;
					}
					
					return filter273; 
				}
				// Snow slot.
				case (EffectType)(707): {
					if(get && filter274 == null)
						filter274 = new Snow();
					
					if(!get) {
						if(filter274 != null && !filter274.Equals(filter)) {
							filter274.Dispose();
							filter274 = null;
						}
						
						filter274 = (Snow)filter;
					}
					
					return filter274; 
				}
				// CornerPin slot.
				case (EffectType)(708): {
					if(get && filter275 == null)
						filter275 = new CornerPin();
					
					if(!get) {
						if(filter275 != null && !filter275.Equals(filter)) {
							filter275.Dispose();
							filter275 = null;
						}
						
						filter275 = (CornerPin)filter;
					}
					
					return filter275; 
				}
				// MeshWarp serves 709, the highest handled value.
				case (EffectType)(709): {
					if(get && filter276 == null)
						filter276 = new MeshWarp();
					
					if(!get) {
						if(filter276 != null && !filter276.Equals(filter)) {
							filter276.Dispose();
							filter276 = null;
						}
						
						filter276 = (MeshWarp)filter;
					}
					
					return filter276; 
				}

				// Any value without a case lands here. A get returns null and a set stores
				// nothing, disposes nothing and leaves the passed filter with the caller.
				default: {
					return null; 
				}
			}
		}
	}
}
