// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Storage): GameScreen.cs imports the
// namespace and uses nothing from it, so one empty type lets the namespace exist.
namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
    }
}
