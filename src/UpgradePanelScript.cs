/*
 * Shows a building's details in a UI panel and lets the player start its upgrade. InitPanel fills
 * the panel each time it opens. With no building reference the panel stays informational: it hides
 * the next-level text and cost panel and skips the affordability check. Update keeps a producer's
 * resource count live while one is shown. Closing clears the stacked image parts so the next
 * InitPanel starts empty, and both buttons close through the UI manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpgradePanelScript : MonoBehaviour
{
    public Text WindowTitleText;
    public GameObject BuildingImageContainer;
    public GameObject AttackIndicator;
    public Text HpText;
    public Text AttackText;
    public Text CurrentLevelText;
    public Text NextLevelText;
    public Button CloseButton;
    public Text LevelText;
    public GameObject BottomPanel;
    public Text TimeText;
    public Image CostImage;
    public Text CostText;
    public Button UpgradeButton;
    public Image ResourcesIcon;
    public GameObject ResourcesContainer;
    public Text ResourcesText;
    public GameObject WindmillThing;
    public Object BuildingImagePartPrefab;

    private BuildingBaseScript _building;
    private ProducerBuildingScript _producerBuilding;
    /// <summary>
    /// Y offsets for the windmill extra, indexed by level minus one, so only levels 1 to 3 fit.
    /// </summary>
    private readonly float[] _windmillThingPositions = {0, 15, 32};

    // Use this for initialization
    private void Start()
    {
        CloseButton.onClick.AddListener(OnExitClick);
        UpgradeButton.onClick.AddListener(OnUpgradeClick);
    }

    private void Update()
    {
        // Nothing to refresh while the panel shows a building that is not a producer.
        if (!_producerBuilding)
            return;
        ResourcesText.text = ((int)_producerBuilding.ResourcesCount).ToString();
    }

    public void InitPanel(string titleText, List<Sprite> buildingImages, int hp, string curLvlText, int level,
                          BuildingBaseScript buildingRef = null,
                          string nextLvlText = "", int time = 0, int cost = 0, Sprite costImage = null, int attack = 0,BuildingBaseScript producerBuilding = null)
    {
        _building = buildingRef;
        WindowTitleText.text = titleText;
        SetImage(buildingImages);
        // Stored hp is shown times ten, so 25 appears as 250.
        HpText.text = (hp * 10).ToString();
        CurrentLevelText.text = curLvlText;
        LevelText.text = level.ToString();
        NextLevelText.gameObject.SetActive(buildingRef);
        BottomPanel.SetActive(buildingRef);
        AttackIndicator.SetActive(attack != 0);
        AttackText.text = attack.ToString();
        // Chosen by the title string, so the title must read exactly "Windmill".
        WindmillThing.SetActive(titleText == "Windmill");
        if (WindmillThing.activeSelf)
        {
            var position = WindmillThing.GetComponent<RectTransform>().localPosition;
            position.y = _windmillThingPositions[level - 1];
            WindmillThing.GetComponent<RectTransform>().localPosition = position;
        }
        if (producerBuilding)
        {
            ResourcesContainer.SetActive(true);
            // Kept so Update can read ResourcesCount every frame. The count is cut to a whole
            // number for display, so 12.7 shows as 12.
            _producerBuilding = producerBuilding as ProducerBuildingScript;
            ResourcesText.text = ((int)_producerBuilding.ResourcesCount).ToString();
            if (producerBuilding is WindmillScript)
            {
                ResourcesIcon.sprite = Resources.Load<Sprite>("art/food");
            }
            else if (producerBuilding is MineScript)
            {
                ResourcesIcon.sprite = Resources.Load<Sprite>("art/gold");
            }
        }
        else
        {
            _producerBuilding = null;
            ResourcesContainer.SetActive(false);
        }
        // Info-only mode ends here, before costImage is read.
        if (!buildingRef)
            return;
        NextLevelText.text = nextLvlText;
        TimeText.text = time + "s";
        CostImage.sprite = costImage;
        CostText.text = cost.ToString();
        // Starts as not affordable, so a cost sprite with any name other than gold or food leaves
        // the button disabled. For example, a cost of 300 with 250 gold also disables it.
        var isNotEnough = true;
        if (costImage.name == "gold")
        {
            isNotEnough = cost > GameManagerScript.Instance.CurrentGoldCount;
        }
        else if (costImage.name == "food")
        {
            isNotEnough = cost > GameManagerScript.Instance.CurrentFoodCount;
        }
        UpgradeButton.interactable = !isNotEnough;
    }

    private void SetImage(IEnumerable<Sprite> sprites)
    {
        // Adds one image part per sprite, each sized to fill the container and centred in it, so
        // the sprites overlay in list order.
        foreach (var sprite in sprites)
        {
            var part = Instantiate(BuildingImagePartPrefab) as GameObject;
            part.transform.parent = BuildingImageContainer.transform;

            RectTransform parentRectTransform = BuildingImageContainer.GetComponent<RectTransform>();
            var rt = part.GetComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.localScale = new Vector3(1, 1, 1);

            rt.sizeDelta = new Vector2(parentRectTransform.rect.width, parentRectTransform.rect.height);
            
            part.GetComponent<Image>().sprite = sprite;
        }
    }

    private void ClearImages()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
        // runs and every child is reached.
        for (var i = 0; i < BuildingImageContainer.transform.childCount; i++)
        {
            Destroy(BuildingImageContainer.transform.GetChild(i).gameObject);
        }
    }

    public void OnUpgradeClick()
    {
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Build);
        // Relies on buildingRef from the last InitPanel; the upgrade button sits in the bottom
        // panel, which is shown only when that reference was given.
        _building.StartBuild();
        OnExitClick();
    }

    public void OnExitClick()
    {
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Click);
        ClearImages();
        UiManagerScript.Instance.CloseUpgradePanel();
    }
}
