namespace NPC
{
    /// <summary> Access to the modules an NPC is built from. </summary>
    public interface INPC
    {
        /// <summary>
        /// Returns concrete base classes rather than the I-interfaces, so callers get the full base
        /// type.
        /// </summary>
        LocomotionBase GetLocomotion();
        ExpressionBase GetExpression();
        EnemyStats GetStatus();
        SenseBase GetSense();
        IntentBase GetIntent();
    }
}
