// Stand-in for the steel modelling library: the sections known besides the profile tables (dynamic ones), by internal name.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.Modelling
{
    public static class ProfilesManager
    {
        private static readonly Dictionary<string, ProfileType> s_dynamic = new Dictionary<string, ProfileType>();

        public static void RegisterDynamic(ProfileType profile)
        {
            profile.IsDynamic = true;
            s_dynamic[profile.InternalName] = profile;
        }

        /// <summary>Stand-in plumbing: the dynamic section of that internal name, none when not registered.</summary>
        public static ProfileType GetDynamic(string internalName) => s_dynamic.TryGetValue(internalName, out var profile) ? profile : null;
    }
}
