using System;

namespace TinyIoC
{
    /// <summary>
    /// An attribute for use in conjunction with the TinyIoC supported constructors
    /// to decorate default constructors that should be used for dependency injection
    /// instead of attempting to use the constructor with the most parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class InjectAttribute : Attribute
    {
    }
}
