/*
 * Converts between managed proxy objects and native structural data. Wrap helpers turn native
 * pointers into proxy wrappers, and Unwrap helpers turn proxies back into pointers. The Unwrap
 * helpers all follow one rule set driven by ManagedProxyToNativeParameter, so a null proxy becomes
 * a zero handle, an ArgumentNullExceptionProxy, or no write at all. Destroy helpers always run the
 * native destructor first, free the storage only when the low flag bit is set, and return the same
 * pointer. The remaining helpers zero pointer-sized slots, call static create() on bridge creator
 * types, or route memory requests through AllocateBlock, AllocateDebugBlock and ReleaseBlock.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Structure;
using Autodesk.Revit.Proxy.DB.Steel;
using Autodesk.Revit.Proxy.Exceptions;

internal partial class Module1
{
    /// <summary>
    /// The destructor always runs. The 56-byte block is freed only when bit 1 of flags is set, so a
    /// caller that owns the storage itself can pass 0 and keep the memory. The size given to delete
    /// must match this type's allocation size. The returned pointer is h even after it has been
    /// freed, so callers must not dereference it then.
    /// </summary>
    internal static unsafe void* DestroyFramingProfileServiceData(FramingProfileServiceData* h, uint flags)
    {
        // The native destructor runs first and on every path, so the object's members are torn
        // down while its storage is still valid. Freeing before this call would leave the
        // destructor working on released memory.
        FramingProfileServiceDataDestructor(h);
        // Only the value-1 bit is tested. With flags 1 the object is destructed and its 56-byte
        // block released. With flags 0 it is destructed in place. With flags 2 the tested bit is
        // clear, so again nothing is freed.
        if ((flags & 1) != 0)
        {
            delete(h, 56L);
        }
        return h;
    }

    /// <summary>
    /// Only the first eight bytes of the pointed-to object are set to zero, and whatever follows is
    /// left as it was. The same pointer is returned so the call can stand where a constructor
    /// result is expected.
    /// </summary>
    internal static unsafe NativeHandle* ResetNativeHandle(NativeHandle* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// Maps a native pointer to a proxy: null gives a null proxy, and anything else gives a fresh
    /// FramingProfileServiceDataProxy. A new wrapper is built on every call, so two calls with the
    /// same pointer yield two distinct proxy objects. The second constructor argument is fixed at
    /// false here, whereas the Creator helpers pass through their caller's owned flag.
    /// </summary>
    internal static unsafe void WrapFramingProfileServiceData(FramingProfileServiceData* nativeObj, ref FramingProfileServiceDataProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            managedObj = new FramingProfileServiceDataProxy(nativeObj, false);
        }
    }

    /// <summary>
    /// Writes the native pointer behind a proxy into *nativeObj. A non-null proxy always overwrites
    /// the slot with its accessor's result. For a null proxy the outcome depends on convParam. With
    /// option NullToNullNativeHandle the slot gets zero. With any other option an
    /// ArgumentNullExceptionProxy is thrown. With convParam itself null the method returns without
    /// writing, so *nativeObj keeps whatever the caller stored there beforehand.
    /// </summary>
    internal static unsafe void UnwrapFramingProfileServiceData(FramingProfileServiceDataProxy managedObj, FramingProfileServiceData** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            // The cast to object makes this a plain reference test, so no == operator declared on
            // ManagedProxyToNativeParameter takes part.
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                // The exception carries a fixed function identifier together with
                // convParam.ArgName and convParam's ToString text, so the message names the
                // argument that was null.
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIFramingProfileServiceDataProxyTypeConverter.h", 72, "APIFramingProfileServiceDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsFramingProfileServiceData();
        }
    }

    /// <summary>
    /// Same pattern as the other destroy helpers: destruct always, free 48 bytes only when bit 1 of
    /// flags is set, and return h either way.
    /// </summary>
    internal static unsafe void* DestroyHoleDefinitionServiceData(HoleDefinitionServiceData* h, uint flags)
    {
        HoleDefinitionServiceDataDestructor(h);
        if ((flags & 1) != 0)
        {
            // The 48 here differs from the 56 used for FramingProfileServiceData. Each destroy
            // helper therefore matches only objects of its own type, and calling the wrong one
            // hands delete a size that does not fit the block.
            delete(h, 48L);
        }
        return h;
    }

    /// <summary>
    /// Because managedObj is a ref parameter, the caller's variable is overwritten in both
    /// branches, including being cleared to null for a null native pointer.
    /// </summary>
    internal static unsafe void WrapHoleDefinitionServiceData(HoleDefinitionServiceData* nativeObj, ref HoleDefinitionServiceDataProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            managedObj = new HoleDefinitionServiceDataProxy(nativeObj, false);
        }
    }

    /// <summary>
    /// Uses the same three-way null handling as UnwrapFramingProfileServiceData. A caller that may
    /// pass a null proxy with a null convParam should zero *nativeObj itself before the call,
    /// because that path writes nothing.
    /// </summary>
    internal static unsafe void UnwrapHoleDefinitionServiceData(HoleDefinitionServiceDataProxy managedObj, HoleDefinitionServiceData** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIHoleDefinitionServiceDataProxyTypeConverter.h", 72, "APIHoleDefinitionServiceDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsHoleDefinitionServiceData();
        }
    }

    /// <summary>
    /// The parameter's type name does not change the write: as with ResetNativeHandle, only the
    /// leading eight bytes are zeroed and h is returned.
    /// </summary>
    internal static unsafe NativeRecordFiftyEight* ResetNativeSlot(NativeRecordFiftyEight* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// Every Creator helper has the same shape: a native pointer and an owned flag in, the proxy
    /// out as object. That lets them be held and invoked through one factory signature. The owned
    /// value is forwarded unchanged to the HubProxy constructor, and no null check is made here.
    /// </summary>
    internal static unsafe object HubProxy_Hub_Creator(Hub* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new HubProxy(pNativeObj, owned);
    }

    /// <summary>
    /// The pointer from GetNativeStringChars is read as UTF-16 characters up to the first null
    /// character. new string(char*) copies them, so later changes to the native AString do not show
    /// in managedObj. A null pointer from that call yields an empty string.
    /// </summary>
    internal static unsafe void ReadNativeString(AString* nativeObj, ref string managedObj)
    {
        managedObj = (new string(((char*)GetNativeStringChars(nativeObj))));
    }

    /// <summary>
    /// The cast treats the holder's address as the buffer's address. The holder must therefore
    /// begin with the buffer for DestroyStdStringBuffer to see the right data.
    /// </summary>
    internal static unsafe void DisposeStdStringHolder(std.StdStringHolder* h)
    {
        DestroyStdStringBuffer((std.StdStringBuffer*)h);
    }

    /// <summary>
    /// Each Register pair does the same work: a static create() call on one bridge creator type.
    /// This plain form returns nothing. The Handle form below makes the identical call and then
    /// returns h untouched. What create() does when called more than once is decided by the creator
    /// type, not here.
    /// </summary>
    internal static void RegisterCodeCheckingBridge()
    {
        Autodesk.Revit.Proxy.DB.Structure.ICodeCheckingParameterServerBridgeCreator.create();
    }

    /// <summary>
    /// h is never read or written. It is only returned, so this form fits where a pointer-in,
    /// pointer-out constructor call is expected.
    /// </summary>
    internal static unsafe v.ICodeCheckingParameterServerBridgeCreatorConstructor* RegisterCodeCheckingBridgeHandle(v.ICodeCheckingParameterServerBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Structure.ICodeCheckingParameterServerBridgeCreator.create();
        return h;
    }

    internal static void RegisterConnectionTypeChangedBridge()
    {
        Autodesk.Revit.Proxy.DB.Structure.IConnectionTypeChangedServerBridgeCreator.create();
    }

    internal static unsafe v.IConnectionTypeChangedServerBridgeCreatorConstructor* RegisterConnectionTypeChangedBridgeHandle(v.IConnectionTypeChangedServerBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Structure.IConnectionTypeChangedServerBridgeCreator.create();
        return h;
    }

    internal static void RegisterExtElemChangeBeamSectionBridge()
    {
        Autodesk.Revit.Proxy.DB.Structure.IExtElemChangeBeamSectionBridgeCreator.create();
    }

    internal static unsafe v.IExtElemChangeBeamSectionBridgeCreatorConstructor* RegisterExtElemChangeBeamSectionBridgeHandle(v.IExtElemChangeBeamSectionBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Structure.IExtElemChangeBeamSectionBridgeCreator.create();
        return h;
    }

    /// <summary>
    /// Unlike its neighbours, this creator comes from the Steel namespace rather than Structure,
    /// matching the using directive for that namespace.
    /// </summary>
    internal static void RegisterFramingProfileServerBridge()
    {
        Autodesk.Revit.Proxy.DB.Steel.IFramingProfileServerBridgeCreator.create();
    }

    internal static unsafe v.IFramingProfileServerBridgeCreatorConstructor* RegisterFramingProfileServerBridgeHandle(v.IFramingProfileServerBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Steel.IFramingProfileServerBridgeCreator.create();
        return h;
    }

    internal static void RegisterHoleDefinitionServerBridge()
    {
        Autodesk.Revit.Proxy.DB.Structure.IHoleDefinitionServerBridgeCreator.create();
    }

    internal static unsafe v.IHoleDefinitionServerBridgeCreatorConstructor* RegisterHoleDefinitionServerBridgeHandle(v.IHoleDefinitionServerBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Structure.IHoleDefinitionServerBridgeCreator.create();
        return h;
    }

    /// <summary>
    /// Same mapping as the other Wrap helpers: a null pointer clears managedObj, and a non-null one
    /// gets a new proxy built with false as its second argument.
    /// </summary>
    internal static unsafe void WrapModifyConnectionParametersServiceData(ModifyConnectionParametersServiceData* nativeObj, ref ModifyConnectionParametersServiceDataProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            managedObj = new ModifyConnectionParametersServiceDataProxy(nativeObj, false);
        }
    }

    /// <summary>
    /// For a non-null proxy, the slot is filled from
    /// getNativeObjectAsModifyConnectionParametersServiceData. The null cases follow the shared
    /// rules, including the silent return when convParam is null.
    /// </summary>
    internal static unsafe void UnwrapModifyConnectionParametersServiceData(ModifyConnectionParametersServiceDataProxy managedObj, ModifyConnectionParametersServiceData** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIModifyConnectionParametersServiceDataProxyTypeConverter.h", 72, "APIModifyConnectionParametersServiceDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsModifyConnectionParametersServiceData();
        }
    }

    internal static void RegisterModifyConnectionParametersBridge()
    {
        Autodesk.Revit.Proxy.DB.Structure.IModifyConnectionParametersServerBridgeCreator.create();
    }

    internal static unsafe v.IModifyConnectionParametersServerBridgeCreatorConstructor* RegisterModifyConnectionParametersBridgeHandle(v.IModifyConnectionParametersServerBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Structure.IModifyConnectionParametersServerBridgeCreator.create();
        return h;
    }

    internal static unsafe void WrapModifyConnectionRangesServiceData(ModifyConnectionRangesServiceData* nativeObj, ref ModifyConnectionRangesServiceDataProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            managedObj = new ModifyConnectionRangesServiceDataProxy(nativeObj, false);
        }
    }

    /// <summary>
    /// Null handling is identical to the other service-data Unwrap helpers. Only the accessor and
    /// the identifier inside the exception differ.
    /// </summary>
    internal static unsafe void UnwrapModifyConnectionRangesServiceData(ModifyConnectionRangesServiceDataProxy managedObj, ModifyConnectionRangesServiceData** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIModifyConnectionRangesServiceDataProxyTypeConverter.h", 72, "APIModifyConnectionRangesServiceDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsModifyConnectionRangesServiceData();
        }
    }

    internal static void RegisterModifyConnectionRangesBridge()
    {
        Autodesk.Revit.Proxy.DB.Structure.IModifyConnectionRangesServerBridgeCreator.create();
    }

    internal static unsafe v.IModifyConnectionRangesServerBridgeCreatorConstructor* RegisterModifyConnectionRangesBridgeHandle(v.IModifyConnectionRangesServerBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Structure.IModifyConnectionRangesServerBridgeCreator.create();
        return h;
    }

    /// <summary>
    /// Creates a new StructuralConnectionsProviderDataProxy for each non-null pointer, so proxy
    /// identity cannot be used to tell whether two calls saw the same native object.
    /// </summary>
    internal static unsafe void WrapStructuralConnectionsProviderData(StructuralConnectionsProviderData* nativeObj, ref StructuralConnectionsProviderDataProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            managedObj = new StructuralConnectionsProviderDataProxy(nativeObj, false);
        }
    }

    internal static unsafe void UnwrapStructuralConnectionsProviderData(StructuralConnectionsProviderDataProxy managedObj, StructuralConnectionsProviderData** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIStructuralConnectionsProviderDataProxyTypeConverter.h", 72, "APIStructuralConnectionsProviderDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsStructuralConnectionsProviderData();
        }
    }

    /// <summary>
    /// Same wrap rules for StructuralConnectionTypeInfoData. The proxy built here is what
    /// DestroyStructuralConnectionTypeInfoData's caller would later release through the native
    /// side, not through this helper.
    /// </summary>
    internal static unsafe void WrapStructuralConnectionTypeInfoData(StructuralConnectionTypeInfoData* nativeObj, ref StructuralConnectionTypeInfoDataProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            managedObj = new StructuralConnectionTypeInfoDataProxy(nativeObj, false);
        }
    }

    internal static unsafe void UnwrapStructuralConnectionTypeInfoData(StructuralConnectionTypeInfoDataProxy managedObj, StructuralConnectionTypeInfoData** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIStructuralConnectionTypeInfoDataProxyTypeConverter.h", 72, "APIStructuralConnectionTypeInfoDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsStructuralConnectionTypeInfoData();
        }
    }

    internal static void RegisterStructuralConnectionsProviderBridge()
    {
        Autodesk.Revit.Proxy.DB.Structure.IStructuralConnectionsProviderBridgeCreator.create();
    }

    internal static unsafe v.IStructuralConnectionsProviderBridgeCreatorConstructor* RegisterStructuralConnectionsProviderBridgeHandle(v.IStructuralConnectionsProviderBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Structure.IStructuralConnectionsProviderBridgeCreator.create();
        return h;
    }

    internal static unsafe void WrapStructuralSectionsServiceData(StructuralSectionsServiceData* nativeObj, ref StructuralSectionsServiceDataProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            managedObj = new StructuralSectionsServiceDataProxy(nativeObj, false);
        }
    }

    /// <summary>
    /// Non-null proxies yield getNativeObjectAsStructuralSectionsServiceData. Null proxies give
    /// zero, an exception, or no write, depending on convParam.
    /// </summary>
    internal static unsafe void UnwrapStructuralSectionsServiceData(StructuralSectionsServiceDataProxy managedObj, StructuralSectionsServiceData** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIStructuralSectionsServiceDataProxyTypeConverter.h", 72, "APIStructuralSectionsServiceDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsStructuralSectionsServiceData();
        }
    }

    internal static void RegisterStructuralSectionsServerBridge()
    {
        Autodesk.Revit.Proxy.DB.Structure.IStructuralSectionsServerBridgeCreator.create();
    }

    internal static unsafe v.IStructuralSectionsServerBridgeCreatorConstructor* RegisterStructuralSectionsServerBridgeHandle(v.IStructuralSectionsServerBridgeCreatorConstructor* h)
    {
        Autodesk.Revit.Proxy.DB.Structure.IStructuralSectionsServerBridgeCreator.create();
        return h;
    }

    /// <summary>
    /// BeamSystemTypeProxy is built from a JoistSystemAttr pointer, so the proxy type name and the
    /// native type name differ. owned is forwarded as given.
    /// </summary>
    internal static unsafe object BeamSystemTypeProxy_JoistSystemAttr_Creator(JoistSystemAttr* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new BeamSystemTypeProxy(pNativeObj, owned);
    }

    /// <summary>
    /// The slot is filled from getNativeObjectAsConstGCurve, the const accessor. Unlike the Level
    /// and Pick helpers, the null test on managedObj has no object cast.
    /// </summary>
    internal static unsafe void UnwrapCurveProxy(CurveProxy managedObj, GCurve** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIGCurveProxyTypeConverter.h", 96, "APIGCurveProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsConstGCurve();
        }
    }

    /// <summary>
    /// An empty body, so any call has no effect.
    /// </summary>
    internal static void DoNothing()
    {
    }

    /// <summary>
    /// The argument is ignored and null is returned every time, whatever is passed.
    /// </summary>
    internal static unsafe sbyte* ReturnNullPointer(void* A_0)
    {
        return null;
    }

    /// <summary>
    /// Forwards to AllocateBlock with a count of 1, nSize as the size, and null as the third
    /// argument. A size of zero is passed through unchanged, so its result is whatever
    /// AllocateBlock gives for zero.
    /// </summary>
    internal static unsafe void* AllocateMemory(ulong nSize)
    {
        return AllocateBlock(1UL, nSize, null);
    }

    /// <summary>
    /// The plain, debug and fill releases in this group all end in ReleaseBlock, so blocks from
    /// AllocateMemory and AllocateDebugMemory are freed the same way.
    /// </summary>
    internal static unsafe void FreeMemory(void* p)
    {
        ReleaseBlock(p);
    }

    /// <summary>
    /// Works like AllocateMemory, but the caller's file name and line number travel with the
    /// request to AllocateDebugBlock.
    /// </summary>
    internal static unsafe void* AllocateDebugMemory(ulong nSize, sbyte* lpszFileName, int nLine)
    {
        return AllocateDebugBlock(1UL, nSize, null, lpszFileName, nLine);
    }

    /// <summary>
    /// The file name and line arguments are accepted only to match the debug allocation signature.
    /// They are not used, and the release is identical to FreeMemory.
    /// </summary>
    internal static unsafe void FreeDebugMemory(void* p, sbyte* __unnamed001, int __unnamed002)
    {
        ReleaseBlock(p);
    }

    /// <summary>
    /// Placement form: no memory is taken, the size is ignored, and p comes back as given, so the
    /// object is built in storage the caller already holds.
    /// </summary>
    internal static unsafe void* ReturnPlacementPointer(ulong __unnamed000, void* p)
    {
        return p;
    }

    /// <summary>
    /// Matching release for the placement form. It does nothing because the storage was never
    /// allocated by the placement helper.
    /// </summary>
    internal static unsafe void DoNothingPlacementFree(void* A_0, void* A_1)
    {
    }

    /// <summary>
    /// The WithFill argument only selects this overload. It is never read, and the block is
    /// released exactly as in FreeMemory.
    /// </summary>
    internal static unsafe void FreeMemoryWithFill(void* p, WithFill* __unnamed001)
    {
        ReleaseBlock(p);
    }

    /// <summary>
    /// Returns false for any h, including null, without reading it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsJoistSystemBaseInvalid(JoistSystemBase* h)
    {
        return false;
    }

    /// <summary>
    /// Copies exactly one int, the first four bytes of rhs, into h and returns h. Example: if rhs
    /// starts with the int 3, h starts with 3 afterwards, and any bytes past the fourth are
    /// untouched. Assigning an object to itself reads and writes the same four bytes, so nothing
    /// changes.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ElementIterationOptions* AssignElementIterationOptions(ElementIterationOptions* h, ElementIterationOptions* rhs)
    {
        *((int*)h) = *((int*)rhs);
        return h;
    }

    /// <summary>
    /// This helper and ReleaseProxyLinkHolder both cast to ProxyLink and call
    /// ReleaseNativeProxyLink, so base pointers and holder pointers are released through one native
    /// routine.
    /// </summary>
    internal static unsafe void ReleaseProxyLink(ProxyLinkBase* h)
    {
        ReleaseNativeProxyLink((ProxyLink*)h);
    }

    internal static unsafe void ReleaseProxyLinkHolder(ProxyLinkHolder* h)
    {
        ReleaseNativeProxyLink((ProxyLink*)h);
    }

    /// <summary>
    /// The work is done by AssignProxyLinkBase on the base views of both objects. h is then
    /// returned so assignments can be chained.
    /// </summary>
    internal static unsafe ProxyLinkHolder* CopyProxyLink(ProxyLinkHolder* h, ProxyLinkHolder* rhs)
    {
        AssignProxyLinkBase((ProxyLinkBase*)h, (ProxyLinkBase*)rhs);
        return h;
    }

    /// <summary>
    /// Unlike the service-data Unwrap helpers, the null test on managedObj is also cast to object.
    /// It is therefore a pure reference check even if LevelProxy declares its own == operator. The
    /// three null outcomes are otherwise the same.
    /// </summary>
    internal static unsafe void UnwrapLevelProxy(LevelProxy managedObj, Level** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if ((object)managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APILevelProxyTypeConverter.h", 76, "APILevelProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsLevel();
        }
    }

    /// <summary>
    /// Same rules as UnwrapLevelProxy, with getNativeObjectAsSketchPlane supplying the pointer for
    /// a non-null proxy.
    /// </summary>
    internal static unsafe void UnwrapSketchPlaneProxy(SketchPlaneProxy managedObj, SketchPlane** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if ((object)managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APISketchPlaneProxyTypeConverter.h", 76, "APISketchPlaneProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsSketchPlane();
        }
    }

    /// <summary>
    /// Zeroes the first eight bytes of the cell and returns it, as every Reset helper here does.
    /// </summary>
    internal static unsafe NativeCellC* ResetNativeCellC(NativeCellC* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// BeamSystemProxy wraps a JoistSystem pointer. owned is forwarded as given, and a new proxy is
    /// made per call.
    /// </summary>
    internal static unsafe object BeamSystemProxy_JoistSystem_Creator(JoistSystem* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new BeamSystemProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Destructs always and frees a 64-byte block only when bit 1 of flags is set. The size must stay
    /// in step with the native type's size.
    /// </summary>
    internal static unsafe void* DestroyModifyConnectionParametersServiceData(ModifyConnectionParametersServiceData* h, uint flags)
    {
        ModifyConnectionParametersServiceDataDestructor(h);
        // Example: flags 1 destructs and frees 64 bytes, while flags 0 destructs and leaves the
        // block for the caller to reuse or release.
        if ((flags & 1) != 0)
        {
            delete(h, 64L);
        }
        return h;
    }

    /// <summary>
    /// Destructs always and frees a 56-byte block only when bit 1 of flags is set.
    /// </summary>
    internal static unsafe void* DestroyModifyConnectionRangesServiceData(ModifyConnectionRangesServiceData* h, uint flags)
    {
        // The 56 bytes equal the FramingProfileServiceData size, but the destructors differ, so
        // the two helpers still cannot stand in for each other.
        ModifyConnectionRangesServiceDataDestructor(h);
        if ((flags & 1) != 0)
        {
            delete(h, 56L);
        }
        return h;
    }

    /// <summary>
    /// Assignment leaves h unchanged. Nothing is copied from rhs.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe FriendOfDimInfoCollection* AssignFriendOfDimInfoCollection(FriendOfDimInfoCollection* h, FriendOfDimInfoCollection* rhs)
    {
        // rhs is never read, so its contents, or even a null rhs, do not affect the result.
        return h;
    }

    /// <summary>
    /// Builds a SpanDirectionSymbolProxy for the given pointer and passes owned through unchanged.
    /// </summary>
    internal static unsafe object SpanDirectionSymbolProxy_SpanDirectionSymbol_Creator(SpanDirectionSymbol* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new SpanDirectionSymbolProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Both Pick helpers accept a ReferenceProxy. They differ only in the accessor,
    /// getNativeObjectAsConstPick here and getNativeObjectAsPick below, and in the number inside
    /// the thrown identifier.
    /// </summary>
    internal static unsafe void UnwrapConstPickProxy(ReferenceProxy managedObj, Pick** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if ((object)managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIPickProxyTypeConverter.h", 72, "APIPickProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsConstPick();
        }
    }

    internal static unsafe void UnwrapPickProxy(ReferenceProxy managedObj, Pick** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if ((object)managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIPickProxyTypeConverter.h", 91, "APIPickProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsPick();
        }
    }

    /// <summary>
    /// Reference-cast null test as in UnwrapLevelProxy. A non-null proxy yields
    /// getNativeObjectAsStructuralConnectionHandler.
    /// </summary>
    internal static unsafe void UnwrapStructuralConnectionHandlerProxy(StructuralConnectionHandlerProxy managedObj, StructuralConnectionHandler** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if ((object)managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIStructuralConnectionHandlerProxyTypeConverter.h", 76, "APIStructuralConnectionHandlerProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsStructuralConnectionHandler();
        }
    }

    internal static unsafe NativeCellG* ResetNativeCellG(NativeCellG* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    internal static unsafe NativeCellH* ResetNativeCellH(NativeCellH* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// Non-null proxies give getNativeObjectAsElement. A null proxy with NullToNullNativeHandle
    /// leaves a zero Element pointer in the slot.
    /// </summary>
    internal static unsafe void UnwrapElementProxy(ElementProxy managedObj, Element** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if ((object)managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APIElementProxyTypeConverter.h", 76, "APIElementProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsElement();
        }
    }

    /// <summary>
    /// Destroys the cell's contents first, then frees its storage only when bit 1 of flags is set.
    /// Bit 4 then picks the release path: with bit 4 clear the block goes to FreeSteelElementCell;
    /// with it set, a 56-byte sized delete is used. With bit 1 clear the memory stays allocated and
    /// only the destructor runs. Either way the same pointer is returned.
    /// </summary>
    internal static unsafe void* DestroySteelElementCell(SteelElementCell* h, uint flags)
    {
        // Example: flags 1 destructs and passes the block to FreeSteelElementCell. Flags 5 (1 plus
        // 4) destructs and calls delete with 56. Flags 4 alone has the value-1 bit clear, so only
        // the destructor runs.
        SteelElementCellDestructor(h);
        if ((flags & 1) != 0)
        {
            // The value-4 bit is consulted only after the value-1 bit has asked for a free. On its
            // own it never causes a release.
            if (((flags & 4)) == 0)
            {
                FreeSteelElementCell(h);
            }
            else
            {
                delete(h, 56L);
            }
        }
        return h;
    }

    internal static unsafe NativeCellLl* ResetNativeCellLl(NativeCellLl* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    internal static unsafe NativeCellK* ResetNativeCellK(NativeCellK* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// Builds a SteelElementPropertiesProxy over a SteelElementCell pointer. The proxy and native
    /// type names differ, and owned is passed through.
    /// </summary>
    internal static unsafe object SteelElementPropertiesProxy_SteelElementCell_Creator(SteelElementCell* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new SteelElementPropertiesProxy(pNativeObj, owned);
    }

    internal static unsafe NativeCellL* ResetNativeCellL(NativeCellL* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    internal static unsafe object SteelProxyElementProxy_SteelProxyElement_Creator(SteelProxyElement* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new SteelProxyElementProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Destructs always and frees a 104-byte block only when bit 1 of flags is set. This is the
    /// largest of the sized deletes here.
    /// </summary>
    internal static unsafe void* DestroyStructuralConnectionTypeInfoData(StructuralConnectionTypeInfoData* h, uint flags)
    {
        StructuralConnectionTypeInfoDataDestructor(h);
        if ((flags & 1) != 0)
        {
            delete(h, 104L);
        }
        return h;
    }

    internal static unsafe NativeCellM* ResetNativeCellM(NativeCellM* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// Unlike the other Wrap helpers, this one has no null check of its own. Both arguments go to
    /// ConvertStructuralConnectionMatchType, which decides what managedObj becomes.
    /// </summary>
    internal static unsafe void WrapStructuralConnectionMatchType(StructuralConnectionMatchType* nativeObj, ref StructuralConnectionMatchTypeProxy managedObj)
    {
        ConvertStructuralConnectionMatchType(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Shared Unwrap rules with the unreferenced-cast null test. Non-null proxies yield
    /// getNativeObjectAsStructuralConnectionMatchType.
    /// </summary>
    internal static unsafe void UnwrapStructuralConnectionMatchType(StructuralConnectionMatchTypeProxy managedObj, StructuralConnectionMatchType** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Structural\\StructuralDBAPI\\inc\\APIStructuralConnectionMatchTypeProxyTypeConverter.h", 67, "APIStructuralConnectionMatchTypeProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsStructuralConnectionMatchType();
        }
    }

    /// <summary>
    /// Destructs always and frees a 24-byte block only when bit 1 of flags is set.
    /// </summary>
    internal static unsafe void* DestroyStructuralConnectionMatchType(StructuralConnectionMatchType* h, uint flags)
    {
        StructuralConnectionMatchTypeDestructor(h);
        if ((flags & 1) != 0)
        {
            // 24 bytes is the smallest size among the destroy helpers here. Each helper's size
            // must stay paired with its own type.
            delete(h, 24L);
        }
        return h;
    }

    internal static unsafe NativeCellN* ResetNativeCellN(NativeCellN* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// Destructs always and frees a 40-byte block only when bit 1 of flags is set.
    /// </summary>
    internal static unsafe void* DestroyStructuralConnectionsProviderData(StructuralConnectionsProviderData* h, uint flags)
    {
        StructuralConnectionsProviderDataDestructor(h);
        if ((flags & 1) != 0)
        {
            // Releases 40 bytes when the value-1 flag bit is set. With the bit clear, the data is
            // only destructed.
            delete(h, 40L);
        }
        return h;
    }

    /// <summary>
    /// Destructs always and frees a 32-byte block only when bit 1 of flags is set.
    /// </summary>
    internal static unsafe void* DestroyStructuralConnectionsProviderRegistry(StructuralConnectionsProviderRegistry* h, uint flags)
    {
        StructuralConnectionsProviderRegistryDestructor(h);
        if ((flags & 1) != 0)
        {
            // The registry uses a 32-byte size. It is destructed first and released only when the
            // value-1 bit of flags is set.
            delete(h, 32L);
        }
        return h;
    }

    /// <summary>
    /// Despite its parameter type NativeRecordTwentySeven, this zeroes only the first eight bytes
    /// and returns h, like the other Reset helpers.
    /// </summary>
    internal static unsafe NativeRecordTwentySeven* ResetNativeCellP(NativeRecordTwentySeven* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// The slot receives a ControlledConstDocAccess pointer from
    /// getNativeObjectAsControlledConstDocAccess, so a DocumentProxy is turned into that access
    /// type.
    /// </summary>
    internal static unsafe void UnwrapDocumentProxy(DocumentProxy managedObj, ControlledConstDocAccess** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if ((object)managedObj == null)
        {
            if ((object)convParam != null)
            {
                if (convParam.Option == ManagedProxyToNativeOption.NullToNullNativeHandle)
                {
                    *(((long*)nativeObj)) = 0L;
                    return;
                }
                throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APIControlledConstDocAccessProxyTypeConverter.h", 37, "APIControlledConstDocAccessProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
            }
        }
        else
        {
            *(((long*)nativeObj)) = managedObj.getNativeObjectAsControlledConstDocAccess();
        }
    }

    /// <summary>
    /// Builds a StructuralConnectionApprovalTypeProxy over the native pointer with owned passed
    /// through.
    /// </summary>
    internal static unsafe object StructuralConnectionApprovalTypeProxy_StructuralConnectionApprovalType_Creator(StructuralConnectionApprovalType* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new StructuralConnectionApprovalTypeProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Zeroes the leading eight bytes of the cell and returns the same pointer.
    /// </summary>
    internal static unsafe NativeCellE* ResetNativeCellE(NativeCellE* h)
    {
        *(((long*)h)) = 0L;
        return h;
    }

    /// <summary>
    /// The creator counterpart to UnwrapStructuralConnectionHandlerProxy: it builds a new
    /// StructuralConnectionHandlerProxy per call and forwards owned as given.
    /// </summary>
    internal static unsafe object StructuralConnectionHandlerProxy_StructuralConnectionHandler_Creator(StructuralConnectionHandler* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new StructuralConnectionHandlerProxy(pNativeObj, owned);
    }
}
