/*
 * Base behaviour for placed buildings: per-level stats, sprites, grid cells, a build or upgrade
 * timer, and click handling. Start registers the building with the game manager, then calls
 * InitValues (overridden per building type to set MaxLevel, stats and UpgradeCosts for
 * CurrentLevel), loads every level's sprites and applies the current ones. StartBuild raises the
 * level, charges that level's cost and starts a countdown that Update runs until EndBuild
 * re-enables the collider. Loaded or cancelled-move buildings occupy their grid cells again
 * through the same footprint-plus-ring calculation the placement marker uses. Pausing or
 * destroying a building saves the XML data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingBaseScript : MonoBehaviour
{
    protected int MaxHp;
    public int CurrentLevel;
    protected int MaxLevel;
    /// <summary>
    /// Indexed by level − 1: entry L − 1 is what reaching level L costs, so the next upgrade is at
    /// index CurrentLevel.
    /// </summary>
    public BuildingCosts[] UpgradeCosts;
    /// <summary>
    /// Outer index is level − 1 and inner index is part; filled by SetBuildingImages.
    /// </summary>
    public List<List<Sprite>> BuildingImages = new List<List<Sprite>>();
    public Object BuildPrefab;
    public string ImagesConstNamePart;
    /// <summary>
    /// Index of the anchor cell in the grid's cell lists, set by the placement marker.
    /// </summary>
    public int GridCellOrdinalNumber;

    public Button UpgradeButton;
    public Button SpecialButton;

    public GameObject BuildingPanel;

    public struct BuildingCosts
    {
        public int Gold;
        public int Food;
        public float Time;
        /// <summary>
        /// Time is passed as an int and stored as a float seconds count.
        /// </summary>
        public BuildingCosts(int gold, int food, int time)
        {
            Gold = gold;
            Food = food;
            Time = time;
        }
    }

    private bool _isBuilding;
    public GameObject TimerIndicator;
    private Image _fillImage;
    private float _buildingTimer;

    private Collider2D _collider;

    public bool IsBuilding
    {
        get { return _isBuilding; }
        set { _isBuilding = value; }
    }

    public float BuildingTimer
    {
        get { return _buildingTimer; }
        set { _buildingTimer = value; }
    }

    protected virtual void InitValues()
    {
    }

    protected virtual void Awake()
    {
        // The collider is kept so that clicks can be blocked during construction.
        _collider = collider2D;
        if (UpgradeButton)
        {
            UpgradeButton.onClick.AddListener(OnUpgradeClick);
        }
        if (SpecialButton)
        {
            SpecialButton.onClick.AddListener(OnSpecialClick);
        }
        // The fill image is the timer indicator's first child.
        _fillImage = TimerIndicator.transform.GetChild(0).GetComponent<Image>();
    }

    protected virtual void Start()
    {
        // Order matters: InitValues sets MaxLevel, which SetBuildingImages needs, and the images
        // must be loaded before they are applied.
        GameManagerScript.Instance.Buildings.Add(this);
        // Initialize values of building
        InitValues();
        // Get images of each level of building
        SetBuildingImages();
        // Apply images of current level
        SetUpgradedImages();
        // Show timer indicator only while building
        TimerIndicator.SetActive(IsBuilding);
    }

    protected virtual void Update()
    {
        if (!_isBuilding)
            return;
        // Clamped at 0 so the fill never passes 1; EndBuild runs on the first frame the timer
        // reaches 0.
        _buildingTimer -= Time.deltaTime;
        if (_buildingTimer < 0)
            _buildingTimer = 0;
        UpdateTimerIndicator();
        if (_buildingTimer <= 0)
        {
            EndBuild();
        }
    }

    public virtual void SetupAfterMovingCanceled()
    {
        gameObject.SetActive(true);
        var build = BuildPrefab as GameObject;
        var script = build.GetComponent<BuildScript>();
        var buildingCellsPos = script.BuildingCellsPos;

        // Uses the prefab's footprint offsets at the building's unchanged anchor cell.
        GridScript.Instance.OccupyCells(CalculateCellsIndices(buildingCellsPos), true);
    }

    public virtual void SetupAfterLoading()
    {
        // Occupy cells of current building
        var build = BuildPrefab as GameObject;
        var script = build.GetComponent<BuildScript>();
        // The root sprite counts as a part, so children 0..PartsCount are sorted.
        var partsCount = script.PartsCount + 1;
        var buildingCellsPos = script.BuildingCellsPos;

        GridScript.Instance.OccupyCells(CalculateCellsIndices(buildingCellsPos), true);
        InitValues();
        SetBuildingImages();
        SetUpgradedImages();
        SetSortingOrders(partsCount);
    }

    /// <summary>
    /// Same result as the placement marker's calculation: anchor, footprint offsets, then unique
    /// 8-neighbour ring cells.
    /// </summary>
    private List<GridScript.Index> CalculateCellsIndices(List<Vector2> buildingCellsPos)
    {
        var firstCellIndex = GridScript.Instance.GetCellIndex(GridCellOrdinalNumber);
        var indices = new List<GridScript.Index>();
        indices.Add(firstCellIndex);
        foreach (var pos in buildingCellsPos)
        {
            indices.Add(new GridScript.Index(firstCellIndex.i + (int)pos.x, firstCellIndex.j + (int)pos.y));
        }

        var outerCells = new List<GridScript.Index>();
        for (var i = 0; i < indices.Count; i++)
        {
            for (var k = -1; k < 2; k++)
            {
                for (var j = -1; j < 2; j++)
                {
                    var other = new GridScript.Index(indices[i].i + k, indices[i].j + j);
                    if (indices.Contains(other) || outerCells.Contains(other))
                        continue;
                    outerCells.Add(other);
                }
            }
        }
        indices.AddRange(outerCells);
        return indices;
    }

    private void SetSortingOrders(int partsCount)
    {
        var cellsOrders = GridScript.Instance.GetCellsSortingOrders();
        var parentOrder = cellsOrders[GridCellOrdinalNumber];
        for (var i = 0; i < partsCount; i++)
        {
            var part = transform.GetChild(i).gameObject;
            //Correct sorting orders according to cell index
            part.renderer.sortingOrder = parentOrder - i * 300;
        }
    }

    protected virtual void SetBuildingImages()
    {
        var build = BuildPrefab as GameObject;
        var partsCount = build.GetComponent<BuildScript>().PartsCount + 1;
        // Each call appends MaxLevel lists to BuildingImages.
        for (var i = 1; i < MaxLevel + 1; i++)
        {
            var currLevelList = new List<Sprite>();
            for (var j = 1; j < partsCount + 1; j++)
            {
                // The path is level then part, both 1-based; for example, with ImagesConstNamePart
                // X, level 2 part 1 loads art/X2_1.
                currLevelList.Add(Resources.Load<Sprite>("art/" + ImagesConstNamePart + i + '_' + j));
            }
            BuildingImages.Add(currLevelList);
        }
    }

    public void OnUpgradeClick()
    {
        BuildingPanel.SetActive(false);
        UiManagerScript.Instance.ShowUpgradePanel();
        InitUpgradePanel();
    }

    protected virtual void InitUpgradePanel()
    {
    }

    protected virtual void OnSpecialClick()
    {
        BuildingPanel.SetActive(false);
    }

    protected virtual void OnMouseUp()
    {
        switch (UiManagerScript.Instance.CurrentState)
        {
            // Moving hides this building and spawns its placement marker at the same spot, flagged
            // as a move; the marker then takes over. The castle cannot be moved.
            case UiManagerScript.State.Moving:
                // Return if castle`s button was pressed
                if (this is CastleScript)
                    return;
                UiManagerScript.Instance.CurrentState = UiManagerScript.State.Build;
                gameObject.SetActive(false);
                var buildObj = Instantiate(BuildPrefab) as GameObject;
                buildObj.transform.position = transform.position;
                var script = buildObj.GetComponent<BuildScript>();
                script.IsMoving = true;
                script.BuildingToMove = gameObject;
                break;
            case UiManagerScript.State.Game:
                OnClick();
                break;
            // Both states toggle the panel; other states ignore the click.
            case UiManagerScript.State.BuildPanel:
                OnClick();
                break;
        }
    }
    
    protected virtual void OnClick()
    {
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Click);
        // An open panel always closes, but it opens only from the Game state.
        if (BuildingPanel.activeSelf)
        {
            BuildingPanel.SetActive(false);
            UiManagerScript.Instance.CurrentState = UiManagerScript.State.Game;
        }
        else if (UiManagerScript.Instance.CurrentState == UiManagerScript.State.Game)
        {
            BuildingPanel.SetActive(true);
            UiManagerScript.Instance.CurrentState = UiManagerScript.State.BuildPanel;
        }
        // Below max level nothing more is done; at max level the panel's first child gets the
        // building icon.
        if (CurrentLevel < MaxLevel)
            return;
        var upgradeBg = BuildingPanel.transform.GetChild(0).GetComponent<Image>();
        upgradeBg.sprite = Resources.Load<Sprite>("art/icon_building"); 
    }

    protected virtual void SetUpgradedImages()
    {
        var build = BuildPrefab as GameObject;
        var partsCount = build.GetComponent<BuildScript>().PartsCount + 1;
        for (var j = 0; j < partsCount; j++)
        {
            //Get renderer of building part
            var part = transform.GetChild(j).GetComponent<SpriteRenderer>();
            // Child j takes part j of the current level.
            part.sprite = BuildingImages[CurrentLevel - 1][j];
        }
    }

    public virtual void StartBuild()
    {
        CurrentLevel++;
        InitValues();
        // Charges the cost of the level just reached, so going from 0 to 1 uses UpgradeCosts[0].
        GameManagerScript.Instance.SubtractResources(UpgradeCosts[CurrentLevel - 1].Gold,
            UpgradeCosts[CurrentLevel - 1].Food);
        SetBuildingImages();
        SetUpgradedImages();
        _isBuilding = true;
        // For example, a cost Time of 300 gives a 300-second countdown, with clicks blocked until
        // it ends.
        _buildingTimer = UpgradeCosts[CurrentLevel - 1].Time;
        TimerIndicator.SetActive(true);
        _fillImage.fillAmount = 0f;
        _collider.enabled = false;
        if(CurrentLevel > 1)
            TimerIndicator.GetComponent<Image>().sprite = Resources.Load<Sprite>("art/icon_up_time");
    }

    private void UpdateTimerIndicator()
    {
        // Elapsed over total; with Time 300 and 75 seconds left, the fill is 225 / 300 = 0.75.
        var progress = (UpgradeCosts[CurrentLevel - 1].Time - _buildingTimer)/UpgradeCosts[CurrentLevel - 1].Time;
        _fillImage.fillAmount = progress;
    }

    private void EndBuild()
    {
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Upgrade);
        _isBuilding = false;
        TimerIndicator.SetActive(false);
        _collider.enabled = true;
    }

    private void OnApplicationPause()
    {
        GameManagerScript.Instance.XmlData.Update();
        GameManagerScript.Instance.SaveXml();
    }

    private void OnDestroy()
    {
        GameManagerScript.Instance.XmlData.Update();
        GameManagerScript.Instance.SaveXml();
    }
}
