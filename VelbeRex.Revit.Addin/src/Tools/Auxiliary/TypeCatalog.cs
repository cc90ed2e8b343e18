using System.Collections.Generic;

namespace VelbeRex.Revit.Addin.Tools.Auxiliary
{
    /// <summary>
    /// A Revit type catalog (the .txt beside a family), as read by Utils.TypeCatalogParser: the
    /// parameters of its header by name, and its types by name.
    /// </summary>
    public class TypeCatalog
    {
        public string Name;
        public Dictionary<string, ParameterTC> ParametersTC = new Dictionary<string, ParameterTC>();
        public int NbOfParameters;
        public Dictionary<string, TypeTC> TypesTC = new Dictionary<string, TypeTC>();
        public int nbOfTypes;
    }

    /// <summary>
    /// A header column, name##type##unit: its type (e.g. LENGTH, OTHER) and unit (e.g. MILLIMETERS).
    /// </summary>
    public class ParameterTC
    {
        public string ParameterType;
        public string ParameterUnit;
    }

    /// <summary>
    /// One row: the values by parameter name.
    /// </summary>
    public class TypeTC
    {
        public Dictionary<string, string> TypeTCValues = new Dictionary<string, string>();
    }
}
