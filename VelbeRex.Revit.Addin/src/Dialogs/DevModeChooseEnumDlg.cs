/*
 * Fills a list box with the full names of every public enum in the assembly that defines Revit's
 * Element, sorted by name, and turns the chosen name back into its Type. OK and Cancel close the
 * dialog with their DialogResult and answer Enter and Escape.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace VelbeRex.Revit.Addin.Dialogs
{
    /// <summary>
    /// Lists the public enums of the Revit API by full name, for the developer dialog to export
    /// the chosen one as a table of values and labels.
    /// </summary>
    public class DevModeChooseEnumDlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListBox listBox_enums;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Button button_cancel;

        public DevModeChooseEnumDlg()
        {
            InitializeComponent();
            foreach (Type enumType in typeof(Element).Assembly.GetExportedTypes().Where(x => x.IsEnum).OrderBy(x => x.FullName))
            {
                listBox_enums.Items.Add(enumType.FullName);
            }
        }

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public Type GetSelectedType()
        {
            if (listBox_enums.SelectedItem == null)
                return null;
            // The name was taken from FullName in this same assembly, so the lookup finds it,
            // nested enums (written with '+') included.
            return typeof(Element).Assembly.GetType((string)listBox_enums.SelectedItem);
        }

        private void InitializeComponent()
        {
            this.listBox_enums = new System.Windows.Forms.ListBox();
            this.button_ok = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox_enums
            // 
            this.listBox_enums.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox_enums.Location = new System.Drawing.Point(12, 12);
            this.listBox_enums.Name = "listBox_enums";
            this.listBox_enums.Size = new System.Drawing.Size(410, 303);
            this.listBox_enums.TabIndex = 0;
            // 
            // button_ok
            // 
            this.button_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_ok.Location = new System.Drawing.Point(347, 326);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(75, 23);
            this.button_ok.TabIndex = 1;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(266, 326);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(75, 23);
            this.button_cancel.TabIndex = 2;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            // 
            // DevModeChooseEnumDlg
            // 
            this.AcceptButton = this.button_ok;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(434, 361);
            this.Controls.Add(this.listBox_enums);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.button_cancel);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Name = "DevModeChooseEnumDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose a Revit enum";
            this.ResumeLayout(false);
        }
    }
}
