using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PRIRIRO
{
    public partial class UserBandsGrid : Panel
    {
        /// <summary>
        /// The grid docks Fill and the button panel docks Top, so the button row stays fixed above
        /// the grid as the panel resizes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grid = new System.Windows.Forms.DataGridView();
            this.channelizer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.standard = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.en50494 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.en50607 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.remap = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.frequency = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.transponder = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.position = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.polarization = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.bandwidth = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.power = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.agc = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.pin = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.@checked = new System.Windows.Forms.DataGridViewImageColumn();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gridButtonPanel = new System.Windows.Forms.Panel();
            this.addRemButton = new System.Windows.Forms.Button();
            this.gridViewPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.gridButtonPanel.SuspendLayout();
            this.gridViewPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowUserToResizeColumns = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.AutoGenerateColumns = false;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.channelizer,
            this.standard,
            this.en50494,
            this.en50607,
            this.remap,
            this.frequency,
            this.transponder,
            this.position,
            this.polarization,
            this.bandwidth,
            this.power,
            this.agc,
            this.pin,
            this.@checked});
            this.grid.DataSource = this.bindingSource;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.MultiSelect = false;
            this.grid.Name = "grid";
            this.grid.RowHeadersVisible = false;
            this.grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.grid.Size = new System.Drawing.Size(1616, 778);
            this.grid.TabIndex = 1;
            this.grid.MouseEnter += new System.EventHandler(this.onMouseCaptureChanged);
            // 
            // channelizer
            // 
            this.channelizer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.channelizer.DataPropertyName = "Channelizer";
            this.channelizer.HeaderText = "Channel";
            this.channelizer.Name = "channelizer";
            this.channelizer.ReadOnly = true;
            this.channelizer.Width = 58;
            // 
            // standard
            // 
            this.standard.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.standard.DataPropertyName = "Standard";
            this.standard.HeaderText = "Standard";
            this.standard.Name = "standard";
            this.standard.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.standard.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.standard.Width = 96;
            // 
            // en50494
            // 
            this.en50494.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.en50494.DataPropertyName = "EN50494";
            this.en50494.Name = "en50494";
            this.en50494.ReadOnly = true;
            this.en50494.Width = 62;
            // 
            // en50607
            // 
            this.en50607.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.en50607.DataPropertyName = "EN50607";
            this.en50607.Name = "en50607";
            this.en50607.ReadOnly = true;
            this.en50607.Width = 62;
            // 
            // remap
            // 
            this.remap.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.remap.DataPropertyName = "Index";
            this.remap.Name = "remap";
            this.remap.Width = 62;
            // 
            // frequency
            // 
            this.frequency.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.frequency.DataPropertyName = "Frequency";
            this.frequency.HeaderText = "Frequency";
            this.frequency.Name = "frequency";
            this.frequency.Width = 64;
            // 
            // transponder
            // 
            this.transponder.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.transponder.DataPropertyName = "Transponder";
            this.transponder.HeaderText = "Transponder";
            this.transponder.Name = "transponder";
            this.transponder.Width = 74;
            // 
            // position
            // 
            this.position.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.position.DataPropertyName = "Position";
            this.position.HeaderText = "Position";
            this.position.Name = "position";
            this.position.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.position.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.position.Width = 69;
            // 
            // polarization
            // 
            this.polarization.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.polarization.DataPropertyName = "Polarization";
            this.polarization.HeaderText = "Polarization";
            this.polarization.Name = "polarization";
            this.polarization.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.polarization.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.polarization.Width = 98;
            // 
            // bandwidth
            // 
            this.bandwidth.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.bandwidth.DataPropertyName = "Bandwidth";
            this.bandwidth.HeaderText = "Bandwidth";
            this.bandwidth.Name = "bandwidth";
            this.bandwidth.Width = 66;
            // 
            // power
            // 
            this.power.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.power.DataPropertyName = "Power";
            this.power.HeaderText = "Power";
            this.power.Name = "power";
            this.power.Width = 62;
            // 
            // agc
            // 
            this.agc.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.agc.DataPropertyName = "AGC";
            this.agc.HeaderText = "AGC";
            this.agc.Name = "agc";
            this.agc.Width = 124;
            // 
            // pin
            // 
            this.pin.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.pin.DataPropertyName = "Pin";
            this.pin.HeaderText = "Pin";
            this.pin.Name = "pin";
            this.pin.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.pin.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.pin.Width = 46;
            // 
            // checked
            // 
            this.@checked.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.@checked.DataPropertyName = "Checked";
            this.@checked.HeaderText = "";
            this.@checked.Name = "checked";
            this.@checked.ReadOnly = true;
            this.@checked.Width = 18;
            // 
            // bindingSource
            // 
            this.bindingSource.AllowNew = true;
            this.bindingSource.DataSource = typeof(DB_DEV_Config);
            // 
            // gridButtonPanel
            // 
            this.gridButtonPanel.Controls.Add(this.addRemButton);
            this.gridButtonPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.gridButtonPanel.Location = new System.Drawing.Point(0, 0);
            this.gridButtonPanel.Margin = new System.Windows.Forms.Padding(0);
            this.gridButtonPanel.Name = "gridButtonPanel";
            this.gridButtonPanel.Size = new System.Drawing.Size(1616, 22);
            this.gridButtonPanel.TabIndex = 2;
            // 
            // addRemButton
            // 
            this.addRemButton.Location = new System.Drawing.Point(100, 0);
            this.addRemButton.Margin = new System.Windows.Forms.Padding(0);
            this.addRemButton.Name = "addRemButton";
            this.addRemButton.Size = new System.Drawing.Size(200, 20);
            this.addRemButton.TabIndex = 0;
            this.addRemButton.Text = " Add / Remove Channels ";
            this.addRemButton.UseVisualStyleBackColor = true;
            this.addRemButton.Click += new System.EventHandler(this.addRemButton_Click);
            // 
            // gridViewPanel
            // 
            this.gridViewPanel.Controls.Add(this.grid);
            this.gridViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridViewPanel.Location = new System.Drawing.Point(0, 26);
            this.gridViewPanel.Name = "gridViewPanel";
            this.gridViewPanel.Size = new System.Drawing.Size(1616, 778);
            this.gridViewPanel.TabIndex = 3;
            // 
            // UserBandsGrid
            // 
            this.Controls.Add(this.gridViewPanel);
            this.Controls.Add(this.gridButtonPanel);
            this.Name = "UserBandsGrid";
            this.Size = new System.Drawing.Size(1616, 804);
            this.MouseEnter += new System.EventHandler(this.onMouseCaptureChanged);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.gridButtonPanel.ResumeLayout(false);
            this.gridViewPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The components container owns bindingSource, so disposing it releases the binding along
        /// with the panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Fields

        protected int m_outputIdx;
        protected DB_DEV_Config[] m_dataSource;
        protected string m_en50494;
        protected string m_en50607;
        protected string m_en50XXX;

        public DataGridView grid;
        public DataGridViewTextBoxColumn channelizer;
        public DataGridViewComboBoxColumn standard;
        public DataGridViewTextBoxColumn en50494;
        public DataGridViewTextBoxColumn en50607;
        public DataGridViewComboBoxColumn remap;
        public DataGridViewTextBoxColumn frequency;
        public DataGridViewTextBoxColumn transponder;
        public DataGridViewComboBoxColumn position;
        public DataGridViewComboBoxColumn polarization;
        public DataGridViewTextBoxColumn bandwidth;
        public DataGridViewTextBoxColumn power;
        public DataGridViewComboBoxColumn agc;
        public DataGridViewComboBoxColumn pin;
        public DataGridViewImageColumn @checked;
        public BindingSource bindingSource;
        public Panel gridButtonPanel;
        public Button addRemButton;
        private Panel gridViewPanel;
        private System.ComponentModel.IContainer components;

        #endregion
    }
}
