/*
 * Supplies NHibernate with SQLite connections and commands, with @-prefixed named parameters and
 * no multiple open readers. Each connection gets a handler that turns on foreign-key enforcement
 * when it opens. Parameters of the hierarchy type shared with the dialect are bound as strings.
 */
using System;
using System.Data;

using System.Data.Common;

using System.Data.SQLite;

using NHibernate.SqlTypes;

namespace NHibernate.Driver
{
    public sealed class CustomSQLiteDataDriver : DriverBase
    {
        /// <summary>
        /// Must match the dialect's value, or such parameters fall through to base initialization.
        /// </summary>
        private const DbType HierarchyIdDbType = (DbType)1000;

        public override DbConnection CreateConnection()
        {
            DbConnection connection = new SQLiteConnection();

            // The handler is attached before the caller can open the connection, so the first open
            // is also caught.
            connection.StateChange += Connection_StateChange;

            return connection;
        }

        public override DbCommand CreateCommand()
        {
            return new SQLiteCommand();
        }

        protected override void InitializeParameter(DbParameter dbParam, string name, SqlType sqlType)
        {
            if (sqlType.DbType == HierarchyIdDbType)
            {
                // Throws InvalidCastException if NHibernate passes a parameter that isn't a
                // SQLiteParameter.
                SQLiteParameter parameter = (SQLiteParameter)dbParam;

                parameter.ParameterName = FormatNameForParameter(name);
                // Sent as text because SQLite has no hierarchy type.
                parameter.DbType        = DbType.String;
            }
            else
            {
                base.InitializeParameter(dbParam, name, sqlType);
            }
        }

        public override bool UseNamedPrefixInSql
        {
            get { return true; }
        }

        public override bool UseNamedPrefixInParameter
        {
            get { return true; }
        }

        public override string NamedPrefix
        {
            get { return "@"; }
        }

        public override bool SupportsMultipleOpenReaders
        {
            get { return false; }
        }

        private static void Connection_StateChange(object sender, StateChangeEventArgs e)
        {
            // SQLite keeps foreign-key enforcement off until each connection enables it, so it is
            // set again on every reopen.
            if (e.OriginalState == ConnectionState.Broken || e.OriginalState == ConnectionState.Closed || e.OriginalState == ConnectionState.Connecting)
            {
                if (e.CurrentState == ConnectionState.Open)
                {
                    using (DbCommand pragCommand = ((DbConnection)sender).CreateCommand())
                    {
                        pragCommand.CommandText = "PRAGMA foreign_keys = ON";
                        pragCommand.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
