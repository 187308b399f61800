/*
 * A grid cell component that stores its column, row and owning map. Init sets all three together
 * and renames the object to the Tile_col_row form that TileMapBase uses to look tiles up.
 */
using UnityEngine;

public class Tile : MonoBehaviour, ITile
{
    [SerializeField]
    private int _column;

    [SerializeField]
    private int _row;

    [HideInInspector, SerializeField]
    private TileMapBase _map;

    public int Column
    {
        get
        {
            return _column;
        }

        private set
        {
            _column = value;
        }
    }

    public int Row
    {
        get
        {
            return _row;
        }

        private set
        {
            _row = value;
        }
    }

    public float Cost
    {
        get
        {
            return 1;
        }
    }

    public TileMapBase Map
    {
        get
        {
            return _map;
        }

        private set
        {
            _map = value;
        }
    }

    public Vector3 StandPosition
    {
        get
        {
            // Half a unit along +Z from the tile's transform position.
            return this.transform.position + Vector3.forward * 0.5f;
        }
    }

    public void Init(int col, int row, TileMapBase map)
    {
        Column = col;
        Row = row;
        Map = map;
        // TileAt and CostAt find tiles by this exact name, so this format must match theirs.
        name = string.Format("Tile_{0}_{1}", col, row);
    }
}
