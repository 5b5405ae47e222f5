/*
 * Holds the session's shared state as a singleton: food, gold and army counts with their limits,
 * experience and level, per-kind building counts, and the saved building layout. Start restores
 * limits and resources from the application profile, loads the layout from an XML file or builds a
 * default one, and instantiates each building. Then, depending on first start or time since the
 * last bonus, it pays a daily bonus and may take a random share of resources. Every resource and
 * limit setter refreshes the top UI panel, so UiManagerScript.Instance must exist before any is
 * assigned. Dump copies the state back into the profile on pause or destroy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameManagerScript : MonoBehaviour
{
    /// <summary>
    /// Elapsed ticks are divided by TimeSpan.TicksPerSecond to get seconds before comparing with
    /// this.
    /// </summary>
    private const int SecondsInDay = 24*60*60;
    /// <summary>
    /// Set in Awake.
    /// </summary>
    public static GameManagerScript Instance;
    public static float BuildingTimeMultiplier;

    public float CurrentExp;
    public int CurrentLevel;
    public BarracksScript Barracks = null;
    public GarnerScript Garner = null;
    public TreasuryScript Treasury = null;

    public int TowersMaxCount = 0;
    public int TowersCurrentCount = 0;
    public int WindmillsMaxCount = 0;
    public int WindmillsCurrentCount = 0;
    public int MinesMaxCount = 0;
    public int MinesCurrentCount = 0;


    /// <summary>
    /// These backing fields are floats while the profile stores ints, so Dump truncates them.
    /// </summary>
    private float _currentFoodCount;
    private float _currentGoldCount;
    private float _currentArmyCount;
    private float _maxFoodCount;
    private float _maxGoldCount;
    private float _maxArmyCount;

    private string _dataPath;
    public XML_BuildingsStateScript XmlData;

    private BaseProfile _profile;

    public float CurrentFoodCount
    {
        get { return _currentFoodCount; }
        set
        {
            _currentFoodCount = value;
            UiManagerScript.Instance.UpdateTopPanelIndicators();
        }
    }

    public float CurrentGoldCount
    {
        get { return _currentGoldCount; }
        set
        {
            _currentGoldCount = value;
            UiManagerScript.Instance.UpdateTopPanelIndicators();
        }
    }

    public float CurrentArmyCount
    {
        get { return _currentArmyCount; }
        set
        {
            _currentArmyCount = value;
            UiManagerScript.Instance.UpdateTopPanelIndicators();
        }
    }

    public float MaxFoodCount
    {
        get { return _maxFoodCount; }
        set
        {
            _maxFoodCount = value;
            UiManagerScript.Instance.UpdateTopPanelIndicators();
        }
    }

    public float MaxGoldCount
    {
        get { return _maxGoldCount; }
        set
        {
            _maxGoldCount = value;
            UiManagerScript.Instance.UpdateTopPanelIndicators();
        }
    }

    public float MaxArmyCount
    {
        get { return _maxArmyCount; }
        set
        {
            _maxArmyCount = value;
            UiManagerScript.Instance.UpdateTopPanelIndicators();
        }
    }

    public List<BuildingBaseScript> Buildings = new List<BuildingBaseScript>(); 

    private void InitGameData()
    {
        _dataPath = Application.persistentDataPath + "/SavedData.xml";

        // With no save file, SetDefault first writes the starting food and gold into the profile,
        // so the two reads below pick up 1250 each.
        if (File.Exists(_dataPath))
        {
            XmlData = XML_Serializator.DeXml(_dataPath);
        }
        else
        {
            SetDefault();
        }

        CurrentGoldCount = MApplication.instance.profile.GoldCount;
        CurrentFoodCount = MApplication.instance.profile.FoodCount;
        Generate();
    }

    private void SetDefault()
    {
        MApplication.instance.profile.FoodCount = 1250;
        MApplication.instance.profile.GoldCount = 1250;
        XmlData = new XML_BuildingsStateScript();
        // Each default building is placed at a fixed index into GridScript's cell list with z set
        // to 1, so the list must have more than 857 entries.
        List<Vector2> cells = GridScript.Instance.GetCellsPositions();
        int index = 744;
        Vector2 position = cells[index];
        XmlData.AddItem(new XML_BuildingDataScript("BuildingPrefabs/Castle", 
            new Vector3(position.x,position.y,1), 1, index,0f));
        index = 857;
        position = cells[index];
        XmlData.AddItem(new XML_ProduceBuildingData("BuildingPrefabs/Windmill", 
            new Vector3(position.x, position.y, 1), 1, index, 0f,0f));
        index = 627;
        position = cells[index];
        XmlData.AddItem(new XML_ProduceBuildingData("BuildingPrefabs/Mine",
            new Vector3(position.x, position.y, 1), 1, index, 0f, 0f));
        index = 830;
        position = cells[index];
        XmlData.AddItem(new XML_BuildingDataScript("BuildingPrefabs/Treasury",
            new Vector3(position.x, position.y, 1), 1, index, 0f));
        index = 740;
        position = cells[index];
        XmlData.AddItem(new XML_BuildingDataScript("BuildingPrefabs/Garner",
            new Vector3(position.x, position.y, 1), 1, index, 0f));
    }

    void Generate()
    {
        foreach (XML_BuildingDataScript item in XmlData.Buildings)
        {
            // Each saved item names a prefab path under Resources, and the new instance is stored
            // on the item before Restore runs.
            item.Inst = Instantiate(Resources.Load(item.Name), item.Position,
                Quaternion.identity) as GameObject;
            item.Restore();

        }
    }

    private void Dump()
    {
        // lastExitTime is what BarracksScript reads to finish the training that ran while the game
        // was closed.
        _profile.lastExitTime = DateTime.Now.Ticks;
        _profile.ExpCount = (int)CurrentExp;
        _profile.CurrentLevel = CurrentLevel;
        _profile.FoodCount = (int)CurrentFoodCount;
        _profile.GoldCount = (int)CurrentGoldCount;
        _profile.MaxGoldCount = (int)MaxGoldCount;
        _profile.MaxFoodCount = (int)MaxFoodCount;
    }

    public void SaveXml()
    {
        XML_Serializator.SaveXml(XmlData, _dataPath);
    }

    void Awake()
    {
        Instance = this;
        _profile = MApplication.instance.profile;
    }

    void Start()
    {
        // Limits are restored first; InitGameData then sets current food and gold, and InitValues
        // sets the level and experience.
        MaxFoodCount = MApplication.instance.profile.MaxFoodCount;
        MaxGoldCount = MApplication.instance.profile.MaxGoldCount;
        InitGameData();
        InitValues();

        if (_profile.isNotFirstStart == 0)
        {
            _profile.isNotFirstStart = 1;
            SetDailyBonus();
        }
        else
        {
            // Elapsed time since the last bonus picks the case. Under one day nothing happens. One
            // to two days applies hijacking and then the next bonus in the streak. Two days or
            // more resets the streak to 0 before both. Example: 30 hours away gives 108000 s,
            // which is the middle case.
            long elapsedTicks = DateTime.Now.Ticks - _profile.lastBonusEnterTime;
            long seconds = elapsedTicks / TimeSpan.TicksPerSecond;

            if (seconds >= SecondsInDay && seconds < 2 * SecondsInDay)
            {
                SetHijacking();
                SetDailyBonus();
            }
            else if (seconds >= 2 * SecondsInDay)
            {
                _profile.dailyBonusRow = 0;
                SetHijacking();
                SetDailyBonus();
            }
        }
    }

    private void InitValues()
    {
        BaseProfile profile = MApplication.instance.profile;
        CurrentExp = profile.ExpCount;
        CurrentLevel = profile.CurrentLevel;
        UiManagerScript.Instance.LevelLabel.text = CurrentLevel.ToString();
        SetExpSlider();
    }

    public void AddReward(int gold, int food, int exp, bool mayOverflow = false)
    {
        CurrentGoldCount += gold;
        // Clamping to the limits is skipped when mayOverflow is true, as it is for the daily
        // bonus.
        if (CurrentGoldCount > MaxGoldCount && !mayOverflow)
            CurrentGoldCount = MaxGoldCount;

        CurrentFoodCount += food;
        if (CurrentFoodCount > MaxFoodCount && !mayOverflow)
            CurrentFoodCount = MaxFoodCount;

        if (exp != 0)
            SetExp(exp);

    }

    private void SetExp(int exp)
    {
        CurrentExp += exp;
        int needExp = 0;
        int nextLevelAdd = 100;
        int levelupMultiplier = 0;
        // The threshold for leaving level L is the sum of levelupMultiplier terms 100, 150, 200
        // and so on, where levelupMultiplier is 2 + 3 + ... + (L + 1). Level 1 needs 250 total
        // experience; level 2 sums five terms and needs 1000.
        for (int i = 0; i < CurrentLevel; i++)
        {
            levelupMultiplier += 2 + i;
        }
        for (int i = 0; i < levelupMultiplier; i++)
        {
            needExp += nextLevelAdd;
            nextLevelAdd += 50;
        }
        SetExpSlider();

        if (CurrentExp < needExp)
            return;

        // Only one level is gained per call, even if CurrentExp passes several thresholds.
        CurrentLevel++;
        UiManagerScript.Instance.ShowLevelupMessage(CurrentLevel);
        UiManagerScript.Instance.LevelLabel.text = CurrentLevel.ToString();
        SetExpSlider();
    }

    private void SetExpSlider()
    {
        int needExp = 0;
        int nextLevelAdd = 100;
        int levelupMultiplier = 0;
        for (int i = 0; i < CurrentLevel; i++)
        {
            levelupMultiplier += 2 + i;
        }
        for (int i = 0; i < levelupMultiplier; i++)
        {
            needExp += nextLevelAdd;
            nextLevelAdd += 50;
        }

        // The same sum for CurrentLevel - 1 gives the experience at which the current level began,
        // which is 0 at level 1.
        int prevLevelNeedExp = 0;
        nextLevelAdd = 100;
        int levelupPrevMultiplier = 0;
        for (int i = 0; i < CurrentLevel - 1; i++)
        {
            levelupPrevMultiplier += 2 + i;
        }
        for (int i = 0; i < levelupPrevMultiplier; i++)
        {
            prevLevelNeedExp += nextLevelAdd;
            nextLevelAdd += 50;
        }

        // The progress fraction maps into the range 0.307 to 1. Example: at level 2 with 625 exp,
        // (625 - 250) / (1000 - 250) = 0.5, so the slider shows about 0.65.
        float value = 0.307f + ((1 - 0.307f)*((CurrentExp-prevLevelNeedExp)/(needExp-prevLevelNeedExp)));

        UiManagerScript.Instance.ExpSlider.value = value;
    }

    public void SubtractResources(int gold, int food)
    {
        // Each resource is clamped at zero instead of going negative.
        CurrentFoodCount -= food;
        if (CurrentFoodCount < 0)
            CurrentFoodCount = 0;

        CurrentGoldCount -= gold;
        if (CurrentGoldCount < 0)
            CurrentGoldCount = 0;
    }

    void SetHijacking()
    {
        // The loss is 20 to 50 percent of 1000 per windmill or mine, cut by 10 percent per tower.
        // Example: 2 mines with a roll of 0.3 give 600 gold, and 3 towers make the modifier 0.3,
        // so 420 gold is lost.
        float foodValue = WindmillsCurrentCount * 1000 * Random.Range(0.2f, 0.5f);
        float goldValue = MinesCurrentCount * 1000 * Random.Range(0.2f, 0.5f);

        // The cast to float keeps the fraction; integer division would give 0 for fewer than 10
        // towers.
        float towerModificator = (float)TowersCurrentCount/10;

        int hijackedGold = (int) (goldValue - goldValue*towerModificator);
        int hijackedFood = (int) (foodValue - foodValue*towerModificator);

        SubtractResources(hijackedGold, hijackedFood);

        UiManagerScript.Instance.ShowHijackingMessage(hijackedGold,hijackedFood);
    }

    void SetDailyBonus()
    {
        // Streak row 0 pays 500 gold and 500 food, and each later row adds 500 to both. After the
        // payout at row 6, which is 3500 each, the row wraps to 0 and the next-bonus preview shows
        // 0.
        _profile.lastBonusEnterTime = DateTime.Now.Ticks;
        int gold = 500*(_profile.dailyBonusRow + 1);
        int food = 500 * (_profile.dailyBonusRow + 1);
        int nextGold = 500 * (_profile.dailyBonusRow + 2);
        int nextFood = 500 * (_profile.dailyBonusRow + 2);

        _profile.dailyBonusRow++;
        if (_profile.dailyBonusRow > 6)
        {
            _profile.dailyBonusRow = 0;
            nextGold = 0;
            nextFood = 0;
        }

        AddReward(gold,food,0,true);
        UiManagerScript.Instance.ShowDailyBonus(gold,food,nextGold,nextFood);
    }

    void OnApplicationPause()
    {
        Dump();
    }

    void OnDestroy()
    {
        Dump();
    }
}
