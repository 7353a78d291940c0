namespace Chronos
{
    /// <summary>
    /// Represents an activity lock status.
    /// </summary>
    public enum LockStatus
    {
        /// <summary>
        /// Stages of an activity's approval.
        /// </summary>
        Unlocked, 
        Submitted,
        Approved, 
    }
}
