namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Элемент условия where
    /// </summary>
    public abstract class SQLQueryWhereElement
    {
        public abstract string ToSQL();
    }
}
