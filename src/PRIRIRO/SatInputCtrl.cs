/*
 * A WinForms control that shows how satellite inputs are set up. It shows either a single wideband
 * LNB label or a grid of satellite names and LO frequencies per input, and when the mode is 0x80 a
 * side column of two checkboxes chooses between a Quattro and a wideband input set. Callers store
 * state through setInputMode and setLOFreqs, then call setPosition, which lays the controls out
 * and rebuilds the grid in fillListView from m_mode, m_resetMode, m_loFreqs and m_ic. The fill
 * helpers write text cell by cell, joining polarity to either the names or the frequencies
 * depending on width. Choices leave the control only through InputChanged, which the checkboxes,
 * the refresh button and the edit dialog raise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace PRIRIRO
{
    public partial class SatInputCtrl : UserControl
    {
        /// <summary>
        /// True when the input area is narrow, so satellite cells carry the polarity and frequency
        /// cells drop it; only setPosition sets it.
        /// </summary>
        private bool m_showPolarWithSat = false;
        /// <summary>
        /// Mode stored by setInputMode; 0x80 selects the four-row hybrid layout in fillListView,
        /// and any other value the two-row layout.
        /// </summary>
        private byte m_mode = 0;
        /// <summary>
        /// Pixel width of the four input columns, possibly widened by setPosition; fillListView
        /// splits it into column widths.
        /// </summary>
        private uint m_inputsWith = 0;
        private LOFConfig m_loFreqs = null;
        private InputConfig m_ic = null;
        /// <summary>
        /// Reset code queried for the LO set index, satellite, group and validity; it is also
        /// handed to the edit dialog.
        /// </summary>
        private ResetDBCode m_resetMode;
        /// <summary>
        /// Switch position given to setInputMode; only getActiveLoSet reads it, and only when the
        /// device has a switch.
        /// </summary>
        private bool m_wbSwitch = false;
        /// <summary>
        /// Written by getActiveLoSet from m_ic.hasQtWbSwitch(), so it is current only after
        /// fillListView's hybrid path has run. It decides whether the checkboxes are editable and
        /// which frequencies fill the rows.
        /// </summary>
        private bool m_devWithSwitch = false;
        /// <summary>
        /// Checkbox cell in row 0 of checkBoxGridView, standing for input set 0 (Quattro).
        /// </summary>
        private DataGridViewCheckBoxCell m_qCheckBox;
        /// <summary>
        /// Checkbox cell in row 1 of checkBoxGridView, standing for input set 1 (wideband).
        /// </summary>
        private DataGridViewCheckBoxCell m_wbCheckBox;

        public SatInputCtrl(CResource resource)
        {
            try
            {
                InitializeComponent();
                CheckBoxColumn.ValueType = typeof(bool);
                CheckBoxColumn.FalseValue = false;
                CheckBoxColumn.TrueValue = true;
                CheckBoxColumn.Width = 30;
                DataGridViewRow rowC = new DataGridViewRow();
                DataGridViewRow rowWB = new DataGridViewRow();
                // CreateCells builds cells matching the grid's single checkbox column, so Cells[0]
                // below is that checkbox.
                rowC.CreateCells(checkBoxGridView);
                rowWB.CreateCells(checkBoxGridView);
                rowC.Height = 28;
                rowWB.Height = 28;
                m_qCheckBox = rowC.Cells[0] as DataGridViewCheckBoxCell;
                m_wbCheckBox = rowWB.Cells[0] as DataGridViewCheckBoxCell;
                m_qCheckBox.TrueValue = true;
                m_qCheckBox.FalseValue = false;
                m_wbCheckBox.TrueValue = true;
                m_wbCheckBox.FalseValue = false;
                checkBoxGridView.Rows.Add(rowC);
                checkBoxGridView.Rows.Add(rowWB);
                checkBoxGridView.CurrentCell = null;
                // EditOnEnter lets a single click toggle a box; fillListView later switches this
                // per device.
                checkBoxGridView.EditMode = DataGridViewEditMode.EditOnEnter;
                checkBoxGridView.Enabled = true;
                // Stays hidden until fillListView shows it for the hybrid layout.
                checkBoxGridView.Visible = false;
                 checkBoxGridView.CurrentCellDirtyStateChanged+=checkBoxGridView_CurrentCellDirtyStateChanged;
                checkBoxGridView.CellValueChanged += checkBoxGridView_CellValueChanged;
                pictureBoxA.Image = resource.get(CResource.ICON.BRACKET);
                pictureBoxB.Image = resource.get(CResource.ICON.BRACKET);
                pictureBoxQ.Image = resource.get(CResource.ICON.BRACKET);
            }
            catch (Exception)
            {
                // On any failure the partly built control is disposed and the same exception is
                // rethrown, so the caller never gets a half-initialised control.
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Checkbox choices send set 0 or 1 and the refresh button sends -1, each with satellite
        /// and group 0; the edit dialog sends its own set, satellite and group.
        /// </summary>
        public event InputSetChangeEventHandler InputChanged;

        public delegate void InputSetChangeEventHandler(int setNum, byte sat, byte group);

        /// <summary>
        /// Lays out the grid, checkbox grid and buttons from the input area's left edge and width,
        /// then refills the grid. Widths under 176 are adjusted first.
        /// </summary>
        public void setPosition(uint leftOffset, uint inputsWith)
        {
            m_inputsWith = inputsWith;
            m_showPolarWithSat = false;
            hideCtrls(true, true);
            // Example: width 170 gives a = 7, so the width becomes 176 and leftOffset moves left
            // by 3 (7 / -2 truncates to -3). Width 150 gives a = 27, so the width grows by 8 to
            // 158, leftOffset moves left by 4, and polarity is shown with the satellite names.
            if (inputsWith < 176)
            {
                int a = 177 - (int)inputsWith;
                if (a < 20)
                {
                    inputsWith = 176;
                    leftOffset = (uint)(a / -2) + leftOffset;
                }
                else
                {
                    m_showPolarWithSat = true;
                    inputsWith += 8;
                    leftOffset -= 4;
                }
                m_inputsWith = inputsWith;
            }
            // Adds 54 pixels for column 0, which holds row labels; the left edge moves 54 pixels
            // left by the same amount, so the input columns stay at leftOffset.
            int w = (int)inputsWith + 54;
            int left = (int)leftOffset - 54;

            if (left < 0)
                left = 0;

            // 32 is the checkbox grid's width. Example: leftOffset 200 and width 176 give w 230,
            // left 146 and right 418, which is within 430; beyond 430 the buttons move 6 pixels
            // left.
            int right = left + w + checkBoxGridView.Size.Width + 10;

            if (right > 430)
            {
                right -= 6;
            }

            gridView.Location = new Point(left, 0);
            gridView.Size = new Size(w, this.Height);
            // Overlaps the grid by one pixel so the checkbox column sits flush against it.
            checkBoxGridView.Location = new Point(w + left - 1, 0);
            refreshBtn.Location = new Point(right, 5);
            editBtn.Location = new Point(right, 33);
            // Only mode 0x80 gets the hybrid four-row layout with checkboxes and buttons.
            fillListView(m_mode == 0x80);
        }

        /// <summary>
        /// Nothing is refilled here, so the new mode shows in the grid only after the next
        /// setPosition call.
        /// </summary>
        public void setInputMode(byte mode, [MarshalAs(UnmanagedType.U1)]bool lnb, 
                                 byte resetMode, [MarshalAs(UnmanagedType.U1)]bool wbswitch)
        {
            m_mode = mode;
            m_resetMode.setCode(resetMode);
            m_wbSwitch = wbswitch;
            gridView.Visible = false;
            checkBoxGridView.Visible = false;
            refreshBtn.Visible = false;
            editBtn.Visible = false;
            if (lnb)
            {
                // Byte subtraction wraps, so this one test accepts modes 0x10 to 0x40: mode 0x08
                // becomes 0xF8 and fails, while 0x40 becomes 0x30 and passes.
                if ((byte)(mode - 0x10) <= 0x30)
                {
                    setSingleLnb(mode);
                }
                else
                {
                    // An LNB mode outside that range hides the whole control.
                    this.Visible = false;
                }
            }
            else
            {
                // Without an LNB the grid is shown; checkboxes and buttons return only when
                // fillListView builds the hybrid layout.
                gridView.Visible = true;
                this.Visible = true;
            }
        }

        /// <summary>
        /// m_loFreqs is read on every fill path of fillListView, so this must be called before
        /// setPosition.
        /// </summary>
        public void setLOFreqs(LOFConfig loFreqs, InputConfig ic)
        {
            m_loFreqs = loFreqs;
            m_ic = ic;
            if (ic != null)
                ic.printInputMap();
        }

        /// <summary>
        /// A checkbox edit is otherwise held until the cell is left; committing here makes
        /// CellValueChanged run as soon as the box is toggled.
        /// </summary>
        public void checkBoxGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (checkBoxGridView.IsCurrentCellDirty)
            {
                checkBoxGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        public void checkBoxGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The cell fields are re-read from the grid rows before use.
            DataGridViewCellCollection cellsQ = checkBoxGridView.Rows[0].Cells;
            m_qCheckBox = cellsQ[0] as DataGridViewCheckBoxCell;

            DataGridViewCellCollection cellsWB = checkBoxGridView.Rows[1].Cells;
            m_wbCheckBox = cellsWB[0] as DataGridViewCheckBoxCell;

            // Checking Quattro clears and unlocks the wideband box, raises set 0, then locks the
            // Quattro box so it can be released only by checking the other. Clearing the other box
            // fires this handler again for its row, but with a false value neither branch runs.
            if (e.RowIndex == 0 && m_qCheckBox.Value == m_qCheckBox.TrueValue)
            {
                m_wbCheckBox.Value = false;
                m_wbCheckBox.ReadOnly = false;
                InputSetChange(0);
                m_qCheckBox.ReadOnly = true;
            }
            // Mirror case: checking the wideband box clears and unlocks Quattro, raises set 1,
            // then locks the wideband box.
            if (e.RowIndex == 1 && m_wbCheckBox.Value == m_wbCheckBox.TrueValue)
            {
                m_qCheckBox.Value = false;
                m_qCheckBox.ReadOnly = false;
                InputSetChange(1);
                m_wbCheckBox.ReadOnly = true;
            }
        }

        private void setQuattro(byte sat)
        {
        }

        /// <summary>
        /// Single wideband LNB: modes 0x10 to 0x40 select satellite A to D.
        /// </summary>
        private void setSingleLnb(byte mode)
        {
            // Hides the Quattro and second wideband decorations so only label A and its bracket
            // remain.
            hideCtrls(true, true);
            setWideband(mode);
            this.Visible = true;
        }

        private void setWideband(byte mode)
        {
            // The high nibble picks the letter: mode 0x30 shifts to 3, and 'A' + 3 - 1 gives 'C'.
            wideLabelA.Text = "Wideband LNB\nSat " + (char)('A' + (mode >> 4) - 1);
            wideLabelA.Visible = true;
            pictureBoxA.Visible = true;
        }

        /// <summary>
        /// q hides the Quattro label and bracket; wb hides both wideband labels and both brackets.
        /// </summary>
        private void hideCtrls([MarshalAs(UnmanagedType.U1)]bool q, [MarshalAs(UnmanagedType.U1)]bool wb)
        {
            if (q)
            {
                pictureBoxQ.Visible = false;
                quattroLabel.Visible = false;
            }
            if (wb)
            {
                wideLabelA.Visible = false;
                wideLabelB.Visible = false;
                pictureBoxA.Visible = false;
                pictureBoxB.Visible = false;
            }
        }

        /// <summary>
        /// Rebuilds the grid rows: false gives two rows of 28 pixels, and true gives four rows of
        /// 14 pixels plus the checkbox grid and buttons, so both total 56 pixels.
        /// </summary>
        private void fillListView([MarshalAs(UnmanagedType.U1)]bool withHybridDesc)
        {
            gridView.Rows.Clear();
            DataGridViewRow rowSatA = null;
            DataGridViewRow rowLOF = null;
            DataGridViewRow rowSatC = null;
            DataGridViewRow rowSatWB = null;
            uint wdth = m_inputsWith;
            // The input width splits into four equal columns, and the remainder minus one goes to
            // column 0 on top of its 54 label pixels. Example: width 178 gives columns of 44 with
            // remainder 2, so column 0 is 55 and the five columns total 231.
            int colWdth = (int)wdth >> 2;
            int w2 = ((int)wdth - (colWdth << 2)) - 1;
            gridView.Columns[0].Width = w2 + 54;
            int i = 1;
            do
            {
                gridView.Columns[i].Width = colWdth;
            } while (++i < 5);
            if (!withHybridDesc)
            {
                rowSatA = new DataGridViewRow();
                rowLOF = new DataGridViewRow();
                rowSatA.CreateCells(gridView);
                rowLOF.CreateCells(gridView);
                rowSatA.ReadOnly = true;
                rowSatA.Height = 28;
                rowLOF.ReadOnly = true;
                rowLOF.Height = 28;
                byte mode = m_mode;
                // Any of the low three mode bits selects Quattro rows. Mode 7 uses satellite index
                // 0 and modes 1 to 4 use that index; other such values, for example 5 or 0x11,
                // leave the satellite cells empty but still fill the frequency row.
                if ((byte)(mode & 7) != 0) //sat
                {
                    if (mode == 7)
                    {
                        m_ic.satIdx = 0;
                        fillSatQCells(rowSatA, false);
                    }
                    else if (mode < 5)
                    {
                        m_ic.satIdx = mode;
                        fillSatQCells(rowSatA, false);
                    }
                    // Frequencies carry polarity here; in a narrow area the separator becomes a
                    // newline so the cell wraps.
                    fillLofQCells(rowLOF, m_loFreqs.inputALOFLo, m_loFreqs.inputALOFHi, true, m_showPolarWithSat);
                }
                else
                {
                    // Wideband: columns 1 and 2 take input A's low frequency, and columns 3 and 4
                    // take input B's low frequency.
                    fillSatWBCells(rowSatA, false);
                    fillLofWBCells(rowLOF, m_loFreqs.inputALOFLo, m_loFreqs.inputBLOFLo, true, m_showPolarWithSat);
                }
                gridView.Rows.Add(rowSatA);
                gridView.Rows.Add(rowLOF);
                // The two-row layout has no set choice, so checkboxes and buttons stay hidden and
                // the grid is disabled for display only.
                checkBoxGridView.Visible = false;
                refreshBtn.Visible = false;
                editBtn.Visible = false;
                gridView.CurrentCell = null;
                gridView.Enabled = false;
                checkBoxGridView.CurrentCell = null;
                return;
            }
            rowSatA = new DataGridViewRow();
            rowLOF = new DataGridViewRow();
            rowSatC = new DataGridViewRow();
            rowSatWB = new DataGridViewRow();
            rowSatA.CreateCells(gridView);
            rowLOF.CreateCells(gridView);
            rowSatC.CreateCells(gridView);
            rowSatWB.CreateCells(gridView);
            rowSatA.Height = 14;
            rowLOF.Height = 14;
            rowSatC.Height = 14;
            rowSatWB.Height = 14;
            // A valid reset code overrides the satellite side, index and group in the input map
            // before cells are filled from it.
            if (m_resetMode.isValid())
            {
                m_ic.satCD = m_resetMode.isSatCD();
                m_ic.satIdx = m_resetMode.getSatIdx();
                m_ic.satGroup = m_resetMode.getGrpIdx();
            }
            // This must run before the m_devWithSwitch tests below, because it sets that field.
            int activeLOSet = getActiveLoSet();
            if (m_devWithSwitch)
            {
                rowSatA.Cells[0].Value = "sw-Q";
                rowSatC.Cells[0].Value = "sw-WB";
            }
            // With a switch and an LO set index of 2 or more, rows 1 and 2 show the wideband view
            // from input B: the high frequency for index 2, the low one otherwise. Without that,
            // input A with differing low and high frequencies gives a Quattro view, and equal ones
            // a wideband view. Polarity goes on the names when narrow and on the frequencies
            // otherwise.
            if (m_devWithSwitch && m_resetMode.getLOSetIdx() >= 2)
            {
                fillSatWBCells(rowSatA, m_showPolarWithSat);
                if (m_resetMode.getLOSetIdx() == 2)
                    fillLofWBCells(rowLOF, m_loFreqs.inputBLOFHi,
                                             m_loFreqs.inputBLOFHi,
                                             !m_showPolarWithSat, false);
                else
                    fillLofWBCells(rowLOF, m_loFreqs.inputBLOFLo,
                                             m_loFreqs.inputBLOFLo,
                                             !m_showPolarWithSat, false);
            }
            else if (m_loFreqs.inputALOFLo != m_loFreqs.inputALOFHi)
            {
                fillSatQCells(rowSatA, m_showPolarWithSat);
                fillLofQCells(rowLOF, m_loFreqs.inputALOFLo,
                                            m_loFreqs.inputALOFHi,
                                            !m_showPolarWithSat, false);
            }
            else
            {
                fillSatWBCells(rowSatA, m_showPolarWithSat);
                fillLofWBCells(rowLOF, m_loFreqs.inputALOFLo,
                                             m_loFreqs.inputALOFHi,
                                             !m_showPolarWithSat, false);
            }
            // Rows 3 and 4 always show the wideband set: satellites, then input B's high or low
            // frequency. The choice follows the LO set index's low bit when there is a switch, and
            // index 2 or more when there is not.
            fillSatWBCells(rowSatC, m_showPolarWithSat);
            if (m_devWithSwitch)
            {
                if ((m_resetMode.getLOSetIdx() & 1) != 0)
                    fillLofWBCells(rowSatWB, m_loFreqs.inputBLOFHi,
                                             m_loFreqs.inputBLOFHi,
                                            !m_showPolarWithSat, false);
                else
                    fillLofWBCells(rowSatWB, m_loFreqs.inputBLOFLo,
                                             m_loFreqs.inputBLOFLo,
                                             !m_showPolarWithSat, false);
            }
            else if (m_resetMode.getLOSetIdx() >= 2)
                fillLofWBCells(rowSatWB, m_loFreqs.inputBLOFHi,
                                             m_loFreqs.inputBLOFHi,
                                             !m_showPolarWithSat, false);
            else
                fillLofWBCells(rowSatWB, m_loFreqs.inputBLOFLo,
                                             m_loFreqs.inputBLOFLo,
                                             !m_showPolarWithSat, false);
            gridView.Rows.Add(rowSatA);
            gridView.Rows.Add(rowLOF);
            gridView.Rows.Add(rowSatC);
            gridView.Rows.Add(rowSatWB);
            // The hybrid layout shows the checkboxes and buttons, and editBtn is raised above
            // overlapping controls.
            checkBoxGridView.Visible = true;
            refreshBtn.Visible = true;
            editBtn.Visible = true;
            editBtn.BringToFront();
            DataGridViewCellCollection cellsQ = checkBoxGridView.Rows[0].Cells;
            m_qCheckBox = cellsQ[0] as DataGridViewCheckBoxCell;

            DataGridViewCellCollection cellsWB = checkBoxGridView.Rows[1].Cells;
            m_wbCheckBox = cellsWB[0] as DataGridViewCheckBoxCell;
            // Without a switch the user picks the set by ticking a box; with a switch the boxes
            // only report the switch position and cannot be edited.
            if (!m_devWithSwitch)
            {
                checkBoxGridView.EditMode = DataGridViewEditMode.EditOnEnter;
                checkBoxGridView.Enabled = true;
                checkBoxGridView.ReadOnly = false;
                m_qCheckBox.ReadOnly = false;
                m_wbCheckBox.ReadOnly = false;
            }
            else
            {
                checkBoxGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
                checkBoxGridView.Enabled = true;
                m_qCheckBox.ReadOnly = true;
                m_wbCheckBox.ReadOnly = true;
            }
            // A getActiveLoSet result of 1 ticks Quattro, 2 ticks wideband, and any other result
            // ticks neither.
            if (activeLOSet == 1) //Q
            {
                m_qCheckBox.Value = true;
                m_wbCheckBox.Value = false;
            }
            else if (activeLOSet == 2) //WB
            {
                m_qCheckBox.Value = false;
                m_wbCheckBox.Value = true;
            }
            else
            {
                m_qCheckBox.Value = false;
                m_wbCheckBox.Value = false;
            }
            gridView.CurrentCell = null;
            gridView.Enabled = false;
            checkBoxGridView.CurrentCell = null;
        }

        /// <summary>
        /// Fills columns 1 to 4 with the names of inputs 0 to 3. With showPol each cell becomes
        /// name-polarity, and if the input width is under 150, names longer than 3 characters are
        /// cut to their first character.
        /// </summary>
        private void fillSatQCells(DataGridViewRow satRow, [MarshalAs(UnmanagedType.U1)]bool showPol)
        {
            unchecked
            {
                int i;
                if (showPol)
                {
                    i = 1;
                    do
                    {
                        string s = m_ic.getSat(i - 1, false);
                        if (s.Length > 3 && m_inputsWith < 150)
                        {
                            s = s.Remove(1);
                        }
                        satRow.Cells[i].Value = s + "-" + m_ic.getPolar(i - 1, false);
                    } while (++i < 5);
                }
                else
                {
                    i = 1;
                    do
                    {
                        satRow.Cells[i].Value = m_ic.getSat(i - 1, false);
                    } while (++i < 5);
                }
            }
        }

        /// <summary>
        /// Reads the wideband map for inputs 0 to 3; an input whose name is null gets an empty
        /// cell.
        /// </summary>
        private void fillSatWBCells(DataGridViewRow satRow, [MarshalAs(UnmanagedType.U1)]bool showPol)
        {
            unchecked
            {
                int i = 0;
                do
                {
                    if (showPol)
                    {
                        string s = m_ic.getSat(i, true);
                        if (s != null)
                        {
                            satRow.Cells[i + 1].Value = s + "-" + m_ic.getPolar(i, true);
                        }
                        else
                        {
                            satRow.Cells[i + 1].Value = null;
                        }
                    }
                    else
                    {
                        satRow.Cells[i + 1].Value = m_ic.getSat(i, true);
                    }
                        
                } while (++i < 4);
            }
        }

        /// <summary>
        /// Column 0 gets the label. Each input's cell shows hiFreq when its band is 'H' and lowFreq
        /// otherwise; with showPol the polarity is prefixed, joined by '-' or, when nl is true, by
        /// a newline. Example: a band 'H' input with hiFreq 10600 and showPol false shows "10600".
        /// </summary>
        private void fillLofQCells(DataGridViewRow lofRow, int lowFreq, int hiFreq, [MarshalAs(UnmanagedType.U1)]bool showPol,
                                    [MarshalAs(UnmanagedType.U1)]bool nl)
        {
            unchecked
            {
                lofRow.Cells[0].Value = "Quattro";
                int i;
                if (showPol)
                {
                    char bps = (char)(!nl ? 45 : 10);
                    i = 0;
                    do
                    {
                        if (m_ic.getBand(i) != 'H')
                            lofRow.Cells[i + 1].Value = string.Format("{0}{1}{2}", m_ic.getPolar(i, false), bps, lowFreq);
                        else
                            lofRow.Cells[i + 1].Value = string.Format("{0}{1}{2}", m_ic.getPolar(i, false), bps, hiFreq);
                    } while (++i < 4);
                }
                else
                {
                    i = 0;
                    do
                    {
                        if (m_ic.getBand(i) != 'H')
                            lofRow.Cells[i + 1].Value = string.Format("{0}", lowFreq);
                        else
                            lofRow.Cells[i + 1].Value = string.Format("{0}", hiFreq);
                    } while (++i < 4);
                }
            }
        }

        /// <summary>
        /// Column 0 names the band from satAFreq: above 5000 and below 7000 gives C-band, above
        /// 16000 gives Ka-band, and anything else gives Wideband. Inputs 0 and 1 show satAFreq,
        /// inputs 2 and 3 show satBFreq, and cells for inputs with no satellite are left untouched.
        /// </summary>
        private void fillLofWBCells(DataGridViewRow lofRow, int satAFreq, int satBFreq, [MarshalAs(UnmanagedType.U1)]bool showPol,
                                    [MarshalAs(UnmanagedType.U1)]bool nl)
        {
            unchecked
            {
                if (satAFreq > 5000 && satAFreq < 7000)
                {
                    lofRow.Cells[0].Value = "C-band";
                }
                else if (satAFreq > 16000)
                {
                    lofRow.Cells[0].Value = "Ka-band";
                }
                else
                {
                    lofRow.Cells[0].Value = "Wideband";
                }
                int i;
                if (showPol)
                {
                    char bps = (char)(!nl ? 45 : 10);
                    i = 0;
                    do
                    {
                        if(m_ic.getSat(i, true) != null)
                        lofRow.Cells[i + 1].Value = string.Format("{0}{1}{2}", m_ic.getPolar(i, true), bps,
                                                            i >= 2 ? satBFreq : satAFreq);
                    } while (++i < 4);
                }
                else
                {
                    i = 0;
                    do
                    {
                        if (m_ic.getSat(i, true) != null)
                            lofRow.Cells[i + 1].Value = string.Format("{0}", i >= 2 ? satBFreq : satAFreq);
                    } while (++i < 4);
                }
            }
        }

        /// <summary>
        /// Returns 1 for the Quattro set, 2 for wideband and 0 for neither, and as a side effect
        /// records whether the device has a switch.
        /// </summary>
        private int getActiveLoSet()
        {
            // This is an assignment, not a comparison: the switch flag is stored and then tested.
            if (m_devWithSwitch = m_ic.hasQtWbSwitch())
            {
                return m_wbSwitch ? 2 : 1;
            }
            // Without a switch the LO set index decides: 0 gives 1, 1 to 3 give 2, and anything
            // higher gives 0.
            byte lofSet = m_resetMode.getLOSetIdx();
            if (lofSet < 2)
                return lofSet + 1;
            switch(lofSet)
            {
                case 2:
                case 3:
                    return 2;
            }
            return 0;
        }

        /// <summary>
        /// Checkbox choices carry only the set number; satellite and group are sent as 0.
        /// </summary>
        private void InputSetChange(int setNum)
        {
            if (InputChanged != null)
                InputChanged(setNum, 0, 0);
        }

        /// <summary>
        /// Opens the hybrid input dialog with the reset code, frequencies and switch flag. Only OK
        /// forwards the chosen set, satellite and group, and the dialog is disposed either way.
        /// </summary>
        private void editBtn_Click(object sender, EventArgs e)
        {
            using (HybridInputForm iForm = new HybridInputForm(m_resetMode, m_loFreqs, m_devWithSwitch))
            {
                if (iForm.ShowDialog() != DialogResult.OK)
                    return;
                if (InputChanged != null)
                    InputChanged(iForm.setNum, iForm.sat, iForm.group);
            }
        }

        /// <summary>
        /// Sends -1, a set number distinct from the 0 and 1 that the checkboxes send.
        /// </summary>
        private void refreshBtn_Click(object sender, EventArgs e)
        {
            InputSetChange(-1);
        }


    }
}
