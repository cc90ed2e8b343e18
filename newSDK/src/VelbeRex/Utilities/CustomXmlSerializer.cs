/*
 * Serializes objects to XML with a serializer picked from the object's runtime type. For the two
 * bundle types, that serializer hides the IgnoreErrors member of SMBaseClass and is cached per
 * type. Any other type gets a fresh plain serializer on each call. StringWriterUtf8 makes a string
 * writer report UTF-8.
 */
using VelbeRex.Core.Domain.SmartDownload;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace VelbeRex.Utilities
{
    public class StringWriterUtf8 : StringWriter
    {
        /// <summary>
        /// XmlSerializer takes the encoding named in the XML declaration from the writer, so output
        /// written here declares UTF-8 rather than StringWriter's UTF-16.
        /// </summary>
        public override Encoding Encoding => Encoding.UTF8;
    }

    public class CustomXmlSerializer : XmlSerializer
    {
        /// <summary>
        /// Only these exact runtime types get the override, because Contains compares types exactly
        /// and a subclass does not match.
        /// </summary>
        static readonly Type[] _typesToOverride = { typeof(SMBundle), typeof(SMBundleV4) };

        static readonly ConcurrentDictionary<Type, XmlSerializer> _overrideSerializers = new ConcurrentDictionary<Type, XmlSerializer>();

        public CustomXmlSerializer(Type type)
            : base(type)
        {
        }

        public CustomXmlSerializer(Type type, XmlRootAttribute root)
            : base(type, root)
        {
        }

        /// <summary>
        /// Serializes with a serializer for the runtime type of the data, so the type given to the
        /// constructor plays no part in the output. The bundle types' serializer is built once.
        /// </summary>
        public void Serialize(StringWriterUtf8 sw, object dataToSerialize)
        {
            Type type = dataToSerialize.GetType();
            XmlSerializer serializer;

            if (_typesToOverride.Contains(type))
            {
                XmlAttributes attrs = new XmlAttributes { XmlIgnore = true };
                XmlAttributeOverrides xOver = new XmlAttributeOverrides();

                xOver.Add(typeof(SMBaseClass), "IgnoreErrors", attrs);

                // The factory runs only when the type is not yet cached, so the override objects
                // built above are used at most once per type.
                serializer = _overrideSerializers.GetOrAdd(type, t => new XmlSerializer(t, xOver));
            }
            else
                serializer = new XmlSerializer(type);

            serializer.Serialize(sw, dataToSerialize);
        }

        /// <summary>
        /// Picks the serializer the same way as the StringWriterUtf8 overload, for any TextWriter.
        /// A null dataToSerialize throws at GetType.
        /// </summary>
        public void Serialize(TextWriter textWriter, object dataToSerialize)
        {
            Type type = dataToSerialize.GetType();
            XmlSerializer serializer;

            if (_typesToOverride.Contains(type))
            {
                XmlAttributes attrs = new XmlAttributes { XmlIgnore = true };
                XmlAttributeOverrides xOver = new XmlAttributeOverrides();

                xOver.Add(typeof(SMBaseClass), "IgnoreErrors", attrs);

                serializer = _overrideSerializers.GetOrAdd(type, t => new XmlSerializer(t, xOver));
            }
            else
                serializer = new XmlSerializer(type);

            serializer.Serialize(textWriter, dataToSerialize);
        }
    }
}
