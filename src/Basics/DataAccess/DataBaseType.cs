namespace Brisalin.LANLEVO.PRD.Basics.DataAccess
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DataBaseType
    {
        Oracle
    }
}
