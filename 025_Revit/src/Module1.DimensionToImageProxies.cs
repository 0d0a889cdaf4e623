/*
 * Moves objects between managed proxy wrappers and native pointers for dimension, geometry,
 * external data manager, schedule field and image types. Each Convert…ToNative method writes a
 * native pointer through a caller-supplied slot; a proxy gives its pointer through a
 * getNativeObjectAs… call, and a null proxy is handled according to the conversion parameter. The
 * _Creator methods go the other way, wrapping a native pointer in a new proxy and passing the
 * caller's ownership flag on unchanged. The Delete…Native methods run a teardown call and then
 * release storage according to flag bits. The Zero…Handle methods clear a handle's first eight
 * bytes, and the bridge methods call a create() routine on a bridge creator type.
 */
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Writes the native pointer for a dimension geometry options proxy into *nativeObj, which must
    /// point at writable pointer storage. For a null proxy there are three outcomes: a null
    /// convParam leaves *nativeObj as it was, the CreateNullObject option writes null, and any
    /// other option throws.
    /// </summary>
    internal static void ConvertDimensionGeometryOptionsToNative(global::Autodesk.Revit.Proxy.DB.DimensionGeometryOptionsProxy managedObj, global::DimensionGeometryOptions** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            // With no conversion parameter, nothing is written, so *nativeObj keeps whatever value
            // the caller put there beforehand; callers that read it afterwards must have set it
            // first.
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // convParam cannot be null on this path because the first branch caught that case,
                // so the null-forgiving operators only quiet the compiler. The exception carries a
                // location record together with the parameter's ArgName and its string form, which
                // tells the caller which argument was missing.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIDimensionGeometryOptionsProxyTypeConverter.h", 76U, "APIDimensionGeometryOptionsProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsDimensionGeometryOptions();
        }
    }
    
    /// <summary>
    /// Wraps the native pointer in a new DimensionGeometryOptionsProxy, passing owned through
    /// unchanged. The U1 attribute gives the flag a one-byte marshalled form.
    /// </summary>
    internal static object DimensionGeometryOptionsProxy_DimensionGeometryOptions_Creator(global::DimensionGeometryOptions* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.DimensionGeometryOptionsProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Builds a fresh DimensionProxy on every call, even when the same pointer is passed twice, so
    /// two calls give two distinct wrappers.
    /// </summary>
    internal static object DimensionProxy_Dimension_Creator(global::Dimension* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.DimensionProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Converter for ordinate dimension settings: the managed side is OrdinateDimensionSettingProxy
    /// and the native side is OrdinateDimSetting. It follows the same null rules as the other
    /// converters here.
    /// </summary>
    internal static void ConvertOrdinateDimensionSettingToNative(global::Autodesk.Revit.Proxy.DB.OrdinateDimensionSettingProxy managedObj, global::OrdinateDimSetting** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            // Example: with managedObj null and convParam null, this branch is taken and
            // *nativeObj is left untouched.
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Reached only when a parameter was supplied but its Option is not
                // CreateNullObject, meaning the caller did not allow a null proxy.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIOrdinateDimSettingProxyTypeConverter.h", 80U, "APIOrdinateDimSettingProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsOrdinateDimSetting();
        }
    }
    
    /// <summary>
    /// Clears the first eight bytes at h by writing a 64-bit zero, then hands back the same
    /// pointer. h must be non-null and point at least eight writable bytes; any bytes beyond the
    /// first eight are left as they were.
    /// </summary>
    internal static global::NativeAkj* ZeroAkjHandle(global::NativeAkj* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Wraps a native DimensionStyle in a DimensionTypeProxy; the managed and native type names
    /// differ.
    /// </summary>
    internal static object DimensionTypeProxy_DimensionStyle_Creator(global::DimensionStyle* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.DimensionTypeProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Creates an ElementIntersectsElementFilterProxy around the native filter, forwarding owned
    /// unchanged.
    /// </summary>
    internal static object ElementIntersectsElementFilterProxy_ElementIntersectsElementFilter_Creator(global::ElementIntersectsElementFilter* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.ElementIntersectsElementFilterProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Same null rules as the other converters, but the pointer it writes comes from
    /// getNativeObjectAsConstGBRep, and the slot is typed GBRep**.
    /// </summary>
    internal static void ConvertSolidToNative(global::Autodesk.Revit.Proxy.DB.SolidProxy managedObj, global::GBRep** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        // The cast makes the null test use whatever comparison GeometryObjectProxy defines, rather
        // than one selected for SolidProxy.
        if ((global::Autodesk.Revit.Proxy.DB.GeometryObjectProxy)managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown when a null solid is passed with any option other than CreateNullObject.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIGBRepProxyTypeConverter.h", 96U, "APIGBRepProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsConstGBRep();
        }
    }
    
    /// <summary>
    /// Wraps a native ElementIntersectsFilter, forwarding the ownership flag unchanged.
    /// </summary>
    internal static object ElementIntersectsFilterProxy_ElementIntersectsFilter_Creator(global::ElementIntersectsFilter* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.ElementIntersectsFilterProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Wraps a native ElementIntersectsSolidFilter in its proxy, forwarding the ownership flag
    /// unchanged.
    /// </summary>
    internal static object ElementIntersectsSolidFilterProxy_ElementIntersectsSolidFilter_Creator(global::ElementIntersectsSolidFilter* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.ElementIntersectsSolidFilterProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Converter for copy-paste options. A non-null proxy supplies its pointer through
    /// getNativeObjectAsCopyPasteOptions; the null cases follow the shared three-way rule.
    /// </summary>
    internal static void ConvertCopyPasteOptionsToNative(global::Autodesk.Revit.Proxy.DB.CopyPasteOptionsProxy managedObj, global::CopyPasteOptions** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Example: if convParam.Option is anything but CreateNullObject and managedObj is
                // null, this throw runs and *nativeObj is not written.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APICopyPasteOptionsProxyTypeConverter.h", 72U, "APICopyPasteOptionsProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsCopyPasteOptions();
        }
    }
    
    /// <summary>
    /// Tears down a native Plane and, depending on flags, releases its storage. The same address is
    /// returned in every case, so once storage has been released the result must only be compared,
    /// never read through.
    /// </summary>
    internal static void* DeleteNativePlane(global::Plane* h, uint flags)
    {
        // sfm(h) runs on every path and before either release call. Moving it after them would
        // hand it a pointer whose storage may already have been released.
        sfm(h);
        // Bit 0 of flags asks for the storage to be freed as well as destroyed; with bit 0 clear
        // only the destroy step runs and the memory stays with the caller.
        if ((flags & 1) != 0)
        {
            // Bit 2 picks how the storage is released: with bit 2 clear it goes through snh, with
            // bit 2 set it goes through a sized delete. For example flags = 1 reaches snh, flags = 5
            // reaches delete(h, 216), and flags = 4 frees nothing because bit 0 is clear.
            if ((flags & 4) == 0)
            {
                snh(h);
            }
            else
            {
                delete(h, 216);
            }
        }
        // Returned even when flags is 0, in which case only the teardown ran and the caller still
        // holds the storage.
        return h;
    }
    
    /// <summary>
    /// Writes the native Plane behind a PlaneProxy, or follows the shared null rule when the proxy
    /// is null.
    /// </summary>
    internal static void ConvertPlaneToNative(global::Autodesk.Revit.Proxy.DB.PlaneProxy managedObj, global::Plane** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // The exception records the converter's location and the caller's argument name,
                // so the message identifies the missing plane argument.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIPlaneProxyTypeConverter.h", 70U, "APIPlaneProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsPlane();
        }
    }
    
    /// <summary>
    /// Converter for transforms. The native target type is TransformValue, and the pointer comes
    /// from getNativeObjectAsTrf.
    /// </summary>
    internal static void ConvertTransformToNative(global::Autodesk.Revit.Proxy.DB.TransformProxy managedObj, global::TransformValue** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            // A null transform with no parameter leaves the caller's slot unchanged rather than
            // clearing it.
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\UtilityAPI\\inc\\APITrfProxyTypeConverter.h", 67U, "APITrfProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsTrf();
        }
    }
    
    /// <summary>
    /// Wraps native event arguments in a proxy from the UI events namespace, forwarding owned
    /// unchanged.
    /// </summary>
    internal static object ExternalDataManagerChangedEventArgsProxy_ExternalDataManagerChangedEventArgs_Creator(global::ExternalDataManagerChangedEventArgs* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.UI.Events.ExternalDataManagerChangedEventArgsProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Hands the work to ofd. managedObj is passed by reference, so ofd can replace the caller's
    /// variable itself.
    /// </summary>
    internal static void ConvertExternalDataManagerCommandFromNative(global::ExternalDataManagerCommand* nativeObj, ref global::Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy managedObj)
    {
        ofd(nativeObj, ref managedObj);
    }
    
    /// <summary>
    /// Converter for external data manager commands. Its pair,
    /// ConvertExternalDataManagerCommandFromNative, handles the reverse direction.
    /// </summary>
    internal static void ConvertExternalDataManagerCommandToNative(global::Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandProxy managedObj, global::ExternalDataManagerCommand** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown for a null command proxy unless the caller chose CreateNullObject.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIExternalDataManagerCommandProxyTypeConverter.h", 67U, "APIExternalDataManagerCommandProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsExternalDataManagerCommand();
        }
    }
    
    /// <summary>
    /// Converter for external data manager data items. A non-null proxy supplies its pointer
    /// through getNativeObjectAsExternalDataManagerDataItem.
    /// </summary>
    internal static void ConvertExternalDataManagerDataItemToNative(global::Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy managedObj, global::ExternalDataManagerDataItem** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Reached when the data item proxy is null and the given option does not permit a
                // null native pointer.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIExternalDataManagerDataItemProxyTypeConverter.h", 67U, "APIExternalDataManagerDataItemProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsExternalDataManagerDataItem();
        }
    }
    
    /// <summary>
    /// Converter for external data manager tools, using the same three-way handling of a null
    /// proxy.
    /// </summary>
    internal static void ConvertExternalDataManagerToolToNative(global::Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy managedObj, global::ExternalDataManagerTool** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // The thrown exception carries convParam's ArgName, so the error names the tool
                // argument that was null.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIExternalDataManagerToolProxyTypeConverter.h", 67U, "APIExternalDataManagerToolProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsExternalDataManagerTool();
        }
    }
    
    internal static void* DeleteExternalDataManagerCommandNative(global::ExternalDataManagerCommand* h, uint flags)
    {
        // Destroys the native command first; only when bit 0 of flags is set is its 40-byte storage
        // released as well. The pointer is returned either way.
        sno(h);
        // Example: flags = 1 releases the storage, while flags = 0 or 2 leaves it allocated after
        // the teardown. Only bit 0 is tested here.
        if ((flags & 1) != 0)
        {
            delete(h, 40);
        }
        return h;
    }
    
    internal static void* DeleteExternalDataManagerDataItemNative(global::ExternalDataManagerDataItem* h, uint flags)
    {
        // Destroys the native data item; bit 0 of flags then decides whether its 96-byte storage is
        // freed too.
        snp(h);
        // Any odd flags value, such as 3, releases the storage; even values do not.
        if ((flags & 1) != 0)
        {
            delete(h, 96);
        }
        return h;
    }
    
    internal static void* DeleteExternalDataManagerToolNative(global::ExternalDataManagerTool* h, uint flags)
    {
        // Destroys the native tool; bit 0 of flags then decides whether its 24-byte storage is freed
        // too.
        snq(h);
        // As with the other delete helpers, teardown has already happened before this test,
        // whatever flags holds.
        if ((flags & 1) != 0)
        {
            delete(h, 24);
        }
        return h;
    }
    
    /// <summary>
    /// Zeroes the first eight bytes of a NativeCga and returns the pointer unchanged. The pointer
    /// must be non-null and writable.
    /// </summary>
    internal static global::NativeCga* ZeroCgaHandle(global::NativeCga* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    internal static void* DeleteExternalDataManagerUtilsNative(global::ExternalDataManagerUtils* h, uint flags)
    {
        // Destroys the native utils object; bit 0 of flags then decides whether its 16-byte storage
        // is freed too.
        sns(h);
        // Unlike DeleteNativePlane, bit 2 plays no part here; bit 0 alone decides whether delete
        // runs.
        if ((flags & 1) != 0)
        {
            delete(h, 16);
        }
        return h;
    }
    
    /// <summary>
    /// Wraps a native ExtrusionElem in an ExtrusionProxy; like the other _Creator methods, it makes
    /// a new wrapper on every call.
    /// </summary>
    internal static object ExtrusionProxy_ExtrusionElem_Creator(global::ExtrusionElem* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.ExtrusionProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Wraps a native FaceSplitter, forwarding the ownership flag unchanged.
    /// </summary>
    internal static object FaceSplitterProxy_FaceSplitter_Creator(global::FaceSplitter* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.FaceSplitterProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Pairs the managed GeomCombinationProxy with the native FamilyGeomCombination type.
    /// </summary>
    internal static object GeomCombinationProxy_FamilyGeomCombination_Creator(global::FamilyGeomCombination* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.GeomCombinationProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Wraps native FilledRegionAttributes in a FilledRegionTypeProxy, forwarding owned unchanged.
    /// </summary>
    internal static object FilledRegionTypeProxy_FilledRegionAttributes_Creator(global::FilledRegionAttributes* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.FilledRegionTypeProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Wraps a native FilledRegion, forwarding owned unchanged.
    /// </summary>
    internal static object FilledRegionProxy_FilledRegion_Creator(global::FilledRegion* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.FilledRegionProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Pairs the managed GenericFormProxy with the native GenSweep type.
    /// </summary>
    internal static object GenericFormProxy_GenSweep_Creator(global::GenSweep* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.GenericFormProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Converter from SiteLocationProxy to a native GeoSite; SiteLocationProxy_GeoSite_Creator
    /// further down handles the reverse direction.
    /// </summary>
    internal static void ConvertGeoSiteToNative(global::Autodesk.Revit.Proxy.DB.SiteLocationProxy managedObj, global::GeoSite** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown when a null site location is passed with any option other than
                // CreateNullObject.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIGeoSiteProxyTypeConverter.h", 76U, "APIGeoSiteProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsGeoSite();
        }
    }
    
    /// <summary>
    /// Converter for project positions, with the same null handling as the others.
    /// </summary>
    internal static void ConvertProjectPositionToNative(global::Autodesk.Revit.Proxy.DB.ProjectPositionProxy managedObj, global::ProjectPosition** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // The message includes convParam's string form alongside ArgName, which helps show
                // which option caused the rejection.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIProjectPositionProxyTypeConverter.h", 67U, "APIProjectPositionProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsProjectPosition();
        }
    }
    
    /// <summary>
    /// Wraps a native GeoLocation in a ProjectLocationProxy; the managed and native names differ.
    /// </summary>
    internal static object ProjectLocationProxy_GeoLocation_Creator(global::GeoLocation* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.ProjectLocationProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Reverse of ConvertGeoSiteToNative: builds a SiteLocationProxy around a native GeoSite.
    /// </summary>
    internal static object SiteLocationProxy_GeoSite_Creator(global::GeoSite* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.SiteLocationProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Wraps native GridAttributes in a GridTypeProxy, forwarding owned unchanged.
    /// </summary>
    internal static object GridTypeProxy_GridAttributes_Creator(global::GridAttributes* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.GridTypeProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Converter for grids. GridProxy_Grid_Creator below builds the managed side from a native
    /// Grid.
    /// </summary>
    internal static void ConvertGridToNative(global::Autodesk.Revit.Proxy.DB.GridProxy managedObj, global::Grid** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown when a null grid is passed with any option other than CreateNullObject.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIGridProxyTypeConverter.h", 76U, "APIGridProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsGrid();
        }
    }
    
    /// <summary>
    /// Wraps a native GridChain in a MultiSegmentGridProxy, forwarding owned unchanged.
    /// </summary>
    internal static object MultiSegmentGridProxy_GridChain_Creator(global::GridChain* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.MultiSegmentGridProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Builds a new GridProxy from a native Grid; two calls with the same pointer give two separate
    /// wrappers.
    /// </summary>
    internal static object GridProxy_Grid_Creator(global::Grid* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.GridProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Creates the analysis-namespace proxy for a native building type element.
    /// </summary>
    internal static object HVACLoadBuildingTypeProxy_HVACLoadBuildingTypeElem_Creator(global::HVACLoadBuildingTypeElem* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.Analysis.HVACLoadBuildingTypeProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Pairs the managed BuildingOperatingDayScheduleProxy with the native HVACLoadScheduleElem
    /// type.
    /// </summary>
    internal static object BuildingOperatingDayScheduleProxy_HVACLoadScheduleElem_Creator(global::HVACLoadScheduleElem* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.Analysis.BuildingOperatingDayScheduleProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Wraps a native space type element, forwarding owned unchanged.
    /// </summary>
    internal static object HVACLoadSpaceTypeProxy_HVACLoadSpaceTypeElem_Creator(global::HVACLoadSpaceTypeElem* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.Analysis.HVACLoadSpaceTypeProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Wraps a native load type element in its analysis proxy.
    /// </summary>
    internal static object HVACLoadTypeProxy_HVACLoadTypeElem_Creator(global::HVACLoadTypeElem* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.Analysis.HVACLoadTypeProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Creates the lighting-namespace proxy for a native hemispherical light distribution.
    /// </summary>
    internal static object HemisphericalLightDistributionProxy_HemisphericalLightDistribution_Creator(global::HemisphericalLightDistribution* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.Lighting.HemisphericalLightDistributionProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Converter for structural tolerance parameters. A non-null proxy supplies its pointer through
    /// getNativeObjectAsToleranceParam.
    /// </summary>
    internal static void ConvertToleranceParamToNative(global::Autodesk.Revit.Proxy.DB.Structure.ToleranceParamProxy managedObj, global::ToleranceParam** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown when a null tolerance proxy is passed without the CreateNullObject
                // option.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIToleranceParamProxyTypeConverter.h", 80U, "APIToleranceParamProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsToleranceParam();
        }
    }
    
    /// <summary>
    /// Passes h on to piq after casting it to NativeStdCkq*. The cast changes only the static type;
    /// the address stays the same.
    /// </summary>
    internal static void ReleaseStdCglHandle(global::NativeStdCgl* h)
    {
        piq((global::NativeStdCkq*)h);
    }
    
    /// <summary>
    /// Zeroes the first eight bytes of a NativeCgn and returns the same pointer.
    /// </summary>
    internal static global::NativeCgn* ZeroCgnHandle(global::NativeCgn* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Runs the analytical automation bridge creator's create() routine.
    /// </summary>
    internal static void InitializeAnalyticalAutomationBridge()
    {
        global::Autodesk.Revit.Proxy.DB.Structure.IAnalyticalAutomationCallbackBridgeCreator.create();
    }
    
    /// <summary>
    /// Makes the same create() call as InitializeAnalyticalAutomationBridge, then returns h as
    /// received; h is neither read nor written. Nothing here stops repeated calls, so each call
    /// runs create() again.
    /// </summary>
    internal static global::BridgeConstructors.IAnalyticalAutomationCallbackBridgeCreatorConstructor* EnsureAnalyticalAutomationBridge(global::BridgeConstructors.IAnalyticalAutomationCallbackBridgeCreatorConstructor* h)
    {
        global::Autodesk.Revit.Proxy.DB.Structure.IAnalyticalAutomationCallbackBridgeCreator.create();
        return h;
    }
    
    /// <summary>
    /// Runs create() on the custom field properties bridge creator.
    /// </summary>
    internal static void InitializeCustomFieldPropertiesBridge()
    {
        global::Autodesk.Revit.Proxy.DB.ICustomFieldPropertiesBridgeCreator.create();
    }
    
    /// <summary>
    /// Calls the same create() as InitializeCustomFieldPropertiesBridge and passes h back
    /// untouched.
    /// </summary>
    internal static global::BridgeConstructors.ICustomFieldPropertiesBridgeCreatorConstructor* EnsureCustomFieldPropertiesBridge(global::BridgeConstructors.ICustomFieldPropertiesBridgeCreatorConstructor* h)
    {
        global::Autodesk.Revit.Proxy.DB.ICustomFieldPropertiesBridgeCreator.create();
        return h;
    }
    
    /// <summary>
    /// Turns a native ScheduleField pointer into a proxy written through the ref parameter. A null
    /// pointer gives a null proxy, and a non-null one gives a new proxy with owned set to false,
    /// unlike the _Creator methods, which forward the caller's flag.
    /// </summary>
    internal static void ConvertScheduleFieldFromNative(global::ScheduleField* nativeObj, ref global::Autodesk.Revit.Proxy.DB.ScheduleFieldProxy managedObj)
    {
        if (nativeObj == null)
        {
            managedObj = null;
        }
        else
        {
            // A new proxy is built on every call, so converting the same pointer twice gives two
            // distinct objects.
            managedObj = new global::Autodesk.Revit.Proxy.DB.ScheduleFieldProxy(nativeObj, false);
        }
    }
    
    /// <summary>
    /// Managed-to-native counterpart of ConvertScheduleFieldFromNative, with the shared null rules.
    /// </summary>
    internal static void ConvertScheduleFieldToNative(global::Autodesk.Revit.Proxy.DB.ScheduleFieldProxy managedObj, global::ScheduleField** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown when a null schedule field is passed without the CreateNullObject option.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIScheduleFieldProxyTypeConverter.h", 72U, "APIScheduleFieldProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsScheduleField();
        }
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h.
    /// </summary>
    internal static global::NativeCgo* ZeroCgoHandle(global::NativeCgo* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h; h needs at least eight writable bytes.
    /// </summary>
    internal static global::NativeCgq* ZeroCgqHandle(global::NativeCgq* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Zeroes the first eight bytes of a CustomFieldPropertiesHandle, leaving any later bytes as
    /// they were.
    /// </summary>
    internal static global::CustomFieldPropertiesHandle* ZeroCeqHandle(global::CustomFieldPropertiesHandle* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Runs create() on the custom field server bridge creator.
    /// </summary>
    internal static void InitializeCustomFieldServerBridge()
    {
        global::Autodesk.Revit.Proxy.DB.ICustomFieldServerBridgeCreator.create();
    }
    
    /// <summary>
    /// Runs the same create() as InitializeCustomFieldServerBridge and returns h unchanged.
    /// </summary>
    internal static global::BridgeConstructors.ICustomFieldServerBridgeCreatorConstructor* EnsureCustomFieldServerBridge(global::BridgeConstructors.ICustomFieldServerBridgeCreatorConstructor* h)
    {
        global::Autodesk.Revit.Proxy.DB.ICustomFieldServerBridgeCreator.create();
        return h;
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h.
    /// </summary>
    internal static global::NativeCgr* ZeroCgrHandle(global::NativeCgr* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h.
    /// </summary>
    internal static global::NativeCgs* ZeroCgsHandle(global::NativeCgs* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h.
    /// </summary>
    internal static global::NativeCgu* ZeroCguHandle(global::NativeCgu* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Runs create() on the external data manager server bridge creator in the UI namespace.
    /// </summary>
    internal static void InitializeExternalDataManagerServerBridge()
    {
        global::Autodesk.Revit.Proxy.UI.IExternalDataManagerServerBridgeCreator.create();
    }
    
    /// <summary>
    /// Same create() call as InitializeExternalDataManagerServerBridge; the pointer argument is
    /// passed straight back.
    /// </summary>
    internal static global::BridgeConstructors.IExternalDataManagerServerBridgeCreatorConstructor* EnsureExternalDataManagerServerBridge(global::BridgeConstructors.IExternalDataManagerServerBridgeCreatorConstructor* h)
    {
        global::Autodesk.Revit.Proxy.UI.IExternalDataManagerServerBridgeCreator.create();
        return h;
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h.
    /// </summary>
    internal static global::NativeCgt* ZeroCgtHandle(global::NativeCgt* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Converter for image placement options, using the same three-way rule for a null proxy.
    /// </summary>
    internal static void ConvertImagePlacementOptionsToNative(global::Autodesk.Revit.Proxy.DB.ImagePlacementOptionsProxy managedObj, global::ImagePlacementOptions** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown when the placement options proxy is null and the option does not allow a
                // null result.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIImagePlacementOptionsProxyTypeConverter.h", 80U, "APIImagePlacementOptionsProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsImagePlacementOptions();
        }
    }
    
    /// <summary>
    /// Wraps a native ImageInstance, forwarding owned unchanged.
    /// </summary>
    internal static object ImageInstanceProxy_ImageInstance_Creator(global::ImageInstance* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.ImageInstanceProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Pairs the managed ImageTypeProxy with the native ImageSymbol type.
    /// </summary>
    internal static object ImageTypeProxy_ImageSymbol_Creator(global::ImageSymbol* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
    {
        return new global::Autodesk.Revit.Proxy.DB.ImageTypeProxy(pNativeObj, owned);
    }
    
    /// <summary>
    /// Converter for external resource references. A non-null proxy supplies its pointer through
    /// getNativeObjectAsExternalResourceReference.
    /// </summary>
    internal static void ConvertExternalResourceReferenceToNative(global::Autodesk.Revit.Proxy.DB.ExternalResourceReferenceProxy managedObj, global::ExternalResourceReference** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown when a null resource reference proxy is passed without CreateNullObject.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APIExternalResourceReferenceProxyTypeConverter.h", 80U, "APIExternalResourceReferenceProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsExternalResourceReference();
        }
    }
    
    internal static void* DeleteImageTypeOptionsNative(global::ImageTypeOptions* h, uint flags)
    {
        // Destroys the native image type options; bit 0 of flags then decides whether its 136-byte
        // storage is freed too.
        smc(h);
        // Example: flags = 1 runs delete with the fixed size, while flags = 0 leaves the 136 bytes
        // with the caller.
        if ((flags & 1) != 0)
        {
            delete(h, 136);
        }
        return h;
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h.
    /// </summary>
    internal static global::NativeArh* ZeroArhHandle(global::NativeArh* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h.
    /// </summary>
    internal static global::NativeOv* ZeroOvHandle(global::NativeOv* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Writes a 64-bit zero at h and returns h.
    /// </summary>
    internal static global::NativeCgx* ZeroCgxHandle(global::NativeCgx* h)
    {
        *(long*)h = 0;
        return h;
    }
    
    /// <summary>
    /// Converter from DGNImportOptionsProxy to native DGNImportOptions. A null proxy with no
    /// parameter leaves *nativeObj untouched, CreateNullObject writes null, and any other option
    /// throws.
    /// </summary>
    internal static void ConvertDgnImportOptionsToNative(global::Autodesk.Revit.Proxy.DB.DGNImportOptionsProxy managedObj, global::DGNImportOptions** nativeObj, global::ManagedProxyToNativeParameter convParam)
    {
        if (managedObj == null)
        {
            if (convParam == null)
            {
                // do nothing
            }
            else if (convParam.Option == global::ManagedProxyToNativeOption.ManagedProxyToNativeOption_CreateNullObject)
            {
                *nativeObj = null;
            }
            else
            {
                // Thrown when the import options proxy is null and the caller's option is anything
                // other than CreateNullObject.
                throw new global::Autodesk.Revit.Proxy.Exceptions.ArgumentNullExceptionProxy(new global::Autodesk.Revit.Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APIDGNImportOptionsProxyTypeConverter.h", 76U, "APIDGNImportOptionsProxyTypeConverter::ManagedToNative"), convParam!.ArgName, convParam!.ToString());
            }
        }
        else
        {
            *nativeObj = managedObj.getNativeObjectAsDGNImportOptions();
        }
    }
}
