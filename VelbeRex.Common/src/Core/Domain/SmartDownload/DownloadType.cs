/*
 * Three download kinds; QDL, declared first, is the default 0.
 */
namespace VelbeRex.Core.Domain.SmartDownload
{
    public enum DownloadType
    {
        QDL,
        SDL,
        DDL
    }
}
