// Stand-in for Amplitude (Amplitude analytics SDK for Unity): events, revenue and user properties, logged and kept, nothing sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// One shared instance. Calls are logged with the prefix "[Amplitude]" and kept for tests in the
/// StandIn* members; the instance is replaced on EngineLoop.Resetting.
/// </summary>
public class Amplitude
{
    private static Amplitude _instance;

    private readonly List<StandInEvent> _events = new List<StandInEvent>();
    private readonly List<StandInRevenue> _revenues = new List<StandInRevenue>();
    private readonly Dictionary<string, object> _userProperties = new Dictionary<string, object>();

    static Amplitude()
    {
        EngineLoop.Resetting += () => _instance = null;
    }

    public static Amplitude Instance
    {
        get { return _instance ?? (_instance = new Amplitude()); }
    }

    /// <summary>When false, calls are still kept but not written to the console.</summary>
    public bool logging;

    /// <summary>Stand-in only: logged events, oldest first.</summary>
    public IReadOnlyList<StandInEvent> StandInEvents
    {
        get { return _events.AsReadOnly(); }
    }

    /// <summary>Stand-in only: logged revenue, oldest first.</summary>
    public IReadOnlyList<StandInRevenue> StandInRevenues
    {
        get { return _revenues.AsReadOnly(); }
    }

    /// <summary>Stand-in only: the user properties set so far (later values replace earlier ones).</summary>
    public IReadOnlyDictionary<string, object> StandInUserProperties
    {
        get { return _userProperties; }
    }

    public void init(string apiKey)
    {
        Log("init apiKey=" + apiKey);
    }

    public void logEvent(string evt, IDictionary<string, object> eventProperties)
    {
        var properties = eventProperties == null
            ? new Dictionary<string, object>()
            : new Dictionary<string, object>(eventProperties);
        _events.Add(new StandInEvent(evt, properties));
        Log("logEvent " + evt + Describe(properties));
    }

    public void logRevenue(string productId, int quantity, double price, string receipt, string receiptSignature)
    {
        _revenues.Add(new StandInRevenue(productId, quantity, price, receipt, receiptSignature));
        Log($"logRevenue productId={productId} quantity={quantity} price={price.ToString(CultureInfo.InvariantCulture)}");
    }

    public void setUserId(string userId)
    {
        Log("setUserId " + userId);
    }

    public void setUserProperty(string property, int value)
    {
        _userProperties[property] = value;
        Log($"setUserProperty {property}={value}");
    }

    public void setUserProperty(string property, string value)
    {
        _userProperties[property] = value;
        Log($"setUserProperty {property}={value}");
    }

    public void setUserProperties(IDictionary<string, object> properties)
    {
        if (properties == null)
        {
            return;
        }

        foreach (var pair in properties)
        {
            _userProperties[pair.Key] = pair.Value;
        }

        Log("setUserProperties" + Describe(properties));
    }

    private void Log(string message)
    {
        if (logging)
        {
            Debug.Log("[Amplitude] " + message);
        }
    }

    private static string Describe(IEnumerable<KeyValuePair<string, object>> properties)
    {
        var pairs = properties.Select(p => p.Key + "=" + Convert(p.Value)).ToArray();
        return pairs.Length == 0 ? string.Empty : " " + string.Join(",", pairs);
    }

    private static string Convert(object value)
    {
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>Stand-in only: one logged event.</summary>
    public sealed class StandInEvent
    {
        public StandInEvent(string name, Dictionary<string, object> properties)
        {
            Name = name;
            Properties = properties;
        }

        public string Name { get; }
        public Dictionary<string, object> Properties { get; }
    }

    /// <summary>Stand-in only: one logged revenue entry.</summary>
    public sealed class StandInRevenue
    {
        public StandInRevenue(string productId, int quantity, double price, string receipt, string receiptSignature)
        {
            ProductId = productId;
            Price = price;
        }

        public string ProductId { get; }
        public double Price { get; }
    }
}
