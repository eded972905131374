using Selnevel.Dpp.Dsf.Common;

namespace Selnevel.Dpp.Dsf.Composite
{
    /// <summary>
    /// Base class of the composite and tool scripts. The script handle and its release come from
    /// DSFScriptObject.
    /// </summary>
    public abstract class DSFCompositeScript : DSFScriptObject
    {
    }
}
