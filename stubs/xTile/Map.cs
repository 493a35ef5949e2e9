// Stand-in for xTile, the game's map engine (not served anywhere): maps, their layers, tiles and
// tile sheets, and its dimension types. Nothing is drawn.
using System.Collections.Generic;
using xTile.Dimensions;
using xTile.Layers;
using xTile.Tiles;

namespace xTile
{
    /// <summary>
    /// A map: its layers and the tile sheets its tiles come from.
    /// </summary>
    public class Map
    {
        public readonly List<Layer> Layers = new List<Layer>();
        public readonly List<TileSheet> TileSheets = new List<TileSheet>();

        public void AddTileSheet(TileSheet tileSheet)
        {
            TileSheets.Add(tileSheet);
        }

        public Layer GetLayer(string layerId)
        {
            return Layers.Find(layer => layer.Id == layerId);
        }

        public TileSheet GetTileSheet(string tileSheetId)
        {
            return TileSheets.Find(tileSheet => tileSheet.Id == tileSheetId);
        }
    }
}

namespace xTile.Layers
{
    /// <summary>
    /// One layer of a map, a grid of tiles.
    /// </summary>
    public class Layer
    {
        // The game draws its 16-pixel tiles four times as large.
        private const int PixelsPerTile = 64;

        public readonly string Id;
        public readonly Tile[,] Tiles;

        public Layer(string id, Size layerSize)
        {
            Id = id;
            Tiles = new Tile[layerSize.Width, layerSize.Height];
        }

        /// <summary>
        /// The tile under a point given in the game's pixels, or null off the layer.
        /// </summary>
        public Tile PickTile(Location mapLocation, Size viewSize)
        {
            int x = mapLocation.X / PixelsPerTile;
            int y = mapLocation.Y / PixelsPerTile;
            if (mapLocation.X < 0 || mapLocation.Y < 0 || x >= Tiles.GetLength(0) || y >= Tiles.GetLength(1))
                return null;
            return Tiles[x, y];
        }
    }
}

namespace xTile.Tiles
{
    public enum BlendMode
    {
        Alpha
    }

    /// <summary>
    /// An image cut into tiles. Nothing is drawn, so only its name and image are kept.
    /// </summary>
    public class TileSheet
    {
        public readonly string Id;
        public readonly string ImageSource;

        public TileSheet(string id, Map map, string imageSource, Size sheetSize, Size tileSize)
        {
            Id = id;
            ImageSource = imageSource;
        }
    }

    /// <summary>
    /// A tile of a layer, with the properties, such as Action, that the game reads.
    /// </summary>
    public abstract class Tile
    {
        public readonly Layer Layer;
        public readonly TileSheet TileSheet;
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();

        protected Tile(Layer layer, TileSheet tileSheet, BlendMode blendMode)
        {
            Layer = layer;
            TileSheet = tileSheet;
        }
    }

    /// <summary>
    /// A tile that shows one index of its tile sheet.
    /// </summary>
    public class StaticTile : Tile
    {
        public readonly int TileIndex;

        public StaticTile(Layer layer, TileSheet tileSheet, BlendMode blendMode, int tileIndex) : base(layer, tileSheet, blendMode)
        {
            TileIndex = tileIndex;
        }
    }
}

namespace xTile.Dimensions
{
    /// <summary>A width and height.</summary>
    public struct Size
    {
        public int Width;
        public int Height;

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>A point.</summary>
    public struct Location
    {
        public int X;
        public int Y;

        public Location(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A rectangle, such as the game's view.</summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Size Size
        {
            get { return new Size(Width, Height); }
        }
    }
}
