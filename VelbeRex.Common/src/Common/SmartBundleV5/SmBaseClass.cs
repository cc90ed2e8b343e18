/*
 * Shared base giving bundle classes an error-ignoring flag and an update type.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmBaseClass
    {
        public bool IgnoreErrors { get; set; }
        public UpdateType UpdateType { get; set; }
    }
}
