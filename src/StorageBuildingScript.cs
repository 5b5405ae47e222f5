/// <summary>
/// Storage building with three levels, holding 5000, 15000 or 35000 by level, with HP of 600 plus
/// 100 per level above one.
/// </summary>
public class StorageBuildingScript : BuildingBaseScript
{
    protected int Capacity;
    public float ResourcesCount;

    protected int[] CapacityByLvl;

    protected override void InitValues()
    {
        base.InitValues();

        CapacityByLvl = new[] { 5000, 15000, 35000 };
        MaxLevel = 3;
        MaxHp = 600 + 100 * (CurrentLevel - 1);
        Capacity = CapacityByLvl[CurrentLevel - 1];
    }
}
