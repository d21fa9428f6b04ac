/*
 * Bundles a connection, its transaction and the DataSet used with them, so they travel together as
 * one value.
 */
using System.Data;

namespace Lornerel.Dali
{
	internal class ConnectionInfo
	{
		internal IDbConnection Connection;
		internal IDbTransaction Transaction;
		internal DataSet DataSet;

		internal ConnectionInfo(IDbConnection connection, IDbTransaction transaction, DataSet dataSet)
		{
			this.Connection = connection;
			this.Transaction = transaction;
			this.DataSet = dataSet;
		}
	}
}
