/// <summary>
/// Adds no members, so it behaves exactly as AnalyticsManagerDummy does.
/// </summary>
public class AnalyticsManagerPlatform : AnalyticsManagerDummy
{
    
}
