namespace EvbeDex.ZallaLio.Remoting.Switches
{
    /// <summary>
    /// Interface implemented by objects that can be renamed
    /// </summary>
    public interface IRename
    {
        /// <summary>
        /// Gets if the object can be renamed
        /// </summary>
        bool RenamingEnabled
        {
            // Read-only. Implementers report whether renaming is allowed, and this interface
            // declares no member that performs a rename.
            get;
        }
    }

    /// <summary>
    /// Interface implemented by objects that support being shared
    /// </summary>
    public interface IShare
    {
        /// <summary>
        /// Gets if the object can be shared
        /// </summary>
        bool SharingEnabled
        {
            // Read-only. It only reports whether sharing is allowed. The sharing operations
            // themselves are declared on IShareable.
            get;
        }
    }

    /// <summary>
    /// Interface implemented by objects that support deleting
    /// </summary>
    public interface IDelete
    {
        /// <summary>
        /// Gets if the object can be deleted
        /// </summary>
        bool DeletingEnabled
        {
            // Read-only. It only reports whether deletion is allowed, and this interface declares
            // no delete operation.
            get;
        }
    }

    /// <summary>
    /// Interface implemented by objects that support being localized
    /// </summary>
    public interface ILocalizable
    {
        /// <summary>
        /// Gets the localization key of the object
        /// </summary>
        string LocalizationKey
        {
            // Read-only. It is declared beside GetName, which returns the full name, so the key
            // and the displayed name are separate values.
            get;
        }

        /// <summary>
        /// Gets the full name of the object
        /// </summary>
        string GetName();
    }
}
