// Stand-in for Zenject's ScriptableObjectInstaller: an asset that adds bindings to the container that installs it.
using UnityEngine;

namespace Zenject
{
    public class ScriptableObjectInstaller : ScriptableObject
    {
        // Set by DiContainer.Install; not serialized.
        internal DiContainer _container;

        protected DiContainer Container => _container;

        public virtual void InstallBindings()
        {
        }
    }
}
