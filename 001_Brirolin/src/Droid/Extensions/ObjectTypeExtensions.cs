using Android.App;

using Java.Lang;

using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Utilities;

namespace Brirolin.Droid.Extensions
{
    /// <summary>
    /// Extensions for general object casting
    /// </summary>
    public static class ObjectTypeExtensions
    {
        /// <summary>
        /// Cast the specified <paramref name="obj"/> <see cref="Java.Lang.Object"/> to the specified <typeparamref name="T"/> type.
        /// </summary>
        /// <typeparam name="T">The type to convert the <paramref name="obj"/> to.</typeparam>
        /// <param name="obj">The <see cref="Java.Lang.Object"/> to convert.</param>
        /// <returns>The converted object.</returns>
        public static T Cast<T>(this Java.Lang.Object obj) where T : class
        {
            // Reads a property named "Instance" by reflection. The result is null when the
            // property is missing or its value is not a T.
            var propInfo = obj.GetType().GetProperty("Instance");
            return propInfo?.GetValue(obj, null) as T;
        }

        /// <summary>
        /// Gets the <see cref="IBuildConfiguration"/> instance used by this template.
        /// </summary>
        /// <param name="obj">The object.</param>
        [System.Obsolete("Use constructor dependency injection or ServiceLocator.Container.Resolve<IBuildConfiguration> instead.")]
        public static IBuildConfiguration WithBuildConfig(this Object obj)
        {
            // Object resolves to Java.Lang.Object here because Java.Lang is imported. The argument
            // is ignored and the container is always asked.
            return ServiceLocator.Container.Resolve<IBuildConfiguration>();
        }

        /// <summary>
        /// Gets the <see cref="IBuildConfiguration"/> instance used by this template.
        /// </summary>
        /// <param name="obj">The object.</param>
        [System.Obsolete("Use constructor dependency injection or ServiceLocator.Container.Resolve<IBuildConfiguration> instead.")]
        public static IBuildConfiguration WithBuildConfig(this System.Object obj)
        {
            // Overload for any managed object; it also ignores the argument.
            return ServiceLocator.Container.Resolve<IBuildConfiguration>();
        }
    }
}
