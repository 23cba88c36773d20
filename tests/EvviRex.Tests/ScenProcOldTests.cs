using System.Reflection;
using System.Windows.Forms;
using EvviRex.scenProc;
using Xunit;

namespace EvviRex.Tests;

public class ScenProcOldTests
{
    /// <summary>
    /// Reads a private instance field by name.
    /// </summary>
    private static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    /// <summary>Area mode: one /run line per terrain tile (LOD 8: 0.46875 x 0.3515625 degrees), each with its own log.</summary>
    [Fact]
    public void BatchRunGeneratorWritesOneRunLinePerTile()
    {
        string bat = Path.GetTempFileName();
        using (var form = new BatchRunGenerator())
        {
            Field<TextBox>(form, "txtSPCFile").Text = "a.spc";
            Field<CheckBox>(form, "chkLogFiles").Checked = true;
            Field<TextBox>(form, "txtLogFileFolder").Text = "logs";
            Field<ComboBox>(form, "cmbTerrainLOD").SelectedItem = 8;
            // Rows snap to multiples of 0.3515625 from 0. Latitudes 0.1 and 0.5 fall into rows [0,
            // 0.3515625) and [0.3515625, 0.703125), and the whole longitude range fits one column
            // [0, 0.46875). This gives two lines.
            Field<NumericUpDown>(form, "txtMinLat").Value = 0.1m;
            Field<NumericUpDown>(form, "txtMaxLat").Value = 0.5m;
            Field<NumericUpDown>(form, "txtMinLon").Value = 0;
            Field<NumericUpDown>(form, "txtMaxLon").Value = 0.4m;
            var writer = new StreamWriter(bat);
            // WriteBATArea writes to this private writer, so it is set directly instead of
            // choosing a file in a dialog.
            form.GetType().GetField("batFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, writer);
            form.GetType().GetMethod("WriteBATArea", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            // Closing flushes the writer before the file is read.
            writer.Close();
        }
        string[] lines = File.ReadAllLines(bat);
        File.Delete(bat);
        // Each line runs the same executable on the script with its own numbered log, followed by
        // lonmin;lonmax;latmin;latmax of the tile.
        string run = $"\"{Application.ExecutablePath}\" \"a.spc\" /run /log \"logs\\";
        Assert.Equal(new[] { run + "0.log\" 0;0.46875;0;0.3515625", run + "1.log\" 0;0.46875;0.3515625;0.703125" }, lines);
    }
}
