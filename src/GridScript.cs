/*
 * Builds a 30 by 30 isometric tile grid under this object at startup and tracks which cells are
 * occupied. Cells are created row by row, so a cell's ordinal number n equals i*30+j and maps back
 * to (i, j) through the index array. The position and sorting-order lists return cells in that
 * same ordinal order. Placement code checks a footprint with CheckCellsOccupy and then marks it
 * with OccupyCells.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GridScript : MonoBehaviour
{
    public struct Index
    {
        public int i;
        public int j;
        public Index(int a, int b)
        {
            i = a;
            j = b;
        }
    }

    private const int GridSize = 30;
    private readonly List<GameObject> _gridCells = new List<GameObject>();
    private readonly GameObject[,] _grid = new GameObject[GridSize, GridSize];
    private readonly bool[,] _occupiedMap = new bool[GridSize, GridSize];
    public Object TilePrefab;
    public Sprite TileSprite;
    private float _dx;
    private float _dy;
    /// <summary>
    /// Set in Awake, so other scripts can use it only after this object has awoken.
    /// </summary>
    public static GridScript Instance;
    private readonly Index[] _indexArray = new Index[GridSize*GridSize];

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        InitGrid();
    }

    public List<Vector2> GetCellsPositions()
    {
        return _gridCells.Select(cell => new Vector2(cell.transform.position.x, cell.transform.position.y)).ToList();
    }

    public List<int> GetCellsSortingOrders()
    {
        return _gridCells.Select(cell => cell.renderer.sortingOrder).ToList();
    }

    /// <summary>
    /// ordinalNumber must be 0 to 899; for example, 65 returns (2, 5).
    /// </summary>
    public Index GetCellIndex(int ordinalNumber)
    {
        return _indexArray[ordinalNumber];
    }

    /// <summary>
    /// Returns true if any index lies outside the grid or any listed cell is occupied; an empty
    /// list returns false.
    /// </summary>
    public bool CheckCellsOccupy(List<Index> cellsIndices)
    {
        bool isOccupied = false;
        foreach (Index cellIndex in cellsIndices)
        {
            if (cellIndex.i < GridSize && cellIndex.j < GridSize && cellIndex.i >= 0 && cellIndex.j >= 0)
            {
                isOccupied = isOccupied || _occupiedMap[cellIndex.i, cellIndex.j];
            }
            else
            {
                isOccupied = true;
            }
        }
        return isOccupied;
    }

    /// <summary>
    /// Out-of-range indices are skipped without error; pass false to free the cells again.
    /// </summary>
    public void OccupyCells(List<Index> cellsIndices, bool value = true)
    {
        foreach (Index cellIndex in cellsIndices)
        {
            if (cellIndex.i >= GridSize || cellIndex.j >= GridSize || cellIndex.i < 0 || cellIndex.j < 0)
            {
                continue;
            }
            _occupiedMap[cellIndex.i, cellIndex.j] = value;
        }
    }

    private void InitGrid()
    {
        _dx = TileSprite.bounds.size.x / 2;
        _dy = TileSprite.bounds.size.y / 2;
        int n = 0;
        for (int i = 0; i < GridSize; i++)
        {
            for (int j = 0; j < GridSize; j++)
            {
                // Diamond layout: with a sprite 2 wide and 1 high, dx is 1 and dy is 0.5, so cell
                // (2, 5) sits at local x 3, y 3.5.
                var x = (j - i) * _dx;
                var y = (i + j) * _dy;
                // TilePrefab must be a GameObject prefab, since the result is cast with as.
                GameObject tile = Instantiate(TilePrefab) as GameObject;
                _gridCells.Add(tile);
                _grid[i, j] = tile;
                _indexArray[n].i = i;
                _indexArray[n].j = j;
                tile.transform.parent = transform;
                tile.transform.localPosition = new Vector3(x, y, 1);
                n++;
            }
        }
        for (int i = _gridCells.Count - 1; i > -1; i--)
        {
            // Orders run backwards in steps of 10: the last created cell (899) gets 0 and the
            // first gets 8990, so earlier-created cells draw over later ones.
            _gridCells[i].renderer.sortingOrder = (_gridCells.Count - 1 - i)*10;
        }
    }
}
