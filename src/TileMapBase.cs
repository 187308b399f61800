/*
 * Base for tile grids whose tiles are child objects named Tile_col_row. The tile size is taken
 * from the tile prefab's 3D collider, else its 2D collider, else its renderer bounds. When the
 * size changes, every Tile child is moved again through the subclass's UpdateTilePosition. On
 * Start the sizes are measured before the map is centred, because centring uses Width and Height,
 * which subclasses derive from the tile size. Lookups go by child name, so a tile is found only if
 * it sits directly under this transform with that name.
 */
using System;
using UnityEngine;

public abstract class TileMapBase : MonoBehaviour, ISearchableTileMap
{
    [SerializeField]
    private int rows = 6;

    [SerializeField]
    private int columns = 9;

    public GameObject tilePrefab;

    /// <summary>
    /// Both sizes default to 1 until UpdateTileSizes measures the prefab.
    /// </summary>
    private float tileWidth = 1f;
    private float tileHeight = 1f;

    [SerializeField, HideInInspector]
    private bool autoCenterMap = false;

    [HideInInspector]
    public Vector3 MarkerPosition;

    public int Rows
    {
        get
        {
            return rows;
        }

        private set
        {
            rows = value;
        }
    }

    public int Columns
    {
        get
        {
            return columns;
        }

        private set
        {
            columns = value;
        }
    }

    public bool AutoCenterMap
    {
        get
        {
            return autoCenterMap;
        }

        set
        {
            autoCenterMap = value;
            // Setting the flag re-centres the map at once; clearing it leaves the current position
            // as it is.
            UpdateMapPosition();
        }
    }

    public abstract float Width
    {
        get;
    }

    public abstract float Height
    {
        get;
    }

    public float TileWidth
    {
        get
        {
            return tileWidth;
        }
    }

    public float TileHeight
    {
        get
        {
            return tileHeight;
        }
    }

    private void Start()
    {
        UpdateTileSizes();
        UpdateMapPosition();
    }

    public void UpdateTileSizes()
    {
        float prevTileWidth = tileWidth;
        float prevTileHeight = tileHeight;

        // Calculate Tile Size
        if (tilePrefab == null)
        {
            return;
        }

        if (tilePrefab.GetComponent<Collider>() != null)
        {
            tileWidth = tilePrefab.GetComponent<Collider>().bounds.size.x;
            tileHeight = tilePrefab.GetComponent<Collider>().bounds.size.y;
        }
        else if (tilePrefab.GetComponent<Collider2D>() != null)
        {
            var size = tilePrefab.GetComponent<Collider2D>().GetBoundsSize();
            tileWidth = size.x;
            tileHeight = size.y;
        }
        else
        {
            // Falls back to the renderer bounds when the prefab has no collider of either kind.
            tileWidth = tilePrefab.GetComponent<Renderer>().bounds.size.x;
            tileHeight = tilePrefab.GetComponent<Renderer>().bounds.size.y;
        }

        // Tiles are moved only when the size actually changed, e.g. on the first measurement away
        // from the default 1x1.
        if (prevTileWidth != tileWidth || prevTileHeight != tileHeight)
        {
            RelayoutTiles();
        }
    }

    public void RelayoutTiles()
    {
        // Layout Tiles
        foreach (Transform child in transform)
        {
            var tile = child.gameObject;
            // Only children with a Tile component are moved; other children stay where they are.
            if (tile.GetComponent<Tile>())
            {
                UpdateTilePosition(tile);
            }
        }
    }

    public void UpdateMapPosition()
    {
        // Center Grid
        if (autoCenterMap)
        {
            // Puts the map's local origin at minus half its size, so the grid is centred on the
            // parent, e.g. Width 9 and Height 6 give (-4.5, -3); z takes the current world z.
            Vector3 v = new Vector3(-Width / 2, -Height / 2, transform.position.z);
            transform.localPosition = v;
        }
    }

    public Tile TileAt(int col, int row)
    {
        // Searches direct children only, by the name Tile.Init sets; returns null when there is no
        // such child or it has no Tile.
        Transform t = transform.FindChild(string.Format("Tile_{0}_{1}", col, row));
        return t ? t.GetComponent<Tile>() : null;
    }

    public float CostAt(int col, int row)
    {
        Transform t = transform.FindChild(string.Format("Tile_{0}_{1}", col, row));
        // Gives 1 where a tile exists and -1 where none does, so callers can tell empty cells from
        // tiles.
        return t ? 1 : -1;
    }

    public int TileIndex(int col, int row)
    {
        // Uses a row-major index, e.g. col 2, row 1 on a 9-column map gives 1*9+2 = 11; cells out
        // of range throw instead of mapping onto another cell.
        if (col < 0 || row < 0 || col >= Columns || row >= Rows)
        {
            throw new System.ArgumentException("TileIndex: Wrong Arguments");
        }

        return (row * Columns + col);
    }

    public abstract void UpdateTilePosition(GameObject tileGameObject);

    public abstract void AddTile(Tile tile, int col, int row);

    public abstract void MoveTile(Tile tile, int col, int row);

    public abstract Vector3 TilePosition(int col, int row);

    protected abstract void OnDrawGizmosSelected();

    public abstract Tile[] getNeighbours(Tile root);
}
