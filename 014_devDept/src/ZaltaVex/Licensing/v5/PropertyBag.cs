namespace ZaltaVex.Licensing.v5 {
	using System;
	using System.Collections;
	using System.Xml;
	using System.Xml.Serialization;
#if !PocketPC
    using System.Reflection.Emit;
#endif
    using System.Xml.Schema;
#if WindowsCE
#else
	[Serializable]
#endif
    sealed internal class PropertyBag : Bag {

		#region Constructors (1) 

		public PropertyBag() : base(Magic._6d12c868341f9f22562099aa60c711f4) {}

		#endregion Constructors 

		#region Indexers (2) 

		public string this[string key] {
			get {
				return this.MemberAttribs(key, new string[0]) as string;
			}
			set {
				Set(key, value);
			}
		}

		public string this[string key, string[] categories] {
			get {
				return this.MemberAttribs(key, categories) as string;
			}
		}

		#endregion Indexers 

		#region Methods (2) 

		internal override bool WriteXml(XmlWriter writer, LicenseFeatures features) {
			Check.NotNull(writer, Magic._1bb0b6764a49975a3e99ba20abde897d);
			if (Empty == true)
				return true;

			writer.WriteStartElement(Magic._664df62134a442e423c55e4029a7dd9f);
			foreach (DictionaryEntry entry in Internal) {
				if (entry.Value != null) {
					writer.WriteStartElement(Magic._6d12c868341f9f22562099aa60c711f4);
					writer.WriteAttributeString(Magic._172b4c530c5bbcfcc1be939fa28a53dc, entry.Key as string);
					writer.WriteAttributeString(Magic._b229c85db5654d06a303b07bbe561292, entry.Value as string);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();

			return true;
		}

		internal override bool ReadXml(XmlReader reader) {
			Check.NotNull(reader, Magic._d30223e7df9a70900a58b7305a238ff4);
			Clear();
			Internal.Clear();
			if (reader.Name != Magic._664df62134a442e423c55e4029a7dd9f)
				return false;

			if (reader.IsEmptyElement) {
				reader.Read();
				return true;
			}

			reader.Read();
			while(!reader.EOF) {
				reader.MoveToContent();
				if (reader.IsStartElement() == true) {
					string name = reader.Name;
					switch(name) {
					case Magic._6d12c868341f9f22562099aa60c711f4:
						string key = reader.GetAttribute(Magic._172b4c530c5bbcfcc1be939fa28a53dc);
						string value = reader.GetAttribute(Magic._b229c85db5654d06a303b07bbe561292);
						if (key == null || value == null)
							return false;
						Internal[key] = value;
						reader.Read();
						break;
					default:
						reader.Skip();
						break;
					}
				} 
				else {
					reader.Read();
					break;
				}
			}

			return true;
		}

		#endregion Methods 
	}
}
