/*
 * Loads a texture filter chain from the .tfc file named first and saves it to the .tf2 path named
 * second.
 */
using System;
using System.IO;
using static System.Console;
using EvviRex.scenProc.DataModel;
using TextureFilter = EvviRex.scenProc.DataModel.TextureFilter;

namespace tfc_to_tf2 {
  class Program {
    static public void Main(string[] args) {
      // Extensions are lowercased before comparing, so "IN.TFC" passes; otherwise usage is printed
      // and nothing is written.
      if (args.Length != 2 ||
          Path.GetExtension(args[0]).ToLower() != ".tfc" ||
          Path.GetExtension(args[1]).ToLower() != ".tf2") {
        WriteLine("Usage: tfc_to_tf2 <in.tfc> <out.tf2>");
        return;
      }
      var tfc = TextureFilter.TextureFilterChain.Load(args[0], true, "");
      tfc.Save(args[1]);
    }
  }
}
