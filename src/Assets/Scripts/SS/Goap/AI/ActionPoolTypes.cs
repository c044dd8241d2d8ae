namespace AI
{
    /// <summary> Kinds of action pools a smart object can surface to agents. </summary>
    public enum ActionPoolTypes
    {
        /// <summary>
        /// AP_ALWAYS is value zero, so a new ActionPool's poolType defaults to it.
        /// </summary>
        AP_ALWAYS,
        AP_WHILE_SEEN,
        AP_WHILE_WITHIN_3_UNITS
    }
}
