using System;
using System.Collections.Generic;
using System.IO;
using DraneVio.SaveSystem;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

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
            Application.persistentDataPath = args[0];
            var initializeData = ScriptableObject.CreateInstance<SaveInitializeData>();
            initializeData.dataContainer = JsonConvert.DeserializeObject<DataContainerGameplay>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SaveInitializeData.json")));
            var scene = Scene.Build(initializeData);
            EngineHost.RunFrame();
            SaveSystemCore.SaveAllowed = true;

            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                var words = line.Split(' ', 3);
                var rows = Rows(scene);
                int.TryParse(words.Length > 1 ? words[1] : "", out int n);
                var entry = n >= 0 && n < rows.Count ? rows[n].GetComponent<DiagnosticsEntry>() : null;
                if (words[0] == "f12")
                {
                    EngineHost.PressKey(KeyCode.LeftShift);
                    EngineHost.PressKey(KeyCode.F12);
                    EngineHost.RunFrame();
                    EngineHost.ReleaseKey(KeyCode.F12);
                    EngineHost.ReleaseKey(KeyCode.LeftShift);
                }
                else if (entry == null)
                {
                    Console.WriteLine("No row " + (words.Length > 1 ? words[1] : "") + " on the panel");
                }
                else if (words[0] == "type" && words.Length == 3)
                {
                    rows[n].transform.GetChild(0).GetComponent<InputField>().text = words[2];
                    entry.Refresh();
                }
                else if (words[0] == "press")
                {
                    entry.PressSnapshot();
                    entry.Unpress();
                }
                else if ((words[0] == "plus" || words[0] == "minus") && words.Length == 3 && int.TryParse(words[2], out int frames))
                {
                    entry.PressSnapshot();
                    if (words[0] == "plus")
                        entry.BUTTON_plus(true);
                    else
                        entry.BUTTON_minus(true);
                    for (int i = 0; i < frames; i++)
                        EngineHost.RunFrame();
                    entry.Unpress();
                }
                else
                {
                    Console.WriteLine("Unknown command: " + line);
                }
                if (words[0] != "f12")
                    EngineHost.RunFrame();
                Print(scene);
            }
            EngineHost.Quit();
        }

        /// <summary>The panel's visible rows, in panel order.</summary>
        private static List<GameObject> Rows(Scene scene)
        {
            var rows = new List<GameObject>();
            var content = scene.contentPanel.transform;
            for (int i = 0; i < content.childCount; i++)
                if (content.GetChild(i).gameObject.activeInHierarchy)
                    rows.Add(content.GetChild(i).gameObject);
            return rows;
        }

        /// <summary>The stand-in draws nothing: while the panel is open, this print is the screen.</summary>
        private static void Print(Scene scene)
        {
            var rows = Rows(scene);
            for (int i = 0; i < rows.Count; i++)
            {
                var row = rows[i].transform;
                string indent = row.GetChild(3).gameObject.activeSelf ? "    " : "";
                Console.WriteLine("[" + i + "] " + indent + row.GetChild(1).GetComponent<Text>().text + " = " + row.GetChild(0).GetComponent<InputField>().text);
            }
        }
    }
}
