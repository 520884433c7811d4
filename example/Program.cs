using System;
using System.Collections.Generic;
using DynSetExpParser;
using MarkovChainDeal;

namespace Example
{
    /// <summary>
    /// One entry for each library: "cutsets EXPRESSION" and "chain KEY...".
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string sEntry = args.Length > 0 ? args[0] : "";
            if (sEntry == "cutsets" && args.Length == 2)
            {
                ExpParser parser = new ExpParser();
                Console.WriteLine("cut sets:         " + string.Join(", ", parser.GetSeqCutSetListFromBinTree(args[1])));
                Console.WriteLine("minimal cut sets: " + string.Join(", ", parser.GetMinSeqCutSetListFromBinTree(args[1])));
                return 0;
            }
            if (sEntry == "chain" && args.Length > 1)
            {
                Markov markov = new Markov();
                markov.InitLamdaList(null, null);
                List<string> ltChain = new List<string>(args);
                ltChain.RemoveAt(0);
                Console.WriteLine("failure probability: " + markov.ComputeOneChainResult(ltChain));
                return 0;
            }
            Console.Error.WriteLine("usage: Example.exe cutsets \"Y1;Y2<Y3\" | chain p1 s1");
            return 2;
        }
    }
}
