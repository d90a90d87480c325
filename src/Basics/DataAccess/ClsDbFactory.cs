/*
 * Builds the connection objects that the logic layer uses. Neither method reads dataBaseType, so
 * each call returns a new Oracle object on its own new connection.
 */
namespace Brisalin.LANLEVO.PRD.Basics.DataAccess
{
    /// <summary>
    /// 数据库访问对象工厂
    /// </summary>
    public static class ClsDbFactory
    {
        public static IDBConnection CreateDBConnection(DataBaseType dataBaseType, string connectionString)
        {
            return new OracleDBConnection(connectionString);
        }

        public static IDBTransaction CreateDBTransaction(DataBaseType dataBaseType, string connectionString)
        {
            return new OracleDBTransaction(connectionString);
        }
    }
}
