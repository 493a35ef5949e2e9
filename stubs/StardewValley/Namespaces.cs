// Stand-in for the game's minigame interface, and for game namespaces that the mod's using
// directives name but of which it calls nothing: each holds one empty type, so the directive
// resolves.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace StardewValley.Minigames
{
    /// <summary>
    /// A minigame that takes over the screen: the game hands it keys, ticks and draws it.
    /// </summary>
    public interface IMinigame
    {
        bool tick(GameTime time);
        void receiveKeyPress(Keys k);
        void receiveKeyRelease(Keys k);
        void draw(SpriteBatch b);
        void unload();
    }
}

namespace StardewValley.Tools
{
    /// <summary>Holds nothing the mod calls.</summary>
    public static class Placeholder { }
}

namespace StardewValley.Locations
{
    /// <summary>Holds nothing the mod calls.</summary>
    public static class Placeholder { }
}

namespace StardewValley.Buildings
{
    /// <summary>Holds nothing the mod calls.</summary>
    public static class Placeholder { }
}

namespace StardewValley.Network
{
    /// <summary>Holds nothing the mod calls.</summary>
    public static class Placeholder { }
}

namespace StardewValley.Objects
{
    /// <summary>Holds nothing the mod calls.</summary>
    public static class Placeholder { }
}

namespace StardewValley.GameData
{
    /// <summary>Holds nothing the mod calls.</summary>
    public static class Placeholder { }
}
