// Stand-in for the data-table join helper of the shared utility library that PimsDataSrc.cs
// names.
using System.Collections.Generic;
using System.Data;

namespace Belnelia.SupplyChain.DotNet.Util
{
    public static class DtJoinHelper
    {
        /// <summary>
        /// Adds the listed columns of source to target and fills them on each target row from the
        /// first source row with the same key value; rows without a match stay empty.
        /// </summary>
        public static void JoinDataTable(string tableName, string keyColumn, List<string> columns, DataTable source, ref DataTable target)
        {
            foreach (string column in columns)
            {
                if (!target.Columns.Contains(column))
                {
                    target.Columns.Add(column, source.Columns[column].DataType);
                }
            }
            foreach (DataRow targetRow in target.Rows)
            {
                foreach (DataRow sourceRow in source.Rows)
                {
                    if (sourceRow[keyColumn].ToString() == targetRow[keyColumn].ToString())
                    {
                        foreach (string column in columns)
                        {
                            targetRow[column] = sourceRow[column];
                        }
                        break;
                    }
                }
            }
        }
    }
}
