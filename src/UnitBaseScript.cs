/// <summary>
/// One unit type's stats and hire price. Plain data, created with GetUnit and kept in the barracks'
/// lists.
/// </summary>
public class UnitBaseScript
{
    public int UnitIndex;
    public string UnitName;
    public int MaxHp;
    public int Attack;
    public float AttackSpeed;
    public BuildingBaseScript.BuildingCosts HireCost;

    // Ordered by unit index: Knight, Archer, Ogre, Wizard, Titan, Death. Battle health is
    // MaxHp * 10 and damage per second is Attack * AttackSpeed, e.g. 40 for a knight.
    private static readonly string[] Names = { "Knight", "Archer", "Ogre", "Wizard", "Titan", "Death" };
    private static readonly int[] Hps = { 120, 80, 300, 180, 800, 600 };
    private static readonly int[] Attacks = { 20, 15, 45, 40, 80, 100 };
    private static readonly float[] AttackSpeeds = { 2f, 3f, 1.5f, 2.5f, 1.5f, 2f };
    private static readonly int[] GoldCosts = { 30, 40, 150, 250, 600, 1000 };
    private static readonly int[] FoodCosts = { 40, 30, 200, 200, 800, 1000 };
    // Training time in seconds.
    private static readonly int[] Times = { 10, 15, 30, 45, 90, 150 };

    public static UnitBaseScript GetUnit(int index)
    {
        return new UnitBaseScript
        {
            UnitIndex = index,
            UnitName = Names[index],
            MaxHp = Hps[index],
            Attack = Attacks[index],
            AttackSpeed = AttackSpeeds[index],
            HireCost = new BuildingBaseScript.BuildingCosts(GoldCosts[index], FoodCosts[index], Times[index])
        };
    }
}
