// The start: does SMAPI's and the game's part for the mod, with the stand-ins in stubs/. It opens
// the game's window, loads the mod folder given as its argument (src/bin/Debug/net10.0 when none
// is given), and runs the console commands typed on standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Xna.Framework;
using StardewModdingAPI.Framework;
using StardewValley;

namespace Start
{
    /// <summary>
    /// The game with SMAPI on it: the mod is loaded once the window is up, and the commands run on
    /// the game's thread between frames.
    /// </summary>
    class Program : Game1
    {
        private readonly SCore core = new SCore(Console.Out);
        private readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        private readonly string modFolder;

        private Program(string modFolder)
        {
            this.modFolder = modFolder;
        }

        static void Main(string[] args)
        {
            using (Program program = new Program(args.Length > 0 ? args[0] : "src/bin/Debug/net10.0"))
                program.Run();
        }

        protected override void Initialize()
        {
            base.Initialize();
            core.LoadMod(modFolder);
            // Standard input is read on a thread of its own, so that the window goes on while it
            // waits for a line.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    commands.Enqueue(line);
            }) { IsBackground = true }.Start();
        }

        protected override void Update(GameTime gameTime)
        {
            while (commands.TryDequeue(out string line))
                core.RunCommand(line);
            base.Update(gameTime);
        }
    }
}
