// The start: does the Unity player's part. Loads the game's assets, registers the two scenes, loads scene 0,
// then reads commands from standard input in place of taps (see Commands.Help) and runs frames at a fixed step.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>Loads the assets, registers the scenes and opens the main menu (run through its first frame).</summary>
        public static void Start()
        {
            GameAssets.Load();
            Scenes.Register();
            EngineHost.LoadScene(0);
            EngineHost.Step(Commands.Step);   // the scene loads at the end of this frame
            EngineHost.Step(Commands.Step);   // and starts in this one
        }

        public static void Main()
        {
            Console.WriteLine("data folder: " + StandIns.Settings.DataFolder);
            Console.WriteLine(Commands.Help);
            Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (!Commands.Execute(line, Console.Out)) break;
            }
        }
    }
}
