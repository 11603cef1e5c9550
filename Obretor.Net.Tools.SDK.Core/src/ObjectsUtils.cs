using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace Obretor.Net.Tools.SDK.Core
{
	/// <summary>
	/// Helpers built on reflection, binary serialization and XmlSerializer.
	/// </summary>
	public static class ObjectsUtils
	{
		/// <summary>
		/// Clones en generic object
		/// </summary>
		public static T CloneObject<T>(T sourceObj)
		{
			// Clone a copy of the object
			using (MemoryStream buffer = new MemoryStream())
			{
				// Create an instance of an object that can format the data that you want to
				// copy to a stream
				BinaryFormatter bFormatter = new BinaryFormatter();

				// Tell the formatter to serialize the object to the stream
				bFormatter.Serialize(buffer, sourceObj);

				// Seek back to the beginning of the stream and tell the formatter to
				// deserialize the stream into a new object
				buffer.Seek(0, SeekOrigin.Begin);

				// Binary serialization gives a deep copy; the type and everything it references
				// must be marked serializable or Serialize throws.
				return (T)bFormatter.Deserialize(buffer);
			}
		}


		/// <summary>
		/// Copies members from sourceObj to destinationObj according to its type and inheritance
		/// </summary>
		public static void CopyMembers(object sourceObj, object destinationObj, Type matchType)
		{
			// Copies both properties and fields.
			CopyMembers(sourceObj, destinationObj, matchType, true, true);
		}

		/// <summary>
		/// Copies members from sourceObj to destinationObj according to its type and inheritance
		/// </summary>
        public static void CopyMembers(object sourceObj, object destinationObj, Type matchType, bool copyProperties, bool copyFields)
        {
            if (sourceObj == null)
                throw new ArgumentNullException("Destination cannot be null.");
            if (destinationObj == null)
                throw new ArgumentNullException("Destination cannot be null.");

            // Only one level is copied; nested objects are assigned by reference.
            copyMemberValues(sourceObj, destinationObj, matchType, copyProperties, copyFields);
        }


        private static void copyMemberValues(object sourceObj, object destinationObj, Type matchType, bool copyProperties, bool copyFields)
        {
			Type srcType = sourceObj.GetType();
			Type destType = destinationObj.GetType();

			if (matchType != null)
			{
                // A type is assignable from itself, so the equality check is covered by
                // IsAssignableFrom as well.
                if (srcType != matchType && !matchType.IsAssignableFrom(srcType))
					throw new ArgumentException("Source object and destination object are not compatible");
                if (destType != matchType && !matchType.IsAssignableFrom(destType))
					throw new ArgumentException("Source object and destination object are not compatible");
			}

#region Copy Properties
			//Copy properties
			if (copyProperties)
			{
				// Members are taken from matchType, not from the runtime types, so only members
				// declared on matchType or its bases are copied; a null matchType takes each
				// object's own type.
				foreach (PropertyInfo destinationPropInfo in (matchType ?? destType).GetProperties())
				{
					if (destinationPropInfo.CanWrite)
					{
						foreach (PropertyInfo sourcePropInfo in (matchType ?? srcType).GetProperties())
						{
							// A property is copied only when readable and when name and type match
							// exactly; read-only destination properties were skipped above.
							if (sourcePropInfo.CanRead &&
								sourcePropInfo.Name == destinationPropInfo.Name &&
								object.ReferenceEquals(sourcePropInfo.PropertyType, destinationPropInfo.PropertyType))
							{
								destinationPropInfo.SetValue(destinationObj, sourcePropInfo.GetValue(sourceObj, null), null);
							}
						}
					}
				}
			}
#endregion

#region Copy Fields
			//Copy fields
			if (copyFields)
			{
				// GetFields returns only public fields; readonly fields are still set through
				// reflection, while constants cannot be set and are skipped.
				foreach (FieldInfo destinationFieldInfo in (matchType ?? destType).GetFields())
				{
					foreach (FieldInfo sourceFieldInfo in (matchType ?? srcType).GetFields())
					{
						if (!destinationFieldInfo.IsLiteral && sourceFieldInfo.Name == destinationFieldInfo.Name &&
							object.ReferenceEquals(sourceFieldInfo.FieldType, destinationFieldInfo.FieldType))
						{
							destinationFieldInfo.SetValue(destinationObj, sourceFieldInfo.GetValue(sourceObj));
						}
					}
				}
			}
#endregion
        }

		#region XML 
		/// <summary>
		/// Convierte cualquier objeto a su representación XML como cadena de caracteres si así lo permite la estructura del objeto
		/// </summary>
		/// <param name="obj">Objeto a convertir a XML</param>
		public static string ConvertToXML(object obj)
		{
			// UTF-8, declaration kept, xmlns attributes kept, and exceptions turned into a null
			// return.
			return ConvertToXML(obj, false, false, Encoding.UTF8, false);
		}

		/// <summary>
		/// Convierte cualquier objeto a su representación XML como cadena de caracteres si así lo permite la estructura del objeto
		/// </summary>
		/// <param name="obj">Objeto a convertir a XML</param>
		/// <param name="omitXmlDeclaration">True omite la declaración XML en <?xm blabla></param>
		public static string ConvertToXML(object obj, bool omitXmlDeclaration)
		{
			return ConvertToXML(obj, omitXmlDeclaration, false, Encoding.UTF8, false);
		}

		/// <summary>
		/// Convierte cualquier objeto a su representación XML como cadena de caracteres si así lo permite la estructura del objeto
		/// </summary>
		/// <param name="obj">Objeto a convertir a XML</param>
		/// <param name="omitXmlDeclaration">True omite la declaración XML en <?xm blabla></param>
		/// <param name="omitRootAttributes">True eliminar por completo el atributo xmlns de la raiz</param>
		public static string ConvertToXML(object obj, bool omitXmlDeclaration, bool omitRootAttributes)
		{
			return ConvertToXML(obj, omitXmlDeclaration, omitRootAttributes, Encoding.UTF8, false);
		}

		public static string ConvertToXML(object obj, bool omitXmlDeclaration, Encoding textEncoding)
		{
			return ConvertToXML(obj, omitXmlDeclaration, false, textEncoding, false);
		}

		public static string ConvertToXML(object obj, bool omitXmlDeclaration, bool omitRootAttributes, Encoding textEncoding)
		{
			return ConvertToXML(obj, omitXmlDeclaration, omitRootAttributes, textEncoding, false);
		}




		/// <summary>
		/// Convierte cualquier objeto a su representación XML como cadena de caracteres si así lo permite la estructura del objeto
		/// </summary>
		/// <param name="obj">Objeto a convertir a XML</param>
		/// <param name="omitXmlDeclaration">True omite la declaración XML en <?xm blabla></param>
		/// <param name="omitRootAttributes">True eliminar por completo el atributo xmlns de la raiz</param>
		/// <param name="textEncoding">Codificación de caracteres a utilizar en la serialización</param>
        /// <param name="raiseExceptions">Si se debe lanzar la excepción o tratarse internamente</param>
		public static string ConvertToXML(object obj, bool omitXmlDeclaration, bool omitRootAttributes, Encoding textEncoding, bool raiseExceptions)
		{
			//Realizar la conversión
            try
            {
                // A null object yields an empty string, while a serialization failure yields null
                // when exceptions are not raised.
                if (obj == null)
                    return string.Empty;

                if (textEncoding == null)
                    textEncoding = Encoding.UTF8;

                //Crear opciones para formatear el XML en XmlWriter y dejarlo legible
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.IndentChars = "\t";
                xmlWriterSettings.Indent = true;
                xmlWriterSettings.Encoding = textEncoding;
                xmlWriterSettings.OmitXmlDeclaration = omitXmlDeclaration;

                XmlSerializerNamespaces xmlNS = new XmlSerializerNamespaces();
                // An empty prefix mapped to an empty namespace stops XmlSerializer from adding the
                // xsi and xsd xmlns attributes on the root.
                if (omitRootAttributes)
                    xmlNS.Add("", "");

                //Realizar la serialización en memoria
                string result = string.Empty;

                using (MemoryStream memoryStream = new MemoryStream())
                using (StreamWriter streamWriter = new StreamWriter(memoryStream, textEncoding))
                using (XmlWriter xmlWriter = XmlWriter.Create(streamWriter, xmlWriterSettings))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
                    xmlSerializer.Serialize(xmlWriter, obj, xmlNS);
                    // Reading while the writers are still open: the XmlWriter and StreamWriter are
                    // not flushed here, so anything still buffered may be missing from the result.
                    memoryStream.Position = 0;
                    using (StreamReader streamReader = new StreamReader(memoryStream, textEncoding))
                    {
                        result = streamReader.ReadToEnd();
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                if (raiseExceptions)
                    throw ex;
                else
                    return null;
            }
		}



		/// <summary>
		/// Obtiene una instancia de un objeto a partir de su XML correspondiente
		/// </summary>
		public static object GetInstanceFromXML(string xml, Type type)
		{
			if (string.IsNullOrEmpty(xml))
				return null;

			XmlSerializer serializer = new XmlSerializer(type);
			using (StringReader stringReader = new StringReader(xml))
			using (XmlTextReader xmlReader = new XmlTextReader(stringReader))
			{
				// With no resolver, external DTDs and entities referenced by the XML are not
				// fetched.
				xmlReader.XmlResolver = null;
				return serializer.Deserialize(xmlReader);
				
			}
		}

		/// <summary>
		/// Obtiene una instancia de un objeto a partir de su XML correspondiente
		/// </summary>
		public static T GetInstanceFromXML<T>(string xml)
		{
			// Null or empty text gives default(T), which is null for reference types and zero for
			// value types.
			if (string.IsNullOrEmpty(xml))
				return default(T);

			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringReader stringReader = new StringReader(xml))
			using (XmlTextReader xmlReader = new XmlTextReader(stringReader))
			{
				xmlReader.XmlResolver = null;
				return (T)serializer.Deserialize(xmlReader);
			}		
		}


		/// <summary>
		/// Carga los datos del XML origen dentro del objeto destino.
        /// ObjectToLoad cannot be null and must be set to an initial value.
		/// </summary>
		public static void LoadInstanceFromXML<T>(string xml, ref T objectToLoad)
		{
			// Whitespace-only text is rejected here, unlike GetInstanceFromXML, which would try to
			// parse it.
			if (xml == null || xml.Trim().Length == 0)
				throw new ArgumentException("xml source cannot be null or empty");

			if (objectToLoad == null)
				throw new ArgumentException("objectToLoad cannot be nothing");

			// The parsed instance is copied property by property into the existing object, so its
			// reference stays the same; fields are not copied and members without a matching
			// property keep their old values.
			T xmlInstance = GetInstanceFromXML<T>(xml);
			
			// A struct is copied into one boxed copy that is then handed back.
			object boxedObjectToLoad = objectToLoad;
			if (objectToLoad != null)
				CopyMembers(xmlInstance, boxedObjectToLoad, typeof(T), true, false);
			objectToLoad = (T)boxedObjectToLoad;
		}
		#endregion



	}
}
