// Stand-in for the game's characters (Stardew Valley, which is not served anywhere): the farmer,
// NPCs, their walking animation and the game's gender lookup. The methods that mods patch are not
// inlined, so that a patch reaches every call.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using StardewValley.Menus;

namespace StardewValley
{
    /// <summary>
    /// The player: position, inventory and the object held out.
    /// </summary>
    public class Farmer
    {
        public readonly List<Item> items = new List<Item>();
        public Object ActiveObject;
        public Vector2 Position;

        /// <summary>
        /// The stand-in's inventory has no size limit, so the item always fits and no menu opens.
        /// </summary>
        public void addItemByMenuIfNecessary(Item item, ItemGrabMenu.behaviorOnItemSelect itemSelectedCallback)
        {
            items.Add(item);
        }
    }

    /// <summary>
    /// A villager. The stand-in keeps no friendship or dialogue, so its reactions to talk, gifts
    /// and hits end with the hooks that mods patch.
    /// </summary>
    public class NPC
    {
        public string Name;

        public NPC(string name)
        {
            Name = name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveGift(Object o, Farmer giver, bool updateGiftLimitInfo = true, float friendshipChangeMultiplier = 1f, bool showResponse = true)
        {
        }

        /// <summary>
        /// Takes the object the farmer holds out as a gift.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void tryToReceiveActiveObject(Farmer who)
        {
            if (who.ActiveObject == null)
                return;
            receiveGift(who.ActiveObject, who);
            who.ActiveObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool checkAction(Farmer who, GameLocation l)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getHitByPlayer(Farmer who, GameLocation location)
        {
        }
    }

    /// <summary>
    /// A character's walking animation. Each call shows the next of four frames from startFrame;
    /// the feet land on the first and third, which play the step sound.
    /// </summary>
    public class AnimatedSprite
    {
        public int currentFrame;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AnimateDown(GameTime gameTime, int startFrame = 0, string sound = "")
        {
            animate(startFrame, sound);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AnimateUp(GameTime gameTime, int startFrame = 0, string sound = "")
        {
            animate(startFrame, sound);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AnimateRight(GameTime gameTime, int startFrame = 0, string sound = "")
        {
            animate(startFrame, sound);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AnimateLeft(GameTime gameTime, int startFrame = 0, string sound = "")
        {
            animate(startFrame, sound);
        }

        private void animate(int startFrame, string sound)
        {
            bool inCycle = currentFrame >= startFrame && currentFrame < startFrame + 3;
            currentFrame = inCycle ? currentFrame + 1 : startFrame;
            if ((currentFrame - startFrame) % 2 == 0 && sound.Length > 0)
                Game1.playSound(sound);
        }
    }

    /// <summary>
    /// The game's lookups.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// The stand-in has none of the game's NPC data, so it knows no name to be female.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isMale(string who)
        {
            return true;
        }
    }
}
