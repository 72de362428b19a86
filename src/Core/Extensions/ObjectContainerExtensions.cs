/*
 * Shorthands that activate or deactivate the GameObject behind an object container.
 */
using ElleLia.Core.Architecture.Data;

namespace ElleLia.Core.Extensions
{
    public static class ObjectContainerExtensions
    {
        public static void Enable(this IObjectContainer p_container) => p_container.GameObject.SetActive(true);

        public static void Disable(this IObjectContainer p_container) => p_container.GameObject.SetActive(false);
    }
}
