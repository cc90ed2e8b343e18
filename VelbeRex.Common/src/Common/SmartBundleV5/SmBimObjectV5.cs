/*
 * Serializable description of one BIM object inside a version 5 bundle. It holds single references
 * to its platform, revision, software, update configuration and definition objects, plus many
 * child lists. Every list property starts as an empty list, so a fresh instance can be enumerated
 * without null checks unless a caller or deserializer assigns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmBimObjectV5 : SmBaseClass
    {
        public int Id { get; set; }
        public SmPublicPlatform PublicPlatform { get; set; }
        public SmRevision Revision { get; set; }
        public ObjectType ObjectType { get; set; }
        public SmContentManagement Drasanix { get; set; }
        public SmSoftware Software { get; set; }
        public string ManufacturerTag { get; set; }

        public SmUpdateConfiguration UpdateConfiguration { get; set; }

        public string UboKind { get; set; }
        public SmUboDefinition UboDefinition { get; set; }

        public SmCaoAttribute CaoAttribute { get; set; }

        public List<SmModel> Models { get; set; } = new List<SmModel>();
        [Obsolete("Will be merged with Collection member")]
        public List<SmCatalog> Catalogs { get; set; } = new List<SmCatalog>();
        public List<SmDocument> Documents { get; set; } = new List<SmDocument>();
        public List<SmLink> Links { get; set; } = new List<SmLink>();
        public List<SmCountry> Countries { get; set; } = new List<SmCountry>();
        public List<SmPhoto> Photos { get; set; } = new List<SmPhoto>();
        public List<SmCompany> Companies { get; set; } = new List<SmCompany>();
        public List<SmSpace> Spaces { get; set; } = new List<SmSpace>();
        /// <summary>
        /// IgnoreDataMember makes DataContract-based serialization skip Collections, so that list
        /// is not carried through such a round trip.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public List<SmCollection> Collections { get; set; } = new List<SmCollection>();
        public List<SmVariant> Variants { get; set; } = new List<SmVariant>();
        public List<SmClassification> Classifications { get; set; } = new List<SmClassification>();
        public List<SmDefinition> Definitions { get; set; } = new List<SmDefinition>();
        public List<SmTag> Tags { get; set; } = new List<SmTag>();
        public List<SmCaoParameter> CaoParameters { get; set; } = new List<SmCaoParameter>();
        /// <summary>
        /// Returns the first entry of Spaces, whatever it holds. Enumerable.First throws when
        /// Spaces is empty or null, so a caller needs at least one space in the list.
        /// </summary>
        public SmSpace GetDrasanixOfManufacturer()
        {
            return Spaces.First();
        }
    }
}
