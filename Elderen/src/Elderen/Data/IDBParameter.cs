using System.Data;

namespace Elderen.Data
{
    /// <summary>
    /// A named, typed input parameter of a stored procedure call.
    /// </summary>
    public interface IDBParameter
    {
        string Name { get; }
        DbType DbType { get; }
        object Value { get; }
    }
}
