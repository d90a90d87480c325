namespace Brisalin.LANLEVO.PRD.Basics.BaseResources
{
    /// <summary>
    /// 共通消息。{0} is the object, {1} the action.
    /// </summary>
    public static class Messages
    {
        public const string MSG_CMN_I001 = "{0}{1}成功。";

        public const string MSG_CMN_I002 = "没有取得有效数据。";

        public const string MSG_CMN_W001 = "{0}{1}失败，数据不存在或已被他人修改。";
    }
}
