/*
 * Creates the controls for numeric, check box, combo and group input fields inside a
 * calsavikFieldLayoutContainer. Each field gets its own layout item in the parent. Each creator
 * first puts in the field's default value unless the current value is kept, then builds the
 * control and hooks its events. It then hands the control to AddInputControl, which ties field,
 * control, caption and error label together and records them in UIItems. Groups instead make a
 * nested container and call CreateScreenInputs on their child fields, so group boxes can nest. A
 * creator that throws reports through Globals.HandleException and returns null.
 */
using designIT7.CustomControls;
using designIT7.Models;
using galriTia;

namespace designIT7.Views
{
    /// <summary>
    /// The controls of the numeric, check box, combo and group fields, built as the other field
    /// kinds are: a row (or group) per field, its control, its caption (a tap shows the field's
    /// help) and its error label.
    /// </summary>
    public partial class DataEntryContentView
    {
        /// <summary>
        /// The default only fills an empty value. With KeepCurrentValue false, a value of "12"
        /// stays "12", while a null or empty value takes GetDefaultValue. With KeepCurrentValue
        /// true nothing changes, even when the value is empty.
        /// </summary>
        private void StartValue(calsavikSCR_InputField inp, bool KeepCurrentValue)
        {
            if (!KeepCurrentValue && string.IsNullOrEmpty(((calsavikSCR_Input)inp).Value))
            {
                ((calsavikSCR_Input)inp).Value = inp.GetDefaultValue();
            }
        }

        /// <summary>
        /// Stores the control on the field's ObjectTag, its name in ControlResourceId and the
        /// layout item's name in ContainerResourceId, so the field can later find its control and
        /// row. The control is given the field's input width plus mPadding.
        /// </summary>
        private void AddInputControl(calsavikSCR_InputField inp, calsavikFieldLayoutItem NewLayout, View control, string name, bool ForCalculator)
        {
            inp.ObjectTag = control;
            inp.ControlResourceId.Add(name);
            inp.ContainerResourceId = NewLayout.Name;
            inp.IsCalculatorInputField = ForCalculator;
            double inpwid = GetInputWidth(inp);
            InpFldXrefItem xref = new InpFldXrefItem(name, NewLayout, control, inp, null);
            NewLayout.AddEntryItem(control, inpwid + mPadding);
            // Combos that are not editable get no error label; every other field kind gets one.
            this.AddLabelToContainer(((calsavikSCR_Input)inp).Caption, inpwid, NewLayout, inp, ref xref, 3, !(inp is calsavikSCR_InputFieldCombo combo) || combo.Editable);
            UIItems.Add(xref);
        }

        private calsavikFieldLayoutItem CreateNumericTextInput(calsavikSCR_InputFieldNumericTextBox inp, calsavikFieldLayoutContainer parentview, int x1pos, int x2pos,
                                                               bool ForCalculator, bool KeepCurrentValue, bool parentHasCaption)
        {
            try
            {
                calsavikFieldLayoutItem NewLayout = AddFieldLayoutItem(parentview, inp);
                StartValue(inp, KeepCurrentValue);
                calsavikEntry txt = new calsavikEntry(inp)
                {
                    Keyboard = Keyboard.Numeric,
                    HeightRequest = mInpHgt,
                    HorizontalTextAlignment = TextAlignment.End,
                    Text = ((calsavikSCR_Input)inp).Value
                };
                // Text, focus and unfocus events go to the shared handlers, which serve every
                // numeric field on the screen.
                txt.TextChanged += Txt_TextChanged;
                txt.Focused += Txt_Focused;
                txt.Unfocused += Txt_Unfocused;
                AddInputControl(inp, NewLayout, txt, txt.Name, ForCalculator);
                return NewLayout;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateNumericTextInput");
                return null;
            }
        }

        private calsavikFieldLayoutItem CreateCheckboxInput(calsavikSCR_InputFieldCheckBox inp, calsavikFieldLayoutContainer parentview, int x1pos, int x2pos,
                                                            bool ForCalculator, bool KeepCurrentValue, bool parentHasCaption)
        {
            try
            {
                calsavikFieldLayoutItem NewLayout = AddFieldLayoutItem(parentview, inp);
                StartValue(inp, KeepCurrentValue);
                // The value counts as checked only when it reads "true" in any letter case. A null
                // value and any other text leave the box unchecked.
                calsavikCheckBox chk = new calsavikCheckBox(inp) { IsChecked = (((calsavikSCR_Input)inp).Value ?? "").ToLower() == "true" };
                chk.CheckedChanged += Chk_Toggled;
                chk.Focused += Chk_Focused;
                chk.Unfocused += Chk_Unfocused;
                AddInputControl(inp, NewLayout, chk, chk.Name, ForCalculator);
                return NewLayout;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateCheckboxInput");
                return null;
            }
        }

        private calsavikFieldLayoutItem CreateComboInput(calsavikSCR_InputFieldCombo inp, calsavikFieldLayoutContainer parentview, int x1pos, int x2pos,
                                                         bool ForCalculator, bool KeepCurrentValue, bool parentHasCaption)
        {
            try
            {
                calsavikFieldLayoutItem NewLayout = AddFieldLayoutItem(parentview, inp);
                StartValue(inp, KeepCurrentValue);
                // Editable false gives a read-only picker.
                calsavikPicker pck = new calsavikPicker(inp) { HeightRequest = mInpHgt, IsReadOnly = !inp.Editable };
                // ObjectTag is set to the picker before AddComboItems runs; AddInputControl sets
                // it again below.
                inp.ObjectTag = pck;
                AddComboItems(inp);
                pck.SelectionChanged += Pck_SelectionChanged;
                pck.Focused += Pckr_Focused;
                pck.Unfocused += Pckr_Unfocused;
                pck.DropDownDisplayed += DropDownDisplayed;
                pck.PickerEntryTapped += Pckr_PickerEntryTapped;
                AddInputControl(inp, NewLayout, pck, pck.Name, ForCalculator);
                return NewLayout;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateComboInput");
                return null;
            }
        }

        /// <summary>
        /// A group box: its fields in a container of their own, under a divider with its caption.
        /// </summary>
        private calsavikFieldLayoutContainer CreateGroupInput(calsavikSCR_InputFieldGroupBox inp, calsavikFieldLayoutContainer parentview, int x1pos, int x2pos,
                                                              bool ForCalculator, bool KeepCurrentValue)
        {
            try
            {
                // A group records its container, not a single control, on ObjectTag and in
                // ContainerResourceId.
                calsavikFieldLayoutContainer container = AddFieldContainerLayout(parentview, inp);
                inp.ObjectTag = container;
                inp.ContainerResourceId = container.Name;
                inp.IsCalculatorInputField = ForCalculator;
                // The cross-reference item of a group holds the container's child layouts in place
                // of one control, and no label is attached to it here.
                UIItems.Add(new InpFldXrefItem(container.Name, container, container.ChildLayouts, inp, null));
                // The group's child fields are built into the new container under the group's
                // caption, with the same positions and flags, so nested groups recurse back
                // through here.
                this.CreateScreenInputs(((calsavikSCR_Input)inp).Caption, true, container, inp.ChildInputFields, x1pos, x2pos, ForCalculator, KeepCurrentValue);
                return container;
            }
            catch (Exception exc)
            {
                Globals.HandleException(exc, "CreateGroupInput");
                return null;
            }
        }

        /// <summary>
        /// Puts the caption before the row's control and, when asked, a hidden error label under
        /// it; both are recorded on the cross-reference item when one is given.
        /// </summary>
        private calsavikLabel AddLabelToContainer(string Caption, double wid, calsavikFieldLayoutItem rl, calsavikSCR_InputField inp,
                                                  ref InpFldXrefItem xref, int LabelLevel = 3, bool AddErrorLabel = true)
        {
            calsavikLabel lbl = new calsavikLabel(inp) { Text = Caption, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.WordWrap };
            // LabelLevel below 3 picks a heading style by its number, so 2 gives "LabelHeading2";
            // 3 and above use the plain "Label" style.
            Globals.SetStyle(lbl, LabelLevel < 3 ? "LabelHeading" + LabelLevel : "Label");
            // Only fields with a FocusAction get a tap handler on their caption; a null inp leaves
            // the caption without one.
            if (!string.IsNullOrEmpty(inp?.FocusAction))
            {
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => this.OnLabelClicked(lbl, new ImageClickedEventArgs(inp, null, Caption));
                lbl.GestureRecognizers.Add(tap);
            }
            rl.AddCaption(lbl);
            if (xref != null)
            {
                xref.FieldLabel = lbl;
            }
            if (AddErrorLabel)
            {
                // The error label starts hidden and takes the row's full width under the control.
                Label err = new Label() { TextColor = Colors.Red, IsVisible = false };
                rl.AddEntryItemFullWidth(err);
                if (xref != null)
                {
                    xref.ErrorLabel = err;
                }
            }
            return lbl;
        }
    }
}
