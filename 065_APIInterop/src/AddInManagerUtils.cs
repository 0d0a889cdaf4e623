/*
 * Holds the single add-in manager state object: client id lists, ids marked available, manifests
 * already loaded, manifests with invalid format, and per-manifest load timings. getInstance
 * creates the instance lazily on the first call and returns that same one afterwards, and the
 * other members read or change its shared collections. The private list helpers apply a
 * per-manifest overload to each manifest in list order. checkClientIds counts ids into a
 * dictionary supplied by the caller, so duplicates can be found across several manifests.
 * unInitialize calls saveRevitAdditionsAddin before unInitializeCodeSigning.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using AddInLoader;
using Autodesk.RevitAddIns;

internal partial class AddInManagerUtils
{
    private RevitAddInManifest m_additionsRegManifest;
    private static AddInManagerUtils s_instance;

    /// <summary>
    /// Private, so instances come only from getInstance; every collection starts empty.
    /// </summary>
    private AddInManagerUtils()
    {
        m_availableAdditionIds = new List<Guid>();
        m_invalidFormatManifestDictionary = new Dictionary<string, string>();
        m_addinLoadTimes = new Dictionary<string, List<AssemblyLoadTime>>();
        m_duplicateClientIds = new List<Guid>();
        m_clientIds = new List<Guid>();
        m_unsignedAndTrustedIds = new List<Guid>();
        m_loadedManifests = new List<RevitAddInManifest>();
        // Clear the clientIds list
        m_duplicateClientIds.Clear();
        m_clientIds.Clear();
        GC.KeepAlive(this);
    }

    /// <summary>
    /// One assembly's accumulated load duration within a manifest, in whatever unit callers of
    /// updateAddinLoadTime pass.
    /// </summary>
    private class AssemblyLoadTime
    {
        private string m_assembly;
        private int m_duration;
        public AssemblyLoadTime(string assembly, int duration)
        {
            m_assembly = assembly;
            m_duration = duration;
        }
        public string getAssemblyName()
        {
            return m_assembly;
        }
        public int getDuration()
        {
            return m_duration;
        }
        public void addDuration(int duration)
        {
            m_duration += duration;
        }
    }

    /// <summary>
    /// The first call builds the instance and every later call returns that same object.
    /// </summary>
    public static AddInManagerUtils getInstance()
    {
        if (s_instance == null)
        {
            s_instance = new AddInManagerUtils();
        }
        return s_instance;
    }

    public void unInitialize()
    {
        saveRevitAdditionsAddin();
        unInitializeCodeSigning();
    }
    
    /// <summary>
    /// Maps an error type to a short label. It returns null for ExistEntryNameNotMatch,
    /// NoExecutableFileName, the four NotSupported types and any unlisted value, so callers must
    /// handle null. WrongExecutableFileName maps to "WrongAssembly", not to a label matching the
    /// enum name.
    /// </summary>
    public static string getErrorTypeString(
        AddInError.ErrorType errorType,
        bool bLoadCancelled)
    {
        string errorString = null;
        switch (errorType)
        {
            case AddInError.ErrorType.ErrorTypeNoError:
                // For example, (ErrorTypeNoError, true) gives "LoadCancelled" and
                // (ErrorTypeNoError, false) gives "NoError"; the flag matters for no other error
                // type.
                if (bLoadCancelled)
                    errorString = "LoadCancelled";
                else
                    errorString = "NoError";
                break;
            case AddInError.ErrorType.ErrorTypeNoEntry:
                errorString = "NoEntry";
                break;
            case AddInError.ErrorType.ErrorTypeExistEntryNameNotMatch:
                break;
            case AddInError.ErrorType.ErrorTypeNoExecutableFileName:
                break;
            case AddInError.ErrorType.ErrorTypeNoFullClassName:
                errorString = "NoFullClassName";
                break;
            case AddInError.ErrorType.ErrorTypeNoClientId:
                errorString = "NoClientId";
                break;
            case AddInError.ErrorType.ErrorTypeNoApplicationName:
                errorString = "NoApplicationName";
                break;
            case AddInError.ErrorType.ErrorTypeInvalidFormatClientId:
                errorString = "InvalidFormatClientId";
                break;
            case AddInError.ErrorType.ErrorTypeDuplicatedClientId:
                errorString = "DuplicatedClientId";
                break;
            case AddInError.ErrorType.ErrorTypeWrongExecutableFileName:
                errorString = "WrongAssembly";
                break;
            case AddInError.ErrorType.ErrorTypeWrongFullClassName:
                errorString = "WrongFullClassName";
                break;
            case AddInError.ErrorType.ErrorTypeNotSupportedFlavor:
                break;
            case AddInError.ErrorType.ErrorTypeNotSupportedVersion:
                break;
            case AddInError.ErrorType.ErrorTypeNotSupportedToDiscipline:
                break;
            case AddInError.ErrorType.ErrorTypeNotSupportedFromDiscipline:
                break;
            case AddInError.ErrorType.ErrorTypeNoVendorId:
                errorString = "NoVendorId";
                break;
            default:
                break;
        }
        return errorString;
    }

    public bool isInternalAddIn(RevitAddInItem pAddIn)
    {
        bool bIsInternalAddIn = pAddIn.IsInternalAddIn;
        GC.KeepAlive(this);
        return bIsInternalAddIn;
    }

    /// <summary>
    /// Linear scan of m_availableAdditionIds that returns true at the first id equal to the
    /// add-in's id.
    /// </summary>
    public bool isAddInAvailableForRegression(RevitAddInItem pAddIn)
    {
        foreach (Guid availableAdditionId in m_availableAdditionIds)
        {
            if (availableAdditionId == pAddIn.AddInId)
            {
                GC.KeepAlive(this);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Consults only m_duplicateClientIds, not m_clientIds.
    /// </summary>
    public bool isDuplicatedClientId(Guid clientId)
    {
        bool bRes = m_duplicateClientIds.Contains(clientId);
        GC.KeepAlive(this);
        return bRes;
    }

    /// <summary>
    /// Removes the id from both lists. List.Remove drops only the first occurrence, so if an id was
    /// stored twice in one list, one copy stays.
    /// </summary>
    public void removeClientId(Guid id)
    {
        if (m_clientIds.Contains(id))
        {
            m_clientIds.Remove(id);
        }
        if (m_duplicateClientIds.Contains(id))
        {
            m_duplicateClientIds.Remove(id);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Accumulates durations per manifest key and assembly name. For example, (m, a.dll, 10) then
    /// (m, a.dll, 5) leave one a.dll entry of 15 under m, and (m, b.dll, 3) adds a second entry.
    /// </summary>
    public void updateAddinLoadTime(string mani, string assembly, Int32 duration)
    {
        if (m_addinLoadTimes.ContainsKey(mani))
        {
            bool flagAssemblyLoadTimeExisted = false;
            foreach (AssemblyLoadTime alTime in m_addinLoadTimes[mani])
            {
                // CompareTo is a culture-sensitive comparison. The loop does not stop at the first
                // match, so every entry with that name receives the duration.
                if (0 == alTime.getAssemblyName().CompareTo(assembly))
                {
                    flagAssemblyLoadTimeExisted = true;
                    alTime.addDuration(duration);
                }
            }

            if (!flagAssemblyLoadTimeExisted)
            {
                m_addinLoadTimes[mani].Add(new AssemblyLoadTime(assembly, duration));
            }
        }
        else
        {
            // The first timing for this manifest key starts a new list holding only this assembly.
            List<AssemblyLoadTime> items = new List<AssemblyLoadTime>();
            items.Add(new AssemblyLoadTime(assembly, duration));
            m_addinLoadTimes[mani] = items;
        }
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Applies the single-manifest overload to each manifest in list order.
    /// </summary>
    private void verifyInternalAndLTAddIns(
        List<RevitAddInManifest> manifests)
    {
        foreach (var manifest in manifests)
        {
            verifyInternalAndLTAddIns(manifest);
        }
    }

    /// <summary>
    /// Contains uses the manifest type's equality, so a manifest already in the list is not added
    /// again.
    /// </summary>
    private void addNewManifestToLoadedManifests(
        RevitAddInManifest manifest)
    {
        if (!(m_loadedManifests.Contains(manifest)))
        {
            m_loadedManifests.Add(manifest);
        }
        GC.KeepAlive(this);
    }
    
    private void completeAssemblyPath(
        List<RevitAddInManifest> manifests)
    {
        foreach (var manifest in manifests)
        {
            completeAssemblyPath(manifest);
        }
    }

    /// <summary>
    /// Completes paths for DB applications, then applications, then commands, passing the owning
    /// manifest with each item.
    /// </summary>
    private void completeAssemblyPath(
        RevitAddInManifest manifest)
    {
        foreach (var item in manifest.AddInDBApplications)
            completeAssemblyPath(item, manifest);
        foreach (var item in manifest.AddInApplications)
            completeAssemblyPath(item, manifest);
        foreach (var item in manifest.AddInCommands)
            completeAssemblyPath(item, manifest);
    }

    /// <summary>
    /// Adds one to the count of each enabled item's non-empty id. Reusing the same dictionary
    /// across manifests makes a count above 1 mark an id used more than once. For example, two
    /// manifests that each have an enabled item with id G leave clientIdDict[G] at 2.
    /// </summary>
    private void checkClientIds(
        RevitAddInManifest manifest,
        Dictionary<Guid, int> clientIdDict)
    {
        foreach (var item in manifest.getAddInItems())
        {
            // Items with Guid.Empty or with loading disabled are skipped, so they never raise a
            // count.
            if (item.AddInId != Guid.Empty && !item.IsLoadDisabled)
            {
                Int32 iVal = -1;
                if (!clientIdDict.TryGetValue(item.AddInId, out iVal))
                {
                    clientIdDict.Add(item.AddInId, 1);
                }
                else
                {
                    Int32 value = (clientIdDict[item.AddInId] + 1);
                    clientIdDict[item.AddInId] = value;
                }
            }
        }
        GC.KeepAlive(this);
    }
    
    /// <summary>
    /// Returns the live list, not a copy, so changes made by the caller alter this instance's
    /// state.
    /// </summary>
    internal List<RevitAddInManifest> getLoadedManifests()
    {
        return m_loadedManifests;
    }
}
