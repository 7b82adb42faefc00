using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace galriTia
{
    /// <summary>
    /// A calculator screen: its fields with the rules between them, the products it offers and
    /// the input string it gives the engine.
    /// </summary>
    public class calsavikSCR_Screen : calsavikSCR_InputFieldCollection
    {
        // Separators of the engineering input string: entries by DELIM_ENTRY, key and value by
        // DELIM_VALUE, as in the engine's saved inputs.
        public const char DELIM_ENTRY = 'þ';
        public const char DELIM_VALUE = 'ü';

        public calsavikSCR_Screen(calsavikEnumCountry country, string screenId, string caption, List<calsavikSCR_InputField> fields,
            string menuCaption, string parentMenu, string defaultActionId, string postCalcActionId, bool enableDeadLoad,
            bool enableLiveload, bool enableMaxSpan, bool enableRigidityRatio, bool enableCapacityRatio, bool enableWind,
            bool enableSnow, bool enableWall, string outputOptions, string memberCode, string links, string topMenu,
            string prodList, string memberSelectedOptions, bool config2, string limitId, string altCalcCaption,
            string phoneCaption, int sequence, string supplierPreference)
            : base(country, screenId, caption, fields, menuCaption, parentMenu, null, defaultActionId)
        {
            PostCalcActionID = postCalcActionId ?? "";
            EnableDeadLoad = enableDeadLoad;
            EnableLiveload = enableLiveload;
            EnableMaxSpan = enableMaxSpan;
            EnableRigidityRatio = enableRigidityRatio;
            EnableCapacityRatio = enableCapacityRatio;
            EnableWindload = enableWind;
            EnableSnowload = enableSnow;
            EnableWall = enableWall;
            OutputOptions = outputOptions ?? "";
            MemberCode = memberCode ?? "";
            Links = links ?? "";
            TopMenu = topMenu ?? "";
            ProdList = prodList ?? "";
            MemberSelectedOptions = memberSelectedOptions ?? "";
            Config2 = config2;
            LimitId = limitId ?? "";
            AltCalcCaption = altCalcCaption ?? "";
            PhoneCaption = phoneCaption ?? "";
            Sequence = sequence;
            SupplierPreference = supplierPreference ?? "";
        }

        public calsavikSCR_Screen(calsavikEnumCountry country, string screenId, string caption, List<calsavikSCR_InputField> fields,
            string defaultActionId)
            : this(country, screenId, caption, fields, "", "", defaultActionId, "", false, false, false, false, false, false, false,
                  false, "", "", "", "", "", "", false, "", "", "", 99, "")
        {
        }

        public string PostCalcActionID { get; private set; }
        public bool EnableDeadLoad { get; private set; }
        public bool EnableLiveload { get; private set; }
        public bool EnableMaxSpan { get; private set; }
        public bool EnableRigidityRatio { get; private set; }
        public bool EnableCapacityRatio { get; private set; }
        public bool EnableWindload { get; private set; }
        public bool EnableSnowload { get; private set; }
        public bool EnableWall { get; private set; }
        public string OutputOptions { get; private set; }
        public string MemberCode { get; set; }
        public string Links { get; private set; }
        public string TopMenu { get; private set; }
        /// <summary>
        /// Comma list of product ids or cross-section names the product lists offer; "" for all.
        /// </summary>
        public string ProdList { get; private set; }
        public string MemberSelectedOptions { get; private set; }
        public bool Config2 { get; private set; }
        public string LimitId { get; private set; }
        public string AltCalcCaption { get; private set; }
        public string PhoneCaption { get; private set; }
        public int Sequence { get; private set; }
        public string SupplierPreference { get; private set; }
        public calsavikCS_Analysis Analysis { get; set; }
        public calsavikCS_SnowLoad SnowLoad { get; set; }
        public Dictionary<string, string> AncillaryProducts { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Fills the combos marked LIST=PROD (the screen's products, with "All products" first
        /// when ALL is given), LIST=OUTRIGGER (products used as outriggers) and LIST=PRODSECT
        /// (every section of the screen's products, valued "section|product").
        /// </summary>
        public void ChangeProductCombo()
        {
            if (Analysis == null)
            {
                return;
            }
            List<calsavikCS_Product> products = ScreenProducts();
            foreach (calsavikSCR_InputFieldCombo combo in InputFieldsRecursive.OfType<calsavikSCR_InputFieldCombo>())
            {
                string list = combo.GetOption("LIST");
                if (list == null || list.StartsWith("SECT"))
                {
                    continue;
                }
                string keep = combo.Value;
                combo.ClearOptions();
                if (list == "PROD" && combo.GetOption("ALL") != null)
                {
                    combo.AddCaptionAndValue("All products", "ALL");
                }
                foreach (calsavikCS_Product p in list == "OUTRIGGER" ? Analysis.ProductCollection.Where(p => p.Use_as_Outrigger).ToList() : products)
                {
                    if (list == "PRODSECT")
                    {
                        foreach (calsavikCS_Section s in p.SizeList())
                        {
                            combo.AddCaptionAndValue(p.ProductDescription + " " + s.DisplayName, s.DisplayName + calsavikSCR_General.DELIM_PIPE + p.ProductId);
                        }
                    }
                    else
                    {
                        combo.AddCaptionAndValue(p.ProductDescription, p.ProductId);
                    }
                }
                SelectKept(combo, keep);
            }
            RefreshSections(null, false);
        }

        /// <summary>
        /// Brings the screen to its starting state: section lists, worked-out values and rules.
        /// </summary>
        public void IndividualScreenInitialise()
        {
            RefreshSections(null, false);
            ApplyRules(null);
            CheckHoleSize();
        }

        /// <summary>
        /// Re-evaluates the screen after a field changed (null: nothing in particular). A change in
        /// a field calculator's input sets the value of the field that calculator serves. Every
        /// caller passes false for Initialising, and it changes nothing.
        /// </summary>
        public void ScreenStateChanged(calsavikSCR_InputField changed, bool Initialising)
        {
            try
            {
                if (changed != null)
                {
                    foreach (calsavikSCR_InputField fld in InputFieldsRecursive.Where(f => f.ActionCalculator != null).ToList())
                    {
                        calsavikSCR_InputFieldCollection calc = fld.ActionCalculator;
                        if (calc.InputFieldsRecursive.Contains(changed))
                        {
                            calc.ApplyRules(this);
                            calsavikSCR_InputField result = calc.InputFieldsRecursive.FirstOrDefault(f => f.GetOption("CALC") != null);
                            if (result != null && result.Value != "")
                            {
                                fld.Value = result.Value;
                                fld.RefreshUIValue = true;
                            }
                        }
                    }
                    RefreshSections(changed.ID, true);
                }
                ApplyRules(null);
                CheckHoleSize();
            }
            catch (calsavikSCR_Exception ex)
            {
                throw ex.AddTrace("ScreenStateChanged");
            }
            catch (Exception ex)
            {
                throw new calsavikSCR_Exception(ex, "ScreenStateChanged");
            }
        }

        public calsavikSCR_InputField FindInputFieldByToken(string token)
        {
            return InputFieldsRecursive.Where(f => f.Token == token).OrderBy(f => f.Active ? 0 : 1).FirstOrDefault();
        }

        /// <summary>
        /// The input of the engine's simple design: "SCREENü&lt;id&gt;þMEMBERü&lt;code&gt;" then
        /// "TOKENüvalue" for every active field with a token, joined by 'þ'. Gives "" when a field
        /// that needs a value is empty; its message goes to errors when a list is given.
        /// </summary>
        public string CreateEngineeringInputs(List<string> errors)
        {
            List<string> parts = new List<string> { "SCREEN" + DELIM_VALUE + ID, "MEMBER" + DELIM_VALUE + MemberCode };
            bool missing = false;
            foreach (calsavikSCR_InputField fld in InputFieldsRecursive.Where(f => f.Token != "" && f.Active))
            {
                if (fld.Value == "" && !fld.AllowNull)
                {
                    missing = true;
                    errors?.Add(fld.Caption + " needs a value");
                }
                parts.Add(fld.Token + DELIM_VALUE + fld.Value);
            }
            return missing ? "" : string.Join(DELIM_ENTRY.ToString(), parts);
        }

        /// <summary>
        /// Loads "id|value" entries (a field token in place of the id works too) into the fields;
        /// unknown ids are skipped. Values no longer
        /// offered by a fixed list are left out and reported together afterwards.
        /// </summary>
        public void LoadSavedDesignInputs(List<string> inputs)
        {
            List<string> notOffered = new List<string>();
            foreach (string entry in inputs ?? new List<string>())
            {
                int bar = entry.IndexOf(calsavikSCR_General.DELIM_PIPE);
                calsavikSCR_InputField fld = bar < 0 ? null : FindInputField(entry.Substring(0, bar)) ?? FindInputFieldByToken(entry.Substring(0, bar));
                if (fld == null)
                {
                    continue;
                }
                string val = entry.Substring(bar + 1);
                calsavikSCR_InputFieldMultiOption multi = fld as calsavikSCR_InputFieldMultiOption;
                if (multi != null && val != "" && !(fld is calsavikSCR_InputFieldCombo && ((calsavikSCR_InputFieldCombo)fld).Editable)
                    && !multi.CaptionsAndValues.Any(kv => kv.Key == val || kv.Value == val))
                {
                    notOffered.Add(fld.Caption + " " + val);
                    continue;
                }
                fld.Value = val;
                fld.RefreshUIValue = true;
                RefreshSections(fld.ID, false);
            }
            ApplyRules(null);
            if (notOffered.Count > 0)
            {
                throw new calsavikSCR_Exception("These saved values are no longer offered: " + string.Join(", ", notOffered), "LoadSavedDesignInputs");
            }
        }

        /// <summary>
        /// "id|value" of every active field holding a value, for the screen a link opens.
        /// </summary>
        public List<string> GetLinkDesignInputs()
        {
            return InputFieldsRecursive.Where(f => f.Active && f.Value != "").Select(f => f.ID + calsavikSCR_General.DELIM_PIPE + f.Value).ToList();
        }

        /// <summary>
        /// A field's second focus action is its single-span help and the third its continuous-span
        /// help; without them the usual focus action is used.
        /// </summary>
        public string GetAltFocusAction(calsavikSCR_InputField field, calsavikSpanType spanType)
        {
            if (field == null || field.FocusActionIds == null)
            {
                return null;
            }
            int i = spanType == calsavikSpanType.Single || spanType == calsavikSpanType.SingleSpan ? 1 : 2;
            return field.FocusActionIds.Length > i ? field.FocusActionIds[i] : field.FocusAction;
        }

        private List<calsavikCS_Product> ScreenProducts()
        {
            List<string> wanted = ProdList.Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
            List<calsavikCS_Product> products = Analysis.ProductCollection.Where(p => wanted.Count == 0 || wanted.Any(w =>
                string.Equals(w, p.ProductId, StringComparison.OrdinalIgnoreCase)
                || (Enum.TryParse(w, true, out calsavikEnumCrossSection cs) && p.CrossSection == cs))).ToList();
            foreach (string id in (AncillaryProducts ?? new Dictionary<string, string>()).Keys)
            {
                calsavikCS_Product p = Analysis.ProductCollection.ItemByIDorDescription(id, true, false);
                if (p != null && !products.Contains(p))
                {
                    products.Add(p);
                }
            }
            return products;
        }

        /// <summary>
        /// Refills the LIST=SECT:FIELD combos with the sections of the product chosen in FIELD;
        /// only those that depend on changedId when it is given.
        /// </summary>
        private void RefreshSections(string changedId, bool tellUser)
        {
            if (Analysis == null)
            {
                return;
            }
            foreach (calsavikSCR_InputFieldCombo combo in InputFieldsRecursive.OfType<calsavikSCR_InputFieldCombo>())
            {
                string list = combo.GetOption("LIST");
                if (list == null || !list.StartsWith("SECT:") || (changedId != null && list.Substring(5) != changedId))
                {
                    continue;
                }
                calsavikSCR_InputField productField = FindInputField(list.Substring(5));
                calsavikCS_Product p = productField == null || productField.Value == "" ? null
                    : Analysis.ProductCollection.ItemByIDorDescription(productField.Value, true, false);
                string keep = combo.Value;
                combo.ClearOptions();
                if (p != null)
                {
                    foreach (calsavikCS_Section s in p.SizeList())
                    {
                        combo.AddCaptionAndValue(s.DisplayName, string.IsNullOrEmpty(s.Id) ? s.DisplayName : s.Id);
                    }
                }
                SelectKept(combo, keep);
                if (tellUser && keep != "" && combo.Value == "")
                {
                    combo.FieldMessage = "Section " + keep + " is not made in " + p?.ProductDescription + ": choose another section.";
                }
            }
        }

        private static void SelectKept(calsavikSCR_InputFieldCombo combo, string keep)
        {
            string[] values = combo.GetSelectionValues();
            string def = combo.GetDefaultValue();
            combo.Value = values.Contains(keep) ? keep : "";
            if (combo.Value == "" && def != "")
            {
                combo.Value = def;
                if (!values.Contains(combo.Value))
                {
                    combo.Value = "";
                }
            }
            combo.RefreshUIValue = true;
        }

        /// <summary>
        /// Shows ERRORLABEL when the hole asked for is higher than the chosen I-joist allows.
        /// </summary>
        private void CheckHoleSize()
        {
            calsavikSCR_InputField err = FindInputField("ERRORLABEL");
            calsavikSCR_InputField hole = FindInputField("HOLE_HEIGHT");
            calsavikSCR_InputField sect = FindInputField("SECTION_CMB");
            if (err == null || hole == null || sect == null || Analysis == null)
            {
                return;
            }
            string msg = "";
            string[] parts = sect.Value.Split(calsavikSCR_General.DELIM_PIPE);
            double height;
            if (parts.Length == 2 && double.TryParse(hole.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out height))
            {
                calsavikCS_Product p = Analysis.ProductCollection.ItemByIDorDescription(parts[1], true, false);
                calsavikCS_IbeamSection s = p?.GetSection(parts[0]) as calsavikCS_IbeamSection;
                if (s != null && s.MaximumHoleHeight > 0 && height > (double)s.MaximumHoleHeight)
                {
                    msg = "The largest hole in a " + s.DisplayName + " joist is " + s.MaximumHoleHeight.ToString("0") + " mm high.";
                }
            }
            err.Value = msg;
            err.Visible = msg != "";
            err.RefreshUIValue = true;
        }
    }
}
