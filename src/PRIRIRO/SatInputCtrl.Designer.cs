namespace PRIRIRO
{
    partial class SatInputCtrl
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.quattroLabel = new System.Windows.Forms.Label();
            this.wideLabelB = new System.Windows.Forms.Label();
            this.wideLabelA = new System.Windows.Forms.Label();
            this.pictureBoxQ = new System.Windows.Forms.PictureBox();
            this.pictureBoxB = new System.Windows.Forms.PictureBox();
            this.pictureBoxA = new System.Windows.Forms.PictureBox();
            this.gridView = new System.Windows.Forms.DataGridView();
            this.Column0 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.checkBoxGridView = new System.Windows.Forms.DataGridView();
            this.refreshBtn = new System.Windows.Forms.Button();
            this.editBtn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxQ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // quattroLabel
            // 
            this.quattroLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.quattroLabel.Location = new System.Drawing.Point(6, 9);
            this.quattroLabel.Name = "quattroLabel";
            this.quattroLabel.Size = new System.Drawing.Size(217, 20);
            this.quattroLabel.TabIndex = 5;
            this.quattroLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // wideLabelB
            // 
            this.wideLabelB.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wideLabelB.Location = new System.Drawing.Point(112, 3);
            this.wideLabelB.Name = "wideLabelB";
            this.wideLabelB.Size = new System.Drawing.Size(110, 40);
            this.wideLabelB.TabIndex = 4;
            this.wideLabelB.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // wideLabelA
            // 
            this.wideLabelA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wideLabelA.Location = new System.Drawing.Point(0, 3);
            this.wideLabelA.Name = "wideLabelA";
            this.wideLabelA.Size = new System.Drawing.Size(110, 40);
            this.wideLabelA.TabIndex = 3;
            this.wideLabelA.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBoxQ
            // 
            this.pictureBoxQ.Location = new System.Drawing.Point(13, 32);
            this.pictureBoxQ.Name = "pictureBoxQ";
            this.pictureBoxQ.Size = new System.Drawing.Size(202, 25);
            this.pictureBoxQ.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxQ.TabIndex = 2;
            this.pictureBoxQ.TabStop = false;
            // 
            // pictureBoxB
            // 
            this.pictureBoxB.Location = new System.Drawing.Point(125, 43);
            this.pictureBoxB.Name = "pictureBoxB";
            this.pictureBoxB.Size = new System.Drawing.Size(90, 15);
            this.pictureBoxB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxB.TabIndex = 1;
            this.pictureBoxB.TabStop = false;
            // 
            // pictureBoxA
            // 
            this.pictureBoxA.Location = new System.Drawing.Point(13, 43);
            this.pictureBoxA.Name = "pictureBoxA";
            this.pictureBoxA.Size = new System.Drawing.Size(90, 15);
            this.pictureBoxA.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxA.TabIndex = 0;
            this.pictureBoxA.TabStop = false;
            // 
            // gridView
            // 
            this.gridView.AllowUserToAddRows = false;
            this.gridView.AllowUserToDeleteRows = false;
            this.gridView.AllowUserToResizeColumns = false;
            this.gridView.AllowUserToResizeRows = false;
            this.gridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridView.ColumnHeadersVisible = false;
            this.gridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column0,
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Calibri Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridView.DefaultCellStyle = dataGridViewCellStyle1;
            this.gridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridView.Location = new System.Drawing.Point(0, 0);
            this.gridView.MultiSelect = false;
            this.gridView.Name = "gridView";
            this.gridView.ReadOnly = true;
            this.gridView.RowHeadersVisible = false;
            this.gridView.RowTemplate.Height = 28;
            this.gridView.RowTemplate.ReadOnly = true;
            this.gridView.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.gridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridView.ShowCellErrors = false;
            this.gridView.ShowEditingIcon = false;
            this.gridView.Size = new System.Drawing.Size(400, 58);
            this.gridView.TabIndex = 6;
            // 
            // Column0
            // 
            this.Column0.HeaderText = "Col0";
            this.Column0.Name = "Column0";
            this.Column0.ReadOnly = true;
            this.Column0.Width = 50;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Column1";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Column2";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "Column3";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column4
            // 
            this.Column4.HeaderText = "Column4";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // CheckBoxColumn
            // 
            this.CheckBoxColumn.Name = "CheckBoxColumn";
            this.CheckBoxColumn.ReadOnly = true;
            // 
            // checkBoxGridView
            // 
            this.checkBoxGridView.AllowUserToAddRows = false;
            this.checkBoxGridView.AllowUserToDeleteRows = false;
            this.checkBoxGridView.AllowUserToResizeColumns = false;
            this.checkBoxGridView.AllowUserToResizeRows = false;
            this.checkBoxGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.checkBoxGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.checkBoxGridView.ColumnHeadersVisible = false;
            this.checkBoxGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CheckBoxColumn});
            this.checkBoxGridView.DefaultCellStyle = dataGridViewCellStyle1;
            this.checkBoxGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.checkBoxGridView.Location = new System.Drawing.Point(400, 0);
            this.checkBoxGridView.MultiSelect = false;
            this.checkBoxGridView.Name = "checkBoxGridView";
            this.checkBoxGridView.ReadOnly = true;
            this.checkBoxGridView.RowHeadersVisible = false;
            this.checkBoxGridView.RowTemplate.Height = 28;
            this.checkBoxGridView.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.checkBoxGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.checkBoxGridView.Size = new System.Drawing.Size(32, 57);
            this.checkBoxGridView.TabIndex = 7;
            // 
            // refreshBtn
            // 
            this.refreshBtn.Location = new System.Drawing.Point(423, 5);
            this.refreshBtn.Name = "refreshBtn";
            this.refreshBtn.Size = new System.Drawing.Size(54, 23);
            this.refreshBtn.TabIndex = 8;
            this.refreshBtn.Text = "Refresh";
            this.refreshBtn.UseVisualStyleBackColor = true;
            this.refreshBtn.Click += new System.EventHandler(this.refreshBtn_Click);
            this.refreshBtn.Visible = false;
            // 
            // editBtn
            // 
            this.editBtn.Location = new System.Drawing.Point(423, 33);
            this.editBtn.Name = "editBtn";
            this.editBtn.Size = new System.Drawing.Size(54, 23);
            this.editBtn.TabIndex = 9;
            this.editBtn.Text = "Edit";
            this.editBtn.UseVisualStyleBackColor = true;
            this.editBtn.Click += new System.EventHandler(this.editBtn_Click);
            this.editBtn.Visible = false;
            // 
            // SatInputCtrl
            // 
            this.Controls.Add(this.editBtn);
            this.Controls.Add(this.refreshBtn);
            this.Controls.Add(this.checkBoxGridView);
            this.Controls.Add(this.gridView);
            this.Controls.Add(this.quattroLabel);
            this.Controls.Add(this.wideLabelB);
            this.Controls.Add(this.wideLabelA);
            this.Controls.Add(this.pictureBoxQ);
            this.Controls.Add(this.pictureBoxB);
            this.Controls.Add(this.pictureBoxA);
            this.Location = new System.Drawing.Point(5, 12);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SatInputCtrl";
            this.Size = new System.Drawing.Size(481, 57);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxQ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxGridView)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView gridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column0;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.Button refreshBtn;
        private System.Windows.Forms.Button editBtn;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridView checkBoxGridView;
        private System.Windows.Forms.DataGridViewCheckBoxColumn CheckBoxColumn;
        private System.Windows.Forms.Label quattroLabel;
        private System.Windows.Forms.Label wideLabelB;
        private System.Windows.Forms.Label wideLabelA;
        private System.Windows.Forms.PictureBox pictureBoxQ;
        private System.Windows.Forms.PictureBox pictureBoxB;
        private System.Windows.Forms.PictureBox pictureBoxA;
    }
}
