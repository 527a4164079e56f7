#pragma warning disable 1591

namespace TinyIoC
{
    #region Public Enumerations

    #region DuplicateImplementationActions
    /// <summary>
    /// Defines the action that is taken when a duplicate implementation is encountered.
    /// </summary>
    public enum DuplicateImplementationActions
    {
        /// <summary>
        /// Register the implementation as a single registration, replacing the original registered implementation.
        /// </summary>
        RegisterSingle,

        /// <summary>
        /// Register the implementation as a multi registration, keeping the original registered implementation.
        /// </summary>
        RegisterMultiple,

        /// <summary>
        /// Fail with an exception.
        /// </summary>
        Fail,
    }
    #endregion

    #region NamedResolutionFailureActions
    /// <summary>
    /// Defines the action that is taken when a named registration cannot be found
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        /// <summary>
        /// Attempt resolve the request without the name (either single instance or regsitered at runtime)
        /// </summary>
        AttemptUnnamedResolution,

        /// <summary>
        /// Fail with an exception
        /// </summary>
        Fail,
    }
    #endregion

    #region UnregisteredResolutionActions
    /// <summary>
    /// Defines the action that is taken when an unregistered type is resolved.
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Tries to automatically resolve the unregistered type.
        /// </summary>
        AttemptResolve,

        /// <summary>
        /// Fail with exception.
        /// </summary>
        Fail,

        /// <summary>
        /// Allow only generic IEnumerable resolutions, otherwise fails with exception.
        /// </summary>
        GenericsOnly
    }
    #endregion

    #endregion
}
