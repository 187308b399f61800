/*
 * Lays tiles out on an odd-q hex grid in the XY plane. Column and row are turned into offsets by
 * HexUtil.HexOddQToPixel with a hex size of half the tile width, and then shifted by half a tile
 * in x and y. AddTile and MoveTile place tiles one unit toward -z from the map, UpdateTilePosition
 * keeps the map's z, and TilePosition goes through TransformPoint. Neighbour lookups depend on
 * column parity, because even and odd columns have their diagonal neighbours in different rows.
 */
using System;
using UnityEngine;

public class TileMapHex : TileMapBase
{
    public override Vector3 TilePosition(int col, int row)
    {
        // Get Tile Position
        Vector2 coords = HexUtil.HexOddQToPixel(new Vector2(col, row), TileWidth / 2);
        Vector3 v = new Vector3(coords.x + TileWidth / 2, coords.y + TileHeight / 2, 0);
        // Goes through TransformPoint with local z 1, so map rotation and scale apply, while the
        // placement methods below add offsets to the world position.
        return transform.TransformPoint(new Vector3(v.x, v.y, 1));
    }

    protected override void OnDrawGizmosSelected()
    {
        float cx = Width;
        float cy = Height;

        Vector3 x = transform.position;

        Gizmos.color = Color.white;
        Gizmos.DrawLine(x, x + new Vector3(cx, 0, 0));
        Gizmos.DrawLine(x, x + new Vector3(0, cy, 0));
        Gizmos.DrawLine(x + new Vector3(cx, 0, 0), x + new Vector3(cx, cy, 0));
        Gizmos.DrawLine(x + new Vector3(0, cy, 0), x + new Vector3(cx, cy, 0));

        Gizmos.color = Color.grey;
        // The gizmo grid splits the bounding box evenly by columns and rows, so its lines only
        // approximate the staggered hex cells.
        float stepH = cx / Columns;
        for (float i = 1; i < Columns; i++)
        {
            Gizmos.DrawLine(x + new Vector3(i * stepH, 0, 0), x + new Vector3(i * stepH, cy, 0));
        }
        float stepV = cy / Rows;
        for (float i = 1; i < Rows; i++)
        {
            Gizmos.DrawLine(x + new Vector3(0, i * stepV, 0), x + new Vector3(cx, i * stepV, 0));
        }

        // Draw Marker
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(MarkerPosition, new Vector3(TileWidth, TileHeight, 1f) * 1.1f);
    }

    public override void AddTile(Tile tile, int col, int row)
    {
        tile.transform.parent = transform;

        var coords = HexUtil.HexOddQToPixel(new Vector2(col, row), TileWidth / 2);
        Vector3 offset3 = new Vector3(coords.x, coords.y, 0f);

        // Tiles are placed one unit toward -z from the map, and Init then renames the tile so
        // TileAt can find it.
        tile.transform.position = transform.position + new Vector3(offset3.x + TileWidth / 2,
            offset3.y + TileHeight / 2, -1f);
        tile.Init(col, row, this);
    }

    public override void MoveTile(Tile tile, int col, int row)
    {
        var coords = HexUtil.HexOddQToPixel(new Vector2(col, row), TileWidth / 2);
        Vector3 offset3 = new Vector3(coords.x, coords.y, 0f);

        tile.transform.position = transform.position + new Vector3(offset3.x + TileWidth / 2,
            offset3.y + TileHeight / 2, -1f);
        // Unlike AddTile, this does not reparent, so TileAt finds the tile only if it is already a
        // child of this map.
        tile.Init(col, row, this);
    }

    public override Tile[] getNeighbours(Tile root)
    {
            int c = root.Column;
            int r = root.Row;
            // Column parity picks the offsets: for even c the diagonal neighbours are in row r-1,
            // and for odd c they are in row r+1; e.g. (2,3) gets
            // (3,3),(3,2),(2,2),(1,2),(1,3),(2,4). Missing cells come back as null entries, so the
            // array always has six slots.
            if ((root.Column & 1) == 0)
                return new Tile[6]
                {
                    TileAt(c + 1, r), TileAt(c + 1, r - 1), TileAt(c, r - 1), 
                    TileAt(c - 1, r - 1), TileAt(c - 1, r), TileAt(c, r + 1)
                };
                                        
            else
                return new Tile[6]
                {
                    TileAt(c + 1, r + 1), TileAt(c + 1, r), TileAt(c, r - 1), 
                    TileAt(c - 1, r), TileAt(c - 1, r + 1), TileAt(c, r + 1)
                };
    }

    public override void UpdateTilePosition(GameObject tileGameObject)
    {
        Tile tile = tileGameObject.GetComponent<Tile>();

        Vector2 coords = new Vector2(tile.Column, tile.Row);

        Vector2 coords2 = HexUtil.HexOddQToPixel(coords, TileWidth / 2);
        Vector3 v = new Vector3(coords2.x, coords2.y, 0);
        v += new Vector3(TileWidth / 2, TileHeight / 2, 0);
        // Keeps z equal to the map's z, unlike AddTile and MoveTile.
        tileGameObject.transform.position = transform.position + v;
    }

    public override float Width
    {
        // Each column after the first adds 0.75 of the tile width, e.g. 9 columns of width 1 give
        // 0.75*8+1 = 7.
        get { return .75f * TileWidth * (Columns - 1) + TileWidth; }
    }

    public override float Height
    {
        get
        {
            int toBool = 1;
            // toBool is fixed at 1, so the half-row term always applies and the result is
            // sqrt(3)*(TileWidth/2*(Rows-0.5)+TileWidth/2); e.g. 6 rows of width 1 give
            // sqrt(3)*3.25 ≈ 5.63.
            return (float)Math.Sqrt(3) * (TileWidth * 0.5f * (Rows - 1 + 0.5f * (toBool & 1)) + TileWidth / 2);
        }
    }
}
