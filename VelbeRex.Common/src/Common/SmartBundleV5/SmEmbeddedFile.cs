/*
 * Records an embedded file's extension; SmModel.EmbeddedFiles lists these.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmEmbeddedFile : SmBaseClass
    {
        public string Extension { get; set; }
    }
}
