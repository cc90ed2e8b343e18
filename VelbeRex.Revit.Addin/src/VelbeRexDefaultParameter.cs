/*
 * Holds the five BC_ default parameter names as constants, a list of them, and one descriptor per
 * name that pairs it with a formula flag.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace VelbeRex.Revit.Addin
{
    public class VelbeRexDefaultParameter
    {
        public const string sVariantIdName = "BC_VARIANT_ID";
        public const string sObjectVersionName = "BC_OBJECT_VERSION";
        public const string sObjectIdName = "BC_OBJECT_ID";
        public const string sModelIdName = "BC_MODEL_ID";
        public const string sLinkedVariantIdsName = "BC_LINKED_VARIANT_IDS";

        public string Name { get; set; }
        public Boolean IsFormula { get; set; }

        /// <summary>
        /// The list keeps the order variant id, object version, object id, model id, linked variant
        /// ids. The descriptors below repeat the same strings as literals rather than using the
        /// constants, so renaming one means changing both.
        /// </summary>
        public static List<string> List = new List<string>() { sVariantIdName, sObjectVersionName, sObjectIdName, sModelIdName, sLinkedVariantIdsName };

        public static VelbeRexDefaultParameter sVariantIdParameter = new VelbeRexDefaultParameter() { Name = "BC_VARIANT_ID", IsFormula = false };
        /// <summary>
        /// Object id, object version and model id are flagged as formulas, while variant id and
        /// linked variant ids are not.
        /// </summary>
        public static VelbeRexDefaultParameter sObjectIdParameter = new VelbeRexDefaultParameter() { Name = "BC_OBJECT_ID", IsFormula = true };
        public static VelbeRexDefaultParameter sObjectVersionParameter = new VelbeRexDefaultParameter() { Name = "BC_OBJECT_VERSION", IsFormula = true };
        public static VelbeRexDefaultParameter sModelIdParameter = new VelbeRexDefaultParameter() { Name = "BC_MODEL_ID", IsFormula = true };
        public static VelbeRexDefaultParameter sLinkedVariantIdsParameter = new VelbeRexDefaultParameter() { Name = "BC_LINKED_VARIANT_IDS", IsFormula = false };
    }
}
