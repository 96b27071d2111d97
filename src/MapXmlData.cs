/*
 * Data shapes for a tile map with its size, tile size and orientation, and layers of unsigned tile
 * values.
 */
using System.Collections.Generic;

public class MapLayerXmlData
{
    public string name;
    public int width;
    public int height;
    public List<uint> data;
}

public class MapXmlData
{
    public string orientation;
    public int width;
    public int height;
    public int tilewidth;
    public int tileheight;
    public List<MapLayerXmlData> layer = new List<MapLayerXmlData>();
}
