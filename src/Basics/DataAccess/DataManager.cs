using System;

namespace Brisalin.LANLEVO.PRD.Basics.DataAccess
{
    /// <summary>
    /// 数据库连接设定
    /// </summary>
    public static class DataManager
    {
        /// <summary>
        /// The environment variable TAT_CONNECTION_STRING, else the local database that db/setup.sh makes.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                return Environment.GetEnvironmentVariable("TAT_CONNECTION_STRING")
                    ?? "Host=127.0.0.1;Port=5432;Database=tat;Username=tat;Password=tat";
            }
        }

        public static DataBaseType WarehouseDatabaseType
        {
            get { return DataBaseType.Oracle; }
        }
    }
}
