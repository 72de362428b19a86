// Stand-in for Zenject (Extenject) dependency injection: a small container binding contracts to instances or types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Looks only at its own bindings. Real Zenject containers also search a parent container, so a
    /// scene container there resolves project bindings; in this stub it does not.
    /// </summary>
    public class DiContainer
    {
        internal sealed class Binding
        {
            public Type ContractType;
            public Type ConcreteType;
            public bool HasInstance;
            public object Instance;
            public bool AsSingle;
            public bool NonLazy;
        }

        private readonly List<Binding> _bindings = new List<Binding>();
        // One instance per concrete type for every AsSingle binding of that type, as in Zenject.
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly HashSet<Type> _underConstruction = new HashSet<Type>();

        /// <summary>The container resolves itself as DiContainer.</summary>
        public DiContainer()
        {
            _bindings.Add(new Binding { ContractType = typeof(DiContainer), HasInstance = true, Instance = this });
        }

        /// <summary>Binds TContract to itself, created when resolved (each time, unless AsSingle).</summary>
        public ConcreteBinderGeneric<TContract> Bind<TContract>()
        {
            var binding = new Binding { ContractType = typeof(TContract), ConcreteType = typeof(TContract) };
            _bindings.Add(binding);
            return new ConcreteBinderGeneric<TContract>(this, binding);
        }

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));

        /// <summary>Throws a ZenjectException when the contract is not bound or is bound more than once.</summary>
        public object Resolve(Type contractType)
        {
            Binding[] matches = _bindings.Where(b => b.ContractType == contractType).ToArray();
            if (matches.Length == 0)
            {
                throw new ZenjectException($"Unable to resolve '{contractType.FullName}': it is not bound in the container.");
            }
            if (matches.Length > 1)
            {
                throw new ZenjectException($"Unable to resolve '{contractType.FullName}': it is bound {matches.Length} times.");
            }
            return Provide(matches[0]);
        }

        // stand-in only: runs a ScriptableObjectInstaller against this container (sets its Container, calls
        // InstallBindings), as a SceneContext does with its installers.
        public void Install(ScriptableObjectInstaller installer)
        {
            installer._container = this;
            installer.InstallBindings();
        }

        // stand-in only: creates every NonLazy binding not created yet, as Zenject does once all installers have run.
        public void ResolveRoots()
        {
            foreach (Binding binding in _bindings.Where(b => b.NonLazy).ToArray())
            {
                binding.NonLazy = false;
                Provide(binding);
            }
        }

        private object Provide(Binding binding)
        {
            if (binding.HasInstance)
            {
                return binding.Instance;
            }
            if (!binding.AsSingle)
            {
                return Create(binding.ConcreteType);
            }
            if (!_singletons.TryGetValue(binding.ConcreteType, out object instance))
            {
                instance = Create(binding.ConcreteType);
                _singletons[binding.ConcreteType] = instance;
            }
            return instance;
        }

        /// <summary>Calls the public constructor with the most parameters, resolving each parameter by its type.</summary>
        private object Create(Type concreteType)
        {
            if (concreteType.IsAbstract || concreteType.IsInterface)
            {
                throw new ZenjectException($"Unable to create '{concreteType.FullName}': it is abstract; bind it To<T>() a concrete type or FromInstance.");
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(concreteType))
            {
                throw new ZenjectException($"Unable to create '{concreteType.FullName}' with a constructor: Unity objects must be bound FromInstance.");
            }
            ConstructorInfo constructor = concreteType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new ZenjectException($"Unable to create '{concreteType.FullName}': it has no public constructor.");
            if (!_underConstruction.Add(concreteType))
            {
                throw new ZenjectException($"Circular dependency: '{concreteType.FullName}' needs itself to be created.");
            }
            try
            {
                object[] arguments = constructor.GetParameters().Select(p => ResolveParameter(p, concreteType)).ToArray();
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                _underConstruction.Remove(concreteType);
            }
        }

        private object ResolveParameter(ParameterInfo parameter, Type owner)
        {
            if (!_bindings.Any(b => b.ContractType == parameter.ParameterType))
            {
                throw new ZenjectException($"Unable to resolve '{parameter.ParameterType.FullName}' for parameter '{parameter.Name}' of '{owner.FullName}': it is not bound in the container.");
            }
            return Resolve(parameter.ParameterType);
        }

        public class ConcreteBinderGeneric<TContract>
        {
            private readonly DiContainer _container;
            private readonly Binding _binding;

            internal ConcreteBinderGeneric(DiContainer container, Binding binding)
            {
                _container = container;
                _binding = binding;
            }

            public ConcreteBinderGeneric<TContract> To<TConcrete>() where TConcrete : TContract
            {
                _binding.ConcreteType = typeof(TConcrete);
                return this;
            }

            public ConcreteBinderGeneric<TContract> FromInstance(TContract instance)
            {
                if (instance == null)
                {
                    throw new ZenjectException($"FromInstance was given null for '{typeof(TContract).FullName}'.");
                }
                _binding.HasInstance = true;
                _binding.Instance = instance;
                return this;
            }

            public ConcreteBinderGeneric<TContract> AsSingle()
            {
                _binding.AsSingle = true;
                return this;
            }

            public ConcreteBinderGeneric<TContract> NonLazy()
            {
                _binding.NonLazy = true;
                return this;
            }
        }
    }
}
