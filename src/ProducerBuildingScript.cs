/*
 * Base for buildings that build up a resource over time and hand it over on harvest. Update adds
 * ProduceRate per ProduceTime seconds until Capacity is reached. It shows the harvest panel once a
 * tenth of ProduceRate has built up and auto-harvests when full. SetupAfterLoading credits what
 * was produced while the game was closed. Subclasses set the rates and implement both harvest
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProducerBuildingScript : BuildingBaseScript
{
    public GameObject HarvestPanel;
    public Button HarvestButton;

    protected int ProduceRate;
    protected int Capacity;
    public float ResourcesCount;

    /// <summary>
    /// This is two hours in seconds, so a rate of 1000 yields 1000 units every 7200 seconds.
    /// </summary>
    protected const int ProduceTime = 2 * 60 * 60;
    protected int[] ProduceByLvl;

    protected override void Start()
    {
        base.Start();
        HarvestButton.onClick.AddListener(HarvestResources);

    }

    public override void SetupAfterLoading()
    {
        base.SetupAfterLoading();
        CalculateOfflineProduce();
    }

    protected override void Update()
    {
        base.Update();

        // Production stops during construction and once storage is full.
        if (IsBuilding || ResourcesCount >= Capacity) return;

        ResourcesCount += Time.deltaTime * ProduceRate / ProduceTime;
        CheckResourcesCount();

        if (ResourcesCount >= Capacity)
        {
            ResourcesCount = Capacity;
            HarvestResources();
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        if (!BuildingPanel.activeSelf) CheckResourcesCount();
    }

    protected virtual void ShowHarvestPanel(bool show)
    {
        HarvestPanel.SetActive(show);
    }

    protected virtual void CheckResourcesCount()
    {
        // With a ProduceRate of 1000, the panel appears at 100 units, unless the building panel or
        // harvest panel is already open.
        if (ResourcesCount >= ProduceRate / 10f && !BuildingPanel.activeSelf && !HarvestPanel.activeSelf)
            ShowHarvestPanel(true);
    }

    public virtual void HarvestResources() { }

    protected virtual void HarvestOfflineProduced(int resourcesCount) { }

    protected virtual void CalculateOfflineProduce()
    {
        var lastExitTime = MApplication.instance.profile.lastExitTime;
        // Dividing the ticks by TicksPerSecond gives whole seconds away; time still
        // counted on BuildingTimer is subtracted so nothing is produced during construction.
        var offlineSeconds = (System.DateTime.Now.Ticks - lastExitTime)/System.TimeSpan.TicksPerSecond - (int) BuildingTimer;

        // For example, 3600 seconds away at rate 1000 gives 3600*1000/7200 = 500 units.
        var resourceCount = (int) (offlineSeconds*ProduceRate/ProduceTime);

        HarvestOfflineProduced(resourceCount);
    }
}
