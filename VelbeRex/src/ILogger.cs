/*
 * Declares a logging contract of three methods, each taking one message string.
 */
namespace VelbeRex
{
    public interface ILogger
    {
        void AddLogMessage(string inMsg);
        void AddLogWarning(string inMsg);
        void AddLogError(string inMsg);
    }
}
