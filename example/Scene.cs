/*
 * Builds the diagnostics screen, an extension object and the save core, each inactive while it is
 * wired, then activates them so Awake sees its fields set. Row templates hang under the canvas,
 * outside the content panel that Rows reads, so they are never listed.
 */
using System.Collections.Generic;
using System.Reflection;
using DraneVio.SaveSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DraneVio.Example
{
    /// <summary>
    /// Builds in code what a scene file would hold, setting private [SerializeField] fields by reflection as Unity's
    /// loader does, then activates the objects so that Awake runs as in Unity.
    /// </summary>
    public class Scene
    {
        public GameObject canvas;
        public GameObject contentPanel;
        public DiagnosticsScreen screen;
        public SaveSystemCore core;

        public static Scene Build(SaveInitializeData initializeData)
        {
            var scene = new Scene();
            var screenObject = new GameObject("DiagnosticsScreen");
            // Inactive first: AddComponent runs activation at once, and an inactive object gets no
            // Awake until the fields below are set.
            screenObject.SetActive(false);
            scene.screen = screenObject.AddComponent<DiagnosticsScreen>();
            scene.canvas = Child("Canvas", screenObject);
            scene.contentPanel = Child("Content", scene.canvas);
            Set(scene.screen, "canvas", scene.canvas);
            Set(scene.screen, "contentPanel", scene.contentPanel);
            foreach (var template in new[] { "entryPrefab", "entryPrefabNumber", "entryPrefabLabel", "HeaderPrefab" })
                Set(scene.screen, template, Row(template, scene.canvas));
            Set(scene.screen, "buttonPressCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 10)));

            var extension = new GameObject("PersistenceInitializationExtension");
            extension.SetActive(false);
            extension.AddComponent<PersistenceInitializationExtension>();

            var coreObject = new GameObject("SaveSystemCore");
            coreObject.SetActive(false);
            scene.core = coreObject.AddComponent<SaveSystemCore>();
            scene.core.initializeData = initializeData;
            scene.core.diagnosticsScreen = scene.screen;
            scene.core.performAfterSlotLoad = new UnityEvent();

            // Each SetActive runs Awake and OnEnable at once, so the screen wakes first, then the
            // extension, then the core.
            screenObject.SetActive(true);
            extension.SetActive(true);
            coreObject.SetActive(true);
            return scene;
        }

        /// <summary>Shift+F12 held for one frame, which opens or closes the panel.</summary>
        public static void ShiftF12(KeyCode shift = KeyCode.LeftShift)
        {
            // PressKey marks a key as down only if it wasn't already held, and RunFrame clears the
            // down set, so both keys count as just pressed for this one frame only.
            EngineHost.PressKey(shift);
            EngineHost.PressKey(KeyCode.F12);
            EngineHost.RunFrame();
            EngineHost.ReleaseKey(KeyCode.F12);
            EngineHost.ReleaseKey(shift);
        }

        /// <summary>The panel's visible rows, in panel order.</summary>
        public List<DiagnosticsEntry> Rows()
        {
            var rows = new List<DiagnosticsEntry>();
            // Index i here is the row number the console commands use, so hiding a row renumbers
            // those after it.
            for (int i = 0; i < contentPanel.transform.childCount; i++)
                if (contentPanel.transform.GetChild(i).gameObject.activeInHierarchy)
                    rows.Add(contentPanel.transform.GetChild(i).GetComponent<DiagnosticsEntry>());
            return rows;
        }

        /// <summary>
        /// Children 0, 1 and 3 are the input field, label and indentation, in the order Row adds
        /// them.
        /// </summary>
        public static InputField Field(DiagnosticsEntry row) => row.transform.GetChild(0).GetComponent<InputField>();

        public static Text Label(DiagnosticsEntry row) => row.transform.GetChild(1).GetComponent<Text>();

        /// <summary>
        /// activeSelf, not activeInHierarchy: this reads the indentation's own flag, even while the
        /// row is hidden.
        /// </summary>
        public static bool Indented(DiagnosticsEntry row) => row.transform.GetChild(3).gameObject.activeSelf;

        /// <summary>A row template: a DiagnosticsEntry whose field, label, expand button and indentation are its own children.</summary>
        private static GameObject Row(string name, GameObject parent)
        {
            var row = Child(name, parent);
            var entry = row.AddComponent<DiagnosticsEntry>();
            Set(entry, "inputField", Child("InputField", row).AddComponent<InputField>());
            Set(entry, "text", Child("Text", row).AddComponent<Text>());
            Set(entry, "expandadButton", Child("ExpandButton", row));
            Set(entry, "indentation", Child("Indentation", row));
            return row;
        }

        private static GameObject Child(string name, GameObject parent)
        {
            var child = new GameObject(name);
            child.AddComponent<RectTransform>();
            child.transform.parent = parent.transform;
            return child;
        }

        /// <summary>
        /// GetField without DeclaredOnly still finds a private field only when the target's own
        /// type declares it; an unknown name makes GetField return null and SetValue throw.
        /// </summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
