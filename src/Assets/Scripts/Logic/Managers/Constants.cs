/*
 * Resources folder names for the basic, consumable and special ability groups, kept as
 * compile-time string constants.
 */
using UnityEngine;
public class Constants
{
    //Ability Paths
    public const string PATH_ABILITIES_BASIC = "BasicAbilities";
    public const string PATH_ABILITIES_CONSUMABLE = "ConsumableAbilities";
    public const string PATH_ABILITIES_SPECIAL = "SpecialAbilities";
}
