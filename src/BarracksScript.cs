/*
 * Runs a barracks by keeping a list of finished units and a queue of units in training. Each
 * frame, only the front queue entry counts down. After loading, it finishes the queued units whose
 * time ran out while the game was closed, using the exit time saved in the profile. Hiring adds to
 * the queue and takes the resources at once. The game manager's army count includes both finished
 * and queued units.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BarracksScript : BuildingBaseScript
{
    public int ArmyCapacity;
    public int UnitsCount;

	/// <summary>
	/// A queue entry holds the unit index and its remaining training seconds.
	/// </summary>
	public struct Stack
	{
		public int Index;
		public float Time;

		public Stack(int index, float time)
		{
			Index = index;
			Time = time;
		}
	}

    private List<UnitBaseScript> _unitsList = new List<UnitBaseScript>();
    public List<Stack> UnitsProducingStack = new List<Stack>();

    protected override void InitValues()
    {
        base.InitValues();
        GameManagerScript.Instance.Barracks = this;
        MaxLevel = 3;
        MaxHp = 1200 + 100*(CurrentLevel - 1);
        UpgradeCosts = new[]
        {
            new BuildingCosts(0,200,2),
            new BuildingCosts(0,500,60),
            new BuildingCosts(0,5500,300)
        };

        // Capacity grows by 10 per level, giving 20, 30 and 40, and MaxHp reaches 1400 at level 3.
        // The army count is rebuilt from finished plus queued units so that it matches after
        // loading.
        ArmyCapacity = 20 + 10*(CurrentLevel - 1);
        GameManagerScript.Instance.MaxArmyCount = ArmyCapacity;
        GameManagerScript.Instance.CurrentArmyCount = _unitsList.Count + UnitsProducingStack.Count;
    }

    protected override void Update()
    {
        base.Update();

        if (UnitsProducingStack.Count == 0)
            return;

        // Stack is a struct, so the list indexer returns a copy. The entry is copied, decremented
        // and written back; without the write-back the countdown would be lost.
        Stack newItem = new Stack(UnitsProducingStack[0].Index, UnitsProducingStack[0].Time);
        newItem.Time -= Time.deltaTime;
        UnitsProducingStack[0] = newItem;

        if (UnitsProducingStack[0].Time > 0)
            return;

        // A unit whose time runs out is created and dequeued in the same frame, and the next entry
        // starts counting on the following frame.
        CreateUnit(UnitsProducingStack[0].Index);
        UnitsProducingStack.RemoveAt(0);
    }

    public override void SetupAfterLoading()
    {
        base.SetupAfterLoading();
        CalculateOfflineProducing();
    }

    public void DeleteDeathUnits(List<int> deathUnits)
    {
        int i = 0;
        while (i < deathUnits.Count)
        {
            // Each listed index removes the first finished unit with that UnitIndex, and the army
            // count drops once per entry, so a repeated index removes up to two units.
            int deathIndex = deathUnits[i];
            _unitsList.Remove(_unitsList.Find(u => u.UnitIndex == deathIndex));
            GameManagerScript.Instance.CurrentArmyCount--;
            i++;
        }
    }

    public void StartProducingUnit(int index)
    {
        UnitBaseScript unit = UnitBaseScript.GetUnit(index);
        // The entry starts with the full HireCost.Time of the unit for that index, and the cost is
        // paid now rather than when training ends.
        UnitsProducingStack.Add(new Stack(index, unit.HireCost.Time));
        GameManagerScript.Instance.CurrentArmyCount++;
        GameManagerScript.Instance.SubtractResources(unit.HireCost.Gold,unit.HireCost.Food);
    }

    public void CreateUnit(int index)
    {
        _unitsList.Add(UnitBaseScript.GetUnit(index));
        if (UiManagerScript.Instance.HireUiPanel.activeSelf)
            HireButtonScript.OnChangeEvent();
    }

    protected override void OnSpecialClick()
    {
        base.OnSpecialClick();
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Casern);
        UiManagerScript.Instance.ShowHirePanel();
    }

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Casern);
        int resource = 0;
        Sprite costSprite = new Sprite();
        if (CurrentLevel < MaxLevel)
        {
            if (UpgradeCosts[CurrentLevel].Food == 0)
            {
                resource = UpgradeCosts[CurrentLevel].Gold;
                costSprite = Resources.Load<Sprite>("art/gold");
            }
            else
            {
                resource = UpgradeCosts[CurrentLevel].Food;
                costSprite = Resources.Load<Sprite>("art/food");
            }

            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Casern",
                BuildingImages[CurrentLevel - 1], MaxHp,
                "Here will take a place Intense craft military training for the recruits.", CurrentLevel, this,
                "The maximum amount of soldiers will increase to 40. You also will be able to recruit titan and death on the 3rd level.",
                (int)UpgradeCosts[CurrentLevel].Time, resource, costSprite, 0, null);
        }
        else
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().InitPanel("Casern",
                BuildingImages[CurrentLevel - 1], MaxHp,
                "Here will take a place Intense craft military training for the recruits.", CurrentLevel, null,
                string.Empty, 0, 0, null, 0, null);
    }

    public int GetUnitsCount(int index)
    {
        // Counts only finished units with that index; queued ones are not included.
        return _unitsList.Count(u => u.UnitIndex == index);
    }

    public List<int> GetUnitsIndices()
    {
        List<int> resultIndices = new List<int>();
        foreach (UnitBaseScript unit in _unitsList)
        {
            resultIndices.Add(unit.UnitIndex);
        }
        return resultIndices;
    }

	private void CalculateOfflineProducing()
	{
		if (UnitsProducingStack.Count <= 0)
			return;

		long exitTicks = MApplication.instance.profile.lastExitTime;
		// Offline seconds since exit, minus BuildingTimer, never below zero. Example: 100 s away with
		// a 10 s timer leaves 90 s.
		long spentSeconds = System.Math.Max(0, (System.DateTime.Now.Ticks - exitTicks)/System.TimeSpan.TicksPerSecond - (int) BuildingTimer);

		bool isDone = false;
		while (!isDone)
		{
			// Each pass finishes the front entry if the remaining seconds cover it. Example: with
			// 90 s and entries of 30 s and 80 s, the first unit is created, 60 s remain, and the
			// second entry is set to 20 s.
			float result = spentSeconds - UnitsProducingStack[0].Time;
			if (result < 0)
			{
				isDone = true;
				Stack newItem = new Stack(UnitsProducingStack[0].Index, UnitsProducingStack[0].Time);
				newItem.Time -= spentSeconds;
				UnitsProducingStack[0] = newItem;
			}
			else
			{
				CreateUnit(UnitsProducingStack[0].Index);
				// The cast drops any fractional part of the entry's time before it is subtracted.
				spentSeconds -= (long) UnitsProducingStack[0].Time;
				UnitsProducingStack.RemoveAt(0);
				if (UnitsProducingStack.Count == 0)
					isDone = true;
			}
		}
	}
}
