namespace GARNOLIA.DataBase.ListsValues
{
	public class ListValue
	{
		public ListValue(object listValue, ListColumn column)
		{
			Value = listValue;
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
