/*
 * Places a building on the grid while the player drags a placement marker, either as a new
 * building or as an existing one being moved. Start snaps the marker to the nearest grid cell, and
 * every drag repeats that snap. On release the build button is shown only when the grid reports
 * the footprint cells as not occupied. Confirming spawns the prefab or repositions the moved
 * building, occupies its cells plus a one-cell ring, and records new buildings in the game's XML
 * save data. Confirming or cancelling destroys the marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BuildScript : MonoBehaviour
{
    public UnityEngine.Object BuildingPrefab;
    public Button BuildButton;
    public Button CancelButton;
    /// <summary>
    /// Footprint cell offsets (x to i, y to j) from the anchor cell; the anchor cell itself is not
    /// listed here.
    /// </summary>
    public List<Vector2> BuildingCellsPos;

    /// <summary>
    /// Number of child sprite parts besides the root sprite; the placed building is expected to
    /// have PartsCount + 1 children.
    /// </summary>
    public int PartsCount;
    public bool IsMoving;

    [NonSerialized] public GameObject BuildingToMove;

    private GridScript _grid;
    private Transform _trns;
    private SpriteRenderer _render;
    private List<Vector2> _cellsPos;
    private List<int> _cellsSortingOrders;
    /// <summary>
    /// Reused per snap: the distance from the pointer to each grid cell, in the same order as
    /// _cellsPos.
    /// </summary>
    private List<float> _deltas = new List<float>();
    private Camera _mainCam;
    private Canvas _canvas;
    private SpriteRenderer _windmillAnimation;
    /// <summary>
    /// Index into the grid's cell lists of the cell nearest the marker; it becomes the building's
    /// GridCellOrdinalNumber.
    /// </summary>
    private int _firstCellOrdinalNumber;

    private void Start()
    {
        _grid = GridScript.Instance;
        _trns = transform;
        _render = GetComponent<SpriteRenderer>();
        _canvas = GetComponent<Canvas>();

        _cellsPos = _grid.GetCellsPositions();
        _cellsSortingOrders = _grid.GetCellsSortingOrders();
        _mainCam = Camera.main;
        // Only a marker with more than three children has a propeller renderer, taken from the
        // fourth child.
        _windmillAnimation = _trns.childCount > 3 ? _trns.GetChild(3).GetComponent<SpriteRenderer>() : null;

        // Snaps to the cell nearest the spawn position, so a moved building's marker starts on its
        // own cell.
        ResetPosition(true);

        BuildButton.onClick.AddListener(OnBuildingButtonClick);
        CancelButton.onClick.AddListener(OnCancelButtonClick);
        BuildButton.gameObject.SetActive(!CheckBuildingPos());

        if (!IsMoving)
            return;

        // Passes the moved building's current cells to the grid with false before the button state
        // is recomputed below.
        _grid.OccupyCells(CalculateCellsIndices(), false);
        BuildButton.gameObject.SetActive(!CheckBuildingPos());
        var build = BuildingToMove.GetComponent<BuildingBaseScript>();
        // Shows the moved building's current-level sprites instead of the marker's defaults.
        SetUpgradedImages(build.BuildingImages[build.CurrentLevel - 1]);
        if (!(build is WindmillScript))
            return;
        // The propeller height depends on level; for example, at level 2 it uses AnimationPosY[1].
        var pos = _windmillAnimation.transform.localPosition;
        pos.y = (build as WindmillScript).AnimationPosY[build.CurrentLevel - 1];
        _windmillAnimation.transform.localPosition = pos;
    }

    private void OnMouseDown()
    {
        // Hides the marker's canvas, with its buttons, while dragging.
        _canvas.enabled = false;
    }

    private void OnMouseDrag()
    {
        ResetPosition();
    }

    private void OnMouseUp()
    {
        _canvas.enabled = true;
        BuildButton.gameObject.SetActive(!CheckBuildingPos());
    }

    /// <summary>
    /// Checks only the footprint cells, without the outer ring that CalculateCellsIndices adds.
    /// </summary>
    private bool CheckBuildingPos()
    {
        var firstCellIndex = _grid.GetCellIndex(_firstCellOrdinalNumber);
        var indices = new List<GridScript.Index>();
        foreach (var pos in BuildingCellsPos)
        {
            indices.Add(new GridScript.Index(firstCellIndex.i + (int) pos.x, firstCellIndex.j + (int) pos.y));
        }
        indices.Add(firstCellIndex);

        return _grid.CheckCellsOccupy(indices);
    }

    public void SetUpgradedImages(List<Sprite> images)
    {
        // images[0] goes on the root renderer and images[1..PartsCount] on the first PartsCount
        // children, so the list needs at least PartsCount + 1 entries.
        GetComponent<SpriteRenderer>().sprite = images[0];
        for (var i = 1; i <= PartsCount; i++)
        {
            transform.GetChild(i - 1).GetComponent<SpriteRenderer>().sprite = images[i];
        }
    }

    private void Build()
    {
        if (IsMoving)
        {
            BuildingToMove.transform.position = transform.position;
            // Children 0..PartsCount get descending orders 300 apart; for example, a marker order
            // of 1000 with PartsCount 2 gives 1000, 700, 400.
            for (var i = 0; i < PartsCount + 1; i++)
            {
                var part = BuildingToMove.transform.GetChild(i).gameObject;
                part.renderer.sortingOrder = _render.sortingOrder - i * 300;
            }
            // Occupies the footprint plus its surrounding ring at the marker's cell.
            _grid.OccupyCells(CalculateCellsIndices(), true);
            BuildingToMove.SetActive(true);
            var move = BuildingToMove.GetComponent<BuildingBaseScript>();
            move.GridCellOrdinalNumber = _firstCellOrdinalNumber;
            if (move is WindmillScript)
                (move as WindmillScript).Animation.sortingOrder = move.transform.GetChild(0).renderer.sortingOrder + 1;
        }
        else
        {
            // New building: StartBuild raises its level to 1, charges the first cost and starts
            // the timer.
            var buildingObj = Instantiate(BuildingPrefab) as GameObject;
            buildingObj.transform.position = transform.position;
            for (var i = 0; i < PartsCount + 1; i++)
            {
                var part = buildingObj.transform.GetChild(i).gameObject;
                part.renderer.sortingOrder = _render.sortingOrder - i * 300;
            }
            _grid.OccupyCells(CalculateCellsIndices(), true);
            var building = buildingObj.GetComponent<BuildingBaseScript>();
            building.GridCellOrdinalNumber = _firstCellOrdinalNumber;
            building.StartBuild();
            if (building is WindmillScript)
                (building as WindmillScript).Animation.sortingOrder = building.transform.GetChild(0).renderer.sortingOrder + 1;
            if (building is BarracksScript)
            {
                // Branches are tried in order, and the first matching type picks the save record;
                // every record starts at level 1 with the prefab path, anchor cell and remaining
                // build time.
                var xmlBarracksData = new XML_BarracksData("BuildingPrefabs/" + BuildingPrefab.name, transform.position,
                    1, _firstCellOrdinalNumber, building.BuildingTimer, new List<int>(), new List<BarracksScript.Stack>())
                {
                    Inst = buildingObj
                };
                GameManagerScript.Instance.XmlData.AddItem(xmlBarracksData);
            }
            else if (building is ProducerBuildingScript)
            {
                var xmlProduceBuildingData = new XML_ProduceBuildingData("BuildingPrefabs/" + BuildingPrefab.name,
                    transform.position, 1, _firstCellOrdinalNumber, building.BuildingTimer, 0f)
                {
                    Inst = buildingObj
                };
                GameManagerScript.Instance.XmlData.AddItem(xmlProduceBuildingData);
            }
            else
            {
                var xmlBuildingDataScript = new XML_BuildingDataScript("BuildingPrefabs/" + BuildingPrefab.name,
                    transform.position, 1, _firstCellOrdinalNumber, building.BuildingTimer)
                {
                    Inst = buildingObj
                };
                GameManagerScript.Instance.XmlData.AddItem(xmlBuildingDataScript);
            }
        }
   }

    /// <summary>
    /// Returns the anchor cell, then the footprint offsets, then every 8-neighbour of those not
    /// already listed. For example, a lone cell (5,5) gives 9 indices, and footprint (5,5),(6,5)
    /// gives 2 + 10 = 12.
    /// </summary>
    private List<GridScript.Index> CalculateCellsIndices()
    {
        var firstCellIndex = _grid.GetCellIndex(_firstCellOrdinalNumber);
        var indices = new List<GridScript.Index>();
        indices.Add(firstCellIndex);
        foreach (var pos in BuildingCellsPos)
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
                    // List.Contains drops neighbours shared by several footprint cells, so each
                    // ring cell appears once.
                    if (indices.Contains(other) || outerCells.Contains(other))
                        continue;
                    outerCells.Add(other);
                }
            }
        }
        indices.AddRange(outerCells);

        return indices;
    }

    private void ResetPosition(bool init = false)
    {
        _deltas.Clear();
        // On init the marker's own position is used; otherwise the mouse position is used,
        // converted to world space.
        var pos = init ? transform.position : _mainCam.ScreenToWorldPoint(Input.mousePosition);
        foreach (var cellPos in _cellsPos)
        {
            _deltas.Add(Vector2.Distance(pos, cellPos));
        }
        // IndexOf returns the first minimum, so a tie goes to the lower cell index; with an empty
        // cell list, Min throws.
        var min = _deltas.Min();
        var minIndex = _deltas.IndexOf(min);
        _firstCellOrdinalNumber = minIndex;
        // Z is fixed at 1 whatever the cell.
        _trns.position = new Vector3(_cellsPos[minIndex].x, _cellsPos[minIndex].y, 1);
        _render.sortingOrder = _cellsSortingOrders[minIndex];
        //Set building parts sorting orders
        for (var i = 0; i < PartsCount; i++)
        {
            var part = _trns.GetChild(i);
            // Child i gets the cell order minus (i + 1) × 300, so part 0 sits 300 below the root.
            part.renderer.sortingOrder = _cellsSortingOrders[minIndex] - (i + 1) * 300;
        }
        //Set up sorting order for windmill's propeller
        if (_windmillAnimation)
        {
            _windmillAnimation.sortingOrder = _trns.renderer.sortingOrder + 1;
        }
    }

    public void OnBuildingButtonClick()
    {
        SoundManagerScript.PlaySound(SoundManagerScript.Sound.Build);
        Build();
        UiManagerScript.Instance.CurrentState = UiManagerScript.State.Game;
        UiManagerScript.Instance.MoveBuildingButton.image.sprite = Resources.Load<Sprite>("art/button_replace");
        // Destroys the marker only after Build has copied its position and cell.
        Destroy(gameObject);
    }

    public void OnCancelButtonClick()
    {
        if (IsMoving)
        {
            // Restores the hidden building at its old cell, which was not changed while moving.
            BuildingToMove.GetComponent<BuildingBaseScript>().SetupAfterMovingCanceled();
        }
        UiManagerScript.Instance.CurrentState = UiManagerScript.State.Game;
        UiManagerScript.Instance.MoveBuildingButton.image.sprite = Resources.Load<Sprite>("art/button_replace");
        Destroy(gameObject);
    }
}
