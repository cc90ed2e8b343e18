/*
 * A revision file with a revision number string and a comment.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmRevision : SmBaseFile
    {
        public string RevisionNumber { get; set; }
        public string Comment { get; set; }
    }
}
