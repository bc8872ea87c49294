// Stand-in for the results-database data-source library that the Pims*DataSrc readers derive
// from (the namespace and spellings are the ones src/ uses). The host's results database is an
// SQLite file here, reached through Mono.Data.Sqlite.
using System.Data;
using Mono.Data.Sqlite;

namespace AspenPimsDataSource
{
    public abstract class AbsractDataObjectFactory
    {
        public abstract IDbConnection CreateDbConnection(string connectionString);
    }

    public class OleDbDataObjectFactory : AbsractDataObjectFactory
    {
        /// <summary>
        /// An unopened connection; the connection string is passed on as given
        /// ("Data Source=file").
        /// </summary>
        public override IDbConnection CreateDbConnection(string connectionString)
        {
            return new SqliteConnection(connectionString);
        }
    }

    /// <summary>
    /// Runs a reader's select statement on an opened connection and keeps the rows.
    /// </summary>
    public abstract class AbstractPimsDataSrc
    {
        private IDbConnection m_Connection;
        private DataTable m_Data = new DataTable();

        protected AbstractPimsDataSrc(AbsractDataObjectFactory dataObjectFactory, IDbConnection dbConnection)
        {
            m_Connection = dbConnection;
        }

        public abstract string GetSelectSQL();

        public abstract string GetTableName();

        public void ReadData()
        {
            m_Data = new DataTable(GetTableName());
            using (IDbCommand command = m_Connection.CreateCommand())
            {
                command.CommandText = GetSelectSQL();
                using (IDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        m_Data.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    }
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        m_Data.Rows.Add(values);
                    }
                }
            }
        }

        public DataTable GetDataTable()
        {
            return m_Data;
        }
    }
}
