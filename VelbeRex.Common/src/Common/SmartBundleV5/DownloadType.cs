/*
 * Serializable enum of three download kinds; QDL, declared first, is the default 0.
 */
using System;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public enum DownloadType
    {
        QDL,
        SDL,
        DDL
    }
}
