// Stand-in for Grasshopper's GH_IO archive: named items and indexed chunks in memory, with an XML form; only what Cyclops calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    public enum GH_Message_Type
    {
        info,
        warning,
        error
    }

    public interface GH_IWriter
    {
        void SetString(string itemName, string itemValue);
        void SetInt32(string itemName, int itemValue);
        void SetDouble(string itemName, double itemValue);
        void SetBoolean(string itemName, bool itemValue);
        GH_IWriter CreateChunk(string name);
        GH_IWriter CreateChunk(string name, int index);
    }

    public interface GH_IReader
    {
        bool ItemExists(string itemName);
        string GetString(string itemName);
        int GetInt32(string itemName);
        double GetDouble(string itemName);
        bool GetBoolean(string itemName);
        bool TryGetString(string itemName, ref string value);
        GH_IReader FindChunk(string name);
        GH_IReader FindChunk(string name, int index);
        void AddMessage(string message, GH_Message_Type type);
    }

    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
        private readonly List<GH_Chunk> _chunks = new List<GH_Chunk>();
        private readonly List<string> _messages = new List<string>();
        private GH_Chunk _parent;

        public GH_Chunk(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }
        public int Index { get; }

        // The messages of the whole archive, kept at its root.
        public IList<string> Messages => _parent != null ? _parent.Messages : _messages;

        public void SetString(string itemName, string itemValue) => _items[itemName] = itemValue;

        public void SetInt32(string itemName, int itemValue) => _items[itemName] = itemValue;

        public void SetDouble(string itemName, double itemValue) => _items[itemName] = itemValue;

        public void SetBoolean(string itemName, bool itemValue) => _items[itemName] = itemValue;

        public GH_IWriter CreateChunk(string name) => CreateChunk(name, 0);

        public GH_IWriter CreateChunk(string name, int index)
        {
            var chunk = new GH_Chunk(name, index) { _parent = this };
            _chunks.Add(chunk);
            return chunk;
        }

        public bool ItemExists(string itemName) => _items.ContainsKey(itemName);

        public string GetString(string itemName) => (string)Get(itemName);

        public int GetInt32(string itemName) => (int)Get(itemName);

        public double GetDouble(string itemName) => (double)Get(itemName);

        public bool GetBoolean(string itemName) => (bool)Get(itemName);

        public bool TryGetString(string itemName, ref string value)
        {
            if (!_items.TryGetValue(itemName, out var item) || !(item is string text)) return false;
            value = text;
            return true;
        }

        public GH_IReader FindChunk(string name) => _chunks.FirstOrDefault(c => c.Name == name);

        public GH_IReader FindChunk(string name, int index) => _chunks.FirstOrDefault(c => c.Name == name && c.Index == index);

        public void AddMessage(string message, GH_Message_Type type) => Messages.Add($"{type}: {message}");

        private object Get(string itemName) =>
            _items.TryGetValue(itemName, out var item) ? item : throw new KeyNotFoundException($"Item '{itemName}' is not in chunk '{Name}'.");

        internal XElement ToXml()
        {
            var element = new XElement("chunk", new XAttribute("name", Name), new XAttribute("index", Index));
            foreach (var item in _items)
            {
                var type = item.Value == null ? "null" : item.Value is string ? "string" : item.Value is int ? "int" : item.Value is double ? "double" : "bool";
                element.Add(new XElement("item", new XAttribute("name", item.Key), new XAttribute("type", type), item.Value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(item.Value, CultureInfo.InvariantCulture)));
            }
            foreach (var chunk in _chunks) element.Add(chunk.ToXml());
            return element;
        }

        internal void FromXml(XElement element)
        {
            _items.Clear();
            _chunks.Clear();
            foreach (var item in element.Elements("item"))
            {
                var text = item.Value;
                switch ((string)item.Attribute("type"))
                {
                    case "string":
                        _items[(string)item.Attribute("name")] = text;
                        break;
                    case "int":
                        _items[(string)item.Attribute("name")] = int.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case "double":
                        _items[(string)item.Attribute("name")] = double.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case "bool":
                        _items[(string)item.Attribute("name")] = bool.Parse(text);
                        break;
                    default:
                        _items[(string)item.Attribute("name")] = null;
                        break;
                }
            }
            foreach (var child in element.Elements("chunk"))
            {
                var chunk = new GH_Chunk((string)child.Attribute("name"), (int)child.Attribute("index")) { _parent = this };
                chunk.FromXml(child);
                _chunks.Add(chunk);
            }
        }
    }

    public class GH_LooseChunk : GH_Chunk
    {
        public GH_LooseChunk(string name) : base(name, 0)
        {
        }

        /// <summary>
        /// Writes this stub's own XML, with nested "chunk" and "item" elements that carry "name",
        /// "index" and "type" attributes; Grasshopper's XML archives use another layout, so their
        /// text and this one do not match.
        /// </summary>
        public string Serialize_Xml() => ToXml().ToString();

        public bool Deserialize_Xml(string xml)
        {
            try
            {
                FromXml(XElement.Parse(xml));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
