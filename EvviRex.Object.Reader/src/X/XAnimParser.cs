/*
 * Reads animations from an XML file and groups them by the `partName` of each `AnimStream`. Each
 * `AnimStream` under an `Anim` element becomes one `Animation`, named after the `Anim` and typed
 * by its own `name` attribute. Each `Keyframe` of type `Vector` becomes a translation key, and
 * each of type `Quaternion` becomes a rotation key. Keyframes of any other type are skipped. Any
 * exception ends parsing, sets `Error`, and returns what was gathered up to that point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.Reader.X;

public class XAnimParser
{
    public bool Error { get; set; }

    public Dictionary<string, List<Animation>> Parse(string filename)
    {
        Dictionary<string, List<Animation>> rValue = new Dictionary<string, List<Animation>>();
        Error = false;
        try
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(filename);
            foreach (XmlNode anim in xDoc.DocumentElement.SelectNodes("Anim"))
            {
                string animName = anim.Attributes.GetNamedItem("name").Value;
                foreach (XmlNode animStream in anim.SelectNodes("AnimStream"))
                {
                    string frame = animStream.Attributes.GetNamedItem("partName").Value;
                    // The stream's `length` attribute becomes the length of every animation built
                    // from this stream.
                    double length = Converter.ToDouble(animStream.Attributes.GetNamedItem("length").Value, 0.0, true);
                    Animation animation = new Animation();
                    animation.Name = animName;
                    animation.Length = length;
                    // `Enum.Parse` is case-sensitive here, so a stream name that matches no
                    // `AnimationType` member throws and ends the whole parse.
                    animation.Type = (AnimationType)Enum.Parse(typeof(AnimationType),
                        animStream.Attributes.GetNamedItem("name").Value);

                    // The list is created before any keys are read, so a part whose streams all
                    // lack usable keys still maps to an empty list.
                    if (!rValue.ContainsKey(frame))
                        rValue.Add(frame, new List<Animation>());
                    foreach (XmlNode key in animStream.SelectNodes("Keyframe"))
                    {
                        // Uses the invariant culture, so a time such as "0.5" parses the same
                        // whatever the machine's locale.
                        double keyTime = Convert.ToDouble(key.Attributes.GetNamedItem("time").Value, CultureInfo.InvariantCulture);
                        string type = key.Attributes.GetNamedItem("type").Value;
                        // For example, data "1;2;3" on a `Vector` key gives x=1, y=2, z=3. Fewer
                        // parts than the key type needs throws an index error, which the catch
                        // turns into `Error`.
                        string[] data = key.Attributes.GetNamedItem("data").Value.Split(';');
                        AnimationKey aKey;
                        if (type == "Vector")
                        {
                            aKey = new AnimationKeyTranslation(keyTime,
                                Converter.ToDouble(data[0], 0.0, true),
                                Converter.ToDouble(data[1], 0.0, true),
                                Converter.ToDouble(data[2], 0.0, true));
                            animation.AddKey(aKey, true);
                        }
                        else if (type == "Quaternion")
                        {
                            aKey = new AnimationKeyRotation(keyTime,
                                Converter.ToDouble(data[0], 0.0, true),
                                Converter.ToDouble(data[1], 0.0, true),
                                Converter.ToDouble(data[2], 0.0, true),
                                Converter.ToDouble(data[3], 0.0, true));
                            animation.AddKey(aKey, true);
                        }
                    }

                    // Only streams that produced at least one key are kept.
                    if (animation.Keys.Count > 0)
                        rValue[frame].Add(animation);
                }
            }
        }
        catch
        {
            Error = true;
        }

        return rValue;
    }
}
