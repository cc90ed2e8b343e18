/*
 * A developer-only Windows Forms dialog for a Revit add-in that reads and changes plugin state
 * kept in Properties.Settings.Default and in the BacEngine manager reached through
 * GlobalApplication. On Load it copies the saved upload flag, a start/stop caption and the current
 * log precision into the controls, and enables the category button only when the selection is a
 * single system-family element. The action buttons start or stop the engine, export a Revit DB
 * enum to a tab-separated file, show the selected element's built-in category, queue a BundleCAO
 * file through the task processor, and open the log window. Only OK writes the checkbox back to
 * settings, while the radio buttons change log precision at once, so cancelling does not undo
 * them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using VelbeRex.Revit.Addin.Tools.Auxiliary;

namespace VelbeRex.Revit.Addin.Dialogs
{
    public class DevModeDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Load and the start/stop click both overwrite the button caption with one of these two
        /// strings, replacing the literal caption set in InitializeComponent.
        /// </summary>
        public const string startBACText = "Start BacEngine";
        public const string stopBACText = "Stop BacEngine";

        #region Class members
        /// <summary>
        /// Nothing in the shown code assigns this container, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion

        #region Controls definitions
        #region button_ok
        private System.Windows.Forms.Button button_ok;

        /// <summary>
        /// The checkbox value is only assigned to the in-memory settings object here; closing
        /// through Cancel or the window frame leaves the setting as it was.
        /// </summary>
        private void button_ok_Click(object sender, System.EventArgs e)
        {
            // save  "EnableAllFamilySystemForUpload"
            Properties.Settings.Default.EnableAllFamilySystemForUpload = checkBox_sysfamily.Checked;

            // Setting DialogResult before Close makes the caller's ShowDialog return OK.
            DialogResult = DialogResult.OK ;
            Close();
        }

        #endregion
        #region button_cancel
        /// <summary>
        /// The designer gives this button DialogResult.Cancel, so clicking it closes the modal
        /// dialog without any handler.
        /// </summary>
        private System.Windows.Forms.Button button_cancel;
        #endregion
        #region groupBox_pluginparameters

        private System.Windows.Forms.GroupBox groupBox_pluginparameters;
        #endregion
        #region button_startstop
        private System.Windows.Forms.Button button_startstop;
        #endregion
        #region groupBox_actions
        private System.Windows.Forms.GroupBox groupBox_actions;
        #endregion
        #region button_exportptypes
        private System.Windows.Forms.Button button_exportptypes;
        #endregion
        #region checkBox_sys_family
        private System.Windows.Forms.CheckBox checkBox_sysfamily;
        #endregion
        #region button_show_builtincategory

        private System.Windows.Forms.Button button_show_builtincategory;
        #endregion
        #region button_executeBundleCAO

        private System.Windows.Forms.Button button_executeBundleCAO;
        #endregion
        #region button_showlog
        private System.Windows.Forms.Button button_showlog;
        #endregion
        #region groupBox_logs
        private System.Windows.Forms.GroupBox groupBox_logs;
        #endregion
        #region radioButton_logprecise
        private System.Windows.Forms.RadioButton radioButton_logprecise;
        #endregion
        #region radioButton_logstandard
        private System.Windows.Forms.RadioButton radioButton_logstandard;
        #endregion
        #region radioButton_loghyperPrecise
        private System.Windows.Forms.RadioButton radioButton_loghyperPrecise;
        #endregion
        #endregion

        #region Dialog Handlers
        public DevModeDlg()
        {
            // Controls and event wiring are built here; their values are only filled in when the
            // Load event fires.
            InitializeComponent();
        }

        /// <summary>
        /// Wired to the form's Load event in InitializeComponent.
        /// </summary>
        private void PreferencesPrivateDlg_Load(object sender, System.EventArgs e)
        {
            // map  EnableAllFamilySystemForUpload
            checkBox_sysfamily.Checked = Properties.Settings.Default.EnableAllFamilySystemForUpload;

            // Start Strop button
            if (Properties.Settings.Default.StartPluginWithRevit == false)
            {
                // The caption here follows the saved StartPluginWithRevit setting, whereas
                // button_startstop_Click branches on ExternalApplication.sPluginInitialised.
                button_startstop.Text = startBACText;
            }
            else
            {
                button_startstop.Text = stopBACText;
            }

            // select log precision
            BACDeveloperTools devTools = GlobalApplication.sBacEngineMgr?.DeveloperTools;
            // Setting Checked raises CheckedChanged, which writes the same precision straight back
            // to DeveloperTools. If no case matches, or the engine is stopped, no radio button is checked.
            if (devTools?.LogPrecision == BACDeveloperTools.eLogPrecision.kStandard)
            {
                radioButton_logstandard.Checked = true;
            }
            // The three tests compare against distinct values, so at most one radio button is
            // checked.
            if (devTools?.LogPrecision == BACDeveloperTools.eLogPrecision.kPrecise)
            {
                radioButton_logprecise.Checked = true;
            }
            if (devTools?.LogPrecision == BACDeveloperTools.eLogPrecision.kFull)
            {
                radioButton_loghyperPrecise.Checked = true;
            }

            // Disabled by default; it is enabled only when exactly one selected element maps to a
            // BaseRevitObject whose IsSystemFamily is true. With nothing selected the loop below
            // never runs and it stays disabled.
            button_show_builtincategory.Enabled = false;
            // check if anobject is selected 
            if (GlobalApplication.sUIApp.ActiveUIDocument != null)
            {
                var selectedIdGroup = (GlobalApplication.sUIApp.ActiveUIDocument.Selection.GetElementIds());
                // Example: two selected walls give Count 2, so the button stays disabled.
                if (selectedIdGroup.Count > 1)
                {
                    button_show_builtincategory.Enabled = false;
                    // This block is the last step of Load, so returning early skips nothing else.
                    return;
                }

                foreach (var selectedId in selectedIdGroup)
                {
                    // Elements that the factory does not map come back as null and leave the
                    // button disabled.
                    BaseRevitObject rvtObject = RevitObjectFactory.MakeRevitObject(GlobalApplication.sUIApp.ActiveUIDocument.Document.GetElement(selectedId));

                    // Family ?
                    if (rvtObject != null)
                    {
                        // System family?
                        if (rvtObject.IsSystemFamily)
                        {

                            button_show_builtincategory.Enabled = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region Controls Handlers
        private void button_startstop_Click(object sender, System.EventArgs e)
        {
            // The branch follows the live initialisation flag, so a click always does the opposite
            // of the engine's current state and then relabels the button to match.
            if (ExternalApplication.sPluginInitialised == true)
            {
                GlobalApplication.Stop();
                button_startstop.Text = startBACText;
            }
            else
            {
                // The engine is restarted with the application object kept by ExternalApplication.
                GlobalApplication.Start(ExternalApplication.sControlledApp);
                button_startstop.Text = stopBACText;
            }
        }

        /// <summary>
        /// Find if in this version of Revit a label function exists for the enum type
        /// </summary>
        /// <param name="enumType">the enum type tested</param>
        /// <returns>MethodInfo for getLabelMethod, null if none found</returns>
        private System.Reflection.MethodInfo HasLabelUtilMethod(Type enumType)
        {
            System.Reflection.MethodInfo labelMethod = null;

            // Looking the overload up at run time means an enum the running Revit has no
            // GetLabelFor overload for yields null rather than a missing-method failure.
            foreach (var method in typeof(LabelUtils).GetMethods())
            {
                // Only the function GetLabelFor interests us
                if (method.Name == "GetLabelFor")
                {
                    System.Reflection.ParameterInfo[] chkParameters = method.GetParameters();
                    if (chkParameters.Length != 1) continue;
                    // The parameter type must equal the enum type exactly; overloads taking other
                    // enums are skipped. The first match wins.
                    if (chkParameters[0].ParameterType != enumType) continue;

                    labelMethod = method;
                    break;
                }
            }

            return labelMethod;
        }

        private void button_exportptypes_Click(object sender, System.EventArgs e)
        {
            // Nothing happens unless the user picks a type and confirms both the enum dialog and
            // the save dialog.
            DevModeChooseEnumDlg typeEnumDlg = new DevModeChooseEnumDlg();

            if (typeEnumDlg.ShowDialog() == DialogResult.OK)
            {
                Type myType = typeEnumDlg.GetSelectedType();
                if (myType != null)
                {
                    // A null result means the file gets two columns instead of three.
                    System.Reflection.MethodInfo labelMethod = HasLabelUtilMethod(myType);

                    SaveFileDialog savefiledialog1 = new SaveFileDialog();
                    savefiledialog1.Title = "Choose new csv file";
                    savefiledialog1.Filter = "csv file (*.csv)|*.csv";
                    savefiledialog1.FilterIndex = 0;
                    savefiledialog1.RestoreDirectory = true;

                    if (savefiledialog1.ShowDialog() == DialogResult.OK)
                    {
                        // OpenFile creates or overwrites the chosen file.
                        Stream s = savefiledialog1.OpenFile();
                        if (s != null)
                        {
                            StreamWriter sw = new StreamWriter(s);

                            // header
                            string header = "Valeur\tNom";
                            // The header gets a third column only when a label method exists, so
                            // header and rows always have the same column count.
                            if (labelMethod != null)
                            {
                                header += "\tNom Utilisateur";
                            }
                            sw.WriteLine(header);

                            // content
                            string[] names = Enum.GetNames(myType);
                            // Enum.GetNames and Enum.GetValues return entries in the same order,
                            // so this counter pairs each value with its own name.
                            int namesIndex = 0;

                            foreach (var thisValue in Enum.GetValues(myType))
                            {
                                // sinon ligne simple
                                if (labelMethod == null)
                                {
                                    // The cast unboxes the value as int, which works for enums
                                    // whose underlying type is int. {0, 3} right-aligns the number
                                    // to width 3, so value 5 named Foo becomes "  5\tFoo".
                                    sw.WriteLine("{0, 3}\t{1}", (int)thisValue, names[namesIndex]);
                                }
                                else
                                {
                                    // Invoke is given a boxed value of the chosen enum type to
                                    // match the GetLabelFor parameter.
                                    object myParameter = Enum.ToObject(myType, (int)thisValue);

                                    string humanReadableName = "";
                                    // If the label call throws for a value, the exception is
                                    // swallowed and that row's third column stays empty.
                                    try
                                    {
                                        humanReadableName = labelMethod.Invoke(null, new object[] { myParameter }) as string;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    sw.WriteLine("{0, 3}\t{1}\t{2}", (int)thisValue, names[namesIndex], humanReadableName);
                                }
                                namesIndex++;
                            }

                            // Closing the writer flushes the rows and closes the underlying file
                            // stream.
                            sw.Close();
                        }
                    }
                }
            }
        }
        private void button_show_builtincategory_Click(object sender, System.EventArgs e)
        {
            // The selection is read again at click time, because it may have changed since Load
            // enabled the button.
            if (GlobalApplication.sUIApp.ActiveUIDocument != null)
            {
                var selectedIdGroup = (GlobalApplication.sUIApp.ActiveUIDocument.Selection.GetElementIds());
                if (selectedIdGroup.Count > 1) return;

                foreach (var selectedId in selectedIdGroup)
                {
                    Element elementObj = GlobalApplication.sUIApp.ActiveUIDocument.Document.GetElement(selectedId);
                    BaseRevitObject rvtObject = RevitObjectFactory.MakeRevitObject(elementObj);
                    if (rvtObject != null)
                    {
                        // find category Name
                        string categoryName = rvtObject.RvtCategory == null ? Utils.GetNullCategoryName(rvtObject) : ((BuiltInCategory)rvtObject.RvtCategory.Id.IntegerValue).ToString();

                        // show message box
                        MessageBox.Show(categoryName);
                    }
                }
            }
        }
        private void button_executeBundleCAO_Click(object sender, System.EventArgs e)
        {
            // create open file dialog
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = @"BundleCAO File (*.xml)|*.xml";
            openFileDialog.FilterIndex = 0;
            // The starting folder is the last VelbeRex path kept by DeveloperTools.
            openFileDialog.InitialDirectory = GlobalApplication.sBacEngineMgr.DeveloperTools.VelbeRexLastPath;

            // ask file name
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string path = openFileDialog.FileName;

                // A null proxy from ReadBundleCAO means nothing is queued.
                BACCallback.BACDownloadIsReadySignal commandProxy = GlobalApplication.sBacEngineMgr.DeveloperTools.ReadBundleCAO(path);

                if (commandProxy != null)
                {
                    // The insertion is not run here; the task is queued on
                    // ExternalApplication.TaskProcessor.
                    InsertFileTask insertFileTask = new InsertFileTask(commandProxy);
                    ExternalApplication.TaskProcessor.AddTask(insertFileTask);
                }
            }
        }

        private void button_showlog_Click(object sender, EventArgs e)
        {
            // The log window is modal and owned by this dialog, so this dialog is blocked until
            // the log window closes.
            Form form = new VelbeRex.LogWindow(GlobalApplication.sBacEngineMgr);
            form.Owner = this;
            form.ShowDialog();
        }

        private void radioButton_logstandard_CheckedChanged(object sender, EventArgs e)
        {
            // Changing the selection raises CheckedChanged on both the old and the new button.
            // Example: moving from Standard to Precise fires this handler with Checked false, so
            // only the Precise handler writes a value.
            if (radioButton_logstandard.Checked == true)
            {
                GlobalApplication.sBacEngineMgr.DeveloperTools.LogPrecision = BACDeveloperTools.eLogPrecision.kStandard;
            }
        }

        private void radioButton_logprecise_CheckedChanged(object sender, EventArgs e)
        {
            // Like the other radio handlers, this writes only when its own button becomes checked.
            if (radioButton_logprecise.Checked == true)
            {
                GlobalApplication.sBacEngineMgr.DeveloperTools.LogPrecision = BACDeveloperTools.eLogPrecision.kPrecise;
            }
        }

        private void radioButton_logHyperprecise_CheckedChanged(object sender, EventArgs e)
        {
            // The Full level maps to eLogPrecision.kFull, even though the control's name says
            // hyperPrecise.
            if (radioButton_loghyperPrecise.Checked == true)
            {
                GlobalApplication.sBacEngineMgr.DeveloperTools.LogPrecision = BACDeveloperTools.eLogPrecision.kFull;
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The disposing check keeps managed cleanup out of the finalizer path; base.Dispose
            // still runs in both cases.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_ok = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.groupBox_pluginparameters = new System.Windows.Forms.GroupBox();
            this.groupBox_logs = new System.Windows.Forms.GroupBox();
            this.radioButton_loghyperPrecise = new System.Windows.Forms.RadioButton();
            this.button_showlog = new System.Windows.Forms.Button();
            this.radioButton_logprecise = new System.Windows.Forms.RadioButton();
            this.radioButton_logstandard = new System.Windows.Forms.RadioButton();
            this.checkBox_sysfamily = new System.Windows.Forms.CheckBox();
            this.button_startstop = new System.Windows.Forms.Button();
            this.groupBox_actions = new System.Windows.Forms.GroupBox();
            this.button_executeBundleCAO = new System.Windows.Forms.Button();
            this.button_show_builtincategory = new System.Windows.Forms.Button();
            this.button_exportptypes = new System.Windows.Forms.Button();
            this.groupBox_pluginparameters.SuspendLayout();
            this.groupBox_logs.SuspendLayout();
            this.groupBox_actions.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_ok
            // 
            this.button_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ok.Location = new System.Drawing.Point(631, 340);
            this.button_ok.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(75, 23);
            this.button_ok.TabIndex = 2;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(549, 340);
            this.button_cancel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(75, 23);
            this.button_cancel.TabIndex = 3;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            // 
            // groupBox_pluginparameters
            // 
            this.groupBox_pluginparameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_pluginparameters.Controls.Add(this.groupBox_logs);
            this.groupBox_pluginparameters.Controls.Add(this.checkBox_sysfamily);
            this.groupBox_pluginparameters.Location = new System.Drawing.Point(12, 12);
            this.groupBox_pluginparameters.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox_pluginparameters.Name = "groupBox_pluginparameters";
            this.groupBox_pluginparameters.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox_pluginparameters.Size = new System.Drawing.Size(329, 322);
            this.groupBox_pluginparameters.TabIndex = 4;
            this.groupBox_pluginparameters.TabStop = false;
            this.groupBox_pluginparameters.Text = "Variables";
            // 
            // groupBox_logs
            // 
            this.groupBox_logs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_logs.Controls.Add(this.radioButton_loghyperPrecise);
            this.groupBox_logs.Controls.Add(this.button_showlog);
            this.groupBox_logs.Controls.Add(this.radioButton_logprecise);
            this.groupBox_logs.Controls.Add(this.radioButton_logstandard);
            this.groupBox_logs.Location = new System.Drawing.Point(7, 158);
            this.groupBox_logs.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox_logs.Name = "groupBox_logs";
            this.groupBox_logs.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox_logs.Size = new System.Drawing.Size(316, 158);
            this.groupBox_logs.TabIndex = 3;
            this.groupBox_logs.TabStop = false;
            this.groupBox_logs.Text = "Log Configuration";
            // 
            // radioButton_loghyperPrecise
            // 
            this.radioButton_loghyperPrecise.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_loghyperPrecise.AutoSize = true;
            this.radioButton_loghyperPrecise.Location = new System.Drawing.Point(8, 85);
            this.radioButton_loghyperPrecise.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButton_loghyperPrecise.Name = "radioButton_loghyperPrecise";
            this.radioButton_loghyperPrecise.Size = new System.Drawing.Size(202, 21);
            this.radioButton_loghyperPrecise.TabIndex = 2;
            this.radioButton_loghyperPrecise.TabStop = true;
            this.radioButton_loghyperPrecise.Text = "Full (socket transfert dump)";
            this.radioButton_loghyperPrecise.UseVisualStyleBackColor = true;
            this.radioButton_loghyperPrecise.CheckedChanged += new System.EventHandler(this.radioButton_logHyperprecise_CheckedChanged);
            // 
            // button_showlog
            // 
            this.button_showlog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button_showlog.Location = new System.Drawing.Point(8, 113);
            this.button_showlog.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button_showlog.Name = "button_showlog";
            this.button_showlog.Size = new System.Drawing.Size(295, 28);
            this.button_showlog.TabIndex = 6;
            this.button_showlog.Text = "Show Log";
            this.button_showlog.UseVisualStyleBackColor = true;
            this.button_showlog.Click += new System.EventHandler(this.button_showlog_Click);
            // 
            // radioButton_logprecise
            // 
            this.radioButton_logprecise.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_logprecise.AutoSize = true;
            this.radioButton_logprecise.Location = new System.Drawing.Point(8, 57);
            this.radioButton_logprecise.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButton_logprecise.Name = "radioButton_logprecise";
            this.radioButton_logprecise.Size = new System.Drawing.Size(273, 21);
            this.radioButton_logprecise.TabIndex = 1;
            this.radioButton_logprecise.TabStop = true;
            this.radioButton_logprecise.Text = "Precise (more infos, file transfert copy)";
            this.radioButton_logprecise.UseVisualStyleBackColor = true;
            this.radioButton_logprecise.CheckedChanged += new System.EventHandler(this.radioButton_logprecise_CheckedChanged);
            // 
            // radioButton_logstandard
            // 
            this.radioButton_logstandard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.radioButton_logstandard.AutoSize = true;
            this.radioButton_logstandard.Location = new System.Drawing.Point(8, 28);
            this.radioButton_logstandard.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButton_logstandard.Name = "radioButton_logstandard";
            this.radioButton_logstandard.Size = new System.Drawing.Size(87, 21);
            this.radioButton_logstandard.TabIndex = 0;
            this.radioButton_logstandard.TabStop = true;
            this.radioButton_logstandard.Text = "Standard";
            this.radioButton_logstandard.UseVisualStyleBackColor = true;
            this.radioButton_logstandard.CheckedChanged += new System.EventHandler(this.radioButton_logstandard_CheckedChanged);
            // 
            // checkBox_sysfamily
            // 
            this.checkBox_sysfamily.AutoSize = true;
            this.checkBox_sysfamily.Location = new System.Drawing.Point(5, 21);
            this.checkBox_sysfamily.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.checkBox_sysfamily.Name = "checkBox_sysfamily";
            this.checkBox_sysfamily.Size = new System.Drawing.Size(150, 21);
            this.checkBox_sysfamily.TabIndex = 1;
            this.checkBox_sysfamily.Text = "Enable All System Families For Upload";
            this.checkBox_sysfamily.UseVisualStyleBackColor = true;
            // 
            // button_startstop
            // 
            this.button_startstop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_startstop.Location = new System.Drawing.Point(8, 23);
            this.button_startstop.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button_startstop.Name = "button_startstop";
            this.button_startstop.Size = new System.Drawing.Size(289, 28);
            this.button_startstop.TabIndex = 2;
            this.button_startstop.Text = "Stop BacEngine";
            this.button_startstop.UseVisualStyleBackColor = true;
            this.button_startstop.Click += new System.EventHandler(this.button_startstop_Click);
            // 
            // groupBox_actions
            // 
            this.groupBox_actions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_actions.Controls.Add(this.button_executeBundleCAO);
            this.groupBox_actions.Controls.Add(this.button_show_builtincategory);
            this.groupBox_actions.Controls.Add(this.button_exportptypes);
            this.groupBox_actions.Controls.Add(this.button_startstop);
            this.groupBox_actions.Location = new System.Drawing.Point(348, 12);
            this.groupBox_actions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox_actions.Name = "groupBox_actions";
            this.groupBox_actions.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox_actions.Size = new System.Drawing.Size(361, 322);
            this.groupBox_actions.TabIndex = 5;
            this.groupBox_actions.TabStop = false;
            this.groupBox_actions.Text = "Actions";
            // 
            // button_executeBundleCAO
            // 
            this.button_executeBundleCAO.Location = new System.Drawing.Point(8, 130);
            this.button_executeBundleCAO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button_executeBundleCAO.Name = "button_executeBundleCAO";
            this.button_executeBundleCAO.Size = new System.Drawing.Size(289, 28);
            this.button_executeBundleCAO.TabIndex = 5;
            this.button_executeBundleCAO.Text = "Execute BundleCAO";
            this.button_executeBundleCAO.UseVisualStyleBackColor = true;
            this.button_executeBundleCAO.Click += new System.EventHandler(this.button_executeBundleCAO_Click);
            // 
            // button_show_builtincategory
            // 
            this.button_show_builtincategory.Location = new System.Drawing.Point(8, 95);
            this.button_show_builtincategory.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button_show_builtincategory.Name = "button_show_builtincategory";
            this.button_show_builtincategory.Size = new System.Drawing.Size(289, 28);
            this.button_show_builtincategory.TabIndex = 4;
            this.button_show_builtincategory.Text = "Show Selected System Family Category";
            this.button_show_builtincategory.UseVisualStyleBackColor = true;
            this.button_show_builtincategory.Click += new System.EventHandler(this.button_show_builtincategory_Click);
            // 
            // button_exportptypes
            // 
            this.button_exportptypes.Location = new System.Drawing.Point(8, 59);
            this.button_exportptypes.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button_exportptypes.Name = "button_exportptypes";
            this.button_exportptypes.Size = new System.Drawing.Size(289, 28);
            this.button_exportptypes.TabIndex = 3;
            this.button_exportptypes.Text = "Export Revit DB Enum";
            this.button_exportptypes.UseVisualStyleBackColor = true;
            this.button_exportptypes.Click += new System.EventHandler(this.button_exportptypes_Click);
            // 
            // DevModeDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(717, 374);
            this.Controls.Add(this.groupBox_actions);
            this.Controls.Add(this.groupBox_pluginparameters);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_ok);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "DevModeDlg";
            this.Text = "DevModeDlg";
            this.Load += new System.EventHandler(this.PreferencesPrivateDlg_Load);
            this.groupBox_pluginparameters.ResumeLayout(false);
            this.groupBox_pluginparameters.PerformLayout();
            this.groupBox_logs.ResumeLayout(false);
            this.groupBox_logs.PerformLayout();
            this.groupBox_actions.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
