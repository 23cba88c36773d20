/*
 * Rewrites raw model XML text so XmlDocument can load it; ModelXmlReader.GetDummyXml applies these
 * passes in the order they appear here.
 */
using System.Text.RegularExpressions;

namespace EvviRex.Object.Reader.Mdl_Bgl;

public static class ModelXmlFixer {
    /// <summary>
    /// The Dummy wrapper makes ModelInfo a child of DocumentElement, which is where the reader
    /// looks it up.
    /// </summary>
    public static string EnsureOneRoot(string xmlString) {
        if (xmlString.Contains("<ModelInfo")) {
            xmlString = xmlString.Replace("<ModelInfo", "<Dummy><ModelInfo");
            xmlString += "</Dummy>";
        }

        return xmlString;
    }

    /// <summary>
    /// Attributes inside a tag are rewritten too, so &lt;A#B x="1#2"&gt; becomes &lt;A_HT_B
    /// x="1_HT_2"&gt;.
    /// </summary>
    public static string ReplaceIllegalTagNames(string xml) {
        return Regex.Replace(xml, "<[^<>]*>",
            m => { return m.Value.Contains('#') ? m.Value.Replace("#", "_HT_") : m.Value; });
    }

    public static string ReplaceCommonMistakes(string xml) {
        // Order matters here: if "& " ran first, "&& " would end up as "&amp;&amp;amp; ".
        xml = xml.Replace("&&", "&amp;&amp;");
        xml = xml.Replace("& ", "&amp; ");

        return xml;
    }

    public static string FixStartEndTagInconsistencies(string xml) {
        var tagStack = new Stack<string>();

        var pattern = @"<(/?)([a-zA-Z0-9_.:-]+)(?:[^<>/]|/(?!>))*(/?)>";
        var evaluator = new MatchEvaluator(match => {
            var originalTag = match.Value;
            var isClosingTag = match.Groups[1].Value == "/";
            var tagName = match.Groups[2].Value;
            var isSelfClosing = match.Groups[3].Value == "/";
            if (isSelfClosing)
                return originalTag;

            // Each closing tag pops one name and is replaced when the names differ, so <a><b></a>
            // becomes <a><b></b>; closing tags on an empty stack pass through unchanged.
            if (!isClosingTag) {
                tagStack.Push(tagName);
            } else if (tagStack.Count > 0) {
                var expectedOpeningTag = tagStack.Pop();
                if (expectedOpeningTag != tagName) return $"</{expectedOpeningTag}>";
            }

            return originalTag;
        });

        return Regex.Replace(xml, pattern, evaluator, RegexOptions.Singleline);
    }
}
