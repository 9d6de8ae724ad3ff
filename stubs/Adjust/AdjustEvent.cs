// Stand-in for com.adjust.sdk.AdjustEvent (Adjust attribution SDK): an event token with callback parameters and revenue.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        private readonly List<KeyValuePair<string, string>> _callbackParameters =
            new List<KeyValuePair<string, string>>();

        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        /// <summary>Stand-in only: what the event holds, for tests to read back.</summary>
        public string EventToken { get; }
        public double? Revenue { get; private set; }
        public string Currency { get; private set; }

        /// <summary>Stand-in only: every added pair in order; adding a key again keeps both.</summary>
        public IReadOnlyList<KeyValuePair<string, string>> CallbackParameters
        {
            get { return _callbackParameters.AsReadOnly(); }
        }

        public void addCallbackParameter(string key, string value)
        {
            _callbackParameters.Add(new KeyValuePair<string, string>(key, value));
        }

        public void setRevenue(double amount, string currency)
        {
            Revenue = amount;
            Currency = currency;
        }

        internal AdjustEvent Copy()
        {
            var copy = new AdjustEvent(EventToken) {Revenue = Revenue, Currency = Currency};
            copy._callbackParameters.AddRange(_callbackParameters);
            return copy;
        }

        internal string Describe()
        {
            var text = "token=" + EventToken;
            if (Revenue.HasValue)
            {
                text += " revenue=" + Revenue.Value.ToString(CultureInfo.InvariantCulture) + " " + Currency;
            }

            if (_callbackParameters.Count > 0)
            {
                text += " callback=" + string.Join(",", _callbackParameters.Select(p => p.Key + "=" + p.Value));
            }

            return text;
        }
    }
}
