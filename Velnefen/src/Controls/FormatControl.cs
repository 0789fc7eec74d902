using System;
using System.Drawing;
using System.Windows.Forms;

using RenleZa;
using RenleZa.Controls;

namespace Velnefen.Controls
{
    /// <summary>
    /// The Format tab of the selection tabs: the fore and back colour of the text being edited
    /// (the back colour serves its background and outline), and the colour and width of the
    /// brush the paint tools use (the current layer's pen).
    /// </summary>
    public class FormatControl : UserControl
    {
        FormMain formMain;
        TextControl textControl;
        public ColorAndPicker colorText, colorBack, colorBrush;
        public MyTrackbar trackWidth;
        bool updating;

        public FormatControl(FormMain formMain, TextControl textControl)
        {
            this.formMain = formMain;
            this.textControl = textControl;
            int language = ToolTipForm.staticVariables.language;
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Fill;
            colorText = AddColor(panel, LP.Text(language, LanguageItem.TextColor));
            colorBack = AddColor(panel, LP.Text(language, LanguageItem.BackgroundColor));
            colorBrush = AddColor(panel, LP.Text(language, LanguageItem.Brush));
            trackWidth = new MyTrackbar();
            trackWidth.Init(language, LanguageItem.Width, 1, 100, formMain.brushSize);
            trackWidth.ValueChanged += new EventHandler(Format_Changed);
            panel.Controls.Add(trackWidth);
            Controls.Add(panel);
        }

        private ColorAndPicker AddColor(FlowLayoutPanel panel, string name)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Margin = new Padding(6, 8, 0, 0);
            label.Text = name;
            ColorAndPicker colorAndPicker = new ColorAndPicker();
            colorAndPicker.Init(ToolTipForm.staticVariables);
            colorAndPicker.ColorChanged += new EventHandler(Format_Changed);
            panel.Controls.Add(label);
            panel.Controls.Add(colorAndPicker);
            return colorAndPicker;
        }

        /// <summary>
        /// Shows the colours of the text being edited and of the current layer's pen.
        /// </summary>
        public void UpdateControl()
        {
            if (formMain.doc == null)
            {
                return;
            }
            updating = true;
            TextTool textTool = textControl.textTool;
            if (textTool != null)
            {
                colorText.Color = textTool.ForeColor;
                colorBack.Color = textTool.BackColor;
            }
            colorBrush.Color = formMain.doc.lm.layer.brushPen.Color;
            trackWidth.Value = formMain.brushSize;
            updating = false;
        }

        /// <summary>
        /// Puts the colour changed into the text or the pen. The width is the paint tools' brush
        /// size, kept in the pen too.
        /// </summary>
        private void Format_Changed(object sender, EventArgs e)
        {
            if (updating || formMain.doc == null)
            {
                return;
            }
            TextTool textTool = textControl.textTool;
            BrushPen brushPen = formMain.doc.lm.layer.brushPen;
            if (sender == colorText && textTool != null)
            {
                textTool.ForeColor = colorText.Color;
            }
            else if (sender == colorBack && textTool != null)
            {
                textTool.BackColor = colorBack.Color;
            }
            else if (sender == colorBrush)
            {
                brushPen.Color = colorBrush.Color;
            }
            else if (sender == trackWidth)
            {
                brushPen.Width = formMain.brushSize = trackWidth.Value;
            }
            textControl.RefreshFilter();
        }
    }
}
