using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
	// Интерфейс для доступа к данным
	public interface IDataLibraryAccess
	{
		// Доступ к данным
		SimpleDataAdapter DataAdapter { get; }
	}
}
