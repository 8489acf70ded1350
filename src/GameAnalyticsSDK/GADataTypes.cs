/*
 * Enums for GameAnalytics event arguments; each one reserves 0 for Undefined.
 */
namespace GameAnalyticsSDK
{    
    public enum GAErrorSeverity
    {
        Undefined = 0,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }

    public enum GAGender
    {
        Undefined = 0,
        male,
        female
    }

    /// <summary>
    /// AnalyticsManagerGA sends Undefined for any progression type it does not map.
    /// </summary>
    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source,
        Sink
    }
}
