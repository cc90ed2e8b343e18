/*
 * Holds one UpdateType per kind of content (variants, tags, classifications, photos, documents,
 * files and cloud management) for XML serialization. Each value is written as an element named
 * exactly like its property. An element missing from the XML leaves that property at its default
 * value.
 */
using System;
using System.Xml.Serialization;
using VelbeRex.Core.Domain.SmartDownload;

namespace VelbeRex.Common.SmartDownloadV4
{
	[Serializable]
	public class SMUpdateConfiguration : SMBaseClass
	{
		[XmlElement("VariantUpdateConfiguration")]
		public UpdateType VariantUpdateConfiguration { get; set; }
		[XmlElement("TagUpdateConfiguration")]
		public UpdateType TagUpdateConfiguration { get; set; }
		[XmlElement("ClassificationUpdateConfiguration")]
		public UpdateType ClassificationUpdateConfiguration { get; set; }
		[XmlElement("PhotoUpdateConfiguration")]
		public UpdateType PhotoUpdateConfiguration { get; set; }
		[XmlElement("DocumentUpdateConfiguration")]
		public UpdateType DocumentUpdateConfiguration { get; set; }
		[XmlElement("FileUpdateConfiguration")]
		public UpdateType FileUpdateConfiguration { get; set; }
		[XmlElement("ManagementCloudUpdateConfiguration")]
		public UpdateType ManagementCloudUpdateConfiguration { get; set; }
	}
}
