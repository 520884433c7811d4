/*
 * Parses a set expression of operands joined by '+', '<' and ';' and grouped with '[]' or '{}'
 * into a binary tree, then expands that tree into a '+'-separated list of '<'-ordered cut sets.
 * GetToken feeds a one-token lookahead, kept in m_sCurrToken, to a chain of recursive-descent
 * methods ordered from the loosest operator to the tightest: '+', then '<', then ';', then
 * brackets and operands. GetSeqCutSetStrFromBinTree walks the finished tree and, for each
 * operator, merges the strings of its children by interleaving or permuting their '<' sequences.
 * Operand strings are replaced through the table given to SetEventCodeNameTable, and '{}' groups
 * also read m_ltConvertedSparePartList. ChangeExpression must run before a tree exists; the string
 * overload of GetSeqCutSetListFromBinTree does the parse and the expansion in one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/* specificaion of exp
 * 
 * exp:
 * exp + exp
 * 
 * exp:
 * exp < exp
 * 
 * exp:
 * exp ; exp
 *
 * exp:
 * [ exp ]
 * { exp }
 *
 * exp:
 * Yt.....
 * 
 */

namespace DynSetExpParser
{
    /// <summary>
    /// 解析集合表达式类
    /// </summary>
    public class ExpParser
    {
        /// <summary>
        /// Input expression; ChangeExpression reads its tokens from this string.
        /// </summary>
        public string m_sExpStr = "";                   //原始集合表达式的字符串
        public string m_sProcessExpStr = "";            //相应零件名集合的集合表达式字符串
        public TreeNode<nodExp> m_tnExpTree = new TreeNode<nodExp>();    //集合表达式左右树
        /// <summary>
        /// Lines of the form 'key;value' that GetMainPartList scans. It must be assigned before
        /// GetMainPartList runs, which happens while a '{}' group is expanded, because that method
        /// iterates it directly.
        /// </summary>
        public List<string> m_ltConvertedSparePartList;
        /// <summary>
        /// Read position of GetToken; ChangeExpression resets it, so each parse starts at the
        /// beginning of m_sExpStr.
        /// </summary>
        private int m_nCurrStrIndex;
        /// <summary>
        /// One-token lookahead shared by all Parser* methods. Each method decides by reading it,
        /// and any method that consumes a token must store the next GetToken result here. An empty
        /// string means end of input.
        /// </summary>
        private string m_sCurrToken = "";
        /// <summary>
        /// Maps raw operand strings to replacement strings. Every lookup calls ContainsKey first,
        /// so unmapped operands pass through unchanged. SetEventCodeNameTable replaces the whole
        /// table.
        /// </summary>
        private Hashtable m_htBotEventCodeNameTalbe = new Hashtable();
        /// <summary>
        /// Cache from a name to a ParserSparePartData holding GetMainPartList's result, so each
        /// name is scanned only once. Nothing in the class clears it, so entries persist across
        /// parses on the same instance.
        /// </summary>
        private Hashtable m_htSparePartMainPartList = new Hashtable();
        /// <summary>
        /// 生成下一个Token
        /// </summary>
        /// <returns></returns>
        private string GetToken()
        {
            // Scans from m_nCurrStrIndex. Each of the nine characters ( ) ; [ + ] < { } is a
            // one-character token, and every other character, spaces included, extends an operand
            // run. Example: "Y1<Y2+[Y3]" yields "Y1", "<", "Y2", "+", "[", "Y3", "]", and then ""
            // once the index reaches the end.
            string sToken = "";
            int nExpStrLen = m_sExpStr.Length;
            char ch = ' ';
            int nOldCurrStrIndex = m_nCurrStrIndex;
            bool bFindEnd = false;
            // Once the index is past the end nothing is read and the empty string is returned,
            // which the parser treats as end of input.
            if (m_nCurrStrIndex < nExpStrLen)
            {
                while ((!bFindEnd))
                {
                    ch = m_sExpStr[m_nCurrStrIndex];
                    // Operator characters end a pending operand; a pending operand is returned and
                    // the index is left on the operator, so the operator is the next token.
                    if ((ch == '(') || (ch == ')') || (ch == ';') || (ch == '[') || (ch == '+'))
                    {
                        int nTokenLen = m_nCurrStrIndex - nOldCurrStrIndex;
                        if (nTokenLen > 0)
                        {
                            sToken = m_sExpStr.Substring(nOldCurrStrIndex, m_nCurrStrIndex - nOldCurrStrIndex);
                            break;
                        }
                        else
                        {
                            sToken = Convert.ToString(ch);
                            ++m_nCurrStrIndex;
                            break;
                        }
                    }
                    else if ((ch == ']') || (ch == '<') || (ch == '{') || (ch == '}'))
                    {
                        int nTokenLen = m_nCurrStrIndex - nOldCurrStrIndex;
                        if (nTokenLen > 0)
                        {
                            sToken = m_sExpStr.Substring(nOldCurrStrIndex, m_nCurrStrIndex - nOldCurrStrIndex);
                            break;
                        }
                        else
                        {
                            sToken = Convert.ToString(ch);
                            ++m_nCurrStrIndex;
                            break;
                        }
                    }

                    // Any other character just extends the operand.
                    ++m_nCurrStrIndex;
                    // At end of input, the trailing operand is returned.
                    if (m_nCurrStrIndex == nExpStrLen)
                    {
                        int nTokenLen = m_nCurrStrIndex - nOldCurrStrIndex;
                        if (nTokenLen > 0)
                        {
                            sToken = m_sExpStr.Substring(nOldCurrStrIndex, m_nCurrStrIndex - nOldCurrStrIndex);
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            return sToken;
        }
        /// <summary>
        /// 改变集合表达式的顺序
        /// </summary>
        /// <returns></returns>
        public int ChangeExpression()
        {
            // Always returns 0. Tokens left over when the top-level parse stops are ignored, so
            // "Y1]Y2" yields only the Y1 leaf.
            int nCode = 0;

            // Resetting the index before priming the lookahead lets one instance parse a new
            // m_sExpStr again and again.
            m_nCurrStrIndex = 0;
            string sToken = GetToken();
            m_sCurrToken = sToken;

            // Parsing starts at '+', the loosest operator, so "Y1<Y2+Y3" becomes +(<(Y1,Y2),Y3).
            m_tnExpTree = ParserPlusOperator();

            return nCode;
        }

        /// <summary>
        /// 解析加法运算符表达式
        /// </summary>
        /// <returns></returns>
        private TreeNode<nodExp> ParserPlusOperator()
        {
            // Builds a left-leaning chain, so "Y1+Y2+Y3" gives +(+(Y1,Y2),Y3). This method sets
            // uParent only on the left child; it does not touch the right subtree's uParent.
            TreeNode<nodExp> tnExpTree = null;

            // The left operand may come back null when the token is not an operand, and the loop
            // below then throws if an operator follows.
            TreeNode<nodExp> tnLeftSubTree = ParserPreOperator();
            tnExpTree = tnLeftSubTree;
            string sNextOper = m_sCurrToken;
            while (sNextOper == "+")
            {
                TreeNode<nodExp> tnPlusTree = new TreeNode<nodExp>();
                nodExp ndData = default(nodExp);
                ndData.nOperator = DynExpOperator.YT_DYN_PLUS;
                ndData.sOperator = "+";
                tnPlusTree.Data = ndData;

                tnLeftSubTree.uParent = tnPlusTree;
                tnPlusTree.LChild = tnLeftSubTree;

                // Consumes the '+' here, so the following token becomes the lookahead for the
                // right operand's parse.
                sNextOper = GetToken();
                m_sCurrToken = sNextOper;

                TreeNode<nodExp> tnRightSubTree = ParserPreOperator();
                tnPlusTree.RChild = tnRightSubTree;

                tnLeftSubTree = tnPlusTree;
                tnExpTree = tnLeftSubTree;

                // The right-hand parse has already moved m_sCurrToken past its operand, so this
                // picks up the operator that follows it.
                sNextOper = m_sCurrToken;
            }

            return tnExpTree;
        }

        /// <summary>
        /// 解析顺序运算符表达式
        /// </summary>
        /// <returns></returns>
        private TreeNode<nodExp> ParserPreOperator()
        {
            // Same left-associative pattern as ParserPlusOperator, one level tighter. '<' binds
            // more strongly than '+' and more loosely than ';', so "Y1;Y2<Y3" gives
            // <(;(Y1,Y2),Y3).
            TreeNode<nodExp> tnExpTree = null;

            TreeNode<nodExp> tnLeftSubTree = ParserSemiOperator();
            tnExpTree = tnLeftSubTree;
            string sNextOper = m_sCurrToken;
            while (sNextOper == "<")
            {
                TreeNode<nodExp> tnPreTree = new TreeNode<nodExp>();
                nodExp ndData = default(nodExp);
                ndData.nOperator = DynExpOperator.YT_DYN_PRE;
                ndData.sOperator = "<";
                tnPreTree.Data = ndData;

                tnLeftSubTree.uParent = tnPreTree;
                tnPreTree.LChild = tnLeftSubTree;

                sNextOper = GetToken();
                m_sCurrToken = sNextOper;

                TreeNode<nodExp> tnRightSubTree = ParserSemiOperator();
                tnPreTree.RChild = tnRightSubTree;

                tnLeftSubTree = tnPreTree;
                tnExpTree = tnLeftSubTree;

                sNextOper = m_sCurrToken;
            }

            return tnExpTree;
        }

        /// <summary>
        /// 解析分号表达式
        /// </summary>
        /// <returns></returns>
        private TreeNode<nodExp> ParserSemiOperator()
        {
            // Tightest binary operator. Its operands are brackets or single operands, so
            // "Y1;Y2;Y3" gives ;(;(Y1,Y2),Y3).
            TreeNode<nodExp> tnExpTree = null;

            TreeNode<nodExp> tnLeftSubTree = ParserMidKhOperator();
            tnExpTree = tnLeftSubTree;
            string sNextOper = m_sCurrToken;
            while (sNextOper == ";")
            {
                TreeNode<nodExp> tnSemiTree = new TreeNode<nodExp>();
                nodExp ndData = default(nodExp);
                ndData.nOperator = DynExpOperator.YT_DYN_SEMI;
                ndData.sOperator = ";";
                tnSemiTree.Data = ndData;

                tnLeftSubTree.uParent = tnSemiTree;
                tnSemiTree.LChild = tnLeftSubTree;

                sNextOper = GetToken();
                m_sCurrToken = sNextOper;

                TreeNode<nodExp> tnRightSubTree = ParserMidKhOperator();
                tnSemiTree.RChild = tnRightSubTree;

                tnLeftSubTree = tnSemiTree;
                tnExpTree = tnLeftSubTree;

                sNextOper = m_sCurrToken;
            }

            return tnExpTree;
        }

        /// <summary>
        /// 解析方括号和大括号运算符表达式
        /// </summary>
        /// <returns></returns>
        private TreeNode<nodExp> ParserMidKhOperator()
        {
            // Handles a bracketed group or, if the lookahead is not an opening bracket, a single
            // operand. The group's content is parsed from the '+' level again, so any expression
            // may sit inside brackets.
            TreeNode<nodExp> tnExpTree = null;

            TreeNode<nodExp> tnSubTreeOne;
            string sNextOper = m_sCurrToken;
            if ((sNextOper == "[") || (sNextOper == "{"))
            {
                // Skips the opening bracket before the content is parsed.
                sNextOper = GetToken();
                m_sCurrToken = sNextOper;
                tnSubTreeOne = ParserPlusOperator();

                TreeNode<nodExp> tnMidSemiTree = new TreeNode<nodExp>();
                nodExp ndData = default(nodExp);
                // The node kind comes from the closing token, not the opening one. "[Y1}" becomes
                // a '{}' node and "{Y1]" a '[]' node, and a group cut off by end of input becomes
                // '{}'.
                if (m_sCurrToken == "]")
                {
                    ndData.nOperator = DynExpOperator.YT_DYN_MIDKH;
                    ndData.sOperator = "[]";
                }
                else
                {
                    ndData.nOperator = DynExpOperator.YT_DYN_DKH;
                    ndData.sOperator = "{}";
                }
                tnMidSemiTree.Data = ndData;

                tnSubTreeOne.uParent = tnMidSemiTree;
                // The content hangs on RChild and LChild stays null; GetSeqCutSetStrFromBinTree
                // reads only RChild for both bracket kinds.
                tnMidSemiTree.RChild = tnSubTreeOne;

                tnExpTree = tnMidSemiTree;

                // Only a closing bracket is consumed here; any other token stays as the lookahead
                // for the caller.
                if ((m_sCurrToken == "]") || (m_sCurrToken == "}"))
                {
                    sNextOper = GetToken();
                    m_sCurrToken = sNextOper;
                }

            }
            else
            {
                tnExpTree = ParseOperand();
            }

            return tnExpTree;
        }

        /// <summary>
        /// 解析操作数
        /// </summary>
        /// <returns></returns>
        private TreeNode<nodExp> ParseOperand()
        {
            // Accepts a nonempty token that begins with 'Y' or '(' as a leaf. Any other token,
            // including an operator or the empty end-of-input token, gives null and is left
            // unconsumed.
            TreeNode<nodExp> tnOperand;
            string sToken = m_sCurrToken;
            int nTokenLen = sToken.Length;
            if (nTokenLen > 0)
            {
                char first = sToken[0];
                if (first == 'Y' || first == '(')
                {
                    tnOperand = new TreeNode<nodExp>();
                    nodExp ndData = default(nodExp);
                    ndData.nOperator = DynExpOperator.YT_DYN_OPERAND;
                    ndData.sOperand = sToken;
                    // Every leaf stores '@' as its operator text. Leaves are told apart by
                    // nOperator, which is what GetSeqCutSetStrFromBinTree switches on.
                    ndData.sOperator = "@";
                    tnOperand.Data = ndData;

                    sToken = GetToken();
                    m_sCurrToken = sToken;
                }
                else
                {
                    tnOperand = null;
                }
            }
            else
            {
                tnOperand = null;
            }

            return tnOperand;
        }

        /// <summary>
        /// 返回集合表达式的左右多叉树
        /// </summary>
        /// <returns></returns>
        public TreeNode<nodExp> GetExpTree()
        {
            // Returns the tree from the latest ChangeExpression, or the childless node created
            // with the instance if no parse has run.
            return m_tnExpTree;
        }
        /// <summary>
        /// 求出长结合表达式的所有阶层排列
        /// </summary>
        /// <param name="stOriElemList"></param>
        /// <param name="nStableIndex"></param>
        /// <param name="stlRightElemList"></param>
        /// <param name="nLastElemIndex"></param>
        /// <returns></returns>
        private List<YtCutSetListData> GetAllOrderList(List<string> stOriElemList, int nStableIndex, List<string> stlRightElemList, int nLastElemIndex)
        {
            // Recursive helper of Get54CombinCutSetStr that lists every merge of the right
            // sequence into stOriElemList, keeping the order of both. stOriElemList already holds
            // the right elements before nLastElemIndex, the latest of them at nStableIndex.
            // Element nLastElemIndex is inserted at each slot after that one, recursing for the
            // next element, and finally all remaining right elements are appended. Example:
            // [C,A,B], 0, [C,D], 1 gives [C,D,A,B], [C,A,D,B] and [C,A,B,D].
            List<YtCutSetListData> stlYtOrderList = new List<YtCutSetListData>();
            int nOrderElemIndex, j;
            int nFirSetSize = stOriElemList.Count;
            int nSecSetSize = stlRightElemList.Count;
            string sRightElem;
            string sOrderElem = stlRightElemList[nLastElemIndex];
            for (nOrderElemIndex = nStableIndex + 1; nOrderElemIndex < nFirSetSize; nOrderElemIndex++)
            {
                // Each slot works on a fresh copy, so the insertion for one slot does not carry
                // into the next.
                List<string> lstFirNew = new List<string>(stOriElemList);
                lstFirNew.Insert(nOrderElemIndex, sOrderElem);
                if (nLastElemIndex < nSecSetSize - 1)
                {
                    List<YtCutSetListData> stlOrderList = GetAllOrderList(lstFirNew, nOrderElemIndex, stlRightElemList, nLastElemIndex + 1);
                    {
                        int nTempOrderListCount = stlOrderList.Count;
                        for (j = 0; j < nTempOrderListCount; j++)
                        {
                            YtCutSetListData stOrderList = stlOrderList[j];
                            stlYtOrderList.Add(stOrderList);
                        }
                    }
                }
                else
                {
                    YtCutSetListData stOrderList;
                    stOrderList.stlElemList = lstFirNew;
                    stlYtOrderList.Add(stOrderList);
                }
            }
            // The slot after the last original element is covered here: all remaining right
            // elements go to the end in their order. The loop above stops one slot short of it.
            List<string> lstFirNew1 = new List<string>(stOriElemList);
            for (nOrderElemIndex = nLastElemIndex; nOrderElemIndex < nSecSetSize; nOrderElemIndex++)
            {
                sRightElem = stlRightElemList[nOrderElemIndex];
                lstFirNew1.Add(sRightElem);
            }
            YtCutSetListData stOrderList1;
            stOrderList1.stlElemList = lstFirNew1;
            stlYtOrderList.Add(stOrderList1);

            return stlYtOrderList;
        }
        /// <summary>
        /// 求出两个剖分的联合剖分表达式
        /// </summary>
        /// <param name="sLeftStr"></param>
        /// <param name="sRightStr"></param>
        private string Get54CombinCutSetStr(string sLeftStr, string sRightStr)
        {
            // Combines two single cut sets for ';'. Both are split on '<' and mapped through the
            // code table, and the result is empty if they share any element. Otherwise it lists
            // every interleaving that keeps each side's order, joined by '+', with the plain
            // left-then-right concatenation last. Example: "A<B" and "C<D" give
            // "C<D<A<B+C<A<D<B+C<A<B<D+A<C<D<B+A<C<B<D+A<B<C<D", all six merges.
            string sResultCutSetStr = "";
            List<string> stlFirlemList = GetElemListOfOneCutSet(sLeftStr);
            List<string> stlSeclemList = GetElemListOfOneCutSet(sRightStr);

            int nFirCutSetEventCount = stlFirlemList.Count;
            int nSecCutSetEventCount = stlSeclemList.Count;
            if ((nFirCutSetEventCount > 0) && (nSecCutSetEventCount > 0))
            {
                bool bIfContraCutSetBool = IfTwoContraCutSet(stlFirlemList, stlSeclemList);
                if (bIfContraCutSetBool == false)
                {
                    string sFirstElem = stlSeclemList[0];
                    List<string> stlrightElemList;
                    List<YtCutSetListData> stlYtOrderList = new List<YtCutSetListData>();
                    int nOrderElemIndex;
                    // The first right element is placed before each left element in turn. Placing
                    // it after the last left element is the concatenation that is added further
                    // down.
                    for (nOrderElemIndex = 0; nOrderElemIndex < nFirCutSetEventCount; nOrderElemIndex++)
                    {
                        stlrightElemList = new List<string>(stlFirlemList);
                        stlrightElemList.Insert(nOrderElemIndex, sFirstElem);
                        // With a single right element each placement is already complete, so "A<B"
                        // with "C" gives C<A<B and A<C<B here.
                        if (nSecCutSetEventCount > 1)
                        {
                            List<YtCutSetListData> stlOrderList = GetAllOrderList(stlrightElemList, nOrderElemIndex, stlSeclemList, 1);
                            int nTempOrderListCount = stlOrderList.Count;
                            int i;
                            for (i = 0; i < nTempOrderListCount; i++)
                            {
                                YtCutSetListData stOrderList = stlOrderList[i];
                                stlYtOrderList.Add(stOrderList);
                            }
                        }
                        else
                        {
                            YtCutSetListData stOrderList;
                            stOrderList.stlElemList = stlrightElemList;
                            stlYtOrderList.Add(stOrderList);
                        }
                    }
                    int nTempOrderListCount1 = stlYtOrderList.Count;
                    for (nOrderElemIndex = 0; nOrderElemIndex < nTempOrderListCount1; nOrderElemIndex++)
                    {
                        YtCutSetListData stOrderList = stlYtOrderList[nOrderElemIndex];
                        string sTestString = GetOneCutSetStr(stOrderList.stlElemList);
                        if (nOrderElemIndex == 0)
                        {
                            sResultCutSetStr = sTestString;
                        }
                        else
                        {
                            sResultCutSetStr = sResultCutSetStr + "+" + sTestString;
                        }
                    }

                    // Builds the concatenation left<right, the one interleaving that the loops
                    // above do not produce.
                    string sRightMarkStr1 = "";
                    for (nOrderElemIndex = 0; nOrderElemIndex < nFirCutSetEventCount; nOrderElemIndex++)
                    {
                        if (nOrderElemIndex == 0)
                        {
                            sRightMarkStr1 = stlFirlemList[nOrderElemIndex];
                        }
                        else
                        {
                            sRightMarkStr1 = sRightMarkStr1 + "<" + stlFirlemList[nOrderElemIndex];
                        }
                    }
                    for (nOrderElemIndex = 0; nOrderElemIndex < nSecCutSetEventCount; nOrderElemIndex++)
                    {
                        sRightMarkStr1 = sRightMarkStr1 + "<" + stlSeclemList[nOrderElemIndex];
                    }
                    if (nTempOrderListCount1 > 0)
                    {
                        sResultCutSetStr = sResultCutSetStr + "+" + sRightMarkStr1;
                    }
                    else
                    {
                        sResultCutSetStr = sRightMarkStr1;
                    }
                }
            }

            return sResultCutSetStr;
        }
        /// <summary>
        /// 求出分号运算符的表达式
        /// </summary>
        /// <param name="sLeftStr"></param>
        /// <param name="sRightStr"></param>
        /// <returns></returns>
        private string GetRule54CutSetStr(string sLeftStr, string sRightStr)
        {
            // Distributes ';' over '+'. Each side is split into its '+' terms, every left term is
            // combined with every right term by Get54CombinCutSetStr, and the non-empty results
            // are joined with '+'. Example: "A+B" and "C" give "C<A+A<C+C<B+B<C".
            string sCutSetFir = "";

            int nPlusOperFir = sLeftStr.IndexOf('+', 0);
            int nPlusOperSec = sRightStr.IndexOf('+', 0);
            List<string> stlLeftElemList = new List<string>();
            List<string> stlRightElemList = new List<string>();
            // A side is split only when it has a '+' after position 0; otherwise the whole string
            // becomes a one-item list.
            if (nPlusOperFir > 0)
            {
                stlLeftElemList = GetCutSetStrListFromPlusExp(sLeftStr);
            }
            else
            {
                stlLeftElemList.Add(sLeftStr);
            }
            if (nPlusOperSec > 0)
            {
                stlRightElemList = GetCutSetStrListFromPlusExp(sRightStr);
            }
            else
            {
                stlRightElemList.Add(sRightStr);
            }

            int nFirstListCount = stlLeftElemList.Count;
            int nSecListCount = stlRightElemList.Count;
            int nOrderElemIndex, j;
            for (nOrderElemIndex = 0; nOrderElemIndex < nFirstListCount; nOrderElemIndex++)
            {
                string sOneLeftCutStr = stlLeftElemList[nOrderElemIndex];
                for (j = 0; j < nSecListCount; j++)
                {
                    string sOneRightCutStr = stlRightElemList[j];

                    string sCutSetStr = Get54CombinCutSetStr(sOneLeftCutStr, sOneRightCutStr);
                    int nStringLength = sCutSetStr.Length;
                    if (nStringLength > 0)
                    {
                        // Tests whether anything is written yet, so an empty first pair
                        // leaves no "+" at the front of the result.
                        if (sCutSetFir.Length == 0)
                        {
                            sCutSetFir = sCutSetStr;
                        }
                        else
                        {
                            sCutSetFir = sCutSetFir + "+" + sCutSetStr;
                        }

                    }
                }
            }

            return sCutSetFir;

        }


        /// <summary>
        /// 求出分号运算符的表达式
        /// </summary>
        /// <param name="tnLeftTree"></param>
        /// <param name="tnRightTree"></param>
        /// <param name="nLevel"></param>
        /// <returns></returns>
        private string GetSemiOperatorExpStr(TreeNode<nodExp> tnLeftTree, TreeNode<nodExp> tnRightTree, int nLevel)
        {
            // Evaluates both children to cut-set strings first. Children that are themselves sums
            // come back with '+' in them, and GetRule54CutSetStr distributes over those terms.
            string sCutSetFir = "";

            string sLeftStr = GetSeqCutSetStrFromBinTree(tnLeftTree, nLevel + 1);
            string sRightStr = GetSeqCutSetStrFromBinTree(tnRightTree, nLevel + 1);

            sCutSetFir = GetRule54CutSetStr(sLeftStr, sRightStr);

            return sCutSetFir;
        }

        /// <summary>
        /// 求出两个剖分的联合剖分表达式
        /// </summary>
        /// <param name="sLeftStr"></param>
        /// <param name="sRightStr"></param>
        private string GetRule58CutSetStr(string sLeftStr, string sRightStr)
        {
            // Prefixes every '+' term of the right side with the left string and '<', so "X" and
            // "A+B<C" give "X<A+X<B<C". The left string is copied unchanged into each term.
            string sResultCutSetStr = "";

            string sResuleCutSetStr;

            List<string> stlRightElemList = GetCutSetStrListFromPlusExp(sRightStr);

            int nCutStrLength = stlRightElemList.Count;
            int i;
            for (i = 0; i < nCutStrLength; i++)
            {
                string sEventStr = stlRightElemList[i];
                sResuleCutSetStr = sLeftStr + "<" + sEventStr;
                if (i == 0)
                {
                    sResultCutSetStr = sResuleCutSetStr;
                }
                else
                {
                    sResultCutSetStr = sResultCutSetStr + "+" + sResuleCutSetStr;
                }
            }

            return sResultCutSetStr;
        }

        /// <summary>
        /// 求出两个剖分的联合剖分表达式
        /// </summary>
        /// <param name="sLeftStr"></param>
        /// <param name="sRightStr"></param>
        private string GetRule52CutSetStr(string sLeftStr, string sRightStr)
        {
            // Starts with left<right. Then, for each '<' in the right string after position 0, it
            // adds one more '+' term with the left string spliced in directly after that '<'. A
            // right string with k such '<' signs yields k+1 terms.
            string sResultCutSetStr = "";

            string sSetFirPart;
            string sSetSecPart;
            int nTotalCutLength = sRightStr.Length;
            int nLastLeftBracketIndex;
            int nLastLeftBracketIndex1 = 0;

            sResultCutSetStr = sLeftStr + "<" + sRightStr;

            nLastLeftBracketIndex = sRightStr.IndexOf('<', nLastLeftBracketIndex1);
            while (nLastLeftBracketIndex > 0)
            {
                sSetFirPart = sRightStr.Substring(0, nLastLeftBracketIndex + 1);
                sSetSecPart = sRightStr.Substring(nLastLeftBracketIndex + 1, nTotalCutLength - nLastLeftBracketIndex - 1);
                sResultCutSetStr = sResultCutSetStr + "+" + sSetFirPart + sLeftStr + sSetSecPart;
                nLastLeftBracketIndex1 = nLastLeftBracketIndex + 1;
                nLastLeftBracketIndex = sRightStr.IndexOf('<', nLastLeftBracketIndex1);
            }

            return sResultCutSetStr;
        }

        /// <summary>
        /// 分析一个剖分字符串，获得每一部分事件
        /// </summary>
        /// <param name="sCutSet"></param>
        private List<string> GetElemListOfOneCutSet(string sCutSet)
        {
            // Splits a cut-set string on '<' and maps each piece through the code table. Repeats
            // are detected on the raw piece, before mapping. At the first repeat the scan stops,
            // and neither that piece nor the rest, including the trailing piece, is added.
            // Example: "A<B<A<C" gives [A, B]. A string with no '<' gives a one-item list, and ""
            // gives [""].
            List<string> stlElemList = new List<string>();
            int nArbiLeftBracket = 0;
            int nLastLeftBracketIndex = sCutSet.IndexOf('<', nArbiLeftBracket);
            string sSingleCut;
            int nLastIndex;
            Hashtable htTempCutSet = new Hashtable();
            bool bFind = false;
            // The test is > 0, so a string that starts with '<' ends the scan at once and is kept
            // whole as one element. Later searches start past position 0.
            while (nLastLeftBracketIndex > 0)
            {
                sSingleCut = sCutSet.Substring(nArbiLeftBracket, nLastLeftBracketIndex - nArbiLeftBracket);
                if (!htTempCutSet.ContainsKey(sSingleCut))
                {
                    htTempCutSet.Add(sSingleCut, 1);
                    if (m_htBotEventCodeNameTalbe.ContainsKey(sSingleCut))
                    {
                        sSingleCut = Convert.ToString(m_htBotEventCodeNameTalbe[sSingleCut]);
                    }
                    stlElemList.Add(sSingleCut);
                    nArbiLeftBracket = nLastLeftBracketIndex + 1;
                    nLastLeftBracketIndex = sCutSet.IndexOf('<', nArbiLeftBracket);
                }
                else
                {
                    bFind = true;
                    break;
                }
            }
            if (!bFind)
            {
                nLastIndex = sCutSet.Length;
                sSingleCut = sCutSet.Substring(nArbiLeftBracket, nLastIndex - nArbiLeftBracket);
                if (m_htBotEventCodeNameTalbe.ContainsKey(sSingleCut))
                {
                    sSingleCut = Convert.ToString(m_htBotEventCodeNameTalbe[sSingleCut]);
                }
                stlElemList.Add(sSingleCut);
            }

            return stlElemList;
        }

        /// <summary>
        /// 求出长结合表达式的阶层排列
        /// </summary>
        /// <param name="stOriElemList"></param>
        /// <param name="nStableIndex"></param>
        /// <param name="stlRightElemList"></param>
        /// <param name="nLastElemIndex"></param>
        /// <returns></returns>
        private List<YtCutSetListData> GetOrderList(List<string> stOriElemList, int nStableIndex, List<string> stlRightElemList, int nLastElemIndex)
        {
            // Variant of GetAllOrderList used for '<'. It merges right elements nLastElemIndex
            // onward into stOriElemList after nStableIndex, but the final right element is never
            // placed among the left ones, so every list it returns ends with that element.
            // Example: [C,A], 0, [C,D,E], 1 gives [C,D,A,E] and [C,A,D,E].
            List<YtCutSetListData> stlYtOrderList = new List<YtCutSetListData>();
            int nOrderElemIndex, j;
            int nFirSetSize = stOriElemList.Count;
            int nSecSetSize = stlRightElemList.Count;
            string sRightElem;
            string sOrderElem = stlRightElemList[nLastElemIndex];
            for (nOrderElemIndex = nStableIndex + 1; nOrderElemIndex < nFirSetSize; nOrderElemIndex++)
            {
                List<string> lstFirNew = new List<string>(stOriElemList);
                // The final right element gets no placements; it only appears at the end, either
                // through the append below or through the append-all list.
                if (nLastElemIndex != (nSecSetSize - 1))
                {
                    lstFirNew.Insert(nOrderElemIndex, sOrderElem);
                    // When the element just inserted is the second-to-last, the last one is
                    // appended at the end instead of recursing.
                    if (nLastElemIndex < (nSecSetSize - 2))
                    {

                        List<YtCutSetListData> stlOrderList = GetOrderList(lstFirNew, nOrderElemIndex, stlRightElemList, nLastElemIndex + 1);
                        int nTempOrderListCount = stlOrderList.Count;
                        for (j = 0; j < nTempOrderListCount; j++)
                        {
                            YtCutSetListData stOrderList = stlOrderList[j];
                            stlYtOrderList.Add(stOrderList);
                        }
                    }
                    else
                    {
                        if (nLastElemIndex != (nSecSetSize - 1))
                        {
                            string sTempElem = stlRightElemList[nSecSetSize - 1];
                            lstFirNew.Add(sTempElem);
                        }
                        YtCutSetListData stOrderList;
                        stOrderList.stlElemList = lstFirNew;
                        stlYtOrderList.Add(stOrderList);
                    }
                }
            }
            List<string> lstFirNew1 = new List<string>(stOriElemList);
            for (nOrderElemIndex = nLastElemIndex; nOrderElemIndex < nSecSetSize; nOrderElemIndex++)
            {
                sRightElem = stlRightElemList[nOrderElemIndex];
                lstFirNew1.Add(sRightElem);
            }
            YtCutSetListData stOrderList1;
            stOrderList1.stlElemList = lstFirNew1;
            stlYtOrderList.Add(stOrderList1);

            return stlYtOrderList;
        }

        /// <summary>
        /// 获取单个剖分表达式
        /// </summary>
        /// <param name="stlCutSet"></param>
        /// <returns></returns>
        private string GetOneCutSetStr(List<string> stlCutSet)
        {
            // Joins the list with '<'. An empty list gives "", and a one-item list gives just that
            // item.
            string sCutSetStr = "";
            int nCutSetEventCount = stlCutSet.Count;
            int nIndex;
            for (nIndex = 0; nIndex < nCutSetEventCount; nIndex++)
            {
                if (nIndex == 0)
                {
                    sCutSetStr = stlCutSet[nIndex];
                }
                else
                {
                    sCutSetStr = sCutSetStr + "<" + stlCutSet[nIndex];
                }
            }
            return sCutSetStr;
        }
        /// <summary>
        /// 从加运算的语句中获得剖分元素并返回List表
        /// </summary>
        /// <param name="sWholeExp"></param>
        /// <returns></returns>
        private List<YtCutSetListData> GetCutSetListFromPlusExp(string sWholeExp)
        {
            // Splits on '+', counting only positions after 0 as splits, turns each term into its
            // element list with GetElemListOfOneCutSet, and wraps each list in YtCutSetListData.
            // The index advances only when a term yields elements, and GetElemListOfOneCutSet
            // always returns at least one.
            List<YtCutSetListData> stlCutSetList = new List<YtCutSetListData>();
            int nPlusOper;
            int nCurrAr = 0;
            nPlusOper = sWholeExp.IndexOf('+', nCurrAr);
            while (nPlusOper > 0)
            {
                string sCutStr = sWholeExp.Substring(nCurrAr, nPlusOper - nCurrAr);
                List<string> stlElemList = GetElemListOfOneCutSet(sCutStr);
                int nElemStrLength = stlElemList.Count;
                if (nElemStrLength > 0)
                {
                    YtCutSetListData ytCutList;
                    ytCutList.stlElemList = stlElemList;
                    stlCutSetList.Add(ytCutList);
                    nCurrAr = nPlusOper + 1;
                    nPlusOper = sWholeExp.IndexOf('+', nCurrAr);
                }
            }
            int nWholeStrLength = sWholeExp.Length;
            {
                string sCutStr = sWholeExp.Substring(nCurrAr, nWholeStrLength - nCurrAr);
                List<string> stlElemList = GetElemListOfOneCutSet(sCutStr);
                int nElemStrLength = stlElemList.Count;
                if (nElemStrLength > 0)
                {
                    YtCutSetListData ytCutList;
                    ytCutList.stlElemList = stlElemList;
                    stlCutSetList.Add(ytCutList);
                }
            }

            return stlCutSetList;
        }

        /// <summary>
        /// 从加运算的语句中获得剖分元素并返回List表
        /// </summary>
        /// <param name="sWholeExp"></param>
        /// <returns></returns>
        private List<string> GetCutSetStrListFromPlusExp(string sWholeExp)
        {
            // Splits on '+' into raw terms with no mapping. "A<B+C" gives ["A<B", "C"] and ""
            // gives [""]. A '+' at index 0 is not a split, so "+A" stays whole.
            List<string> stlCutStrList = new List<string>();
            int nPlusOper;
            int nCurrAr = 0;
            nPlusOper = sWholeExp.IndexOf('+', nCurrAr);
            while (nPlusOper > 0)
            {
                string sCutStr = sWholeExp.Substring(nCurrAr, nPlusOper - nCurrAr);
                stlCutStrList.Add(sCutStr);
                nCurrAr = nPlusOper + 1;
                nPlusOper = sWholeExp.IndexOf('+', nCurrAr);
            }
            int nWholeStrLength = sWholeExp.Length;
            {
                string sCutStr = sWholeExp.Substring(nCurrAr, nWholeStrLength - nCurrAr);
                stlCutStrList.Add(sCutStr);
            }

            return stlCutStrList;
        }
        /// <summary>
        /// 判断两个剖分是否冲突
        /// </summary>
        /// <param name="stlFirstElemList"></param>
        /// <param name="stlSecondElemList"></param>
        /// <returns></returns>
        private bool IfTwoContraCutSet(List<string> stlFirstElemList, List<string> stlSecondElemList)
        {
            // Returns true when the two lists share at least one element. Each list is loaded with
            // Hashtable.Add, which throws ArgumentException on a repeat, so neither list may
            // contain the same string twice. GetElemListOfOneCutSet removes only repeats of raw
            // pieces, before mapping.
            bool bIfConflict = false;
            int nFirSize = stlFirstElemList.Count;
            int nSecSize = stlSecondElemList.Count;
            Hashtable htFirKeys = new Hashtable();
            Hashtable htSecKeys = new Hashtable();
            string sOneStr;
            int nIndex = 0;
            for (; nIndex < nFirSize; nIndex++)
            {
                sOneStr = stlFirstElemList[nIndex];
                htFirKeys.Add(sOneStr, 1);
            }
            for (nIndex = 0; nIndex < nSecSize; nIndex++)
            {
                sOneStr = stlSecondElemList[nIndex];
                htSecKeys.Add(sOneStr, 1);
            }

            ICollection keys = htFirKeys.Keys;
            foreach (string sKey in keys)
            {
                if (htSecKeys.ContainsKey(sKey))
                {
                    bIfConflict = true;
                    break;
                }
            }

            return bIfConflict;
        }
        /// <summary>
        /// 求出两个剖分的联合剖分表达式
        /// </summary>
        /// <param name="sLeftStr"></param>
        /// <param name="sRightStr"></param>
        private string GetPreOperCombinCutSetStr(string sLeftStr, string sRightStr)
        {
            // Combines two single cut sets for '<', returning empty if they share an element.
            // Otherwise it uses GetOrderList to list merges in which the right side's first
            // element sits before some left element and its last element ends the sequence, then
            // adds the concatenation left<right. Example: "A<B" and "C<D" give
            // "C<A<B<D+A<C<B<D+A<B<C<D".
            string sResultCutSetStr = "";

            List<string> stlFirElemList = GetElemListOfOneCutSet(sLeftStr);
            List<string> stlSecElemList = GetElemListOfOneCutSet(sRightStr);

            int nFirCutSetEventCount = stlFirElemList.Count;
            int nSecCutSetEventCount = stlSecElemList.Count;
            if ((nFirCutSetEventCount > 0) && (nSecCutSetEventCount > 0))
            {
                bool bIfContraCutSetBool = IfTwoContraCutSet(stlFirElemList, stlSecElemList);
                if (bIfContraCutSetBool == false)
                {
                    string sFirstElem = stlSecElemList[0];
                    List<string> stlrightElemList;
                    List<YtCutSetListData> stlYtOrderList = new List<YtCutSetListData>();
                    int nOrderElemIndex;
                    // A one-element right side generates nothing here, so the result is only the
                    // concatenation: "A<B" and "C" give "A<B<C".
                    if (nSecCutSetEventCount > 1)
                    {
                        for (nOrderElemIndex = 0; nOrderElemIndex < nFirCutSetEventCount; nOrderElemIndex++)
                        {
                            stlrightElemList = new List<string>(stlFirElemList);
                            stlrightElemList.Insert(nOrderElemIndex, sFirstElem);
                            List<YtCutSetListData> stlOrderList = GetOrderList(stlrightElemList, nOrderElemIndex, stlSecElemList, 1);
                            int nTempOrderListCount = stlOrderList.Count;
                            int i;
                            for (i = 0; i < nTempOrderListCount; i++)
                            {
                                YtCutSetListData stOrderList = stlOrderList[i];
                                stlYtOrderList.Add(stOrderList);
                            }
                        }
                    }
                    int nTempOrderListCount1 = stlYtOrderList.Count;
                    for (nOrderElemIndex = 0; nOrderElemIndex < nTempOrderListCount1; nOrderElemIndex++)
                    {
                        YtCutSetListData stOrderList = stlYtOrderList[nOrderElemIndex];
                        string sTestString = GetOneCutSetStr(stOrderList.stlElemList);
                        if (nOrderElemIndex == 0)
                        {
                            sResultCutSetStr = sTestString;
                        }
                        else
                        {
                            sResultCutSetStr = sResultCutSetStr + "+" + sTestString;
                        }
                    }

                    string sRightMarkStr1 = "";
                    for (nOrderElemIndex = 0; nOrderElemIndex < nFirCutSetEventCount; nOrderElemIndex++)
                    {
                        if (nOrderElemIndex == 0)
                        {
                            sRightMarkStr1 = stlFirElemList[nOrderElemIndex];
                        }
                        else
                        {
                            sRightMarkStr1 = sRightMarkStr1 + "<" + stlFirElemList[nOrderElemIndex];
                        }
                    }
                    for (nOrderElemIndex = 0; nOrderElemIndex < nSecCutSetEventCount; nOrderElemIndex++)
                    {
                        sRightMarkStr1 = sRightMarkStr1 + "<" + stlSecElemList[nOrderElemIndex];
                    }
                    if (nTempOrderListCount1 > 0)
                    {
                        sResultCutSetStr = sResultCutSetStr + "+" + sRightMarkStr1;
                    }
                    else
                    {
                        sResultCutSetStr = sRightMarkStr1;
                    }
                }
            }

            return sResultCutSetStr;
        }
        /// <summary>
        /// 求出顺序运算符的表达式
        /// </summary>
        /// <param name="sLeftStr"></param>
        /// <param name="sRightStr"></param>
        /// <returns></returns>
        private string GePreOperCombinCutSetListStr(string sLeftStr, string sRightStr)
        {
            // Same distribution over '+' terms as GetRule54CutSetStr, but each pair is combined by
            // GetPreOperCombinCutSetStr. Example: "A+B" and "C" give "A<C+B<C".
            string sCutSetFir = "";

            int nPlusOperFir = sLeftStr.IndexOf('+', 0);
            int nPlusOperSec = sRightStr.IndexOf('+', 0);
            List<string> stlLeftElemList = new List<string>();
            List<string> stlRightElemList = new List<string>();
            if (nPlusOperFir > 0)
            {
                stlLeftElemList = GetCutSetStrListFromPlusExp(sLeftStr);
            }
            else
            {
                stlLeftElemList.Add(sLeftStr);
            }
            if (nPlusOperSec > 0)
            {
                stlRightElemList = GetCutSetStrListFromPlusExp(sRightStr);
            }
            else
            {
                stlRightElemList.Add(sRightStr);
            }

            int nFirstListCount = stlLeftElemList.Count;
            int nSecListCount = stlRightElemList.Count;
            int nOrderElemIndex, j;
            for (nOrderElemIndex = 0; nOrderElemIndex < nFirstListCount; nOrderElemIndex++)
            {
                string sOneLeftCutStr = stlLeftElemList[nOrderElemIndex];
                for (j = 0; j < nSecListCount; j++)
                {
                    string sOneRightCutStr = stlRightElemList[j];

                    string sCutSetStr = GetPreOperCombinCutSetStr(sOneLeftCutStr, sOneRightCutStr);
                    int nStringLength = sCutSetStr.Length;
                    if (nStringLength > 0)
                    {
                        // Tests the accumulated string, so pairs that give "" because they share
                        // elements leave no stray '+'.
                        if (sCutSetFir.Length == 0)
                        {
                            sCutSetFir = sCutSetStr;
                        }
                        else
                        {
                            sCutSetFir = sCutSetFir + "+" + sCutSetStr;
                        }

                    }
                }
            }

            return sCutSetFir;

        }
        /// <summary>
        /// 求出顺序运算符的表达式
        /// </summary>
        /// <param name="tnLeftTree"></param>
        /// <param name="tnRightTree"></param>
        /// <param name="nLevel"></param>
        /// <returns></returns>
        private string GetPreOperatorExpStr(TreeNode<nodExp> tnLeftTree, TreeNode<nodExp> tnRightTree, int nLevel)
        {
            // Evaluates both children first. "Y1<Y2<Y3" parses as <(<(Y1,Y2),Y3), so the inner
            // result "Y1<Y2" is combined with "Y3" to give "Y1<Y2<Y3".
            string sCutSetFir = "";

            string sLeftStr = GetSeqCutSetStrFromBinTree(tnLeftTree, nLevel + 1);
            string sRightStr = GetSeqCutSetStrFromBinTree(tnRightTree, nLevel + 1);

            sCutSetFir = GePreOperCombinCutSetListStr(sLeftStr, sRightStr);

            return sCutSetFir;
        }
        /// <summary>
        /// Adds every ordering of arNameArray[0..n) to ltAllNamePermutList. It swaps position m
        /// with each later position, recurses on m+1, and swaps back, so the array ends unchanged.
        /// The returned list is a new empty one, and callers read ltAllNamePermutList instead.
        /// Example: [A,B,C] adds ABC, ACB, BAC, BCA, CBA, CAB, n! lists in all; an n of 0 or 1 adds
        /// a single list.
        /// </summary>
        private List<YtCutSetListData> PermutationName(List<YtCutSetListData> ltAllNamePermutList, string[] arNameArray, int m, int n)
        {
            List<YtCutSetListData> ltReturnList = new List<YtCutSetListData>();

            if (m < n - 1)
            {
                PermutationName(ltAllNamePermutList, arNameArray, m + 1, n);
                for (int i = m + 1; i < n; i++)
                {
                    string sTemp = arNameArray[m];
                    arNameArray[m] = arNameArray[i];
                    arNameArray[i] = sTemp;
                    PermutationName(ltAllNamePermutList, arNameArray, m + 1, n);
                    sTemp = arNameArray[m];
                    arNameArray[m] = arNameArray[i];
                    arNameArray[i] = sTemp;
                }
            }
            else
            {
                YtCutSetListData YtCutList;
                List<string> ltOneCutSet = new List<string>();
                // Each completed ordering is copied into a new list, because the array keeps being
                // swapped afterwards.
                for (int i = 0; i < n; i++)
                {
                    string sTemp = arNameArray[i];
                    ltOneCutSet.Add(sTemp);
                }
                YtCutList.stlElemList = ltOneCutSet;
                ltAllNamePermutList.Add(YtCutList);
            }

            return ltReturnList;
        }
        /// <summary>
        /// 从左右树中得到事件表达式的剖分表达式
        /// </summary>
        /// <param name="tnOriTree"></param>
        /// <param name="nLevel"></param>
        /// <returns></returns>
        private string GetSeqCutSetStrFromWspBinTree(TreeNode<nodExp> tnOriTree, int nLevel)
        {
            // Expands a '{}' group whose content is a '<' chain over operands. It collects the
            // operands, lists every permutation of them, and tags elements of each permutation
            // with '$' or '@'. It then joins each permutation with '<' and all of them with '+',
            // and appends extra two-element terms taken from the main-part table. Elements are
            // compared, after mapping through the code table, against the group's first element.
            string sFirCutSetStr = "";

            TreeNode<nodExp> tnLeftNode;
            TreeNode<nodExp> tnRightNode;
            nodExp ndData;
            nodExp ndRightData;
            TreeNode<nodExp> tnNodeTemp = tnOriTree;
            string sNodeOperand;
            List<string> stlRightOrderList = new List<string>();

            ndData = tnNodeTemp.Data;
            // Walks down the left spine of the '<' chain, taking each right child's operand.
            // "Y1<Y2<Y3" collects Y3, then Y2, then Y1 from the bottom leaf.
            while (ndData.nOperator == DynExpOperator.YT_DYN_PRE)
            {
                tnRightNode = tnNodeTemp.RChild;
                ndRightData = tnRightNode.Data;
                sNodeOperand = ndRightData.sOperand;
                stlRightOrderList.Add(sNodeOperand);
                tnLeftNode = tnNodeTemp.LChild;
                tnNodeTemp = tnLeftNode;
                ndData = tnNodeTemp.Data;
            }
            sNodeOperand = ndData.sOperand;
            stlRightOrderList.Add(sNodeOperand);

            int nListElemCount = stlRightOrderList.Count;
            string[] arChosenElem = null;
            arChosenElem = new string[nListElemCount];
            int nElemIndex;
            int j;
            Hashtable htHashIndex = new Hashtable();
            // Reverses the collected items into expression order, so arChosenElem is [Y1,Y2,Y3]
            // and htHashIndex maps each raw operand to its position (Y1 to 0, Y2 to 1, Y3 to 2).
            // Hashtable.Add throws if an operand repeats.
            for (nElemIndex = nListElemCount - 1; nElemIndex >= 0; nElemIndex--)
            {
                string sTempStr = stlRightOrderList[nElemIndex];
                arChosenElem[nListElemCount - nElemIndex - 1] = sTempStr;
                htHashIndex.Add(sTempStr, nListElemCount - nElemIndex - 1);
            }
            YtCutSetListData ytCutSetList;
            // The last collected item is the leftmost operand, so sLastElem is the group's first
            // element in expression order, Y1 in the example.
            string sLastElem = stlRightOrderList[nListElemCount - 1];
            string sFirModelString, sMidModelString, sNextModelString, sTempCutString, sLeftMarkString, sLastCutString, sChosenTestCutStr;
            List<YtCutSetListData> stlAllOrderList = new List<YtCutSetListData>();
            ParserSparePartData stSparePartMainPart;
            List<string> lstSparePartMainPart = new List<string>();
            PermutationName(stlAllOrderList, arChosenElem, 0, nListElemCount);
            int stlResultCount = stlAllOrderList.Count;
            // sLastElem is mapped here, so every later test compares mapped strings with it.
            if (m_htBotEventCodeNameTalbe.ContainsKey(sLastElem))
            {
                sLastElem = Convert.ToString(m_htBotEventCodeNameTalbe[sLastElem]);
            }
            for (nElemIndex = 0; nElemIndex < stlResultCount; nElemIndex++)
            {
                ytCutSetList = stlAllOrderList[nElemIndex];
                stlRightOrderList = ytCutSetList.stlElemList;
                sFirModelString = stlRightOrderList[0];
                if (m_htBotEventCodeNameTalbe.ContainsKey(sFirModelString))
                {
                    sFirModelString = Convert.ToString(m_htBotEventCodeNameTalbe[sFirModelString]);
                }
                sLeftMarkString = stlRightOrderList[nListElemCount - 1];
                sLastCutString = sLeftMarkString;
                if (m_htBotEventCodeNameTalbe.ContainsKey(sLeftMarkString))
                {
                    sLeftMarkString = Convert.ToString(m_htBotEventCodeNameTalbe[sLeftMarkString]);
                }
                // A first element other than the group's first is tagged '$'. Its main-part list
                // is fetched once and cached in m_htSparePartMainPartList.
                if (sFirModelString != sLastElem)
                {
                    if (m_htSparePartMainPartList.ContainsKey(sFirModelString))
                    {
                        stSparePartMainPart = (ParserSparePartData)m_htSparePartMainPartList[sFirModelString];
                        lstSparePartMainPart = stSparePartMainPart.ltMainPartList;
                    }
                    else
                    {
                        lstSparePartMainPart = GetMainPartList(sFirModelString);
                        stSparePartMainPart.ltMainPartList = lstSparePartMainPart;
                        m_htSparePartMainPartList.Add(sFirModelString, stSparePartMainPart);
                    }
                    sTempCutString = sFirModelString + "$";

                }
                else
                {
                    sTempCutString = sFirModelString;
                }
                // The tagged string replaces slot 0 of the permutation's own list, so the entries
                // of stlAllOrderList change in place.
                stlRightOrderList[0] = sTempCutString;
                // The last element is tagged '@' under the same test and with the same cache.
                if (sLeftMarkString != sLastElem)
                {
                    if (m_htSparePartMainPartList.ContainsKey(sLeftMarkString))
                    {
                        stSparePartMainPart = (ParserSparePartData)m_htSparePartMainPartList[sLeftMarkString];
                        lstSparePartMainPart = stSparePartMainPart.ltMainPartList;
                    }
                    else
                    {
                        lstSparePartMainPart = GetMainPartList(sLeftMarkString);
                        stSparePartMainPart.ltMainPartList = lstSparePartMainPart;
                        m_htSparePartMainPartList.Add(sLeftMarkString, stSparePartMainPart);
                    }
                    sTempCutString = sLeftMarkString + "@";
                }
                else
                {
                    sTempCutString = sLeftMarkString;
                }
                stlRightOrderList[nListElemCount - 1] = sTempCutString;
                int nSingleListIndexFir, nSingleListIndexSec;
                // These indexes are not reset inside the loop, so when a lookup misses, the value
                // left by an earlier element is compared.
                nSingleListIndexFir = -1;
                nSingleListIndexSec = -1;
                // A middle element is tagged '@' when its original position comes before that of
                // the next element, and '$' otherwise; the group's first element stays untagged.
                // With no table entries, from Y1<Y2<Y3 the permutation [Y1,Y2,Y3] gives Y1<Y2@<Y3@
                // and [Y1,Y3,Y2] gives Y1<Y3$<Y2@.
                for (j = 1; j < (nListElemCount - 1); j++)
                {
                    sMidModelString = stlRightOrderList[j];
                    if (htHashIndex.ContainsKey(sMidModelString))
                    {
                        nSingleListIndexFir = Convert.ToInt32(htHashIndex[sMidModelString]);
                    }
                    if (m_htBotEventCodeNameTalbe.ContainsKey(sMidModelString))
                    {
                        sMidModelString = Convert.ToString(m_htBotEventCodeNameTalbe[sMidModelString]);
                    }
                    if (sMidModelString != sLastElem)
                    {
                        // For j = n-2 the next slot already holds the tagged last element, which
                        // is not a key of htHashIndex. The else branch then uses the untagged copy
                        // kept in sLastCutString.
                        sNextModelString = stlRightOrderList[j + 1];
                        if (htHashIndex.ContainsKey(sNextModelString))
                        {
                            nSingleListIndexSec = Convert.ToInt32(htHashIndex[sNextModelString]);
                        }
                        else if ((j == (nListElemCount - 2)) && htHashIndex.ContainsKey(sLastCutString))
                        {
                            nSingleListIndexSec = Convert.ToInt32(htHashIndex[sLastCutString]);
                        }
                        if (nSingleListIndexFir < nSingleListIndexSec)
                        {
                            sTempCutString = sMidModelString + "@";
                        }
                        else
                        {
                            sTempCutString = sMidModelString + "$";
                        }
                    }
                    else
                    {
                        sTempCutString = sMidModelString;
                    }
                    stlRightOrderList[j] = sTempCutString;
                }
                ytCutSetList.stlElemList = stlRightOrderList;
                stlAllOrderList[nElemIndex] = ytCutSetList;
            }
            stlResultCount = stlAllOrderList.Count;
            // Each tagged permutation becomes one '<'-joined term, and the terms are joined with
            // '+'.
            for (nElemIndex = 0; nElemIndex < stlResultCount; nElemIndex++)
            {
                ytCutSetList = stlAllOrderList[nElemIndex];
                stlRightOrderList = ytCutSetList.stlElemList;
                sChosenTestCutStr = "";
                for (j = 0; j < nListElemCount; j++)
                {
                    sMidModelString = stlRightOrderList[j];
                    if (j == 0)
                    {
                        sChosenTestCutStr = sMidModelString;
                    }
                    else
                    {
                        sChosenTestCutStr = sChosenTestCutStr + "<" + sMidModelString;
                    }
                }
                if (nElemIndex == 0)
                {
                    sFirCutSetStr = sChosenTestCutStr;
                }
                else
                {
                    sFirCutSetStr = sFirCutSetStr + "+" + sChosenTestCutStr;
                }
            }
            // lstSparePartMainPart still holds the list from the last lookup made in the loop
            // above, or the empty starting list if none was made. Each entry other than sLastElem
            // adds a term entry<sLastElem.
            foreach (string sTempMark in lstSparePartMainPart)
            {
                if (sTempMark != sLastElem)
                {
                    sFirCutSetStr = sFirCutSetStr + "+" + sTempMark + "<" + sLastElem;
                }
            }

            return sFirCutSetStr;
        }

        /// <summary>
        /// 从左右树中得到事件表达式的剖分表达式
        /// </summary>
        /// <param name="tnTree"></param>
        /// <param name="nLevel"></param>
        /// <returns></returns>
        public string GetSeqCutSetStrFromBinTree(TreeNode<nodExp> tnTree, int nLevel)
        {
            // Turns a parsed tree into a '+'-separated list of '<' cut sets by switching on each
            // node's operator and recursing into the children with nLevel+1. tnTree must not be
            // null, because its Data is read first. Example: the tree of "Y1;Y2" gives
            // "Y2<Y1+Y1<Y2".
            string sCutSetStr = "";
            nodExp ndData = tnTree.Data;
            DynExpOperator nOperator = ndData.nOperator;
            switch (nOperator)
            {
                case DynExpOperator.YT_DYN_OPERAND:
                    sCutSetStr = ndData.sOperand;
                    // Only a lone operand at the top level is mapped here. Deeper operands are
                    // mapped when GetElemListOfOneCutSet splits a combined string, and terms that
                    // only pass through '+' and '[]' stay raw.
                    if (nLevel == 0)
                    {
                        if (m_htBotEventCodeNameTalbe.ContainsKey(sCutSetStr))
                        {
                            sCutSetStr = Convert.ToString(m_htBotEventCodeNameTalbe[sCutSetStr]);
                        }
                    }
                    break;
                case DynExpOperator.YT_DYN_MIDKH:
                    // '[]' only groups: its content is evaluated as if it had no brackets.
                    sCutSetStr = GetSeqCutSetStrFromBinTree(tnTree.RChild, nLevel + 1);
                    break;
                case DynExpOperator.YT_DYN_DKH:
                    // '{}' expands into permutations through GetSeqCutSetStrFromWspBinTree, which
                    // expects a '<' chain over operands.
                    sCutSetStr = GetSeqCutSetStrFromWspBinTree(tnTree.RChild, nLevel + 1);
                    break;
                case DynExpOperator.YT_DYN_SEMI:
                    sCutSetStr = GetSemiOperatorExpStr(tnTree.LChild, tnTree.RChild, nLevel + 1);
                    break;

                case DynExpOperator.YT_DYN_PRE:
                    sCutSetStr = GetPreOperatorExpStr(tnTree.LChild, tnTree.RChild, nLevel + 1);
                    break;
                case DynExpOperator.YT_DYN_PLUS:

                    string sLeftSubStr = GetSeqCutSetStrFromBinTree(tnTree.LChild, nLevel + 1);
                    string sRightSubStr = GetSeqCutSetStrFromBinTree(tnTree.RChild, nLevel + 1);
                    int nLeftStrLen = sLeftSubStr.Length;
                    int nRightStrLen = sRightSubStr.Length;
                    // Empty sides are dropped, so a '+' whose side yields "" (for example "Y1;Y1",
                    // whose two sides overlap) leaves no stray '+'.
                    if ((nLeftStrLen > 0) && (nRightStrLen > 0))
                    {
                        sCutSetStr = sLeftSubStr + "+" + sRightSubStr;
                    }
                    else if (nLeftStrLen > 0)
                    {
                        sCutSetStr = sLeftSubStr;
                    }
                    else
                    {
                        sCutSetStr = sRightSubStr;
                    }

                    break;


            }
            return sCutSetStr;

        }

        /// <summary>
        /// 从左右树中得到事件表达式的剖分表达式
        /// </summary>
        /// <param name="tnTree"></param>
        /// <returns></returns>
        public List<string> GetSeqCutSetListFromBinTree(TreeNode<nodExp> tnTree)
        {
            // Evaluates the tree from level 0 and splits the result on '+'. At least one item is
            // always returned, and an empty result gives [""].
            List<string> lstCutList = new List<string>();

            string sCutScetStr = GetSeqCutSetStrFromBinTree(tnTree, 0);
            int nLastMarkIndex = sCutScetStr.IndexOf('+', 0);
            int nArIndex = 0;
            int nStrLen = sCutScetStr.Length;
            while (nLastMarkIndex > 0)
            {
                string sTempStr = sCutScetStr.Substring(nArIndex, nLastMarkIndex - nArIndex);
                lstCutList.Add(sTempStr);
                nArIndex = nLastMarkIndex + 1;
                nLastMarkIndex = sCutScetStr.IndexOf('+', nArIndex);
            }

            string sTempStr1 = sCutScetStr.Substring(nArIndex, nStrLen - nArIndex);
            lstCutList.Add(sTempStr1);

            return lstCutList;
        }

        /// <summary>
        /// Parses sBaseExpStr into m_tnExpTree, replacing the previous tree and m_sExpStr, then
        /// splits its expansion on '+'. Returns an empty list when the parse produced no tree, for
        /// example for an empty string.
        /// </summary>
        public List<string> GetSeqCutSetListFromBinTree(string sBaseExpStr)
        {
            List<string> lstCutList = new List<string>();
            TreeNode<nodExp> tnTree = null;

            m_sExpStr = sBaseExpStr;

            ChangeExpression();
            tnTree = m_tnExpTree;

            if (tnTree != null)
            {
                string sCutScetStr = GetSeqCutSetStrFromBinTree(tnTree, 0);
                int nLastMarkIndex = sCutScetStr.IndexOf('+', 0);
                int nArIndex = 0;
                int nStrLen;
                while (nLastMarkIndex > 0)
                {
                    string sTempStr = sCutScetStr.Substring(nArIndex, nLastMarkIndex - nArIndex);
                    lstCutList.Add(sTempStr);
                    nArIndex = nLastMarkIndex + 1;
                    nLastMarkIndex = sCutScetStr.IndexOf('+', nArIndex);
                }

                nStrLen = sCutScetStr.Length;
                string sTempStr1 = sCutScetStr.Substring(nArIndex, nStrLen - nArIndex);
                lstCutList.Add(sTempStr1);
            }

            return lstCutList;
        }

        /// <summary>
        /// 从左右树中得到事件表达式的最小剖分表达式
        /// </summary>
        /// <param name="sBaseExpStr"></param>
        /// <returns></returns>
        public List<string> GetMinSeqCutSetListFromBinTree(string sBaseExpStr)
        {
            // Drops every cut set that appears as a contiguous run of whole elements inside a
            // later cut set in the list. Example: ["A<B", "X<A<B<C", "A<C"] keeps only the last
            // two, because "A<C" is not a run within "X<A<B<C". Only later entries are checked, so
            // of two equal entries the earlier one is dropped.
            List<string> lstCutList = null;

            List<string> lstOriCutList = GetSeqCutSetListFromBinTree(sBaseExpStr);

            int nListCount = lstOriCutList.Count;
            string sCutStr;
            int i, j;
            string sCutStrTemp;
            List<int> lstIndex = new List<int>();
            for (i = 0; i < nListCount; i++)
            {
                sCutStr = lstOriCutList[i];
                for (j = i + 1; j < nListCount; j++)
                {
                    sCutStrTemp = lstOriCutList[j];
                    // Matched at the '<' boundaries, so "Y1" is not found in "Y12<Y3".
                    int nIfIndex = ("<" + sCutStrTemp + "<").IndexOf("<" + sCutStr + "<");
                    if (nIfIndex >= 0)
                    {
                        lstIndex.Add(i);
                        break;
                    }
                }
            }
            nListCount = lstIndex.Count;
            // Indexes were collected in ascending order, so removing from the end keeps the ones
            // still pending valid.
            for (i = nListCount - 1; i >= 0; i--)
            {
                int nIndex = lstIndex[i];
                lstOriCutList.RemoveAt(nIndex);

            }
            lstCutList = new List<string>(lstOriCutList);

            return lstCutList;
        }

        /// <summary>
        /// 从左右树中得到事件表达式的剖分表达式
        /// </summary>
        /// <param name="sCutStr"></param>
        /// <returns></returns>
        public List<string> GetEventListFromOneCutStr(string sCutStr)
        {
            // Splits a cut set on '<' without mapping, so "A<B<C" gives [A, B, C] and "" gives
            // [""]. A leading '<' is not a split point, so "<A" stays one item.
            List<string> lstCutList = new List<string>();

            int nMarkIndex = sCutStr.IndexOf('<', 0);
            int nArIndex = 0;
            int nStrLen = sCutStr.Length;
            while (nMarkIndex > 0)
            {
                string sTempMark = sCutStr.Substring(nArIndex, nMarkIndex - nArIndex);
                lstCutList.Add(sTempMark);
                nArIndex = nMarkIndex + 1;
                nMarkIndex = sCutStr.IndexOf('<', nArIndex);

            }

            string sTempMark1 = sCutStr.Substring(nArIndex, nStrLen - nArIndex);
            lstCutList.Add(sTempMark1);

            return lstCutList;
        }

        /// <summary>
        /// Stores the caller's Hashtable itself, so later changes the caller makes affect lookups.
        /// Lookups happen during expansion, not while the tree is built, so it only needs to be set
        /// before GetSeqCutSetStrFromBinTree runs.
        /// </summary>
        public void SetEventCodeNameTable(Hashtable htTable)
        {
            m_htBotEventCodeNameTalbe = htTable;
        }

        /// <summary>
        /// Scans m_ltConvertedSparePartList for 'key;value' entries whose key equals sSparePartName
        /// and returns the values in list order. The split is at the first ';', and entries with no
        /// ';' or with ';' at index 0 are skipped. Example: ["Y1;M1", "Y2;M2", "Y1;M3"] with "Y1"
        /// gives [M1, M3].
        /// </summary>
        private List<string> GetMainPartList(string sSparePartName)
        {
            List<string> lstReturn = new List<string>();
            int nIndex;
            int nStrLen;
            string sOperand, sMainPartName;
            foreach (string sTempStr in m_ltConvertedSparePartList)
            {
                nIndex = sTempStr.IndexOf(';');
                if (nIndex > 0)
                {
                    sOperand = sTempStr.Substring(0, nIndex);
                    if (sOperand == sSparePartName)
                    {
                        nStrLen = sTempStr.Length;
                        sMainPartName = sTempStr.Substring(nIndex + 1, nStrLen - nIndex - 1);
                        lstReturn.Add(sMainPartName);
                    }
                }
            }

            return lstReturn;
        }
    }
}
