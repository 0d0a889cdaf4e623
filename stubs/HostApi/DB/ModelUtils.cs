// Stand-in for the host's API: who holds a single-user cloud model's session now (the host stand-in keeps the sessions it was told of).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class ModelUtils
    {
        /// <summary>Stand-in plumbing: the user holding each single-user cloud model's session, by model GUID.</summary>
        public static IDictionary<Guid, string> SingleUserSessions { get; } = new Dictionary<Guid, string>();

        /// <summary>The user holding the model's session; empty when no session holds it.</summary>
        public static string GetSingleUserModelCurrentSessionOwner(ModelPath modelPath) =>
            SingleUserSessions.TryGetValue(modelPath.GetModelGUID(), out var owner) ? owner : string.Empty;
    }
}
