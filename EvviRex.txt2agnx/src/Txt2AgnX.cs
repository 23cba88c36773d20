/*
 * Command-line entry that parses a text file into an AgnTile and has AgnEncoderX write it into an
 * existing folder. Checks run in order (argument count, input file, folder); a failed check prints
 * a message and returns before any parsing.
 */
using EvviRex.Autogen;
using System;
using System.IO;

namespace EvviRex.txt2agnx
{
    internal static class Txt2AgnX
    {
        static void Main(string[] args)
        {
            // Any count other than exactly two prints usage and exits.
            if (args.Length != 2)
            {
                PrintUsageInformation();
                return;
            }

            var txtPath = args[0];
            var outputPath = args[1];

            if (!File.Exists(txtPath))
            {
                Console.WriteLine("Failed to open file: " + txtPath);
                return;
            }

            // The output folder is never created here and must already exist.
            if (!Directory.Exists(outputPath))
            {
                Console.WriteLine("Output folder doesn't exist: " + outputPath);
                return;
            }

            AgnTile tile = AgnTile.ParseTXT(txtPath);
            CompileAGN(outputPath, tile);
        }

        static void PrintUsageInformation()
        {
            Console.WriteLine("txt2agnx by Sample Author");
            Console.WriteLine("Compiles TXT made with agn2txt into AGN file");
            Console.WriteLine("Usage: txt2agnx <txtfile> <agnfolder>");
        }

        static void CompileAGN(string folder, AgnTile tile)
        {
            new AgnEncoderX().Encode(tile, folder);
        }
    }
}
