using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Starts the game: builds the scene and runs it, taking typed commands from standard input or
    /// from the command file named as the argument. Engine log lines go to standard output; the save
    /// folder comes from GAME_SAVE_DIR (else ./save).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            GameHost.Start();
            string line;
            while (!Engine.HasQuit && (line = input.ReadLine()) != null)
            {
                GameHost.Run(line, Console.Out);
            }
            GameHost.Quit();
            return 0;
        }
    }
}
