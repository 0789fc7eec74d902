/*
 * Edits, in place, the palette list that Init receives, and keeps a copy in clone so Cancel can
 * put it back. selectedIndex is the shared cursor: the currentPalette getter reads the palette at
 * that index, and the list box, name box, count slider, color grid and linear preview all show
 * that palette. UpdatePaletteList rebuilds the list box and then refreshes every other view, while
 * UpdateColorsAndNames rebuilds only the grid. SetColor and SetMonochromaticPalette change colors,
 * and the updating flag stops the grid and slider handlers from running again on values the code
 * writes itself. Init must run after the constructor and before the form is shown, because
 * paletteList stays null until then.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RenleZa;
using RenleZa.Controls;
using ColorSpace;

using AdobeColorPicker;


namespace Velnefen
{
    public partial class PalettesForm : Form
    {
        /// <summary>
        /// Backing field for currentPalette. When selectedIndex is out of range, the getter returns
        /// whatever palette was last stored here.
        /// </summary>
        private MyPalette _currentPalette;
        /// <summary>
        /// The caller's own list, not a copy. Every edit made in the form lands in it at once.
        /// </summary>
        private MyPaletteList paletteList;
        /// <summary>
        /// Copy taken in Init. btnCancel_Click pours it back into paletteList to undo the session's
        /// edits.
        /// </summary>
        private MyPaletteList clone = new MyPaletteList();
        /// <summary>
        /// Index into paletteList of the palette being edited. UpdatePaletteList clamps it and
        /// copies it into listPalettes.SelectedIndex, so the two stay in step.
        /// </summary>
        public int selectedIndex = -1;
        /// <summary>
        /// Index passed to Init. Cancel restores selectedIndex to it.
        /// </summary>
        public int orgSelectedIndex = -1;
        /// <summary>
        /// This form only ever sets the flag to true: when the list, a palette's colors or its
        /// names change through a handler, and through UpdatePaletteList(true). Init calls
        /// UpdatePaletteList(false), so merely opening the form leaves it false.
        /// </summary>
        public bool updateList;
        /// <summary>
        /// Created on the first click in the color column and reused by later clicks through its
        /// Init call.
        /// </summary>
        private ColorPickerForm colorPickerForm;
        // true while SetColor writes the row's cells, which CellValueChanged then leaves alone
        private bool updating;

        public PalettesForm()
        {
            InitializeComponent();

            new SortTabIndex().Sort(this);
            RenleZa.Utility.GetIcon(FormMain.staticVariables, this, EffectType.ASE_COLOR_PALETTES);
            toolStripMain.Renderer = new FlatRenderer();
        }

        /// <summary>
        /// Sets every localized caption first, then takes the list and snapshots it, then shows it.
        /// A null list is accepted: clone stays empty and the list-based handlers do nothing.
        /// </summary>
        public void Init(MyPaletteList list, int listIndex)
        {
            int lang = FormMain.staticVariables.language;

            colorPaletteLinear.Init(true, FormMain.staticVariables);

            btnNew.ToolTipText = LP.Name(lang, EffectType.ASE_NEW);
            btnOpenAll.ToolTipText = LP.Name(lang, EffectType.ASE_OPEN_ALL);
            btnSaveAll.ToolTipText = LP.Name(lang, EffectType.ASE_SAVE_ALL);
            btnOpenASE.ToolTipText = LP.Name(lang, EffectType.ASE_OPEN_ASE);
            btnSaveASE.ToolTipText = LP.Name(lang, EffectType.ASE_SAVE_ASE);
            btnReload.ToolTipText = LP.Name(lang, EffectType.ASE_RELOAD);

            btnRandom.ToolTipText = LP.Name(lang, EffectType.ASE_RANDOM);

            btnCancel.Text = LP.Text(lang, LanguageItem.CANCEL);
            btnHelp.Text = LP.Text(lang, LanguageItem.HELP);

            trackColorCount.Init(lang, LanguageItem.COUNT, 1, 100, 1);
            lblPaletteName.Text = LP.Text(lang, LanguageItem.PALETTE_NAME);
            chkMonochromatic.Text = LP.Text(lang, LanguageItem.MONOCHROMATIC);
            lblMoveUp.Text = LP.Name(lang, EffectType.ASE_UP);
            lblMoveDown.Text = LP.Name(lang, EffectType.ASE_DOWN);
            lblRemove.Text = LP.Name(lang, EffectType.ASE_REMOVE);

            // Placeholder only. UpdatePaletteList replaces it with the real count.
            lblPaletteCount.Text = LP.Text(lang, LanguageItem.TOTAL_NUMBER_OF_PALETTES) + ": 0";

            ColumnColor.HeaderText = LP.Text(lang, LanguageItem.COLOR);
            ColumnName.HeaderText = LP.Text(lang, LanguageItem.NAME);

            this.Text = LP.Name(lang, EffectType.ASE_COLOR_PALETTES);

            // copy list
            paletteList = list;
            if (paletteList != null)
            {
                clone.Populate(paletteList);
            }

            // Both indexes start at the caller's index, so Cancel can return to it.
            this.selectedIndex = orgSelectedIndex = listIndex;

            // Passes false so that showing the list does not count as a change.
            UpdatePaletteList(false);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            FormMain.ShowHelp(EffectType.ASE_COLOR_PALETTES);
        }

        /// <summary>
        /// Reads the palette at selectedIndex on every access, so it follows swaps, removals and
        /// reloads without any caching step.
        /// </summary>
        private MyPalette currentPalette
        {
            get
            {
                if (paletteList != null && paletteList.Count > 0 && selectedIndex >= 0 && selectedIndex < paletteList.Count)
                {
                    _currentPalette = paletteList.GetPalette(selectedIndex);
                }
                return _currentPalette;
            }
        }

        /// <summary>
        /// The list box items are just the integers 0..Count-1 added by UpdatePaletteList. The item
        /// index is used to look up the palette, and that palette is painted as a color strip.
        /// </summary>
        private void listPalettes_DrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                if (paletteList == null)
                    return;

                MyPalette p = paletteList.GetPalette(e.Index);
                if (p != null)
                {
                    Rectangle r = e.Bounds;
                    // One pixel is taken off the height so neighbouring strips keep a visible gap
                    // at ItemHeight 22.
                    ColorPaletteLinear.PaintPalette(e.Graphics, new Rectangle(r.X, r.Y, r.Width, r.Height - 1), p, false);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        private void btnOpenASE_Click(object sender, EventArgs e)
        {
            try
            {
                if (paletteList != null)
                {
                    // openFileDialog is shared with btnOpenAll_Click, so the filter is set again
                    // on every open.
                    openFileDialog.Filter = "Adobe Swatch Exchange (*.ase)|*.ase";
                    if (openFileDialog.ShowDialog() == DialogResult.OK && openFileDialog.FileName.Length > 0)
                    {
                        MyPalette p = ASEFile.Open(openFileDialog.FileName, FormMain.staticVariables);
                        if (p != null)
                        {
                            paletteList.InsertPalette(p);
                            // After the insert the selection moves to index 0, and
                            // UpdatePaletteList refreshes every view and sets updateList.
                            selectedIndex = 0;
                            UpdatePaletteList(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void btnSaveASE_Click(object sender, EventArgs e)
        {
            if (paletteList != null && paletteList.Count > 0)
            {
                saveFileDialog.Filter = "Adobe Swatch Exchange (*.ase)|*.ase";
                if (saveFileDialog.ShowDialog() == DialogResult.OK && saveFileDialog.FileName.Length > 0)
                {
                    // Uses the list box's selection. UpdatePaletteList and
                    // listPalettes_SelectedIndexChanged keep it equal to selectedIndex.
                    ASEFile.Save(saveFileDialog.FileName, paletteList.GetPalette(listPalettes.SelectedIndex), FormMain.staticVariables);
                }
            }
        }

        private void btnOpenAll_Click(object sender, EventArgs e)
        {
            try
            {
                if (paletteList != null)
                {
                    openFileDialog.Filter = "XML (*.xml)|*.xml";
                    if (openFileDialog.ShowDialog() == DialogResult.OK && openFileDialog.FileName.Length > 0)
                    {
                        // The load only happens after the user confirms in an OK/Cancel box.
                        if (MessageBox.Show(this, LP.Text(FormMain.staticVariables.language, LanguageItem.THIS_ACTION_WILL), FormMain.staticVariables.settings.NAME_VERSION, MessageBoxButtons.OKCancel) == DialogResult.OK)
                        {
                            paletteList.OpenXML(openFileDialog.FileName, FormMain.staticVariables);
                            selectedIndex = 0;
                            UpdatePaletteList(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void btnSaveAll_Click(object sender, EventArgs e)
        {
            try
            {
                if (paletteList != null && paletteList.Count > 0)
                {
                    saveFileDialog.Filter = "XML (*.xml)|*.xml";
                    if (saveFileDialog.ShowDialog() == DialogResult.OK && saveFileDialog.FileName.Length > 0)
                    {
                        paletteList.SaveXML(saveFileDialog.FileName, FormMain.staticVariables);
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(this, ex);
            }
        }

        private void listPalettes_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // UpdatePaletteList sets listPalettes.SelectedIndex to a value already stored in
                // selectedIndex, so this return skips a second refresh; UpdatePaletteList does its
                // own refresh.
                if (selectedIndex == listPalettes.SelectedIndex)
                    return;

                // Unchecking before the slider is set below means the ValueChanged it raises
                // cannot rebuild the newly selected palette in monochrome. CheckedChanged does
                // nothing on uncheck.
                chkMonochromatic.Checked = false;

                selectedIndex = listPalettes.SelectedIndex;
                if (paletteList != null && currentPalette != null)
                {
                    UpdateColorsAndNames();
                    txtPaletteName.Text = currentPalette.Groupname;
                    trackColorCount.Value = currentPalette.Count;
                    colorPaletteLinear.Palette = currentPalette;
                    colorPaletteLinear.Invalidate();
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        private void trackColorCount_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // updating is set while UpdatePaletteList only shows the count. Without it the
                // Count setter and the monochrome rebuild would run on a palette that was merely
                // selected.
                if (updating || currentPalette == null)
                    return;

                // Resizes the palette on every slider step. The list box and updateList are
                // refreshed only on mouse up.
                currentPalette.Count = trackColorCount.Value;
                if (chkMonochromatic.Checked)
                {
                    // With monochrome on, the resized palette is rebuilt from its first color, so
                    // new slots fit the brightness ramp.
                    SetMonochromaticPalette(currentPalette, currentPalette.Colors[0]);
                }
                UpdateColorsAndNames();
                colorPaletteLinear.Invalidate();
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            try
            {
                // The confirmation is asked for before the null check. With no list, confirming
                // does nothing.
                if (MessageBox.Show(this, LP.Text(FormMain.staticVariables.language, LanguageItem.THIS_ACTION_WILL), FormMain.staticVariables.settings.NAME_VERSION, MessageBoxButtons.OKCancel) == DialogResult.OK && paletteList != null)
                {
                    paletteList.Reload();
                    selectedIndex = 0;
                    UpdatePaletteList(true);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            try
            {
                if (paletteList != null)
                {
                    // create new palette with five colors
                    // Five greys in steps of 64: 0, 64, 128, 192, then White (255) rather than
                    // 256. UpdatePaletteList fills the name box once the new palette is selected.
                    paletteList.InsertPalette(new Color[] { Color.Black, Color.FromArgb(64, 64, 64), Color.FromArgb(128, 128, 128), Color.FromArgb(192, 192, 192), Color.White }, MyPalette.DefaultPaletteName());
                    selectedIndex = 0;
                    UpdatePaletteList(true);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // This also runs when the code itself sets the name box on selection, which writes
                // back the name just read.
                if (currentPalette == null)
                    return;

                currentPalette.Groupname = txtPaletteName.Text;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        /// <summary>
        /// Ends a slider drag: rebuilds the list box so its strips match the new count, and marks
        /// the list changed.
        /// </summary>
        private void trackColorCount_SliderMouseUp(object sender, EventArgs e)
        {
            UpdatePaletteList(true);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                if (paletteList != null && paletteList.Count > 0)
                {
                    // Afterwards UpdatePaletteList clamps selectedIndex into the shorter list. For
                    // example, removing index 2 of 3 palettes leaves selectedIndex 1.
                    paletteList.RemoveAt(selectedIndex);
                    UpdatePaletteList(true);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (paletteList != null && paletteList.Count > 1 && selectedIndex > 0)
                {
                    // The selection follows the moved palette. For example, selectedIndex 2 swaps
                    // with 1 and then becomes 1.
                    paletteList.Swap(selectedIndex, selectedIndex - 1);
                    selectedIndex--;

                    UpdatePaletteList(true);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            try
            {
                // The list box holds one item per palette, so Items.Count - 1 is the last palette
                // index.
                if (paletteList != null && paletteList.Count > 1 && selectedIndex < listPalettes.Items.Count - 1)
                {
                    paletteList.Swap(selectedIndex, selectedIndex + 1);
                    selectedIndex++;
                    UpdatePaletteList(true);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        // update listbox
        private void UpdatePaletteList(bool listChanged)
        {
            try
            {
                listPalettes.Items.Clear();
                if (paletteList != null)
                {
                    for (int i = 0; i < paletteList.Count; i++)
                    {
                        listPalettes.Items.Add(i);
                    }

                    // Keeps the index valid after removals or a shorter loaded list. For example,
                    // 5 with 3 palettes becomes 2.
                    selectedIndex = RenleZa.Utility.Clamp(selectedIndex, 0, listPalettes.Items.Count - 1);
                    // This raises listPalettes_SelectedIndexChanged, which returns at once because
                    // the indexes already match. The refresh below does that work instead.
                    listPalettes.SelectedIndex = selectedIndex;

                    lblPaletteCount.Text = LP.Text(FormMain.staticVariables.language, LanguageItem.TOTAL_NUMBER_OF_PALETTES) + ": " + paletteList.Count;
                }
                else
                {
                    lblPaletteCount.Text = LP.Text(FormMain.staticVariables.language, LanguageItem.TOTAL_NUMBER_OF_PALETTES) + ": 0";
                }

                if (currentPalette != null)
                {
                    UpdateColorsAndNames();
                    txtPaletteName.Text = currentPalette.Groupname;
                    // The slider shows the selected palette's count; that is no resize, so a
                    // checked Monochromatic box does not rebuild the palette.
                    updating = true;
                    trackColorCount.Value = currentPalette.Count;
                    updating = false;
                    colorPaletteLinear.Palette = currentPalette;
                    colorPaletteLinear.Invalidate();
                }

                if (listChanged)
                    updateList = true;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(null, ex);
            }
        }

        private void btnRandom_Click(object sender, EventArgs e)
        {
            try
            {
                // Reads the list box's selection rather than selectedIndex. The two are kept
                // equal.
                int pIndex = listPalettes.SelectedIndex;
                if (paletteList != null && pIndex >= 0 && pIndex < listPalettes.Items.Count)
                {
                    MyPalette p = paletteList.GetPalette(pIndex);
                    if (p != null)
                    {
                        int count = p.Count;
                        if (count > 0)
                        {
                            // A new Random is created on each click and shared by all the colors
                            // of that click.
                            Random random = new Random();

                            if (chkMonochromatic.Checked)
                            {
                                // Monochrome mode uses a single random color as the base of the
                                // whole ramp.
                                SetMonochromaticPalette(p, PMS.RandomColor(random, false));
                            }
                            else
                            {
                                for (int j = 0; j < count; j++)
                                {
                                    // Otherwise each slot gets its own random color. Count and
                                    // names are left as they are.
                                    p.Colors[j] = PMS.RandomColor(random, false);
                                }
                            }

                            UpdateColorsAndNames();
                            listPalettes.Invalidate();
                            colorPaletteLinear.Invalidate();
                            updateList = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (paletteList != null)
                {
                    // Puts back the palettes captured in Init, discarding every edit made through
                    // the form.
                    paletteList.Populate(clone);
                }
                selectedIndex = orgSelectedIndex;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }

            // Sets the result and closes whether or not the restore raised an error.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void colorPaletteLinear_PaletteChanged(object sender, EventArgs e)
        {
            try
            {
                if (currentPalette == null)
                    return;

                // Skipped when ColorIndex is -1, since that value cannot index Colors. Otherwise
                // the color just edited in the preview becomes the base of the ramp.
                if (chkMonochromatic.Checked && colorPaletteLinear.ColorIndex != -1)
                {
                    SetMonochromaticPalette(currentPalette, currentPalette.Colors[colorPaletteLinear.ColorIndex]);
                    colorPaletteLinear.Invalidate();
                }

                UpdateColorsAndNames();
                listPalettes.Invalidate();
                updateList = true;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        // update table
        private void UpdateColorsAndNames()
        {
            // Rebuilds the grid from scratch. Each row has six cells in column order: swatch, hex,
            // R, G, B and name.
            try
            {
                if (currentPalette == null)
                    return;

                dataGridColors.Rows.Clear();

                for (int j = 0; j < currentPalette.Count; j++)
                {
                    DataGridViewRow row = new DataGridViewRow();
                    DataGridViewCell cellColor = new DataGridViewTextBoxCell();
                    // The swatch cell has no text. Its back colors show the color, and
                    // SelectionBackColor matches it so a selected row still shows its swatch.
                    cellColor.Value = "";
                    cellColor.Style.BackColor = currentPalette.Colors[j];
                    cellColor.Style.SelectionBackColor = currentPalette.Colors[j];
                    row.Cells.Add(cellColor);

                    cellColor = new DataGridViewTextBoxCell();
                    cellColor.Value = ColorSpaceConverter.Color2HEX(currentPalette.Colors[j]);
                    row.Cells.Add(cellColor);
                    cellColor = new DataGridViewTextBoxCell();
                    // The channels are stored as strings because dataGridColors_CellValueChanged
                    // casts every cell value to string before parsing.
                    cellColor.Value = currentPalette.Colors[j].R.ToString();
                    row.Cells.Add(cellColor);
                    cellColor = new DataGridViewTextBoxCell();
                    cellColor.Value = currentPalette.Colors[j].G.ToString();
                    row.Cells.Add(cellColor);
                    cellColor = new DataGridViewTextBoxCell();
                    cellColor.Value = currentPalette.Colors[j].B.ToString();
                    row.Cells.Add(cellColor);

                    cellColor = new DataGridViewTextBoxCell();
                    cellColor.Value = currentPalette.Names[j];
                    row.Cells.Add(cellColor);

                    dataGridColors.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        private void dataGridColors_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Column 0 is the read-only swatch. updating is true while SetColor writes cells 1
                // to 4, and each of those writes would otherwise come back here.
                if (updating || currentPalette == null || e.ColumnIndex == 0)
                    return;

                string strValue = (string)dataGridColors.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                strValue = strValue.Trim();

                // HEX
                if (e.ColumnIndex == 1)
                {
                    if (strValue.Length > 0)
                    {
                        try
                        {
                            // Zero strings of one to six digits mean black explicitly. Any other
                            // text whose parsed color has R, G and B all 0 is ignored below and
                            // the color is kept.
                            if (strValue == "0" || strValue == "00" || strValue == "000" || strValue == "0000" || strValue == "00000" || strValue == "000000")
                            {
                                SetColor(Color.Black, e.RowIndex);
                            }
                            else
                            {
                                Color c = ColorSpaceConverter.HEX2Color(strValue);
                                if (c.R != 0 || c.G != 0 || c.B != 0)
                                {
                                    SetColor(c, e.RowIndex);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MyMsgBox.ErrorBoxDev(ex);
                        }
                    }
                }
                // RGB
                else if (e.ColumnIndex == 2 || e.ColumnIndex == 3 || e.ColumnIndex == 4)
                {
                    if (strValue.Length > 0)
                    {
                        try
                        {
                            // All three channel cells are read, not just the edited one. Text that
                            // is not a number makes int.Parse throw, and a value outside 0..255
                            // such as 300 makes Color.FromArgb throw; the catch below reports it
                            // and leaves the palette unchanged.
                            Color newColor = Color.FromArgb((int)int.Parse((string)dataGridColors.Rows[e.RowIndex].Cells[2].Value), (int)int.Parse((string)dataGridColors.Rows[e.RowIndex].Cells[3].Value), (int)int.Parse((string)dataGridColors.Rows[e.RowIndex].Cells[4].Value));
                            SetColor(newColor, e.RowIndex);
                        }
                        catch (Exception ex)
                        {
                            MyMsgBox.ErrorBoxDev(ex);
                        }
                    }
                }
                // NAME
                else if (e.ColumnIndex == 5)
                {
                    string name = strValue;
                    // The trimmed text is stored as the color's name. An empty name is stored as
                    // well.
                    currentPalette.SetColorName(e.RowIndex, name);
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        private void dataGridColors_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Only swatch clicks open the picker. RowIndex is -1 for header clicks, and that
                // case is skipped.
                if (currentPalette != null && e.ColumnIndex == 0 && e.RowIndex >= 0)
                {
                    Color orgColor = currentPalette.Colors[e.RowIndex];
                    if (colorPickerForm == null)
                    {
                        colorPickerForm = new ColorPickerForm(orgColor, FormMain.staticVariables);
                    }
                    else
                    {
                        colorPickerForm.Init(FormMain.staticVariables, orgColor);
                    }

                    if (colorPickerForm.ShowDialog() == DialogResult.OK)
                    {
                        Color resultingColor = colorPickerForm.PrimaryColor;
                        // Only R, G and B are compared, so a picked color that differs just in
                        // alpha is not applied.
                        if (resultingColor.R != orgColor.R || resultingColor.G != orgColor.G || resultingColor.B != orgColor.B)
                        {
                            SetColor(resultingColor, e.RowIndex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        // set a new color, the monochromatic way if checked
        private void SetColor(Color newColor, int rowIndex)
        {
            // Set for the whole method so the cell writes below do not re-enter
            // dataGridColors_CellValueChanged.
            updating = true;
            try
            {
                if (chkMonochromatic.Checked)
                {
                    // In monochrome mode the new color becomes the base of the entire palette, so
                    // the whole grid is rebuilt rather than one row.
                    SetMonochromaticPalette(currentPalette, newColor);
                    UpdateColorsAndNames();
                }
                else
                {
                    dataGridColors.Rows[rowIndex].Cells[0].Style.BackColor = newColor;
                    dataGridColors.Rows[rowIndex].Cells[0].Style.SelectionBackColor = newColor;
                    currentPalette.Colors[rowIndex] = newColor;

                    // update other fields
                    dataGridColors.Rows[rowIndex].Cells[1].Value = ColorSpaceConverter.Color2HEX(newColor);
                    dataGridColors.Rows[rowIndex].Cells[2].Value = newColor.R.ToString();
                    dataGridColors.Rows[rowIndex].Cells[3].Value = newColor.G.ToString();
                    dataGridColors.Rows[rowIndex].Cells[4].Value = newColor.B.ToString();
                }
                colorPaletteLinear.Invalidate();
                listPalettes.Invalidate();
                updateList = true;
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
            // Placed after the catch so the flag is cleared even when a step fails.
            updating = false;
        }

        private void chkMonochromatic_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Only checking the box rebuilds the palette, from its first color. Unchecking
                // leaves the colors as they are.
                if (currentPalette != null && chkMonochromatic.Checked && currentPalette.Count > 0)
                {
                    SetMonochromaticPalette(currentPalette, currentPalette.Colors[0]);
                    UpdateColorsAndNames();
                    listPalettes.Invalidate();
                    colorPaletteLinear.Invalidate();
                    updateList = true;
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// Builds a brightness ramp that keeps the base color's hue and saturation and discards its
        /// brightness. Slot j gets brightness (j+1)/count: with count 4 this gives 0.25, 0.5, 0.75
        /// and 1.0, and with count 1 the single color has brightness 1.0. Names are not touched.
        /// </summary>
        private void SetMonochromaticPalette(MyPalette myPalette, Color baseColor)
        {
            try
            {
                if (myPalette != null)
                {
                    int count = myPalette.Count;
                    if (count > 0)
                    {
                        HSB baseHSB = ColorSpaceConverter.RGB2HSB(baseColor);
                        for (int j = 0; j < count; j++)
                        {
                            myPalette.Colors[j] = ColorSpaceConverter.HSB2RGB(baseHSB.H, baseHSB.S, (double)(j + 1) / (double)count);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// Copies the grid's current row order back into the palette. Each swatch's back color and
        /// each row's name cell are written to the matching slot, so the palette order follows the
        /// rows as they now stand.
        /// </summary>
        private void dataGridColors_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                if (currentPalette != null)
                {
                    for (int j = 0; j < dataGridColors.Rows.Count; j++)
                    {
                        // The swatch back color is taken as the color, not the hex or RGB text,
                        // since UpdateColorsAndNames and SetColor keep the two in step.
                        currentPalette.Colors[j] = dataGridColors.Rows[j].Cells[0].Style.BackColor;
                        currentPalette.SetColorName(j, (string)dataGridColors.Rows[j].Cells[5].Value);
                    }
                    listPalettes.Invalidate();
                    colorPaletteLinear.Invalidate();
                    updateList = true;
                }
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }
    }
}
