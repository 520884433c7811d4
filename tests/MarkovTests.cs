/*
 * Checks Markov's chain results with xUnit. A chain is a list of keys whose rates come from the
 * table set up by InitLamdaList. The result is a failure probability at the time point set by
 * SetLifeHour. Results are compared to 12 decimal places.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MarkovChainDeal;
using Xunit;

namespace Tests
{
    public class MarkovTests
    {
        private static Markov WithDefaults()
        {
            Markov markov = new Markov();
            markov.InitLamdaList(null, null);
            return markov;
        }

        [Fact]
        public void DefaultRatesGiveTheChainFailureProbability()
        {
            Markov markov = WithDefaults();

            Assert.Equal(0.011307042976377, markov.ComputeOneChainResult(new List<string> { "p1", "s1" }), 12);
            // Without SetLifeHour, the time point is 1000.
            Assert.Equal(1000, markov.m_dTimePoint);
            // A one-key chain at that time point gives 1 - e^-0.23.
            Assert.Equal(1 - Math.Exp(-0.23), markov.ComputeOneChainResult(new List<string> { "p1" }), 12);
        }

        [Fact]
        public void LifeHourSetsTheTimePoint()
        {
            Markov markov = WithDefaults();
            markov.SetLifeHour(5000);

            Assert.Equal(0.184429902034866, markov.ComputeOneChainResult(new List<string> { "p1", "s1" }), 12);
        }

        [Fact]
        public void NewRatesTakeEffectAfterAFirstCompute()
        {
            Hashtable rates = new Hashtable();
            rates["p1"] = 0.002;
            rates["s1"] = 0.001;
            List<string> chain = new List<string> { "p1", "s1" };

            Markov markov = WithDefaults();
            markov.SetLifeHour(1000);
            markov.ComputeOneChainResult(chain);
            // Rates set after a compute match those of a fresh instance built with them, so the
            // second compute uses them.
            markov.SetLamdaList(rates);

            Markov fresh = new Markov();
            fresh.InitLamdaList(rates, null);
            fresh.SetLifeHour(1000);

            Assert.Equal(0.3995764008937, fresh.ComputeOneChainResult(chain), 12);
            Assert.Equal(0.3995764008937, markov.ComputeOneChainResult(chain), 12);
        }

        [Fact]
        public void ExitFactorsAndSwitchEventsGiveTheLiuDongResult()
        {
            Markov markov = WithDefaults();
            markov.SetLifeHour(1000);
            markov.m_htFactorList["p1"] = 0.00034;
            markov.m_htFactorList["s1"] = 0.00015;
            // The switch-event table is replaced with one entry, sw1 at 0.95, alongside exit
            // factors for both keys.
            markov.m_ltSSEventList = new Hashtable();
            markov.m_ltSSEventList["sw1"] = 0.95;

            Assert.Equal(0.0102312119289957, markov.ComputeOneChainLiuDongResult(new List<string> { "p1", "s1" }), 12);
        }

        [Fact]
        public void AnUnknownKeyAloneHasNoRateAndNeverFails()
        {
            Markov markov = WithDefaults();

            // A key missing from the default table contributes no rate, so the chain's result is
            // exactly 0.
            Assert.Equal(0, markov.ComputeOneChainResult(new List<string> { "q9" }));
        }
    }
}
