/*
 * Nine enum values numbered 0 to 8 by default; kInvalid is 8.
 */
namespace VelbeRex
{
    public enum EldeVex
    {
        kEn,
        kFr,
        kDe,
        kIt,
        kEs,
        kNl,
        kPt,
        kPl,
        kInvalid
    }
}
