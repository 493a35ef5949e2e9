// Stand-in for SMAPI's mod API (the mod loader, not served anywhere): the types a mod derives
// from, implements and is handed. SCore.cs does SMAPI's part behind them.
using System;
using StardewModdingAPI.Events;
using xTile;

namespace StardewModdingAPI
{
    /// <summary>A loaded mod.</summary>
    public interface IMod
    {
        IModHelper Helper { get; }
    }

    /// <summary>
    /// The base of a mod's entry class; SMAPI fills in its helper, monitor and manifest, then
    /// calls Entry.
    /// </summary>
    public abstract class Mod : IMod
    {
        public IModHelper Helper { get; internal set; }
        public IMonitor Monitor { get; internal set; }
        public IManifest ModManifest { get; internal set; }

        public abstract void Entry(IModHelper helper);
    }

    /// <summary>What SMAPI hands a mod.</summary>
    public interface IModHelper
    {
        string DirectoryPath { get; }
        IContentHelper Content { get; }
        ICommandHelper ConsoleCommands { get; }
        IModEvents Events { get; }
        IDataHelper Data { get; }
    }

    public enum ContentSource
    {
        ModFolder
    }

    /// <summary>Loads a mod's own files.</summary>
    public interface IContentHelper
    {
        T Load<T>(string key, ContentSource source);
        string GetActualAssetKey(string key);
    }

    /// <summary>Registers console commands.</summary>
    public interface ICommandHelper
    {
        void Add(string command, string documentation, Action<string, string[]> callback);
    }

    /// <summary>Reads and writes JSON files in the mod's folder.</summary>
    public interface IDataHelper
    {
        T ReadJsonFile<T>(string path) where T : class;
        void WriteJsonFile<T>(string path, T data) where T : class;
    }

    public enum LogLevel
    {
        Info,
        Error
    }

    /// <summary>Writes a mod's lines to the console.</summary>
    public interface IMonitor
    {
        void Log(string message, LogLevel level);
    }

    /// <summary>A mod's manifest.json.</summary>
    public interface IManifest
    {
        string Name { get; }
        string UniqueID { get; }
        string EntryDll { get; }
    }

    /// <summary>A mod that edits game assets as the game loads them.</summary>
    public interface IAssetEditor
    {
        bool CanEdit<T>(IAssetInfo asset);
        void Edit<T>(IAssetData asset);
    }

    /// <summary>The asset being loaded.</summary>
    public interface IAssetInfo
    {
        bool AssetNameEquals(string path);
    }

    /// <summary>The asset being loaded, with its data to edit.</summary>
    public interface IAssetData : IAssetInfo
    {
        IAssetDataForMap AsMap();
    }

    /// <summary>A map being loaded.</summary>
    public interface IAssetDataForMap
    {
        Map Data { get; }
    }
}

namespace StardewModdingAPI.Events
{
    /// <summary>The events a mod can handle.</summary>
    public interface IModEvents
    {
        IGameLoopEvents GameLoop { get; }
    }

    /// <summary>The game loop's events.</summary>
    public interface IGameLoopEvents
    {
        event EventHandler<GameLaunchedEventArgs> GameLaunched;
    }

    /// <summary>Raised once, after the mods are loaded.</summary>
    public class GameLaunchedEventArgs : EventArgs
    {
    }
}
