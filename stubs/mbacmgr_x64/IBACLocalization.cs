// Stand-in for the native catalogue engine (mbacmgr_x64.dll): its text table, read by
// VelbeRex.BACLocalization.
using System.Collections.Generic;

public class IBACLocalization
{
    /// <summary>Set by IBACMgr.Create from the host's language.</summary>
    internal static string Language = "en";

    private static readonly Dictionary<string, string[]> sTexts = new Dictionary<string, string[]>
    {
        // id: English, French
        { "Brep", new[] { "Polysurface", "Polysurface" } },
        { "Extrusion", new[] { "Extrusion", "Extrusion" } },
        { "Mesh", new[] { "Mesh", "Maillage" } },
        { "InstanceReference", new[] { "Block instance", "Instance de bloc" } },
        { "Download", new[] { "Download", "Télécharger" } },
        { "Upload", new[] { "Upload", "Publier" } },
    };

    /// <summary>The engine's text for an id in the host's language; an unknown id comes back as given.</summary>
    public static string Localize(string inResourceId)
    {
        if (inResourceId != null && sTexts.TryGetValue(inResourceId, out string[] texts))
            return Language == "fr" ? texts[1] : texts[0];
        return inResourceId;
    }
}
