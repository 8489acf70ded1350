/*
 * Lazy singleton that adds a GameAnalytics component each time it is enabled.
 */
using GameAnalyticsSDK;

public class GameAnalyticsObject : SingletonBehaviorLazy<GameAnalyticsObject>
{
    protected override void OnEnable()
    {
        base.OnEnable();

        gameObject.AddComponent<GameAnalytics>();
    }
}
