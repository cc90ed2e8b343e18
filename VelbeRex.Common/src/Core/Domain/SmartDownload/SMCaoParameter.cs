/*
 * Holds one CAO parameter as three string XML attributes, CaoName, Name and Value, plus the
 * inherited IgnoreErrors; a null string is left out of the XML.
 */
using System;
using System.Xml.Serialization;

namespace VelbeRex.Core.Domain.SmartDownload
{
    [Serializable()]
    public class SMCaoParameter : SMBaseClass
    {
        private string _caoName;

        private string _name;

        private string _value;


        [XmlAttribute("CaoName")]
        public string CaoName { get { return _caoName; } set { _caoName = value; } }
        [XmlAttribute("Name")]
        public string Name { get { return _name; } set { _name = value; } }
        [XmlAttribute("Value")]
        public string Value { get { return _value; } set { _value = value; } }
    }
}
