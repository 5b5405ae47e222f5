/*
 * Food-producing windmill with three levels, whose rate equals its capacity: 1000, 1200 or 1500
 * per two-hour cycle. A separate animation sprite is drawn one sorting step above the building's
 * first child and is moved to a height set per level. Harvesting moves stored food into the game
 * manager up to the food cap and leaves any excess in the mill. Offline production is credited
 * only in whole loads. The game manager's windmill count goes up when a level 1 build starts and
 * on every load.
 */
using UnityEngine;

public class WindmillScript : ProducerBuildingScript
{
    public SpriteRenderer Animation;

    /// <summary>
    /// Animation heights for levels 1 to 3, indexed by CurrentLevel - 1.
    /// </summary>
    public float[] AnimationPosY = new[]
                                       {
                                           0.88f,
                                           1.21f,
                                           1.42f
                                       };

    protected override void Start()
    {
        base.Start();
        // Keeps the animation one sorting step above the first child's renderer, so it draws over
        // the building.
        Animation.sortingOrder = transform.GetChild(0).renderer.sortingOrder + 1;
    }

    protected override void InitValues()
    {
        base.InitValues();

        ProduceByLvl = new[] { 1000, 1200, 1500 };
        MaxLevel = 3;
        MaxHp = 500 + 50 * (CurrentLevel - 1);
        UpgradeCosts = new[]
                           {
                               new BuildingCosts(100, 0, 10),
                               new BuildingCosts(200, 0, 30),
                               new BuildingCosts(500, 0, 120)
                           };
        // Capacity equals one cycle's output, so a full mill holds exactly one ProduceTime worth
        // of food.
        ProduceRate = Capacity = ProduceByLvl[CurrentLevel - 1];

        var localPosition = Animation.transform.localPosition;
        localPosition.y = AnimationPosY[CurrentLevel - 1];
        Animation.transform.localPosition = localPosition;

    }
    public override void StartBuild()
    {
        base.StartBuild();
        Animation.sortingOrder = transform.GetChild(0).renderer.sortingOrder + 1;
        // Only a level 1 build counts as a new windmill, so upgrades leave the count unchanged.
        if (CurrentLevel == 1) GameManagerScript.Instance.WindmillsCurrentCount++;
    }

    public override void HarvestResources()
    {
        base.HarvestResources();
        // For example, with 900 food, a cap of 1000 and 300 stored, food becomes 1000 and 200
        // stays in the mill. That is at least the threshold of a tenth of ProduceRate, so the
        // harvest panel stays available.
        var currResources = GameManagerScript.Instance.CurrentFoodCount + ResourcesCount;
        if (currResources > GameManagerScript.Instance.MaxFoodCount)
        {
            ResourcesCount = currResources - GameManagerScript.Instance.MaxFoodCount;
            GameManagerScript.Instance.CurrentFoodCount = GameManagerScript.Instance.MaxFoodCount;
            CheckResourcesCount();
        }
        else
        {
            // The whole stock fits, so it all moves over and the panel hides.
            GameManagerScript.Instance.CurrentFoodCount += ResourcesCount;
            ResourcesCount = 0;
            ShowHarvestPanel(false);
        }
    }
    public override void SetupAfterLoading()
    {
        base.SetupAfterLoading();
        Animation.sortingOrder = transform.GetChild(0).renderer.sortingOrder + 1;
        // Every loaded windmill adds to the count, whatever its level.
        GameManagerScript.Instance.WindmillsCurrentCount++;
    }

    protected override void HarvestOfflineProduced(int resourcesCount)
    {
        base.HarvestOfflineProduced(resourcesCount);

        // Only whole loads are banked. With Capacity 1000, 2500 offline units plus 300 stored make
        // a sum of 2800. That is 2 full loads, so 2000 goes to food and 800 stays in the mill.
        if (resourcesCount <= 0) return;

        var sum = resourcesCount + (int)ResourcesCount;

        var fullLoads = sum / Capacity;
        var stockCount = fullLoads * ProduceRate;

        var currResources = GameManagerScript.Instance.CurrentFoodCount + stockCount;
        if (currResources <= GameManagerScript.Instance.MaxFoodCount)
        {
            GameManagerScript.Instance.CurrentFoodCount += stockCount;
            ResourcesCount = sum - stockCount;
        }
        else
        {
            // For example, with 500 food and a cap of 2000, a stock of 2000 overflows by 500. Food
            // becomes 2000, and the mill keeps 500, limited to one Capacity.
            GameManagerScript.Instance.CurrentFoodCount = GameManagerScript.Instance.MaxFoodCount;
            var overload = currResources - GameManagerScript.Instance.MaxFoodCount;
            ResourcesCount = overload >= Capacity ? Capacity : overload;
        }
        CheckResourcesCount();

    }

    protected override void InitUpgradePanel()
    {
        base.InitUpgradePanel();

        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Windmill);

        var price = 0;
        var priceIco = new Sprite();

        if (CurrentLevel < MaxLevel)
        {
            // The price is in gold when the next level's food cost is zero, otherwise in food.
            if (UpgradeCosts[CurrentLevel].Food == 0)
            {
                price = UpgradeCosts[CurrentLevel].Gold;
                priceIco = Resources.Load<Sprite>("art/gold");
            }
            else
            {
                price = UpgradeCosts[CurrentLevel].Food;
                priceIco = Resources.Load<Sprite>("art/food");
            }
            // The trailing this argument passes the mill as a producer building, in addition to
            // the upgrade target.
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().
                InitPanel
                ("Windmill",
                BuildingImages[CurrentLevel - 1],
                MaxHp,
                "Windmill — it will help to supply our kingdom with the source of food.",
                CurrentLevel,
                this,
                "You will get 3000 units of food on the 3rd level.",
                (int)UpgradeCosts[CurrentLevel].Time,
                price,
                priceIco,
                0,
                this);
        }
        else
        {
            UiManagerScript.Instance.UpgradeUiPanel.GetComponent<UpgradePanelScript>().
                InitPanel
                ("Windmill",
                BuildingImages[CurrentLevel - 1],
                MaxHp,
                "Windmill — it will help to supply our kingdom with the source of food.",
                CurrentLevel,
                producerBuilding:this);
        }
    }
}
