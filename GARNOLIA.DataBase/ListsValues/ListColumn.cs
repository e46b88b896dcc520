namespace GARNOLIA.DataBase.ListsValues
{
	/// <summary>
	/// Столбец таблицы; столбцы равны, если равны их имена.
	/// </summary>
	public class ListColumn
	{
		public ListColumn(string name)
		{
			Name = name;
		}

		public string Name { get; set; }

		public override bool Equals(object obj)
		{
			ListColumn column = obj as ListColumn;
			return column != null && column.Name == Name;
		}

		public override int GetHashCode()
		{
			return Name == null ? 0 : Name.GetHashCode();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
