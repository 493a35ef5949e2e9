// Stand-in for the game's audio: its engine's category list, its sound bank, and CueDefinition,
// which the game adds to MonoGame's audio namespace. Cues play for real through MonoGame's
// SoundEffect.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// A named sound with its category, looping and limit on how many may play at once.
    /// </summary>
    public class CueDefinition
    {
        public enum LimitBehavior
        {
            ReplaceOldest
        }

        public string name;
        public int instanceLimit;
        public LimitBehavior limitBehavior;
        public SoundEffect sound;
        public int category;
        public bool loop;

        public void SetSound(SoundEffect sound, int category_id, bool loop)
        {
            this.sound = sound;
            category = category_id;
            this.loop = loop;
        }
    }
}

namespace StardewValley
{
    /// <summary>
    /// The game's audio engine, of which mods use the sound categories.
    /// </summary>
    public class AudioEngineWrapper
    {
        private static readonly string[] categories = { "Default", "Music", "Sound", "Ambient", "Footsteps" };

        public int GetCategoryIndex(string name)
        {
            int index = Array.IndexOf(categories, name);
            if (index < 0)
                throw new ArgumentException($"No sound category named '{name}'.");
            return index;
        }
    }

    /// <summary>
    /// Keeps the cues by name and plays them; what has been played can be read back.
    /// </summary>
    public class SoundBankWrapper
    {
        public readonly List<string> played = new List<string>();
        private readonly Dictionary<string, CueDefinition> cues = new Dictionary<string, CueDefinition>();
        private readonly Dictionary<string, List<SoundEffectInstance>> playing = new Dictionary<string, List<SoundEffectInstance>>();

        public void AddCue(CueDefinition definition)
        {
            cues[definition.name] = definition;
        }

        public CueDefinition GetCueDefinition(string name)
        {
            return cues[name];
        }

        /// <summary>
        /// Plays the cue once more; at its instance limit, the new play replaces the oldest, the one
        /// limit behaviour there is.
        /// </summary>
        public SoundEffectInstance PlayCue(string name, float pitch)
        {
            CueDefinition cue = cues[name];
            // MonoGame takes back the voices of stopped sounds in its dispatcher's update, which a
            // frame runs; it runs here too, so that sounds played between frames don't run out.
            FrameworkDispatcher.Update();
            if (!playing.TryGetValue(name, out List<SoundEffectInstance> instances))
                playing[name] = instances = new List<SoundEffectInstance>();
            instances.RemoveAll(instance => instance.State == SoundState.Stopped);
            if (instances.Count >= cue.instanceLimit)
            {
                instances[0].Stop();
                instances.RemoveAt(0);
            }

            SoundEffectInstance sound = cue.sound.CreateInstance();
            sound.IsLooped = cue.loop;
            sound.Pitch = pitch;
            sound.Play();
            instances.Add(sound);
            played.Add(name);
            return sound;
        }
    }
}
