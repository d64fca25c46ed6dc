/*
 * Runs a debug panel, toggled with Shift+F12, that lists persisted values as editable rows. Owners
 * hand it the value list through PassPers. The first toggle builds one DiagnosticsEntry per value
 * under contentPanel, plus one indented row per element of each list value, and later toggles only
 * show or hide the canvas. The screen also keeps one press timer shared by every row. Rows advance
 * it while a button is held and map it through buttonPressCurve to the step they add to their
 * snapshot.
 */
using DraneVio.Utils;
using Medicine;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

namespace DraneVio.SaveSystem
{
    /// <summary>
    /// Execution order -1 makes Unity run this component's callbacks before scripts at the default
    /// order 0; OnEnable and OnDisable add and remove it from RuntimeHelpers.Singleton.
    /// </summary>
    [Register.Single]
    [DefaultExecutionOrder(-1)]
    public class DiagnosticsScreen : MonoBehaviour
    {
        [SerializeField]
        private GameObject canvas = default;
        [SerializeField]
        private GameObject? entryPrefab = default;
        [SerializeField]
        private GameObject? entryPrefabNumber = default;
        [SerializeField]
        private GameObject? entryPrefabLabel = default;
        [SerializeField]
        private GameObject? HeaderPrefab = default;

        [SerializeField]
        private List<bool> expanded = new List<bool>();

        [SerializeField]
        private List<Pers>? capturedSaveEntries = default;

        [SerializeField]
        private GameObject? contentPanel = default;
        /// <summary>
        /// Set on the first toggle, and nothing in this class resets it. PassPers must therefore be
        /// called before the first Shift+F12, and the rows are built only once.
        /// </summary>
        [SerializeField]
        private bool populated = default;

        /// <summary>
        /// Filled by PassPers; PopulateEntries iterates it, so a null list when the panel first
        /// opens throws.
        /// </summary>
        [SerializeField]
        private List<Pers>? allPers;

        [SerializeField]
        private AnimationCurve? buttonPressCurve = default;

        /// <summary>
        /// Seconds the current button has been held, summed from Time.deltaTime and zeroed by
        /// Released.
        /// </summary>
        [SerializeField]
        private float pressCounter = default;

        private int currentSlot;

        /// <summary>
        /// Hides the canvas so the panel starts closed. Hides the row templates so their clones
        /// start inactive until they are set up.
        /// </summary>
        void Start()
        {
            canvas.gameObject.SetActive(false);

            entryPrefab.SetActive(false);
            entryPrefabNumber.SetActive(false);
            entryPrefabLabel.SetActive(false);

            HeaderPrefab.SetActive(false);

        }

        public void PassPers(List<Pers> allPers) => this.allPers = allPers;

        private void OnEnable() => RuntimeHelpers.Singleton<DiagnosticsScreen>.RegisterInstance(this);

        private void OnDisable() => RuntimeHelpers.Singleton<DiagnosticsScreen>.UnregisterInstance(this);

        void Update()
        {
            OpenUponHotkey();
        }
        /// <summary>
        /// Either shift key counts. GetKeyDown fires only on the frame F12 goes down, so holding
        /// F12 toggles once.
        /// </summary>
        public void OpenUponHotkey()
        {
            bool shiftPressed = Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);
            if (shiftPressed)
            {
                if (Input.GetKeyDown(KeyCode.F12))
                {
                    ToggleVisibility();
                }
            }
        }



        /// <summary>
        /// Rebuilds the rows by clearing contentPanel and then picking a template for each Pers by
        /// its type. Ints, bools and unknown types use the number template, with bools losing the
        /// expand button, and strings use the text template. Each list type gets a non-indented
        /// label row followed by one indented number row per element. A PersIntList holding [4, 9,
        /// 7] therefore yields four rows: its header and rows 0, 1 and 2.
        /// </summary>
        public void PopulateEntries(List<Pers> allPers)
        {
            DraneVioUtils.DeleteAllChildren(contentPanel.gameObject);

            // Re-hides the templates so the clones below start inactive.
            entryPrefabNumber.SetActive(false);
            entryPrefab.SetActive(false);
            entryPrefabLabel.SetActive(false);

            // Counts top-level values only; list elements use their own subindex.
            int index = 0;

            foreach (var p in allPers)
            {
                GameObject entry = default;

                switch (p)
                {
                    case PersInt pInt:
                        entry = Instantiate(entryPrefabNumber, contentPanel.transform);
                        entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                        break;
                    case PersString pString:
                        entry = Instantiate(entryPrefab, contentPanel.transform);
                        entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                        break;
                    case PersBool pBool:
                        entry = Instantiate(entryPrefabNumber, contentPanel.transform);
                        entry.GetComponent<DiagnosticsEntry>().HideExpandButton();
                        entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                        break;
                    case PersIntList pIList:
                        {
                            entry = Instantiate(entryPrefabLabel, contentPanel.transform);
                            entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                            int subindex = 0;
                            // Element rows are fully set up here, bound to their index and given
                            // this screen, because the code after the switch handles only the
                            // header entry.
                            foreach (var item in pIList.value)
                            {
                                var go = Instantiate(entryPrefabNumber, contentPanel.transform);
                                go.GetComponent<DiagnosticsEntry>().SetIndentation(true);
                                go.name = ("sub " + entryPrefab.name + " " + subindex);
                                go.GetComponent<DiagnosticsEntry>().name = subindex.ToString();
                                go.SetActive(true);
                                go.GetComponent<RectTransform>().position = Vector3.zero;
                                go.GetComponent<DiagnosticsEntry>().RefreshAndSetInheritanceIndex(p, subindex);
                                go.GetComponent<DiagnosticsEntry>().diagScreen = this;
                                subindex++;

                            }
                            break;
                        }


                    case PersBoolList pBList:
                        {
                            entry = Instantiate(entryPrefabLabel, contentPanel.transform);

                            entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                            int subindex = 0;
                            foreach (var item in pBList.value)
                            {
                                var go = Instantiate(entryPrefabNumber, contentPanel.transform);
                                go.GetComponent<DiagnosticsEntry>().HideExpandButton();
                                go.GetComponent<DiagnosticsEntry>().SetIndentation(true);
                                go.name = ("sub " + entryPrefab.name + " " + subindex);
                                go.GetComponent<DiagnosticsEntry>().name = subindex.ToString();
                                go.SetActive(true);
                                go.GetComponent<RectTransform>().position = Vector3.zero;
                                go.GetComponent<DiagnosticsEntry>().RefreshAndSetInheritanceIndex(p, subindex);
                                go.GetComponent<DiagnosticsEntry>().diagScreen = this;
                                subindex++;

                            }
                            break;
                        }
                    case PersStringList pSList:
                        {
                            entry = Instantiate(entryPrefabLabel, contentPanel.transform);
                            entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                            int subindex = 0;
                            foreach (var item in pSList.value)
                            {
                                var go = Instantiate(entryPrefabNumber, contentPanel.transform);
                                go.GetComponent<DiagnosticsEntry>().SetIndentation(true);
                                go.name = ("sub " + entryPrefab.name + " " + subindex);
                                go.GetComponent<DiagnosticsEntry>().name = subindex.ToString();
                                go.SetActive(true);
                                go.GetComponent<RectTransform>().position = Vector3.zero;
                                go.GetComponent<DiagnosticsEntry>().RefreshAndSetInheritanceIndex(p, subindex);
                                go.GetComponent<DiagnosticsEntry>().diagScreen = this;
                                subindex++;

                            }
                            break;
                        }
                    case PersIntStringList pSIList:
                        {
                            entry = Instantiate(entryPrefabLabel, contentPanel.transform);
                            entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                            int subindex = 0;
                            foreach (var item in pSIList.value)
                            {
                                var go = Instantiate(entryPrefabNumber, contentPanel.transform);
                                go.GetComponent<DiagnosticsEntry>().SetIndentation(true);
                                go.name = ("sub " + entryPrefab.name + " " + subindex);
                                go.GetComponent<DiagnosticsEntry>().name = subindex.ToString();
                                go.SetActive(true);
                                go.GetComponent<RectTransform>().position = Vector3.zero;
                                go.GetComponent<DiagnosticsEntry>().RefreshAndSetInheritanceIndex(p, subindex);
                                go.GetComponent<DiagnosticsEntry>().diagScreen = this;
                                subindex++;

                            }
                            break;
                        }
                    case PersIntFloatList pIFList:
                        {
                            entry = Instantiate(entryPrefabLabel, contentPanel.transform);
                            entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                            int subindex = 0;
                            foreach (var item in pIFList.value)
                            {
                                var go = Instantiate(entryPrefabNumber, contentPanel.transform);
                                go.GetComponent<DiagnosticsEntry>().SetIndentation(true);
                                go.name = ("sub " + entryPrefab.name + " " + subindex);
                                go.GetComponent<DiagnosticsEntry>().name = subindex.ToString();
                                go.SetActive(true);
                                go.GetComponent<RectTransform>().position = Vector3.zero;
                                go.GetComponent<DiagnosticsEntry>().RefreshAndSetInheritanceIndex(p, subindex);
                                go.GetComponent<DiagnosticsEntry>().diagScreen = this;
                                subindex++;
                            }
                            break;
                        }
                    default:
                        entry = Instantiate(entryPrefabNumber, contentPanel.transform);
                        entry.GetComponent<DiagnosticsEntry>().SetIndentation(false);
                        break;

                }

                // Shared setup for the top-level row, list headers included.
                entry.GetComponent<RectTransform>().position = Vector3.zero;

                // Row names use the running index, such as the template name followed by 3, not
                // the Pers key.
                entry.name = (entryPrefab.name + " " + index);

                entry.SetActive(true);

                index++;

                var dData = entry.GetComponent<DiagnosticsEntry>();



                // Refresh(p) labels the row with the Pers key. For list headers it also disables
                // the input, since list types fall to Refresh's default branch.
                if (dData)
                {
                    dData.Refresh(p);
                    dData.diagScreen = this;
                }
            }
        }
        /// <summary>
        /// Builds the rows on first use only, then flips the canvas's own active state.
        /// </summary>
        public void ToggleVisibility()
        {
            if (!populated)
            {
                populated = true;
                PopulateEntries(allPers);
            }

            canvas.SetActive(!canvas.activeSelf);
        }
        public void ClearAchievements()
        {
        }

        public void GiveAllItems()
        {
        }



        /// <summary>
        /// Called every frame a row's plus, minus or expand button is held.
        /// </summary>
        public void Pressing()
        {
            pressCounter += Time.deltaTime;
        }

        public void Released()
        {
            pressCounter = 0;
        }

        /// <summary>
        /// Maps hold time through buttonPressCurve, so the curve's shape sets how fast plus and
        /// minus accelerate. A curve reaching 10 at two seconds gives an int row +10 after a
        /// two-second hold.
        /// </summary>
        public float GetPressedMultiplier()
        {
            return buttonPressCurve.Evaluate(pressCounter);
        }
    }
}
