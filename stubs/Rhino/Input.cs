// Stand-in for Rhino.Input and Rhino.Input.Custom of RhinoCommon.dll: the interactive object pick
// (plain declarations; no user picks here).
using System;

namespace Rhino.Input
{
    public enum GetResult
    {
        Cancel,
        Object
    }
}

namespace Rhino.Input.Custom
{
    public class GetObject
    {
        public void SetCommandPrompt(string prompt) { }
        public bool SubObjectSelect { get; set; }
        public bool GroupSelect { get; set; }
        public GetResult GetMultiple(int minimumNumber, int maximumNumber) { throw new NotImplementedException(); }
        public Rhino.Commands.Result CommandResult() { throw new NotImplementedException(); }
    }
}
