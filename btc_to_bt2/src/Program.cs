/*
 * Converts the file named by the first argument to the file named by the second, using
 * Building.TextureConfiguration's Load followed by Save.
 */
using System.IO;
using Building = EvviRex.Object.Processor.Building;

namespace btc_to_bt2 {
    internal class Program {
        public static void Main(string[] args) {
            // Extensions are lowercased before comparing, so "IN.BTC" passes; any other argument
            // count or extension prints usage and exits.
            if (args.Length != 2 || Path.GetExtension(args[0]).ToLower() != ".btc" || Path.GetExtension(args[1]).ToLower() != ".bt2") {
                System.Console.WriteLine("Usage: btc_to_bt2 <in.btc> <out.bt2>");

                return;
            }

            Building.TextureConfiguration.Load(args[0]).Save(args[1]);
        }
    }
}
