// Stand-in for Netcode, the game's multiplayer field library (not served anywhere). The stand-in
// game has one player, so a net field only holds its value.
using Microsoft.Xna.Framework;

namespace Netcode
{
    /// <summary>
    /// A value the game would keep in sync between players.
    /// </summary>
    public class NetField<T>
    {
        public T Value { get; set; }
    }

    /// <summary>A synced bool.</summary>
    public class NetBool : NetField<bool> { }

    /// <summary>A synced int.</summary>
    public class NetInt : NetField<int> { }

    /// <summary>A synced string.</summary>
    public class NetString : NetField<string> { }

    /// <summary>A synced position.</summary>
    public class NetVector2 : NetField<Vector2> { }

    /// <summary>A synced rectangle.</summary>
    public class NetRectangle : NetField<Rectangle> { }
}
