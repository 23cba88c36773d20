using System.Globalization;

namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// A grid column of numbers kept within Minimum..Maximum: a typed value outside is clamped, one
	/// that is no number is refused.
	/// </summary>
	public class DataGridViewNumericUpDownColumn : DataGridViewColumn
	{
		public DataGridViewNumericUpDownColumn() : base(new NumericCell())
		{
			ValueType = typeof(decimal);
		}

		public decimal Minimum { get; set; }
		public decimal Maximum { get; set; } = 100;
		public decimal Increment { get; set; } = 1;

		private class NumericCell : DataGridViewTextBoxCell
		{
			public override Type ValueType => typeof(decimal);

			public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
			{
				var column = (DataGridViewNumericUpDownColumn)OwningColumn;
				if (!decimal.TryParse(Convert.ToString(formattedValue), NumberStyles.Number, CultureInfo.CurrentCulture, out decimal value))
					throw new FormatException($"'{formattedValue}' is no number");
				return Math.Max(column.Minimum, Math.Min(column.Maximum, value));
			}
		}
	}
}
