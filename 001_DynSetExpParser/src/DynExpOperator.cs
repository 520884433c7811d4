namespace DynSetExpParser
{
    /// <summary>
    /// 集合运算类型
    /// </summary>
    public enum DynExpOperator
    {
        YT_DYN_OPERAND,             // 操作数
        YT_DYN_DKH,                 // 大括号
        YT_DYN_MIDKH,               // 中括号
        YT_DYN_SEMI,                // 分号
        YT_DYN_PRE,                 // 小于号
        YT_DYN_PLUS                 // 加号
    }
}
