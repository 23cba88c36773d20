/*
 * Keeps a model definition XML document in memory and lets callers look up, add, rename and export
 * the animations, visibility conditions and mouse rectangles it holds. The shared instance is
 * created on first read of Instance. It loads the file at FSUtilsSettings.Default.ModelDefPath,
 * appends parts converted from the MakeMdl parts file by an XSL transform, makes sure eight light
 * visibility parts exist under fixed names, and indexes the PartInfo entries that have a
 * MouseRect. Lookups scan the root's PartInfo and Animation children by name, guid or condition
 * text. Add methods append elements named from a prefix, the first variable of the condition and a
 * per-instance counter. Save writes the document as is or trimmed to used names, and SaveFs2004
 * also adds visibility ranges, rewrites word operators and runs a second XSL transform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using EvviRex.Utils.FS;

namespace EvviRex.Utils
{
    /// <summary>
    /// Class defintion for managing the content of the ModelDef.xml file
    /// </summary>
    public class ModelDef
    {
        /// <summary>
        /// Name prefix of custom animation definitions
        /// </summary>
        private const string AnimPrefix = "custom_anim_";

        /// <summary>
        /// Name prefix of custom mouse rectangle definitions
        /// </summary>
        private const string MouseRectPrefix = "custom_mrec_";

        /// <summary>
        /// Name prefix of custom visibility definitions
        /// </summary>
        private const string VisPrefix = "custom_vis_";

        /// <summary>
        /// Document holding the content as per file
        /// </summary>
        private XmlDocument _modelDefXml;

        /// <summary>
        /// The document root
        /// </summary>
        private XmlElement _modelDefRoot;

        /// <summary>
        /// Number of custom visibility definitions to count through
        /// </summary>
        private int _numCustomVisibility;

        /// <summary>
        /// Number of custom animation definitions to count through
        /// </summary>
        private int _numCustomAnimation;

        /// <summary>
        /// Number of custom mouse rectangle definition to count through
        /// </summary>
        private int _numCustomMouseRect;

        /// <summary>
        /// Contains the wellknown meta data for mouse rectangle definitions
        /// </summary>
        private Dictionary<MouseRect, string> _mouseRectList;

        /// <summary>
        /// Indicates the modeldef.xml was loaded successfully.
        /// </summary>
        public bool LoadedSuccessfully{get;}

        /// <summary>
        /// The singleton instance
        /// </summary>
        private static ModelDef _instance;

        /// <summary>
        /// Gets the instance of the static object that represents the ModelDef.xml file. In case the
        /// instance is not yet initialized, it is done now.
        /// </summary>
        public static ModelDef Instance
        {
            get
            {
                // The instance is built lazily, so the first read of Instance does the disk load;
                // after that, the setter, Reset or FromString replace what every later caller
                // sees.
                return _instance ?? (_instance = new ModelDef());
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Clears the existing ModelDef object and recreates setting the default numbering
        /// </summary>
        public void Reset()
        {
            // The replacement is loaded afresh from disk, so any unsaved edits held by the
            // previous shared instance are no longer reachable through Instance.
            _instance = new ModelDef();
            _numCustomAnimation = 0;
            _numCustomVisibility = 0;
            _numCustomMouseRect = 0;
        }

        /// <summary>
        /// Swaps the shared instance for one parsed from XML text. Malformed text makes LoadXml
        /// throw an XmlException before the assignment, so the previous instance stays in place.
        /// </summary>
        public void FromString(string modeldef)
        {
            _instance = new ModelDef(modeldef);
        }


        /// <summary>
        /// Falls back to an empty document when loading fails, so the query methods still have a
        /// root to search. The fixed light parts are added only to a loaded file, and the mouse
        /// rectangle index is built in both cases.
        /// </summary>
        private ModelDef()
        {
            
            if (!LoadDefinitions())
            {
                // The empty root is named ModelInfo, the same root that LoadDefinitions reads
                // PartInfo entries from in the transformed MakeMdl output, so later Add calls
                // append under the expected element.
                _modelDefXml = new XmlDocument();
                XmlNode docElement = _modelDefXml.CreateNode(XmlNodeType.Element, "ModelInfo", null);
                _modelDefXml.AppendChild(docElement);
                _modelDefRoot = _modelDefXml.DocumentElement;
                LoadedSuccessfully = false;
            }
            else{
                // Runs after the MakeMdl parts have been merged in, so a matching visibility
                // brought in by that merge is renamed instead of duplicated.
                EnsureRequiredVisibilityConditionsPresent();
                LoadedSuccessfully = true;
            }

            // Runs last so the index also covers PartInfo entries appended by the merge and by
            // EnsureRequiredVisibilityConditionsPresent.
            ProcessMouseRects();
        }

        /// <summary>
        /// Builds from text only. It skips the MakeMdl merge and the required light parts, and it
        /// leaves LoadedSuccessfully at its default of false.
        /// </summary>
        private ModelDef(string content)
        {
            _modelDefXml = new XmlDocument();
            _modelDefXml.LoadXml(content);
            _modelDefRoot = _modelDefXml.DocumentElement;
            ProcessMouseRects();
        }

        private void EnsureRequiredVisibilityConditionsPresent()
        {
            // Maps each fixed part name to the Sim condition (variable#units) it must test.
            var requiredNames = new Dictionary<string, string>();
            requiredNames.Add("general_light", "LIGHT LANDING#bool");
            requiredNames.Add("light_taxi_vis", "LIGHT TAXI#bool");
            requiredNames.Add("light_beacon_vis", "LIGHT BEACON#bool");
            requiredNames.Add("light_strobe_vis", "LIGHT STROBE#bool");
            requiredNames.Add("light_recog_vis", "LIGHT RECOGNITION#bool");
            requiredNames.Add("light_wing_vis", "LIGHT WING#bool");
            requiredNames.Add("light_logo_vis", "LIGHT LOGO#bool");
            requiredNames.Add("light_nav_vis", "LIGHT NAV#bool");

            // Example: if no Sim visibility tests "LIGHT NAV" with units "bool",
            // AddNewVisibilitySim creates "custom_vis_LIGHT_NAV_00_mcx" (with a counter of 0), and
            // RenamePartInfo then renames it to "light_nav_vis". The counter still advances.
            foreach (var kp in requiredNames)
            {
                var name = FindVisibilitySim(kp.Value);
                if (name == null) {
                    name = AddNewVisibilitySim(kp.Value);
                }
                // RenamePartInfo also rewrites Copy references, so parts that inherit from the
                // renamed one keep pointing at it.
                if (name != kp.Key) {
                    RenamePartInfo(name, kp.Key);
                }
            }
        }

        /// <summary>
        /// Determines if the modeldef xml contains an animation with the given name
        /// </summary>
        /// <param name="varName">Variable name to search for</param>
        /// <returns>true in case variable name is found</returns>
        public bool ContainsAnimation(string varName)
        {
            // Matches the name attribute of the root's Animation elements case-sensitively.
            // PartInfo names are not consulted.
            return _modelDefRoot.SelectNodes("Animation").Cast<XmlNode>().Any(animation => animation.Attributes?.GetNamedItem("name").Value == varName);
        }


        /// <summary>
        /// Builds a postfix (operand-first) condition string for a value range. The range includes
        /// lowVal and excludes upVal, and int.MinValue or int.MaxValue mark an open end. The mask
        /// form is tested first and wins over every range form.
        /// </summary>
        public string ConstructVisibilityConditionCode(string var, int lowVal, int upVal, bool mask)
        {
            string retval;
            if (mask)
            {
                retval = $"{lowVal} {var} ||";
            }
            else if (lowVal == -1 && upVal == 0)
            {
                // lowVal -1 with upVal 0 stands for "false", giving "var !". On export,
                // AddVisibilityConditionMinMaxValues turns a trailing " !" back into MinValue -1
                // and MaxValue 0.
                retval = $"{var} !";
            }
            else if (lowVal == 1 && upVal == int.MaxValue)
            {
                // lowVal 1 with no upper bound stands for "true", so the variable alone is the
                // condition.
                retval = $"{var}";
            }
            else if (upVal == int.MaxValue)
            {
                retval = $"({var}) {lowVal} >=";
            }
            else if (lowVal == int.MinValue)
            {
                retval = $"({var}) {upVal} <";
            }
            else if (lowVal == upVal)
            {
                retval = $"({var}) {lowVal} ==";
            }
            else
            {
                // Example: var "L:x", lowVal 2, upVal 5 gives "(L:x) 2 >= (L:x) 5 < &&", which is
                // true for 2, 3 and 4.
                retval = $"({var}) {lowVal} >= ({var}) {upVal} < &&";
            }

            return retval;
        }
        
        /// <summary>
        /// Looks up both PartInfo entries by Name. When a name occurs more than once, the last
        /// match wins. The else branch means a part whose name equals both arguments counts only as
        /// the animation source.
        /// </summary>
        public void MergeAnimationMouseRect(string animationName, string mouseRectName)
        {
            XmlNode copyFrom = null;
            XmlNode moveTo = null;
        
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                if (partInfo.SelectSingleNode("Name")?.InnerText == animationName) {
                    copyFrom = partInfo;
                } else if (partInfo.SelectSingleNode("Name")?.InnerText == mouseRectName) {
                    moveTo = partInfo;
                }
            }
            
            if (copyFrom != null && moveTo != null) {
                // AppendChild moves a node that is already in the document, so the animation part
                // loses its AnimLength and Animation children to the mouse rectangle part.
                moveTo.AppendChild(copyFrom.SelectSingleNode("AnimLength"));
                moveTo.AppendChild(copyFrom.SelectSingleNode("Animation"));
            }
        }
        
        /// <summary>
        /// Rewrites every PartInfo whose Name or Copy equals from. Animation elements keep their
        /// name attribute.
        /// </summary>
        public void RenamePartInfo(string from, string to)
        {
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                if (partInfo.SelectSingleNode("Name")?.InnerText == from) {
                    partInfo.SelectSingleNode("Name").InnerText = to;
                }
                if (partInfo.SelectSingleNode("Copy")?.InnerText == from) {
                    partInfo.SelectSingleNode("Copy").InnerText = to;
                }
            }
        }

        /// <summary>
        /// Turns the driver of the named animation into a visibility condition for the given range.
        /// It reuses an existing Code visibility with the same text and otherwise adds one,
        /// returning that part's name.
        /// </summary>
        public string GetVisibilityFromAnimation(string varName, int lowVal, int upVal, bool mask)
        {
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                if (partInfo.SelectSingleNode("Name")?.InnerText == varName) {
                    var code = string.Empty;
                    var varCode = partInfo.SelectSingleNode("Animation/Parameter/Code");
                    var varSim = partInfo.SelectSingleNode("Animation/Parameter/Sim");

                    // A Code parameter takes precedence. The Sim branch is reached only when the
                    // animation has no Code child.
                    if (varCode != null) {
                        code = ConstructVisibilityConditionCode(varCode.InnerText, lowVal, upVal, mask);
                        return FindVisibilityCode(code) ?? AddNewVisibilityCode(code);
                    }

                    if (varSim != null) {
                        string var = varSim.SelectSingleNode("Variable")?.InnerText;
                        // Units default to "percent" when the Sim has no Units child.
                        string units = "percent";

                        if (varSim.SelectSingleNode("Units") != null) {
                            units = varSim.SelectSingleNode("Units")?.InnerText;
                        }

                        // Example: Variable "FLAPS HANDLE PERCENT", no Units, range 1 to
                        // int.MaxValue gives the code "A:FLAPS HANDLE PERCENT,percent".
                        code = ConstructVisibilityConditionCode("A:" + var + "," + units, lowVal, upVal, mask);
                        return FindVisibilityCode(code) ?? AddNewVisibilityCode(code);
                    }
                }
            }

            // Null when no part has that name, or when the first part with it has neither a Code
            // nor a Sim parameter.
            return null;
        }

        public List<string> GetAnimationNames()
        {
            // An Animation without a name attribute contributes a null entry, which the sort
            // places first.
            List<string> names = _modelDefRoot.SelectNodes("Animation").Cast<XmlNode>().Select(animation => animation.Attributes?.GetNamedItem("name")?.Value).ToList();
            names.Sort();
            return names;
        }

        public XmlNode GetVisibilityXml(string name)
        {
            // Returns the Visibility of the first part with that name. If that part has none, the
            // result is null even when a later part of the same name has one.
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                XmlNode nameNode = partInfo.SelectSingleNode("Name");

                if (nameNode != null && nameNode.InnerText == name) {
                    return partInfo.SelectSingleNode("Visibility");
                }
            }

            return null;
        }

        public XmlNode GetMouseRectXml(string name)
        {
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                XmlNode nameNode = partInfo.SelectSingleNode("Name");

                if (nameNode != null && nameNode.InnerText == name) {
                    return partInfo.SelectSingleNode("MouseRect");
                }
            }

            return null;
        }

        public List<string> GetVisibilityNames()
        {
            var names = new List<string>();

            // A name is listed once even if several parts share it, and parts using VisibleInRange
            // instead of Visibility count too.
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                XmlNode visibility = partInfo.SelectSingleNode("Visibility");
                XmlNode visibleInRange = partInfo.SelectSingleNode("VisibleInRange");
                XmlNode name = partInfo.SelectSingleNode("Name");

                if (name != null) {
                    if (visibility != null || visibleInRange != null) {
                        if (!names.Contains(name.InnerText)) {
                            names.Add(name.InnerText);
                        }
                    }
                }
            }

            names.Sort();
            return names;
        }

        public List<string> GetMouseRectNames()
        {
            // Unlike GetVisibilityNames, this list is not de-duplicated.
            var names = _modelDefRoot.SelectNodes("PartInfo").Cast<XmlNode>()
                .Select(partInfo => new {partInfo, mouseRect = partInfo.SelectSingleNode("MouseRect")})
                .Where(s => s.mouseRect != null && s.partInfo.SelectSingleNode("Name") != null)
                .Select(s => s.partInfo.SelectSingleNode("Name").InnerText).ToList();
            names.Sort();
            return names;
        }

        private void AddAttribute(string name, string value, XmlNode node)
        {
            XmlAttribute a = _modelDefXml.CreateAttribute(name);
            a.Value = value;
            node.Attributes?.Append(a);
        }

        private XmlNode AddChildNode(string name, string value, XmlNode parent)
        {
            // Elements are created without a namespace, to match the plain element names used by
            // the SelectNodes queries. A null value leaves the element empty so it can serve as a
            // container.
            XmlNode child = _modelDefXml.CreateNode(XmlNodeType.Element, name, null);

            if (value != null) {
                child.InnerText = value;
            }

            parent.AppendChild(child);
            return child;
        }

        /// <summary>
        /// Finds the Animation by guid and replaces its length, type and typeParam attributes. It
        /// then clears the AnimLength and Animation children of the PartInfo with the same name,
        /// creating that PartInfo if missing, and returns a fresh empty Parameter for the caller to
        /// fill with a Code or Sim condition.
        /// </summary>
        private XmlNode UpdateAnimation(Guid aGuid, double aLength, string aType, string aTypeParam)
        {
            XmlNode animationDef = FindAnimation(aGuid);

            animationDef.Attributes?.RemoveNamedItem("length");
            animationDef.Attributes?.RemoveNamedItem("type");
            animationDef.Attributes?.RemoveNamedItem("typeParam");
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 is stored as
            // "2" and 3.5 as "4".
            AddAttribute("length", Convert.ToInt32(aLength).ToString(), animationDef);
            AddAttribute("type", aType, animationDef);
            AddAttribute("typeParam", aTypeParam, animationDef);

            var name = animationDef.Attributes?.GetNamedItem("name")?.Value;
            XmlNode partInfo = FindPartInfo(name);

            if (partInfo != null) {
                XmlNode lengthNode = partInfo.SelectSingleNode("AnimLength");

                if (lengthNode != null) {
                    partInfo.RemoveChild(lengthNode);
                }

                XmlNode animNode = partInfo.SelectSingleNode("Animation");

                if (animNode != null) {
                    partInfo.RemoveChild(animNode);
                }
            }
            else {
                partInfo = AddChildNode("PartInfo", null, _modelDefRoot);
                AddChildNode("Name", name, partInfo);
            }

            AddChildNode("AnimLength", Convert.ToInt32(aLength).ToString(), partInfo);
            XmlNode parent = AddChildNode("Animation", null, partInfo);
            // Returns the innermost node because the caller decides what goes into the parameter.
            return AddChildNode("Parameter", null, parent);
        }

        public void AddAnimationDef(Guid aGuid, double aLength, string aType, string aTypeParam, string newName)
        {
            // Only the root-level Animation element is written here. AddAnimation adds the
            // matching PartInfo.
            XmlNode newAnimation = AddChildNode("Animation", null, _modelDefRoot);
            AddAttribute("name", newName, newAnimation);
            AddAttribute("guid", aGuid.ToString(), newAnimation);
            AddAttribute("length", Convert.ToInt64(aLength).ToString(), newAnimation);
            AddAttribute("type", aType, newAnimation);
            // typeParam2 holds the animation's own name, which FindTypeParam2 reads back.
            AddAttribute("typeParam2", newName, newAnimation);
            AddAttribute("typeParam", aTypeParam, newAnimation);
        }
        
        /// <summary>
        /// Writes the root Animation definition and a PartInfo of the same name, and returns that
        /// part's empty Parameter node for the caller to fill.
        /// </summary>
        private XmlNode AddAnimation(Guid aGuid, double aLength, string aType, string aTypeParam, string newName)
        {
            //AnimationDef
            AddAnimationDef(aGuid, aLength, aType, aTypeParam, newName);

            // PartInfo
            XmlNode newPartInfo = AddChildNode("PartInfo", null, _modelDefRoot);
            AddChildNode("Name", newName, newPartInfo);
            AddChildNode("AnimLength", Convert.ToInt64(aLength).ToString(), newPartInfo);

            XmlNode newAnimation = AddChildNode("Animation", null, newPartInfo);

            XmlNode newParam = AddChildNode("Parameter", null, newAnimation);

            return newParam;
        }

        public static string FindFirstVariableCode(string code)
        {
            // Separators are plain substrings, tried while splitting, and produce pieces from
            // which the first usable variable token is taken.
            string[] splitter = {"if", "els", "&", "=", ">", "<", "|", "*", "+", "-", "scmp", "(", ")", "{", "}", "#", ","};

            if (code != null) {
                // Example: "(A:LIGHT NAV,bool) 1 ==" splits into "A:LIGHT NAV", "bool" and " 1 ".
                // The first piece loses its "A:" prefix and becomes "LIGHT_NAV".
                foreach (var s in code.Split(splitter, StringSplitOptions.RemoveEmptyEntries)) {
                    var val = s.Trim();

                    if (val.Length == 0) {
                        continue;
                    }

                    // Ignore digits
                    if (char.IsDigit(val[0])) {
                        // A piece starting with a digit is skipped if it is a lone number.
                        // Otherwise the text after its first space is used, e.g. "1 A:FLAPS HANDLE
                        // INDEX" yields "FLAPS_HANDLE_INDEX".
                        if (!val.Contains(" ")) {
                            continue;
                        }

                        val = val.Substring(val.IndexOf(" ")).Trim();

                        if (char.IsDigit(val[0]) && !val.Contains(" ")) {
                            continue;
                        }
                    }

                    // Strips one single-letter scope prefix so the name starts with the variable
                    // itself.
                    if (val.StartsWith("A:") || val.StartsWith("E:") || val.StartsWith("G:") || val.StartsWith("L:") || val.StartsWith("M:")) {
                        val = val.Substring(2);
                    }

                    if (val.EndsWith(":")) {
                        val = val.Trim(':');
                    }

                    if (val.Contains(":")) {
                        // Keeps the first colon plus one following character. "GENERAL ENG RPM:1"
                        // stays whole and later becomes "GENERAL_ENG_RPM_1", while "X:12" is cut
                        // to "X:1".
                        val = val.Substring(0, val.IndexOf(":") + 2);
                    }

                    val = val.Trim();
                    val = val.Replace(" ", "_");
                    val = val.Replace(":", "_");
                    val = val.Replace(".", "_");

                    return val;
                }
            }

            return null;
        }

        public static string FindFirstVariableSim(string code)
        {
            // Takes the part before the first '#' and replaces spaces, colons and dots, e.g.
            // "LIGHT NAV#bool" gives "LIGHT_NAV".
            var name = code.Split('#')[0];
            return name.Replace(" ", "_").Replace(":", "_").Replace(".", "_");
        }

        public string AddAnimationCode(Guid aGuid, double aLength, string aType, string aTypeParam, string aCondition)
        {
            // Names are prefix, first variable and a two-digit counter, e.g.
            // "custom_anim_LIGHT_NAV_03". The counter advances even if a later step throws.
            var firstVarName = FindFirstVariableCode(aCondition);
            string name;

            if (firstVarName == null) {
                name = AnimPrefix + _numCustomAnimation.ToString("00");
            }
            else {
                name = $"{AnimPrefix}{firstVarName}_{_numCustomAnimation:00}";
            }

            _numCustomAnimation++;

            XmlNode newParam = AddAnimation(aGuid, aLength, aType, aTypeParam, name);

            // Escape
            aCondition = aCondition.Replace("'#'", "_MCXTMP_");

            // Quoted hashes ('#') were swapped for a placeholder just above so they survive the
            // split, and they are restored in the Code text. Empty parts are dropped by the split.
            string[] components = aCondition.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);

            if (components.Length == 0) {
                return name;
            }

            if (components.Length == 1) {
                AddChildNode("Code", components[0].Replace("_MCXTMP_", "'#'"), newParam);
            }
            else {
                // Example: "0.5#(L:x,bool)" stores Code "(L:x,bool)" and Lag "0.5". With more
                // parts, the last is the Code and the one before it the Lag.
                AddChildNode("Code", components[components.Length - 1].Replace("_MCXTMP_", "'#'"), newParam);
                AddChildNode("Lag", components[components.Length - 2], newParam);
            }

            return name;
        }

        public bool UpdateAnimationCode(Guid aGuid, double aLength, string aType, string aTypeParam, string aCondition)
        {
            // The old parameter content is removed inside UpdateAnimation, so the nodes added
            // below replace rather than extend it.
            XmlNode param = UpdateAnimation(aGuid, aLength, aType, aTypeParam);

            // Escape
            aCondition = aCondition.Replace("'#'", "_MCXTMP_");

            string[] components = aCondition.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);

            if (components.Length == 1) {
                AddChildNode("Code", components[0].Replace("_MCXTMP_", "'#'"), param);
                return true;
            }

            if (components.Length == 2) {
                AddChildNode("Code", components[1].Replace("_MCXTMP_", "'#'"), param);
                AddChildNode("Lag", components[0], param);
                return true;
            }

            // With three or more parts, only the last is stored as Code. No Lag is written, and
            // false tells the caller the condition had an unexpected shape.
            AddChildNode("Code", components[components.Length - 1].Replace("_MCXTMP_", "'#'"), param);
            return false;
        }

        public string AddAnimationSim(Guid aGuid, double aLength, string aType, string aTypeParam, string aCondition)
        {
            // The name is built like in AddAnimationCode, but from the Sim variable before the
            // first '#'.
            var firstVarName = FindFirstVariableSim(aCondition);
            string name;

            if (firstVarName == null) {
                name = AnimPrefix + _numCustomAnimation.ToString("00");
            }
            else {
                name = $"{AnimPrefix}{firstVarName}_{_numCustomAnimation:00}";
            }

            _numCustomAnimation++;

            XmlNode newParam = AddAnimation(aGuid, aLength, aType, aTypeParam, name);
            // The Sim fields are taken from the '#'-separated condition by AddSimCondition.
            AddSimCondition(aCondition, newParam);
            return name;
        }

        public void UpdateAnimationSim(Guid aGuid, double aLength, string aType, string aTypeParam, string aCondition)
        {
            // Unlike UpdateAnimationCode, there is no result. Every condition shape is written
            // through AddSimCondition.
            XmlNode param = UpdateAnimation(aGuid, aLength, aType, aTypeParam);
            AddSimCondition(aCondition, param);
        }

        private string GetSubNodeText(XmlNode node, string name)
        {
            // Returns null when the child is missing. The node itself must be non-null, because
            // SelectSingleNode is called on it.
            XmlNode subNode = node.SelectSingleNode(name);

            if (subNode != null) {
                return subNode.InnerText;
            }

            return null;
        }

        private double GetSubNodeTextDouble(XmlNode node, string name)
        {
            XmlNode subNode = node.SelectSingleNode(name);

            if (subNode != null) {
                return Converter.ToDouble(subNode.InnerText, 0);
            }

            return 0;
        }

        private uint ConvertMouseFlags(string xmlMouseFlagsText)
        {
            uint res = 0;

            if (xmlMouseFlagsText != null) {
                // Flag names are joined by '+', as GetMouseFlagsString writes them. Each name is
                // parsed as MouseRectMouseFlags and its value added to the sum.
                var components = xmlMouseFlagsText.Split('+');

                foreach (var component in components) {
                    try {
                        // Enum.Parse throws on an unknown name. The catch below skips that
                        // component and keeps the rest.
                        var val = (MouseRectMouseFlags) Enum.Parse(typeof (MouseRectMouseFlags), component);
                        res += (uint) val;
                    }
                    catch {
                        // just go on with the next one
                    }
                }
            }

            return res;
        }

        public static int ParseId(string value)
        {
            // Convert.ToInt32 with base 16 accepts the "0x" prefix, e.g. "0x1A" gives 26.
            if (value.StartsWith("0x")) {
                return Convert.ToInt32(value, 16);
            }

            // Enum.TryParse accepts MouseRectID names and also numeric strings, so "42" returns 42
            // here. Other text falls through to int.TryParse and yields 0.
            if (Enum.TryParse<MouseRectID>(value, out var val)) {
                return (int) val;
            }

            int.TryParse(value, out var iValue);
            return iValue;
        }

        /// <summary>
        /// Returns the first PartInfo with that Name, or null.
        /// </summary>
        private XmlNode FindNode(string nodeName)
        {
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                if (partInfo.SelectSingleNode("Name")?.InnerText == nodeName) {
                    return partInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Fills rect from a PartInfo. The part named by Copy is read first, recursively, so values
        /// in this part's own MouseRect override the inherited ones. A missing Copy target or
        /// MouseRect throws, and ProcessMouseRects catches that.
        /// </summary>
        private void ReadMouseRect(XmlNode partInfoNode, MouseRect rect)
        {
            var nodeCopy = GetSubNodeText(partInfoNode, "Copy");

            if (nodeCopy != null) {
                XmlNode node = FindNode(nodeCopy);
                ReadMouseRect(node, rect);
            }

            XmlNode mouseNode = partInfoNode.SelectSingleNode("MouseRect");
            string mouseCursor = GetSubNodeText(mouseNode, "Cursor");

            if (mouseCursor != null) {
                // The cursor name is matched ignoring case, and an unknown name throws.
                rect.Cursor = (MouseRectCursor) Enum.Parse(typeof (MouseRectCursor), mouseCursor, true);
            }

            string mouseTooltipID = GetSubNodeText(mouseNode, "TooltipID");

            if (mouseTooltipID != null) {
                rect.TooltipID = ParseId(mouseTooltipID);
            }

            string mouseHelpID = GetSubNodeText(mouseNode, "HelpID");

            if (mouseHelpID != null) {
                rect.HelpID = ParseId(mouseHelpID);
            }

            string mouseFlags = GetSubNodeText(mouseNode, "MouseFlags");

            if (mouseFlags != null) {
                rect.MouseFlags = ConvertMouseFlags(mouseFlags);
            }

            string eventId = GetSubNodeText(mouseNode, "EventID");

            if (eventId != null) {
                rect.EventID = ParseId(eventId);
            }

            string codeId = GetSubNodeText(mouseNode, "CallbackCode");

            if (codeId != null) {
                // Callback code marks the rectangle as a language callback. A later dragging
                // element in the same MouseRect overrides the function set here.
                rect.Params = codeId;
                rect.MouseFunction = MouseRectFunction.Language;
            }

            XmlNode jumpNode = mouseNode.SelectSingleNode("CallbackJumpDragging");

            if (jumpNode != null) {
                rect.MouseFunction = MouseRectFunction.DragSteps;
                var bIsX = true;
                XmlNode moveXNode = jumpNode.SelectSingleNode("XMovement");

                // XMovement takes precedence. Only when it is absent is YMovement read, and its
                // Delta goes to DeltaY.
                if (moveXNode == null) {
                    bIsX = false;
                    moveXNode = jumpNode.SelectSingleNode("YMovement");
                }

                string deltaNode = GetSubNodeText(moveXNode, "Delta");

                if (deltaNode != null & bIsX) {
                    rect.DeltaX = Convert.ToInt32(deltaNode);
                }
                else if (deltaNode != null && !bIsX) {
                    rect.DeltaY = Convert.ToInt32(deltaNode);
                }

                string incEventNode = GetSubNodeText(moveXNode, "EventIdInc");

                if (incEventNode != null) {
                    rect.IncEventID = ParseId(incEventNode);
                }

                string decEventNode = GetSubNodeText(moveXNode, "EventIdDec");

                if (decEventNode != null) {
                    rect.DecEventID = ParseId(decEventNode);
                }
            }

            XmlNode dragNode = mouseNode.SelectSingleNode("CallbackDragging");

            if (dragNode != null) {
                // Checked after the jump dragging block, so a MouseRect with both ends up as Drag.
                rect.MouseFunction = MouseRectFunction.Drag;

                // Save old settings if new ones are not overwriting them.
                var callback = string.Empty;
                var variableSet = false;

                // Keeps the "#units" tail inherited from a Copy part so that a new Variable alone
                // does not lose it.
                if (rect.CallbackParams != null && rect.CallbackParams.Contains("#")) {
                    callback = rect.CallbackParams.Substring(rect.CallbackParams.IndexOf("#"));
                }

                string variableNode = GetSubNodeText(dragNode, "Variable");

                if (variableNode != null) {
                    rect.CallbackParams = variableNode;
                    variableSet = true;
                }

                string unitsNode = GetSubNodeText(dragNode, "Units");

                if (unitsNode != null) {
                    // Example: inherited "A:X#percent" with a new Variable "A:Y" and no Units
                    // gives "A:Y#percent". With Units "knots" it gives "A:Y#knots".
                    rect.CallbackParams = rect.CallbackParams + "#" + unitsNode;
                }
                else if (variableSet) {
                    rect.CallbackParams += callback;
                }

                string scaleNode = GetSubNodeText(dragNode, "Scale");

                if (scaleNode != null) {
                    rect.VarScale = Converter.ToDouble(scaleNode, 0);
                }

                string scaleXNode = GetSubNodeText(dragNode, "XScale");

                if (scaleXNode != null) {
                    rect.ScaleX = Converter.ToDouble(scaleXNode, 0);
                }

                string scaleYNode = GetSubNodeText(dragNode, "YScale");

                if (scaleYNode != null) {
                    rect.ScaleY = Converter.ToDouble(scaleYNode, 0);
                }

                string minValueNode = GetSubNodeText(dragNode, "MinValue");

                if (minValueNode != null) {
                    rect.MinValue = Convert.ToInt32(minValueNode);
                }

                string maxValueNode = GetSubNodeText(dragNode, "MaxValue");

                if (maxValueNode != null) {
                    rect.MaxValue = Convert.ToInt32(maxValueNode);
                }

                string eventIdNode = GetSubNodeText(dragNode, "EventID");

                if (eventIdNode != null) {
                    rect.CallbackEventID = ParseId(eventIdNode);
                }
            }
        }

        private void ProcessMouseRects()
        {
            // Rebuilt from scratch on each call. It maps each MouseRect read from the document to
            // the name of the PartInfo it came from.
            _mouseRectList = new Dictionary<MouseRect, string>();
            XmlNodeList partInfoNodes = _modelDefRoot.SelectNodes("PartInfo");

            if (partInfoNodes != null) {
                foreach (XmlNode partInfo in partInfoNodes) {
                    XmlNode nameNode = partInfo.SelectSingleNode("Name");

                    if (nameNode != null && partInfo.SelectSingleNode("MouseRect") != null) {
                        // A part that fails to read, for example because of a bad cursor name or a
                        // broken Copy chain, is left out of the index and the loop goes on.
                        try {
                            var res = new MouseRect();
                            ReadMouseRect(partInfo, res);

                            // Equality is decided by MouseRect's own key comparison. If several
                            // parts produce equal rectangles, the first name in document order is
                            // kept.
                            if (!_mouseRectList.ContainsKey(res)) {
                                _mouseRectList.Add(res, nameNode.InnerText);
                            }
                        }
                        catch {
                            // just go on with the next one
                        }
                    }
                }
            }
        }

        public string FindMouseRect(MouseRect rect)
        {
            // Compares with MouseRect's == operator on each key, and returns the first matching
            // name or null.
            foreach (var mRect in _mouseRectList.Keys) {
                if (mRect == rect) {
                    return _mouseRectList[mRect];
                }
            }

            return null;
        }

        private string GetMouseFlagsString(uint mouseFlags)
        {
            var ret = string.Empty;

            foreach (uint val in Enum.GetValues(typeof (MouseRectMouseFlags))) {
                // Ignore repeated ones.
                if (val == 545390592 || val == 2181562368 || val == 1090781184 || val == 24576) {
                    continue;
                }

                // A name is added when all of its bits are set in mouseFlags, giving "Name1+Name2"
                // in enum order. ConvertMouseFlags reads that form back.
                if ((mouseFlags & val) == val) {
                    if (ret.Length > 0) {
                        ret += "+";
                    }

                    ret += Enum.GetName(typeof (MouseRectMouseFlags), val);
                }
            }

            return ret;
        }

        public string AddNewMouseRect(MouseRect rect)
        {
            // Rect.Params may be null. FindFirstVariableCode then returns null, and the name
            // becomes e.g. "custom_mrec_00".
            var firstVarName = FindFirstVariableCode(rect.Params);
            string name;

            if (firstVarName == null) {
                name = MouseRectPrefix + _numCustomMouseRect.ToString("00");
            }
            else {
                name = $"{MouseRectPrefix}{firstVarName}_{_numCustomMouseRect:00}";
            }

            _numCustomMouseRect++;
            // Dictionary.Add throws ArgumentException when an equal rectangle is already indexed,
            // before any XML is written. Callers check FindMouseRect first to reuse an existing
            // name.
            _mouseRectList.Add(rect, name);

            XmlNode newPartInfo = AddChildNode("PartInfo", null, _modelDefRoot);
            AddChildNode("Name", name, newPartInfo);

            XmlNode newMouseRectNode = AddChildNode("MouseRect", null, newPartInfo);
            AddChildNode("Cursor", rect.Cursor.ToString(), newMouseRectNode);

            if (rect.TooltipID != 0) {
                // GetEnumName writes a defined MouseRectID name or the decimal number, and ParseId
                // reads both forms back.
                AddChildNode("TooltipID", GetEnumName(rect.TooltipID), newMouseRectNode);
            }

            if (rect.HelpID != 0) {
                AddChildNode("HelpID", GetEnumName(rect.HelpID), newMouseRectNode);
            }

            if (rect.EventID != 0) {
                AddChildNode("EventID", GetEnumName(rect.EventID), newMouseRectNode);
            }

            if (rect.TooltipText != null) {
                AddChildNode("TooltipText", rect.TooltipText, newMouseRectNode);
            }

            if (rect.MouseFlags != 0x20000000) {
                AddChildNode("MouseFlags", GetMouseFlagsString(rect.MouseFlags), newMouseRectNode);
            }

            switch (rect.MouseFunction) {
                case MouseRectFunction.Language:
                    AddChildNode("CallbackCode", rect.Params, newMouseRectNode);
                    break;
                case MouseRectFunction.Drag: {
                    XmlNode newDragNode = AddChildNode("CallbackDragging", null, newMouseRectNode);
                    if (rect.CallbackParams != null) {
                        // CallbackParams holds "variable#units". Anything after a second '#' is
                        // not written.
                        var parts = rect.CallbackParams.Split('#');
                        AddChildNode("Variable", parts[0], newDragNode);

                        if (parts.Length > 1) {
                            AddChildNode("Units", parts[1], newDragNode);
                        }
                    }

                    AddChildNode("Scale", rect.VarScale.ToString(), newDragNode);

                    // XScale and YScale are omitted when 1.0, while Scale, MinValue and MaxValue
                    // are always written.
                    if (rect.ScaleX != 1.0) {
                        AddChildNode("XScale", rect.ScaleX.ToString(), newDragNode);
                    }

                    if (rect.ScaleY != 1.0) {
                        AddChildNode("YScale", rect.ScaleY.ToString(), newDragNode);
                    }

                    AddChildNode("MinValue", rect.MinValue.ToString(), newDragNode);
                    AddChildNode("MaxValue", rect.MaxValue.ToString(), newDragNode);

                    if (rect.CallbackEventID != 0) {
                        AddChildNode("EventID", GetEnumName(rect.CallbackEventID), newDragNode);
                    }

                    break; }
                case MouseRectFunction.DragSteps: {
                    XmlNode newJumpDragNode = AddChildNode("CallbackJumpDragging", null, newMouseRectNode);
                    XmlNode newJumpDragNodeInner;

                    // A zero DeltaY selects X movement even when DeltaX is also zero, matching
                    // ReadMouseRect's preference for XMovement.
                    if (rect.DeltaY == 0) {
                        newJumpDragNodeInner = AddChildNode("XMovement", null, newJumpDragNode);
                        AddChildNode("Delta", rect.DeltaX.ToString(), newJumpDragNodeInner);
                    }
                    else {
                        newJumpDragNodeInner = AddChildNode("YMovement", null, newJumpDragNode);
                        AddChildNode("Delta", rect.DeltaY.ToString(), newJumpDragNodeInner);
                    }

                    if (rect.IncEventID != 0) {
                        AddChildNode("EventIdInc", GetEnumName(rect.IncEventID), newJumpDragNodeInner);
                    }

                    if (rect.DecEventID != 0) {
                        AddChildNode("EventIdDec", GetEnumName(rect.DecEventID), newJumpDragNodeInner);
                    }

                    break; }
            }

            return name;
        }

        private string GetEnumName(int value)
        {
            // Returns the MouseRectID member name for defined values, else the decimal text, e.g.
            // an undefined 7 gives "7".
            if (Enum.IsDefined(typeof (MouseRectID), value)) {
                return Enum.GetName(typeof (MouseRectID), value);
            }

            return value.ToString();
        }

        private void AddSimCondition(string condition, XmlNode param)
        {
            // The condition is "variable#units#scale#bias#lag". Empty parts are dropped, so "A##2"
            // stores "2" as Units. An empty condition adds nothing.
            string[] components = condition.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);

            if (components.Length != 0) {
                XmlNode simNode = AddChildNode("Sim", null, param);
                AddChildNode("Variable", components[0], simNode);

                if (components.Length > 1) {
                    AddChildNode("Units", components[1], simNode);
                }

                if (components.Length > 2) {
                    AddChildNode("Scale", components[2], simNode);
                }

                if (components.Length > 3) {
                    AddChildNode("Bias", components[3], simNode);
                }

                if (components.Length > 4) {
                    // Lag goes under Parameter, beside Sim, which is where FindAnimationSim and
                    // FindAnimationCode read it.
                    AddChildNode("Lag", components[4], param);
                }
            }
        }

        public string AddNewVisibilitySim(string condition)
        {
            string firstVarName = FindFirstVariableSim(condition);
            string name;

            if (firstVarName == null) {
                // Visibility names carry a "_mcx" suffix, e.g. "custom_vis_LIGHT_NAV_00_mcx".
                name = $"{VisPrefix}{_numCustomVisibility:00}_mcx";
            }
            else {
                name = $"{VisPrefix}{firstVarName}_{_numCustomVisibility:00}_mcx";
            }

            _numCustomVisibility++;

            XmlNode newPartInfo = AddChildNode("PartInfo", null, _modelDefRoot);
            AddChildNode("Name", name, newPartInfo);

            XmlNode newRootNode = AddChildNode("Visibility", null, newPartInfo);
            XmlNode newParam = AddChildNode("Parameter", null, newRootNode);

            AddSimCondition(condition, newParam);

            return name;
        }


        public string FindAnimationCode(string condition)
        {
            bool hasEscape = false;
            if (condition.Contains("'#'")) {
                condition = condition.Replace("'#'", "_MCXTMP_");
                hasEscape = true;
            }
            // Split without dropping empty parts, so only 1, 3 or 5 parts are accepted. The last
            // part is the code and, with 3 or 5 parts, the one before it is the lag.
            string[] components = condition.Split('#');
            string code;
            double lag = 0;

            switch (components.Length) {
                case 1:
                    code = components[0];
                    break;
                case 3:
                    code = components[2];
                    // Example: "x#0.5#(L:y,bool)" searches for code "(L:y,bool)" with lag 0.5.
                    lag = Converter.ToDouble(components[1], 0);
                    break;
                case 5:
                    code = components[4];
                    lag = Converter.ToDouble(components[3], 0);
                    break;
                default:
                    throw new InvalidDataException($"Animation code with length {components.Length} not expected");
            }

            if (hasEscape) {
                code = code.Replace("_MCXTMP_", "'#'");}

            // Runs of whitespace are collapsed to single spaces so that layout differences from
            // the stored text do not prevent a match.
            code = Regex.Replace(code, @"\s+", " ");

            return FindAnimationCode(code, lag);
        }

        /// <summary>
        /// Compares each Animation Code, trimmed and whitespace-collapsed, together with its Lag,
        /// where a missing Lag counts as 0, and returns the first matching part's name.
        /// </summary>
        private string FindAnimationCode(string code, double lag)
        {
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                XmlNode animationNode = partInfo.SelectSingleNode("Animation/Parameter/Code");

                if (animationNode != null) {
                    var ex = Regex.Replace(animationNode.InnerText.Trim(), @"\s+", " ");
                    double lag_ = 0;
                    var lagNode = partInfo.SelectSingleNode("Animation/Parameter/Lag");

                    if (lagNode != null) {
                        lag_ = Converter.ToDouble(lagNode.InnerText, 0);
                    }

                    if (ex == code && lag_ == lag) {
                        return partInfo.SelectSingleNode("Name")?.InnerText;
                    }
                }
            }

            return null;
        }

        public string FindAnimationSim(string condition)
        {
            // Missing fields default to scale 1, bias 0 and lag 0, which the match below treats as
            // "any value".
            string[] components = condition.Split(new[] {"#"}, StringSplitOptions.RemoveEmptyEntries);
            var variable = components[0];
            var unit = string.Empty;

            if (components.Length > 1) {
                unit = components[1];
            }

            var scale = 1.0d;

            if (components.Length > 2) {
                scale = Converter.ToDouble(components[2], 0);
            }

            var bias = 0.0d;

            if (components.Length > 3) {
                bias = Converter.ToDouble(components[3], 0);
            }

            var lag = 0.0d;

            if (components.Length > 4) {
                lag = Converter.ToDouble(components[4], 0);
            }

            // For each part, the Sim values of the part named in Copy are read first as fallbacks
            // for fields this part leaves out.
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                string copyPartVariable = null;
                string copyPartUnits = null;
                var copyPartScale = 1.0d;
                var copyPartBias = 0.0d;
                var copyPartLag = 0.0d;
                string copyPart = GetSubNodeText(partInfo, "Copy");

                if (copyPart != null) {
                    XmlNode copyPartInfo = FindNode(copyPart);

                    if (copyPartInfo != null) {
                        XmlNode simNode = copyPartInfo.SelectSingleNode("Animation/Parameter/Sim");

                        if (simNode != null) {
                            copyPartVariable = GetSubNodeText(simNode, "Variable");
                            copyPartUnits = GetSubNodeText(simNode, "Units");
                            copyPartScale = GetSubNodeTextDouble(simNode, "Scale");
                            copyPartBias = GetSubNodeTextDouble(simNode, "Bias");
                        }

                        XmlNode lagNode = copyPartInfo.SelectSingleNode("Animation/Parameter/Lag");

                        if (lagNode != null) {
                            copyPartLag = GetSubNodeTextDouble(lagNode, "Lag");
                        }
                    }
                }

                XmlNode thisPartSimNode = partInfo.SelectSingleNode("Animation/Parameter/Sim");

                XmlNode thisPartSimLag = partInfo.SelectSingleNode("Animation/Parameter/Lag");

                if (thisPartSimNode != null) {
                    var thisVariable = GetSubNodeText(thisPartSimNode, "Variable");
                    var thisUnits = GetSubNodeText(thisPartSimNode, "Units");
                    var thisScale = GetSubNodeTextDouble(thisPartSimNode, "Scale");
                    var thisBias = GetSubNodeTextDouble(thisPartSimNode, "Bias");
                    var thisLag = 0.0d;

                    if (thisPartSimLag != null) {
                        thisLag = Converter.ToDouble(thisPartSimLag.InnerText, 0);
                    }

                    // Variable and units must match, either this part's own or, when this part
                    // lacks them, the Copy part's. Example: "FLAPS HANDLE PERCENT#percent" matches
                    // such a Sim whatever its Scale, Bias or Lag.
                    if (thisVariable == variable || thisVariable == null && copyPartVariable == variable) {
                        if (thisUnits == unit || thisUnits == null && copyPartUnits == unit) {
                            // A missing Scale or Bias child reads as 0 via GetSubNodeTextDouble,
                            // which is what selects the Copy fallback here.
                            if (scale == 1.0d || thisScale == scale || thisScale == 0 && copyPartScale == scale) {
                                if (bias == 0.0 || thisBias == bias || thisBias == 0 && copyPartBias == bias) {
                                    if (lag == 0.0 || thisLag == lag || thisLag == 0 && copyPartLag == lag) {
                                        return partInfo.SelectSingleNode("Name")?.InnerText;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The condition must contain '#', as in "LIGHT NAV#bool". Variable, units, scale and bias
        /// are matched exactly and case-sensitively, where a missing scale or bias only matches
        /// another missing one, and only Sim visibilities are searched.
        /// </summary>
        public string FindVisibilitySim(string condition)
        {
            string[] splitted = condition.Split('#');

            string variable = splitted[0];
            string units = splitted[1];
            // Scale and bias are taken as AddSimCondition stores them, without empty parts.
            string[] stored = condition.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
            string scale = stored.Length > 2 ? stored[2] : null;
            string bias = stored.Length > 3 ? stored[3] : null;

            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                XmlNode xmlVisParameter = partInfo.SelectSingleNode("Visibility/Parameter/Sim");

                if (xmlVisParameter != null) {
                    XmlNode xmlVariable = xmlVisParameter.SelectSingleNode("Variable");
                    XmlNode xmlUnits = xmlVisParameter.SelectSingleNode("Units");

                    // Example: "LIGHT NAV#bool#2" matches only a Sim whose Scale text is exactly
                    // "2" and which has no Bias child.
                    if (xmlVariable != null && xmlVariable.InnerText == variable && xmlUnits != null && xmlUnits.InnerText == units &&
                        GetSubNodeText(xmlVisParameter, "Scale") == scale && GetSubNodeText(xmlVisParameter, "Bias") == bias) {
                        return partInfo.SelectSingleNode("Name")?.InnerText;
                    }
                }
            }

            return null;
        }

        public string AddNewVisibilityCode(string condition)
        {
            // Named like AddNewVisibilitySim, but the first variable is taken from postfix code,
            // e.g. "custom_vis_LIGHT_NAV_01_mcx".
            string firstVarName = FindFirstVariableCode(condition);
            string name;

            if (firstVarName == null) {
                name = VisPrefix + _numCustomVisibility.ToString("00") + "_mcx";
            }
            else {
                name = $"{VisPrefix}{firstVarName}_{_numCustomVisibility:00}_mcx";
            }

            _numCustomVisibility++;

            XmlNode newPartInfo = AddChildNode("PartInfo", null, _modelDefRoot);
            AddChildNode("Name", name, newPartInfo);

            XmlNode newRootNode = AddChildNode("Visibility", null, newPartInfo);
            XmlNode newParam = AddChildNode("Parameter", null, newRootNode);
            // Only surrounding whitespace is trimmed. FindVisibilityCode compares through
            // StripCode, so inner spacing need not match.
            AddChildNode("Code", condition.Trim(), newParam);

            return name;
        }

        private string StripCode(string code)
        {
            // Normalises code for comparison. Example: "( (A:X,bool) )" becomes "((A:X,bool))".
            var tmp = Regex.Replace(code.Trim().Replace(Environment.NewLine, ""), @"\s+", " ")
                .Replace("( (", "((")
                .Replace(") )", "))")
                .Replace("& )", "&)");
            return tmp;
        }

        public string FindVisibilityCode(string condition)
        {
            string strippedCondition = StripCode(condition);

            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                XmlNode visibility = partInfo.SelectSingleNode("Visibility/Parameter/Code");

                // Only Code visibilities are searched, and the first part whose stripped code
                // equals the stripped condition wins.
                if (visibility != null && strippedCondition == StripCode(visibility.InnerText)) {
                    return partInfo.SelectSingleNode("Name")?.InnerText;
                }
            }

            return null;
        }

        public static bool ModelDefXmlFound()
        {
            return File.Exists(FSUtilsSettings.Default.ModelDefPath);
        }

        private bool MakeMdlPartsXmlFound()
        {
            return File.Exists(FSUtilsSettings.Default.MakeMdlPartsPath);
        }

        /// <summary>
        /// Returns false, leaving the constructor to build an empty document, when the file is
        /// missing or anything here throws, including a malformed MakeMdl file or a missing
        /// stylesheet.
        /// </summary>
        private bool LoadDefinitions()
        {
            if (!ModelDefXmlFound()) {
                return false;
            }

            try {
                _modelDefXml = new XmlDocument();
                _modelDefXml.Load(FSUtilsSettings.Default.ModelDefPath);
                _modelDefRoot = _modelDefXml.DocumentElement;

                if (MakeMdlPartsXmlFound()) {
                    var makeMdlparts = new XmlDocument();
                    makeMdlparts.Load(FSUtilsSettings.Default.MakeMdlPartsPath);

                    XslCompiledTransform xslt = new XslCompiledTransform();
                    XmlDocument doc = new XmlDocument();

                    using (XmlWriter writer = doc.CreateNavigator().AppendChild()) {
                        // The stylesheet is read from the tools folder under the application base
                        // directory, not from the working directory.
                        xslt.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tools", "makemdl_to_modeldef.xsl"));
                        xslt.Transform(makeMdlparts, null, writer);
                        writer.Close();
                    }

                    foreach (XmlNode modelDef in doc.SelectNodes("ModelInfo/PartInfo")) {
                        // ImportNode copies each converted part into the model definition's own
                        // document, which is required before it can be appended there.
                        _modelDefRoot.AppendChild(_modelDefRoot.OwnerDocument.ImportNode(modelDef, true));
                    }
                }

                return true;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Adds the Copy target of every part whose name is in the list. This is a single pass in
        /// document order, so a copy of a copy is picked up only when the later link appears after
        /// the earlier one.
        /// </summary>
        public void AddCopyNames(List<string> names)
        {
            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                XmlNode nameNode = partInfo.SelectSingleNode("Name");
                XmlNode copyNode = partInfo.SelectSingleNode("Copy");

                if (copyNode != null && names.Contains(nameNode.InnerText)) {
                    names.Add(copyNode.InnerText);
                }
            }
        }

        /// <summary>
        /// Returns the distinct Copy targets of the listed parts, one level deep.
        /// </summary>
        private List<string> GetUsedCopy(List<string> animations)
        {
            var res = new List<string>();

            foreach (XmlNode partInfo in _modelDefRoot.SelectNodes("PartInfo")) {
                XmlNode nameNode = partInfo.SelectSingleNode("Name");
                XmlNode copyNode = partInfo.SelectSingleNode("Copy");

                if (nameNode != null && copyNode != null && animations.Contains(nameNode.InnerText) && !res.Contains(copyNode.InnerText)) {
                    res.Add(copyNode.InnerText);
                }
            }

            return res;
        }

        private void ReplaceAndOrInnerText(XmlNode node)
        {
            // Only operators with a single space on each side, in lower, upper or title case, are
            // rewritten.
            node.InnerText = node.InnerText.Replace(" and ", " && ");
            node.InnerText = node.InnerText.Replace(" AND ", " && ");
            node.InnerText = node.InnerText.Replace(" And ", " && ");
            node.InnerText = node.InnerText.Replace(" or ", " || ");
            node.InnerText = node.InnerText.Replace(" OR ", " || ");
            node.InnerText = node.InnerText.Replace(" Or ", " || ");
        }

        private void ReplaceAndOr(XmlDocument modelDef)
        {
            // The Code of Animation, Visibility and MouseRect CallbackCode is rewritten. Sim
            // parameters are left alone.
            foreach (XmlNode partInfo in modelDef.DocumentElement.SelectNodes("PartInfo")) {
                XmlNode animationCode = partInfo.SelectSingleNode("Animation/Parameter/Code");

                if (animationCode != null) {
                    ReplaceAndOrInnerText(animationCode);
                }

                XmlNode visibilityCode = partInfo.SelectSingleNode("Visibility/Parameter/Code");

                if (visibilityCode != null) {
                    ReplaceAndOrInnerText(visibilityCode);
                }

                XmlNode mouseCode = partInfo.SelectSingleNode("MouseRect/CallbackCode");

                if (mouseCode != null) {
                    ReplaceAndOrInnerText(mouseCode);
                }
            }
        }

        private XmlDocument AddVisibilityConditionMinMaxValues(XmlDocument modelDef)
        {
            // Works on a clone so the in-memory document keeps its postfix conditions.
            var modelDefResult = (XmlDocument) modelDef.Clone();

            foreach (XmlNode partInfo in modelDefResult.DocumentElement.SelectNodes("PartInfo")) {
                XmlNode visibility = partInfo.SelectSingleNode("Visibility");

                if (visibility != null) {
                    var minValue = 1;
                    var maxValue = int.MaxValue;

                    XmlNode visParameter = visibility.SelectSingleNode("Parameter/Code");

                    if (visParameter != null) {
                        string strippedCode = StripCode(visParameter.InnerText);

                        // Example: "(A:LIGHT NAV,bool) !" becomes "(A:LIGHT NAV,bool) " with
                        // MinValue -1 and MaxValue 0, the reverse of
                        // ConstructVisibilityConditionCode's false case.
                        if (strippedCode.EndsWith(" !")) {
                            visParameter.InnerText = strippedCode.Trim('!');
                            minValue = -1;
                            maxValue = 0;
                        }
                    }

                    // MinValue is added to every Visibility, 1 unless negated. MaxValue is added
                    // only in the negated case.
                    XmlNode minValueNode = modelDefResult.CreateNode(XmlNodeType.Element, "MinValue", null);
                    minValueNode.InnerText = minValue.ToString();
                    visibility.AppendChild(minValueNode);

                    if (maxValue != int.MaxValue) {
                        XmlNode maxValueNode = modelDefResult.CreateNode(XmlNodeType.Element, "MaxValue", null);
                        maxValueNode.InnerText = maxValue.ToString();
                        visibility.AppendChild(maxValueNode);
                    }
                }
            }

            return modelDefResult;
        }

        public XmlDocument GetModelDefUsedOnly(List<string> usedNamesOnly, Dictionary<string, double> restrictLength = null)
        {
            // Copy targets of used parts are kept too, so parts that inherit from them still
            // resolve in the trimmed document.
            var copyParts = GetUsedCopy(usedNamesOnly);
            var allUseParts = new List<string>();
            allUseParts.AddRange(usedNamesOnly);
            allUseParts.AddRange(copyParts);

            var modelDefResult = (XmlDocument) _modelDefXml.Clone();

            XmlNode modelInfo = modelDefResult.DocumentElement;

            // Remove AnimationGroup elements.
            foreach (XmlNode animationGroup in modelInfo.SelectNodes("AnimationGroup")) {
                animationGroup.ParentNode?.RemoveChild(animationGroup);
            }

            // Remove comment elements
            foreach (XmlNode comment in modelInfo.SelectNodes("//comment()")) {
                // "//comment()" is an absolute path, so comments anywhere in the cloned document
                // are removed.
                comment.ParentNode?.RemoveChild(comment);
            }

            // Remove any Animation entry not referenced at all
            foreach (XmlNode animationInfo in modelInfo.SelectNodes("Animation")) {
                // The result is a clone, so removing unused parts leaves the in-memory document
                // untouched.
                if (!allUseParts.Contains(animationInfo.Attributes.GetNamedItem("name").Value)) {
                    animationInfo.ParentNode?.RemoveChild(animationInfo);
                }
            }

            // Remove any PartInfo entry not referenced at all
            foreach (XmlNode partInfo in modelInfo.SelectNodes("PartInfo")) {
                XmlNode nameNode = partInfo.SelectSingleNode("Name");
                XmlNode length = partInfo.SelectSingleNode("AnimLength");

                if (nameNode != null) {
                    // PartInfo entries without a Name child are always kept.
                    if (!allUseParts.Contains(nameNode.InnerText)) {
                        partInfo.ParentNode?.RemoveChild(partInfo);
                    }
                    else {
                        if (length != null) {
                            if (restrictLength != null && restrictLength.ContainsKey(nameNode.InnerText)) {
                                // The AnimLength of a kept part is replaced with the given value's
                                // text, e.g. 120 gives "120".
                                length.InnerText = restrictLength[nameNode.InnerText].ToString();
                            }
                        }
                    }
                }
            }

            return modelDefResult;
        }

        public void Save(string filename, List<string> onlyNames = null)
        {
            // Without a name list, the whole document is written unchanged.
            if (onlyNames == null) {
                _modelDefXml.Save(filename);
                return;
            }

            XmlDocument xmlDoc = GetModelDefUsedOnly(onlyNames);
            xmlDoc.Save(filename);
        }

        public void SaveFs2004(string filename, List<string> onlyNames = null)
        {
            // Both paths work on a copy, because AddVisibilityConditionMinMaxValues clones its
            // input, so ReplaceAndOr never changes the in-memory document.
            XmlDocument xmlDoc = AddVisibilityConditionMinMaxValues(onlyNames == null ? _modelDefXml : GetModelDefUsedOnly(onlyNames));
            ReplaceAndOr(xmlDoc);

            XslCompiledTransform xslt = new XslCompiledTransform();
            XmlDocument doc = new XmlDocument();

            using (XmlWriter writer = doc.CreateNavigator().AppendChild())
            {
                // The stylesheet is loaded from the tools folder under the application base
                // directory.
                xslt.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tools", "modeldef_to_makemdl.xsl"));
                xslt.Transform(xmlDoc, null, writer);
                writer.Close();
            }

            doc.Save(filename);
        }
        public bool HasAnimationName(string name)
        {
            // Compares name attributes case-sensitively.
            return _modelDefRoot.SelectNodes("Animation").Cast<XmlNode>().Any(animation => (animation != null ? animation.Attributes?.GetNamedItem("name").Value : null) == name);
        }

        public string FindAnimationName(Guid guid)
        {
            foreach (XmlNode animation in _modelDefRoot.SelectNodes("Animation")) {
                // Guids are compared as upper-case text, so lower- and upper-case hex in the file
                // both match.
                if (animation.Attributes?.GetNamedItem("guid").Value.ToUpper() == guid.ToString().ToUpper()) {
                    return animation.Attributes.GetNamedItem("name").Value;
                }
            }

            // Returns the text "unknown" rather than null when no Animation has that guid.
            return "unknown";
        }

        private XmlNode FindAnimation(Guid guid)
        {
            // Returns null when no Animation has the guid.
            return _modelDefRoot.SelectNodes("Animation").Cast<XmlNode>().FirstOrDefault(animation => (animation != null ? animation.Attributes?.GetNamedItem("guid").Value.ToUpper() : null) == guid.ToString().ToUpper());
        }

        private XmlNode FindPartInfo(string name)
        {
            // Returns the first PartInfo whose Name equals name, or null.
            return _modelDefRoot.SelectNodes("PartInfo").Cast<XmlNode>().Select(partInfo => new { partInfo, nameNode = partInfo?.SelectSingleNode("Name") }).Where(s => s.nameNode?.InnerText == name).Select(s => s.partInfo).FirstOrDefault();
        }

        public string FindGuid(string name)
        {
            // Names are compared ignoring case. Null when none matches.
            return _modelDefRoot.SelectNodes("Animation").Cast<XmlNode>().Where(animation => animation.Attributes?.GetNamedItem("name").Value.ToLower() == name.ToLower()).Select(animation => animation.Attributes.GetNamedItem("guid").Value).FirstOrDefault();
        }

        public object FindType(string name)
        {
            // Returns the type attribute of the first Animation whose name matches ignoring case.
            return _modelDefRoot.SelectNodes("Animation").Cast<XmlNode>().Where(animation => animation.Attributes?.GetNamedItem("name").Value.ToLower() == name.ToLower()).Select(animation => animation.Attributes.GetNamedItem("type").Value).FirstOrDefault();
        }

        public object FindTypeParam(string name)
        {
            foreach (XmlNode animation in _modelDefRoot.SelectNodes("Animation")) {
                if (animation.Attributes?.GetNamedItem("name").Value.ToLower() == name.ToLower()) {
                    // XML attribute names are case-sensitive, so both spellings are tried in turn.
                    if (animation.Attributes.GetNamedItem("typeParam") != null) {
                        return animation.Attributes.GetNamedItem("typeParam").Value;
                    }

                    if (animation.Attributes.GetNamedItem("typeparam") != null) {
                        return animation.Attributes.GetNamedItem("typeparam").Value;
                    }
                }
            }

            return null;
        }

        public object FindTypeParam2(string name)
        {
            foreach (XmlNode animation in _modelDefRoot.SelectNodes("Animation")) {
                if (animation.Attributes?.GetNamedItem("name").Value.ToLower() == name.ToLower()) {
                    // typeParam2 is written by AddAnimationDef with the animation's own name. Both
                    // spellings are tried as for typeParam.
                    if (animation.Attributes.GetNamedItem("typeParam2") != null) {
                        return animation.Attributes.GetNamedItem("typeParam2").Value;
                    }

                    if (animation.Attributes.GetNamedItem("typeparam2") != null) {
                        return animation.Attributes.GetNamedItem("typeparam2").Value;
                    }
                }
            }

            return null;
        }
    }
}
