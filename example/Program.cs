/*
 * Reads the starting data from SaveInitializeData.json beside the program, builds the scene, runs
 * one frame and only then sets SaveAllowed. Each line then runs one command against a row, picked
 * by its index among the visible rows, runs a frame and prints the panel. End of input or "quit"
 * leads to EngineHost.Quit.
 */
using System;
using System.IO;
using DraneVio.SaveSystem;
using Newtonsoft.Json;
using UnityEngine;

namespace DraneVio.Example
{
    /// <summary>
    /// Starts the save system as a game would, with the folder given as its argument as Application.persistentDataPath,
    /// then takes one command a line from standard input, each followed by a frame; see the README.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- DATA_FOLDER");
                return;
            }
            // Set before Scene.Build, because Build activates the components and runs their Awake
            // at once.
            Application.persistentDataPath = args[0];
            var initializeData = ScriptableObject.CreateInstance<SaveInitializeData>();
            initializeData.dataContainer = JsonConvert.DeserializeObject<DataContainerGameplay>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SaveInitializeData.json")));
            var scene = Scene.Build(initializeData);
            // Start runs for the new components in this first frame, before saving is switched on.
            EngineHost.RunFrame();
            SaveSystemCore.SaveAllowed = true;

            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                // At most three parts, so the text keeps its spaces: "type 2 a b" gives type, 2
                // and "a b".
                var words = line.Split(' ', 3);
                var rows = scene.Rows();
                // Null for a missing, non-numeric or out-of-range row; with three rows, "press 3"
                // gets null.
                var entry = words.Length > 1 && int.TryParse(words[1], out int n) && n >= 0 && n < rows.Count ? rows[n] : null;
                // frames is 0 when the third word is missing or not an int; for type it is parsed
                // but not used.
                int.TryParse(words.Length == 3 ? words[2] : "", out int frames);
                if (words[0] == "f12")
                {
                    Scene.ShiftF12();
                }
                else if (words[0] != "type" && words[0] != "press" && words[0] != "plus" && words[0] != "minus")
                {
                    Console.WriteLine("Unknown command: " + line);
                }
                else if (entry == null)
                {
                    Console.WriteLine("No row " + (words.Length > 1 ? words[1] : "") + " on the panel");
                }
                else if (words[0] == "type")
                {
                    Scene.Field(entry).text = words.Length == 3 ? words[2] : "";
                    entry.Refresh();
                }
                else
                {
                    // press releases at once; plus and minus hold for the given number of frames.
                    entry.PressSnapshot();
                    if (words[0] == "plus")
                        entry.BUTTON_plus(true);
                    if (words[0] == "minus")
                        entry.BUTTON_minus(true);
                    // press runs no frames here; "plus 0 5" holds for five frames.
                    for (int i = 0; i < frames && words[0] != "press"; i++)
                        EngineHost.RunFrame();
                    entry.Unpress();
                }
                // f12 already ran its frame inside ShiftF12.
                if (words[0] != "f12")
                    EngineHost.RunFrame();
                var shown = scene.Rows();
                for (int i = 0; i < shown.Count; i++)
                    Console.WriteLine("[" + i + "] " + (Scene.Indented(shown[i]) ? "    " : "") + Scene.Label(shown[i]).text + " = " + Scene.Field(shown[i]).text);
            }
            EngineHost.Quit();
        }
    }
}
