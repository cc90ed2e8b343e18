/*
 * Carries an object's definition as an XML string, reading and writing it through GetXmlString and
 * SetXmlString on the native object. BACObjectInfo.UboDefinition builds a new one on each read.
 */
using System;

namespace VelbeRex
{
    public class BACUboDefinition
    {
        private object mWrapper = null;
        internal BACUboDefinition(object inWrapper)
        {
            mWrapper = inWrapper;
        }
        public String XmlString
        {
            get
            {
                return mWrapper.GetType().GetMethod("GetXmlString").Invoke(mWrapper, null) as String;
            }
            set
            {
                mWrapper.GetType().GetMethod("SetXmlString").Invoke(mWrapper, new object[] { value });
            }
        }
    }
}
