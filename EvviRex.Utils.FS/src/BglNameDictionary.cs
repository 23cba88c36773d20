/*
 * Builds a GUID-to-name lookup from a text file stored beside a bgl file: FindNameTxt locates the
 * file, StartsWithGuid selects entry lines, and ReadNameDict splits each one and passes the GUID
 * text through GuidConverter.FS2004toFSX before keying it. A missing file or any exception still
 * ends in a returned, possibly partial, dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Utils.FS;

/// <summary>
/// It represents ths file dictionary associated with one bgl-file.
/// </summary>
public static class BglNameDictionary
{
    public static Dictionary<Guid, string> ReadNameDict(string bglFileName)
    {
        Dictionary<Guid, string> nameDictionaryByGuid = new();

        try
        {
            string? fileName = FindNameTxt(bglFileName);
            if (fileName == null)
            {
                return nameDictionaryByGuid;
            }

            StreamReader srd = new StreamReader(fileName);
            while (!srd.EndOfStream)
            {
                string line = srd.ReadLine()!;
                if (line != null)
                {
                    line = line.Trim();
                    if (StartsWithGuid(line))
                    {
                        // Example: '0123456789ABCDEF0123456789ABCDEF Main hangar' gives the first
                        // 32 characters as the GUID text and 'Main hangar' as the value; TryAdd
                        // keeps the first name when a GUID repeats.
                        int i = line.IndexOf(' ');
                        string guidString = line.Substring(0, i);
                        string value = line.Substring(i + 1);
                        Guid key = new Guid(GuidConverter.FS2004toFSX(guidString));
                        _ = nameDictionaryByGuid.TryAdd(key, value);
                    }
                }
            }
            srd.Close();
        }
        catch
        {
        }

        return nameDictionaryByGuid;
    }

    private static bool StartsWithGuid(string line)
    {
        string uline = line.ToUpper();
        // A line needs more than 32 characters so a name can follow the hex digits, and a leading
        // '#' marks a comment line.
        if (uline.Length <= 32 || line.StartsWith('#'))
        {
            return false;
        }

        // Check first 32 characters are digits or A..F
        for (int i = 0; i < 32; i++)
        {
            if ((uline[i] < '0' || uline[i] >= ':') && (uline[i] < 'A' || uline[i] >= 'G'))
            {
                return false;
            }
        }

        return true;
    }

    private static string? FindNameTxt(string filename)
    {
        string path = Path.ChangeExtension(filename, ".txt");
        if (File.Exists(path))
        {
            return path;
        }

        // The replacement covers the whole path, directories included, so 'my dir\a b.txt' is also
        // tried as 'my+dir\a+b.txt'.
        string secondPath = path.Replace(' ', '+');
        if (File.Exists(secondPath))
        {
            return secondPath;
        }

        return null;
    }
}
