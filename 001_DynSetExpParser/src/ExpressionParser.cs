/*
 * Plain data structs with no behavior: two wrap a string list each, and nodExp holds an operator
 * value with its text, operand and simple name.
 */
using System.Collections.Generic;

namespace DynSetExpParser
{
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
