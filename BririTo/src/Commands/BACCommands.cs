/*
 * Defines the plugin's Rhino commands, each of which forwards one request to the shared manager
 * reached through BririTo.Instance.mMgr. Every command first asks mCB whether the BAC engine is
 * ready. When it is not, the command does nothing and still reports success to Rhino. Most
 * commands collect the ids of the selected objects and pass them, with the document's runtime
 * serial number as a string, to the manager. All but BACShowInfo then clear the ready flag, so
 * later commands are skipped until the flag is set true again.
 */
using System.Collections.Generic;
using BririTo;
using Rhino;
using Rhino.Commands;

namespace BririTo.Commands
{
    public class BACAddProperties : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor, so Instance returns null until the command has been constructed
        /// and the latest constructed object afterwards.
        /// </summary>
        static BACAddProperties _instance;
        public BACAddProperties()
        {
            _instance = this;
        }

        ///<summary>The only instance of the BACAddProperties command.</summary>
        public static BACAddProperties Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The name Rhino registers for this command and that users type to run it.
        /// </summary>
        public override string EnglishName
        {
            get { return "BACAddProperties"; }
        }

        /// <summary>
        /// Sends the selected ids to DataDownload with the add-properties flag set to true, then
        /// clears the ready flag. No check is made for an empty selection. Success is returned even
        /// when the engine was not ready and nothing ran.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (BririTo.Instance.mCB.IsBacEngineReady())
            {
                List<string> lSelectedObjects = RhinoTools.GetSelectedObjects(doc);

                // The document is identified to the manager by its runtime serial number, which
                // RhinoCommon assigns per session, rather than by the document object.
                BririTo.Instance.mMgr.DataDownload(doc.RuntimeSerialNumber.ToString(), lSelectedObjects.ToArray(), true /*add properties*/);
                // Clearing the flag right after the call means any BAC command run next is skipped
                // until the flag is set true again.
                BririTo.Instance.mCB.SetBacEngineReady(false);
            }
            return Rhino.Commands.Result.Success;
        }
    }

    public class BACDownload : Rhino.Commands.Command
    {
        static BACDownload _instance;
        public BACDownload()
        {
            _instance = this;
        }

        ///<summary>The only instance of the BACDownload command.</summary>
        public static BACDownload Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "BACDownload"; }
        }

        /// <summary>
        /// Calls Download without any document or selection data, then clears the ready flag.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (BririTo.Instance.mCB.IsBacEngineReady())
            {
                BririTo.Instance.mMgr.Download();
                BririTo.Instance.mCB.SetBacEngineReady(false);
            }
            return Rhino.Commands.Result.Success;
        }
    }

    public class BACSettings : Rhino.Commands.Command
    {
        static BACSettings _instance;
        public BACSettings()
        {
            _instance = this;
        }

        ///<summary>The only instance of the BACSettings command.</summary>
        public static BACSettings Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "BACSettings"; }
        }

        /// <summary>
        /// Opens the manager's settings without any document or selection data, then clears the
        /// ready flag.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (BririTo.Instance.mCB.IsBacEngineReady())
            {
                BririTo.Instance.mMgr.DisplaySettings();
                BririTo.Instance.mCB.SetBacEngineReady(false);
            }
            return Rhino.Commands.Result.Success;
        }
    }

    public class BACShowInfo : Rhino.Commands.Command
    {
        static BACShowInfo _instance;
        public BACShowInfo()
        {
            _instance = this;
        }

        ///<summary>The only instance of the BACShowInfo command.</summary>
        public static BACShowInfo Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "BACShowInfo"; }
        }

        /// <summary>
        /// Shows only the first selected object, looked up by its BAC id. Nothing happens when
        /// nothing is selected or when GetBACId returns null for that object. Unlike the other
        /// commands, it never clears the ready flag, so it can be run again straight away.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (BririTo.Instance.mCB.IsBacEngineReady())
            {
                List<string> lSelectedObjects = RhinoTools.GetSelectedObjects(doc);
                if (lSelectedObjects.Count != 0)
                {
                    string lBACObjectId = RhinoTools.GetBACId(doc, lSelectedObjects[0]);
                    if (lBACObjectId != null)
                    {
                        // ShowObject receives empty strings for its last two arguments.
                        BririTo.Instance.mMgr.ShowObject(lBACObjectId, "", "");
                    }
                }
            }
            return Rhino.Commands.Result.Success;
        }
    }

    public class BACUpdateVelberex : Rhino.Commands.Command
    {
        static BACUpdateVelberex _instance;
        public BACUpdateVelberex()
        {
            _instance = this;
        }

        ///<summary>The only instance of the BACUpdateVelberex command.</summary>
        public static BACUpdateVelberex Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "BACUpdateVelberex"; }
        }

        /// <summary>
        /// Passes the selected ids and the document serial number to Upstream, then clears the
        /// ready flag.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (BririTo.Instance.mCB.IsBacEngineReady())
            {
                List<string> lSelectedObjects = RhinoTools.GetSelectedObjects(doc);

                BririTo.Instance.mMgr.Upstream(doc.RuntimeSerialNumber.ToString(), lSelectedObjects.ToArray());
                BririTo.Instance.mCB.SetBacEngineReady(false);
            }
            return Rhino.Commands.Result.Success;
        }
    }

    public class BACUpdateProject : Rhino.Commands.Command
    {
        static BACUpdateProject _instance;
        public BACUpdateProject()
        {
            _instance = this;
        }

        ///<summary>The only instance of the BACUpdateProject command.</summary>
        public static BACUpdateProject Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "BACUpdateProject"; }
        }

        /// <summary>
        /// Same sequence as BACUpdateVelberex, but the manager's Update is called.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (BririTo.Instance.mCB.IsBacEngineReady())
            {
                List<string> lSelectedObjects = RhinoTools.GetSelectedObjects(doc);

                BririTo.Instance.mMgr.Update(doc.RuntimeSerialNumber.ToString(), lSelectedObjects.ToArray());
                BririTo.Instance.mCB.SetBacEngineReady(false);
            }
            return Rhino.Commands.Result.Success;
        }
    }

    public class BACUpload : Rhino.Commands.Command
    {
        static BACUpload _instance;
        public BACUpload()
        {
            _instance = this;
        }

        ///<summary>The only instance of the BACUpload command.</summary>
        public static BACUpload Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "BACUpload"; }
        }

        /// <summary>
        /// Same sequence again, this time calling Upload.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (BririTo.Instance.mCB.IsBacEngineReady())
            {
                List<string> lSelectedObjects = RhinoTools.GetSelectedObjects(doc);

                BririTo.Instance.mMgr.Upload(doc.RuntimeSerialNumber.ToString(), lSelectedObjects.ToArray());
                BririTo.Instance.mCB.SetBacEngineReady(false);
            }
            return Rhino.Commands.Result.Success;
        }
    }
}
