// Stand-in for Oracle's ODP.NET client (Oracle.DataAccess.Client), which NuGet does not serve: the
// parameter types that the library binds. The stand-in hands the work to PostgreSQL through Npgsql.
namespace Oracle.DataAccess.Client
{
    public enum OracleDbType
    {
        Int32,
        Decimal,
        Double,
        Date,
        TimeStamp,
        Varchar2,
        NVarchar2,
        RefCursor
    }
}
