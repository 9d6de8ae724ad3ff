// Stand-in for SimpleJSON.JSONArray (SimpleJSON library): a JSON array.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override IEnumerable<JSONNode> Children
        {
            get { return _items.ToArray(); }
        }

        public void Add(JSONNode item)
        {
            _items.Add(item ?? new JSONNull());
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('[');
            for (var i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }

                _items[i].WriteTo(builder);
            }
            builder.Append(']');
        }
    }
}
