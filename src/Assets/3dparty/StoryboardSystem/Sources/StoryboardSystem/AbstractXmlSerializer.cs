/*
 * Wraps a value of a base or interface type so XmlSerializer can store its concrete runtime type
 * and restore it. WriteXml puts the value's assembly-qualified type name in a "type" attribute and
 * serializes the value as a child element. ReadXml resolves that name, checks it is assignable to
 * the declared type, and deserializes the child with a serializer built for the concrete type.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System;

namespace StoryboardSystem
{
	public class AbstractXmlSerializer<AbstractType> : IXmlSerializable
	{
		private AbstractType _data;


		public AbstractXmlSerializer()
		{
		}

		public AbstractXmlSerializer(AbstractType data)
		{
			this._data = data;
		}

		public AbstractType Data
		{
			get { return _data; }
			set { _data = value; }
		}

		//====================================================================
		// IXmlSerializable implementation.
 
		public XmlSchema GetSchema()
		{
			return null;
		}
 
		/// <summary>
		/// Throws on a missing attribute, an unresolvable name or a type not assignable to
		/// AbstractType, before any element is consumed.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			string type = reader.GetAttribute("type");

			if (type == null)
			{
				throw new System.ArgumentNullException(
					"Unable to Read Xml Data for Abstract Type '" + typeof (AbstractType).Name +
					"' because no 'type' attribute was specified in the XML."
					);
			}

			Type dataType = Type.GetType(type);

			if (dataType == null)
			{
				throw new InvalidCastException(
					"Unable to Read Xml Data for Abstract Type '" + typeof (AbstractType).Name +
					"' because the type specified in the XML was not found."
					);
			}

			if (!typeof (AbstractType).IsAssignableFrom(dataType))
			{
				throw new InvalidCastException(
					"Unable to Read Xml Data for Abstract Type '" + typeof (AbstractType).Name + "' because the Type specified " +
					"in the XML differs ('" + dataType.Name + "')."
					);
			}

			// Steps into the wrapper element so the inner serializer starts on the child element,
			// then closes the wrapper afterwards.
			reader.ReadStartElement();

			Data = (AbstractType) new XmlSerializer(dataType).Deserialize(reader);
			reader.ReadEndElement();
		}
 
		public void WriteXml(XmlWriter writer)
		{
			Type dataType = _data.GetType();
			writer.WriteAttributeString("type", dataType.AssemblyQualifiedName);

			new XmlSerializer(dataType).Serialize(writer, _data);
		}

		public static implicit operator AbstractType(AbstractXmlSerializer<AbstractType> o)
		{
			return o == null ? default(AbstractType) : o.Data;
		}

		/// <summary>
		/// A null value becomes a null wrapper and a null wrapper becomes default, so nulls pass
		/// through both conversions.
		/// </summary>
		public static implicit operator AbstractXmlSerializer<AbstractType>(AbstractType o)
		{
			return o == null ? null : new AbstractXmlSerializer<AbstractType>(o);
		}
	}
}
