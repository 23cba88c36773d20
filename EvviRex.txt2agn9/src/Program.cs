/*
 * Command-line entry point that expects two arguments, a text file and an output folder, and stops
 * with a message if either is missing. It then parses the text file into an AgnTile and passes
 * that tile, with the folder, to AgnEncoder9.Encode.
 */
using System;
using System.IO;
using EvviRex.Autogen;

namespace EvviRex.txt2agn9
{
    /// <summary>
    /// Program starting
    /// </summary>
    static class Txt2Agn9
    {
        /// <summary>
        /// Main program execution
        /// </summary>
        static void Main(string[] args)
        {
            // Exactly two arguments are required; any other count prints usage and exits before
            // any file is checked.
            if (args.Length != 2)
            {
                PrintUsageInformation();
                return;
            }

            string inputFileName = args[0];
            string outputFolder = args[1];

            if (!File.Exists(inputFileName))
            {
                Console.WriteLine("Failed to open file: " + inputFileName);
                return;
            }

            if (!Directory.Exists(outputFolder))
            {
                Console.WriteLine("Output folder doesn't exist: " + outputFolder);
                return;
            }

            // ParseTXT returns a nullable tile, which is passed on without a null check.
            AgnTile? tile = AgnTile.ParseTXT(inputFileName);
            CompileAGN(outputFolder, tile);
        }

        /// <summary>
        /// Print usage information
        /// </summary>
        static void PrintUsageInformation()
        {
            Console.WriteLine("txt2agn9 by Pieter Vandermolen");
            Console.WriteLine("Compiles TXT made with agn2txt into AGN file");
            Console.WriteLine("Usage: txt2agn9 <txtfile> <agnfolder>");
        }

        static void CompileAGN(string folder, AgnTile? tile)
        {
            new AgnEncoder9().Encode(tile, folder);
        }
    }
}
