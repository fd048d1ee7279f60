namespace NorbeVex.View
{
    using System;

    /// <summary>
    /// Marks an action whose usage should not be tracked.
    /// </summary>
    public class DisableTrackUsage : Attribute
    {
    }
}
