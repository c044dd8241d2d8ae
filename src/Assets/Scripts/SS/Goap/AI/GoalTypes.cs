namespace AI
{
    /// <summary> Goals an agent can hold, used to discount action costs. </summary>
    public enum GOAL_TYPES
    {
        /// <summary>
        /// Stored by integer in serialized data, so add new goals at the end.
        /// </summary>
        AGGRO,
        SUPPORT,
        EXIST
    }
}
