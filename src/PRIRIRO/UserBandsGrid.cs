/*
 * A grid of per-output band settings whose combo columns show readable text but store enum, PIN
 * and AGC values, with comma or point accepted in typed decimals. The constructor sets the cell
 * templates, the combo lists and the column headers, then calls PostInit, which styles the columns
 * and hooks the grid's dirty-state, error, parsing and formatting events. onCellParsing and
 * onCellFormatting both go through comboMember to map an item's display text to its value and
 * back. ComboCell sends cell-level parsing through onCellParsing as well. setDataSource binds
 * DB_DEV_Config rows, fillAgcCombo rebuilds the AGC list, and the add/remove button reports
 * ChannelCmd.AddRemove with this grid's output index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
    public partial class UserBandsGrid
    {
        #region Events
        /// <summary>
        /// Handlers receive the command and the output index the grid was built with.
        /// </summary>
        public delegate void ChannelCmdEventHandler(ChannelCmd cmd, int outputIdx);
        public event ChannelCmdEventHandler ChannelCmdEvent;
        #endregion

        #region Public Members
        /// <summary>
        /// The columns are used only after InitializeComponent, and PostInit runs last, once every
        /// combo list is in place.
        /// </summary>
        public UserBandsGrid(CResource resource, int outputIdx)
        {
            InitializeComponent();
            // before the lists, which the columns keep in their cell template
            foreach (DataGridViewComboBoxColumn column in new DataGridViewComboBoxColumn[3] { standard, agc, pin })
            {
                // ComboCell sends a picked text through onCellParsing, so the cell stores the
                // item's value rather than its text.
                column.CellTemplate = new ComboCell();
            }

            // This index is passed back unchanged with every ChannelCmdEvent.
            m_outputIdx = outputIdx;

            // These three strings serve both as column headers and as the display text of the
            // standard combo items.
            m_en50494 = resource.get(CResource.STRING.STANDARD_50494);
            m_en50607 = resource.get(CResource.STRING.STANDARD_50607);
            m_en50XXX = resource.get(CResource.STRING.STANDARD_50XXX);

            en50494.HeaderText = m_en50494;
            en50607.HeaderText = m_en50607;
            remap.HeaderText = m_en50607;

            // The cell values are STANDARD, so the combo items carry the enum itself as value.
            standard.ValueType = typeof(STANDARD);
            // comboMember reads the item properties by name: "Value" gives the text shown and
            // "Key" gives the STANDARD stored in the cell.
            standard.DataSource = new List<KeyValuePair<STANDARD, string>> {
                new KeyValuePair<STANDARD, string>(STANDARD.EN50494, m_en50494),
                new KeyValuePair<STANDARD, string>(STANDARD.EN50607, m_en50607),
                new KeyValuePair<STANDARD, string>(STANDARD.EN50XXX, m_en50XXX) };
            standard.DisplayMember = "Value";
            standard.ValueMember = "Key";

            position.ValueType = typeof(POSITION);
            // No DisplayMember or ValueMember is set here, so the parsing and formatting handlers
            // skip these columns and the grid's own enum conversion applies.
            position.DataSource = Enum.GetValues(typeof(POSITION));
            polarization.ValueType = typeof(POLARIZATION);
            polarization.DataSource = Enum.GetValues(typeof(POLARIZATION));

            // The table holds 257 rows, "None" first and then 0 to 255, so any byte value or 256
            // finds an item.
            DataTable dtPin = new DataTable("dtPin");
            dtPin.Columns.Add("ID", typeof(Int32));
            dtPin.Columns.Add("Name", typeof(String));
            DataRow newRow = dtPin.NewRow();
            // 256 lies outside the 0..255 PIN range and marks "no PIN".
            newRow["ID"] = 256;
            newRow["Name"] = "None";
            dtPin.Rows.Add(newRow);
            // Each row's name is the number's decimal text, so typing "17" parses to ID 17.
            for (int i = 0; i <= 255; ++i)
            {
                newRow = dtPin.NewRow();
                newRow["ID"] = i;
                newRow["Name"] = i.ToString();
                dtPin.Rows.Add(newRow);
            }
            pin.DataSource = dtPin;
            pin.DisplayMember = "Name";
            pin.ValueMember = "ID";

            PostInit();
        }

        /// <summary>
        /// The array itself is bound, so edits in the grid write straight into the DB_DEV_Config
        /// elements the caller passed in.
        /// </summary>
        public void setDataSource(DB_DEV_Config[] dataSource)
        {
            m_dataSource = dataSource;
            grid.SuspendLayout();
            grid.DataSource = m_dataSource;
            grid.ResumeLayout();
        }

        /// <summary>
        /// Builds the AGC list from a range that depends on step. With extRange 0, step 0.1 runs
        /// from -4 to 4 (81 items) and step 0.2 runs from -16 to 4 (101 items). Step 2 runs from
        /// -(average+75) to -(average+15). Any other step runs from -(average+30+extRange) to
        /// -(average+22-extRange) and shows two decimals.
        /// </summary>
        public void fillAgcCombo(decimal average, decimal step, int extRange, bool absoluteValues)
        {
            decimal start;
            decimal stop;

            int sign = -1;
            int slotSt75 = 75;
            int slotTo15 = 15;

            int roundTo = 2;

            int to1 = extRange + 4;
            int st1 = -12 - to1;

            int baseOffset = extRange + 30;
            int st0 = 22 - extRange;

            DataTable dtAgc = new DataTable("dtAgc");
            dtAgc.Columns.Add("ID", typeof(decimal));
            dtAgc.Columns.Add("Name", typeof(string));

            // Decimal equality ignores scale, so a step of 0.10 takes this branch as well.
            if (step == (decimal)0.1)
            {
                roundTo = 1;
                start = sign * (decimal)to1;
                stop = (decimal)to1;
            }
            else if (step == (decimal)0.2)
            {
                roundTo = 1;
                start = (decimal)st1;
                stop = (decimal)to1;
            }
            else if (step == (decimal)2)
            {
                roundTo = 0;
                start = sign * (average + slotSt75);
                stop = sign * (average + slotTo15);
            }
            else
            {
                start = sign * (average + baseOffset);
                stop = sign * (average + st0);
            }

            // Both loops give the same names; only the stored ID differs. With absoluteValues the
            // ID is i+average, otherwise it is the offset i. With step 2 and average -40, i runs
            // from -35 to 25 and the absolute IDs from -75 to -15, whatever the average.
            if (absoluteValues == true)
            {
                for (decimal i = start; i <= stop; i += step)
                {
                    decimal id = i + average;
                    DataRow dr = dtAgc.NewRow();
                    dr["ID"] = id;

                    // roundTo 0 uses the decimal's own scale, so 2 prints as "2" and 2.0 as "2.0".
                    switch (roundTo)
                    {
                        case 0:
                            dr["Name"] = i.ToString() + " -> " + id.ToString();
                            break;
                        case 1:
                            dr["Name"] = i.ToString("0.0") + " -> " + (id).ToString("0.0");
                            break;
                        case 2:
                            dr["Name"] = i.ToString("0.00") + " -> " + (id).ToString("0.00");
                            break;
                    }
                    // The indexer holds an object, and object plus string concatenates, so each
                    // name ends in " dBm", for example "-4.0 -> -44.0 dBm".
                    dr["Name"] += " dBm";
                    dtAgc.Rows.Add(dr);
                }
            }
            else
            {
                for (decimal i = start; i <= stop; i += step)
                {
                    decimal id = i + average;
                    DataRow dr = dtAgc.NewRow();
                    dr["ID"] = i;

                    switch (roundTo)
                    {
                        case 0:
                            dr["Name"] = i.ToString() + " -> " + id.ToString();
                            break;
                        case 1:
                            dr["Name"] = i.ToString("0.0") + " -> " + (id).ToString("0.0");
                            break;
                        case 2:
                            dr["Name"] = i.ToString("0.00") + " -> " + (id).ToString("0.00");
                            break;
                    }
                    dr["Name"] += " dBm";
                    dtAgc.Rows.Add(dr);
                }
            }

            // A cell value that matches no ID gets no mapped text from onCellFormatting and keeps
            // the grid's default formatting.
            agc.DataSource = dtAgc;
            agc.DisplayMember = "Name";
            agc.ValueMember = "ID";
        }
        #endregion

        #region Protected Members

        protected void raise_ChannelCmdEvent(ChannelCmd cmd, int outputIdx)
        {
            // Copying to a local first means the delegate that was checked for null is the one
            // invoked, even if a handler is removed in between.
            ChannelCmdEventHandler handler = ChannelCmdEvent;
            if (handler != null)
            {
                handler(cmd, outputIdx);
            }
        }

        protected void PostInit()
        {
            // One style object is shared by the three columns, so changing it changes all of them.
            System.Windows.Forms.DataGridViewCellStyle readOnlyStyle = new System.Windows.Forms.DataGridViewCellStyle() {
                BackColor = System.Drawing.SystemColors.ButtonFace, SelectionBackColor = System.Drawing.SystemColors.ButtonFace, SelectionForeColor = System.Drawing.SystemColors.ControlText };

            foreach (DataGridViewColumn column in new DataGridViewColumn[3] { channelizer, en50494, en50607 })
            {
                column.DefaultCellStyle = readOnlyStyle;
            }  

            foreach (DataGridViewComboBoxColumn column in new DataGridViewComboBoxColumn[5] { standard, remap, position, polarization, pin })
            { 
                column.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            }

            @checked.DefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle() {
                Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter, BackColor = System.Drawing.SystemColors.ButtonFace, SelectionBackColor = System.Drawing.SystemColors.ButtonFace };

            // onCellParsing is a static handler, shared with ComboCell, which calls it directly.
            grid.CurrentCellDirtyStateChanged += new System.EventHandler(onCurrentCellDirtyStateChanged);
            grid.DataError += new DataGridViewDataErrorEventHandler(onDataError);
            grid.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(onCellParsing);
            grid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(onCellFormatting);

            // "0.0##" shows one to three decimals: 10 displays as "10.0" and 10.12345 as "10.123".
            frequency.DefaultCellStyle.Format = "0.0##";
            // MaxInputLength caps the characters typed into the cell.
            frequency.MaxInputLength = 8;

            transponder.DefaultCellStyle.Format = "0.0##";
            transponder.MaxInputLength = 9;
        }
        #endregion
         
        #region Private Members
       
        #region UI event handlers
     
        private void onCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // only for committing change on a combo box
            DataGridViewCell currentCell = grid.CurrentCell;
            // A combo pick is committed at once, so the data source receives the value without the
            // user leaving the cell.
            if (currentCell != null && grid.IsCurrentCellDirty)
            {
                if (currentCell is DataGridViewComboBoxCell)
                {
                    grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        private void onDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // With a handler attached the grid shows no error dialog; the failing cell's column
            // and row are only written to the console.
            Console.WriteLine("{0}: column({1}) row({2})", grid.Name, e.ColumnIndex, e.RowIndex);
        }

        /// <summary>
        /// A combo item picked by its display text gives the item's value. Frequencies are typed
        /// with a point or a comma as decimal separator.
        /// </summary>
        private static void onCellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            // text is null when the value is not a string, which rules out the decimal branch.
            string text = e.Value as string;
            decimal value;
            DataGridViewComboBoxColumn combo = ((DataGridView)sender).Columns[e.ColumnIndex] as DataGridViewComboBoxColumn;
            object item;

            // An empty ValueMember skips position and polarization; elsewhere the display text is
            // looked up, so picking "None" in the PIN column stores 256.
            if (combo != null && combo.ValueMember != "" &&
                (item = comboMember(combo, combo.DisplayMember, combo.ValueMember, e.Value)) != null)
            {
                e.Value = item;
                e.ParsingApplied = true;
            }
            else if (e.DesiredType == typeof(decimal) && text != null &&
                Decimal.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out value))
            {
                e.Value = value;
                e.ParsingApplied = true;
            }
        }

        /// <summary>
        /// A combo cell shows the display text of the item that holds its value.
        /// </summary>
        private void onCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // This is the reverse lookup: PIN value 256 shows as "None" and STANDARD.EN50607 shows
            // its resource string.
            DataGridViewComboBoxColumn combo = grid.Columns[e.ColumnIndex] as DataGridViewComboBoxColumn;
            object text;

            if (combo != null && combo.DisplayMember != "" &&
                (text = comboMember(combo, combo.ValueMember, combo.DisplayMember, e.Value)) != null)
            {
                e.Value = text;
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// The member "to" of the column's first item whose member "from" equals value; null when
        /// no item has it.
        /// </summary>
        private static object comboMember(DataGridViewComboBoxColumn combo, string from, string to, object value)
        {
            // GetList turns a DataTable into its view, whose rows expose their columns as
            // properties, and a List of KeyValuePair exposes Key and Value. The static Equals
            // compares boxed values by type, so an int ID only matches an int value.
            foreach (object item in (IEnumerable)ListBindingHelper.GetList(combo.DataSource))
            {
                PropertyDescriptorCollection members = TypeDescriptor.GetProperties(item);
                if (Equals(members[from].GetValue(item), value))
                {
                    return members[to].GetValue(item);
                }
            }
            return null;
        }

        /// <summary>
        /// A combo cell whose picked text goes through the grid's parsing: Mono's grid raises no
        /// CellParsing and parses in the cell only.
        /// </summary>
        private class ComboCell : DataGridViewComboBoxCell
        {
            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
                TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
            {
                // The args carry the cell's position and ValueType, so the decimal branch of
                // onCellParsing sees the same DesiredType as with the grid event.
                DataGridViewCellParsingEventArgs e = new DataGridViewCellParsingEventArgs(RowIndex, ColumnIndex, formattedValue, ValueType, cellStyle);
                onCellParsing(DataGridView, e);
                // When no item and no decimal matched, the base cell does its usual conversion.
                return e.ParsingApplied ? e.Value : base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            }
        }

        private void addRemButton_Click(object sender, EventArgs e)
        {
            raise_ChannelCmdEvent(ChannelCmd.AddRemove, m_outputIdx);
        }

        private void onMouseCaptureChanged(object sender, EventArgs e)
        {
            // Focus goes back to the grid whenever mouse capture changes.
            grid.Focus();
        }
  
        #endregion

        #endregion
    }
}
