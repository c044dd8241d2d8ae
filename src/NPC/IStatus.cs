namespace NPC
{
    /// <summary>
    /// Health and death state for an NPC, linked back to its owning NPCBase through SetParentNPC.
    /// </summary>
    public interface IStatus
    {
        // Method to set parent NPCBase
        public void SetParentNPC(NPCBase parent);
        // Method to get Parent NPCBase
        public NPCBase GetParentNPC();
        // Method to Check if Dead
        public bool CheckIfDead();
        // Method to get health
        public float GetHealth();
        // Method to get max health
        public float GetMaxHealth();
        // Method to get health in percent
        public float GetHealthPercent();
    }
}
