/*
 * Pairs one stored value with its column; ToString yields an empty string when the value is null.
 */
namespace GARNOLIA.DataBase.ListsValues
{
	public class ListValue
	{
		public ListValue(object value, ListColumn column)
		{
			Value = value;
			Column = column;
		}

		public object Value { get; set; }

		public ListColumn Column { get; set; }

		public override string ToString()
		{
			if (Value == null)
			{
				return string.Empty;
			}
			return Value.ToString();
		}
	}
}
