using System;
using System.IO;
using System.Linq;

namespace galriTia
{
    /// <summary>
    /// What a field's help shows: images, further actions reached from them, and an optional
    /// field calculator. A non-empty ImageModifier is added to each image name before its
    /// extension.
    /// </summary>
    public class calsavikSCR_DisplayAction
    {
        public calsavikSCR_DisplayAction(string id, string caption, string[] filePaths, string[] childActionIds,
            calsavikSCR_InputFieldCollection calculator, bool noAction, string imageModifier)
        {
            ID = id ?? "";
            Caption = caption ?? "";
            ImageModifier = imageModifier ?? "";
            FilePaths = (filePaths ?? new string[0]).Where(p => !string.IsNullOrWhiteSpace(p))
                .Select(p => ImageModifier == "" ? p : Path.GetFileNameWithoutExtension(p) + ImageModifier + Path.GetExtension(p)).ToArray();
            ChildActions = childActionIds ?? new string[0];
            InputFieldCalculator = calculator;
            NoAction = noAction;
        }

        public string ID { get; private set; }
        public string Caption { get; private set; }
        public string[] FilePaths { get; private set; }
        public string[] ChildActions { get; private set; }
        public calsavikSCR_InputFieldCollection InputFieldCalculator { get; private set; }
        public bool NoAction { get; private set; }
        public string ImageModifier { get; private set; }
    }
}
