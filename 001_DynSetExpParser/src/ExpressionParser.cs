using System.Collections.Generic;

namespace DynSetExpParser
{
    /// <summary>
    /// Explicit values start at zero, so a default-initialized nodExp reads as YT_DYN_OPERAND.
    /// </summary>
    public enum DynExpOperator //列出所有運算子
    {
        YT_DYN_OPERAND = 0,	// YDynSet immediately
        YT_DYN_NOT = 1,  //  ~ 
        YT_DYN_MIDKH = 2,	// [ ] 
        YT_DYN_DKH = 3,	//  ( ) 
        YT_DYN_SEMI = 4,  //  , 進行逗號分組
        YT_DYN_PRE = 5,	//  /* 含有/，但是不為 M*，  前作用 */
        YT_DYN_PLUS = 6,	//  *	punctuation{'*', '+'}
    }

    /// <summary>
    /// Struct copies share the same List reference, so changes through one copy show in all copies;
    /// the field is null until a list is assigned.
    /// </summary>
    internal struct ParserSparePartData
    {
        public List<string> ltMainPartList;
    }

    public struct YtCutSetListData
    {
        public List<string> stlElemList;
    }

    public struct nodExp
    {
        public DynExpOperator nOperator;  // 運算子
        public string sOperator;		    // A:B
        public string sOperand;		//運算子內容 
        public string sSimpleName;
    }
}
