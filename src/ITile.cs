using UnityEngine;

/// <summary>
/// A cell of a tile map, as a path search sees it.
/// </summary>
public interface ITile
{
    int Column { get; }
    int Row { get; }
    float Cost { get; }
}

/// <summary>
/// A tile map a path search can walk: its size, the cost of a cell (negative where there is none)
/// and a cell's position.
/// </summary>
public interface ISearchableTileMap
{
    int Columns { get; }
    int Rows { get; }
    float CostAt(int col, int row);
    Vector3 TilePosition(int col, int row);
}
