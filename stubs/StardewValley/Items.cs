// Stand-in for the game's items (Stardew Valley, which is not served anywhere): Item, Object with
// the net fields that mods set, and the item menu's callback type.
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Netcode;

namespace StardewValley
{
    /// <summary>
    /// Anything the farmer can carry.
    /// </summary>
    public class Item
    {
        public int ParentSheetIndex { get; set; }
        public int Category { get; set; }
    }

    /// <summary>
    /// A placeable or edible object; big craftables such as machines are objects too.
    /// </summary>
    public class Object : Item
    {
        public string name;
        public readonly NetBool isRecipe = new NetBool();
        public readonly NetVector2 tileLocation = new NetVector2();
        public readonly NetBool canBeSetDown = new NetBool();
        public readonly NetBool bigCraftable = new NetBool();
        public readonly NetInt price = new NetInt();
        public readonly NetInt edibility = new NetInt();
        public readonly NetString type = new NetString();
        public readonly NetBool setOutdoors = new NetBool();
        public readonly NetBool setIndoors = new NetBool();
        public readonly NetInt fragility = new NetInt();
        public readonly NetBool isLamp = new NetBool();
        public readonly NetRectangle boundingBox = new NetRectangle();

        /// <summary>
        /// The game registers the fields for multiplayer sync here; the stand-in has one player.
        /// </summary>
        protected virtual void initNetFields()
        {
        }

        /// <summary>
        /// The stand-in draws no world, so a lamp gives no light to set up.
        /// </summary>
        public virtual void initializeLightSource(Vector2 tileLocation)
        {
        }

        /// <summary>
        /// A plain object has nothing to do when used. Not inlined, so that a patch reaches every
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool checkForAction(Farmer who, bool justCheckingForActivity = false)
        {
            return false;
        }
    }
}

namespace StardewValley.Menus
{
    /// <summary>
    /// The menu that offers items which don't fit the inventory.
    /// </summary>
    public class ItemGrabMenu
    {
        public delegate void behaviorOnItemSelect(Item item, Farmer who);
    }
}
