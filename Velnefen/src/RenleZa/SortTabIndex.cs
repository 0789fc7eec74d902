using System.Collections.Generic;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// Gives the controls of a form a tab order that follows the layout: top to bottom, and left
    /// to right within a row, inside every container.
    /// </summary>
    public class SortTabIndex
    {
        public void Sort(Control parent)
        {
            List<Control> controls = new List<Control>();
            foreach (Control c in parent.Controls)
                controls.Add(c);
            controls.Sort(delegate(Control a, Control b)
            {
                return a.Top != b.Top ? a.Top.CompareTo(b.Top) : a.Left.CompareTo(b.Left);
            });
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].TabIndex = i;
                if (controls[i].Controls.Count > 0)
                    Sort(controls[i]);
            }
        }
    }
}
