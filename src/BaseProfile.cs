using System;

/// <summary>
/// The player's stored numbers. Plain public fields so XmlSerializer can write and read them;
/// MApplication owns the file, GameManagerScript fills the values on pause.
/// </summary>
public class BaseProfile
{
    public int GoldCount;
    public int FoodCount;
    public int MaxGoldCount;
    public int MaxFoodCount;
    public int ExpCount;
    public int CurrentLevel = 1;
    /// <summary>
    /// Zero-based index of the next enemy village; earlier ones are conquered.
    /// </summary>
    public int CurrentVillage;
    /// <summary>
    /// Zero on the very first launch, one afterwards.
    /// </summary>
    public int isNotFirstStart;
    public int dailyBonusRow;

    // DateTime ticks (100 ns units).
    public long lastExitTime = DateTime.Now.Ticks;
    public long lastBonusEnterTime;
}
