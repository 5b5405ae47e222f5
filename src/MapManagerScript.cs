using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Map of enemy villages: marks each button conquered, opened or locked from the profile and starts
/// the battle.
/// </summary>
public class MapManagerScript : MonoBehaviour
{
    public static MapManagerScript Instance;

    /// <summary>
    /// Order matches VillageButtonScript's images: lock, off, on.
    /// </summary>
    public enum VillageType
    {
        Locked,
        Conquered,
        Opened
    }

    public string[] VillageNames = { "Oakford", "Millbrook", "Stonehill", "Ravenmoor", "Ironhold" };

    public List<VillageButtonScript> VillageButtons = new List<VillageButtonScript>();

    void Awake()
    {
        Instance = this;
    }

    public void InitMap()
    {
        int current = MApplication.instance.profile.CurrentVillage;
        for (int i = 0; i < VillageButtons.Count; i++)
        {
            VillageType type;
            if (i < current)
                type = VillageType.Conquered;
            else if (i == current)
                type = VillageType.Opened;
            else
                type = VillageType.Locked;

            VillageButtons[i].InitValues();
            VillageButtons[i].InitVillage(i, type);
        }
    }

    public void StartBattle()
    {
        UiManagerScript.Instance.ShowBattlePanel();
    }
}
