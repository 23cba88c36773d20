/*
 * Keeps one XML model definition in memory, either loaded from the path that FSSetting reports or
 * started as an empty ModelInfo root, and adds generated parts to it on request. Callers pass
 * animation, visibility or mouse-rect definitions. The class returns the name of an existing
 * matching PartInfo where it searches for one, and otherwise appends Animation and PartInfo
 * elements under a fresh name. Fresh names come from three counters that share one pattern,
 * custom_ plus a kind, the first variable of the condition and a two-digit counter value. Mouse
 * rects already in the document are parsed into a map at construction so later additions can reuse
 * them. Save writes the current document; the Find methods read Animation attributes back by name
 * or GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

using System.Windows.Forms;

namespace EvviRex.Utils
{
    public class ModelDef
    {
        /// <summary>
        /// The whole definition; every Add method edits it in place, so Text and Save reflect all
        /// additions made so far.
        /// </summary>
        private XmlDocument modelDefXML;
        private XmlElement modelDefRoot;
        /// <summary>
        /// Next number for generated visibility names, shared by the sim and code forms. Each
        /// counter starts at zero in a new instance and is only advanced by the matching Add
        /// method.
        /// </summary>
        private int numCustomVisibility;
        /// <summary>
        /// Next number for generated animation names, shared by AddAnimationCode and
        /// AddAnimationSim.
        /// </summary>
        private int numCustomAnimation;
        private int numCustomMouseRect;

        /// <summary>
        /// Maps each parsed or added mouse rect to the Name of the PartInfo that defines it.
        /// Lookups go through MouseRect's own equality.
        /// </summary>
        private Dictionary<MouseRect, string> mouseRectList;
        private static ModelDef instance;

        /// <summary>
        /// Built on first access, which loads the file from disk once; later calls return the same
        /// object.
        /// </summary>
        public static ModelDef Instance
        {
            get
            {
                if (instance == null)
                    instance = new ModelDef();

                return instance;
            }
        }

        /// <summary>
        /// Serialized form of the current document, including every part added since it was loaded.
        /// </summary>
        public string Text
        {
            get { return modelDefXML.OuterXml; }
        }

        /// <summary>
        /// The document, the root, all three counters and the mouse rect map are copied, so names
        /// generated through the clone do not repeat names already in this document.
        /// </summary>
        public ModelDef Clone()
        {
            ModelDef modelDef = new ModelDef();
            modelDef.modelDefXML = (XmlDocument)modelDefXML.Clone();
            modelDef.modelDefRoot = modelDef.modelDefXML.DocumentElement;
            modelDef.numCustomVisibility = numCustomVisibility;
            modelDef.numCustomAnimation = numCustomAnimation;
            modelDef.numCustomMouseRect = numCustomMouseRect;
            modelDef.mouseRectList = new Dictionary<MouseRect, string>(mouseRectList);

            return modelDef;
        }

        /// <summary>
        /// Private so that other code gets instances only through Instance or Clone. If loading
        /// fails for any reason, a bare ModelInfo root is used so that every later SelectNodes call
        /// still has a root to work on.
        /// </summary>
        private ModelDef()
        {
            if (LoadModelDef() == false)
            {
                modelDefXML = new XmlDocument();
                XmlNode modelInfoNode = modelDefXML.CreateNode(System.Xml.XmlNodeType.Element, "ModelInfo", null);
                modelDefXML.AppendChild(modelInfoNode);
                modelDefRoot = modelDefXML.DocumentElement;
            }
            // Runs after the root is set in both branches; on the empty document it just leaves
            // the map empty.
            ProcessMouseRects();
        }

        /// <summary>
        /// Every Animation element must carry a name attribute, or reading Value throws. The result
        /// is sorted with the default string comparison.
        /// </summary>
        public List<string> GetAnimationNames()
        {
            List<string> animationNameList = new List<string>();

            foreach (XmlNode n in modelDefRoot.SelectNodes("Animation"))
                animationNameList.Add(n.Attributes.GetNamedItem("name").Value);

            animationNameList.Sort();
            return animationNameList;
        }

        /// <summary>
        /// The attribute is created by this document and appended to node, so node must belong to
        /// the same document.
        /// </summary>
        private void AddAttribute(string name, string value, XmlNode node)
        {
            XmlAttribute attribute = modelDefXML.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes.Append(attribute);
        }

        /// <summary>
        /// A null value leaves the element empty. InnerText stores the text as a text node, so
        /// characters such as &lt; are escaped when the document is written.
        /// </summary>
        private XmlNode AddChildNode(string name, string value, XmlNode parent)
        {
            XmlNode node = modelDefXML.CreateNode(System.Xml.XmlNodeType.Element, name, null);
            if (value != null)
            {
                node.InnerText = value;
            }
            parent.AppendChild(node);
            return node;
        }

        /// <summary>
        /// Writes the animation twice: an Animation element under the root with its attributes, and
        /// a PartInfo carrying the Name and AnimLength. The length is rounded by Convert.ToInt32,
        /// which rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        private XmlNode AddAnimation(Guid aGUID, double aLength, string aType, string aTypeParam, string newName)
        {
            XmlNode animationNode = AddChildNode("Animation", null, modelDefRoot);
            AddAttribute("name", newName, animationNode);
            AddAttribute("guid", aGUID.ToString(), animationNode);
            AddAttribute("length", Convert.ToInt32(aLength).ToString(), animationNode);
            AddAttribute("type", aType, animationNode);
            // typeParam2 receives the generated name, not a value passed in by the caller.
            AddAttribute("typeParam2", newName, animationNode);
            AddAttribute("typeParam", aTypeParam, animationNode);

            XmlNode partInfoNode = AddChildNode("PartInfo", null, modelDefRoot);
            XmlNode name = AddChildNode("Name", newName, partInfoNode);
            XmlNode animLength = AddChildNode("AnimLength", Convert.ToInt32(aLength).ToString(), partInfoNode);

            // The returned Parameter node is where callers attach either a Code or a Sim child.
            XmlNode paramNode = AddChildNode("Animation", null, partInfoNode);
            XmlNode codeNode = AddChildNode("Parameter", null, paramNode);

            return codeNode;
        }

        /// <summary>
        /// Returns the text between the first and second colon of the first comma-separated piece
        /// that has a colon, with spaces turned into underscores. For example, "(L:my var, bool)"
        /// splits into "(L:my var" and " bool)", and the first piece gives "my_var". Returns null
        /// for null input or when no piece has a colon.
        /// </summary>
        private static string FindFirstVariableCode(string code)
        {
            if (code != null)
            {
                String[] parts = code.Split(new char[] { ',' });
                foreach (string part in parts)
                {
                    if (part.Contains(":"))
                    {
                        string[] subparts = part.Split(new char[] { ':' });
                        string result = subparts[1];
                        return result.Replace(" ", "_");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns everything before the first '#'. Split always yields at least one element, so
        /// "VAR#units" gives "VAR" and a string with no '#' is returned whole. Spaces are kept as
        /// they are here.
        /// </summary>
        private static string FindFirstVariableSim(string code)
        {
            String[] parts = code.Split(new char[] { '#' });
            return parts[0];
        }

        /// <summary>
        /// The name embeds the variable and the counter value: with variable "my_var" and counter 3
        /// the name is "custom_anim_my_var_03". The "00" format pads to two digits but does not cut
        /// longer numbers, so 123 stays "123".
        /// </summary>
        public string AddAnimationCode(Guid aGUID, double aLength, string aType, string aTypeParam, string aCondition)
        {
            string variable = FindFirstVariableCode(aCondition);
            string newName;
            if (variable == null)
                newName = "custom_anim_" + numCustomAnimation.ToString("00");
            else
                newName = string.Format("custom_anim_{0}_{1:00}", variable, numCustomAnimation);
            // The counter advances before the nodes are written, so each call uses a new number
            // even when the text is the same. Animations are never deduplicated.
            numCustomAnimation ++;

            XmlNode codeNode = AddAnimation(aGUID, aLength, aType, aTypeParam, newName);
            XmlNode conditionNode = AddChildNode("Code", aCondition, codeNode);
            //Note: custom animations aren't used by the gauge so this doesn't need a HTDefine anim loops entry.
            return newName;
        }

        /// <summary>
        /// aCondition uses the '#'-separated sim form described at AddSimCondition, and its text
        /// before the first '#' becomes the variable part of the name.
        /// </summary>
        public string AddAnimationSim(Guid aGUID, double aLength, string aType, string aTypeParam, string aCondition)
        {
            string variable = FindFirstVariableSim(aCondition);
            string newName;
            if (variable == null)
                newName = "custom_anim_" + numCustomAnimation.ToString("00");
            else
                newName = string.Format("custom_anim_{0}_{1:00}", variable, numCustomAnimation);
            numCustomAnimation++;

            XmlNode simNode = AddAnimation(aGUID, aLength, aType, aTypeParam, newName);
            AddSimCondition(aCondition, simNode);
            //Note: custom animations aren't used by the gauge so this doesn't need a HTDefine anim loops entry.
            return newName;
        }

        //Mouse rect functionality
        private string GetSubNodeText(XmlNode node, String name)
        {
            // Returns the inner text of the first child matching the XPath name, or null when
            // there is none. Passing a null node throws, and the mouse-rect reader relies on that
            // to reject incomplete parts.
            XmlNode subNode = node.SelectSingleNode(name);
            if (subNode != null)
                return subNode.InnerText;
            else
                return null;
        }

        /// <summary>
        /// Text such as "A+B" is split on '+', each part is parsed as a MouseRectMouseFlags member
        /// name, and the values are summed. Parts that do not parse add nothing, so input whose
        /// parts all fail gives 0.
        /// </summary>
        private uint ConvertMouseFlags(string xmlMouseFlagsText)
        {
            uint mouseFlags = 0;

            if (xmlMouseFlagsText != null)
            {
                string[] parts = xmlMouseFlagsText.Split(new char[] { '+' });
                foreach (string part in parts)
                {
                    try
                    {
                        MouseRectMouseFlags mouseFlag = (MouseRectMouseFlags)Enum.Parse(typeof(MouseRectMouseFlags), part);
                        mouseFlags += (uint)mouseFlag;
                    }
                    catch
                    {
                        //something wrong with the flags definition, just ignore since this should be rare (only seen this on rare improperly defined mouse rects).
                    }
                }
            }

            return mouseFlags;
        }

        /// <summary>
        /// Returns the parsed enum value boxed as object, or a boxed int 0 when the child is
        /// missing. Enum.Parse still throws on text that is present but matches nothing.
        /// </summary>
        private object ParseEnum(XmlNode node, string name, Type enumaration)
        {
            string text = GetSubNodeText(node, name);
            if (text != null)
                return Enum.Parse(enumaration, text);
            else
                return 0;
        }

        /// <summary>
        /// Attempts to convert the given value from either an enum or an integer
        /// </summary>
        /// <param name="value">The string to parse</param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough]
        private int ParseID(string value)
        {
            // Convert.ToInt32 with base 16 accepts the 0x prefix, so "0x1A" gives 26.
            if (value.StartsWith("0x"))
                return Convert.ToInt32(value, 16);
            else
            {
                try
                {
                    // Enum.Parse also accepts a plain numeric string, so "42" usually returns here
                    // as 42 before the fallback is reached.
                    return (int)Enum.Parse(typeof(MouseRectID), value);
                }
                catch
                {
                    int ret = 0;
                    Int32.TryParse(value, out ret);    //this will still fill ret with 0 on failure
                    return ret;
                }
            }
        }

        /// <summary>
        /// Find a node (currently only searches partinfo nodes)
        /// </summary>
        /// <param name="nodeName">Node to look for</param>
        /// <returns></returns>
        private XmlNode FindNode(String nodeName)
        {
            // Compares Name text exactly, including case, and returns the first match. Each
            // PartInfo must have a Name child.
            foreach (XmlNode partInfoNode in modelDefRoot.SelectNodes("PartInfo"))
            {
                if (partInfoNode.SelectSingleNode("Name").InnerText == nodeName)
                {
                    return partInfoNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Fills rect from one PartInfo. Fields absent from the XML are left as they were, so
        /// values already in rect survive. Any exception propagates to ProcessMouseRects, which
        /// then drops the part.
        /// </summary>
        private void ReadMouseRect(XmlNode partInfoNode, MouseRect rect)
        {
            //Copy field
            string copyNodeID = GetSubNodeText(partInfoNode, "Copy");
            // The copied part is read first, and the fields that follow overwrite its values, so
            // the local definition takes priority. If the named part is not found, the recursive
            // call gets null and throws.
            if (copyNodeID != null)
            {
                XmlNode copyNode = FindNode(copyNodeID);
                ReadMouseRect(copyNode, rect);
            }

            // The MouseRect child must exist; GetSubNodeText throws on null. ProcessMouseRects
            // checks for it, but a part reached through Copy is not checked first.
            XmlNode mouseRectNode = partInfoNode.SelectSingleNode("MouseRect");

            string tempCursor = GetSubNodeText(mouseRectNode, "Cursor");
            if (tempCursor != null)
                rect.Cursor = (MouseRectCursor)Enum.Parse(typeof(MouseRectCursor), tempCursor, true);

            string tempTooltipID = GetSubNodeText(mouseRectNode, "TooltipID");
            if (tempTooltipID != null)
                rect.TooltipID = ParseID(tempTooltipID);

            string tempHelpID = GetSubNodeText(mouseRectNode, "HelpID");
            if (tempHelpID != null)
                rect.HelpID = ParseID(tempHelpID);

            string tempMouseFlags = GetSubNodeText(mouseRectNode, "MouseFlags");
            if (tempMouseFlags != null)
                rect.MouseFlags = ConvertMouseFlags(tempMouseFlags);

            string tempEventID = GetSubNodeText(mouseRectNode, "EventID");
            if (tempEventID != null)
                rect.EventID = ParseID(tempEventID);

            string tempCallbackCode = GetSubNodeText(mouseRectNode, "CallbackCode");
            if (tempCallbackCode != null)
            {
                // Params holds the callback code here, and AddNewMouseRect derives its name from
                // the same field.
                rect.Params = tempCallbackCode;
                rect.MouseFunction = MouseRectFunction.Language;
            }

            // <CallbackJumpDragging>
            XmlNode callbackJumpDragging = mouseRectNode.SelectSingleNode("CallbackJumpDragging");
            if (callbackJumpDragging != null)
            {
                // If CallbackDragging is also present, it is read later and its Drag function
                // replaces this one.
                rect.MouseFunction = MouseRectFunction.DragSteps;

                bool xMovement = true;
                // <XMovement>
                XmlNode xmovement = callbackJumpDragging.SelectSingleNode("XMovement");
                if (xmovement == null)
                {
                    // When XMovement is missing, YMovement is used instead. If both are missing,
                    // xmovement stays null and the next GetSubNodeText throws.
                    xMovement = false;
                    // <YMovement>
                    xmovement = callbackJumpDragging.SelectSingleNode("YMovement");
                }

                string tempDelta = GetSubNodeText(xmovement, "Delta");
                // Only one axis is set, matching AddNewMouseRect, which writes XMovement when
                // DeltaY is 0 and YMovement otherwise.
                if (tempDelta != null && xMovement == true)
                    rect.DeltaX = Convert.ToInt32(tempDelta);
                else if (tempDelta != null && xMovement == false)
                    rect.DeltaY = Convert.ToInt32(tempDelta);

                string tempIncEvent = GetSubNodeText(xmovement, "EventIdInc");
                if (tempIncEvent != null)
                    rect.IncEventID = ParseID(tempIncEvent);

                string tempDecEvent = GetSubNodeText(xmovement, "EventIdDec");
                if (tempDecEvent != null)
                    rect.DecEventID = ParseID(tempDecEvent);
            }
            // </CallbackJumpDragging>

            //<CallbackDragging>
            XmlNode callbackDragging = mouseRectNode.SelectSingleNode("CallbackDragging");
            if (callbackDragging != null)
            {
                rect.MouseFunction = MouseRectFunction.Drag;

                // CallbackParams is built as "Variable#Units", the same form AddNewMouseRect
                // splits back on '#'.
                string tempVariable = GetSubNodeText(callbackDragging, "Variable");
                if (tempVariable != null)
                    rect.CallbackParams = tempVariable;

                string tempUnits = GetSubNodeText(callbackDragging, "Units");
                // The units are appended with +=, so a missing Variable leaves any earlier
                // CallbackParams value in front of "#units".
                if (tempUnits != null)
                    rect.CallbackParams += "#" + tempUnits;

                string tempVarScale = GetSubNodeText(callbackDragging, "Scale");
                if (tempVarScale != null)
                    rect.VarScale = Convert.ToDouble(tempVarScale);

                string tempScaleX = GetSubNodeText(callbackDragging, "XScale");
                if (tempScaleX != null)
                    rect.ScaleX = Convert.ToDouble(tempScaleX);

                string tempScaleY = GetSubNodeText(callbackDragging, "YScale");
                if (tempScaleY != null)
                    rect.ScaleY = Convert.ToDouble(tempScaleY);

                string tempMin = GetSubNodeText(callbackDragging, "MinValue");
                if (tempMin != null)
                    rect.MinValue = Convert.ToInt32(tempMin);

                string tempMax = GetSubNodeText(callbackDragging, "MaxValue");
                if (tempMax != null)
                    rect.MaxValue = Convert.ToInt32(tempMax);

                string tempCallbackEventID = GetSubNodeText(callbackDragging, "EventID");
                if (tempCallbackEventID != null)
                    rect.CallbackEventID = ParseID(tempCallbackEventID);
            }
            //</CallbackDragging>
        }

        private void ProcessMouseRects()
        {
            // Rebuilt from scratch, so only PartInfo nodes in the document at construction are
            // indexed; later additions enter the map through AddNewMouseRect.
            mouseRectList = new Dictionary<MouseRect, string>();

            foreach (XmlNode partInfoNode in modelDefRoot.SelectNodes("PartInfo"))
            {
                // Every PartInfo needs a Name child; this line is outside the try, so a missing
                // Name throws out of the constructor.
                String name = partInfoNode.SelectSingleNode("Name").InnerText;

                XmlNode mouseRectNode = partInfoNode.SelectSingleNode("MouseRect");
                if (mouseRectNode != null)
                {
                    try
                    {
                        MouseRect rect = new MouseRect();
                        ReadMouseRect(partInfoNode, rect);
                        // ContainsKey relies on MouseRect's hashing and equality. When two parts
                        // describe equal rects, the first part's name is kept.
                        if (!mouseRectList.ContainsKey(rect))
                            mouseRectList.Add(rect, name);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Scans every key and compares with MouseRect's == operator rather than using a dictionary
        /// lookup, so the match depends on how that operator is defined.
        /// </summary>
        private string FindMouseRect(MouseRect rect)
        {
            foreach (MouseRect mouseRect in mouseRectList.Keys)
                if (mouseRect == rect)
                    return mouseRectList[mouseRect];
            return null;
        }

        /// <summary>
        /// Returns the name of an equal rect already known, and only otherwise adds a new PartInfo
        /// and counter value.
        /// </summary>
        public string AddMouseRect(MouseRect rect)
        {
            String name = FindMouseRect(rect);
            if (name == null)
                return AddNewMouseRect(rect);
            else
                return name;
        }

        /// <summary>
        /// Goes through the enum values in Enum.GetValues order, which is ascending unsigned
        /// magnitude. Every value whose bits are all set in mouseFlags is added by name, joined
        /// with '+'. The four listed values are never written.
        /// </summary>
        private string GetMouseFlagsString(uint mouseFlags)
        {
            string text = string.Empty;

            // Remove all base flags
            foreach (uint mouseFlag in Enum.GetValues(typeof(MouseRectMouseFlags)))
            {
                /*
                    Do not write the following as they are base flags.
                */
                if (mouseFlag != 0x20820000u &&
                    mouseFlag != 0x82080000u &&
                    mouseFlag != 0x41040000u &&
                    mouseFlag != 0x6000u)
                {
                    // A flag counts only when all of its bits are set, so a value made of several
                    // bits is not listed when just some of them are present.
                    if ((mouseFlags & mouseFlag) == mouseFlag)
                    {
                        // Append a plus unless its the first flag
                        if (text.Length > 0) text += "+";
                        text += Enum.GetName(typeof(MouseRectMouseFlags), mouseFlag);
                    }
                }
            }
            return text;
        }

        private string AddNewMouseRect(MouseRect rect)
        {
            // Only Params feeds the name. Drag rects keep their variable in CallbackParams, so
            // they get the numbered name without a variable.
            String variable = FindFirstVariableCode(rect.Params);
            string newName;
            if (variable == null)
                newName = "custom_mrec_" + numCustomMouseRect.ToString("00");
            else
                newName = string.Format("custom_rec_{0}_{1:00}", variable, numCustomMouseRect);
            numCustomMouseRect++;

            // Recorded before the XML is written, so later calls to AddMouseRect with an equal
            // rect return this name.
            mouseRectList.Add(rect, newName);

            /* PartInfo Generation  */
            XmlNode partNode = AddChildNode("PartInfo", null, modelDefRoot);

            /* Name Node */
            AddChildNode("Name", newName, partNode);

            /* Mouse Rect base */
            XmlNode rectNode = AddChildNode("MouseRect", null, partNode);

            /* Mouse Rect Child Nodes */
            AddChildNode("Cursor", rect.Cursor.ToString(), rectNode);
            // Zero IDs are left out. When the part is read back, ParseID is never called and the
            // field keeps its default.
            if (rect.TooltipID != 0)
                AddChildNode("TooltipID", rect.TooltipID.ToString(), rectNode);
            if (rect.TooltipText != null)
                AddChildNode("TooltipText", rect.TooltipText, rectNode);
            // Only add non-standard mouse flags
            if (rect.MouseFlags != 0x20000000u)
                AddChildNode("MouseFlags", GetMouseFlagsString(rect.MouseFlags), rectNode);
            // Exactly one callback block is written, chosen by MouseFunction. Other function
            // values get only the cursor, tooltip and flag children.
            if (rect.MouseFunction == MouseRectFunction.Language)
                AddChildNode("CallbackCode", rect.Params, rectNode);
            else if (rect.MouseFunction == MouseRectFunction.Drag)
            {
                XmlNode dragging = AddChildNode("CallbackDragging", null, rectNode);

                // CallbackParams must contain a '#'; with none, parameters[1] is out of range and
                // the method throws after the PartInfo has already been appended.
                string[] parameters = rect.CallbackParams.Split(new char[] { '#' });
                AddChildNode("Variable", parameters[0], dragging);
                AddChildNode("Units", parameters[1], dragging);

                AddChildNode("Scale", rect.VarScale.ToString(), dragging);
                // Scales of exactly 1 are left out, while Scale, MinValue and MaxValue are always
                // written.
                if (rect.ScaleX != 1)
                    AddChildNode("XScale", rect.ScaleX.ToString(), dragging);
                if (rect.ScaleY != 1)
                    AddChildNode("YScale", rect.ScaleY.ToString(), dragging);
                AddChildNode("MinValue", rect.MinValue.ToString(), dragging);
                AddChildNode("MaxValue", rect.MaxValue.ToString(), dragging);
                // Only add a callback event id if it has a value
                if (rect.CallbackEventID != 0)
                    AddChildNode("EventID", rect.CallbackEventID.ToString(), dragging);
            }
            else if (rect.MouseFunction == MouseRectFunction.DragSteps)
            {
                XmlNode dragging = AddChildNode("CallbackJumpDragging", null, rectNode);

                XmlNode movement;
                // A rect with DeltaY of 0 is written as X movement, even when DeltaX is 0 too.
                if (rect.DeltaY == 0)
                {
                    movement = AddChildNode("XMovement", null, dragging);
                    AddChildNode("Delta", rect.DeltaX.ToString(), movement);
                }
                else
                {
                    movement = AddChildNode("YMovement", null, dragging);
                    AddChildNode("Delta", rect.DeltaY.ToString(), movement);
                }
                if (rect.IncEventID != 0)
                    AddChildNode("EventIdInc", rect.IncEventID.ToString(), movement);
                if (rect.DecEventID != 0)
                    AddChildNode("EventIdDec", rect.DecEventID.ToString(), movement);

            }

            return newName;
        }

        /// <summary>
        /// Reuses the PartInfo whose sim condition matches on all four fields; otherwise a new one
        /// is added under a new visibility number.
        /// </summary>
        public string AddVisibilitySim(string condition)
        {
            String name = FindVisibilitySim(condition);
            if (name == null)
                return AddNewVisibilitySim(condition);
            else
                return name;
        }

        /// <summary>
        /// Condition form is "Variable#Units[#Scale[#Bias]]". For example "VAR#units#2#1" gives
        /// Variable VAR, Units units, Scale 2 and Bias 1. At least one '#' is required, because
        /// subParts[1] is read unconditionally.
        /// </summary>
        private void AddSimCondition(string condition, XmlNode param)
        {
            string[] subParts = condition.Split(new char[] { '#' });

            XmlNode code = AddChildNode("Sim", null, param);
            AddChildNode("Variable", subParts[0], code);
            AddChildNode("Units", subParts[1], code);
            if (subParts.Length > 2)
                AddChildNode("Scale", subParts[2], code);
            if (subParts.Length > 3)
                AddChildNode("Bias", subParts[3], code);
        }

        private string AddNewVisibilitySim(string condition)
        {
            String variable = FindFirstVariableSim(condition);
            string newName;
            if (variable == null)
                newName = "custom_vis_" + numCustomVisibility.ToString("00");
            else
                newName = string.Format("custom_vis_{0}_{1:00}", variable, numCustomVisibility);
            // Shares its counter with AddNewVisibilityCode, so sim and code visibility names never
            // get the same number within one instance.
            numCustomVisibility ++;

            // PartInfo Generation
            XmlNode partNode = AddChildNode("PartInfo", null, modelDefRoot);

            //Name Node
            XmlNode name = AddChildNode("Name", newName, partNode);

            //Visibility/Parameters:
            XmlNode visibility = AddChildNode("Visibility", null, partNode);
            XmlNode param = AddChildNode("Parameter", null, visibility);

            AddSimCondition(condition, param);

            return newName;
        }

        /// <summary>
        /// Matches on variable, units, scale and bias, where a missing scale or bias only matches
        /// another missing one. Every Sim node must contain both Variable and Units.
        /// </summary>
        private string FindVisibilitySim(string condition)
        {
            // Splits the same way AddSimCondition does, so a condition written by that method is
            // found again by this search.
            string[] parts = condition.Split(new char[] { '#' });
            string svar = parts[0];
            string units = parts[1];
            string sscale = parts.Length > 2 ? parts[2] : null;
            string sbias = parts.Length > 3 ? parts[3] : null;

            foreach (XmlNode partInfoNode in modelDefRoot.SelectNodes("PartInfo"))
            {
                // Only the first Sim under the first Visibility/Parameter of each part is
                // compared.
                XmlNode simNode = partInfoNode.SelectSingleNode("Visibility/Parameter/Sim");
                if (simNode != null)
                {
                    string cvar = simNode.SelectSingleNode("Variable").InnerText;
                    string cunits = simNode.SelectSingleNode("Units").InnerText;
                    if (cvar == svar && cunits == units &&
                        GetSubNodeText(simNode, "Scale") == sscale && GetSubNodeText(simNode, "Bias") == sbias)
                    {
                        return partInfoNode.SelectSingleNode("Name").InnerText;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the exact condition text, so conditions that differ only in spacing produce
        /// separate parts.
        /// </summary>
        public string AddVisibilityCode(string condition)
        {
            string name = FindVisibilityCode(condition);
            if (name == null)
                return AddNewVisibilityCode(condition);
            else
                return name;
        }

        private string AddNewVisibilityCode(string condition)
        {
            // Unlike the sim form, the name uses the colon-based variable, for example
            // "custom_vis_my_var_00" for "(L:my var, bool)" when the counter is 0.
            String variable = FindFirstVariableCode(condition);
            string newName;
            if (variable == null)
                newName = "custom_vis_" + numCustomVisibility.ToString("00");
            else
                newName = string.Format("custom_vis_{0}_{1:00}", variable, numCustomVisibility);
            numCustomVisibility ++;

            // PartInfo Generation
            XmlNode partNode = AddChildNode("PartInfo", null, modelDefRoot);

            /* Name Node */
            XmlNode name = AddChildNode("Name", newName, partNode);

            /* Visibilty/Parameters */
            XmlNode visibility = AddChildNode("Visibility", null, partNode);
            XmlNode param = AddChildNode("Parameter", null, visibility);
            XmlNode code = AddChildNode("Code", condition, param);

            return newName;
        }

        private string FindVisibilityCode(string condition)
        {
            foreach (XmlNode partInfoNode in modelDefRoot.SelectNodes("PartInfo"))
            {
                // Only the first Visibility/Parameter/Code of each part is compared, using ordinal
                // string equality on its text.
                XmlNode codeNode = partInfoNode.SelectSingleNode("Visibility/Parameter/Code");
                if (codeNode != null)
                {
                    if (condition == codeNode.InnerText)
                    {
                        return partInfoNode.SelectSingleNode("Name").InnerText;
                    }
                }
            }
            
            return null;
        }

        public static bool XMLFound()
        {
            // A new FSSetting is built on each call, so the path is read fresh each time.
            FSSetting fsSetting = new FSSetting();

            if (File.Exists(fsSetting.ModelDefPath) == false)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Any exception while reading or parsing the file returns false. The constructor then
        /// replaces modelDefXML, which may have been left half-set here, with the empty document.
        /// </summary>
        private bool LoadModelDef()
        {
            if (!XMLFound())
                return false;
            
            try
            {
                FSSetting fsSetting = new FSSetting();
                modelDefXML = new XmlDocument();
                modelDefXML.Load(fsSetting.ModelDefPath);
                modelDefRoot = modelDefXML.DocumentElement;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Save(String filename)
        {
            // Writes the in-memory document, with every addition, to the given path; the loaded
            // file is not touched unless that path is passed.
            modelDefXML.Save(filename);
        }

        /// <summary>
        /// GUIDs are compared upper-cased, so the stored text may use either case but must use the
        /// same hyphenated layout that Guid.ToString() produces. Every Animation must carry a guid
        /// attribute. Returns "unknown" rather than null when nothing matches.
        /// </summary>
        public String FindName(Guid GUID)
        {
            foreach (XmlNode n in modelDefRoot.SelectNodes("Animation"))
            {
                if (n.Attributes.GetNamedItem("guid").Value.ToUpper() == GUID.ToString().ToUpper())
                {
                    return n.Attributes.GetNamedItem("name").Value;
                }
            }

            return "unknown";
        }

        public String FindGUID(String name)
        {
            foreach (XmlNode n in modelDefRoot.SelectNodes("Animation"))
            {
                // Names are compared after ToLower, so lookups ignore case. The first matching
                // Animation wins.
                if (n.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                {
                    return n.Attributes.GetNamedItem("guid").Value;
                }
            }

            return null;
        }

        public object FindType(String name)
        {
            foreach (XmlNode n in modelDefRoot.SelectNodes("Animation"))
            {
                if (n.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                {
                    return n.Attributes.GetNamedItem("type").Value;
                }
            }
            
            return null;
        }

        public object FindTypeParam(String name)
        {
            foreach (XmlNode n in modelDefRoot.SelectNodes("Animation"))
            {
                if (n.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                {
                    // XML attribute names are case-sensitive, so both spellings are tried, camel
                    // case first. A matching element with neither attribute does not end the
                    // search, and later elements with the same name are still checked.
                    if (n.Attributes.GetNamedItem("typeParam") != null)
                        return n.Attributes.GetNamedItem("typeParam").Value;

                    if (n.Attributes.GetNamedItem("typeparam") != null)
                        return n.Attributes.GetNamedItem("typeparam").Value;
                }
            }
            
            return null;
        }

        public object FindTypeParam2(String name)
        {
            foreach (XmlNode n in modelDefRoot.SelectNodes("Animation"))
            {
                if (n.Attributes.GetNamedItem("name").Value.ToLower() == name.ToLower())
                {
                    // Same two-spelling lookup as FindTypeParam. For animations added by this
                    // class, the value is the generated name itself.
                    if (n.Attributes.GetNamedItem("typeParam2") != null)
                        return n.Attributes.GetNamedItem("typeParam2").Value;

                    if (n.Attributes.GetNamedItem("typeparam2") != null)
                        return n.Attributes.GetNamedItem("typeparam2").Value;
                }
            }
            
            return null;
        }
    }
}
