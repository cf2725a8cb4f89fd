/*
 * Composite initializer that calls each wrapped initializer in array order. An exception from one
 * initializer stops the ones after it.
 */
namespace Dorrivan.DeviceAppEvo.Initializer
{
    public class InitializerWrapper : IInitializer
    {
        private readonly IInitializer[] _initializers;

        public InitializerWrapper(IInitializer[] initializers)
        {
            _initializers = initializers;
        }

        public void Initialize()
        {
            foreach (var initializer in _initializers)
            {
                initializer.Initialize();
            }
        }
    }
}
