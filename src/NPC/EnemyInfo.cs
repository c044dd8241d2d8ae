/*
 * Keeps one static aggro count and one static list of aggroed enemy objects, shared by every
 * caller. The count and the list are updated by separate calls, so callers such as NPCBase must
 * change both together to keep them in step.
 */
using System.Collections.Generic;
using UnityEngine;

// Keeps track of all collective aggro on party members.

namespace NPC
{
    internal class EnemyInfo
    {
        static int EnemiesAggroed = 0;
        static List<GameObject> EnemiesAggroedObjects = new List<GameObject>();
        public static void ChangeAggroedEnemies(int amount)
        {
            EnemiesAggroed += amount;
        }

        public static int GetAggroedEnemies()
        {
            return EnemiesAggroed;
        }

        public static void AddAggroedEnemy(GameObject enemy)
        {
            EnemiesAggroedObjects.Add(enemy);
        }

        public static void RemoveAggroedEnemy(GameObject enemy)
        {
            EnemiesAggroedObjects.Remove(enemy);
        }

        /// <summary>
        /// Returns the live list itself, so changes made by the caller alter the shared tracking.
        /// Add does not check for duplicates, and Remove drops only the first match.
        /// </summary>
        public static List<GameObject> GetAggroedEnemiesObjs()
        {
            return EnemiesAggroedObjects;
        }


    }
}
