using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DTMSetup.BoHelper.XML
{
    //https://stackoverflow.com/questions/4123590/serialize-an-object-to-xml
    /// <summary>
    /// Provides methods to serialise/deserialisze XML with given C#-Object refernces
    /// </summary>
    public static class BOSerialiser
    {
        /// <summary>
        /// Serialises the given Object to an UTF8-String 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectToSerialize"></param>
        /// <returns>All Information as UTF8-String</returns>
        public static string SerialiseObject<T>(T objectToSerialize)
        {
            // The Object is empty or null
            if (Equals(default(T), objectToSerialize)) return string.Empty;
            // Value types equal to their default, such as 0 or false, were already returned as an
            // empty string above, the same as null.
            string ret;
            try
            {
                // The runtime type is used so a derived instance is written with its own members
                // and root element. DeserialiseObject builds its serializer from typeof(T)
                // instead.
                XmlSerializer xmlSerializer = new XmlSerializer(objectToSerialize.GetType()); // Do not use T it will not work
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Maps the "setuptypes" prefix to the shared types namespace, so those elements
                // carry that prefix instead of a generated one.
                ns.Add("setuptypes", "http://schemas.zenbefen.biz/setup-tooling/types");

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Without a byte order mark, the decoded string starts with the XML
                    // declaration and not with U+FEFF.
                    XmlWriterSettings xmlWriterSettings = new XmlWriterSettings() { Encoding = new UTF8Encoding(false), Indent = true, NewLineOnAttributes = true };
                    using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings))
                    {
                        xmlSerializer.Serialize(xmlWriter, objectToSerialize, ns);
                    }
                    // Read only after the writer is disposed, so its buffered output has been
                    // flushed into the stream.
                    ret = Encoding.UTF8.GetString(memoryStream.ToArray());
                }
            }
            catch (Exception)
            {
                // Any serialiser failure gives the same empty string as a null input, and callers
                // cannot tell the two apart.
                ret = string.Empty;
            }
            return ret;
        }

        /// <summary>
        /// Convert given UTF8-String Object to given Object Type
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="objectToDeserialize">UTF8-String</param>
        /// <returns>C#-Object on Success</returns>
        public static T DeserialiseObject<T>(string objectToDeserialize)
        {
            if (string.IsNullOrEmpty(objectToDeserialize)) return default(T);
            T ret;
            try
            {
                // Any failure, including a root element that does not match T, ends in the catch
                // and returns default(T).
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                // The string is re-encoded as UTF-8, matching what SerialiseObject produces.
                using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(objectToDeserialize)))
                {
                    XmlReaderSettings xmlReaderSettings = new XmlReaderSettings() { IgnoreWhitespace = true, IgnoreComments = true, ConformanceLevel = ConformanceLevel.Auto };
                    using (XmlReader xmlReader = XmlReader.Create(memoryStream, xmlReaderSettings))
                    {
                        ret = (T)xmlSerializer.Deserialize(xmlReader);
                    }
                }
            }
            catch (Exception)
            {
                //Ignore all failures
                ret = default(T);
            }
            return ret;

        }
    }
}
