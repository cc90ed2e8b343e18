/*
 * A preview file with its own level-of-detail string; SmModel.Preview holds one.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmModelViewer : SmBaseFile
    {
        public string Lod { get; set; }
    }
}
