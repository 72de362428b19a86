/*
 * Tracks per-object limitation flags. LimitterObjectInstaller creates the manager during
 * ObjectInstaller's Awake, and the base constructor registers it in that object's container.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.Core.Management.Logic
{
    [Flags]
    public enum ObjectLimitterFlags
    {
        None = 0,
        /// <summary>
        /// New values must stay powers of two so that flags combine with OR.
        /// </summary>
        Sleep = 1
    }

    public interface ILimitterObjectManager
    {
        ObjectLimitterFlags Flags { get; }
        void Add(ObjectLimitterFlags p_flags);
        /// <summary>
        /// Clears every flag.
        /// </summary>
        void Remove();
    }

    /// <summary>
    /// Records why an object is held back (for example asleep under a construction).
    /// </summary>
    public class LimitterObjectManager : LogicManager<IObjectContainer>, ILimitterObjectManager
    {
        public ObjectLimitterFlags Flags { get; private set; }

        public LimitterObjectManager(IObjectContainer p_container) : base(p_container)
        {
        }

        /// <summary>
        /// ORs into the current set, so adding Sleep twice still leaves just Sleep set.
        /// </summary>
        public void Add(ObjectLimitterFlags p_flags) => Flags |= p_flags;

        public void Remove() => Flags = ObjectLimitterFlags.None;
    }

    public class LimitterObjectInstaller : ObjectContainerInstaller
    {
        /// <summary>
        /// The result is discarded because the constructor registers the manager in Container.
        /// </summary>
        public override void Install() => new LimitterObjectManager(Container);
    }
}
