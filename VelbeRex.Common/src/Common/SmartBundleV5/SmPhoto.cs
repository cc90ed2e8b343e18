/*
 * A photo file whose members all come from SmBaseFile.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmPhoto : SmBaseFile
    {
    }
}
