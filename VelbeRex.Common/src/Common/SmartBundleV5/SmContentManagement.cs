/*
 * Holds an Id and a tag list; Tags starts as an empty list, so callers can add to it without a
 * null check.
 */
using System;
using System.Collections.Generic;

namespace VelbeRex.Common.SmartBundleV5
{
    [Serializable]
    public class SmContentManagement : SmBaseClass
    {
        public List<SmTag> Tags { get; set; } = new List<SmTag>();
        public int Id { get; set; }
    }
}
