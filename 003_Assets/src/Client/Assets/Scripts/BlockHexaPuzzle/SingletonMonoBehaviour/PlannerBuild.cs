/*
 * Singleton holding one integer, updateNumber, starting at zero.
 */
using UnityEngine;

public class PlannerBuild : SingletonMonoBehaviour<PlannerBuild>
{
    public int updateNumber = 0;
}
