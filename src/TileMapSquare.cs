/*
 * Lays tiles out on a rectangular grid in the XZ plane, with the column along x and the row along
 * z. Each tile is centred in its cell, so cell (col,row) sits at (col+0.5, row+0.5) tile sizes
 * from the map origin. Width and Height are the cell counts times the tile size, and the
 * neighbours are the four cells that share an edge.
 */
using UnityEngine;

public class TileMapSquare : TileMapBase
{
    public override Vector3 TilePosition(int col, int row)
    {
        // Goes through TransformPoint with local y 1, so map rotation and scale apply; e.g. col 2,
        // row 1 with 1x1 tiles gives local (2.5, 1, 1.5).
        return transform.TransformPoint(new Vector3(col * TileWidth + TileWidth / 2, 1, row * TileHeight + TileHeight / 2));
    }

    protected override void OnDrawGizmosSelected()
    {
        float cx = Width;
        float cz = Height;

        Vector3 x = transform.position;

        Gizmos.color = Color.white;
        Gizmos.DrawLine(x, x + new Vector3(cx, 0, 0));
        Gizmos.DrawLine(x, x + new Vector3(0, 0, cz));
        Gizmos.DrawLine(x + new Vector3(cx, 0, 0), x + new Vector3(cx, 0, cz));
        Gizmos.DrawLine(x + new Vector3(0, 0, cz), x + new Vector3(cx, 0, cz));

        Gizmos.color = Color.grey;
        for (float i = 1; i < Columns; i++)
        {
            Gizmos.DrawLine(x + new Vector3(i * TileWidth, 0, 0), x + new Vector3(i * TileWidth, 0, cz));
        }
        for (float i = 1; i < Rows; i++)
        {
            Gizmos.DrawLine(x + new Vector3(0, 0, i * TileHeight), x + new Vector3(cx, 0, i * TileHeight));
        }

        // Draw Marker
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(MarkerPosition, new Vector3(TileWidth, 1f, TileHeight) * 1.1f);
    }

    public override void AddTile(Tile tile, int col, int row)
    {
        tile.transform.parent = transform;

        // TileHeight is used along z because the grid lies flat, e.g. col 0, row 3 with 1x1 tiles
        // lands at (0.5, 0, 3.5) from the map.
        var coords = new Vector3(col * TileWidth + TileWidth / 2, 0, row * TileHeight + TileHeight / 2);
        tile.transform.position = transform.position + coords;

        tile.Init(col, row, this);
    }

    public override void MoveTile(Tile tile, int col, int row)
    {
        var coords = new Vector3(col * TileWidth + TileWidth / 2, 0, row * TileHeight + TileHeight / 2);
        tile.transform.position = transform.position + coords;

        tile.Init(col, row, this);
    }

    public override Tile[] getNeighbours(Tile root)
    {
        int c = root.Column;
        int r = root.Row;
        // The order is left, right, next row, previous row; missing cells give null entries rather
        // than a shorter array.
        return new Tile[4]
        {
            TileAt(c - 1, r), TileAt(c + 1, r), TileAt(c, r + 1), 
            TileAt(c, r - 1)
        };
    }

    public override void UpdateTilePosition(GameObject tileGameObject)
    {
        Tile tile = tileGameObject.GetComponent<Tile>();
        Vector2 coords = new Vector2(tile.Column, tile.Row);
        Vector3 v = new Vector3(coords.x * TileWidth + TileWidth / 2, 0, coords.y * TileHeight + TileHeight / 2);
        tileGameObject.transform.position = transform.position + v;
    }

    public override float Width
    {
        get { return Columns * TileWidth; }
    }

    public override float Height
    {
        get { return Rows * TileHeight; }
    }
}
