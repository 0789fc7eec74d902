/*
 * Converts between a PSD file and a Velnefen document. Open loads a PsdFile, turns its resolution
 * into pixels per inch and picks a background: the first layer if it fills the canvas, the
 * composite image if there are no layers, or a blank image. It then adds each remaining PSD layer
 * as a floating vector node, merging a layer with the clipping layer just above it through
 * BlendMask. Save builds a PsdFile from the flattened document plus one layer per node.
 * SavePsdFlatImage and SavePsdLayer copy BGRA bitmap memory into planar R, G, B, A byte arrays.
 */
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PhotoshopFile
{
	public class MyPsdFile
	{
		public MyPsdFile()
		{

		}

		/// <summary>
		/// Resets the progress bar to a total once the layer count is known: with 3 layers the
		/// total is 2 + 3 = 5, one step for the background, one for document init and one per loop
		/// pass.
		/// </summary>
		public static void Open(Velnefen.Document doc, int language)
		{
			doc.InitProgressBar(5);

			PsdFile psdFile = new PsdFile();
			psdFile.Load(doc.Path, doc);

			// Resolution
			var psdReso = psdFile.Resolution;
			float docHRes = psdReso.HRes;
			float docVRes = psdReso.VRes;
			// Pixels per centimeter become pixels per inch, for example 28.35 px/cm * 2.54 = 72
			// dpi, because doc.SetResolution is fed inch-based values.
			if (psdReso.HResUnit == ResolutionInfo.ResUnit.PxPerCent)
				docHRes *= 2.54f;
			if (psdReso.VResUnit == ResolutionInfo.ResUnit.PxPerCent)
				docVRes *= 2.54f;

			// Layer
			int layerCount = psdFile.Layers.Count;

			int startLayer = 0;

			Bitmap bgLayer = null;

			// Background Layer
			string layerName = LP.Text(language, LanguageItem.Background);
			bool visible = true;
			int opacity = 100;

			doc.InitProgressBar(layerCount < 2 ? 2 : 2 + layerCount);

			// The background comes from the flat composite when there are no layers. It comes from
			// layer 0 when that is the only layer or covers exactly Columns x Rows at the origin.
			// Otherwise it is a blank canvas.
			if (layerCount == 0)
			{
				bgLayer = ImageDecoder.DecodeImage(psdFile);
			}
			else
			{
				var psdLayer0 = psdFile.Layers[0];
				var psdLayer0Rect = psdLayer0.Rect;
				if (layerCount == 1 || (psdLayer0Rect.X == 0 && psdLayer0Rect.Y == 0 && psdLayer0Rect.Width == psdFile.Columns && psdLayer0Rect.Height == psdFile.Rows))
				{
					bgLayer = ImageDecoder.DecodeImage(psdLayer0);
					if (bgLayer != null)
					{
						layerName = psdLayer0.Name;
						visible = psdLayer0.Visible;
						opacity = Opacity(psdLayer0);
						startLayer = 1;
					}
				}
			}
			if (bgLayer == null)
			{
				bgLayer = MyImage.NewImage(psdFile.Columns, psdFile.Rows, docHRes, docVRes);
			}
			doc.IncrementProgressBar();

			Velnefen.Layer			bgLayer2 = new Velnefen.Layer(doc, LayerType.Raster, bgLayer);
			Velnefen.LayerNode		bgNode = new Velnefen.LayerNode(doc, bgLayer2.ID, startLayer == 0 ? LP.Text(language, LanguageItem.Background) : psdFile.Layers[0].Name, false, -1, visible, opacity);
			doc.lm.SetBgNode(bgLayer2, bgNode);

			doc.SetResolution(docHRes, docVRes);
			doc.Init();
			doc.IncrementProgressBar();

			// Add new layers
			if (layerCount < 2)
				return;

			// Each layer is wrapped in its own try, so one undecodable layer is reported and the
			// rest still load.
			for (int i = startLayer; i < layerCount; i++)
			{
				try
				{
					Layer psdLayer = psdFile.Layers[i];
					if (psdLayer != null)
					{
						// Layers with no pixel area are skipped, but they still advance the
						// progress bar.
						if (psdLayer.Rect.Width * psdLayer.Rect.Height > 0)
						{
							Bitmap psdLayerImg = ImageDecoder.DecodeImage(psdLayer);
							if (psdLayerImg != null)
							{
								// Clipping?
								if (!psdLayer.Clipping && i + 1 < layerCount && psdFile.Layers[i + 1].Clipping)
								{
									try
									{
										Bitmap blendMask = null;

										Bitmap psdLayerImg2 = ImageDecoder.DecodeImage(psdFile.Layers[i + 1]);
										if (psdLayerImg2 != null)
											blendMask = BlendMask(psdLayerImg, psdLayer.Rect, psdLayerImg2, psdFile.Layers[i + 1].Rect);

										if (blendMask != null)
										{
											SetNode(doc, psdLayer, blendMask, true);
											SetNode(doc, psdLayer, psdLayerImg, false);
											SetNode(doc, psdFile.Layers[i + 1], psdLayerImg2, false);
											i++;
										}
										else
										{
											SetNode(doc, psdLayer, psdLayerImg, psdLayer.Visible);
										}
									}
									catch (System.Exception ex)
									{
										MyMsgBox.ErrorBoxDev(ex);
									}
								}
								else
								{
									// Clipping layers that have no base to merge with are added
									// hidden.
									SetNode(doc, psdLayer, psdLayerImg, !psdLayer.Clipping && psdLayer.Visible);
								}
							}
						}
					}
					doc.IncrementProgressBar();
				}
				catch (System.Exception ex)
				{
					MyMsgBox.ErrorBoxDev(ex);
				}
			}
		}

		/// <summary>
		/// Returns a copy of the base layer's frame whose colors come from the clipped layer and
		/// whose alpha comes from the base layer's pixels. Any exception yields null. Both images
		/// are mapped into a common space through their rects: with maskRect.X = 10 and
		/// clippedRect.X = 4, mask column 0 reads clipped column 6.
		/// </summary>
		unsafe static Bitmap BlendMask(Bitmap maskImg, System.Drawing.Rectangle maskRect, Bitmap clippedImg, System.Drawing.Rectangle clippedRect)
		{
			Bitmap blendImg;

			try
			{
				if (maskImg == null || clippedImg == null)
					return null;

				blendImg = MyImage.NewImage(maskImg);

				int width = maskImg.Width;
				int height = maskImg.Height;

				BitmapData clippedData = clippedImg.LockBits(new System.Drawing.Rectangle(0, 0, clippedImg.Width, clippedImg.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				BitmapData blendData = blendImg.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				BitmapData maskData = maskImg.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

				// blendImg and maskImg are walked with the same row padding, so blendImg must have
				// the mask's width, height and 32bpp format.
				int stride2 = maskData.Stride - width * 4;

				byte* pClipped = (byte*)clippedData.Scan0.ToPointer();
				byte* pBlend = (byte*)blendData.Scan0.ToPointer();
				byte* pMask = (byte*)maskData.Scan0.ToPointer();

				for (int y = 0; y < height; y++)
				{
					int y2 = y + maskRect.Y - clippedRect.Y;
					if (y2 >= 0 && y2 < clippedImg.Height)
					{
						for (int x = 0; x < width; x++)
						{
							int x2 = x + maskRect.X - clippedRect.X;
							if (x2 >= 0 && x2 < clippedImg.Width)
							{
								{
									byte* p = pClipped + y2 * clippedData.Stride + x2 * 4;
									pBlend[2] = p[2];
									pBlend[1] = p[1];
									pBlend[0] = p[0];
									// Alpha is calculated with RGB + alpha
									byte a = (byte)(255 - (0.2125f * pMask[2] + 0.7154f * pMask[1] + 0.0721f * pMask[0]));
									if (pMask[3] < a)
										a = pMask[3];	// Alpha of BlendMode Img can't be bigger than mask alpha
									pBlend[3] = a;
								}
							}
							pBlend += 4;
							pMask += 4;
						}
					}
					else
					{
						// Rows outside the clipped image are skipped whole, and both pointers
						// still advance one row so they stay aligned with y.
						pBlend += width * 4;
						pMask += width * 4;
					}
					pBlend += stride2;
					pMask += stride2;
				}

				clippedImg.UnlockBits(clippedData);
				blendImg.UnlockBits(blendData);
				maskImg.UnlockBits(maskData);
			}
			catch
			{
				blendImg = null;
			}

			return blendImg;
		}

		/// <summary>
		/// The node name gets the readable blend mode in parentheses unless the key is "norm", for
		/// example "Shadow (multiply)". The node's selection is placed at the PSD layer's origin
		/// with the bitmap's size.
		/// </summary>
		static void SetNode(Velnefen.Document doc, Layer psdLayer, Bitmap floatingImg, bool visible)
		{
			var	node = doc.lm.NewNodeOnTop(new Velnefen.Layer(doc, LayerType.Vector, null, floatingImg), psdLayer.Name + (psdLayer.BlendModeKey == "norm" ? "" : " (" + GetBlendMode(psdLayer.BlendModeKey) + ")"), false, -1, visible, Opacity(psdLayer));
			node.interpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
			node.Angle = 0;
			node.shapeType = ShapeType.Pencil;
			node.UpdateSelection(new System.Drawing.RectangleF(psdLayer.Rect.X, psdLayer.Rect.Y, floatingImg.Width, floatingImg.Height), false);
		}

		/// <summary>
		/// Adds a mask bitmap as a hidden, fully opaque node named after its owning layer and
		/// positioned at the mask's rect.
		/// </summary>
		static void SetNode(Velnefen.Document doc, Layer.Mask mask, Bitmap floatingImg)
		{
			var node = doc.lm.NewNodeOnTop(new Velnefen.Layer(doc, LayerType.Vector, null, floatingImg), mask.Layer.Name + " (mask)", false, -1, false, 100);
			node.interpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
			node.Angle = 0;
			node.shapeType = ShapeType.Pencil;
			node.UpdateSelection(new System.Drawing.RectangleF(mask.Rect.X, mask.Rect.Y, floatingImg.Width, floatingImg.Height), false);
		}

		static void AddGroup(Velnefen.Document doc, Layer psdLayer)
		{
			var group = new Velnefen.Layer(doc, LayerType.Group, null);
			doc.lm.NewNodeOnTop(group, psdLayer.Name, true, -1, true, 100);
		}

		public static void Save(Velnefen.Document doc, string name)
		{
			// Four fixed steps (header, composite, background layer, final write) plus one per
			// node.
			doc.InitProgressBar(4 + doc.lm.nodeCount);

			PsdFile file = new PsdFile();
			Bitmap bgImg = doc.lm.bgLayer.rasterImg;

			// Registration info
			if (Velnefen.ToolTipForm.staticVariables.regType == RegistrationType.Unregistered)
			{
				Bitmap oldBg = (Bitmap)bgImg.Clone();
				// If drawing on the copy fails, nothing is written and the method returns.
				if (!Watermarker.Draw(oldBg, true))
					return;
				bgImg = oldBg;
			}

			int width = bgImg.Width;
			int height = bgImg.Height;

			file.Rows = height;
			file.Columns = width;
			file.Channels = 4;
			file.ColorMode = PsdFile.ColorModes.RGB;
			file.Depth = 8;

			// PSD resolution
			ResolutionInfo tempResolution = new ResolutionInfo();
			tempResolution.HeightUnit = ResolutionInfo.Unit.In;
			tempResolution.WidthUnit = ResolutionInfo.Unit.In;
			tempResolution.HResUnit = ResolutionInfo.ResUnit.PxPerInch;
			tempResolution.VResUnit = ResolutionInfo.ResUnit.PxPerInch;
			// The cast to short drops any fraction, so 72.6 dpi is stored as 72.
			tempResolution.HRes = (short)doc.HorizontalResolution;
			tempResolution.VRes = (short)doc.VerticalResolution;
			file.Resolution = tempResolution;

			bool compress = false;
			if (compress)
				file.ImageCompression = ImageCompression.Rle;
			else
				file.ImageCompression = ImageCompression.Raw;

			// Planar storage with one array per channel, each width * height bytes and indexed y *
			// width + x.
			file.ImageData = new byte[file.Channels][];
			for (int i = 0; i < file.Channels; i++)
				file.ImageData[i] = new byte[width * height];

			doc.IncrementProgressBar();

			// Draw Image
			if (doc.lm.nodeCount > 0)
			{
				Bitmap drawImg = doc.lm.GetFlatImage();
				bool valid = true;

				// Registration info
				if (Velnefen.ToolTipForm.staticVariables.regType == RegistrationType.Unregistered)
					valid = Watermarker.Draw(drawImg, true);

				// If drawing fails, the composite arrays keep their freshly allocated zero bytes.
				if (valid)
					SavePsdFlatImage(file, drawImg);
				Utility.DisposeImage(ref drawImg);
			}
			else
			{
				SavePsdFlatImage(file, bgImg);
			}
			doc.IncrementProgressBar();

			// Save nodes as layers
			SavePsdLayer(file, new System.Drawing.Rectangle(0, 0, bgImg.Width, bgImg.Height), doc.lm.bgNode.Name, doc.lm.bgNode.Opacity, doc.lm.bgNode.Visible, bgImg);
			doc.IncrementProgressBar();
			for (int i = 0; i < doc.lm.nodeCount; i++)
			{
				try
				{
					var node = doc.lm.nodes[i];
					var layer = node.Layer;
					// Visibility comes from NodeAndGroupVisible rather than node.Visible.
					bool visible = doc.lm.NodeAndGroupVisible(i);
					if (layer.IsRaster)
					{
						// Get raster image
						Bitmap temp = layer.rasterImg;
						System.Drawing.Rectangle imgRect = new System.Drawing.Rectangle(0, 0, temp.Width, temp.Height);

						// Registration info
						if (Velnefen.ToolTipForm.staticVariables.regType == RegistrationType.Unregistered)
						{
							temp = (Bitmap)layer.rasterImg.Clone();
							if (Watermarker.Draw(temp, true))
								SavePsdLayer(file, imgRect, node.Name, node.Opacity, visible, temp);
							Utility.DisposeImage(ref temp);
						}
						else
						{
							SavePsdLayer(file, imgRect, node.Name, node.Opacity, visible, temp);
						}
					}
					else if (layer.IsVector)
					{
						int originalOpacity = node.Opacity;
						// The vector is rendered with the node's opacity at 100, and the original
						// value is written as the PSD layer opacity instead.
						if (originalOpacity != 100)
							node.Opacity = 100;

						try
						{
							Bitmap temp1 = null;
							var imgRect = node.ConvertVectorToFloatingImage(ref temp1, bgImg.HorizontalResolution, bgImg.VerticalResolution);
							// Registration info
							if (temp1 != null)
							{
								bool valid = true;
								if (Velnefen.ToolTipForm.staticVariables.regType == RegistrationType.Unregistered)
									valid = Watermarker.Draw(temp1, true);
								if (valid)
									SavePsdLayer(file, imgRect, node.Name, originalOpacity, visible, temp1);
								Utility.DisposeImage(ref temp1);
							}
						}
						catch
						{ }

						// Runs after the inner catch, so the node's opacity is restored even when
						// conversion throws.
						if (originalOpacity != 100)
							node.Opacity = originalOpacity;
					}
				}
				catch { }
				doc.IncrementProgressBar();
			}

			// Dispose stamp
			if (Velnefen.ToolTipForm.staticVariables.regType == RegistrationType.Unregistered)
				Utility.DisposeImage(ref bgImg);

			// Write result to a file.
			file.Save(name);
			doc.IncrementProgressBar();
		}

		/// <summary>
		/// GDI+ 32bppArgb memory is ordered B, G, R, A, so byte 2 goes to channel 0 (red) and byte
		/// 0 to channel 2 (blue). A null bitmap leaves ImageData untouched.
		/// </summary>
		unsafe static void SavePsdFlatImage(PsdFile psdFile, Bitmap bm)
		{
			if (bm == null)
				return;

			int width = bm.Width;
			int height = bm.Height;

			BitmapData bmData = bm.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			int stride = bmData.Stride - width * 4;
			
			byte* scan0 = (byte*)bmData.Scan0.ToPointer();
			for (int y = 0; y < height; y++)
			{
				int rowOffset = y * width;

				for (int x = 0; x < width; x++)
				{
					int dataOffset = rowOffset + x;

					psdFile.ImageData[0][dataOffset] = scan0[2];
					psdFile.ImageData[1][dataOffset] = scan0[1];
					psdFile.ImageData[2][dataOffset] = scan0[0];
					psdFile.ImageData[3][dataOffset] = scan0[3];

					scan0 += 4;
				}
				// Skips any padding at the end of each locked row; the planar arrays themselves
				// have none.
				scan0 += stride;
			}

			bm.UnlockBits(bmData);
		}

		/// <summary>
		/// The layer takes its origin from rect and its size from the bitmap. Percent opacity is
		/// scaled to 0..255, for example 50 -&gt; 50 * 255 / 100 = 127, which Opacity maps back to
		/// 50.
		/// </summary>
		unsafe static void SavePsdLayer(PsdFile psdFile, System.Drawing.Rectangle rect, string name, int opacity, bool visible, Bitmap bm)
		{
			if (bm == null)
				return;

			int width = bm.Width;
			int height = bm.Height;

			Layer layer = new Layer(psdFile);
			layer.Rect = new System.Drawing.Rectangle(rect.X, rect.Y, width, height);
			layer.Name = name;
			if (opacity == 100)
				layer.Opacity = 255;
			else
				layer.Opacity = (byte)(opacity * 255 / 100);
			layer.Visible = visible;
			layer.MaskData = new Layer.Mask(layer);
			layer.BlendingRangesData = new Layer.BlendingRanges(layer);
			layer.BlendModeKey = "norm";

			// Creates channel IDs -1 (alpha) and 0..2 (R, G, B). They are fetched back through
			// SortedChannels below, so each Channel constructor must attach itself to layer.
			for (short c = -1; c < 3; c++)
			{
				Layer.Channel channel = new Layer.Channel(c, layer);

				channel.ImageCompression = ImageCompression.Raw;
				channel.ImageData = new byte[width * height];
			}

			BitmapData bmData = bm.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			int stride = bmData.Stride - width * 4;

			var chan0data = layer.SortedChannels[0].ImageData;
			var chan1data = layer.SortedChannels[1].ImageData;
			var chan2data = layer.SortedChannels[2].ImageData;
			var chanAdata = layer.SortedChannels[-1].ImageData;

			var scan0 = (byte*)bmData.Scan0.ToPointer();
			for (int y = 0; y < height; y++)
			{
				int rowOffset = y * width;

				for (int x = 0; x < width; x++)
				{
					int dataOffset = rowOffset + x;

					chan0data[dataOffset] = scan0[2];
					chan1data[dataOffset] = scan0[1];
					chan2data[dataOffset] = scan0[0];
					chanAdata[dataOffset] = scan0[3];

					scan0 += 4;
				}
				scan0 += stride;
			}

			bm.UnlockBits(bmData);
		}

		/// <summary>
		/// Converts 0..255 opacity to percent, rounding any fraction up: 128 -&gt; 50.196 -&gt; 51,
		/// 255 -&gt; 100, 0 -&gt; 0.
		/// </summary>
		static int Opacity(Layer psdLayer)
		{
			int opacity = 100;
			if (psdLayer.Opacity < 255)
			{
				float opacity1 = psdLayer.Opacity * 100f / 255;
				opacity = (int)opacity1;
				if (opacity1 - opacity > 0)
					opacity = System.Math.Min(100, opacity + 1);
			}
			return opacity;
		}

		/// <summary>
		/// Maps four-character PSD blend-mode keys to display names; several keys end in a space,
		/// and any unknown key gives an empty string.
		/// </summary>
		static string GetBlendMode(string blendModeKey)
		{
			if (blendModeKey == "norm")
				return "normal";
			else if (blendModeKey == "dark")
				return "darken";
			else if (blendModeKey == "lite")
				return "lighten";
			else if (blendModeKey == "hue ")
				return "hue";
			else if (blendModeKey == "sat ")
				return "saturation";
			else if (blendModeKey == "colr")
				return "color";
			else if (blendModeKey == "lum ")
				return "luminosity";
			else if (blendModeKey == "mul ")
				return "multiply";
			else if (blendModeKey == "scrn")
				return "screen";
			else if (blendModeKey == "diss")
				return "dissolve";
			else if (blendModeKey == "over")
				return "overlay";
			else if (blendModeKey == "hLit")
				return "hard light";
			else if (blendModeKey == "sLit")
				return "soft light";
			else if (blendModeKey == "diff")
				return "difference";
			else if (blendModeKey == "smud")
				return "exclusion";
			else if (blendModeKey == "div ")
				return "color dodge";
			else if (blendModeKey == "idiv")
				return "color burn";
			else if (blendModeKey == "lbrn")
				return "linear burn";
			else if (blendModeKey == "lddg")
				return "linear dodge";
			else if (blendModeKey == "vLit")
				return "vivid light";
			else if (blendModeKey == "lLit")
				return "linear light";
			else if (blendModeKey == "pLit")
				return "pin light";
			else if (blendModeKey == "hMix")
				return "hard mix";
			else
				return "";
		}
	}
}
