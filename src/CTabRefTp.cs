/*
 * Presents an editing panel for an array of channelizer configurations (polarization, satellite
 * position, transponder, frequency, bandwidth) and keeps its widgets, a transponder editor and a
 * user band editor in step. setConfig loads the array, sets the spinner limits and fills the
 * channelizer list. Choosing a channelizer copies that entry into the widgets and points both
 * editors at the same index, while edits made in the widgets are written straight back into the
 * shared array. The m_src field records who is currently pushing values into the widgets, so the
 * change events raised by those pushes are not taken for user edits and written back. A database
 * manager supplies reference entries to the transponder editor, and help topics are raised as the
 * panel or the database editor is shown or hidden.
 */
using System;
using System.Windows.Forms;

public class CTabRefTp
{
    //
    //=========================================================================
    //
    public class Data
    {
        /// <summary>
        /// Root panel of the tab; the Visible property reads and sets this panel's visibility.
        /// </summary>
        public Panel panel;

            /// <summary>
            /// Satellite input list, filled in the constructor with one item per entry of
            /// m_position, so item i stands for m_position[i].
            /// </summary>
            public ComboBox sat_input;

            /// <summary>
            /// Reference entry list, rebuilt by onDatabaseUpdate; item i stands for
            /// m_db.Entries[i].
            /// </summary>
            public ComboBox sat_entry;

            public Button config;

            /// <summary>
            /// Widget set for the database manager; the Data constructor creates it and the
            /// CTabRefTp constructor hands it to CDbManager.
            /// </summary>
            public CDbManager.Data editor;

            public Panel tp;

            public Panel ub;

        /// <summary>
        /// Channelizer list, rebuilt by setConfig with one item per configuration, so item i stands
        /// for m_cfg[i]; its selection is the index that every edit writes into.
        /// </summary>
        public ComboBox channelizer;

        /// <summary>
        /// Enabled or disabled together with sat_input by the position flag of setConfig.
        /// </summary>
        public GroupBox group_sat;

            public RadioButton sat_A;

            public RadioButton sat_B;

        public RadioButton vertical;

        public RadioButton horizontal;

            public NumericUpDown transponder;

            public NumericUpDown frequency;

            public NumericUpDown bandwidth;

        public Button done;

        public Data()
        {
            // Built up front so the widget set exists before CTabRefTp passes it to CDbManager.
            editor = new CDbManager.Data();
        } //Data()

    } //Data
    //
    //=========================================================================
    //
    private enum SOURCE
    {
        /// <summary>
        /// Default state: widget change events come from the person editing and are written back
        /// into the configuration.
        /// </summary>
        USER,
        /// <summary>
        /// Held while setConfig loads new ranges and list items.
        /// </summary>
        CONFIG,
        /// <summary>
        /// Held while a channelizer selection copies its entry into the widgets.
        /// </summary>
        COMBOBOX,
        TP_EDITOR,
        /// <summary>
        /// Held while a modify or select notification from the user band editor changes the
        /// selection or the widgets.
        /// </summary>
        UB_EDITOR
    }; //SOURCE
    //
    //=========================================================================
    //
    private Data m_data;

    /// <summary>
    /// Array handed to setConfig, held by reference, so edits made through the widgets change the
    /// caller's array too. It is null until setConfig runs, which the user band handlers check.
    /// </summary>
    private DB_DEV_Config[] m_cfg;

    /// <summary>
    /// Who is pushing values into the widgets; onValueChanged writes back only while this is USER.
    /// Each pusher claims it only from USER and gives it back only if it still holds its own value,
    /// so a nested push leaves the outer owner in charge.
    /// </summary>
    private SOURCE m_src;

    private CDbManager m_db;
    /// <summary>
    /// Satellite positions in the same order as the sat_input items.
    /// </summary>
    private POSITION[] m_position;

    private CTpEditor m_tpEditor;

    private CUbEditor m_ubEditor;
    //
    //=========================================================================
    //
    public event HelpTopicEventHandler Help;

    /// <summary>
    /// Raises Help with the given topic only when a handler is attached.
    /// </summary>
    protected void onHelp(TOPIC topic)
    {
        if (Help != null)
        {
            Help(topic);
        } //if
    } //onHelp()
        //
        //=========================================================================
        //
    public CTabRefTp(CResource resource,
                     Data data)
    {
        m_data = data;

        m_src = SOURCE.USER;
    
        //
        //---------------------------------------------------------------------
        //

        m_db = new CDbManager(resource,
                              m_data.editor);

        // Fills sat_entry before any handler is attached, so its first selection does not reach
        // onSelectedIndexChanged; the explicit call further down hands that entry to the
        // transponder editor.
        onDatabaseUpdate(m_db.Entries);

        // Later database reloads rebuild sat_entry through the same method.
        m_db.DatabaseUpdate += new CDbManager.DatabaseUpdateEventHandler(onDatabaseUpdate);

        // An edited database raises the static editor help topic again.
        m_db.DatabaseEdited += new CDbManager.DatabaseEditedEventHandler(onDatabaseEdited);

        //
        //---------------------------------------------------------------------
        //

        m_tpEditor = new CTpEditor(resource,
                                   m_data.tp);

        m_tpEditor.autoscaleX();

        //
        //---------------------------------------------------------------------
        //

        m_ubEditor = new CUbEditor(resource,
                                   m_data.ub);
        // Modifying or selecting a user band in the band editor moves the channelizer selection to
        // the matching configuration.
        m_ubEditor.UserBandModified += new CUbEditor.UserBandModifiedEventHandler(onUserBandModified);
        m_ubEditor.UserBandSelected += new CUbEditor.UserBandSelectedEventHandler(onUserBandSelected);
        //
        //=====================================================================
        //
        m_position = new POSITION[2];

        // This order fixes the mapping from sat_input index to position: 0 is A and 1 is B; the
        // item text comes from the enum name, for example "SAT A".
        m_position[0] = POSITION.A;
        m_position[1] = POSITION.B;
        int i;
        for (i = 0;
             i < m_position.Length;
             i++)
        {
            string msg;

            msg = "SAT "+ m_position[i].ToString();

            m_data.sat_input.Items.Add(msg);
        } //for
        //
        m_data.sat_input.SelectedIndex = 0;

        //
        //=====================================================================
        //
        m_data.sat_input.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged);
        // Handlers are attached after the first selections are made, so those selections do not
        // reach them.
        m_data.sat_entry.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged);
        m_data.channelizer.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged);
        // Hands the first database entry, selected by onDatabaseUpdate before the handler existed,
        // to the transponder editor.
        onSelectedIndexChanged(m_data.sat_entry, EventArgs.Empty);
        //
        m_data.vertical.Text = "Vertical";
        // Radio buttons and spinners all go to onValueChanged, which tells them apart by sender.
        m_data.vertical.CheckedChanged += new EventHandler(this.onValueChanged);

        m_data.horizontal.Text = "Horizontal";
        m_data.horizontal.CheckedChanged += new EventHandler(this.onValueChanged);

        m_data.sat_A.Text = "Sat A";
        m_data.sat_A.CheckedChanged += new EventHandler(this.onValueChanged);

        m_data.sat_B.Text = "Sat B";
        m_data.sat_B.CheckedChanged += new EventHandler(this.onValueChanged);

        m_data.transponder.ValueChanged += new EventHandler(this.onValueChanged);
        m_data.frequency.ValueChanged += new EventHandler(this.onValueChanged);
        m_data.bandwidth.ValueChanged += new EventHandler(this.onValueChanged);
        //
        //=====================================================================
        //
        m_data.config.Text = "Edit Database";

        m_data.config.Image = resource.get(CResource.ICON.EDIT);

        // Both buttons share onClick, which tells them apart by sender.
        m_data.config.Click += new EventHandler(this.onClick);

        //
        //=====================================================================
        //
        m_data.done.Text = "Done";

        m_data.done.Image = resource.get(CResource.ICON.ARROW_RETURN);

        m_data.done.Click += new EventHandler(this.onClick);

        //
        //=====================================================================
        //
        Visible = false;

        //
        //=====================================================================
        //
    } //CTabRefTp()
    //
    //=========================================================================
    //
    public Boolean Visible
    {
        get
        {
            Boolean visible;

            visible = m_data.panel.Visible;

            return visible;
        }
        set
        {
            // Brought to the front first so that, once shown, the panel is not covered by sibling
            // controls.
            m_data.panel.BringToFront();

            m_data.panel.Visible = value;

            if (value)
            {
                // Showing the panel raises the static editor help topic; hiding it raises none
                // here.
                onHelp(TOPIC.static_editor);
            } //if
        }
    } //Visible
    //
    //=========================================================================
    //
    public void setConfig(CDevChannel.MODE mode,
                          DB_DEV_Config[] config,
                          int gap,
                          Boolean position)
    {
        // Claims CONFIG only from USER, so the spinner and selection changes below are not written
        // back into the new array; if another source already holds m_src, it keeps it.
        if (m_src == SOURCE.USER)
        {
            m_src = SOURCE.CONFIG;
        } //if

        //
        //=====================================================================
        //
        m_cfg =  config;

        //
        //=====================================================================
        //
        m_data.sat_input.Enabled = position;

        // The position flag decides whether the satellite inputs can be edited at all.
        m_data.group_sat.Enabled = position;

        //
        //=====================================================================
        //
        CRange range;
        if (m_cfg.Length != 0)
        {
            // Limits for all spinners come from the first configuration only.
            range = m_cfg[0].Range;
        } //if
        else
        {
            LO lo = new LO(9750, 10600);

            range = new CRange(CBand.Ku(), lo);
        } //else
        
        if (m_cfg.Length != 0)
        {
            //
            //=================================================================
            //
            NumericUpDown transponder = m_data.transponder;

            // Each spinner gets the range's limits and starts at its minimum; the resulting
            // ValueChanged events are ignored by onValueChanged while m_src is not USER. With an
            // empty array the spinners keep their previous limits and values.
            transponder.Minimum = range.TransponderMin;
            transponder.Maximum = range.TransponderMax;

            transponder.Value = range.TransponderMin;

            //
            //=================================================================
            //
            NumericUpDown frequency = m_data.frequency;

            frequency.Minimum = range.OutFreqMin;
            frequency.Maximum = range.OutFreqMax;

            frequency.Value = range.OutFreqMin;

            //
            //=================================================================
            //
            NumericUpDown bandwidth = m_data.bandwidth;

            bandwidth.Minimum = range.BandwidthMin;
            bandwidth.Maximum = range.BandwidthMax;

            bandwidth.Value = range.BandwidthMin;

            //
            //=================================================================
            //
        } //if

        //
        //=====================================================================
        //
        m_data.channelizer.Items.Clear();

        int i;
        for (i = 0;
             i < m_cfg.Length;
             i++)
        {
            string msg;

            // Item text is "Channelizer " followed by the entry's Channelizer value; the item
            // index equals the array index.
            msg = "Channelizer "+ m_cfg[i].Channelizer;

            m_data.channelizer.Items.Add(msg);
        } //for
        //
        if (m_data.channelizer.Items.Count > 0)
        {
            // Selecting the first item raises onSelectedIndexChanged, which copies m_cfg[0] into
            // the widgets while m_src is still CONFIG, so the copied values are not written back.
            // With an empty array nothing is selected and the widgets keep their values.
            m_data.channelizer.SelectedIndex = 0;
        } //if
        //
        //=====================================================================
        //
        m_tpEditor.setConfig(mode,
                             config,
                             gap);

        m_tpEditor.autoscaleX();
        //
        //=====================================================================
        //
        m_ubEditor.setConfig(mode,
                             config,
                             gap);

        m_ubEditor.autoscaleX();
        //
        //=====================================================================
        //
       if (m_src == SOURCE.CONFIG)
        {
            // Gives back USER only if this call claimed CONFIG, so a source that was in charge
            // before the call stays in charge.
            m_src = SOURCE.USER;
        } //if

        // GC.KeepAlive keeps this instance reachable up to this point of the method.
        GC.KeepAlive(this);
    } //setConfig()
    
    /// <summary>
    /// Claims the source only when nobody else holds it; clrSource is its counterpart.
    /// </summary>
    void setSource(SOURCE source)
    {
        if (m_src == SOURCE.USER)
        {
            m_src = source;
        } //if
    } //setSource()
     
    /// <summary>
    /// Releases only when the given source is the current owner, so one source cannot release
    /// another's hold.
    /// </summary>
    void clrSource(SOURCE source)
    {
        if (m_src == source)
        {
            m_src = SOURCE.USER;
        } //if
    } //clrSource()

    //
    //=========================================================================
    //
    void onUserBandModified(DB_DEV_Config cfg)
    {
        // Before setConfig m_cfg is null and the notification is ignored.
        if (m_cfg != null)
        {
            if (m_src == SOURCE.USER)
            {
                // UB_EDITOR keeps the widget updates below from being written back as user edits.
                m_src = SOURCE.UB_EDITOR;
            } //if
            //
            //=================================================================
            //
            int i;
            for (i = 0;
                 i < m_cfg.Length;
                 i++)
            {
                // Looks up the index of the modified configuration with ==; when nothing matches,
                // i ends equal to m_cfg.Length and nothing below runs.
                if (cfg == m_cfg[i])
                {
                    break;
                } //if
            } //for
            //
            //=================================================================
            //
            if (i < m_cfg.Length)
            {
                // Changing the selection raises onSelectedIndexChanged, which refreshes the
                // widgets and both editors. When the entry is already selected no event fires, so
                // the widgets and transponder editor are refreshed here. Example: the entry is
                // m_cfg[2]; with selection 2 the else branch runs, with selection 0 the selection
                // becomes 2.
                if (m_data.channelizer.SelectedIndex != i)
                {
                    m_data.channelizer.SelectedIndex = i;
                } //if
                else
                {
                    updateInfo(cfg);

                    m_tpEditor.Invalidate(false);
                } //else
            } //if
            //
            //=================================================================
            //
            if (m_src == SOURCE.UB_EDITOR)
            {
                m_src = SOURCE.USER;
            } //if
        } //if
    } //onUserBandModified()
    //
    //=========================================================================
    //
    void onUserBandSelected(DB_DEV_Config cfg)
    {
        if (m_cfg != null)
        {
            if (m_src == SOURCE.USER)
            {
                m_src = SOURCE.UB_EDITOR;
            } //if
            //
            //=================================================================
            //
            int i;
            for (i = 0;
                 i < m_cfg.Length;
                 i++)
            {
                // Same lookup as onUserBandModified, but only the selection is moved; the widgets
                // refresh through onSelectedIndexChanged when the index changes.
                if (cfg == m_cfg[i])
                {
                    break;
                } //if
            } //for
            //
            //=================================================================
            //
            if (i < m_cfg.Length)
            {
                if (m_data.channelizer.SelectedIndex != i)
                {
                    m_data.channelizer.SelectedIndex = i;
                } //if
            } //if
            //
            //=================================================================
            //
            if (m_src == SOURCE.UB_EDITOR)
            {
                m_src = SOURCE.USER;
            } //if
        } //if
    } //onUserBandSelected()
    //
    //=========================================================================
    //
    /// <summary>
    /// Updates widget values.
    /// </summary>
    private void updateInfo(DB_DEV_Config cfg)
    {
        // Callers set m_src away from USER first, because these assignments raise CheckedChanged
        // and ValueChanged and onValueChanged would otherwise write them back. Each radio button
        // is checked only when the stored value equals its own, so a value matching neither button
        // of a pair unchecks both.
        m_data.vertical.Checked = (cfg.Polarization == POLARIZATION.VERTICAL)
                                  ? true
                                  : false;
        m_data.horizontal.Checked = (cfg.Polarization == POLARIZATION.HORIZONTAL)
                                    ? true
                                    : false;

        m_data.sat_A.Checked = (cfg.Position == POSITION.A)
                               ? true
                               : false;
        m_data.sat_B.Checked = (cfg.Position == POSITION.B)
                               ? true
                               : false;
        //
        //=====================================================================
        //
        NumericUpDown transponder;

        transponder = m_data.transponder;

        // Module1.setValueClamped sets the spinner value from the stored number. A value outside
        // the spinner's Minimum to Maximum is handled there, not here.
        Module1.setValueClamped(transponder, cfg.Transponder);

        //
        //=====================================================================
        //
        NumericUpDown frequency;

        frequency = m_data.frequency;

        Module1.setValueClamped(frequency, cfg.Frequency);

        //
        //=====================================================================
        //
        NumericUpDown bandwidth;

        bandwidth = m_data.bandwidth;

        Module1.setValueClamped(bandwidth, cfg.Bandwidth);

        GC.KeepAlive(this);
    } //updateInfo()
    //
    //=========================================================================
    //
    private void onDatabaseUpdate(DB_Ref_Entry[] entries)
    {
        // Rebuilds the list so that item i of sat_entry stands for entries[i].
        m_data.sat_entry.Items.Clear();
        int i;
        for (i = 0;
             i < entries.Length;
             i++)
        {
            m_data.sat_entry.Items.Add(entries[i].Description);
        } //for
        // Once the handler is attached, this selection raises onSelectedIndexChanged, which hands
        // m_db.Entries[0] to the transponder editor.
        m_data.sat_entry.SelectedIndex = 0;
    } //onDatabaseUpdate()
    //
    //=========================================================================
    //
    private void onDatabaseEdited()
    {
        // Re-raises the static editor help topic after the database manager reports an edit.
        onHelp(TOPIC.static_editor);
    } //onDatabaseEdited()
    //
    //=========================================================================
    //
    private void onSelectedIndexChanged(Object sender,
                                        EventArgs e)
    {
        // Dispatch by sender: channelizer, satellite input or database entry; any other sender
        // does nothing.
        Data data = m_data;


        //
        //---------------------------------------------------------------------
        //
        if (sender == data.channelizer)
        {
            ComboBox cb = data.channelizer;

            int indx = cb.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected, as right after Items.Clear.
            if (indx >= 0)
            {
                DB_DEV_Config[] cfg = m_cfg;

                if (indx < cfg.Length)
                {
                    // COMBOBOX is claimed only from USER; when setConfig or the user band editor
                    // caused the selection, their source stays and they give it back themselves.
                    if (m_src == SOURCE.USER)
                    {
                        m_src = SOURCE.COMBOBOX;
                    } //if

                    updateInfo(cfg[indx]);

                    if (m_src == SOURCE.COMBOBOX)
                    {
                        m_src = SOURCE.USER;
                    } //if

                    // Both editors follow the same channelizer index and are asked to repaint.
                    m_tpEditor.Channelizer = indx;

                    m_tpEditor.Invalidate(false);
                    //
                    //=========================================================
                    //
                    m_ubEditor.Channelizer = indx;

                    m_ubEditor.Invalidate(false);
                } //if
            } //if
            //
            //=================================================================
            //
        }  //if
        else
        {
            if (sender == data.sat_input)
            {
                ComboBox cb = data.sat_input;

                int indx = cb.SelectedIndex;

                if (indx >= 0)
                {
                    POSITION[] position = m_position;

                    if (indx < position.Length)
                    {
                        // Index 0 gives position A and 1 gives B.
                        m_tpEditor.Position = position[indx];
                    } //if
                } //if
                //
                //=================================================================
                //
            } //if
            else
            {
                if (sender == data.sat_entry)
                {
                    ComboBox cb = data.sat_entry;

                    int indx = cb.SelectedIndex;

                    // Bounded by the current m_db.Entries, which the manager may have replaced
                    // since the list was built.
                    if ((indx >= 0)
                         && (indx < m_db.Entries.Length))
                    {
                        m_tpEditor.Database = m_db.Entries[indx];
                    } //if
                    //
                    //=================================================================
                    //
                } //if
            } //else
        } //else
    } //onSelectedIndexChanged()
    //
    //=========================================================================
    //
    private void onValueChanged(Object sender,
                                EventArgs e)
    {
        // Only user edits are written back; pushes from setConfig, a selection or the user band
        // editor leave m_src other than USER and are ignored here.
        if (m_src == SOURCE.USER)
        {
            // The selected channelizer decides which entry receives the edit; with no selection
            // (-1) nothing is written.
            int index = m_data.channelizer.SelectedIndex;

            if (index >= 0)
            {
                DB_DEV_Config[] config = m_cfg;

                if (index < config.Length)
                {
                    Data data = m_data;

                    // Each radio button writes the fixed polarization or position it stands for
                    // into the selected entry.
                    if (sender == data.vertical)
                    {
                        config[index].Polarization = POLARIZATION.VERTICAL;
                    } //if
                    else
                    {
                        if (sender == data.horizontal)
                        {
                            config[index].Polarization = POLARIZATION.HORIZONTAL;
                        } //if
                        else
                        {
                            if (sender == data.sat_A)
                            {
                                config[index].Position = POSITION.A;
                            } //if
                            else
                            {
                                if (sender == data.sat_B)
                                {
                                    config[index].Position = POSITION.B;
                                } //if
                                else
                                {
                                    NumericUpDown transponder = data.transponder;

                                    if (sender == transponder)
                                    {
                                        // decimal.ToInt32 truncates toward zero, so a spinner
                                        // showing 11.7 would store 11; the stored integer is then
                                        // set back through setValueClamped so the spinner shows
                                        // what was stored.
                                        m_cfg[index].Transponder = decimal.ToInt32(transponder.Value);

                                        Module1.setValueClamped(transponder, m_cfg[index].Transponder);
                                    } //if
                                    else
                                    {
                                        NumericUpDown frequency = data.frequency;

                                        if (sender == frequency)
                                        {
                                            // Same truncate-then-set-back step as the transponder,
                                            // for the frequency.
                                            m_cfg[index].Frequency = decimal.ToInt32(frequency.Value);

                                            Module1.setValueClamped(frequency, m_cfg[index].Frequency);
                                        } //if
                                        else
                                        {
                                            NumericUpDown bandwidth = data.bandwidth;

                                            if (sender == bandwidth)
                                            {
                                                decimal value;
                                                int v;

                                                value = bandwidth.Value;

                                                // Same truncate-then-set-back step, split into value
                                                // and v, for the bandwidth.
                                                v = decimal.ToInt32(value);

                                                m_cfg[index].Bandwidth = v;
                                                //
                                                Module1.setValueClamped(bandwidth, m_cfg[index].Bandwidth);
                                            } //if
                                        } //else
                                    } //else
                                } //else
                            } //else
                        } //else
                    } //else
                    //
                    //=========================================================
                    //
                    m_tpEditor.Channelizer = index;

                    // After any accepted edit, both editors are pointed at the edited entry and
                    // repainted.
                    m_tpEditor.Invalidate(false);
                    //
                    //=========================================================
                    //
                    m_ubEditor.Channelizer = index;

                    m_ubEditor.Invalidate(false);
                    //
                    //=========================================================
                    //
                    GC.KeepAlive(this);
                } //if
            } //if
        } //if
    } //onValueChanged()
    //
    //=========================================================================
    //
    private void onClick(Object sender,
                 EventArgs e)
    {
        //
        //---------------------------------------------------------------------
        //
        if (sender == m_data.done)
        {
            // Done switches help back to the configuration topic and hides the panel.
            onHelp(TOPIC.config_edition);

            Visible = false;
        } //if
        //
        //---------------------------------------------------------------------
        //
        if (sender == m_data.config)
        {
            // The edit button switches help to the database topic and shows the database manager.
            onHelp(TOPIC.db_editor);

            m_db.Visible = true;
        } //if
    } //onClick()
    //
    //=========================================================================
    //
}; //CTabRefTp
