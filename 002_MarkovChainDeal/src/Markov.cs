/*
 * Computes probabilities for chains of events from a table of per-key rates, using exponential
 * terms evaluated at a time point. InitLamdaList or SetLamdaList supplies the rate table. On the
 * next compute call, Initialize finds the power of ten n that lifts the largest rate to at least
 * 0.1, builds a table of rates times 10^n, and uses 10^n as the time point if none was set.
 * ComputeOneChainResult reads only the two rate tables, while ComputeOneChainLiuDongResult also
 * reads the public factor and event tables, which callers fill beforehand.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace MarkovChainDeal
{
    public class Markov
    {
        /// <summary>
        /// Rates keyed by event name; Initialize and GetMaxLamda unbox them with a cast, so the
        /// values must be boxed doubles.
        /// </summary>
        private Hashtable m_htLamdaList;

        /// <summary>
        /// Power of ten n from GetExpandizer; it is 3 for the default rates, because 0.00025 needs
        /// three shifts to reach 0.25. It also scales the factor table.
        /// </summary>
        private int m_nLamdaExpandizer = 0;

        /// <summary>
        /// Each rate times 10^n, rebuilt by Initialize; with the defaults, p1's 0.00023 becomes
        /// 0.23.
        /// </summary>
        private Hashtable m_htExpandizedLamdaList;

        /// <summary>
        /// False until Initialize runs; SetLamdaList clears it so the scaled table follows a new
        /// rate table.
        /// </summary>
        private bool m_bInit = false;

        private Hashtable m_htAlphaLish;

        /// <summary>
        /// Negative means not chosen, and Initialize then replaces it with 10^n (1000 for the
        /// defaults); a non-negative value is kept.
        /// </summary>
        public double m_dTimePoint = -1;

        /// <summary>
        /// Per-key factors for ComputeOneChainLiuDongResult, scaled by the same 10^n as the rates;
        /// empty until callers fill it.
        /// </summary>
        public Hashtable m_htFactorList = new Hashtable();

        /// <summary>
        /// Every value here is multiplied into the alpha product of ComputeOneChainLiuDongResult;
        /// it has no initializer, so it must be assigned before that call.
        /// </summary>
        public Hashtable m_ltSSEventList;

        public void InitLamdaList(Hashtable htLamdaList, Hashtable htAlphaLish)
        {
            if (htLamdaList != null)
            {
                m_htLamdaList = htLamdaList;
            }
            else
            {
                // Hashtable.Add throws on an existing key, so the defaults can only go into a
                // table that lacks p1, p2, s1 and s2.
                if (m_htLamdaList == null)
                    m_htLamdaList = new Hashtable();

                m_htLamdaList.Add("p1", 0.00023);
                m_htLamdaList.Add("p2", 0.00025);
                m_htLamdaList.Add("s1", 0.00011);
                m_htLamdaList.Add("s2", 0.00012);
            }

            if (htAlphaLish != null)
            {
                m_htAlphaLish = htAlphaLish;
            }
            else
            {
                if (m_htAlphaLish == null)
                    m_htAlphaLish = new Hashtable();

                m_htAlphaLish.Add("p1", 1);
                m_htAlphaLish.Add("p2", 1);
                m_htAlphaLish.Add("s1", 0);
                m_htAlphaLish.Add("s2", 0);
            }
        }

        /// <summary>
        /// Runs on the first compute call, and again after SetLamdaList gives a new rate table, so the
        /// scaled table always matches the current rates.
        /// </summary>
        private void Initialize()
        {
            // Only the largest rate sets n, so every rate is scaled by the same power and the
            // ratios between rates stay the same.
            double dMaxLamda = GetMaxLamda();
            double dVal = 0;
            double dExpandize = 0;
            m_htExpandizedLamdaList = new Hashtable();
            m_nLamdaExpandizer = GetExpandizer(dMaxLamda);

            foreach (string strKey in m_htLamdaList.Keys)
            {
                dVal = (double)m_htLamdaList[strKey];

                // n is 0 when the largest rate is already at least 0.1 or is not positive, and the
                // rates are then copied unscaled.
                if (m_nLamdaExpandizer > 0)
                    dExpandize = dVal * Math.Pow(10, m_nLamdaExpandizer);
                else
                    dExpandize = dVal;

                m_htExpandizedLamdaList.Add(strKey, dExpandize);
            }

            if (m_dTimePoint < 0)
            {
                m_dTimePoint = Math.Pow(10, m_nLamdaExpandizer);
            }

            m_bInit = true;
        }

        /// <summary>
        /// Multiplies a positive value by 10 until it reaches at least 0.1, so 0.00011 becomes
        /// 0.11; zero and negative values come back unchanged.
        /// </summary>
        private double Expandize(double dOriVal)
        {
            double dRetVal = dOriVal;

            if (dRetVal > 0)
            {
                while (dRetVal < 0.1)
                {
                    dRetVal = dRetVal * 10;
                }
            }

            return dRetVal;
        }

        /// <summary>
        /// Counts the shifts Expandize would make: 0.00025 gives 3, while 0.5, 0 or a negative
        /// value gives 0.
        /// </summary>
        private int GetExpandizer(double dOriVal)
        {
            int nRetVal = 0;
            double dVal = dOriVal;

            if (dVal > 0)
            {
                while (dVal < 0.1)
                {
                    dVal = dVal * 10;
                    nRetVal = nRetVal + 1;
                }
            }

            return nRetVal;
        }

        /// <summary>
        /// The maximum starts at 0, so an empty table or one with no positive rate gives 0, and n
        /// is then 0.
        /// </summary>
        private double GetMaxLamda()
        {
            double dRetVal = 0;
            double dVal = 0;
            double dMax = 0;

            foreach (string strKey in m_htLamdaList.Keys)
            {
                dVal = (double)m_htLamdaList[strKey];

                if (dVal > dMax)
                    dMax = dVal;
            }

            dRetVal = dMax;
            return dRetVal;
        }

        /// <summary>
        /// Returns 1 minus the sum over elements i of e^(-rate_i*T) times the product over other
        /// elements j of s_j/(s_j - s_i), where s is a scaled rate. The 10^n cancels because each
        /// product has equal factor counts above and below. With the defaults, chain p1, s1 and T
        /// 1000, the terms are 0.11*e^-0.23/(-0.12) ≈ -0.728 and 0.23*e^-0.11/0.12 ≈ 1.717, so the
        /// result is ≈ 0.011. An empty chain gives 1.
        /// </summary>
        public double ComputeOneChainResult(List<string> ltChain)
        {
            double dRetVal = 0;
            int nChainLength = ltChain.Count;
            int i = 0;
            string tmpKey = "", tmpKey2 = "";
            double dProductVal = 0;
            double dDenominatorVal = 0;
            int j = 0;
            double dTmpVal = 0;
            double dTmpVal2 = 0;
            double dLamdaVal = 0;
            double dTmp1 = 0;
            double dTmp2 = 0;
            double dTotalVal = 0;

            if (!m_bInit)
            {
                Initialize();
            }

            for (i = 0; i < nChainLength; i++)
            {
                tmpKey = ltChain[i];

                if (m_htLamdaList.ContainsKey(tmpKey))
                    dLamdaVal = Convert.ToDouble(m_htLamdaList[tmpKey]);

                if (m_htExpandizedLamdaList.ContainsKey(tmpKey))
                    dTmpVal2 = Convert.ToDouble(m_htExpandizedLamdaList[tmpKey]);

                dProductVal = 1;
                dDenominatorVal = 1;
                for (j = 0; j < nChainLength; j++)
                {
                    tmpKey2 = ltChain[j];

                    // Skips by key, not by position, so a repeated key drops all of its copies
                    // from its own product; two keys with equal scaled rates give a zero
                    // denominator.
                    if (tmpKey2 == tmpKey)
                        continue;

                    if (m_htExpandizedLamdaList.ContainsKey(tmpKey2))
                    {
                        dTmpVal = Convert.ToDouble(m_htExpandizedLamdaList[tmpKey2]);
                        dProductVal = dProductVal * dTmpVal;
                        dDenominatorVal = dDenominatorVal * (dTmpVal - dTmpVal2);
                    }
                }

                // The exponent uses the unscaled rate with the time point, while the coefficient
                // above uses scaled rates; with the default time point of 10^n the product
                // rate*time keeps the scaled magnitude.
                dTmp1 = Math.Exp(-dLamdaVal * m_dTimePoint);
                dTmp2 = dProductVal * dTmp1 / dDenominatorVal;
                dTotalVal = dTotalVal + dTmp2;
            }

            dRetVal = 1 - dTotalVal;
            return dRetVal;
        }

        public double ComputeOneChainLiuDongResult(List<string> ltChain)
        {
            double dRetVal = 0;
            int nChainLength = ltChain.Count;
            int i = 0;
            string tmpKey = "";
            int j = 0;
            double dTmpVal = 0;
            double dTmpVal2 = 1;
            double dAlphaVal = 1;
            double dLamdaVal = 1;
            double dTmpLamdaVal = 0;
            double dOutsideVal = 1;
            string tmpKey3 = "";
            double dTmpLamdaVal2 = 0;
            double dTmp2 = 1;
            double dTmpLamdaVal3 = 1;

            if (!m_bInit)
            {
                Initialize();
            }

            for (i = 0; i < nChainLength; i++)
            {
                tmpKey = ltChain[i];

                if (m_htLamdaList.ContainsKey(tmpKey))
                    dTmpLamdaVal = Convert.ToDouble(m_htLamdaList[tmpKey]);

                if (m_htExpandizedLamdaList.ContainsKey(tmpKey))
                    dTmpVal = Convert.ToDouble(m_htExpandizedLamdaList[tmpKey]);

                // Product of the chain's scaled rates; it starts at 1, so an empty chain leaves 1.
                dLamdaVal = dLamdaVal * dTmpVal;
            }

            foreach (string strKey in m_ltSSEventList.Keys)
            {
                dTmpLamdaVal2 = Convert.ToDouble(m_ltSSEventList[strKey]);

                dAlphaVal = dAlphaVal * dTmpLamdaVal2;
            }

            // Set to 0 so that the next loop multiplies plain scaled factors; below, it holds each
            // element's unscaled factor for the exponent.
            dTmpLamdaVal3 = 0;
            for (i = 0; i < nChainLength; i++)
            {
                tmpKey = ltChain[i];

                if (m_htFactorList.Contains(tmpKey))
                {
                    dTmpLamdaVal2 = Convert.ToDouble(m_htFactorList[tmpKey]);
                    dTmpVal = dTmpLamdaVal2 * Math.Pow(10, m_nLamdaExpandizer);
                    dOutsideVal = dOutsideVal * (dTmpVal - dTmpLamdaVal3);
                }
            }

            // First term: the rate product times the alpha product, divided by the product of
            // scaled factors; scaled factors 0.2 and 0.5 divide by 0.1.
            dRetVal = dLamdaVal * dAlphaVal / dOutsideVal;

            for (i = 1; i <= nChainLength; i++)
            {
                tmpKey = ltChain[i - 1];

                if (m_htLamdaList.ContainsKey(tmpKey))
                    dTmpLamdaVal = Convert.ToDouble(m_htLamdaList[tmpKey]);

                if (m_htExpandizedLamdaList.ContainsKey(tmpKey))
                    dTmpVal = Convert.ToDouble(m_htExpandizedLamdaList[tmpKey]);

                dOutsideVal = 1;

                if (m_htFactorList.Contains(tmpKey))
                {
                    dTmpLamdaVal3 = Convert.ToDouble(m_htFactorList[tmpKey]);
                    dTmpVal = dTmpLamdaVal3 * Math.Pow(10, m_nLamdaExpandizer);

                    for (j = 1; j <= nChainLength; j++)
                    {
                        tmpKey3 = ltChain[j - 1];

                        if (j == i)
                            continue;

                        dTmpLamdaVal2 = Convert.ToDouble(m_htFactorList[tmpKey3]);
                        dTmpVal2 = dTmpLamdaVal2 * Math.Pow(10, m_nLamdaExpandizer);
                        dOutsideVal = dOutsideVal * (dTmpVal2 - dTmpVal);
                    }

                    // Multiplying by -f_i completes the term's denominator; with scaled factors
                    // 0.2 and 0.5, element 0.2 gets (0.5-0.2)*(-0.2) = -0.06.
                    dOutsideVal = dOutsideVal * -dTmpVal;
                }

                // Like ComputeOneChainResult, the exponent pairs the unscaled factor with the time
                // point.
                dTmp2 = dLamdaVal * dAlphaVal * Math.Exp(-dTmpLamdaVal3 * m_dTimePoint) / dOutsideVal;
                dRetVal = dRetVal + dTmp2;
            }

            return dRetVal;
        }

        /// <summary>
        /// A negative value is replaced by 10^n only when Initialize runs again.
        /// </summary>
        public void SetLifeHour(double dTimePoint)
        {
            m_dTimePoint = dTimePoint;
        }

        /// <summary>
        /// The next compute call rebuilds n and the scaled table; a time point already set,
        /// including the 10^n default from the earlier table, is kept.
        /// </summary>
        public void SetLamdaList(Hashtable htTable)
        {
            m_htLamdaList = htTable;
            m_bInit = false;
        }
    }
}
