/*
 * Converts an amount in a given currency. It builds a rate table from serialized settings, then
 * passes RemoteSettingsManager both the raw amount and a locally converted fallback;
 * RemoteSettingsManager produces the returned value.
 */
using System;
using System.Collections.Generic;
using Game.Managers.RemoteSettingsManager;

namespace Game.Managers.CurrencyManager
{
    public class CurrencyManager
    {
        private readonly Dictionary<CurrencyType, float> _index = new();
        private readonly RemoteSettingsManager.RemoteSettingsManager _remoteSettingsManager;

        private readonly Settings _settings;

        public CurrencyManager(RemoteSettingsManager.RemoteSettingsManager remoteSettingsManager, Settings settings)
        {
            _remoteSettingsManager = remoteSettingsManager;
            _settings = settings;

            // Later pairs overwrite earlier ones for the same currency, and a null CurrencyPairs
            // array makes this loop throw.
            foreach (var par in _settings.CurrencyPairs)
            {
                _index[par.Currency] = par.Rate;
            }
        }

        public float GetValue(CurrencyType currencyType, float count)
        {
            if (_index.TryGetValue(currencyType, out var rate))
            {
                // The third argument is the amount divided by the local rate: 10 at rate 2 gives
                // 5. A rate of zero gives infinity or NaN under float division.
                return _remoteSettingsManager.GetCurrencyValue(currencyType, count, count/ rate);
            }

            // Without a local rate, the unconverted amount is passed as both values.
            return _remoteSettingsManager.GetCurrencyValue(currencyType, count, count);
        }

        /// <summary>
        /// Unity serializes enum fields by their underlying number, so inserting or reordering
        /// names changes which currency existing settings hold.
        /// </summary>
        public enum CurrencyType
        {
            USD, CAD, CUP, EUR, AED, AFN, ALL, AMD,
            ARS, AUD, AZN, BAM, BDT, BGN, BHD, BIF, BND, BOB, BRL, BWP, BYR, BZD, CDF, CHF, CLP, CNY, COP, CRC, CVE,
            CZK, DJF, DKK, DOP, DZD, EEK, EGP, ERN, ETB, GBP, GEL, GHS, GNF, GTQ, HKD, HNL, HRK, HUF, IDR, ILS, INR,
            IQD, IRR, ISK, JMD, JOD, JPY, KES, KHR, KMF, KRW, KWD, KZT, LBP, LKR, LTL, LVL, LYD, MAD, MDL, MGA, MKD,
            MMK, MWK, MOP, MUR, MXN, MYR, MZN, NAD, NGN, NIO, NOK, NPR, NZD, OMR, PAB, PEN, PHP, PKR, PLN, PYG, QAR,
            RON, RSD, RUB, RWF, SAR, SDG, SEK, SGD, SOS, SYP, THB, TND, TOP, TRY, TTD, TWD, TZS, UAH, UGX, UYU, UZS,
            VEF, VND, XAF, XOF, YER, ZAR, ZMK,
            GIP, SVC, XPF, SSP, LSL, MRU, WST, KGS, SRD, SBD, LAK, TJS, AOA, MVR, BSD, SZL, VES, GYD, ANG, VUV, BYN, TMT, XCD,
            AWG, ZMW, GMD, MRO, STN, SLL, SCR, BBD, FJD, PGK, LRD, HTG, MNT
        }

        [Serializable]
        public class CurrencyPair
        {
            public CurrencyType Currency;
            public float Rate;
        }

        [Serializable]
        public class Settings
        {
            public CurrencyPair[] CurrencyPairs;
        }
    }
}
