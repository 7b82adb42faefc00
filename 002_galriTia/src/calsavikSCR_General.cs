using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;

namespace galriTia
{
    /// <summary>
    /// Device the screen data is read for. On a phone, actions with a "_PHONE" variant use it.
    /// </summary>
    public enum eTargetDevice
    {
        desktop,
        tablet,
        phone
    }

    /// <summary>
    /// Systems a screen can belong to (dsScreens ForSystem). ALL keeps every screen. The menu names
    /// used by the app's screen menu are the same systems.
    /// </summary>
    public enum calsavikEnumSystems
    {
        ALL,
        DESIGNIT,
        DESIGNIT_COMMERCIAL,
        designIT7,
        EtherSystemMenu = DESIGNIT_COMMERCIAL,
        PowerPenMenu = designIT7
    }

    /// <summary>
    /// Options that change how the screen data is read; set by the host, null means both off.
    /// </summary>
    public class calsavikSCR_Options
    {
        public bool CALSAVIKOption_RunSpanTables { get; set; }
        public string CALSAVIKOption_CustomUser { get; set; } = "";
    }

    /// <summary>
    /// Screen library error. The trace lists the methods it passed through, innermost first.
    /// </summary>
    public class calsavikSCR_Exception : Exception
    {
        private List<string> mTrace = new List<string>();

        public calsavikSCR_Exception(Exception inner, string method) : base(inner.Message, inner)
        {
            mTrace.Add(method);
        }

        public calsavikSCR_Exception(string message, string method) : base(message)
        {
            mTrace.Add(method);
        }

        public string Trace
        {
            get { return string.Join(" < ", mTrace); }
        }

        public calsavikSCR_Exception AddTrace(string method)
        {
            mTrace.Add(method);
            return this;
        }
    }

    public static class calsavikSCR_General
    {
        public const char DELIM_PIPE = '|';
        /// <summary>
        /// Separates calculator buttons and the items of a field's ControlOptions.
        /// </summary>
        public const char DELIM_OPT = ';';

        public static calsavikSCR_Options CHHOPTIONS { get; set; }

        /// <summary>
        /// Returns the embedded resource of the owner's assembly whose name ends with "." + fileName,
        /// ignoring case.
        /// </summary>
        public static Stream GetResourceStream(object owner, string fileName)
        {
            System.Reflection.Assembly asm = owner == null ? typeof(calsavikSCR_General).Assembly : owner.GetType().Assembly;
            string name = asm.GetManifestResourceNames().FirstOrDefault(
                n => n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                throw new calsavikSCR_Exception("Resource not found: " + fileName, "GetResourceStream");
            }
            return asm.GetManifestResourceStream(name);
        }

        /// <summary>
        /// Returns the text between "@(" and ")@", or "" when the part holds no key.
        /// </summary>
        public static string ExtractStringKey(string part)
        {
            int start = part.IndexOf("@(");
            int end = part.IndexOf(")@", start + 2);
            if (start < 0 || end < 0)
            {
                return "";
            }
            return part.Substring(start + 2, end - start - 2);
        }

        /// <summary>
        /// Looks the key up in the country's string table (Resources/Strings{AUS|NZ}.resx of the
        /// owner's assembly). An unknown key gives null.
        /// </summary>
        public static string GetString(calsavikEnumCountry country, object owner, string key)
        {
            System.Reflection.Assembly asm = owner == null ? typeof(calsavikSCR_General).Assembly : owner.GetType().Assembly;
            string table = country == calsavikEnumCountry.NewZealand ? "StringsNZ" : "StringsAUS";
            ResourceManager rm = new ResourceManager("galriTia.Resources." + table, asm);
            try
            {
                return rm.GetString(key);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        /// <summary>
        /// The product id of the first solid-section product the screen offers, else the first
        /// solid product of its analysis; "" when there is none.
        /// </summary>
        public static string GetDefaultSolidProduct(calsavikEnumCountry country, calsavikSCR_Screen screen)
        {
            if (screen == null || screen.Analysis == null)
            {
                return "";
            }
            calsavikColl_Products products = screen.Analysis.ProductCollection;
            calsavikSCR_InputFieldCombo combo = screen.FindInputFieldByToken("PRODUCT") as calsavikSCR_InputFieldCombo;
            if (combo != null)
            {
                foreach (string id in combo.GetSelectionValues())
                {
                    calsavikCS_Product p = products.ItemByIDorDescription(id, true, false);
                    if (p != null && p.CrossSection == calsavikEnumCrossSection.Solid)
                    {
                        return p.ProductId;
                    }
                }
            }
            calsavikCS_Product solid = products.FirstOrDefault(p => p.CrossSection == calsavikEnumCrossSection.Solid);
            return solid == null ? "" : solid.ProductId;
        }
    }
}
