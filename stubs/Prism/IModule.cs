// Stand-in for Prism's IModule: Prism is not served here, so this one interface takes its place.
// The host calls Initialize() once when it loads the module.
namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
