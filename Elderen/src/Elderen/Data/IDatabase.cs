using System.Data;
using System.Data.Common;

namespace Elderen.Data
{
    /// <summary>
    /// A database the DatabaseExtensions run commands and stored procedures against.
    /// </summary>
    public interface IDatabase
    {
        DbCommand GetStoredProcCommand(string storedProcedureName);
        void AddInParameter(DbCommand command, string name, DbType dbType, object value);
        IDataReader ExecuteReader(DbCommand command);
        IDataReader ExecuteReader(CommandType commandType, string commandText);
    }
}
