/*
 * Takes exactly one file path on the command line, decodes that file with AgnDecoder and writes
 * the result to the console; otherwise it prints usage or a failure message.
 */
using System;
using System.IO;
using EvviRex.Autogen;

namespace EvviRex.agn2txt;

internal static class Agn2Txt
{

    private static void Main(string[] args)
    {
        // Any argument count other than one prints usage and exits without decoding.
        if (args.Length != 1)
        {
            PrintUsageInformation();
            return;
        }
        string filename = args[0];
        DecodeAGN(filename);
    }

    private static void PrintUsageInformation()
    {
        Console.WriteLine("agn2txt by Jan Smit");
        Console.WriteLine("Dumps AGN files to readable text");
        Console.WriteLine("Usage: agn2txt <agnfile>");
    }

    private static void DecodeAGN(string filename)
    {
        if (File.Exists(filename))
        {
            var agnObject = new AgnDecoder().Decode(filename);
            // When Decode returns null, nothing is written.
            agnObject?.WriteToConsole();
        }
        else
        {
            Console.WriteLine($"Failed to open file: {filename}");
        }
    }

}
