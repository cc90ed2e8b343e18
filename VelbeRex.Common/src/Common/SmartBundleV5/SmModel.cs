/*
 * Describes a 2D or 3D model file: its references, preview, level of detail, authoring software,
 * embedded files, and CAO attributes and parameters.
 */
using System;
using System.Collections.Generic;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmModel : SmBaseFile
    {
        public ModelType ModelType { get; set; }
        /// <summary>
        /// Id is a string here, unlike the integer ids of most other bundle classes.
        /// </summary>
        public string Id { get; set; }
        public List<string> References { get; set; } = new List<string>();
        public SmModelViewer Preview { get; set; }
        public string Lod { get; set; }
        public SmSoftware Software { get; set; }
        public string UboKind { get; set; }
        public SmUboDefinition UboDefinition { get; set; }
        /// <summary>
        /// CaoAttributes and CaoParameters have no initializer, so they stay null until assigned,
        /// unlike References and EmbeddedFiles, which start empty.
        /// </summary>
        public List<SmCaoAttribute> CaoAttributes { get; set; }
        public List<SmCaoParameter> CaoParameters { get; set; }
        public List<SmEmbeddedFile> EmbeddedFiles { get; set; } = new List<SmEmbeddedFile>();
    }
}
