/*
 * Pins ExpParser's output with xUnit. An expression string becomes a binary tree, and the tree
 * expands into sequence cut sets written as "A<B" and joined by "+". The tests also cover renaming
 * event codes, spare parts pulled in by brace groups, and a minimal list that drops repeats. Some
 * tests set public fields and call ChangeExpression first.
 */
using System.Collections;
using System.Collections.Generic;
using DynSetExpParser;
using Xunit;

namespace Tests
{
    public class ExpParserTests
    {
        private static List<string> CutSets(string sExp)
        {
            return new ExpParser().GetSeqCutSetListFromBinTree(sExp);
        }

        [Fact]
        public void ParsesAnExpressionIntoItsTree()
        {
            ExpParser parser = new ExpParser();
            parser.m_sExpStr = "Y1;Y2<Y3";
            // The tree is built only by ChangeExpression, after m_sExpStr is set.
            parser.ChangeExpression();
            TreeNode<nodExp> tree = parser.GetExpTree();

            // In "Y1;Y2<Y3" the ";" binds tighter, so "<" is the root and the ";" pair is its left
            // child.
            Assert.Equal(DynExpOperator.YT_DYN_PRE, tree.Data.nOperator);
            Assert.Equal(DynExpOperator.YT_DYN_SEMI, tree.LChild.Data.nOperator);
            Assert.Equal("Y1", tree.LChild.LChild.Data.sOperand);
            Assert.Equal("Y2", tree.LChild.RChild.Data.sOperand);
            Assert.Equal("Y3", tree.RChild.Data.sOperand);
            Assert.Same(tree, tree.LChild.uParent);
        }

        [Fact]
        public void SequenceCutSetsOfOperatorsAndGroups()
        {
            // ";" yields both orders of its operands, with the reversed one first.
            Assert.Equal(new[] { "Y2<Y1", "Y1<Y2" }, CutSets("Y1;Y2"));
            Assert.Equal(new[] { "Y2<Y1<Y3", "Y1<Y2<Y3" }, CutSets("[Y1;Y2]<Y3"));
            Assert.Equal(new[] { "Y1", "Y2" }, CutSets("[Y1]+[Y2]"));
            Assert.Equal(new[] { "Y1", "Y2<Y3" }, CutSets("Y1+Y2<Y3"));
        }

        [Fact]
        public void CutSetsFromTheTreeOverloadsMatchTheStringOne()
        {
            ExpParser parser = new ExpParser();
            parser.m_sExpStr = "Y1;Y2";
            parser.ChangeExpression();
            TreeNode<nodExp> tree = parser.GetExpTree();

            Assert.Equal("Y2<Y1+Y1<Y2", parser.GetSeqCutSetStrFromBinTree(tree, 0));
            Assert.Equal(new[] { "Y2<Y1", "Y1<Y2" }, parser.GetSeqCutSetListFromBinTree(tree));
        }

        [Fact]
        public void EventCodesAreReplacedByTheirNames()
        {
            ExpParser parser = new ExpParser();
            Hashtable table = new Hashtable();
            table["Y1"] = "Pump";
            table["Y2"] = "Valve";
            parser.SetEventCodeNameTable(table);

            Assert.Equal(new[] { "Pump<Valve" }, parser.GetSeqCutSetListFromBinTree("Y1<Y2"));
        }

        [Fact]
        public void SparePartGroupAddsItsMainParts()
        {
            ExpParser parser = new ExpParser();
            parser.m_ltConvertedSparePartList = new List<string> { "Y2;Main" };

            // With the list entry "Y2;Main", the brace group marks Y2 with "@" and "$" and adds a
            // cut set with Main in Y2's place.
            Assert.Equal(new[] { "Y1<Y2@", "Y2$<Y1", "Main<Y1" }, parser.GetSeqCutSetListFromBinTree("{Y1<Y2}"));
        }

        [Fact]
        public void MinimalCutSetsDropTheRepeatedOnes()
        {
            // The plain list keeps repeats. The minimal list drops exact duplicates, and Y1 does
            // not absorb Y12 although it is a prefix of it.
            Assert.Equal(new[] { "Y1<Y2", "Y1<Y2" }, CutSets("Y1<Y2+Y1<Y2"));
            Assert.Equal(new[] { "Y1<Y2" }, new ExpParser().GetMinSeqCutSetListFromBinTree("Y1<Y2+Y1<Y2"));
            Assert.Equal(new[] { "Y1", "Y12" }, new ExpParser().GetMinSeqCutSetListFromBinTree("Y1+Y12"));
        }

        [Fact]
        public void EventsOfOneCutSet()
        {
            Assert.Equal(new[] { "Y1", "Y2", "Y3" }, new ExpParser().GetEventListFromOneCutStr("Y1<Y2<Y3"));
        }

        [Fact]
        public void AnEmptyFirstPairLeavesNoLeadingPlus()
        {
            // Pairing Y1 with itself gives nothing, and the remaining cut set is not left with a
            // leading "+".
            Assert.Equal(new[] { "Y2<Y1" }, CutSets("[Y1+Y2]<Y1"));
            Assert.Equal(new[] { "Y1<Y2", "Y2<Y1" }, CutSets("[Y1+Y2];Y1"));
        }

        [Fact]
        public void EachExpressionOnOneParserStartsAtItsBeginning()
        {
            ExpParser parser = new ExpParser();

            // One parser handles each new string from its start, with nothing carried over from
            // the last call.
            Assert.Equal(new[] { "Y1<Y2" }, parser.GetSeqCutSetListFromBinTree("Y1<Y2"));
            Assert.Equal(new[] { "Y3<Y4" }, parser.GetSeqCutSetListFromBinTree("Y3<Y4"));
            Assert.Equal(new[] { "Y5" }, parser.GetSeqCutSetListFromBinTree("Y5"));
        }

        [Fact]
        public void AnExpressionNotStartingWithAnOperandGivesNoTree()
        {
            ExpParser parser = new ExpParser();

            // An expression starting with "X1" yields no cut sets and leaves no tree.
            Assert.Empty(parser.GetSeqCutSetListFromBinTree("X1<Y2"));
            Assert.Null(parser.GetExpTree());
        }
    }
}
