/*
 * Connects public API objects with their proxy counterparts, and holds the load, unload and lock
 * support that the mixed native and managed module relies on. Each _Creator method wraps a proxy
 * in its public type, and the Register*Map methods record the matching public and proxy type pairs
 * in PublicAPITypeMap. The Convert* and Copy* methods translate single objects and whole lists,
 * sets and dictionaries in both directions, and the collection methods hand each element to the
 * single-object converters. Load failures are reported through a GCHandle slot that holds the
 * current failure message, and a counter is raised and lowered with Interlocked around
 * initialization and unload. A depth-counted managed state object acts as a monitor lock, and the
 * at-exit tables are allocated in unmanaged memory and their begin pointers are stored encoded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using ATL;
using CrtImplementationDetails;

internal partial class Module1
{
	/// <summary>
	/// [FixedAddressValueType] fixes the address of each of these statics for their lifetime.
	/// UnloadInProgress is a 0/1 guard: OnProcessUnloadEvent swaps in 1 with Interlocked.Exchange,
	/// so only the first caller that reads 0 runs the unload work. ResetUnloadGuard puts it back to
	/// 0, after which a later event can run that work again.
	/// </summary>
	[FixedAddressValueType]
	internal static int UnloadInProgress;

	/// <summary>
	/// The four Progress fields are written in this class only by their Reset methods, and each of
	/// those sets the value back to Progress.NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress StartupProgress;

	[FixedAddressValueType]
	internal static Progress ShutdownProgress;

	/// <summary>
	/// OnProcessUnloadEvent does nothing while this is 0, so an unload event that arrives while the
	/// count is zero is ignored. ResetInitCount is the only method here that writes it.
	/// </summary>
	[FixedAddressValueType]
	internal static int InitCount;

	/// <summary>
	/// Within this class it is only written by ResetShutdownRequested, which clears it to false.
	/// </summary>
	[FixedAddressValueType]
	internal static bool ShutdownRequested;

	[FixedAddressValueType]
	internal static Progress ExitProgress;

	[FixedAddressValueType]
	internal static Progress UnloadProgress;

	/// <summary>
	/// End cursor of the app-domain exit table. _initatexit_app_domain sets it equal to the begin
	/// pointer, which means the table starts empty, and it holds the encoded value rather than a
	/// raw address.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Holds a raw GCHandle value, and null means nothing is stored. GetManagedStateValue turns it
	/// back into a GCHandle, and SetManagedState clears it before storing new state through li.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* ManagedStateHandle;

	/// <summary>
	/// Nesting count for the managed state. Example: two IncrementLockDepth calls followed by two
	/// DecrementLockDepth calls take it through 1, 2, 1, 0, and lk runs once, on the step that
	/// reaches 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int LockDepth;

	/// <summary>
	/// Capacity of the app-domain exit table in entries. It is set to 32, which is the 256
	/// allocated bytes divided by 8 bytes per function pointer.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Begin of the app-domain exit table, stored as the output of EncodePointer. It has to go
	/// through DecodePointer before it can be used as an address.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// DecodePointer and EncodePointer form a Win32 pair: a value produced by EncodePointer has to
	/// be decoded with DecodePointer before it can be dereferenced. The exit-table begin pointers
	/// set up further down are kept only in encoded form.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DllImport("KERNEL32.dll")]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* DecodePointer(void* _Ptr);

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DllImport("KERNEL32.dll")]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* EncodePointer(void* _Ptr);

	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe AtlOpaqueRecord8B* CreateAtlString(AtlOpaqueRecord8B* p0, char* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe void DestroyAtlObject(AtlOpaqueRecord8A* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe ATL.IAtlStringMgr* AfxGetStringManager();

	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe AtlOpaqueRecord8A* InitAtlObject(AtlOpaqueRecord8A* p0, ATL.IAtlStringMgr* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void delete(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* AllocRaw(ulong p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe void DestroyAString(AString* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe void AppendAStringComment(AString* p0, [MarshalAs(UnmanagedType.U1)] bool p1, [MarshalAs(UnmanagedType.U1)] bool p2, JournalCommentOutput p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int InitCriticalSection(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ATL.CAtlComModule* InitComModule(ATL.CAtlComModule* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void RegisterComModule(ATL.CAtlComModule* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void UnregisterComModule(ATL.CAtlComModule* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe void free(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern unsafe void delete(void* p0, ulong p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void FreeRawBuffer(void* p0, ulong p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe HostOrLinkElementId* CopyHostOrLinkElementId(HostOrLinkElementId* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe ColorId* InitColorId(ColorId* p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe AString* ConcatAString(AString* p0, AString* p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe int __CxxDetectRethrow(void* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern unsafe ForeignElemRef* CopyForeignElemRef(ForeignElemRef* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();

	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void _cexit();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	internal static extern void Sleep(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	internal static extern void __security_init_cookie();

	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// Hands _atexit_m the address of fs as a parameterless function pointer. fs itself is not
	/// called here.
	/// </summary>
	internal unsafe static void RegisterAtExitCallback()
	{
		_atexit_m((delegate*<void>)(&fs));
	}

	/// <summary>
	/// Wraps the proxy in a new public object without checking its type, so the public constructor
	/// receives whatever pProxy is. Every _Creator method in this class has the same object-in,
	/// object-out shape that the PublicAPICreator values are invoked with in the *ProxyToPublic
	/// converters.
	/// </summary>
	internal static object GenericRepo_GenericRepoProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.DB.GenericRepo(pProxy);
	}

	/// <summary>
	/// Records that the public type corresponds to the proxy type. The public type always comes
	/// first and the proxy type second, the same as in every other Register*Map method here.
	/// </summary>
	internal static void RegisterGenericRepoMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.DB.GenericRepoProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.DB.GenericRepo), typeFromHandle);
	}

	internal static object GenericRepoLocalStorage_GenericRepoLocalStorageProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.DB.GenericRepoLocalStorage(pProxy);
	}

	internal static void RegisterGenericRepoLocalStorageMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.DB.GenericRepoLocalStorageProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.DB.GenericRepoLocalStorage), typeFromHandle);
	}

	/// <summary>
	/// From here on the UI command, data item and tool types follow the same creator and
	/// registration pattern as GenericRepo.
	/// </summary>
	internal static object ExternalDataManagerCommand_ExternalDataManagerCommandProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.UI.ExternalDataManagerCommand(pProxy);
	}

	internal static void RegisterExternalDataManagerCommandMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.UI.ExternalDataManagerCommand), typeFromHandle);
	}

	internal static object ExternalDataManagerCommandId_ExternalDataManagerCommandIdProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.UI.ExternalDataManagerCommandId(pProxy);
	}

	internal static void RegisterExternalDataManagerCommandIdMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.UI.ExternalDataManagerCommandId), typeFromHandle);
	}

	internal static object ExternalDataManagerDataItem_ExternalDataManagerDataItemProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.UI.ExternalDataManagerDataItem(pProxy);
	}

	internal static void RegisterExternalDataManagerDataItemMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.UI.ExternalDataManagerDataItem), typeFromHandle);
	}

	internal static object ExternalDataManagerDataItemId_ExternalDataManagerDataItemIdProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.UI.ExternalDataManagerDataItemId(pProxy);
	}

	internal static void RegisterExternalDataManagerDataItemIdMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.UI.ExternalDataManagerDataItemId), typeFromHandle);
	}

	internal static object ExternalDataManagerTool_ExternalDataManagerToolProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.UI.ExternalDataManagerTool(pProxy);
	}

	internal static void RegisterExternalDataManagerToolMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.UI.ExternalDataManagerTool), typeFromHandle);
	}

	/// <summary>
	/// Turns a proxy-side link server into its public interface in one of two ways. If the proxy is
	/// a ManagedWrapper, the managed object it holds is handed back, so a managed implementation
	/// that went out through a wrapper returns as the same instance. Otherwise the native side is
	/// wrapped in a new IManageLinkServerBaseProxy. pPublic is left as the caller passed it when
	/// pProxy is null or when the wrapper holds no managed object, so callers preset it;
	/// ConvertManageLinkListToPublic presets null.
	/// </summary>
	internal static void ConvertManageLinkServerToPublic(Autodesk.Revit.Proxy.UI.IManageLinkServerBaseBase pProxy, ref Autodesk.Revit.UI.IManageLinkServerBase pPublic)
	{
		if ((object)pProxy != null)
		{
			Autodesk.Revit.UI.IManageLinkServerBaseManagedWrapper iManageLinkServerBaseManagedWrapper = 
				pProxy as Autodesk.Revit.UI.IManageLinkServerBaseManagedWrapper;
			if (null != iManageLinkServerBaseManagedWrapper)
			{
				object managedIManageLinkServerBase = iManageLinkServerBaseManagedWrapper.getManagedIManageLinkServerBase();
				if (null != managedIManageLinkServerBase)
				{
					// The as cast gives null if the stored object does not implement the public
					// interface, and in that case null is what gets written.
					pPublic = (managedIManageLinkServerBase as Autodesk.Revit.UI.IManageLinkServerBase);
				}
			}
			else
			{
				// If pProxy is not a NativeWrapper, the as cast passes null to the constructor.
				pPublic = new Autodesk.Revit.UI.IManageLinkServerBaseProxy(pProxy as Autodesk.Revit.Proxy.UI.IManageLinkServerBaseNativeWrapper);
			}
		}
	}

	internal static object ExternalDataManagerUtils_ExternalDataManagerUtilsProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.UI.ExternalDataManagerUtils(pProxy);
	}

	internal static void RegisterExternalDataManagerUtilsMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.UI.ExternalDataManagerUtilsProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.UI.ExternalDataManagerUtils), typeFromHandle);
	}

	internal static object ExternalDataType_ExternalDataTypeProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.DB.ExternalDataType(pProxy);
	}

	internal static void RegisterExternalDataTypeMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.DB.ExternalDataType), typeFromHandle);
	}

	/// <summary>
	/// Same two-way rule as ConvertManageLinkServerToPublic: a managed wrapper is unwrapped to the
	/// managed object it holds, and anything else is wrapped in a new IExternalDataTypeServerProxy.
	/// </summary>
	internal static void ConvertExternalDataTypeServerToPublic(Autodesk.Revit.Proxy.DB.IExternalDataTypeServerBase pProxy, ref Autodesk.Revit.DB.IExternalDataTypeServer pPublic)
	{
		if ((object)pProxy != null)
		{
			Autodesk.Revit.DB.IExternalDataTypeServerManagedWrapper iExternalDataTypeServerManagedWrapper = 
				pProxy as Autodesk.Revit.DB.IExternalDataTypeServerManagedWrapper;
			if (null != iExternalDataTypeServerManagedWrapper)
			{
				object managedIExternalDataTypeServer = iExternalDataTypeServerManagedWrapper.getManagedIExternalDataTypeServer();
				if (null != managedIExternalDataTypeServer)
				{
					pPublic = (managedIExternalDataTypeServer as Autodesk.Revit.DB.IExternalDataTypeServer);
				}
			}
			else
			{
				pPublic = new Autodesk.Revit.DB.IExternalDataTypeServerProxy(pProxy as Autodesk.Revit.Proxy.DB.IExternalDataTypeServerNativeWrapper);
			}
		}
	}

	internal static object ExternalDataTypeManager_ExternalDataTypeManagerProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.DB.ExternalDataTypeManager(pProxy);
	}

	internal static void RegisterExternalDataTypeManagerMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.DB.ExternalDataTypeManager), typeFromHandle);
	}

	internal static object ExternalDataTypeServerFailureResolution_ExternalDataTypeServerFailureResolutionProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.DB.ExternalDataTypeServerFailureResolution(pProxy);
	}

	internal static void RegisterExternalDataTypeServerFailureResolutionMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.DB.ExternalDataTypeServerFailureResolutionProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.DB.ExternalDataTypeServerFailureResolution), typeFromHandle);
	}

	/// <summary>
	/// Goes the opposite way, from public to proxy, for external data. Null maps to null. A public
	/// object that is itself proxy-backed returns the proxy it already holds, so an object that
	/// came from the proxy side is not wrapped a second time. Any other implementation gets a new
	/// wrapper from MapOfManagedWrapperCreators.
	/// </summary>
	internal static void ConvertExternalDataToProxy(Autodesk.Revit.DB.ExternalService.IExternalData pPublic, ref Autodesk.Revit.Proxy.DB.ExternalService.IExternalDataBase pProxy)
	{
		if ((object)pPublic == null)
		{
			pProxy = null;
			return;
		}
		Autodesk.Revit.DB.ExternalService.IExternalDataProxy iExternalDataProxy = 
			pPublic as Autodesk.Revit.DB.ExternalService.IExternalDataProxy;
		if (null != iExternalDataProxy)
		{
			pProxy = iExternalDataProxy.getProxyAsIExternalDataBase();
			return;
		}
		// The wrapper is chosen by the interface type passed here, not by pPublic's concrete
		// class, so every implementation goes through the same creator. The as cast yields null if
		// the created wrapper is not an IExternalDataBase.
		pProxy = (MapOfManagedWrapperCreators.createManagedWrapper(pPublic, typeof(Autodesk.Revit.DB.ExternalService.IExternalData)) as Autodesk.Revit.Proxy.DB.ExternalService.IExternalDataBase);
	}

	/// <summary>
	/// Same as ConvertExternalDataToProxy, but for servers: an existing proxy is reused, and
	/// otherwise a wrapper is created for the IExternalServer interface.
	/// </summary>
	internal static void ConvertExternalServerToProxy(Autodesk.Revit.DB.ExternalService.IExternalServer pPublic, ref Autodesk.Revit.Proxy.DB.ExternalService.IExternalServerBase pProxy)
	{
		if ((object)pPublic == null)
		{
			pProxy = null;
			return;
		}
		Autodesk.Revit.DB.ExternalService.IExternalServerProxy iExternalServerProxy = 
			pPublic as Autodesk.Revit.DB.ExternalService.IExternalServerProxy;
		if (null != iExternalServerProxy)
		{
			pProxy = iExternalServerProxy.getProxyAsIExternalServerBase();
			return;
		}
		pProxy = (MapOfManagedWrapperCreators.createManagedWrapper(pPublic, typeof(Autodesk.Revit.DB.ExternalService.IExternalServer)) as Autodesk.Revit.Proxy.DB.ExternalService.IExternalServerBase);
	}

	/// <summary>
	/// Each Create*Wrapper method only calls the static create on its InterfaceWrapperCreator.
	/// Nothing is returned or stored here.
	/// </summary>
	internal static void CreateGenericRepoHelperServerWrapper()
	{
		Autodesk.Revit.DB.ExternalService.IGenericRepoHelperServerInterfaceWrapperCreator.create();
	}

	internal static object GenericRepoHelperService_GenericRepoHelperServiceProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.DB.ExternalService.GenericRepoHelperService(pProxy);
	}

	internal static void RegisterGenericRepoHelperServiceMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.DB.ExternalService.GenericRepoHelperServiceProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.DB.ExternalService.GenericRepoHelperService), typeFromHandle);
	}

	internal static void CreateExternalDataManagerServerWrapper()
	{
		Autodesk.Revit.UI.IExternalDataManagerServerInterfaceWrapperCreator.create();
	}

	internal static object ExternalDataPropertyInfo_ExternalDataPropertyInfoProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.DB.ExternalDataPropertyInfo(pProxy);
	}

	internal static void RegisterExternalDataPropertyInfoMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.DB.ExternalDataPropertyInfo), typeFromHandle);
	}

	internal static void CreateExternalDataTypeServerWrapper()
	{
		Autodesk.Revit.DB.IExternalDataTypeServerInterfaceWrapperCreator.create();
	}

	internal static void CreateExternalUIServerWrapper()
	{
		Autodesk.Revit.DB.IExternalUIServerInterfaceWrapperCreator.create();
	}

	internal static void CreateLightboxClientCallbackWrapper()
	{
		Autodesk.Revit.DB.ILightboxClientCallbackInterfaceWrapperCreator.create();
	}

	internal static void CreateManageLinkServerWrapper()
	{
		Autodesk.Revit.UI.IManageLinkServerBaseInterfaceWrapperCreator.create();
	}

	/// <summary>
	/// Same three cases as ConvertExternalDataToProxy: null maps to null, a proxy-backed object
	/// gives back its proxy through getProxy, and anything else is wrapped through
	/// MapOfManagedWrapperCreators for IGenericRepoHelper.
	/// </summary>
	internal static void ConvertGenericRepoHelperToProxy(Autodesk.Revit.DB.IGenericRepoHelper pPublic, ref Autodesk.Revit.Proxy.DB.IGenericRepoHelperBase pProxy)
	{
		if (pPublic == null)
		{
			pProxy = null;
			return;
		}
		Autodesk.Revit.DB.IGenericRepoHelperProxy iGenericRepoHelperProxy = 
			pPublic as Autodesk.Revit.DB.IGenericRepoHelperProxy;
		if (null != iGenericRepoHelperProxy)
		{
			pProxy = iGenericRepoHelperProxy.getProxy();
			return;
		}
		pProxy = (MapOfManagedWrapperCreators.createManagedWrapper(pPublic, typeof(Autodesk.Revit.DB.IGenericRepoHelper)) as Autodesk.Revit.Proxy.DB.IGenericRepoHelperBase);
	}

	/// <summary>
	/// Mirrors ConvertManageLinkServerToPublic for lightbox callbacks. Example: a managed callback
	/// C sent through ConvertLightboxCallbackToProxy becomes a created wrapper W. If W is an
	/// ILightboxClientCallbackManagedWrapper that holds C, then passing W back through this method
	/// returns C itself and not a new proxy.
	/// </summary>
	internal static void ConvertLightboxCallbackToPublic(Autodesk.Revit.Proxy.DB.ILightboxClientCallbackBase pProxy, ref Autodesk.Revit.DB.ILightboxClientCallback pPublic)
	{
		if ((object)pProxy != null)
		{
			Autodesk.Revit.DB.ILightboxClientCallbackManagedWrapper iLightboxClientCallbackManagedWrapper = 
				pProxy as Autodesk.Revit.DB.ILightboxClientCallbackManagedWrapper;
			if (null != iLightboxClientCallbackManagedWrapper)
			{
				object managedILightboxClientCallback = iLightboxClientCallbackManagedWrapper.getManagedILightboxClientCallback();
				if (null != managedILightboxClientCallback)
				{
					pPublic = (managedILightboxClientCallback as Autodesk.Revit.DB.ILightboxClientCallback);
				}
			}
			else
			{
				pPublic = new Autodesk.Revit.DB.ILightboxClientCallbackProxy(pProxy as Autodesk.Revit.Proxy.DB.ILightboxClientCallbackNativeWrapper);
			}
		}
	}

	/// <summary>
	/// Inverse of ConvertLightboxCallbackToPublic. A public ILightboxClientCallbackProxy hands back
	/// its own proxy, and any other implementation gets a new managed wrapper.
	/// </summary>
	internal static void ConvertLightboxCallbackToProxy(Autodesk.Revit.DB.ILightboxClientCallback pPublic, ref Autodesk.Revit.Proxy.DB.ILightboxClientCallbackBase pProxy)
	{
		if (pPublic == null)
		{
			pProxy = null;
			return;
		}
		Autodesk.Revit.DB.ILightboxClientCallbackProxy iLightboxClientCallbackProxy = 
			pPublic as Autodesk.Revit.DB.ILightboxClientCallbackProxy;
		if (null != iLightboxClientCallbackProxy)
		{
			pProxy = iLightboxClientCallbackProxy.getProxy();
			return;
		}
		pProxy = (MapOfManagedWrapperCreators.createManagedWrapper(pPublic, typeof(Autodesk.Revit.DB.ILightboxClientCallback)) as Autodesk.Revit.Proxy.DB.ILightboxClientCallbackBase);
	}

	internal static object LightboxClientManager_LightboxClientManagerProxy_Creator(object pProxy)
	{
		return new Autodesk.Revit.DB.LightboxClientManager(pProxy);
	}

	internal static void RegisterLightboxClientManagerMap()
	{
		Type typeFromHandle = typeof(Autodesk.Revit.Proxy.DB.LightboxClientManagerProxy);
		PublicAPITypeMap.registerPublicTypeMap(typeof(Autodesk.Revit.DB.LightboxClientManager), typeFromHandle);
	}

	internal static void CreateGenericRepoHelperWrapper()
	{
		Autodesk.Revit.DB.IGenericRepoHelperInterfaceWrapperCreator.create();
	}

	/// <summary>
	/// No creator lookup is needed here because the public object already holds its proxy. The
	/// typed null cast makes the comparison use ExternalDataManagerCommandId's own == operator if
	/// it defines one, and the as cast yields null if getProxy returns some other type.
	/// </summary>
	internal static void ConvertCommandIdToProxy(Autodesk.Revit.UI.ExternalDataManagerCommandId pPublicObj, ref Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy pProxyObj)
	{
		if (pPublicObj == (Autodesk.Revit.UI.ExternalDataManagerCommandId)null)
		{
			pProxyObj = null;
			return;
		}
		pProxyObj = (pPublicObj.getProxy() as Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy);
	}

	/// <summary>
	/// Makes a shallow copy: a null source gives null, and otherwise a new Dictionary sized to the
	/// source Count receives every pair, with the string instances shared. The copy uses the
	/// default ordinal string comparer whatever comparer the source had, so lookups in the copy can
	/// behave differently from lookups in the source.
	/// </summary>
	internal static void CopyStringDictionary(IDictionary<string, string> publicDictionary, ref IDictionary<string, string> proxyDictionary, _api_publictype_tag_idictionary __unnamed002)
	{
		if (publicDictionary == null)
		{
			proxyDictionary = null;
			return;
		}
		proxyDictionary = new Dictionary<string, string>(publicDictionary.Count);
		using (IEnumerator<KeyValuePair<string, string>> enumerator = publicDictionary.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, string> current = enumerator.Current;
				string key = current.Key;
				string value = current.Value;
				proxyDictionary.Add(key, value);
			}
		}
	}

	/// <summary>
	/// Keeps the order and the length. Each null element becomes a null entry, so [a, null, b]
	/// turns into [proxy of a, null, proxy of b], and the output Count always equals the input
	/// Count.
	/// </summary>
	internal static void ConvertCommandIdListToProxy(IList<Autodesk.Revit.UI.ExternalDataManagerCommandId> publicList, ref IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy>(publicList.Count);
		using (IEnumerator<Autodesk.Revit.UI.ExternalDataManagerCommandId> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy externalDataManagerCommandIdProxy;
				Autodesk.Revit.UI.ExternalDataManagerCommandId current = enumerator.Current;
				if (current == (Autodesk.Revit.UI.ExternalDataManagerCommandId)null)
				{
					externalDataManagerCommandIdProxy = null;
				}
				else
				{
					externalDataManagerCommandIdProxy = (current.getProxy() as Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy);
				}
				proxyList.Add(externalDataManagerCommandIdProxy);
			}
		}
	}

	/// <summary>
	/// Each element goes through ConvertCommandIdProxyToPublic. pPublicObj is reset to null on
	/// every pass, so an element with no registered creator comes out as null instead of repeating
	/// the previous element's result.
	/// </summary>
	internal static void ConvertCommandIdListToPublic(IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy> proxyList, ref IList<Autodesk.Revit.UI.ExternalDataManagerCommandId> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<Autodesk.Revit.UI.ExternalDataManagerCommandId>(proxyList.Count);
		using (IEnumerator<Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.UI.ExternalDataManagerCommandId pPublicObj = null;
				Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy current = enumerator.Current;
				ConvertCommandIdProxyToPublic(current, ref pPublicObj);
				publicList.Add(pPublicObj);
			}
		}
	}

	/// <summary>
	/// Each element goes through ConvertManageLinkServerToPublic, with pPublic preset to null.
	/// Managed implementations come back as their own instances, and native ones come back as new
	/// proxies.
	/// </summary>
	internal static void ConvertManageLinkListToPublic(IList<Autodesk.Revit.Proxy.UI.IManageLinkServerBaseBase> proxyList, ref IList<Autodesk.Revit.UI.IManageLinkServerBase> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<Autodesk.Revit.UI.IManageLinkServerBase>(proxyList.Count);
		using (IEnumerator<Autodesk.Revit.Proxy.UI.IManageLinkServerBaseBase> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.UI.IManageLinkServerBase pPublic = null;
				Autodesk.Revit.Proxy.UI.IManageLinkServerBaseBase current = enumerator.Current;
				ConvertManageLinkServerToPublic(current, ref pPublic);
				publicList.Add(pPublic);
			}
		}
	}

	/// <summary>
	/// Same shape as ConvertCommandIdListToPublic, with ConvertCommandProxyToPublic converting each
	/// element.
	/// </summary>
	internal static void ConvertCommandListToPublic(IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy> proxyList, ref IList<Autodesk.Revit.UI.ExternalDataManagerCommand> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<Autodesk.Revit.UI.ExternalDataManagerCommand>(proxyList.Count);
		using (IEnumerator<Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.UI.ExternalDataManagerCommand pPublicObj = null;
				Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy current = enumerator.Current;
				ConvertCommandProxyToPublic(current, ref pPublicObj);
				publicList.Add(pPublicObj);
			}
		}
	}

	/// <summary>
	/// Copies the values one by one into a new list of the same length, so later changes to either
	/// list do not affect the other. A null source gives null.
	/// </summary>
	internal static void CopyLongList(IList<long> publicList, ref IList<long> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<long>(publicList.Count);
		using (IEnumerator<long> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				long current = enumerator.Current;
				proxyList.Add(current);
			}
		}
	}

	/// <summary>
	/// Same shallow copy as CopyStringDictionary, in the proxy-to-public direction, also with the
	/// default comparer.
	/// </summary>
	internal static void CopyStringDictionaryToPublic(IDictionary<string, string> proxyDictionary, ref IDictionary<string, string> publicDictionary, _api_publictype_tag_idictionary __unnamed002)
	{
		if (proxyDictionary == null)
		{
			publicDictionary = null;
			return;
		}
		publicDictionary = new Dictionary<string, string>(proxyDictionary.Count);
		using (IEnumerator<KeyValuePair<string, string>> enumerator = proxyDictionary.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, string> current = enumerator.Current;
				string key = current.Key;
				string value = current.Value;
				publicDictionary.Add(key, value);
			}
		}
	}

	internal static void CopyStringListToPublic(IList<string> proxyList, ref IList<string> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<string>(proxyList.Count);
		using (IEnumerator<string> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				string current = enumerator.Current;
				publicList.Add(current);
			}
		}
	}

	internal static void CopyStringListToProxy(IList<string> publicList, ref IList<string> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<string>(publicList.Count);
		using (IEnumerator<string> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				string current = enumerator.Current;
				proxyList.Add(current);
			}
		}
	}

	/// <summary>
	/// Converts both the key and the value of each pair. The key result is reset to null before
	/// each conversion, so a key proxy with no registered creator stays null, and Dictionary.Add
	/// then throws ArgumentNullException. Two key proxies that convert to equal ElementIds make Add
	/// throw ArgumentException. A null value is allowed.
	/// </summary>
	internal static void ConvertElementDataDictionaryToPublic(IDictionary<Autodesk.Revit.Proxy.DB.ElementIdProxy, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy> proxyDictionary, ref IDictionary<Autodesk.Revit.DB.ElementId, Autodesk.Revit.DB.ExternalDataType> publicDictionary, _api_publictype_tag_idictionary __unnamed002)
	{
		Autodesk.Revit.DB.ElementId pPublicObj = null;
		Autodesk.Revit.DB.ExternalDataType pPublicObj2 = null;
		if (proxyDictionary == null)
		{
			publicDictionary = null;
			return;
		}
		publicDictionary = new Dictionary<Autodesk.Revit.DB.ElementId, Autodesk.Revit.DB.ExternalDataType>(proxyDictionary.Count);
		using (IEnumerator<KeyValuePair<Autodesk.Revit.Proxy.DB.ElementIdProxy, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy>> enumerator = proxyDictionary.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<Autodesk.Revit.Proxy.DB.ElementIdProxy, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy> current = enumerator.Current;
				pPublicObj = null;
				pPublicObj2 = null;
				Autodesk.Revit.Proxy.DB.ElementIdProxy key = current.Key;
				ConvertElementIdProxyToPublic(key, ref pPublicObj);
				Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy value = current.Value;
				ConvertExternalDataTypeProxyToPublic(value, ref pPublicObj2);
				publicDictionary.Add(pPublicObj, pPublicObj2);
			}
		}
	}

	/// <summary>
	/// The HashSet is not pre-sized, and Add ignores elements that are equal to one already
	/// present. Example: three proxies that convert to two distinct ElementIds leave two entries,
	/// so the result can be smaller than the source. A null from a failed conversion can be stored
	/// once.
	/// </summary>
	internal static void ConvertElementIdSetToPublic(ISet<Autodesk.Revit.Proxy.DB.ElementIdProxy> proxySet, ref ISet<Autodesk.Revit.DB.ElementId> publicSet, _api_publictype_tag_iset __unnamed002)
	{
		if (proxySet == null)
		{
			publicSet = null;
			return;
		}
		publicSet = new HashSet<Autodesk.Revit.DB.ElementId>();
		using (IEnumerator<Autodesk.Revit.Proxy.DB.ElementIdProxy> enumerator = proxySet.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.DB.ElementId pPublicObj = null;
				Autodesk.Revit.Proxy.DB.ElementIdProxy current = enumerator.Current;
				ConvertElementIdProxyToPublic(current, ref pPublicObj);
				publicSet.Add(pPublicObj);
			}
		}
	}

	/// <summary>
	/// Guid is a value type, so each Add stores an independent copy.
	/// </summary>
	internal static void CopyGuidList(IList<Guid> publicList, ref IList<Guid> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<Guid>(publicList.Count);
		using (IEnumerator<Guid> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Guid guid;
				Guid current = enumerator.Current;
				guid = current;
				proxyList.Add(guid);
			}
		}
	}

	/// <summary>
	/// Converts each element through ConvertDataItemProxyToPublic, keeping order and length; an
	/// element with no creator becomes null.
	/// </summary>
	internal static void ConvertDataItemListToPublic(IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy> proxyList, ref IList<Autodesk.Revit.UI.ExternalDataManagerDataItem> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<Autodesk.Revit.UI.ExternalDataManagerDataItem>(proxyList.Count);
		using (IEnumerator<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.UI.ExternalDataManagerDataItem pPublicObj = null;
				Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy current = enumerator.Current;
				ConvertDataItemProxyToPublic(current, ref pPublicObj);
				publicList.Add(pPublicObj);
			}
		}
	}

	/// <summary>
	/// Reads each item's m_proxy field directly instead of calling getProxy. A public item whose
	/// m_proxy is null adds null, just as a null element does.
	/// </summary>
	internal static void ConvertDataItemIdListToProxy(IList<Autodesk.Revit.UI.ExternalDataManagerDataItemId> publicList, ref IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy>(publicList.Count);
		using (IEnumerator<Autodesk.Revit.UI.ExternalDataManagerDataItemId> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy externalDataManagerDataItemIdProxy;
				Autodesk.Revit.UI.ExternalDataManagerDataItemId current = enumerator.Current;
				if (current == null)
				{
					externalDataManagerDataItemIdProxy = null;
				}
				else
				{
					externalDataManagerDataItemIdProxy = current.m_proxy;
				}
				proxyList.Add(externalDataManagerDataItemIdProxy);
			}
		}
	}

	/// <summary>
	/// Converts each element through ConvertToolProxyToPublic, keeping order and length; an element
	/// with no creator becomes null.
	/// </summary>
	internal static void ConvertToolListToPublic(IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy> proxyList, ref IList<Autodesk.Revit.UI.ExternalDataManagerTool> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<Autodesk.Revit.UI.ExternalDataManagerTool>(proxyList.Count);
		using (IEnumerator<Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.UI.ExternalDataManagerTool pPublicObj = null;
				Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy current = enumerator.Current;
				ConvertToolProxyToPublic(current, ref pPublicObj);
				publicList.Add(pPublicObj);
			}
		}
	}

	/// <summary>
	/// Reads m_proxy directly in the same way as ConvertDataItemIdListToProxy, and null elements
	/// stay null.
	/// </summary>
	internal static void ConvertDataItemListToProxy(IList<Autodesk.Revit.UI.ExternalDataManagerDataItem> publicList, ref IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy>(publicList.Count);
		using (IEnumerator<Autodesk.Revit.UI.ExternalDataManagerDataItem> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy externalDataManagerDataItemProxy;
				Autodesk.Revit.UI.ExternalDataManagerDataItem current = enumerator.Current;
				if (current == null)
				{
					externalDataManagerDataItemProxy = null;
				}
				else
				{
					externalDataManagerDataItemProxy = current.m_proxy;
				}
				proxyList.Add(externalDataManagerDataItemProxy);
			}
		}
	}

	/// <summary>
	/// Converts each element through ConvertDataItemIdProxyToPublic, keeping order and length; an
	/// element with no creator becomes null.
	/// </summary>
	internal static void ConvertDataItemIdListToPublic(IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy> proxyList, ref IList<Autodesk.Revit.UI.ExternalDataManagerDataItemId> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<Autodesk.Revit.UI.ExternalDataManagerDataItemId>(proxyList.Count);
		using (IEnumerator<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.UI.ExternalDataManagerDataItemId pPublicObj = null;
				Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy current = enumerator.Current;
				ConvertDataItemIdProxyToPublic(current, ref pPublicObj);
				publicList.Add(pPublicObj);
			}
		}
	}

	/// <summary>
	/// Reads m_proxy directly for each tool, and null elements stay null.
	/// </summary>
	internal static void ConvertToolListToProxy(IList<Autodesk.Revit.UI.ExternalDataManagerTool> publicList, ref IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy>(publicList.Count);
		using (IEnumerator<Autodesk.Revit.UI.ExternalDataManagerTool> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy externalDataManagerToolProxy;
				Autodesk.Revit.UI.ExternalDataManagerTool current = enumerator.Current;
				if (current == null)
				{
					externalDataManagerToolProxy = null;
				}
				else
				{
					externalDataManagerToolProxy = current.m_proxy;
				}
				proxyList.Add(externalDataManagerToolProxy);
			}
		}
	}

	/// <summary>
	/// Converts each element through ConvertPropertyInfoProxyToPublic, keeping order and length; an
	/// element with no creator becomes null.
	/// </summary>
	internal static void ConvertPropertyInfoListToPublic(IList<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> proxyList, ref IList<Autodesk.Revit.DB.ExternalDataPropertyInfo> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<Autodesk.Revit.DB.ExternalDataPropertyInfo>(proxyList.Count);
		using (IEnumerator<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.DB.ExternalDataPropertyInfo pPublicObj = null;
				Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy current = enumerator.Current;
				ConvertPropertyInfoProxyToPublic(current, ref pPublicObj);
				publicList.Add(pPublicObj);
			}
		}
	}

	internal static void CopyIntListToPublic(IList<int> proxyList, ref IList<int> publicList, _api_publictype_tag_ilist __unnamed002)
	{
		if (proxyList == null)
		{
			publicList = null;
			return;
		}
		publicList = new List<int>(proxyList.Count);
		using (IEnumerator<int> enumerator = proxyList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				int current = enumerator.Current;
				publicList.Add(current);
			}
		}
	}

	internal static void CopyIntListToProxy(IList<int> publicList, ref IList<int> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<int>(publicList.Count);
		using (IEnumerator<int> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				int current = enumerator.Current;
				proxyList.Add(current);
			}
		}
	}

	/// <summary>
	/// Reads m_proxy directly for each property info, and null elements stay null.
	/// </summary>
	internal static void ConvertPropertyInfoListToProxy(IList<Autodesk.Revit.DB.ExternalDataPropertyInfo> publicList, ref IList<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy>(publicList.Count);
		using (IEnumerator<Autodesk.Revit.DB.ExternalDataPropertyInfo> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy externalDataPropertyInfoProxy;
				Autodesk.Revit.DB.ExternalDataPropertyInfo current = enumerator.Current;
				if (current == null)
				{
					externalDataPropertyInfoProxy = null;
				}
				else
				{
					externalDataPropertyInfoProxy = current.m_proxy;
				}
				proxyList.Add(externalDataPropertyInfoProxy);
			}
		}
	}

	/// <summary>
	/// Each element's proxy comes from getProxy. Elements whose proxies are equal under the proxy
	/// type's equality collapse into one entry of the HashSet.
	/// </summary>
	internal static void ConvertElementIdSetToProxy(ISet<Autodesk.Revit.DB.ElementId> publicSet, ref ISet<Autodesk.Revit.Proxy.DB.ElementIdProxy> proxySet, _api_publictype_tag_iset __unnamed002)
	{
		if (publicSet == null)
		{
			proxySet = null;
			return;
		}
		proxySet = new HashSet<Autodesk.Revit.Proxy.DB.ElementIdProxy>();
		using (IEnumerator<Autodesk.Revit.DB.ElementId> enumerator = publicSet.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.Proxy.DB.ElementIdProxy elementIdProxy;
				Autodesk.Revit.DB.ElementId current = enumerator.Current;
				if (current == (Autodesk.Revit.DB.ElementId)null)
				{
					elementIdProxy = null;
				}
				else
				{
					elementIdProxy = current.getProxy();
				}
				proxySet.Add(elementIdProxy);
			}
		}
	}

	/// <summary>
	/// Uses getProxy with an as cast, so a Reference whose proxy is not a ReferenceProxy adds null.
	/// </summary>
	internal static void ConvertReferenceListToProxy(IList<Autodesk.Revit.DB.Reference> publicList, ref IList<Autodesk.Revit.Proxy.DB.ReferenceProxy> proxyList, _api_publictype_tag_ilist __unnamed002)
	{
		if (publicList == null)
		{
			proxyList = null;
			return;
		}
		proxyList = new List<Autodesk.Revit.Proxy.DB.ReferenceProxy>(publicList.Count);
		using (IEnumerator<Autodesk.Revit.DB.Reference> enumerator = publicList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Autodesk.Revit.Proxy.DB.ReferenceProxy referenceProxy;
				Autodesk.Revit.DB.Reference current = enumerator.Current;
				if (current == null)
				{
					referenceProxy = null;
				}
				else
				{
					referenceProxy = (current.getProxy() as Autodesk.Revit.Proxy.DB.ReferenceProxy);
				}
				proxyList.Add(referenceProxy);
			}
		}
	}

	/// <summary>
	/// The creator is looked up from the proxy instance at run time and then invoked on it. If no
	/// creator is found, pPublicObj keeps whatever the caller passed, so callers that need a
	/// definite result preset it to null. The as cast yields null when the creator builds some
	/// other type. Every *ProxyToPublic method below follows this same pattern.
	/// </summary>
	internal static void ConvertGenericRepoToPublic(Autodesk.Revit.Proxy.DB.GenericRepoProxy pProxyObj, ref Autodesk.Revit.DB.GenericRepo pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.GenericRepo);
		}
	}

	internal static void ConvertLocalStorageToPublic(Autodesk.Revit.Proxy.DB.GenericRepoLocalStorageProxy pProxyObj, ref Autodesk.Revit.DB.GenericRepoLocalStorage pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.GenericRepoLocalStorage);
		}
	}

	/// <summary>
	/// The typed null cast makes the comparison use the proxy type's own == operator if it defines
	/// one. The same applies in ConvertElementIdProxyToPublic and ConvertServiceIdProxyToPublic.
	/// </summary>
	internal static void ConvertCommandIdProxyToPublic(Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy pProxyObj, ref Autodesk.Revit.UI.ExternalDataManagerCommandId pPublicObj)
	{
		if (pProxyObj == (Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy)null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.UI.ExternalDataManagerCommandId);
		}
	}

	internal static void ConvertDataItemIdProxyToPublic(Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy pProxyObj, ref Autodesk.Revit.UI.ExternalDataManagerDataItemId pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.UI.ExternalDataManagerDataItemId);
		}
	}

	internal static void ConvertTransformProxyToPublic(Autodesk.Revit.Proxy.DB.TransformProxy pProxyObj, ref Autodesk.Revit.DB.Transform pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.Transform);
		}
	}

	internal static void ConvertElementIdProxyToPublic(Autodesk.Revit.Proxy.DB.ElementIdProxy pProxyObj, ref Autodesk.Revit.DB.ElementId pPublicObj)
	{
		if (pProxyObj == (Autodesk.Revit.Proxy.DB.ElementIdProxy)null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.ElementId);
		}
	}

	internal static void ConvertReferenceProxyToPublic(Autodesk.Revit.Proxy.DB.ReferenceProxy pProxyObj, ref Autodesk.Revit.DB.Reference pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.Reference);
		}
	}

	internal static void ConvertExternalDataTypeProxyToPublic(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy pProxyObj, ref Autodesk.Revit.DB.ExternalDataType pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.ExternalDataType);
		}
	}

	internal static void ConvertFailureResolutionProxyToPublic(Autodesk.Revit.Proxy.DB.FailureResolutionProxy pProxyObj, ref Autodesk.Revit.DB.FailureResolution pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.FailureResolution);
		}
	}

	internal static void ConvertDocumentProxyToPublic(Autodesk.Revit.Proxy.DB.DocumentProxy pProxyObj, ref Autodesk.Revit.DB.Document pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.Document);
		}
	}

	internal static void ConvertServiceIdProxyToPublic(Autodesk.Revit.Proxy.DB.ExternalService.ExternalServiceIdProxy pProxyObj, ref Autodesk.Revit.DB.ExternalService.ExternalServiceId pPublicObj)
	{
		if (pProxyObj == (Autodesk.Revit.Proxy.DB.ExternalService.ExternalServiceIdProxy)null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.ExternalService.ExternalServiceId);
		}
	}

	internal static void ConvertOutlineProxyToPublic(Autodesk.Revit.Proxy.DB.OutlineProxy pProxyObj, ref Autodesk.Revit.DB.Outline pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.Outline);
		}
	}

	internal static void ConvertXYZProxyToPublic(Autodesk.Revit.Proxy.DB.XYZProxy pProxyObj, ref Autodesk.Revit.DB.XYZ pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.XYZ);
		}
	}

	internal static void ConvertViewProxyToPublic(Autodesk.Revit.Proxy.DB.ViewProxy pProxyObj, ref Autodesk.Revit.DB.View pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.View);
		}
	}

	internal static void ConvertColorProxyToPublic(Autodesk.Revit.Proxy.DB.ColorProxy pProxyObj, ref Autodesk.Revit.DB.Color pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.Color);
		}
	}

	internal static void ConvertLinkOptionsProxyToPublic(Autodesk.Revit.Proxy.DB.ExternalData.CoordinationModelLinkOptionsProxy pProxyObj, ref Autodesk.Revit.DB.ExternalData.CoordinationModelLinkOptions pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.ExternalData.CoordinationModelLinkOptions);
		}
	}

	internal static void ConvertLightboxManagerProxyToPublic(Autodesk.Revit.Proxy.DB.LightboxClientManagerProxy pProxyObj, ref Autodesk.Revit.DB.LightboxClientManager pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.LightboxClientManager);
		}
	}

	internal static void ConvertCommandProxyToPublic(Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy pProxyObj, ref Autodesk.Revit.UI.ExternalDataManagerCommand pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.UI.ExternalDataManagerCommand);
		}
	}

	internal static void ConvertDataItemProxyToPublic(Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy pProxyObj, ref Autodesk.Revit.UI.ExternalDataManagerDataItem pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.UI.ExternalDataManagerDataItem);
		}
	}

	internal static void ConvertToolProxyToPublic(Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy pProxyObj, ref Autodesk.Revit.UI.ExternalDataManagerTool pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.UI.ExternalDataManagerTool);
		}
	}

	internal static void ConvertPropertyInfoProxyToPublic(Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy pProxyObj, ref Autodesk.Revit.DB.ExternalDataPropertyInfo pPublicObj)
	{
		if ((object)pProxyObj == null)
		{
			pPublicObj = null;
			return;
		}
		PublicAPICreator publicAPICreator = PublicAPIRuntimeMap.getPublicAPICreator(pProxyObj);
		if ((object)publicAPICreator != null)
		{
			pPublicObj = (publicAPICreator((object)pProxyObj) as Autodesk.Revit.DB.ExternalDataPropertyInfo);
		}
	}

	internal unsafe static void delete(void* A_0, void* A_1, c.__clr_placement_new_t A_2)
	{
	}

	/// <summary>
	/// Always throws. The exception carries both the failure that first stopped the load and the
	/// one raised during the cleanup that followed. nestedException is null when the cleanup threw
	/// something that is not an Exception.
	/// </summary>
	internal static void ThrowNestedLoadFailure(Exception innerException, Exception nestedException)
	{
		string message = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
		throw new ModuleLoadExceptionHandlerException(message, innerException, nestedException);
	}

	/// <summary>
	/// Always throws, using whatever message the caller read from the failure slot.
	/// </summary>
	internal static void ThrowModuleLoadFailure(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadFailureWithInner(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds the handler to ModuleUninitializer._ModuleUninitializer, which is where
	/// RegisterUnloadEvents attaches OnProcessUnloadEvent.
	/// </summary>
	internal static void RegisterUnloadHandler(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Returns false when __scrt_native_dllmain_reason is 0 or 1 and true for any other value, so
	/// 2, for example, gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint reason = __scrt_native_dllmain_reason;
		if (reason == 0 || reason == 1)
		{
			return false;
		}
		return true;
	}

	[SecuritySafeCritical]
	internal unsafe static int KeepManagedAlive(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// Returns true if either of two conditions holds: kb() is true and ep is false, or kc() is
	/// true, ev is false and the native startup state is uninitialized. Example: with kb() false,
	/// kc() true and ev false, the result is true only while the state is still uninitialized.
	/// Going through an int and a byte only produces the bool.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldRunManagedShutdown()
	{
		int result;
		if ((kb() && !ep) || (kc() && !ev && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return (byte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeStartupComplete()
	{
		return en;
	}

	internal static void ResetInitCount()
	{
		InitCount = 0;
	}

	internal static void ResetUnloadGuard()
	{
		UnloadInProgress = 0;
	}

	internal static void ResetShutdownRequested()
	{
		ShutdownRequested = false;
	}

	internal static void ResetExitProgress()
	{
		ExitProgress = Progress.NotStarted;
	}

	internal static void ResetStartupProgress()
	{
		StartupProgress = Progress.NotStarted;
	}

	internal static void ResetUnloadProgress()
	{
		UnloadProgress = Progress.NotStarted;
	}

	internal static void ResetShutdownProgress()
	{
		ShutdownProgress = Progress.NotStarted;
	}

	/// <summary>
	/// Stores the message before calling kf. Any failure reported from this slot afterwards then
	/// carries this text, unless something sets a newer message first.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static void OnDefaultAppDomainInitFailed(LanguageSupport* t)
	{
		SetLoadFailureMessage((NativeHandleSlot*)t, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		kf();
	}

	/// <summary>
	/// The message is set before the handler is registered, so a failure during registration is
	/// reported with this text. The handler added is OnProcessUnloadEvent.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(LanguageSupport* t)
	{
		SetLoadFailureMessage((NativeHandleSlot*)t, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUnloadHandler(new EventHandler(OnProcessUnloadEvent));
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback first and then clears the flags. _cexit runs only while es is set, and
	/// es is cleared right after, so a second call does not run _cexit again. The native startup
	/// state is marked uninitialized in the same step. The result is always 0.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int RunExitCallbackCookie(void* cookie)
	{
		_exit_callback();
		ep = false;
		if (es)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			es = false;
		}
		ev = false;
		return 0;
	}

	/// <summary>
	/// Two guards let at most one event through until the guard is reset. Example: with InitCount
	/// at 1 and eq at 1, Exchange returns 0, eq drops to 0, RunAppExitCallback runs and then kw
	/// runs. A second event reads 1 from the exchange and does nothing. Whether eq reached zero is
	/// recorded before the callback, so a change to eq during the callback does not affect whether
	/// kw runs.
	/// </summary>
	[PrePrepareMethod]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnProcessUnloadEvent(object sender, EventArgs e)
	{
		if (InitCount != 0 && Interlocked.Exchange(ref UnloadInProgress, 1) == 0)
		{
			bool reachedZero = Interlocked.Decrement(ref eq) == 0;
			RunAppExitCallback();
			if (reachedZero)
			{
				kw();
			}
		}
	}

	/// <summary>
	/// Does the same decrement, callback and kw sequence as OnProcessUnloadEvent, but without its
	/// guards. InitializeLanguageSupport calls it only after its own increment succeeded, which
	/// keeps eq balanced. If cleanup succeeds it returns normally and the caller throws the load
	/// failure. If cleanup fails, the failure is rethrown together with the original error: the
	/// typed catch passes the Exception on, and the bare catch handles throws that are not
	/// Exceptions and passes null.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal unsafe static void RunUnloadOnFailure(LanguageSupport* t, Exception innerException)
	{
		try
		{
			bool reachedZero = Interlocked.Decrement(ref eq) == 0;
			RunAppExitCallback();
			if (reachedZero)
			{
				kw();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedLoadFailure(innerException, nestedException);
		}
		catch
		{
			ThrowNestedLoadFailure(innerException, null);
		}
	}

	/// <summary>
	/// Treats the start of the LanguageSupport memory as a NativeHandleSlot and stores a new empty
	/// handle there. It has to run before any Set or GetLoadFailureMessage call on t, and it
	/// returns t unchanged.
	/// </summary>
	[SecurityCritical]
	internal unsafe static LanguageSupport* AllocateLanguageSupportHandle(LanguageSupport* t)
	{
		AllocNativeHandle((NativeHandleSlot*)t);
		return t;
	}

	/// <summary>
	/// Must be the last call on t's slot, because it frees the handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	internal unsafe static void FreeLanguageSupportHandle(LanguageSupport* t)
	{
		FreeNativeHandle((NativeHandleSlot*)t);
	}

	/// <summary>
	/// Sets a generic failure message, raises eq, then calls kt. Any later SetLoadFailureMessage on
	/// the same slot replaces the message, and both catch blocks read the slot only when they
	/// throw, so the most recent message is the one reported. The slot must already hold a handle
	/// from AllocateLanguageSupportHandle.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal unsafe static void InitializeLanguageSupport(LanguageSupport* t)
	{
		Exception ex = null;
		bool incremented = false;
		// Marks the start of a constrained execution region, so the runtime prepares the catch and
		// finally code ahead of time.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetLoadFailureMessage((NativeHandleSlot*)t, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The increment and the flag are set inside the finally of an empty try in a
				// constrained region. This way an asynchronous abort cannot land between them, and
				// the catch blocks can rely on incremented to know whether the increment has to be
				// undone.
				Interlocked.Increment(ref eq);
				incremented = true;
			}
			// Runs after the increment. If it throws, a catch block undoes the increment through
			// RunUnloadOnFailure before reporting the failure.
			kt(t);
		}
		catch (Exception ex2)
		{
			ex = ex2;
			if (incremented)
			{
				RunUnloadOnFailure(t, ex);
			}
			// The message is read after RunUnloadOnFailure, which leaves the slot alone, and the
			// original exception becomes the inner exception.
			ThrowModuleLoadFailureWithInner(GetLoadFailureMessage((NativeHandleSlot*)t), ex);
		}
		catch
		{
			// Handles throws that are not Exceptions. There is no inner exception in this case, so
			// only the slot message is reported.
			if (incremented)
			{
				RunUnloadOnFailure(t, null);
			}
			ThrowModuleLoadFailure(GetLoadFailureMessage((NativeHandleSlot*)t));
		}
	}

	/// <summary>
	/// Reads the first 8 bytes of the slot as a 64-bit handle value and converts it to a GCHandle,
	/// then casts the handle's Target to a string. Right after AllocNativeHandle the target is
	/// null, so this returns null until a message is set. Reading a slot that FreeNativeHandle has
	/// zeroed fails in the GCHandle conversion.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static string GetLoadFailureMessage(NativeHandleSlot* t)
	{
		IntPtr intPtr = new((void*)(*(long*)t));
		GCHandle handle = (GCHandle)intPtr;
		return (string)handle.Target;
	}

	/// <summary>
	/// Replaces the handle's target in place. The handle itself does not change, so the slot value
	/// stays the same and every reader of the slot sees the new message. It returns the same slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static NativeHandleSlot* SetLoadFailureMessage(NativeHandleSlot* slot, string message)
	{
		IntPtr intPtr = new((void*)(*(long*)slot));
		GCHandle handle = (GCHandle)intPtr;
		handle.Target = message;
		return slot;
	}

	/// <summary>
	/// Frees the handle and then writes 0 into the slot. After this, Get or SetLoadFailureMessage
	/// on the slot fails, because IntPtr.Zero cannot be converted to a GCHandle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeNativeHandle(NativeHandleSlot* t)
	{
		IntPtr intPtr = new((void*)(*(long*)t));
		GCHandle handle = (GCHandle)intPtr;
		handle.Free();
		*(long*)t = 0L;
	}

	/// <summary>
	/// GCHandle.Alloc(null) creates a normal handle with no target, and its value is stored as an
	/// Int64, so the slot must be at least 8 bytes wide.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static NativeHandleSlot* AllocNativeHandle(NativeHandleSlot* t)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)t = intPtr.ToInt64();
		return t;
	}

	/// <summary>
	/// Returns the GCHandle itself, boxed as a ValueType, not the handle's Target. It returns null
	/// when ManagedStateHandle is null.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static ValueType GetManagedStateValue()
	{
		if (ManagedStateHandle != null)
		{
			IntPtr value = new(ManagedStateHandle);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// Clears ManagedStateHandle before handing the value to li.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void SetManagedState(object value)
	{
		ManagedStateHandle = null;
		li(value);
	}

	/// <summary>
	/// True exactly when lj() returns something other than null.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	[SecurityCritical]
	internal static bool HasManagedState()
	{
		int result;
		if (lj() == null)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	/// <summary>
	/// On the first call with no managed state, it stores a fresh object through SetManagedState
	/// and restarts the depth at 0, so that call leaves LockDepth at 1.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void IncrementLockDepth()
	{
		if (!HasManagedState())
		{
			SetManagedState(new object());
			LockDepth = 0;
		}
		LockDepth++;
	}

	/// <summary>
	/// Calls lk only on the step that brings the depth to exactly 0. A call made when the depth is
	/// already 0 takes it to -1 and does not call lk.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void DecrementLockDepth()
	{
		LockDepth--;
		if (LockDepth == 0)
		{
			lk();
		}
	}

	/// <summary>
	/// Uses the object returned by lj() as the monitor. Monitor.Enter throws ArgumentNullException
	/// if lj() returns null, so TryEnterManagedLock checks HasManagedState first.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterManagedLock()
	{
		Monitor.Enter(lj());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitManagedLock()
	{
		Monitor.Exit(lj());
	}

	/// <summary>
	/// Enters the lock only if managed state exists, and returns whether it entered. A true result
	/// has to be matched by an exit on the same thread, and Monitor lets the same thread enter more
	/// than once.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterManagedLock()
	{
		bool entered = false;
		if (HasManagedState())
		{
			EnterManagedLock();
			entered = true;
		}
		return entered;
	}

	/// <summary>
	/// Exits only if managed state exists, and returns whether an exit happened.
	/// </summary>
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool TryExitManagedLock()
	{
		bool exited = false;
		if (HasManagedState())
		{
			ExitManagedLock();
			exited = true;
		}
		return exited;
	}

	/// <summary>
	/// The depth is raised even when the result is false, so a ReleaseLockDepth call is needed
	/// either way to bring it back down.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static bool EnsureLockDepth()
	{
		IncrementLockDepth();
		return HasManagedState();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseLockDepth()
	{
		DecrementLockDepth();
	}

	/// <summary>
	/// Allocates an unmanaged exit table and stores its begin pointer in encoded form in fh, and fl
	/// starts equal to fh, which marks the table as empty. fi is set to 32 entries, which is 256
	/// bytes divided by 8 bytes per pointer. It returns 1 after allocating, and 0 when
	/// EnsureLockDepth reports false, in which case nothing is allocated. The lock depth stays
	/// raised in both cases.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (EnsureLockDepth() == flag)
		{
			// Marshal.AllocHGlobal throws OutOfMemoryException if the 256 bytes cannot be
			// allocated.
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			fh = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			fl = fh;
			fi = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Sets up the app-domain exit table the same way as _initatexit_m, through the begin, end and
	/// size fields. It returns 1 whether or not the table was allocated, so the result does not
	/// show which case happened.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (EnsureLockDepth() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	/// <summary>
	/// Returns the handle of the module that defines ThisModule, which is the module
	/// ResolveMethodPointer resolves tokens in.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetCurrentModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's numeric value as a metadata method token and keeps its low 32 bits. The
	/// token is resolved in this module, and the function's native entry point is returned.
	/// Example: a value of 0x06000012 resolves the MethodDef at row 0x12. A token that is not valid
	/// in the module makes ResolveMethodHandle throw.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetCurrentModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
