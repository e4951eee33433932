/*
 * XML serialization helpers built on XmlSerializer, plus a string join. Serialize writes UTF-8 to
 * a memory stream, decodes it and strips a leading byte order mark. Every serialize or deserialize
 * failure is swallowed: serializing yields an empty string, and deserializing yields default(T),
 * which is null for reference types. The reader-based overloads close the reader they are given,
 * whether or not deserialization succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Renvedor.Mobile.Helpers
{
    public class SerializationHelper
    {
        public static string SerializeObject<T>(T obj)
        {
            string sXml = "";

            try
            {
                // The serializer is built from the runtime type, not T, so a derived object is
                // written with its own members. A null obj throws here, and the catch turns that
                // into an empty string.
                XmlSerializer xs = new XmlSerializer(obj.GetType());

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.UTF8;
                    // The writer must be disposed before the stream is read, so its buffered
                    // output is flushed into the stream.
                    using (XmlWriter writer = XmlWriter.Create(memoryStream, settings))
                    {
                        xs.Serialize(writer, obj);
                    }

                    // UTF8 in XmlWriterSettings writes a byte order mark, and GetString keeps it
                    // as a leading U+FEFF character, so it is removed here.
                    sXml = RemoveUtf8ByteOrderMark(Encoding.UTF8.GetString(memoryStream.ToArray()));
                }
            }
            catch { }

            return sXml;
        }

        public static string RemoveUtf8ByteOrderMark(string xml)
        {
            // The preamble bytes decode to the single byte order mark character, so at most one
            // character is removed.
            string strUTF8BOM = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
            if (xml.StartsWith(strUTF8BOM))
            {
                xml = xml.Remove(0, strUTF8BOM.Length);
            }
            return xml;
        }

        public static T DeserializeObject<T>(string sXml)
        {
            T value = default(T);

            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(T));
                using (StringReader sr = new StringReader(sXml))
                {
                    value = (T)deserializer.Deserialize(sr);
                }
            }
            catch { }

            return value;
        }

        /// <summary>
        /// The reader is closed in finally, so callers cannot read further from it after this
        /// returns.
        /// </summary>
        public static T DeserializeObject<T>(XmlReader xrXmlReader)
        {
            T value = default(T);

            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(T));
                value = (T)deserializer.Deserialize(xrXmlReader);
            }
            catch
            {
            }
            finally
            {
                xrXmlReader.Close();
            }

            return value;
        }

        /// <summary>
        /// Overload resolution picks this version when the argument's static type is XmlTextReader.
        /// It behaves the same as the XmlReader version, including closing the reader.
        /// </summary>
        public static T DeserializeObject<T>(XmlTextReader xrXmlTextReader)
        {
            T value = default(T);

            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(T));
                value = (T)deserializer.Deserialize(xrXmlTextReader);
            }
            catch
            {
            }
            finally
            {
                xrXmlTextReader.Close();
            }

            return value;
        }


        /// <summary>
        /// Joins items with the separator. Convert.ToChar needs a one-character string, so a longer
        /// separator throws FormatException. Each item's text is trimmed of that character at both
        /// ends first. For example, "," with 1, 2, 3 gives "1,2,3".
        /// </summary>
        public static string Split<T>(string sSeperator, IEnumerable<T> lList)
        {
            return Split(sSeperator, lList, (o => o.ToString().Trim(Convert.ToChar(sSeperator))));
        }

        private static string Split<T>(string sSeperator, IEnumerable<T> lList, Converter<T, string> cConverter)
        {
            StringBuilder sb = new StringBuilder();

            foreach (T obj in lList)
            {
                sb.Append(cConverter(obj) + sSeperator);
            }
            // Every item is followed by the separator, and this trim removes the final one. It
            // also removes any separators left at the start by an empty first item.
            return sb.ToString().Trim(Convert.ToChar(sSeperator));
        }
    }
}
