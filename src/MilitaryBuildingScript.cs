/*
 * Counts military buildings toward the game's tower total, both when a saved one loads and when a
 * new one is first built.
 */
using UnityEngine;

public class MilitaryBuildingScript : BuildingBaseScript
{
    public float AttackPower;
    public float AttackRate;

    public override void SetupAfterLoading()
    {
        base.SetupAfterLoading();
        GameManagerScript.Instance.TowersCurrentCount++;
    }

    public override void StartBuild()
    {
        base.StartBuild();
        // Only the first build, to level 1, adds a tower; upgrades do not.
        if(CurrentLevel == 1)
            GameManagerScript.Instance.TowersCurrentCount++;
    }
}
