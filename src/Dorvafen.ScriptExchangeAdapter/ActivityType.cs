namespace Dorvafen.ScriptExchangeAdapter
{
    /// <summary>
    /// Kinds of activity written to the store and forward log
    /// </summary>
    public enum ActivityType
    {
        /// <summary>
        /// Values are explicit; renumbering changes the meaning of persisted numbers.
        /// </summary>
        Stored = 0,
        SendCompleted = 1,
        SendFailed = 2
    }
}
