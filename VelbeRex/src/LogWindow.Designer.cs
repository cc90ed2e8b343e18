namespace VelbeRex
{
    partial class LogWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.checkedListBox_filterlogtypes = new System.Windows.Forms.CheckedListBox();
            this.button_loadlog = new System.Windows.Forms.Button();
            this.treeView_logs = new System.Windows.Forms.TreeView();
            this.button_clear_log = new System.Windows.Forms.Button();
            this.button_openlogfolder = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(806, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Log Types :";
            // 
            // checkedListBox_filterlogtypes
            // 
            this.checkedListBox_filterlogtypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBox_filterlogtypes.FormattingEnabled = true;
            this.checkedListBox_filterlogtypes.Location = new System.Drawing.Point(806, 31);
            this.checkedListBox_filterlogtypes.Name = "checkedListBox_filterlogtypes";
            this.checkedListBox_filterlogtypes.Size = new System.Drawing.Size(190, 79);
            this.checkedListBox_filterlogtypes.TabIndex = 4;
            this.checkedListBox_filterlogtypes.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox_filterlogtypes_ItemCheck);
            // 
            // button_loadlog
            // 
            this.button_loadlog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_loadlog.Location = new System.Drawing.Point(809, 563);
            this.button_loadlog.Name = "button_loadlog";
            this.button_loadlog.Size = new System.Drawing.Size(187, 23);
            this.button_loadlog.TabIndex = 6;
            this.button_loadlog.Text = "Load Log File";
            this.button_loadlog.UseVisualStyleBackColor = true;
            this.button_loadlog.Click += new System.EventHandler(this.button_loadlog_Click);
            // 
            // treeView_logs
            // 
            this.treeView_logs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView_logs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_logs.Location = new System.Drawing.Point(12, 12);
            this.treeView_logs.Name = "treeView_logs";
            this.treeView_logs.Size = new System.Drawing.Size(788, 573);
            this.treeView_logs.TabIndex = 7;
            // 
            // button_clear_log
            // 
            this.button_clear_log.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_clear_log.Location = new System.Drawing.Point(809, 505);
            this.button_clear_log.Name = "button_clear_log";
            this.button_clear_log.Size = new System.Drawing.Size(190, 23);
            this.button_clear_log.TabIndex = 8;
            this.button_clear_log.Text = "Clear Log File";
            this.button_clear_log.UseVisualStyleBackColor = true;
            this.button_clear_log.Click += new System.EventHandler(this.button_clear_log_Click);
            // 
            // button_openlogfolder
            // 
            this.button_openlogfolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_openlogfolder.Location = new System.Drawing.Point(809, 534);
            this.button_openlogfolder.Name = "button_openlogfolder";
            this.button_openlogfolder.Size = new System.Drawing.Size(190, 23);
            this.button_openlogfolder.TabIndex = 9;
            this.button_openlogfolder.Text = "Open Log Folder";
            this.button_openlogfolder.UseVisualStyleBackColor = true;
            this.button_openlogfolder.Click += new System.EventHandler(this.button_openlogfolder_Click);
            // 
            // LogWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 597);
            this.Controls.Add(this.button_openlogfolder);
            this.Controls.Add(this.button_clear_log);
            this.Controls.Add(this.treeView_logs);
            this.Controls.Add(this.button_loadlog);
            this.Controls.Add(this.checkedListBox_filterlogtypes);
            this.Controls.Add(this.label2);
            this.Name = "LogWindow";
            this.Text = "LogWindow";
            this.Load += new System.EventHandler(this.LogWindow_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckedListBox checkedListBox_filterlogtypes;
        private System.Windows.Forms.Button button_loadlog;
        private System.Windows.Forms.TreeView treeView_logs;
        private System.Windows.Forms.Button button_clear_log;
        private System.Windows.Forms.Button button_openlogfolder;
    }
}
