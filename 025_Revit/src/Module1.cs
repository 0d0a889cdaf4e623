/*
 * Converts between native objects and their managed proxy wrappers in both directions, using
 * static helpers on the partial Module1 class. The ToNative converters take a proxy and write its
 * native pointer through a double pointer. When the proxy is null, the
 * ManagedProxyToNativeParameter decides the outcome: leave the slot untouched, write null, or
 * throw. The ToManaged converters and the Creator methods wrap a native pointer in a proxy, and
 * the owned flag they pass says whether the proxy takes the object. The Release methods run a
 * per-type cleanup call and free the block when bit 0x1 of flags is set, and the Clear methods
 * zero an 8-byte handle slot.
 */
using System.Runtime.InteropServices;

using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Lighting;
using Autodesk.Revit.Proxy.Exceptions;

internal partial class Module1
{
	/// <summary>
	/// Hands the whole conversion to Module1.nyn, passing the native pointer and the caller's proxy
	/// reference unchanged, so any null handling or ownership choice is made there.
	/// </summary>
	internal unsafe static void ConvertForgeTypeIdToManaged(ForgeTypeId* nativeObj, ref ForgeTypeIdProxy managedObj)
	{
		Module1.nyn(nativeObj, ref managedObj);
	}


	/// <summary>
	/// Writes the native pointer for managedObj into *nativeObj. A null proxy has three outcomes:
	/// with no convParam the method returns and *nativeObj keeps whatever it held; with Option
	/// UseNullPtr it writes a null pointer; with any other option it throws. A non-null proxy
	/// supplies its pointer through getNativeObjectAsForgeTypeId. The later pointer ToNative
	/// converters follow this same shape.
	/// </summary>
	internal unsafe static void ConvertForgeTypeIdToNative(ForgeTypeIdProxy managedObj, ForgeTypeId** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (ForgeTypeId*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			// Reached only when convParam is non-null and its Option is not UseNullPtr, so
			// convParam.ArgName and convParam.ToString() are read from a real object here.
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\UtilityAPI\\inc\\APIForgeTypeIdProxyTypeConverter.h", 67, "APIForgeTypeIdProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsForgeTypeId();
		return;
	}


	/// <summary>
	/// Reads the first 64 bits at nativeObj as one value and passes that value, not the handle's
	/// address, to Module1.nys together with the caller's reference.
	/// </summary>
	internal unsafe static void ConvertCustomFieldPropertiesToManaged(CustomFieldPropertiesHandle* nativeObj, ref ICustomFieldPropertiesBase managedObj)
	{
		Module1.nys(*(long*)nativeObj, ref managedObj);
	}


	/// <summary>
	/// Runs Module1.uja on h, then frees the block only when bit 0x1 of flags is set, passing a
	/// size of 56 bytes to delete. Example: flags 1 cleans up and frees, while flags 0 cleans up
	/// and leaves the memory allocated. h is returned in both cases, so after a freeing call the
	/// result must not be dereferenced.
	/// </summary>
	internal unsafe static void* ReleaseScheduleItem(ScheduleItem* h, uint flags)
	{
		Module1.uja((void*)h);
		if ((flags & 1U) > 0U)
		{
			Module1.delete((void*)h, 56UL);
		}
		return (void*)h;
	}


	/// <summary>
	/// Uses two flag bits. Module1.sln always runs first. Bit 0x1 asks for the memory to be
	/// released, and bit 0x4 then picks the route. Example: flags 1 (0x4 clear) calls Module1.slm
	/// on h, while flags 5 calls delete with a size of 152 bytes. Flags 4 alone releases nothing
	/// because bit 0x1 is clear.
	/// </summary>
	internal unsafe static void* ReleaseCustomFieldData(CustomFieldData* h, uint flags)
	{
		Module1.sln((void*)h);
		if ((flags & 1U) > 0U)
		{
			if ((flags & 4U) == 0U)
			{
				Module1.slm((void*)h);
			}
			else
			{
				Module1.delete((void*)h, 152UL);
			}
		}
		return (void*)h;
	}


	/// <summary>
	/// Takes the native CustomFieldData out of the handle by reading the pointer stored in its
	/// first 8 bytes. A null stored pointer yields a null proxy and leaves the handle as it was.
	/// </summary>
	internal unsafe static void ConvertCustomFieldDataToManaged(CustomFieldDataHandle* nativeObj, ref CustomFieldDataProxy managedObj)
	{
		CustomFieldData* ptr = (CustomFieldData*)(*(long*)nativeObj);
		if (ptr == null)
		{
			managedObj = null;
		}
		else
		{
			*(long*)nativeObj = 0L;
			// The slot was zeroed just above, so the proxy, built with owned true, becomes the
			// only holder of the pointer. A second call on the same handle reads zero and gives a
			// null proxy.
			managedObj = new CustomFieldDataProxy(ptr, true);
		}
	}


	/// <summary>
	/// Same null handling as ConvertForgeTypeIdToNative. A non-null proxy supplies its pointer
	/// through getNativeObjectAsCustomFieldGraphics.
	/// </summary>
	internal unsafe static void ConvertCustomFieldGraphicsToNative(CustomFieldGraphicsProxy managedObj, CustomFieldGraphics** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (CustomFieldGraphics*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APICustomFieldGraphicsProxyTypeConverter.h", 67, "APICustomFieldGraphicsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsCustomFieldGraphics();
		return;
	}


	/// <summary>
	/// Pointer converter for CustomFieldInformation. A null proxy with no convParam leaves
	/// *nativeObj untouched, UseNullPtr writes null, and any other option throws.
	/// </summary>
	internal unsafe static void ConvertCustomFieldInformationToNative(CustomFieldInformationProxy managedObj, CustomFieldInformation** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (CustomFieldInformation*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APICustomFieldInformationProxyTypeConverter.h", 67, "APICustomFieldInformationProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsCustomFieldInformation();
		return;
	}


	/// <summary>
	/// Same three-way null handling, with the pointer taken from
	/// getNativeObjectAsCustomFieldNecessaryData.
	/// </summary>
	internal unsafe static void ConvertCustomFieldNecessaryDataToNative(CustomFieldNecessaryDataProxy managedObj, CustomFieldNecessaryData** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (CustomFieldNecessaryData*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APICustomFieldNecessaryDataProxyTypeConverter.h", 67, "APICustomFieldNecessaryDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsCustomFieldNecessaryData();
		return;
	}


	/// <summary>
	/// Unlike ConvertCustomFieldDataToManaged, this reads the pointer from the handle without
	/// zeroing the slot and builds the proxy with owned false. The handle therefore keeps the
	/// object and the proxy only borrows it.
	/// </summary>
	internal unsafe static void ConvertCustomFieldOneRowDataToManaged(CustomFieldOneRowDataHandle* nativeObj, ref CustomFieldOneRowDataProxy managedObj)
	{
		CustomFieldOneRowData* ptr = (CustomFieldOneRowData*)(*(long*)nativeObj);
		if (ptr == null)
		{
			managedObj = null;
		}
		else
		{
			managedObj = new CustomFieldOneRowDataProxy(ptr, false);
		}
	}


	/// <summary>
	/// Counterpart of the converter above in the other direction, with the same null handling as
	/// the other pointer converters.
	/// </summary>
	internal unsafe static void ConvertCustomFieldOneRowDataToNative(CustomFieldOneRowDataProxy managedObj, CustomFieldOneRowData** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (CustomFieldOneRowData*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APICustomFieldOneRowDataProxyTypeConverter.h", 72, "APICustomFieldOneRowDataProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsCustomFieldOneRowData();
		return;
	}


	/// <summary>
	/// The const and non-const GNode converters accept the same GeometryObjectProxy. They differ
	/// only in the accessor that supplies the pointer (getNativeObjectAsConstGNode here) and in the
	/// arguments given to FunctionIdProxy.
	/// </summary>
	internal unsafe static void ConvertConstGNodeToNative(GeometryObjectProxy managedObj, GNode** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = null;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIGNodeProxyTypeConverter.h", 96, "APIGNodeProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsConstGNode();
		return;
	}


	/// <summary>
	/// Obtains the pointer through getNativeObjectAsGNode; the null handling matches
	/// ConvertConstGNodeToNative exactly.
	/// </summary>
	internal unsafe static void ConvertGNodeToNative(GeometryObjectProxy managedObj, GNode** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = null;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIGNodeProxyTypeConverter.h", 115, "APIGNodeProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsGNode();
		return;
	}


	/// <summary>
	/// Module1.slo runs unconditionally. When bit 0x1 is set, delete receives a size of 64 bytes;
	/// no other bit of flags is examined.
	/// </summary>
	internal unsafe static void* ReleaseCustomFieldInformation(CustomFieldInformation* h, uint flags)
	{
		Module1.slo((void*)h);
		if ((flags & 1U) > 0U)
		{
			Module1.delete((void*)h, 64UL);
		}
		return (void*)h;
	}


	/// <summary>
	/// Runs Module1.slp, then deletes 24 bytes if bit 0x1 is set. The size matches
	/// ReleaseCustomFieldValue, but the cleanup call differs.
	/// </summary>
	internal unsafe static void* ReleaseCustomFieldNecessaryData(CustomFieldNecessaryData* h, uint flags)
	{
		Module1.slp((void*)h);
		if ((flags & 1U) > 0U)
		{
			Module1.delete((void*)h, 24UL);
		}
		return (void*)h;
	}


	/// <summary>
	/// Zeroes the first 8 bytes of the slot and returns the same pointer so calls can be chained.
	/// Nothing the slot referred to is released or cleaned up.
	/// </summary>
	internal unsafe static FieldHandleSlot* ClearFieldHandle(FieldHandleSlot* h)
	{
		*(long*)h = 0L;
		return h;
	}


	/// <summary>
	/// Module1.slq runs first. With flags 1 the 24-byte block is then deleted; with flags 0 it
	/// stays allocated.
	/// </summary>
	internal unsafe static void* ReleaseCustomFieldValue(CustomFieldValue* h, uint flags)
	{
		Module1.slq((void*)h);
		if ((flags & 1U) > 0U)
		{
			Module1.delete((void*)h, 24UL);
		}
		return (void*)h;
	}


	/// <summary>
	/// Frees the largest block of the Release methods, 232 bytes, after Module1.slr runs, and only
	/// when bit 0x1 of flags is set.
	/// </summary>
	internal unsafe static void* ReleaseCustomFieldOneRowData(CustomFieldOneRowData* h, uint flags)
	{
		Module1.slr((void*)h);
		if ((flags & 1U) > 0U)
		{
			Module1.delete((void*)h, 232UL);
		}
		return (void*)h;
	}


	/// <summary>
	/// Runs Module1.sls, then releases a 16-byte block under the same bit 0x1 rule.
	/// </summary>
	internal unsafe static void* ReleaseCustomFieldGraphics(CustomFieldGraphics* h, uint flags)
	{
		Module1.sls((void*)h);
		if ((flags & 1U) > 0U)
		{
			Module1.delete((void*)h, 16UL);
		}
		return (void*)h;
	}


	/// <summary>
	/// Writes a zero 64-bit value at h and hands h back, as ClearFieldHandle does for its slot
	/// type.
	/// </summary>
	internal unsafe static NativeHandleSlot* ClearNativeHandle(NativeHandleSlot* h)
	{
		*(long*)h = 0L;
		return h;
	}


	/// <summary>
	/// Pointer converter for CustomFieldValue. A non-null proxy's pointer comes from
	/// getNativeObjectAsCustomFieldValue.
	/// </summary>
	internal unsafe static void ConvertCustomFieldValueToNative(CustomFieldValueProxy managedObj, CustomFieldValue** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (CustomFieldValue*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APICustomFieldValueProxyTypeConverter.h", 67, "APICustomFieldValueProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsCustomFieldValue();
		return;
	}


	/// <summary>
	/// Wraps a native CustomInitialColor in a new proxy and returns it typed as object, the return
	/// type shared by every Creator method here. MarshalAs U1 makes owned cross the native boundary
	/// as a single byte.
	/// </summary>
	internal unsafe static object CustomInitialColorProxy_CustomInitialColor_Creator(CustomInitialColor* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new CustomInitialColorProxy(pNativeObj, owned);
	}


	/// <summary>
	/// BoundingBoxXYZProxy supplies a native BoundedSpace through getNativeObjectAsBoundedSpace.
	/// The managed and native type names differ, but the null handling is the same.
	/// </summary>
	internal unsafe static void ConvertBoundedSpaceToNative(BoundingBoxXYZProxy managedObj, BoundedSpace** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (BoundedSpace*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\UtilityAPI\\inc\\APIBoundedSpaceProxyTypeConverter.h", 72, "APIBoundedSpaceProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsBoundedSpace();
		return;
	}


	/// <summary>
	/// RenderingSettingsProxy maps to a native GRenderSettings pointer via
	/// getNativeObjectAsGRenderSettings.
	/// </summary>
	internal unsafe static void ConvertRenderSettingsToNative(RenderingSettingsProxy managedObj, GRenderSettings** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (GRenderSettings*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GraphicsAPI\\inc\\APIGRenderSettingsProxyTypeConverter.h", 80, "APIGRenderSettingsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsGRenderSettings();
		return;
	}


	/// <summary>
	/// Pointer converter for ViewOrientation3D with the standard null handling.
	/// </summary>
	internal unsafe static void ConvertViewOrientation3DToNative(ViewOrientation3DProxy managedObj, ViewOrientation3D** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (ViewOrientation3D*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIViewOrientation3DProxyTypeConverter.h", 67, "APIViewOrientation3DProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsViewOrientation3D();
		return;
	}


	/// <summary>
	/// Passes owned through unchanged, so the caller decides whether the View3DProxy takes the
	/// native DBView3d.
	/// </summary>
	internal unsafe static object View3DProxy_DBView3d_Creator(DBView3d* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new View3DProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Builds a ViewDraftingProxy around a DBViewAnonDrafting pointer with the given owned flag.
	/// </summary>
	internal unsafe static object ViewDraftingProxy_DBViewAnonDrafting_Creator(DBViewAnonDrafting* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new ViewDraftingProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Pointer converter for Viewport; the pointer comes from getNativeObjectAsViewport.
	/// </summary>
	internal unsafe static void ConvertViewportToNative(ViewportProxy managedObj, Viewport** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (Viewport*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\RevitDBAPI\\inc\\APIViewportProxyTypeConverter.h", 76, "APIViewportProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsViewport();
		return;
	}


	/// <summary>
	/// Builds a ViewSheetProxy around a DBViewDrafting pointer with the given owned flag.
	/// </summary>
	internal unsafe static object ViewSheetProxy_DBViewDrafting_Creator(DBViewDrafting* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new ViewSheetProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Pointer converter for PlanViewRange with the standard null handling.
	/// </summary>
	internal unsafe static void ConvertPlanViewRangeToNative(PlanViewRangeProxy managedObj, PlanViewRange** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (PlanViewRange*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIPlanViewRangeProxyTypeConverter.h", 67, "APIPlanViewRangeProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsPlanViewRange();
		return;
	}


	/// <summary>
	/// Builds a ViewPlanProxy around a DBViewPlan pointer with the given owned flag.
	/// </summary>
	internal unsafe static object ViewPlanProxy_DBViewPlan_Creator(DBViewPlan* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new ViewPlanProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Pointer converter for ImageTypeOptions via getNativeObjectAsImageTypeOptions.
	/// </summary>
	internal unsafe static void ConvertImageTypeOptionsToNative(ImageTypeOptionsProxy managedObj, ImageTypeOptions** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (ImageTypeOptions*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIImageTypeOptionsProxyTypeConverter.h", 72, "APIImageTypeOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsImageTypeOptions();
		return;
	}


	/// <summary>
	/// Builds an ImageViewProxy around a DBViewRendering pointer with the given owned flag.
	/// </summary>
	internal unsafe static object ImageViewProxy_DBViewRendering_Creator(DBViewRendering* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new ImageViewProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Reads the 32 bits at nativeObj as an int and casts them to uint, which keeps the bit
	/// pattern: a stored 0xFF00FF00 reaches the ColorProxy constructor unchanged. Each call creates
	/// a new proxy, and managedObj is never set to null.
	/// </summary>
	internal unsafe static void ConvertColorToManaged(uint* nativeObj, ref ColorProxy managedObj)
	{
		managedObj = new ColorProxy((uint)(*(int*)nativeObj));
	}


	/// <summary>
	/// The colour travels by value as a uint, so there is no pointer to null out. A null proxy with
	/// UseNullPtr simply returns and *nativeObj keeps its prior value; any other option throws.
	/// convParam.Option is read whenever managedObj is null, so a null proxy here needs a non-null
	/// convParam.
	/// </summary>
	internal unsafe static void ConvertColorToNative(ColorProxy managedObj, uint* nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam.Option != ManagedProxyToNativeOption.UseNullPtr)
			{
				throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\UtilityAPI\\Source\\APIAColorProxyTypeConverter.h", 40, "APIAColorProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
			}
			return;
		}
		*nativeObj = (managedObj.getAColor());
		return;
	}


	/// <summary>
	/// Takes ownership as ConvertCustomFieldDataToManaged does. It reads the pointer in the
	/// record's first 8 bytes, zeroes that slot when the pointer was non-null, and builds the proxy
	/// with owned true.
	/// </summary>
	internal unsafe static void ConvertScheduleHeightsOnSheetToManaged(NativeRecord093* nativeObj, ref ScheduleHeightsOnSheetProxy managedObj)
	{
		ScheduleHeightsOnSheet* ptr = (ScheduleHeightsOnSheet*)(*(long*)nativeObj);
		if (ptr == null)
		{
			managedObj = null;
		}
		else
		{
			*(long*)nativeObj = 0L;
			managedObj = new ScheduleHeightsOnSheetProxy(ptr, true);
		}
	}


	/// <summary>
	/// Copies count 32-bit elements by computing a byte size of count times 4. Module1.ryk receives
	/// the destination, that size, the source and the same size again. Example: count 3 gives 12
	/// for both size arguments; count 0 gives 0.
	/// </summary>
	internal unsafe static void CopyUintBlock(void* toObj, void* fromObj, ulong count)
	{
		ulong byteCount = count * 4UL;
		Module1.ryk(toObj, byteCount, fromObj, byteCount);
	}


	/// <summary>
	/// Accepts an element count and a pointer and does nothing with either, so any values may be
	/// passed.
	/// </summary>
	internal unsafe static void NoOpCallback(ulong count, void* obj)
	{
	}


	/// <summary>
	/// Here the argument is the native pointer itself, not a handle holding one. Null gives a null
	/// proxy; otherwise a ScheduleDefinitionProxy borrows the ScheduleSchema with owned false.
	/// </summary>
	internal unsafe static void ConvertScheduleSchemaToManaged(ScheduleSchema* nativeObj, ref ScheduleDefinitionProxy managedObj)
	{
		if (nativeObj == null)
		{
			managedObj = null;
		}
		else
		{
			managedObj = new ScheduleDefinitionProxy(nativeObj, false);
		}
	}


	/// <summary>
	/// Pointer converter for ViewScheduleExportOptions with the standard null handling.
	/// </summary>
	internal unsafe static void ConvertViewScheduleExportOptionsToNative(ViewScheduleExportOptionsProxy managedObj, ViewScheduleExportOptions** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (ViewScheduleExportOptions*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIViewScheduleExportOptionsProxyTypeConverter.h", 67, "APIViewScheduleExportOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsViewScheduleExportOptions();
		return;
	}


	/// <summary>
	/// Runs Module1.smx, then releases a 40-byte block only when bit 0x1 of flags is set.
	/// </summary>
	internal unsafe static void* ReleaseScheduleHeightsOnSheet(ScheduleHeightsOnSheet* h, uint flags)
	{
		Module1.smx((void*)h);
		if ((flags & 1U) > 0U)
		{
			Module1.delete((void*)h, 40UL);
		}
		return (void*)h;
	}


	/// <summary>
	/// Builds a ViewScheduleProxy around a DBViewSchedule pointer with the given owned flag.
	/// </summary>
	internal unsafe static object ViewScheduleProxy_DBViewSchedule_Creator(DBViewSchedule* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new ViewScheduleProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Builds a ViewSectionProxy around a DBViewSection pointer with the given owned flag.
	/// </summary>
	internal unsafe static object ViewSectionProxy_DBViewSection_Creator(DBViewSection* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new ViewSectionProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Uses the same 40-byte size as ReleaseScheduleHeightsOnSheet, but its cleanup runs through
	/// Module1.smy.
	/// </summary>
	internal unsafe static void* ReleaseDatasmithRevitExporterOptions(DatasmithRevitExporterOptions* h, uint flags)
	{
		Module1.smy((void*)h);
		if ((flags & 1U) > 0U)
		{
			Module1.delete((void*)h, 40UL);
		}
		return (void*)h;
	}


	/// <summary>
	/// Wraps the native exporter options in a proxy; owned decides whether the proxy takes the
	/// object.
	/// </summary>
	internal unsafe static object DatasmithRevitExporterOptionsProxy_DatasmithRevitExporterOptions_Creator(DatasmithRevitExporterOptions* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new DatasmithRevitExporterOptionsProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Pointer converter for Leader; a non-null proxy supplies getNativeObjectAsLeader.
	/// </summary>
	internal unsafe static void ConvertLeaderToNative(LeaderProxy managedObj, Leader** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (Leader*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APILeaderProxyTypeConverter.h", 76, "APILeaderProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsLeader();
		return;
	}


	/// <summary>
	/// Builds a DatumPlaneProxy around the native DatumPlane with the given owned flag.
	/// </summary>
	internal unsafe static object DatumPlaneProxy_DatumPlane_Creator(DatumPlane* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new DatumPlaneProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Builds a DiameterDimensionGeometryOptionsProxy around the native options with the given
	/// owned flag.
	/// </summary>
	internal unsafe static object DiameterDimensionGeometryOptionsProxy_DiameterDimensionGeometryOptions_Creator(DiameterDimensionGeometryOptions* pNativeObj, [MarshalAs(UnmanagedType.U1)] bool owned)
	{
		return new DiameterDimensionGeometryOptionsProxy(pNativeObj, owned);
	}


	/// <summary>
	/// Pointer converter for FormatOptions with the standard null handling.
	/// </summary>
	internal unsafe static void ConvertFormatOptionsToNative(FormatOptionsProxy managedObj, FormatOptions** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (FormatOptions*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\UtilityAPI\\inc\\APIFormatOptionsProxyTypeConverter.h", 67, "APIFormatOptionsProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsFormatOptions();
		return;
	}


	/// <summary>
	/// Follows ReleaseCustomFieldData's two-flag scheme. Module1.tzw always runs. With bit 0x1 set,
	/// bit 0x4 chooses between delete with 80 bytes (bit set) and Module1.skh (bit clear). Example:
	/// flags 5 deletes and flags 1 calls skh.
	/// </summary>
	internal unsafe static void* ReleaseDimensionEqualityLabelFormatting(DimensionEqualityLabelFormatting* h, uint flags)
	{
		Module1.tzw((void*)h);
		if ((flags & 1U) > 0U)
		{
			if ((flags & 4U) == 0U)
			{
				Module1.skh((void*)h);
			}
			else
			{
				Module1.delete((void*)h, 80UL);
			}
		}
		return (void*)h;
	}


	/// <summary>
	/// Hands the conversion to Module1.ocz with the native pointer and the caller's reference.
	/// </summary>
	internal unsafe static void ConvertDimensionEqualityLabelFormattingToManaged(DimensionEqualityLabelFormatting* nativeObj, ref DimensionEqualityLabelFormattingProxy managedObj)
	{
		Module1.ocz(nativeObj, ref managedObj);
	}


	/// <summary>
	/// Pointer converter for DimensionEqualityLabelFormatting, the reverse of the method above.
	/// </summary>
	internal unsafe static void ConvertDimensionEqualityLabelFormattingToNative(DimensionEqualityLabelFormattingProxy managedObj, DimensionEqualityLabelFormatting** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (DimensionEqualityLabelFormatting*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\inc\\APIDimensionEqualityLabelFormattingProxyTypeConverter.h", 80, "APIDimensionEqualityLabelFormattingProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsDimensionEqualityLabelFormatting();
		return;
	}


	/// <summary>
	/// Const half of the GLine pair, laid out like the GNode pair. The pointer comes from
	/// getNativeObjectAsConstGLine.
	/// </summary>
	internal unsafe static void ConvertConstGLineToNative(LineProxy managedObj, GLine** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (GLine*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIGLineProxyTypeConverter.h", 96, "APIGLineProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsConstGLine();
		return;
	}


	/// <summary>
	/// Non-const half; the pointer comes from getNativeObjectAsGLine, and the null handling is
	/// identical to the const version.
	/// </summary>
	internal unsafe static void ConvertGLineToNative(LineProxy managedObj, GLine** nativeObj, ManagedProxyToNativeParameter convParam)
	{
		if (managedObj == null)
		{
			if (convParam != null)
			{
				if (convParam.Option == ManagedProxyToNativeOption.UseNullPtr)
				{
					*nativeObj = (GLine*)0L;
					return;
				}
			}
			else
			{
				return;
			}
			throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Foundation\\GeomUtilAPI\\inc\\APIGLineProxyTypeConverter.h", 115, "APIGLineProxyTypeConverter::ManagedToNative"), convParam.ArgName, convParam.ToString());
		}
		*nativeObj = managedObj.getNativeObjectAsGLine();
		return;
	}


	/// <summary>
	/// Zeroes the 8-byte slot and returns h; nothing it held is released.
	/// </summary>
	internal unsafe static PropertyHandleSlot* ClearPropertyHandle(PropertyHandleSlot* h)
	{
		*(long*)h = 0L;
		return h;
	}


	/// <summary>
	/// The parameter type is GLineHandle; the body does the same 8-byte zeroing as the other Clear
	/// methods.
	/// </summary>
	internal unsafe static GLineHandle* ClearImageHandle(GLineHandle* h)
	{
		*(long*)h = 0L;
		return h;
	}


	/// <summary>
	/// Writes zero into the first 64 bits of the TypeHandleSlot and returns the same pointer.
	/// </summary>
	internal unsafe static TypeHandleSlot* ClearTypeHandle(TypeHandleSlot* h)
	{
		*(long*)h = 0L;
		return h;
	}


	/// <summary>
	/// Writes zero into the first 64 bits of the UnitHandleSlot and returns the same pointer.
	/// </summary>
	internal unsafe static UnitHandleSlot* ClearUnitHandle(UnitHandleSlot* h)
	{
		*(long*)h = 0L;
		return h;
	}


	/// <summary>
	/// Zeroes the first 8 bytes of the ArrayHandleSlot. Elements the slot referred to are not
	/// touched.
	/// </summary>
	internal unsafe static ArrayHandleSlot* ClearArrayHandle(ArrayHandleSlot* h)
	{
		*(long*)h = 0L;
		return h;
	}
}
