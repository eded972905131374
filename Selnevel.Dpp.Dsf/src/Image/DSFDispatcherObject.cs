namespace Selnevel.Dpp.Dsf.Image
{
    using System.Windows.Threading;

    /// <summary>
    /// Provides base functions for DPP Classes,
    /// DSFDispatcherObject is inherited from DispatcherObject (.NET class).
    /// </summary>
    public class DSFDispatcherObject : DispatcherObject
    {
    }
}
