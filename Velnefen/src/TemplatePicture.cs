/*
 * Draws a scaled preview of a template's document in an owner-painted control. Painting does
 * nothing until a TemplateForm is assigned; then it fills the background, optionally draws the
 * main document's background layer, and draws the form's own document on top, each scaled to the
 * control's width. Exceptions raised while painting are shown in a developer error box instead of
 * propagating.
 */
using RenleZa;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Velnefen
{
	public class TemplatePicture : Control
	{
		private Container components;

		private TemplateForm form;

		private LayerBackGround layerBackGround = new LayerBackGround();

		public TemplateForm FormTemplate
		{
			set
			{
				form = value;
			}
		}

		public TemplatePicture()
		{
			InitializeComponent();
			new SortTabIndex().Sort(this);
			// With Opaque and AllPaintingInWmPaint, OnPaint must cover the whole client area
			// itself, which the background fill does first.
			SetStyle(ControlStyles.Opaque | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			_ = GetType().Assembly;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			Name = "TemplatePicture";
			Size = new Size(136, 132);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			if (form == null)
			{
				return;
			}
			Graphics graphics = pe.Graphics;
			graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
			graphics.PixelOffsetMode = PixelOffsetMode.Half;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			try
			{
				Rectangle clientRectangle = ClientRectangle;
				Document doc = form.MainForm.doc;
				((Filter)layerBackGround).Draw(graphics, (RectangleF)clientRectangle, (GraphicsPath)null, 0f);
				// The main document's background layer appears only when the template is not
				// creating a new image.
				if (!form.CreateNewImage && doc != null)
				{
					Layer layer = doc.lm.bgNode.Layer;
					// Zoom is a percentage of the image width: a 136-pixel control over a
					// 680-pixel image gives 20.
					layer.DrawRasterLayer(graphics, clientRectangle, (float)clientRectangle.Width * 100f / (float)layer.rasterImg.Width, false, true, doc.lm.bgNode.Opacity, false);
				}
				doc = form.Doc;
				if (doc != null)
				{
					doc.DrawLayers(graphics, clientRectangle, new Point(0, 0), (float)clientRectangle.Width * 100f / (float)doc.Width, false, true, false, false, false, false, true);
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
	}
}
