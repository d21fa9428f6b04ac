using System;
using System.Data;

namespace Lornerel.Dali
{
    /// <summary>
    /// Static factory class that is used to create instance of <c>IDataManager</c> object.
    /// </summary>
    [Obsolete("This class is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
    public sealed class DataManagerFactory
    {
        /// <summary>
        /// Declared private to prevent accidental instantiation.
        /// </summary>
        private DataManagerFactory()
        {
        }

        /// <summary>
        /// Creates an instance of the <c>DataManager</c> that wraps specified connection string.
        /// </summary>
        /// <param name="connectString">The connection string to connect to data source.</param>
        /// <returns>The data manager object created.</returns>
        [Obsolete("This method is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
        public static IDataManager CreateDataManager(string connectString)
        {
            // The attribute is set with error true, so any call fails at compile time with the
            // message above. This body never runs in compiled callers; the null only satisfies the
            // return type.
            return null;
        }

        /// <summary>
        /// Creates an instance of the <c>DataManager</c> that wraps specified connection string.
        /// </summary>
        /// <param name="connectString">The connection string to connect to data source.</param>
        /// <param name="options">The options to be set to the data manager.</param>
        /// <returns>The data manager object created.</returns>
        [Obsolete("This method is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
        public static IDataManager CreateDataManager(string connectString, DataManagerOptions options)
        {
            // Never reached by compiled callers. The options argument is ignored and no data
            // manager is built.
            return null;
        }

        /// <summary>
        /// Creates an instance of the <c>DataManager</c> that wraps specified connection string.
        /// </summary>
        /// <param name="provider">The data provider type.</param>
        /// <param name="connectString">The connection string to connect to data source.</param>
        /// <returns>The data manager object created.</returns>
        [Obsolete("This method is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
        public static IDataManager CreateDataManager(DataProvider provider, string connectString)
        {
            // Never reached by compiled callers. The provider choice is ignored. The attribute
            // message names the DataManager constructors as the route to use instead.
            return null;
        }

        /// <summary>
        /// Creates an instance of the <c>DataManager</c> that wraps specified connection string.
        /// </summary>
        /// <param name="provider">The data provider type.</param>
        /// <param name="connectString">The connection string to connect to data source.</param>
        /// <param name="options">The options to be set to the data manager.</param>
        /// <returns>The data manager object created.</returns>
        [Obsolete("This method is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
        public static IDataManager CreateDataManager(DataProvider provider, string connectString, DataManagerOptions options)
        {
            // Never reached by compiled callers. None of the provider, connection string or
            // options are used.
            return null;
        }

        /// <summary>
        /// Creates an instance of the <c>DataManager</c> that wraps specified connection.
        /// </summary>
        /// <param name="connection">An instance of the connection to wrap.</param>
        /// <returns>The data manager object created.</returns>
        [Obsolete("This method is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
        public static IDataManager CreateDataManager(System.Data.IDbConnection connection)
        {
            // Never reached by compiled callers. The passed connection is neither opened, closed
            // nor kept, so the caller still owns it.
            return null;
        }

        /// <summary>
        /// Creates an instance of the <c>DataManager</c> that wraps specified connection.
        /// </summary>
        /// <param name="connection">An instance of the connection to wrap.</param>
        /// <param name="options">The options to be set to the data manager.</param>
        /// <returns>The data manager object created.</returns>
        [Obsolete("This method is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
        public static IDataManager CreateDataManager(System.Data.IDbConnection connection, DataManagerOptions options)
        {
            // Never reached by compiled callers. The connection is not touched and stays owned by
            // the caller, and the options are ignored.
            return null;
        }

        /// <summary>
        /// Creates an instance of the <c>DataManager</c> that wraps specified dataset.
        /// </summary>
        /// <param name="dataSet">An instance of the dataset to wrap.</param>
        /// <returns>The data manager object created.</returns>
        [Obsolete("This method is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
        public static IDataManager CreateDataManager(System.Data.DataSet dataSet)
        {
            // Never reached by compiled callers. The dataset is not read or changed.
            return null;
        }

        /// <summary>
        /// Creates an instance of the <c>DataManager</c> that wraps specified dataset.
        /// </summary>
        /// <param name="dataSet">An instance of the dataset to wrap.</param>
        /// <param name="options">The options to be set to the data manager.</param>
        /// <returns>The data manager object created.</returns>
        [Obsolete("This method is no longer needed nor supported. Use the constructors in DataManager directly instead.", true)]
        public static IDataManager CreateDataManager(System.Data.DataSet dataSet, DataManagerOptions options)
        {
            // Never reached by compiled callers. The dataset and options are ignored, and the
            // result is always null.
            return null;
        }
    }
}
