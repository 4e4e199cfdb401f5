/*
 * Looks up resources embedded under the base name "SimpleXMPP.Properties.Resources": one bitmap
 * and a set of strings. Each property fetches its value by key through one shared ResourceManager
 * on every read, with no caching of the values. Culture selects the localized set.
 */
using System.Globalization;
using System.Resources;

namespace SimpleXMPP.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Created on first use; a wrong base name surfaces as
                // MissingManifestResourceException at the first lookup, not here.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("SimpleXMPP.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Null, the default, makes lookups use the thread's current UI culture, falling back to
        /// the neutral resources.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static System.Drawing.Bitmap export_over
        {
            // Null when the key is absent; an entry of another type throws InvalidCastException.
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("export_over", Culture); }
        }

        /// <summary>
        /// GetString returns null for a key found in no culture, so this and every string property
        /// below can return null.
        /// </summary>
        internal static string idsRoomLeave { get { return ResourceManager.GetString("idsRoomLeave", Culture); } }
        internal static string idsRoomJoin { get { return ResourceManager.GetString("idsRoomJoin", Culture); } }
        internal static string idsRoomSubject { get { return ResourceManager.GetString("idsRoomSubject", Culture); } }
        internal static string idsRoomRemove { get { return ResourceManager.GetString("idsRoomRemove", Culture); } }
        internal static string idsServerRoomOpen { get { return ResourceManager.GetString("idsServerRoomOpen", Culture); } }
        internal static string idsServerVCard { get { return ResourceManager.GetString("idsServerVCard", Culture); } }
        internal static string idsServerVcardGet { get { return ResourceManager.GetString("idsServerVcardGet", Culture); } }
        internal static string idsServerVcardSet { get { return ResourceManager.GetString("idsServerVcardSet", Culture); } }
        internal static string idsServerDisconnect { get { return ResourceManager.GetString("idsServerDisconnect", Culture); } }
        internal static string idsServerRemove { get { return ResourceManager.GetString("idsServerRemove", Culture); } }
        internal static string idsServerConnect { get { return ResourceManager.GetString("idsServerConnect", Culture); } }
        internal static string idsServerEdit { get { return ResourceManager.GetString("idsServerEdit", Culture); } }
        internal static string idsServerAdd { get { return ResourceManager.GetString("idsServerAdd", Culture); } }
    }
}
