/*
 * Stores a snapshot of one kind of plot state, tagged by action: layout colors, the x and y
 * ranges, or the expression list with its check marks. Each constructor fills only its own fields,
 * and the rest keep their defaults.
 */
namespace GraphingLibrary
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class History
    {
        public HisAction action;
        public double startX = 0.0;
        public double endX = 0.0;
        public double startY = 0.0;
        public double endY = 0.0;
        public Color[] colors = null;
        public string[] expressions = null;
        public bool[] expressions_checked = null;

        /// <summary>
        /// Leaves action at LAYOUT, the enum's zero value, with every array null.
        /// </summary>
        public History()
        {
        }

        public History(Color[] colors)
        {
            this.action = HisAction.LAYOUT;
            this.Colors = colors;
        }

        public History(double startX, double endX, double startY, double endY)
        {
            this.action = HisAction.PLOTTER;
            this.startX = startX;
            this.endX = endX;
            this.startY = startY;
            this.endY = endY;
        }

        public History(CheckedListBox listFunctions)
        {
            this.action = HisAction.EXPRESSIONS;
            // Both arrays take the item count, so an empty list yields empty arrays.
            this.expressions = new string[listFunctions.Items.Count];
            this.expressions_checked = new bool[listFunctions.Items.Count];
            for (int i = 0; i < this.expressions.Length; i++)
            {
                this.expressions[i] = listFunctions.Items[i].ToString();
                this.expressions_checked[i] = listFunctions.CheckedIndices.Contains(i);
            }
        }

        public Color[] Colors
        {
            set
            {
                // Copies into a new array so later edits to the caller's array do not alter the
                // snapshot; a null value throws.
                this.colors = new Color[value.Length];
                for (int i = 0; i < this.colors.Length; i++)
                {
                    this.colors[i] = value[i];
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
