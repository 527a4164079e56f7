/*
 * Resolves a string resource by its name at runtime through GetIdentifier in the app's own
 * package, throwing when the name is unknown because GetIdentifier returns 0 for a name it can't
 * find.
 */
using Android.App;
using Brirolin.Shared.Services;
using System;

namespace Brirolin.Droid.Services
{
    public class StringResourceProvider : IStringResourceProvider
    {
        public string Get(string resourceName)
        {
            var id = Application.Context.Resources.GetIdentifier(resourceName, "string", Application.Context.PackageName);
            if (id == 0)
            {
                throw new Exception($"Could not found resource id for name {resourceName}.");
            }
            return Application.Context.GetString(id);
        }
    }
}
