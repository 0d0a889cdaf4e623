/*
 * Converts objects between managed proxy wrappers and native Revit API objects across the
 * managed/native boundary. The ToNative methods write a proxy's native pointer into a slot
 * supplied by the caller, and a ManagedProxyToNativeParameter decides what a null proxy means. The
 * Creator methods wrap a native pointer in a new proxy and pass an ownership flag through. The
 * FromNative methods take an address out of a native record and hand it to a proxy. The Release
 * methods run a teardown call on a native object, may free its block at a fixed size, and return
 * the address. No state is shared: each method works only on its own arguments.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Lighting;
using Autodesk.Revit.Proxy.DB.PointClouds;
using Autodesk.Revit.Proxy.Exceptions;

internal partial class Module1
{
    /// <summary>
    /// Writes the native DWG import options held by managedObj into *nativeObj. A null managedObj
    /// is settled by convParam: with no convParam the slot is not written, with NullReturnsEmpty it
    /// is set to null, and any other option throws. Every ToNative method in this class follows
    /// this same three-way rule for its own type.
    /// </summary>
    internal static unsafe void DwgImportOptionsToNative(DWGImportOptionsProxy managedObj, DWGImportOptions** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            // With no convParam there is no option to check, so the method returns without writing
            // and *nativeObj keeps whatever the caller stored there before the call.
            if (convParam == null)
            {
                return;
            }
            // NullReturnsEmpty turns a missing proxy into a null native pointer instead of an
            // error.
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            // Any other option treats null as an error. The exception carries convParam's argument
            // name and its text, so the failing parameter can be identified from the message.
            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APIDWGImportOptionsProxyTypeConverter.h", 76, "APIDWGImportOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsDWGImportOptions();
    }

    /// <summary>
    /// Same null contract as the DWG converter, applied to 3DM import options. A non-null proxy
    /// yields the pointer returned by getNativeObjectAsImportOptions3DM.
    /// </summary>
    internal static unsafe void ImportOptions3DMToNative(ImportOptions3DMProxy managedObj, ImportOptions3DM** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APIImportOptions3DMProxyTypeConverter.h", 76, "APIImportOptions3DMProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsImportOptions3DM();
    }

    /// <summary>
    /// OBJ import options, handled with the shared three-way null rule. Only a non-null proxy
    /// reaches the getter.
    /// </summary>
    internal static unsafe void ObjImportOptionsToNative(OBJImportOptionsProxy managedObj, OBJImportOptions** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APIOBJImportOptionsProxyTypeConverter.h", 76, "APIOBJImportOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsOBJImportOptions();
    }

    /// <summary>
    /// SAT import options. nativeObj is dereferenced on the non-null path and under
    /// NullReturnsEmpty, so in those cases it must point at writable storage.
    /// </summary>
    internal static unsafe void SatImportOptionsToNative(SATImportOptionsProxy managedObj, SATImportOptions** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APISATImportOptionsProxyTypeConverter.h", 76, "APISATImportOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsSATImportOptions();
    }

    /// <summary>
    /// SKP import options, with the same conversion contract as the import converters above.
    /// </summary>
    internal static unsafe void SkpImportOptionsToNative(SKPImportOptionsProxy managedObj, SKPImportOptions** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APISKPImportOptionsProxyTypeConverter.h", 76, "APISKPImportOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsSKPImportOptions();
    }

    /// <summary>
    /// STEP import options. A null proxy with no convParam is the only input that returns without
    /// either writing or throwing.
    /// </summary>
    internal static unsafe void StepImportOptionsToNative(STEPImportOptionsProxy managedObj, STEPImportOptions** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APISTEPImportOptionsProxyTypeConverter.h", 76, "APISTEPImportOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsSTEPImportOptions();
    }

    /// <summary>
    /// STL import options. The exception path never writes *nativeObj, so after a throw the slot is
    /// unchanged.
    /// </summary>
    internal static unsafe void StlImportOptionsToNative(STLImportOptionsProxy managedObj, STLImportOptions** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APISTLImportOptionsProxyTypeConverter.h", 76, "APISTLImportOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsSTLImportOptions();
    }

    /// <summary>
    /// Tears down a native LinkLoadResult and returns the same address. flags is a flag word. If bit
    /// 1 is clear, only the first call runs and the memory stays allocated. If bit 1 is set, bit 4
    /// chooses between the sized delete and the other call. For example, flags = 1 runs the first
    /// call and then sol, while flags = 5 runs it and then a 256-byte delete.
    /// </summary>
    internal static unsafe void* DestroyLinkLoadResult(LinkLoadResult* h, uint flags)
    {
        // The teardown call runs before any flag is tested, so it happens even when flags is 0 and
        // nothing is freed.
        tmc(h);
        if ((flags & 1u) != 0u)
        {
            if ((flags & 4u) == 0u)
            {
                sol(h);
            }
            else
            {
                // The block size given to delete is fixed at 256, independent of flags.
                delete(h, 256uL);
            }
        }
        // The address comes back unchanged even after delete has freed it. Callers may compare it,
        // but must not read through it when flags had value 1 set.
        return h;
    }

    /// <summary>
    /// Wraps the native ImportInstance in a new proxy. owned is marshalled as a one-byte bool and
    /// passed to the proxy constructor unchanged.
    /// </summary>
    internal static unsafe object ImportInstanceProxy_ImportInstance_Creator(ImportInstance* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new ImportInstanceProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Every call constructs a new proxy, so two calls with the same pointer give two distinct
    /// IndependentTagProxy objects.
    /// </summary>
    internal static unsafe object IndependentTagProxy_IndependentTag_Creator(IndependentTag* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new IndependentTagProxy(pNativeObj, owned);
    }

    /// <summary>
    /// InitialColor converter, following the same null handling as the import option converters.
    /// </summary>
    internal static unsafe void InitialColorToNative(InitialColorProxy managedObj, InitialColor** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIInitialColorProxyTypeConverter.h", 76, "APIInitialColorProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsInitialColor();
    }

    /// <summary>
    /// Wraps an InitialColor pointer, with the owned flag forwarded as given.
    /// </summary>
    internal static unsafe object InitialColorProxy_InitialColor_Creator(InitialColor* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new InitialColorProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Flux intensity wrapper. The pointer is not checked for null before the proxy is built.
    /// </summary>
    internal static unsafe object InitialFluxIntensityProxy_InitialFluxIntensity_Creator(InitialFluxIntensity* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new InitialFluxIntensityProxy(pNativeObj, owned);
    }

    internal static unsafe object InitialIlluminanceIntensityProxy_InitialIlluminanceIntensity_Creator(InitialIlluminanceIntensity* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new InitialIlluminanceIntensityProxy(pNativeObj, owned);
    }

    /// <summary>
    /// InitialIntensity converter. A non-null proxy yields getNativeObjectAsInitialIntensity's
    /// pointer.
    /// </summary>
    internal static unsafe void InitialIntensityToNative(InitialIntensityProxy managedObj, InitialIntensity** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIInitialIntensityProxyTypeConverter.h", 76, "APIInitialIntensityProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsInitialIntensity();
    }

    /// <summary>
    /// Wraps an InitialIntensity pointer. Together with InitialIntensityToNative it gives the two
    /// directions of the same pairing.
    /// </summary>
    internal static unsafe object InitialIntensityProxy_InitialIntensity_Creator(InitialIntensity* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new InitialIntensityProxy(pNativeObj, owned);
    }

    internal static unsafe object InitialLuminousIntensityProxy_InitialLuminousIntensity_Creator(InitialLuminousIntensity* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new InitialLuminousIntensityProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Wattage intensity wrapper, with the same shape as the other lighting intensity creators.
    /// </summary>
    internal static unsafe object InitialWattageIntensityProxy_InitialWattageIntensity_Creator(InitialWattageIntensity* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new InitialWattageIntensityProxy(pNativeObj, owned);
    }

    /// <summary>
    /// The InsertableObj pointer is cast to ElementType* before construction, so the proxy is built
    /// from an ElementType view of the same address.
    /// </summary>
    internal static unsafe object InsertableObjectProxy_InsertableObj_Creator(InsertableObj* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new InsertableObjectProxy((ElementType*)pNativeObj, owned);
    }

    internal static unsafe object InstanceProxy_Instance_Creator(Instance* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new InstanceProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Releases a Leader with the same three-way flags rule as DestroyLinkLoadResult, using a
    /// 144-byte block. For example, flags = 1 runs the first call and then smz, flags = 5 runs the
    /// first call and then a 144-byte delete, and flags = 4 runs only the first call because value
    /// 1 is clear.
    /// </summary>
    internal static unsafe void* ReleaseLeader(Leader* h, uint flags)
    {
        soo(h);
        if ((flags & 1u) != 0u)
        {
            if ((flags & 4u) == 0u)
            {
                smz(h);
            }
            else
            {
                delete(h, 144uL);
            }
        }
        // The address is returned even when it has just been freed.
        return h;
    }

    /// <summary>
    /// Leader wrapper, paired with ReleaseLeader for native teardown.
    /// </summary>
    internal static unsafe object LeaderProxy_Leader_Creator(Leader* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LeaderProxy(pNativeObj, owned);
    }

    /// <summary>
    /// A LevelAssociationCell pointer becomes a LevelAssociationDataProxy. The native and proxy
    /// type names differ, but the pointer is passed through as is.
    /// </summary>
    internal static unsafe object LevelAssociationDataProxy_LevelAssociationCell_Creator(LevelAssociationCell* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LevelAssociationDataProxy(pNativeObj, owned);
    }

    /// <summary>
    /// A LevelAttributes pointer is wrapped as a LevelTypeProxy.
    /// </summary>
    internal static unsafe object LevelTypeProxy_LevelAttributes_Creator(LevelAttributes* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LevelTypeProxy(pNativeObj, owned);
    }

    internal static unsafe object LevelProxy_Level_Creator(Level* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LevelProxy(pNativeObj, owned);
    }

    /// <summary>
    /// LightDistribution converter, using the shared three-way null rule.
    /// </summary>
    internal static unsafe void LightDistributionToNative(LightDistributionProxy managedObj, LightDistribution** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APILightDistributionProxyTypeConverter.h", 76, "APILightDistributionProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsLightDistribution();
    }

    /// <summary>
    /// Wraps a LightDistribution pointer. Its subtype PhotometricWebLightDistribution has its own
    /// creator further down.
    /// </summary>
    internal static unsafe object LightDistributionProxy_LightDistribution_Creator(LightDistribution* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LightDistributionProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Reads the first pointer-sized word of the record as a LightFamily address. A zero word gives
    /// a null proxy and leaves the record alone. A nonzero word is cleared, and a proxy is created
    /// with owned set to true, which moves the object from the record to the proxy.
    /// </summary>
    internal static unsafe void LightFamilyFromNative(NativeRecord013* nativeObj, ref LightFamilyProxy managedObj)
    {
        // Only the record's first nuint is read or written. The rest of NativeRecord013 is never
        // touched.
        nint nativeAddress = (nint)(*(nuint*)nativeObj);
        if (nativeAddress == 0)
        {
            managedObj = null;
        }
        else
        {
            // The address is saved here before the word is zeroed. Clearing first would lose it,
            // and skipping the clear would leave the record still holding an object the proxy now
            // owns.
            LightFamily* pNativeObj = (LightFamily*)nativeAddress;
            *(nuint*)nativeObj = 0;
            managedObj = new LightFamilyProxy(pNativeObj, true);
        }
    }

    /// <summary>
    /// Same take-ownership pattern for LightType, reading NativeRecord018. Trace: if the first word
    /// is 0, managedObj becomes null. If it is nonzero, the proxy owns the object and the word
    /// becomes 0, so a second call on the same record gives null.
    /// </summary>
    internal static unsafe void LightTypeFromNative(NativeRecord018* nativeObj, ref LightTypeProxy managedObj)
    {
        nint nativeAddress = (nint)(*(nuint*)nativeObj);
        if (nativeAddress == 0)
        {
            managedObj = null;
        }
        else
        {
            LightType* pNativeObj = (LightType*)nativeAddress;
            *(nuint*)nativeObj = 0;
            managedObj = new LightTypeProxy(pNativeObj, true);
        }
    }

    /// <summary>
    /// Runs the first call, then frees 32 bytes only when bit 1 of flags is set. Unlike the three-way
    /// release methods, this one has no bit 4 branch.
    /// </summary>
    internal static unsafe void* ReleaseLightFamily(LightFamily* h, uint flags)
    {
        tih(h);
        if ((flags & 1u) != 0u)
        {
            // There is no alternate release call here, so bit 4 of flags has no effect.
            delete(h, 32uL);
        }
        // Returns h even after the 32-byte delete.
        return h;
    }

    /// <summary>
    /// Takes a LightGroupManager address out of NativeRecord014, zeroing the word and giving the
    /// new proxy ownership. A zero word yields null.
    /// </summary>
    internal static unsafe void LightGroupManagerFromNative(NativeRecord014* nativeObj, ref LightGroupManagerProxy managedObj)
    {
        nint nativeAddress = (nint)(*(nuint*)nativeObj);
        if (nativeAddress == 0)
        {
            managedObj = null;
        }
        else
        {
            LightGroupManager* pNativeObj = (LightGroupManager*)nativeAddress;
            *(nuint*)nativeObj = 0;
            managedObj = new LightGroupManagerProxy(pNativeObj, true);
        }
    }

    /// <summary>
    /// Takes the LightGroup address out of NativeRecord015. The managed type is written fully
    /// qualified here, and the same zero-check and clear-then-own order applies.
    /// </summary>
    internal static unsafe void LightGroupFromNative(NativeRecord015* nativeObj, ref Autodesk.Revit.Proxy.DB.Lighting.LightGroupProxy managedObj)
    {
        nint nativeAddress = (nint)(*(nuint*)nativeObj);
        if (nativeAddress == 0)
        {
            managedObj = null;
        }
        else
        {
            LightGroupProxy* pNativeObj = (LightGroupProxy*)nativeAddress;
            *(nuint*)nativeObj = 0;
            managedObj = new Autodesk.Revit.Proxy.DB.Lighting.LightGroupProxy(pNativeObj, true);
        }
    }

    /// <summary>
    /// Frees 24 bytes when bit 1 of flags is set. The first call always runs.
    /// </summary>
    internal static unsafe void* ReleaseLightGroupManager(LightGroupManager* h, uint flags)
    {
        sop(h);
        // Only value 1 is tested, so a flags value such as 4 frees nothing.
        if ((flags & 1u) != 0u)
        {
            delete(h, 24uL);
        }
        return h;
    }

    /// <summary>
    /// Frees 32 bytes when bit 1 of flags is set. The first call always runs.
    /// </summary>
    internal static unsafe void* ReleaseLightGroup(LightGroupProxy* h, uint flags)
    {
        // The teardown call runs unconditionally, before the flags test.
        soq(h);
        if ((flags & 1u) != 0u)
        {
            // flags = 5 behaves like flags = 1 here, because value 4 is never examined.
            delete(h, 32uL);
        }
        return h;
    }

    /// <summary>
    /// LightShape converter. A null proxy with NullReturnsEmpty writes a null LightShape pointer.
    /// </summary>
    internal static unsafe void LightShapeToNative(LightShapeProxy managedObj, LightShape** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APILightShapeProxyTypeConverter.h", 76, "APILightShapeProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsLightShape();
    }

    /// <summary>
    /// Wraps the base LightShape. LineLightShape and PointLightShape have their own creators.
    /// </summary>
    internal static unsafe object LightShapeProxy_LightShape_Creator(LightShape* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LightShapeProxy(pNativeObj, owned);
    }

    /// <summary>
    /// LossFactor converter, using the shared null contract.
    /// </summary>
    internal static unsafe void LossFactorToNative(LossFactorProxy managedObj, LossFactor** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APILossFactorProxyTypeConverter.h", 76, "APILossFactorProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsLossFactor();
    }

    /// <summary>
    /// Frees 24 bytes when bit 1 of flags is set. The first call always runs.
    /// </summary>
    internal static unsafe void* ReleaseLightType(LightType* h, uint flags)
    {
        // Frees 24 bytes when flags has value 1 set. The first call always runs, and the result is
        // the unchanged address.
        thf(h);
        if ((flags & 1u) != 0u)
        {
            delete(h, 24uL);
        }
        return h;
    }

    /// <summary>
    /// Wraps a LineAndTextAttrSymbol pointer, forwarding owned.
    /// </summary>
    internal static unsafe object LineAndTextAttrSymbolProxy_LineAndTextAttrSymbol_Creator(LineAndTextAttrSymbol* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LineAndTextAttrSymbolProxy(pNativeObj, owned);
    }

    internal static unsafe object LineLightShapeProxy_LineLightShape_Creator(LineLightShape* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LineLightShapeProxy(pNativeObj, owned);
    }

    /// <summary>
    /// A LinearDimString pointer becomes a LinearDimensionProxy.
    /// </summary>
    internal static unsafe object LinearDimensionProxy_LinearDimString_Creator(LinearDimString* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LinearDimensionProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Wraps the dimension geometry options pointer. The owned flag decides nothing here beyond
    /// being forwarded.
    /// </summary>
    internal static unsafe object LinearDimensionGeometryOptionsProxy_LinearDimensionGeometryOptions_Creator(LinearDimensionGeometryOptions* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LinearDimensionGeometryOptionsProxy(pNativeObj, owned);
    }

    /// <summary>
    /// LossFactor wrapper, the counterpart of LossFactorToNative.
    /// </summary>
    internal static unsafe object LossFactorProxy_LossFactor_Creator(LossFactor* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new LossFactorProxy(pNativeObj, owned);
    }

    /// <summary>
    /// MultiReferenceAnnotationType converter. A non-null proxy yields the type's native pointer.
    /// </summary>
    internal static unsafe void MultiReferenceAnnotationTypeToNative(MultiReferenceAnnotationTypeProxy managedObj, MultiReferenceAnnotationType** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIMultiReferenceAnnotationTypeProxyTypeConverter.h", 76, "APIMultiReferenceAnnotationTypeProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsMultiReferenceAnnotationType();
    }

    /// <summary>
    /// Frees 136 bytes when bit 1 of flags is set. The first call always runs.
    /// </summary>
    internal static unsafe void* ReleaseMultiReferenceAnnotationOptions(MultiReferenceAnnotationOptions* h, uint flags)
    {
        // The teardown call runs for every flags value, and the 136-byte delete happens only when
        // value 1 is set.
        sow(h);
        if ((flags & 1u) != 0u)
        {
            delete(h, 136uL);
        }
        return h;
    }

    /// <summary>
    /// MultiReferenceAnnotationOptions converter. Its native objects are torn down by
    /// ReleaseMultiReferenceAnnotationOptions.
    /// </summary>
    internal static unsafe void MultiReferenceAnnotationOptionsToNative(MultiReferenceAnnotationOptionsProxy managedObj, MultiReferenceAnnotationOptions** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIMultiReferenceAnnotationOptionsProxyTypeConverter.h", 80, "APIMultiReferenceAnnotationOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsMultiReferenceAnnotationOptions();
    }

    /// <summary>
    /// Wraps a MultiReferenceAnnotation pointer.
    /// </summary>
    internal static unsafe object MultiReferenceAnnotationProxy_MultiReferenceAnnotation_Creator(MultiReferenceAnnotation* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new MultiReferenceAnnotationProxy(pNativeObj, owned);
    }

    internal static unsafe object MultiReferenceAnnotationTypeProxy_MultiReferenceAnnotationType_Creator(MultiReferenceAnnotationType* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new MultiReferenceAnnotationTypeProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Three-way release for OrdinateDimSetting with a 32-byte block. flags = 1 ends with snb,
    /// flags = 5 ends with a 32-byte delete, and flags = 0 or 4 runs only txu.
    /// </summary>
    internal static unsafe void* ReleaseOrdinateDimSetting(OrdinateDimSetting* h, uint flags)
    {
        txu(h);
        if ((flags & 1u) != 0u)
        {
            if ((flags & 4u) == 0u)
            {
                snb(h);
            }
            else
            {
                delete(h, 32uL);
            }
        }
        return h;
    }

    /// <summary>
    /// Wraps a Path3d pointer, forwarding owned.
    /// </summary>
    internal static unsafe object Path3dProxy_Path3d_Creator(Path3d* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new Path3dProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Builds a PhotometricWebLightDistributionProxy over the given pointer.
    /// </summary>
    internal static unsafe object PhotometricWebLightDistributionProxy_PhotometricWebLightDistribution_Creator(PhotometricWebLightDistribution* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new PhotometricWebLightDistributionProxy(pNativeObj, owned);
    }

    /// <summary>
    /// PointCloudFilter converter. The null rule is the same as for the DB converters above.
    /// </summary>
    internal static unsafe void PointCloudFilterToNative(PointCloudFilterProxy managedObj, PointCloudFilter** nativeObj, ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                return;
            }
            if (convParam.Option == ManagedProxyToNativeOption.NullReturnsEmpty)
            {
                *nativeObj = null;
                return;
            }

            throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\PointCloudAccessAPI\\inc\\APIPointCloudFilterProxyTypeConverter.h", 76, "APIPointCloudFilterProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
        }
        *nativeObj = managedObj.getNativeObjectAsPointCloudFilter();
    }

    /// <summary>
    /// Wraps a PointCloudInstance pointer.
    /// </summary>
    internal static unsafe object PointCloudInstanceProxy_PointCloudInstance_Creator(PointCloudInstance* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new PointCloudInstanceProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Wraps a PointCloudType pointer.
    /// </summary>
    internal static unsafe object PointCloudTypeProxy_PointCloudType_Creator(PointCloudType* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new PointCloudTypeProxy(pNativeObj, owned);
    }

    internal static unsafe object PointLightShapeProxy_PointLightShape_Creator(PointLightShape* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new PointLightShapeProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Three-way release for PointLocationOnCurve with a 48-byte block. With flags = 5, tct runs
    /// and then delete frees 48 bytes. With flags = 1, tct runs and then spb.
    /// </summary>
    internal static unsafe void* ReleasePointLocationOnCurve(PointLocationOnCurve* h, uint flags)
    {
        tct(h);
        if ((flags & 1u) != 0u)
        {
            if ((flags & 4u) == 0u)
            {
                spb(h);
            }
            else
            {
                delete(h, 48uL);
            }
        }
        return h;
    }

    /// <summary>
    /// Wraps a PointLocationOnCurve pointer. ReleasePointLocationOnCurve handles its native
    /// teardown.
    /// </summary>
    internal static unsafe object PointLocationOnCurveProxy_PointLocationOnCurve_Creator(PointLocationOnCurve* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new PointLocationOnCurveProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Wraps a PresetInitialColor pointer.
    /// </summary>
    internal static unsafe object PresetInitialColorProxy_PresetInitialColor_Creator(PresetInitialColor* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new PresetInitialColorProxy(pNativeObj, owned);
    }

    /// <summary>
    /// Unlike the record-based FromNative methods, this one takes the object pointer directly and
    /// wraps it with owned set to false. Nothing is cleared, and a null pointer gives a null proxy.
    /// </summary>
    internal static unsafe void ProjectBrowserTabInfoFromNative(ProjectBrowserTabInfo* nativeObj, ref ProjectBrowserTabInfoProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            managedObj = new ProjectBrowserTabInfoProxy(nativeObj, false);
        }
    }

    /// <summary>
    /// Frees 32 bytes when bit 1 of flags is set. The first call always runs.
    /// </summary>
    internal static unsafe void* ReleaseProjectBrowserTabInfo(ProjectBrowserTabInfo* h, uint flags)
    {
        // The teardown call runs first, and a 32-byte delete follows only when flags has value 1
        // set.
        spd(h);
        if ((flags & 1u) != 0u)
        {
            delete(h, 32uL);
        }
        return h;
    }

    /// <summary>
    /// Wraps a ProjectInfo pointer, forwarding owned.
    /// </summary>
    internal static unsafe object ProjectInfoProxy_ProjectInfo_Creator(ProjectInfo* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new ProjectInfoProxy(pNativeObj, owned);
    }

    internal static unsafe void ReleaseNativeHandle(NativeStd.NativeAgvHandle* h)
    {
    }

    /// <summary>
    /// A RadialDim pointer becomes a RadialDimensionProxy, with owned passed through unchanged.
    /// </summary>
    internal static unsafe object RadialDimensionProxy_RadialDim_Creator(RadialDim* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new RadialDimensionProxy(pNativeObj, owned);
    }
}
