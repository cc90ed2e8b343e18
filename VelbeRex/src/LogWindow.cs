/*
 * Loads an XML log file into a dictionary keyed by command name and shows it as a tree, hiding
 * entries whose type is unchecked in the list box. LoadLogFile reads the whole file and puts the
 * Message elements found directly under the root into a "Defaults" group. Message elements under
 * each named GlobalCommand element go into a group of that name. UpdateLogList then rebuilds the
 * tree from mAllLogs and mFilteredLogTypes. Every filter change triggers that full rebuild. The
 * clear and open-folder buttons act on mCurrentLogPath, which LoadLogFile sets on each attempt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace VelbeRex
{
    public partial class LogWindow : Form
    {
        /// <summary>
        /// Maps a command name to its entries in the order they were parsed. LoadLogFile replaces
        /// it with a new dictionary on each load.
        /// </summary>
        Dictionary<string, List<LogEntry>> mAllLogs;
        /// <summary>
        /// May be null; in that case the form opens without loading any file.
        /// </summary>
        TortaVan mTortaVan;
        /// <summary>
        /// Set at the start of LoadLogFile, so it holds the path even when parsing then fails.
        /// </summary>
        string mCurrentLogPath;
        /// <summary>
        /// Holds the log type names that are currently checked; only entries whose LogType is in
        /// this list are shown.
        /// </summary>
        List<string> mFilteredLogTypes;

        #region ctor dtor and form functions


        public LogWindow(TortaVan inMgr)
        {
            mAllLogs = new Dictionary<string, List<LogEntry>>();
            mTortaVan = inMgr;
            InitializeComponent();

        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region events

        private void LogWindow_Load(object sender, System.EventArgs e)
        {
            // Created before the check items are added, because the ItemCheck handler and
            // UpdateLogList both read this list.
            mFilteredLogTypes = new List<string>();
            // These buttons stay disabled until LoadLogFile runs, since both need mCurrentLogPath.
            button_openlogfolder.Enabled = false;
            button_clear_log.Enabled = false;

            checkedListBox_filterlogtypes.Items.Add("Error", true);
            checkedListBox_filterlogtypes.Items.Add("Warning", true);
            checkedListBox_filterlogtypes.Items.Add("Message", true);
            checkedListBox_filterlogtypes.Items.Add("FunctionEntry", true);
            
            if (mTortaVan != null)
            {
                string currentLogPath = mTortaVan.DeveloperTools.CurrentLogPath;
                LoadLogFile(currentLogPath);
            }
        }

        #endregion



 

        #region some subrs

        /// <summary>
        /// Builds one parameter from an element's Name and Value attributes, its String children
        /// and its Childs element. Every child of Childs is parsed recursively as a parameter,
        /// whatever its element name. Example: Parameter Name="pos" Value="v" with two String
        /// children whose Value attributes are "1" and "2" gives Name "pos", Value "v" and Values
        /// ["1", "2"].
        /// </summary>
        private LogEntry.LogEntryParameter ParseXmlParameterNode(XmlNode inNode)
        {
            LogEntry.LogEntryParameter retObj = new LogEntry.LogEntryParameter();

            string paramName = "";
            string paramVal = "";

            foreach (XmlAttribute paramAttr in inNode.Attributes)
            {
                if(paramAttr.Name == "Name")
                {
                    paramName = paramAttr.InnerText;
                }
                else if(paramAttr.Name == "Value")
                {
                    paramVal = paramAttr.InnerText;
                }
            }

            foreach (XmlNode valuesNode in inNode.ChildNodes)
            {

                // Childs
                if (valuesNode.Name == "Childs")
                {
                    foreach (XmlNode childNode in valuesNode.ChildNodes)
                    {
                        retObj.Childs.Add(ParseXmlParameterNode(childNode));
                    }
                    // Skips the String check below for the Childs element itself.
                    continue;
                }

                // StringValue (Vector, Matrix, etc...)
                if (valuesNode.Name != "String")
                    continue;

                // A String element without a Value attribute still adds an empty string, so the
                // displayed indices count every String element.
                string stringVal = "";
                foreach (XmlAttribute valAttr in valuesNode.Attributes)
                {
                    // stringvalue
                    if (valAttr.Name == "Value")
                    {
                        stringVal = valAttr.InnerText;
                    }

                }

                retObj.Values.Add(stringVal);
            }

            // With a blank name, Name and Value both stay null even if a Value attribute exists,
            // and ToString then yields " : ".
            if (!String.IsNullOrWhiteSpace(paramName))
            {
                retObj.Name = paramName;
                retObj.Value = paramVal;
            }

            return retObj;
        }

        private void ParseGlobalXMLCommand(string commandName, XmlNode inParentNode)
        {
            // Scans only the direct children of inParentNode, so for the root call the messages
            // nested inside GlobalCommand elements are not picked up here.
            foreach (XmlNode parentNode in inParentNode.ChildNodes)
            {
                if (parentNode.Name == "Message")
                {
                    string type = "";
                    string thread = "";
                    string val = "";
                    foreach (XmlAttribute attrib in parentNode.Attributes)
                    {
                        // Type
                        if (attrib.Name == "Type")
                        {
                            type = attrib.InnerText;
                        }
                        // ThreadId
                        else if (attrib.Name == "ThreadId")
                        {
                            thread = attrib.InnerText;
                        }
                        // Value
                        else if (attrib.Name == "Value")
                        {
                            val = attrib.InnerText;
                        }
                    }

                    // If the log message is valid then create the log entry and attach it to the dictionnary
                    if (!String.IsNullOrWhiteSpace(type) && !String.IsNullOrWhiteSpace(thread) && !String.IsNullOrWhiteSpace(val))
                    {
                        // A message missing any of Type, ThreadId or Value is dropped without
                        // notice.
                        LogEntry entry = new LogEntry();
                        entry.LogType = type;
                        entry.ThreadId = thread;
                        entry.LogMessage = val;

                        // Is there any parameter list associated ?
                        foreach (XmlNode paramNode in parentNode.ChildNodes)
                        {
                            // Parameter
                            if (paramNode.Name == "Parameter")
                            {
                                // Only Parameter elements directly under the Message are read;
                                // their nested parameters come from the Childs handling.
                                entry.mParameters.Add(ParseXmlParameterNode(paramNode));
                            }
                        }

                        // If the command already exists, then just add the new log entry
                        if (mAllLogs.ContainsKey(commandName))
                        {
                            mAllLogs[commandName].Add(entry);
                        }
                        // Otherwise create it and add the log entry
                        else
                        {
                            // A group is created only when its first valid message arrives, so a
                            // command with no valid messages gets no tree node.
                            mAllLogs.Add(commandName, new List<LogEntry>());
                            mAllLogs[commandName].Add(entry);
                        }
                    }

                    
                }

            }
        }

        private void LoadLogFile(string logFile)
        {
            try
            {
                // Enabled before any reading, so the buttons stay usable even if this load fails.
                button_openlogfolder.Enabled = true;
                button_clear_log.Enabled = true;

                mCurrentLogPath = logFile;

                // Reset all logs previously loaded
                mAllLogs = new Dictionary<string, List<LogEntry>>();

                // Load the XML in an XML Doc
                XmlDocument doc = new XmlDocument();

                string documentContent = "";
                using (StreamReader sReader = new StreamReader(logFile))
                {
                    documentContent += sReader.ReadToEnd();
                    sReader.Close();
                }
                doc.LoadXml(documentContent);

                // The document's first child node is taken as the root.
                XmlNode rootNode = doc.ChildNodes[0];

                // Command without names
                string defaultCommandName = "Defaults";
                // Messages placed directly under the root are grouped under this fixed name.
                ParseGlobalXMLCommand(defaultCommandName, rootNode);

                // Now each named Global Command
                foreach (XmlNode globalCommandNode in rootNode.ChildNodes)
                {
                    // We only want global commands
                    if (globalCommandNode.Name != "GlobalCommand")
                        continue;

                    // Get the name first
                    foreach (XmlAttribute attrib in globalCommandNode.Attributes)
                    {
                        // Name
                        if (attrib.Name != "Name")
                            continue;

                        // A GlobalCommand without a Name attribute is skipped. Elements that share
                        // a name add to the same group, so their entries are merged.
                        string commandName = attrib.InnerText;
                        ParseGlobalXMLCommand(commandName, globalCommandNode);
                        break;
                    }
                }

                // Update the tree log
                UpdateLogList();
            }
            catch (Exception ex)
            {
                // Any failure lands here before UpdateLogList runs. The tree keeps its previous
                // nodes, while mAllLogs may already be replaced or partly filled, and the next
                // filter change rebuilds from that.
                MessageBox.Show(System.Windows.Forms.Control.FromHandle(this.Handle) as IWin32Window, "Error During Log File Loading : " + ex.Message);
            }
            catch 
            {
                MessageBox.Show(System.Windows.Forms.Control.FromHandle(this.Handle) as IWin32Window, "Error During Log File Loading");
            }
        }

        /// <summary>
        /// Fill the param tree
        /// </summary>
        private void AddParameter(LogEntry.LogEntryParameter param , TreeNode root)
        {
            // Create the node
            TreeNode node = new TreeNode(param.ToString());

            // Sub-parameters are added before the value nodes, so they appear first under the
            // parameter.
            foreach (LogEntry.LogEntryParameter childParam in param.Childs)
            {
                AddParameter(childParam, node);
            }

            for (int i = 0; i < param.Values.Count; i++)
            {
                // Example: for Values ["1.5", "2"] this produces the nodes "0 : 1.5" and "1 : 2".
                string  valIdx = i.ToString() + " : " + param.Values[i];
                TreeNode valueNode = new TreeNode(valIdx);
                node.Nodes.Add(valueNode);
            }

            // Add the Node to the parent
            root.Nodes.Add(node);
        }
        #endregion

        #region button events

        /// <summary>
        /// Rebuilds the whole tree from mAllLogs. Every command gets a node, even when the filter
        /// hides all of its entries.
        /// </summary>
        private void UpdateLogList()
        {
            // Clear the treeview
            this.treeView_logs.Nodes.Clear();

            // Add all commands
            foreach (string command in mAllLogs.Keys)
            {
                TreeNode commandNode = new TreeNode(command);

                foreach (LogEntry entry in mAllLogs[command])
                {
                    // An exact, case-sensitive match against the check box texts. Since only those
                    // four texts can enter mFilteredLogTypes, entries of any other type are never
                    // shown.
                    if (!mFilteredLogTypes.Contains(entry.LogType))
                        continue;

                    TreeNode newNode = new TreeNode(entry.ToString());
                    // The colour depends on the entry's LogType.
                    newNode.ForeColor = GetItemForeColor(entry);

                    foreach (LogEntry.LogEntryParameter param in entry.mParameters)
                    {
                        AddParameter(param, newNode);
                    }

                    commandNode.Nodes.Add(newNode);
                }

                this.treeView_logs.Nodes.Add(commandNode);
            }
        }

        /// <summary>
        /// Maps Error to red, Warning to orange and FunctionEntry to green. Message and any other
        /// type get black.
        /// </summary>
        private System.Drawing.Color GetItemForeColor(LogEntry le)
        {
            if (le.LogType == "Error")
            {
                return System.Drawing.Color.Red;
            }
            else if (le.LogType == "Warning")
            {
                return System.Drawing.Color.Orange;
            }
            else if (le.LogType == "Message")
            {
                return System.Drawing.Color.Black;
            }
            else if (le.LogType == "FunctionEntry")
            {
                return System.Drawing.Color.Green;
            }
            else
            {
                return System.Drawing.Color.Black;
            }
        }
        
        private void button_loadlog_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileLogFolderDialog = new OpenFileDialog();
            openFileLogFolderDialog.Filter = "VelbeRex Log File (*.xml)|*.xml";
            openFileLogFolderDialog.FilterIndex = 0;
            // Starts in a VelbeRex\Logs folder under the user's application data folder.
            // Cancelling the dialog leaves the current log loaded.
            openFileLogFolderDialog.InitialDirectory = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "VelbeRex", "Logs");
            if (openFileLogFolderDialog.ShowDialog() == DialogResult.OK)
            {
                string filePath = openFileLogFolderDialog.FileName;
                LoadLogFile(filePath);
            }
        }



        /// <summary>
        /// ItemCheck fires before the item's state changes, so e.NewValue gives the state being
        /// set. The Contains checks keep each type listed at most once.
        /// </summary>
        private void checkedListBox_filterlogtypes_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Check
            if (e.NewValue == CheckState.Checked)
            {
                if (!mFilteredLogTypes.Contains(this.checkedListBox_filterlogtypes.Items[e.Index].ToString()))
                {
                    mFilteredLogTypes.Add(this.checkedListBox_filterlogtypes.Items[e.Index].ToString());
                }
            }
            // Unckeck
            else
            {
                if (mFilteredLogTypes.Contains(this.checkedListBox_filterlogtypes.Items[e.Index].ToString()))
                {
                    mFilteredLogTypes.Remove(this.checkedListBox_filterlogtypes.Items[e.Index].ToString());
                }

            }

            // The tree is rebuilt right away, so the change shows at once.
            UpdateLogList();
        }

        private void button_clear_log_Click(object sender, EventArgs e)
        {
            // Overwrites the current file with an empty root element. mAllLogs and the tree are
            // left untouched, so the old entries stay visible until the file is reloaded.
            using (StreamWriter writer = new StreamWriter(this.mCurrentLogPath, false))
            {
                writer.WriteLine("<root>\r\n</root>\r\n");
                writer.Close();
            }
        }

        private void button_openlogfolder_Click(object sender, EventArgs e)
        {
            // Opens Explorer on the folder that contains the current log file.
            Process.Start("explorer.exe", Path.GetDirectoryName(mCurrentLogPath));
        }
        #endregion

        #region LogEntry class declaration
        /// <summary>
        /// Holds one parsed Message element together with its top-level parameters.
        /// </summary>
        public class LogEntry
        {
            public LogEntry()
            {
                mParameters = new List<LogEntryParameter>();
            }


            public string ThreadId { get; set; }
            public string LogType { get; set; }
            public string LogMessage { get; set; }
            public List<LogEntryParameter> mParameters { get; set; }

            public override string ToString()
            {
                // Example: ThreadId "3", LogType "Error" and LogMessage "boom" give "[Thread #3] -
                // Error : boom".
                return "[Thread #" + ThreadId + "] - " + LogType + " : " + LogMessage + "";
            }


            /// <summary>
            /// Represent an actual param, it can have : a value , a list of sub LogEntryParameter , and a list of values
            /// </summary>
            public class LogEntryParameter
            {
                public LogEntryParameter()
                {
                    Childs = new List<LogEntryParameter>();
                    Values = new List<string>();
                }


                public string Name { get; set; }
                public string Value { get; set; }
                public List<string> Values { get; set; }

                public override string ToString()
                {
                    // Example: "pos : v". With both values null, this gives " : ".
                    return Name + " : " + Value;
                }

                /// <summary>
                /// Sub-parameters parsed from the Childs element. AddParameter shows them as nested
                /// nodes.
                /// </summary>
                public List<LogEntryParameter> Childs { get; set; }
            }

        }
        #endregion
    }
    
}
