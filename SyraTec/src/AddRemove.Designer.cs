namespace SyraTec
{
    partial class AddRemove
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddRemove));
            this.listView1 = new System.Windows.Forms.ListView();
            this.btnDetails = new System.Windows.Forms.RadioButton();
            this.btnTile = new System.Windows.Forms.RadioButton();
            this.btnIcon = new System.Windows.Forms.RadioButton();
            this.btnRefresh = new System.Windows.Forms.RadioButton();
            this.actionPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.btnUninstall = new System.Windows.Forms.Button();
            this.btnChange = new System.Windows.Forms.Button();
            this.btnRepair = new System.Windows.Forms.Button();
            this.searchBox = new System.Windows.Forms.TextBox();
            this.lblSearch = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.actionPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(3, 32);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(776, 425);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.UseWaitCursor = true;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // btnDetails
            // 
            this.btnDetails.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnDetails.BackgroundImage = global::SyraTec.Properties.Resources.icodetails;
            this.btnDetails.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnDetails.Checked = true;
            this.btnDetails.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDetails.Location = new System.Drawing.Point(5, 2);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(28, 28);
            this.btnDetails.TabIndex = 1;
            this.btnDetails.TabStop = true;
            this.btnDetails.UseVisualStyleBackColor = true;
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_CheckedChanged);
            this.btnDetails.MouseEnter += new System.EventHandler(this.btnDetails_MouseEnter_1);
            this.btnDetails.MouseLeave += new System.EventHandler(this.btnDetails_MouseLeave_1);
            // 
            // btnTile
            // 
            this.btnTile.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnTile.BackgroundImage = global::SyraTec.Properties.Resources.icosmall;
            this.btnTile.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnTile.FlatAppearance.BorderSize = 0;
            this.btnTile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTile.Location = new System.Drawing.Point(35, 2);
            this.btnTile.Name = "btnTile";
            this.btnTile.Size = new System.Drawing.Size(28, 28);
            this.btnTile.TabIndex = 2;
            this.btnTile.UseVisualStyleBackColor = true;
            this.btnTile.Click += new System.EventHandler(this.btnTile_CheckedChanged);
            this.btnTile.MouseEnter += new System.EventHandler(this.btnTile_MouseEnter);
            this.btnTile.MouseLeave += new System.EventHandler(this.btnTile_MouseLeave);
            // 
            // btnIcon
            // 
            this.btnIcon.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnIcon.BackgroundImage = global::SyraTec.Properties.Resources.icolarge;
            this.btnIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnIcon.FlatAppearance.BorderSize = 0;
            this.btnIcon.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnIcon.Location = new System.Drawing.Point(65, 2);
            this.btnIcon.Name = "btnIcon";
            this.btnIcon.Size = new System.Drawing.Size(28, 28);
            this.btnIcon.TabIndex = 3;
            this.btnIcon.UseVisualStyleBackColor = true;
            this.btnIcon.Click += new System.EventHandler(this.btnIcon_CheckedChanged);
            this.btnIcon.MouseEnter += new System.EventHandler(this.btnIcon_MouseEnter);
            this.btnIcon.MouseLeave += new System.EventHandler(this.btnIcon_MouseLeave);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnRefresh.BackgroundImage = global::SyraTec.Properties.Resources.refresh;
            this.btnRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnRefresh.FlatAppearance.BorderSize = 0;
            this.btnRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRefresh.Location = new System.Drawing.Point(100, 2);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(28, 28);
            this.btnRefresh.TabIndex = 4;
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            this.btnRefresh.MouseEnter += new System.EventHandler(this.btnRefresh_MouseEnter);
            this.btnRefresh.MouseLeave += new System.EventHandler(this.btnRefresh_MouseLeave);
            // 
            // actionPanel
            // 
            this.actionPanel.Controls.Add(this.btnUninstall);
            this.actionPanel.Controls.Add(this.btnChange);
            this.actionPanel.Controls.Add(this.btnRepair);
            this.actionPanel.Location = new System.Drawing.Point(140, 2);
            this.actionPanel.Name = "actionPanel";
            this.actionPanel.Size = new System.Drawing.Size(260, 30);
            this.actionPanel.TabIndex = 5;
            // 
            // btnUninstall
            // 
            this.btnUninstall.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnUninstall.Location = new System.Drawing.Point(3, 3);
            this.btnUninstall.Name = "btnUninstall";
            this.btnUninstall.Size = new System.Drawing.Size(75, 23);
            this.btnUninstall.TabIndex = 0;
            this.btnUninstall.Text = "Uninstall";
            this.btnUninstall.UseVisualStyleBackColor = true;
            this.btnUninstall.Visible = false;
            this.btnUninstall.Click += new System.EventHandler(this.btnUninstall_Click);
            // 
            // btnChange
            // 
            this.btnChange.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnChange.Location = new System.Drawing.Point(84, 3);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(75, 23);
            this.btnChange.TabIndex = 1;
            this.btnChange.Text = "Change";
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Visible = false;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // btnRepair
            // 
            this.btnRepair.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRepair.Location = new System.Drawing.Point(165, 3);
            this.btnRepair.Name = "btnRepair";
            this.btnRepair.Size = new System.Drawing.Size(75, 23);
            this.btnRepair.TabIndex = 2;
            this.btnRepair.Text = "Repair";
            this.btnRepair.UseVisualStyleBackColor = true;
            this.btnRepair.Visible = false;
            this.btnRepair.Click += new System.EventHandler(this.btnRepair_Click);
            // 
            // searchBox
            // 
            this.searchBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchBox.Location = new System.Drawing.Point(550, 5);
            this.searchBox.Name = "searchBox";
            this.searchBox.Size = new System.Drawing.Size(220, 20);
            this.searchBox.TabIndex = 6;
            this.searchBox.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // lblSearch
            // 
            this.lblSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(503, 9);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(44, 13);
            this.lblSearch.TabIndex = 7;
            this.lblSearch.Text = "Search:";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(340, 230);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(100, 23);
            this.progressBar1.TabIndex = 8;
            this.progressBar1.UseWaitCursor = true;
            // 
            // AddRemove
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 461);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblSearch);
            this.Controls.Add(this.searchBox);
            this.Controls.Add(this.actionPanel);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.btnIcon);
            this.Controls.Add(this.btnTile);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.listView1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(700, 400);
            this.Name = "AddRemove";
            this.Text = "Privilege Manager Remove Programs Utility";
            this.Load += new System.EventHandler(this.AddRemove_Load);
            this.actionPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.RadioButton btnDetails;
        private System.Windows.Forms.RadioButton btnTile;
        private System.Windows.Forms.RadioButton btnIcon;
        private System.Windows.Forms.RadioButton btnRefresh;
        private System.Windows.Forms.FlowLayoutPanel actionPanel;
        private System.Windows.Forms.Button btnUninstall;
        private System.Windows.Forms.Button btnChange;
        private System.Windows.Forms.Button btnRepair;
        private System.Windows.Forms.TextBox searchBox;
        private System.Windows.Forms.Label lblSearch;
        private System.Windows.Forms.ProgressBar progressBar1;
    }
}
