/*
 * Drives one row of the in-game diagnostics panel, showing and editing one persisted value or one
 * element of a persisted list. Each frame Update reads the linked value into the input field, and
 * Refresh() with no arguments writes the field's text back. PressSnapshot records a base value,
 * and the held plus or minus buttons offset that base by the screen's press-time multiplier until
 * Unpress. inheritFromIndex picks the scalar path (-1) or the list-element path, and the
 * DiagnosticsScreen that builds the row must set diagScreen before any button is pressed.
 */
using Medicine;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DraneVio.SaveSystem
{
    public class DiagnosticsEntry : MonoBehaviour
    {
        [SerializeField]
        private InputField? inputField = default;
        [SerializeField]
        private Text? text = default;
        [SerializeField]
        private Pers? persLink = default;

        [SerializeField]
        private GameObject? expandadButton = default;

        [SerializeField]
        private GameObject? indentation = default;

        public DiagnosticsScreen? diagScreen = default;
        /// <summary>
        /// -1 means the row shows a whole Pers; any other value is the element index into the
        /// linked list, set by RefreshAndSetInheritanceIndex.
        /// </summary>
        public int inheritFromIndex = -1;
        /// <summary>
        /// Base captured by PressSnapshot for int, float and list rows; plus and minus add the
        /// multiplier to this rather than to the live value, so holding does not compound.
        /// </summary>
        public float snapshotValue = default;
        // Long rows keep their snapshot as a long, since a float rounds large values.
        public long longSnapshotValue = default;

        /// <summary>
        /// Set by the button event hooks and polled in Update; both flags stay true until Unpress.
        /// </summary>
        public bool plusPressed = default;

        public bool minusPressed = default;

        public void BUTTON_plus(bool active) => plusPressed = active;

        public void BUTTON_minus(bool active) => minusPressed = active;

        private void Start()
        {
        }
        public void HideExpandButton()
        {
            expandadButton.SetActive(false);
        }

        public void SetIndentation(bool active)
        {
            indentation.SetActive(active);

        }

        /// <summary>
        /// Runs every frame, so the input field keeps mirroring the stored value; inheritFromIndex
        /// decides whether the row is re-bound as a scalar or as a list element.
        /// </summary>
        private void Update()
        {
            if (persLink != null)
            {
                if (inheritFromIndex == -1)
                {
                   
                    Refresh(persLink);
                }
                else
                {
                    
                    RefreshAndSetInheritanceIndex(persLink, inheritFromIndex);
                }
            }

            // Held buttons are applied after the refresh, so the changed value shows in the field
            // on the next frame.
            if (plusPressed)
                PressingPlus();

            if (minusPressed)
                PressingMinus();
        }
        /// <summary>
        /// Binds the row to a scalar Pers, labels it with the Pers key and picks an input content
        /// type that matches the value's type.
        /// </summary>
        public void Refresh(Pers pers)
        {
            inheritFromIndex = -1;
            persLink = pers;

            if (text)
                text.text = pers.key;

            switch (pers)
            {
                case PersInt ivalue:
                    inputField.contentType = InputField.ContentType.IntegerNumber;
                    inputField.text = ivalue.value.ToString();
                    break;
                case PersBool bvalue:
                    inputField.contentType = InputField.ContentType.Standard;
                    inputField.text = bvalue.value.ToString();

                    break;
                case PersFloat fvalue:
                    inputField.contentType = InputField.ContentType.DecimalNumber;
                    inputField.text = fvalue.value.ToString();
                    break;
                case PersLong lvalue:
                    inputField.contentType = InputField.ContentType.IntegerNumber;
                    inputField.text = lvalue.value.ToString();
                    break;
                case PersString strValue:
                    inputField.contentType = InputField.ContentType.Standard;
                    inputField.text = strValue.value.ToString();
                    break;
                // List headers built by PopulateEntries land here, which leaves them as read-only
                // labels.
                default:
                    if (inputField)
                        inputField.interactable = false;
                    break;
            }
        }
        /// <summary>
        /// Binds the row to one element of a list Pers and labels it with the index. For example,
        /// index 2 of a PersIntList holding [4, 9, 7] shows "2" and "7". An index outside the list
        /// throws from the indexer.
        /// </summary>
        public void RefreshAndSetInheritanceIndex(Pers pers, int index)
        {
            inheritFromIndex = index;
            persLink = pers;
            if (text)
                text.text = index.ToString();


            switch (pers)
            {
                case PersIntList ivalue:
                    inputField.contentType = InputField.ContentType.IntegerNumber;
                    inputField.text = ivalue.value[index].ToString();
                    break;
                case PersBoolList bvalue:
                    inputField.contentType = InputField.ContentType.Standard;
                    inputField.text = bvalue.value[index].ToString();
                    break;
                case PersStringList sValue:
                    inputField.contentType = InputField.ContentType.Standard;
                    inputField.text = sValue.value[index].ToString();
                    break;
                case PersIntStringList siValue:
                    inputField.contentType = InputField.ContentType.Standard;
                    inputField.text = siValue.value[index].ToString();
                    break;
                case PersIntFloatList ifValue:
                    inputField.contentType = InputField.ContentType.Standard;
                    inputField.text = ifValue.value[index].ToString();
                    break;
                default:
                    break;
            }
        }
       
        /// <summary>
        /// Reverse of the binding methods: parses the input text and stores it into the linked
        /// scalar, or into the element at inheritFromIndex.
        /// </summary>
        public void Refresh()
        {

            switch (persLink)
            {
                case PersInt ivalue:

                    // TryParse writes its out argument even when it fails, so text such as "abc"
                    // sets the value to 0, or to false for bools.
                    int.TryParse(inputField.text, out ivalue.value);
                    break;
                case PersBool bvalue:
                    bool.TryParse(inputField.text, out bvalue.value);
                    break;
                case PersFloat fvalue:
                    float.TryParse(inputField.text, out fvalue.value);
                    break;
                case PersLong lvalue:
                    long.TryParse(inputField.text, out lvalue.value);
                    break;
                case PersString strValue:
                    strValue.value = inputField.text;
                    break;
                case PersIntList ilvalue:
                    {
                        {
                            int iTarget = ilvalue.value[inheritFromIndex];
                             // Unlike the scalar rows above, text that does not parse keeps the
                             // element's value.
                             if (int.TryParse(inputField.text, out int parsed)) iTarget = parsed;
                            ilvalue.value[inheritFromIndex] = iTarget;
                        }
                    }

                    break;
                case PersBoolList blvalue:
                    {
                        bool bTarget = blvalue.value[inheritFromIndex];
                        if (bool.TryParse(inputField.text, out bool parsed)) bTarget = parsed;
                        blvalue.value[inheritFromIndex] = bTarget;
                    }
                    break;
                case PersStringList stvalue:
                    {
                        string sTarget = stvalue.value[inheritFromIndex];
                        sTarget = inputField.text;
                        stvalue.value[inheritFromIndex] = sTarget;
                    }

                    break;

                // Only the element's int part is parsed here, and only the float part for
                // PersIntFloatList below.
                case PersIntStringList sivalue:
                    {
                        var siTarget = sivalue.value[inheritFromIndex];
                        int.TryParse(inputField.text, out siTarget.value);
                    }
                    break;
                case PersIntFloatList ifvalue:
                    {
                        var ifTarget = ifvalue.value[inheritFromIndex];
                        float.TryParse(inputField.text, out ifTarget.f);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called when a row's value is grabbed. Numeric rows remember their current value as the
        /// base for plus and minus, while bool rows and bool list elements are toggled instead.
        /// String rows are left unchanged.
        /// </summary>
        public void PressSnapshot()
        {
            switch (persLink)
            {
                case PersInt ivalue:

                    snapshotValue = ivalue.value;
                    break;
                case PersBool bvalue:
                    bvalue.value = !bvalue.value;
                    break;
                case PersBoolList blvalue:
                    {
                        blvalue.value[inheritFromIndex] = !blvalue.value[inheritFromIndex];

                        break;
                    }
                case PersFloat fvalue:
                    snapshotValue = fvalue.value;
                    break;
                case PersLong lvalue:
                    longSnapshotValue = lvalue.value;
                    break;
                case PersIntList ilvalue:
                    snapshotValue = ilvalue.value[inheritFromIndex];
                    break;
                case PersIntStringList sivalue:
                    snapshotValue = sivalue.value[inheritFromIndex].value;
                    break;
                case PersIntFloatList ifvalue:
                    snapshotValue = ifvalue.value[inheritFromIndex].f;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Advances the shared press timer, then sets the value to the snapshot plus the current
        /// multiplier. With snapshot 5 and multiplier 2.7, an int row becomes 2 + 5 = 7 because the
        /// multiplier is truncated. A float row becomes 0.27 + 5 = 5.27, and a PersIntFloatList
        /// element becomes 7.7. The result follows hold time along the curve instead of adding once
        /// per frame.
        /// </summary>
        public void PressingPlus()
        {
            diagScreen.Pressing();

            switch (persLink)
            {
                case PersInt ivalue:
                    ivalue.value = (int)diagScreen.GetPressedMultiplier() + (int)snapshotValue;
                    break;
                case PersFloat fvalue:
                    // Float rows step ten times finer than int rows.
                    fvalue.value = diagScreen.GetPressedMultiplier() / 10 + snapshotValue;
                    break;
                case PersLong lvalue:
                    lvalue.value = (int)diagScreen.GetPressedMultiplier() + longSnapshotValue;
                    break;
                case PersIntList ilvalue:
                    ilvalue.value[inheritFromIndex] = (int)diagScreen.GetPressedMultiplier() + (int)snapshotValue;
                    break;
                case PersIntStringList sivalue:
                    sivalue.value[inheritFromIndex].value = (int)diagScreen.GetPressedMultiplier() + (int)snapshotValue;
                    break;
                case PersIntFloatList ifvalue:
                    ifvalue.value[inheritFromIndex].f = diagScreen.GetPressedMultiplier() + snapshotValue;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Mirror of PressingPlus with the multiplier negated; with snapshot 5 and multiplier 2.7,
        /// an int row becomes -2 + 5 = 3.
        /// </summary>
        public void PressingMinus()
        {
            diagScreen.Pressing();

            switch (persLink)
            {
                case PersInt ivalue:
                    ivalue.value = (-(int)diagScreen.GetPressedMultiplier()) + (int)snapshotValue;
                    break;
                case PersFloat fvalue:
                    fvalue.value = (-(diagScreen.GetPressedMultiplier() / 10)) + snapshotValue;
                    break;
                case PersLong lvalue:
                    lvalue.value = -(int)diagScreen.GetPressedMultiplier() + longSnapshotValue;
                    break;
                case PersIntList ilvalue:
                    ilvalue.value[inheritFromIndex] = -(int)diagScreen.GetPressedMultiplier() + (int)snapshotValue;
                    break;
                case PersIntStringList sivalue:
                    sivalue.value[inheritFromIndex].value = -(int)diagScreen.GetPressedMultiplier() + (int)snapshotValue;
                    break;
                case PersIntFloatList ifvalue:
                    ifvalue.value[inheritFromIndex].f = -diagScreen.GetPressedMultiplier() + snapshotValue;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only advances the shared press timer; no value changes here.
        /// </summary>
        public void PressExpand()
        {
            diagScreen.Pressing();
        }
        /// <summary>
        /// The press timer lives on the screen and is shared by all rows, so releasing any row
        /// restarts the curve for the next press.
        /// </summary>
        public void Unpress()
        {
            diagScreen.Released();
            plusPressed = false;
            minusPressed = false;
        }
    }
}
