// Stand-in for Prism.Forms (Prism): the platform head's registrations, run before the application's own.
using Prism.Ioc;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
