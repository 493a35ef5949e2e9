// Stand-in for SMAPI's own part, done plainly: it loads a mod folder as SMAPI does, keeps the
// console commands and asset editors that mods register, runs a command typed in the console, and
// hands a game asset that is loaded to the editors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Microsoft.Xna.Framework.Graphics;
using StardewModdingAPI.Events;
using StardewValley;
using xTile;
using xTile.Dimensions;
using xTile.Layers;

namespace StardewModdingAPI.Framework
{
    /// <summary>
    /// The mod loader and what it keeps for the mods it loaded.
    /// </summary>
    public class SCore
    {
        private readonly TextWriter console;
        internal readonly Dictionary<string, Action<string, string[]>> commands = new Dictionary<string, Action<string, string[]>>();
        private readonly List<IAssetEditor> editors = new List<IAssetEditor>();

        public SCore(TextWriter console)
        {
            this.console = console;
        }

        /// <summary>
        /// Reads the folder's manifest.json, loads its EntryDll, makes its Mod, hands it helper,
        /// monitor and manifest, calls Entry, and raises GameLaunched.
        /// </summary>
        public Mod LoadMod(string folder)
        {
            folder = Path.GetFullPath(folder);
            Manifest manifest = JsonSerializer.Deserialize<Manifest>(File.ReadAllText(Path.Combine(folder, "manifest.json")));
            Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, manifest.EntryDll));
            Mod mod = (Mod)Activator.CreateInstance(assembly.GetTypes().Single(type => type.IsSubclassOf(typeof(Mod))));
            ModHelper helper = new ModHelper(folder, this);
            mod.Helper = helper;
            mod.Monitor = new Monitor(manifest.Name, console);
            mod.ModManifest = manifest;
            mod.Entry(helper);
            if (mod is IAssetEditor editor)
                editors.Add(editor);
            helper.RaiseGameLaunched();
            return mod;
        }

        public void RunCommand(string input)
        {
            string[] words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            if (commands.TryGetValue(words[0], out Action<string, string[]> callback))
                callback(words[0], words[1..]);
            else
                console.WriteLine($"Unknown command '{words[0]}'.");
        }

        /// <summary>
        /// Loads a game asset and lets each editor that can edit it do so. The one game asset the
        /// stand-in has is Maps/BusStop, a blank map with the game's three tile layers.
        /// </summary>
        public T LoadAsset<T>(string assetName)
        {
            if (assetName != "Maps/BusStop")
                throw new FileNotFoundException($"The stand-in game has no asset '{assetName}'.");
            Map map = new Map();
            foreach (string layerId in new[] { "Back", "Buildings", "Front" })
                map.Layers.Add(new Layer(layerId, new Size(35, 30)));

            AssetData asset = new AssetData(assetName, map);
            foreach (IAssetEditor editor in editors)
            {
                if (editor.CanEdit<T>(asset))
                    editor.Edit<T>(asset);
            }
            return (T)(object)map;
        }
    }

    /// <summary>
    /// A mod's manifest.json, of which SMAPI reads these fields.
    /// </summary>
    internal class Manifest : IManifest
    {
        public string Name { get; set; }
        public string UniqueID { get; set; }
        public string EntryDll { get; set; }
    }

    /// <summary>
    /// Writes a mod's lines to the console with their level and the mod's name.
    /// </summary>
    internal class Monitor : IMonitor
    {
        private readonly string source;
        private readonly TextWriter console;

        public Monitor(string source, TextWriter console)
        {
            this.source = source;
            this.console = console;
        }

        public void Log(string message, LogLevel level)
        {
            console.WriteLine($"[{level.ToString().ToUpperInvariant()} {source}] {message}");
        }
    }

    /// <summary>
    /// An asset being loaded, handed to the editors.
    /// </summary>
    internal class AssetData : IAssetData, IAssetDataForMap
    {
        private readonly string name;

        public AssetData(string name, Map data)
        {
            this.name = name;
            Data = data;
        }

        public Map Data { get; }

        public bool AssetNameEquals(string path)
        {
            return string.Equals(name, path.Replace('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        public IAssetDataForMap AsMap()
        {
            return this;
        }
    }

    /// <summary>
    /// The helper SMAPI hands one mod: one object plays each of its parts, all of them working on
    /// the mod's folder.
    /// </summary>
    internal class ModHelper : IModHelper, IContentHelper, ICommandHelper, IDataHelper, IModEvents, IGameLoopEvents
    {
        private readonly SCore core;

        public ModHelper(string directoryPath, SCore core)
        {
            DirectoryPath = directoryPath;
            this.core = core;
        }

        public string DirectoryPath { get; }
        public IContentHelper Content => this;
        public ICommandHelper ConsoleCommands => this;
        public IModEvents Events => this;
        public IDataHelper Data => this;
        public IGameLoopEvents GameLoop => this;

        public event EventHandler<GameLaunchedEventArgs> GameLaunched;

        public void RaiseGameLaunched()
        {
            GameLaunched?.Invoke(this, new GameLaunchedEventArgs());
        }

        /// <summary>
        /// Mods load their PNG images this way, as MonoGame textures.
        /// </summary>
        public T Load<T>(string key, ContentSource source)
        {
            return (T)(object)Texture2D.FromFile(Game1.graphics.GraphicsDevice, Path.Combine(DirectoryPath, key));
        }

        /// <summary>
        /// The game loads a mod's file by its full path.
        /// </summary>
        public string GetActualAssetKey(string key)
        {
            return Path.Combine(DirectoryPath, key);
        }

        public void Add(string command, string documentation, Action<string, string[]> callback)
        {
            core.commands[command] = callback;
        }

        /// <summary>
        /// A file that isn't there reads as null.
        /// </summary>
        public T ReadJsonFile<T>(string path) where T : class
        {
            string file = Path.Combine(DirectoryPath, path);
            return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) : null;
        }

        public void WriteJsonFile<T>(string path, T data) where T : class
        {
            File.WriteAllText(Path.Combine(DirectoryPath, path), JsonSerializer.Serialize(data));
        }
    }
}
