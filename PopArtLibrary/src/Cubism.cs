/*
 * Builds a collage of overlapping, randomly treated square pieces cut from a colour-shifted copy
 * of the source. Apply lays a grid over the image, shuffles its cells, and for each cell crops a
 * square of random size and alters its hue, saturation, gamma, bevel and perspective through
 * reusable filter instances. Each piece is then either drawn on the result, possibly rotated and
 * translucent, or stored in layerInfo when layers are exported outside preview. The thumbnail
 * methods step the cell count Int1, and all randomness comes from this.rand.
 */
namespace PopArtLibrary
{
	using RenleZa;
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	
	
	public class Cubism : Filter
	{
		
		public override void Init()
		{
			this.effectType = EffectType.PopArt_Cubism;
			
			this.info.Initialize(this.effectType, false, true, true, new IntParameter(LanguageItem.cells, 8, 2, 100, LanguageItem.pixels));
			
			this.info.ExportAsLayers = true;
		}
		
		public override IFilter Clone()
		{
			return base.Clone(new Cubism());
		}
		
		#region THUMBNAILS
		
		
		public override int GetParamCount()
		{
			return 24;
		}
		
		public override int GetParamMainIndex()
		{
			return 6;
		}
		
		public override void SetParam(int index)
		{
			// Index 0 maps to 2 cells and index 23 to 25; the main index 6 gives the default of 8.
			this.info.Int1 = 2 + index;
		}
		
		public override string GetParamName(int language, int index)
		{
			this.SetParam(index);
			return this.info.TextInt1(language, 1);
		}

		#endregion
		
		/// <summary>
		/// These helper filters are shared by all pieces; the info values each one uses are set
		/// again for a piece before it is applied.
		/// </summary>
		private RedGreenBlue redGreenBlue = new RedGreenBlue(+5, -5, -20);
		
		private GammaCorrection gammaCorrection = new GammaCorrection();
		
		private HSLCorrection hslCorrection = new HSLCorrection();
		
		private BevelEdges bevelEdges = new BevelEdges();
		
		private CornerPin cornerPin = new CornerPin();
		
		public Cubism()
		{
			this.Init();
		}
		
		public override Bitmap Apply(Bitmap srcImg)
		{
			return this.Apply(srcImg, 0);
		}
		
		public override Bitmap Apply(Bitmap srcImg, LanguageType language)
		{
			// Layers from an earlier run are dropped, so the numbers in layer names restart at 1.
			this.layerInfo.Clear();
			
			int width = srcImg.Width;
			int height = srcImg.Height;
			
			Bitmap imgResult = this.redGreenBlue.Apply(srcImg);
			
			// Pieces are cut from this copy while imgResult receives the drawings, so later pieces
			// never pick up earlier ones.
			Bitmap imgRotated = (Bitmap) imgResult.Clone();
			
			Graphics g = Graphics.FromImage(imgResult);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
			
			int count = this.info.Int1;
			
			// offsetY is the cell side, at least 8 pixels, and offsetX is the number of rows. For
			// an 800x600 image with 8 cells the side is 100 and there are 1 + 6 = 7 rows; after
			// ++count there are 9 columns, giving 63 grid points.
			float offsetY = Math.Max(8, ((float) width / count));
			int offsetX = 1 + (int) (height / offsetY);
			
			++count;
			
			Point[] points = new Point[count * offsetX];
			
			int iIndex = 0;
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < offsetX; j++)
				{
					points[iIndex] = new Point(i, j);
					++iIndex;
				}
			}
			
			// Shuffling the points randomises which piece ends up on top where pieces overlap.
			MyMath.Shuffle(points, this.rand);
			
			for (iIndex = 0; iIndex < points.Length; ++iIndex)
			{
				// Any exception while handling a piece is swallowed by the empty catch below, so
				// that piece is skipped and the loop goes on.
				try
				{
					int x = points[iIndex].X;
					int y = points[iIndex].Y;
					
					// rand.Next(100) yields 0 to 99, so a piece is between 1 and 1.99 cell sides
					// wide, centred on its cell.
					float size = offsetY * (100 + this.rand.Next(100)) / 100;
					
					float posX = Math.Max(0, x * offsetY - (size - offsetY) / 2);
					float posY = Math.Max(0, y * offsetY - (size - offsetY) / 2);
					
					// Pieces running past the right or bottom edge are pushed back inside; a piece
					// that then starts at a negative position is larger than the image and is
					// skipped.
					if (posX + size > imgRotated.Width - 1) posX = imgRotated.Width - 1 - size;
					if (posY + size > imgRotated.Height - 1) posY = imgRotated.Height - 1 - size;
					
					if (posX < 0 || posY < 0) { continue; }
					
					Bitmap imgCrop = MyImage.Clone(imgRotated, new RectangleF(posX, posY, size, size));
					
					if (imgCrop == null) { continue; }
					
					float cropX = posX;
					float cropY = posY;
					float cropRotation = 0;
					
					{
						this.hslCorrection.info.Int1 = Utility.Rand(this.rand, -10, 20);
						this.hslCorrection.info.Int2 = Utility.Rand(this.rand, -25, 35); // Saturation
						this.hslCorrection.info.Int3 = 0;
						
						this.hslCorrection.Apply(ref imgCrop);
						
						if (Utility.Rand(this.rand, 100) > 50)
						{
							if (Utility.Rand(this.rand, 100) > 25)
							{
								this.gammaCorrection.info.Int1 = Utility.Rand(this.rand, 40, 41);
							}
							else
							{
								this.gammaCorrection.info.Int1 = Utility.Rand(this.rand, 110, 31);
							}
							
							this.gammaCorrection.Apply(ref imgCrop);
						}
						
						// The bevel radius scales with the piece: one tenth of its side, but at
						// least 1 pixel.
						int radius = (int) Math.Max(1, size / 10);
						this.bevelEdges.info.Int1 = Utility.Rand(this.rand, radius, radius);
						this.bevelEdges.info.Int2 = Utility.Rand(this.rand, 1, 4);
						this.bevelEdges.info.Bool1 = true;
						
						this.bevelEdges.Apply(ref imgCrop);
						
						if (Utility.Rand(this.rand, 100) > 25)
						{
							int p1x = Utility.Rand(this.rand, 2001);
							int p2x = Utility.Rand(this.rand, 9000, 1001);
							int p1y = Utility.Rand(this.rand, 2001);
							int p2y = Utility.Rand(this.rand, 8000, 2001);
							
							this.cornerPin.SetPointF(0, p1x, p1y);
							this.cornerPin.SetPointF(1, p2x, (Utility.Rand(this.rand, 100) > 75 ? p1y : Utility.Rand(this.rand, 2001)));
							this.cornerPin.SetPointF(2, Utility.Rand(this.rand, 2001), p2y);
							this.cornerPin.SetPointF(3, Utility.Rand(this.rand, 8000, 2001), (Utility.Rand(this.rand, 100) > 75 ? p2y : Utility.Rand(this.rand, 8000, 2001)));
							
							this.cornerPin.info.Bool1 = true;
							
	                        this.cornerPin.Apply(ref imgCrop);
						}
						
						this.opacity = Utility.Rand(this.rand, 100) > 50 ? 100 : Utility.Rand(this.rand, 80, 21);
						
						if (Utility.Rand(this.rand, 100) > 50)
						{
							cropRotation = -10 + this.rand.Next(21);
							
							// In layer export mode the crop is handed to LayerInfo instead of
							// being drawn and disposed; the layer name is the localised Cubism
							// text followed by its 1-based position.
							if (this.info.ExportAsLayers && this.exportLayers && !this.isPreview)
							{
								this.layerInfo.Add(new LayerInfo(imgCrop, LP.Text((int) language, LanguageItem.Cubism) + (this.layerInfo.Count + 1).ToString(), (int) cropX, (int) cropY, cropRotation, this.opacity));
							}
							else
							{
								MyImage.CloneWithEdge2(ref imgCrop);
								// RotateGraphics sets a transform on g that places and turns the
								// piece, which is why the draw calls below use 0,0; ResetTransform
								// afterwards keeps the rotation from applying to the next piece.
								MyMath.RotateGraphics(g, new RectangleF(cropX, cropY, imgCrop.Width, imgCrop.Height), cropRotation);
								
								if (this.opacity != 100)
								{
									ImageAttributes imgAtrib = MyGraphics.GetImageAttributes(this.opacity);
									g.DrawImage(imgCrop, new Rectangle(0, 0, imgCrop.Width, imgCrop.Height), 0, 0, imgCrop.Width, imgCrop.Height, GraphicsUnit.Pixel, imgAtrib);
									imgAtrib.Dispose();
								}
								else
								{
									g.DrawImage(imgCrop, 0, 0);
								}
								
								g.ResetTransform();
								Utility.DisposeImage(ref imgCrop);
								
							}
						}
						else
						{
							if (this.info.ExportAsLayers && this.exportLayers && !this.isPreview)
							{
								this.layerInfo.Add(new LayerInfo(imgCrop, LP.Text((int) language, LanguageItem.Cubism) + (this.layerInfo.Count + 1).ToString(), (int) cropX, (int) cropY, 0, this.opacity));
							}
							else
							{
								if (this.opacity != 100)
								{
									using (ImageAttributes imgAtrib = MyGraphics.GetImageAttributes(this.opacity))
									{
										g.DrawImage(imgCrop, new Rectangle((int) cropX, (int) cropY, imgCrop.Width, imgCrop.Height), 0, 0, imgCrop.Width, imgCrop.Height, GraphicsUnit.Pixel, imgAtrib);
									}
								}
								else
								{
									g.DrawImage(imgCrop, cropX, cropY);
								}
								
								Utility.DisposeImage(ref imgCrop);
							}
						}
					}
				}
				catch
				{
				}
			}
			
			Utility.DisposeImage(ref imgRotated);
			
			return ApplyBrush(srcImg, imgResult);
		}
	}
}
