/*
 * Holds JSON as a tree of nodes: JSONClass maps keys to nodes, JSONArray keeps them in order, and
 * JSONData keeps every scalar as a string. Text enters through Parse, which walks a
 * System.Text.Json document into that tree. SaveToFile and LoadFromFile move the tree to and from
 * a compact binary form through Serialize and Deserialize. Indexers on a missing key or index
 * return a JSONLazyCreator tied to the parent, so a write through such a chain builds the missing
 * objects and arrays along the way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}

	/// <summary>
	/// A JSON value, array or object. Reading a missing key or index gives an empty node that, once
	/// written, adds itself to its parent.
	/// </summary>
	public class JSONNode
	{
		public virtual JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, aIndex); }
			set { }
		}

		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public int AsInt
		{
			get
			{
				int v = 0;
				// A failed parse leaves v at 0, so text such as "3.5" or "true" reads as 0; the
				// invariant culture keeps the result independent of the machine's locale.
				int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
				return v;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public float AsFloat
		{
			get
			{
				float v = 0;
				float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
				return v;
			}
			// The "R" format writes enough digits for AsFloat to read back the same float.
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public JSONArray AsArray { get { return this as JSONArray; } }

		public static implicit operator JSONNode(string aValue)
		{
			return new JSONData(aValue);
		}

		public static implicit operator string(JSONNode aNode)
		{
			return aNode == null ? null : aNode.Value;
		}

		public virtual void Serialize(BinaryWriter aWriter)
		{
		}

		/// <summary>
		/// Writes the binary form: each node its tag, then its text, or its count and items.
		/// </summary>
		public void SaveToFile(string aFileName)
		{
			// The folder is created first because File.Create fails when the directory is missing;
			// an existing file is overwritten.
			Directory.CreateDirectory(new FileInfo(aFileName).Directory.FullName);
			using (FileStream f = File.Create(aFileName))
			{
				Serialize(new BinaryWriter(f));
			}
		}

		public static JSONNode Deserialize(BinaryReader aReader)
		{
			// Each node starts with its tag byte; only the Array, Class and Value tags are
			// handled, and any other byte throws InvalidDataException.
			JSONBinaryTag tag = (JSONBinaryTag)aReader.ReadByte();
			int count;
			switch (tag)
			{
			case JSONBinaryTag.Array:
				count = aReader.ReadInt32();
				JSONArray array = new JSONArray();
				for (int i = 0; i < count; i++)
					array.Add(null, Deserialize(aReader));
				return array;
			case JSONBinaryTag.Class:
				count = aReader.ReadInt32();
				JSONClass obj = new JSONClass();
				for (int i = 0; i < count; i++)
				{
					// Each key is the length-prefixed string that JSONClass.Serialize wrote just
					// before that entry's value.
					string key = aReader.ReadString();
					obj.Add(key, Deserialize(aReader));
				}
				return obj;
			case JSONBinaryTag.Value:
				return new JSONData(aReader.ReadString());
			default:
				throw new InvalidDataException("Unknown JSONBinaryTag: " + tag);
			}
		}

		public static JSONNode LoadFromFile(string aFileName)
		{
			using (FileStream f = File.OpenRead(aFileName))
			{
				return Deserialize(new BinaryReader(f));
			}
		}

		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
			{
				// The tree is built inside the using block because JsonElement values can't be
				// used after the document is disposed; malformed text throws JsonException here.
				return FromElement(doc.RootElement);
			}
		}

		private static JSONNode FromElement(JsonElement aElement)
		{
			JSONNode node;
			switch (aElement.ValueKind)
			{
			case JsonValueKind.Object:
				node = new JSONClass();
				foreach (JsonProperty p in aElement.EnumerateObject())
					node.Add(p.Name, FromElement(p.Value));
				return node;
			case JsonValueKind.Array:
				node = new JSONArray();
				foreach (JsonElement e in aElement.EnumerateArray())
					node.Add(null, FromElement(e));
				return node;
			case JsonValueKind.String:
				return new JSONData(aElement.GetString());
			default:
				// Numbers, true, false and null keep their raw source text, so a JSON null becomes
				// a JSONData whose Value is "null", and 1e3 stays "1e3".
				return new JSONData(aElement.GetRawText());
			}
		}
	}

	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				// An out-of-range read gives a lazy creator, so a later write through it lands in
				// the setter below.
				if (aIndex < 0 || aIndex >= m_List.Count)
					return base[aIndex];
				return m_List[aIndex];
			}
			set
			{
				// Any out-of-range index appends rather than placing the item: on an empty array,
				// a[5] = x stores x at index 0.
				if (aIndex < 0 || aIndex >= m_List.Count)
					m_List.Add(value);
				else
					m_List[aIndex] = value;
			}
		}

		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(aItem);
		}

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Array);
			aWriter.Write(m_List.Count);
			for (int i = 0; i < m_List.Count; i++)
				m_List[i].Serialize(aWriter);
		}
	}

	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (m_Dict.TryGetValue(aKey, out node))
					return node;
				return base[aKey];
			}
			set { m_Dict[aKey] = value; }
		}

		public override int Count { get { return m_Dict.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			m_Dict[aKey] = aItem;
		}

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Dict.Count);
			foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
			{
				aWriter.Write(pair.Key);
				pair.Value.Serialize(aWriter);
			}
		}
	}

	public class JSONData : JSONNode
	{
		private string m_Data;

		public JSONData(string aData)
		{
			m_Data = aData;
		}

		public override string Value
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data);
		}
	}

	/// <summary>
	/// Stands for a key or index that is not there yet; writing through it creates the value, array or
	/// object and stores it in the parent.
	/// </summary>
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;
		private int m_Index;

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		public JSONLazyCreator(JSONNode aNode, int aIndex)
		{
			m_Node = aNode;
			m_Index = aIndex;
		}

		private void Set(JSONNode aValue)
		{
			// m_Key is null when the index constructor built this creator, and then the write goes
			// by index.
			if (m_Key == null)
				m_Node[m_Index] = aValue;
			else
				m_Node[m_Key] = aValue;
		}

		public override JSONNode this[string aKey]
		{
			set
			{
				// For node["a"]["b"]["c"] = v, the inner creator wraps v as {c:v} and writes it
				// into the outer creator, which wraps it as {b:{c:v}} and stores it in node["a"].
				JSONClass obj = new JSONClass();
				obj.Add(aKey, value);
				Set(obj);
			}
		}

		public override JSONNode this[int aIndex]
		{
			set
			{
				JSONArray array = new JSONArray();
				array.Add(null, value);
				Set(array);
			}
		}

		public override string Value
		{
			// A missing entry reads as an empty string, so AsInt and AsFloat on it give 0.
			get { return string.Empty; }
			set { Set(new JSONData(value)); }
		}
	}
}
