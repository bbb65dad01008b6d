/*
 * Defines four logging detail levels, numbered upward from none (0) to full (3).
 */
namespace JaldaRel.Licensing.Wrapper
{
    internal enum eLogLevel
    {
        loglNone = 0,
        loglMin = 1,
        loglAverage = 2,
        loglFull = 3
    }
}
