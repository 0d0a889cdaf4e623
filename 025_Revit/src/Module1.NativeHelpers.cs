/*
 * Moves data between managed proxy objects and native memory by treating native handles, iterators
 * and pointer wrappers as raw 64-bit slots. Three external entry points supply block allocation,
 * block release and byte copies. The MoveRecords and MoveQwords helpers turn an element count into
 * a byte count before copying. Setter, cast and move helpers read or write only the first eight
 * bytes of a handle, and the move helpers clear the source slot so a single handle holds the
 * pointer afterwards. The Marshal methods hand each native object and a ref proxy slot to a
 * per-type converter, and the owner-tagged ones first turn a zero handle into a null proxy.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Electrical;
using Autodesk.Revit.Proxy.DB.Lighting;
using Autodesk.Revit.Proxy.DB.Structure;
using Autodesk.Revit.Proxy.UI;

internal partial class Module1
{
    /// <summary>
    /// Native routine that takes a single block pointer. FreeNativeAllocation hands it the block to
    /// release.
    /// </summary>
    [DllImport("*", EntryPoint = "??3@YAXPEAX_K@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void scs(void* p0);

    /// <summary>
    /// Native routine that returns a block for a byte count, a second ulong and a hint pointer.
    /// AllocateNativeNodes passes nodes times 16 as the count and 16 as the second value.
    /// </summary>
    [DllImport("*", EntryPoint = "??_U@YAPEAX_KAEBUnothrow_t@std@@@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* sct(ulong p0, ulong p1, void* p2);

    /// <summary>
    /// Standard C memmove copies p2 bytes from p1 to p0 and stays correct when the two ranges
    /// overlap, so records can shift inside one buffer. It returns the destination pointer, which
    /// the helpers below discard.
    /// </summary>
    [DllImport("*", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    /// <summary>
    /// Copies count records of 64 bytes each by scaling the count to bytes before calling memmove.
    /// For example, 3 records move 192 bytes, and a count of 0 moves nothing.
    /// </summary>
    internal static unsafe void MoveRecords64Bytes(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 64L));
    }

    /// <summary>
    /// Copies count four-byte elements, so 10 elements move 40 bytes.
    /// </summary>
    internal static unsafe void MoveRecords4Bytes(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 4L));
    }

    /// <summary>
    /// Copies count twelve-byte records, so 5 records move 60 bytes.
    /// </summary>
    internal static unsafe void MoveRecords12Bytes(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 12L));
    }

    /// <summary>
    /// Copies count forty-byte records, so 2 records move 80 bytes.
    /// </summary>
    internal static unsafe void MoveRecords40Bytes(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 40L));
    }

    /// <summary>
    /// Copies count sixteen-byte records, so 4 records move 64 bytes.
    /// </summary>
    internal static unsafe void MoveRecords16Bytes(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 16L));
    }

    /// <summary>
    /// Scales count eight-byte words to bytes and passes that one figure to ryk twice: once as the
    /// destination size and once as the source length. Destination size and amount moved are
    /// therefore equal here; 4 words give 32 for both.
    /// </summary>
    internal static unsafe void MoveQwordsWithScratchA(void* toObj, void* fromObj, ulong count)
    {
        // The count is converted once and reused for both ryk arguments, so the two sizes cannot
        // drift apart.
        ulong byteCount = count * 8L;
        ryk(toObj, byteCount, fromObj, byteCount);
    }

    /// <summary>
    /// Copies eight-byte words through memmove instead of ryk; 6 words move 48 bytes.
    /// </summary>
    internal static unsafe void MoveQwordsFlaggedA(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 8L));
    }

    /// <summary>
    /// Same body as MoveQwordsWithScratchA: the count times 8 goes to ryk as both the destination
    /// size and the source length.
    /// </summary>
    internal static unsafe void MoveQwordsWithScratchB(void* toObj, void* fromObj, ulong count)
    {
        ulong byteCount = count * 8L;
        ryk(toObj, byteCount, fromObj, byteCount);
    }

    /// <summary>
    /// Same eight-byte memmove as MoveQwordsFlaggedA.
    /// </summary>
    internal static unsafe void MoveQwordsFlaggedB(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 8L));
    }

    /// <summary>
    /// Same ryk call pattern as the A variant, with equal destination and source byte counts.
    /// </summary>
    internal static unsafe void MoveQwordsWithScratchC(void* toObj, void* fromObj, ulong count)
    {
        ulong byteCount = count * 8L;
        ryk(toObj, byteCount, fromObj, byteCount);
    }

    internal static unsafe void MoveQwordsFlaggedC(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 8L));
    }

    /// <summary>
    /// Same ryk call pattern as the A variant; 2 words give 16 bytes on each side.
    /// </summary>
    internal static unsafe void MoveQwordsWithScratchD(void* toObj, void* fromObj, ulong count)
    {
        ulong byteCount = count * 8L;
        ryk(toObj, byteCount, fromObj, byteCount);
    }

    internal static unsafe void MoveQwordsFlaggedD(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 8L));
    }

    /// <summary>
    /// Same ryk call pattern as the A variant.
    /// </summary>
    internal static unsafe void MoveQwordsWithScratchE(void* toObj, void* fromObj, ulong count)
    {
        ulong byteCount = count * 8L;
        ryk(toObj, byteCount, fromObj, byteCount);
    }

    internal static unsafe void MoveQwordsFlaggedE(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 8L));
    }

    /// <summary>
    /// Same ryk call pattern as the A variant.
    /// </summary>
    internal static unsafe void MoveQwordsWithScratchF(void* toObj, void* fromObj, ulong count)
    {
        ulong byteCount = count * 8L;
        ryk(toObj, byteCount, fromObj, byteCount);
    }

    internal static unsafe void MoveQwordsFlaggedF(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 8L));
    }

    /// <summary>
    /// Copies count ninety-six-byte records, so 2 records move 192 bytes.
    /// </summary>
    internal static unsafe void MoveRecords96Bytes(void* toObj, void* fromObj, ulong count, [MarshalAs(UnmanagedType.U1)] bool __unnamed003)
    {
        memmove(toObj, fromObj, (ulong)((long)count * 96L));
    }

    /// <summary>
    /// Writes the address _Ptr as a 64-bit integer into the first eight bytes of h and returns h,
    /// so the call can sit inside an expression. A null _Ptr stores 0. The Set helpers that follow
    /// use the same store-and-return pattern for their own pointee types.
    /// </summary>
    internal static unsafe NativeStd70.ElementPointerWrapper* SetPointerWrapperElement(NativeStd70.ElementPointerWrapper* h, SchedulableField* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ScheduleFilterPointerWrapper* SetPointerWrapperScheduleFilter(NativeStd70.ScheduleFilterPointerWrapper* h, ScheduleFilter* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ScheduleSortGroupFieldPointerWrapper* SetPointerWrapperSortGroup(NativeStd70.ScheduleSortGroupFieldPointerWrapper* h, ScheduleSortGroupField* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ScheduleFieldIdPointerWrapper* SetPointerWrapperFieldId(NativeStd70.ScheduleFieldIdPointerWrapper* h, ScheduleFieldId* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.TableCellParameterPointerWrapper* SetPointerWrapperTableCell(NativeStd70.TableCellParameterPointerWrapper* h, TableCellCombinedParameterData* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    /// <summary>
    /// The stored address points at an enum value, not at an object, so readers dereference it to
    /// get the enum itself.
    /// </summary>
    internal static unsafe NativeStd70.BrowserTabTypePointerWrapper* SetPointerWrapperBrowserTab(NativeStd70.BrowserTabTypePointerWrapper* h, ProjectBrowserTabType.Enum* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    /// <summary>
    /// Stores the string's address and does not copy the string, so the AString must stay alive
    /// while the wrapper is used.
    /// </summary>
    internal static unsafe NativeStd70.StringPointerWrapper* SetPointerWrapperString(NativeStd70.StringPointerWrapper* h, AString* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ElementPointerWrapperB* SetPointerWrapperElementB(NativeStd70.ElementPointerWrapperB* h, NativeRecord015* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe void ResetNativeHandleA(NativeCore.NativeHandleA* h) { }

    internal static unsafe void ResetNativeHandleB(NativeCore.NativeHandleB* h) { }

    /// <summary>
    /// Passes h to rqj reinterpreted as the handle type. Since the cast does not move anything, rqj
    /// initialises the iterator's own storage in place before h is returned.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorA* InitNativeIteratorA(NativeStd.NativeIteratorA* h)
    {
        rqj((NativeStd.NativeIteratorAHandle*)h);
        return h;
    }

    /// <summary>
    /// Loads the node pointer held in the first eight bytes of h and adds 32 to reach the element
    /// slot inside that node. A node at 4096 gives an Element** of 4128. A zeroed iterator yields
    /// address 32, so h must hold a real node first.
    /// </summary>
    internal static unsafe Element** NativeIteratorAHead(NativeStd.NativeIteratorA* h) => (Element**)((long)(*(ulong*)h) + 32L);

    /// <summary>
    /// Puts a zero node pointer in the handle, which NativeIteratorAEquals then treats as equal to
    /// any other zeroed iterator.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorAHandle* ResetIteratorAHandle(NativeStd.NativeIteratorAHandle* h)
    {
        *(long*)h = 0L;
        return h;
    }

    internal static unsafe void ResetNativeHandleC(NativeCore.NativeHandleC* h) { }

    internal static unsafe void ResetNativeHandleD(NativeCore.NativeHandleD* h) { }

    /// <summary>
    /// Initialises the B iterator in place through rqn, mirroring InitNativeIteratorA.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorB* InitNativeIteratorB(NativeStd.NativeIteratorB* h)
    {
        rqn((NativeStd.NativeIteratorBHandle*)h);
        return h;
    }

    /// <summary>
    /// Uses the same 32-byte offset as NativeIteratorAHead but types the slot as
    /// HostOrLinkElementId; a node at 8192 gives 8224.
    /// </summary>
    internal static unsafe HostOrLinkElementId* NativeIteratorBHead(NativeStd.NativeIteratorB* h) => (HostOrLinkElementId*)((long)(*(ulong*)h) + 32L);

    /// <summary>
    /// Zeroes the B handle's node pointer and returns it.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorBHandle* ResetIteratorBHandle(NativeStd.NativeIteratorBHandle* h)
    {
        *(long*)h = 0L;
        return h;
    }

    /// <summary>
    /// The stored value is the address of a pointer slot, ExternalDataManagerTool**, rather than
    /// the tool itself, so readers must dereference twice to reach the tool.
    /// </summary>
    internal static unsafe NativeStd70.ExternalDataToolPointerWrapper* SetExternalDataToolPointer(NativeStd70.ExternalDataToolPointerWrapper* h, ExternalDataManagerTool** _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    /// <summary>
    /// As with the tool wrapper, this stores a pointer-to-pointer, so the item is two dereferences
    /// away.
    /// </summary>
    internal static unsafe NativeStd70.ExternalDataItemPointerWrapper* SetExternalDataItemPointer(NativeStd70.ExternalDataItemPointerWrapper* h, ExternalDataManagerDataItem** _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.LongPointerWrapper* SetLongPointer(NativeStd70.LongPointerWrapper* h, long* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    /// <summary>
    /// Stores the address of a CustomFieldGraphics pointer slot, one level of indirection above the
    /// graphics object.
    /// </summary>
    internal static unsafe NativeStd70.CustomFieldGraphicsPointerWrapper* SetCustomFieldGraphicsPointer(NativeStd70.CustomFieldGraphicsPointerWrapper* h, CustomFieldGraphics** _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.CustomFieldValuePointerWrapper* SetCustomFieldValuePointer(NativeStd70.CustomFieldValuePointerWrapper* h, CustomFieldValue** _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.CustomFieldRowPointerWrapper* SetCustomFieldRowPointer(NativeStd70.CustomFieldRowPointerWrapper* h, CustomFieldOneRowDataHandle* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ToleranceParamPointerWrapper* SetToleranceParamPointer(NativeStd70.ToleranceParamPointerWrapper* h, ToleranceParam** _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    /// <summary>
    /// Stores a GCurve** slot address, so replacing the curve in that slot is visible through the
    /// wrapper without rewriting it.
    /// </summary>
    internal static unsafe NativeStd70.CurvePointerWrapper* SetCurvePointer(NativeStd70.CurvePointerWrapper* h, GCurve** _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.CurveLoopPointerWrapper* SetCurveLoopPointer(NativeStd70.CurveLoopPointerWrapper* h, CurveLoopHandle* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ExternalDataCommandPointerWrapper* SetExternalDataCommandPointer(NativeStd70.ExternalDataCommandPointerWrapper* h, ExternalDataManagerCommand* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    /// <summary>
    /// The server is reached through a pointer-to-pointer, like the other external data wrappers
    /// with double indirection.
    /// </summary>
    internal static unsafe NativeStd70.ExternalDataServerPointerWrapper* SetExternalDataServerPointer(NativeStd70.ExternalDataServerPointerWrapper* h, IExternalDataManagerServer** _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ExternalDataCommandIdPointerWrapper* SetExternalDataCommandIdPointer(NativeStd70.ExternalDataCommandIdPointerWrapper* h, ExternalDataManagerCommandId* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.LabelFormattingPointerWrapper* SetLabelFormattingPointer(NativeStd70.LabelFormattingPointerWrapper* h, DimensionEqualityLabelFormatting* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.CurveRefPointerWrapper* SetCurveRefPointer(NativeStd70.CurveRefPointerWrapper* h, CurveHandle* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.PlanViewRangeErrorPointerWrapper* SetPlanViewRangeErrorPointer(NativeStd70.PlanViewRangeErrorPointerWrapper* h, PlanViewRangeError.Enum* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.CurveRefPointerWrapperB* SetCurveRefPointerB(NativeStd70.CurveRefPointerWrapperB* h, CurveRefHandle* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.CurveLoopRefPointerWrapper* SetCurveLoopRefPointer(NativeStd70.CurveLoopRefPointerWrapper* h, NativeRecord095* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ForgeTypeIdPointerWrapper* SetForgeTypeIdPointer(NativeStd70.ForgeTypeIdPointerWrapper* h, ForgeTypeId* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    /// <summary>
    /// Holds the address of a CurveElem pointer slot rather than the element.
    /// </summary>
    internal static unsafe NativeStd70.CurveElemPointerWrapper* SetCurveElemPointer(NativeStd70.CurveElemPointerWrapper* h, CurveElem** _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.PickPointerWrapper* SetPickPointer(NativeStd70.PickPointerWrapper* h, NativeRecord056* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.DoublePointerWrapper* SetDoublePointer(NativeStd70.DoublePointerWrapper* h, double* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.FolderItemPointerWrapper* SetFolderItemPointer(NativeStd70.FolderItemPointerWrapper* h, FolderItemInfo* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.ElementIdPointerWrapper* SetElementIdPointer(NativeStd70.ElementIdPointerWrapper* h, ElementId* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    internal static unsafe NativeStd70.XyzPointerWrapper* SetXyzPointer(NativeStd70.XyzPointerWrapper* h, XYZUtils.XYZ* _Ptr)
    {
        *(long*)h = (long)_Ptr;
        return h;
    }

    /// <summary>
    /// Reinterprets the allocator reference as a node-pointer array; no memory is read or written.
    /// </summary>
    internal static unsafe NativeStd.NativeNode** CastNativeNodeArray(NativeCore.NativeAllocatorRef* h) => (NativeStd.NativeNode**)h;

    /// <summary>
    /// Returns block p to native memory through scs.
    /// </summary>
    internal static unsafe void FreeNativeAllocation(NativeCore.NativeAllocator* h, void* p, ulong __unnamed001)
    {
        scs(p);
    }

    /// <summary>
    /// Asks sct for nObjects nodes of 16 bytes each, passes 16 as the second argument and forwards
    /// hint. For example, 5 nodes request 80 bytes, and the returned block is cast straight to the
    /// node type.
    /// </summary>
    internal static unsafe NativeStd.NativeNode* AllocateNativeNodes(NativeCore.NativeAllocator* h, ulong nObjects, void* hint)
    {
        return (NativeStd.NativeNode*)sct(nObjects * 16uL, 16uL, hint);
    }

    internal static unsafe NativeBucketHandle* CastNativeBucketHandle(NativeStd.NativeBucket* h) => (NativeBucketHandle*)h;

    /// <summary>
    /// Stores the curve address in the handle's first eight bytes and returns the handle.
    /// </summary>
    internal static unsafe GCurveHandle* SetGCurveHandle(GCurveHandle* h, GCurve* p)
    {
        *(long*)h = (long)p;
        return h;
    }

    /// <summary>
    /// Reads the first eight bytes of h as the node pointer. The Alt and B source helpers below all
    /// route through this one read.
    /// </summary>
    internal static unsafe NativeStd.NativeNodePtrA* GetNativeSourceA(NativeCore.NativeSourceA* h) => (NativeStd.NativeNodePtrA*)(*(long*)h);

    internal static unsafe NativeStd.NativeNodePtrA* GetNativeSourceAAlt(NativeCore.NativeSourceA* h) => (NativeStd.NativeNodePtrA*)GetNativeSourceA(h);

    internal static unsafe NativeStd.NativeListA* CastNativeTreeA(NativeStd.NativeTreeA* h) => (NativeStd.NativeListA*)h;

    internal static unsafe NativeTreeHandle* CastNativeTreeHandle(NativeStd.NativeTreeA* h) => (NativeTreeHandle*)h;

    /// <summary>
    /// Copies the tree's first eight bytes, its node pointer, into the iterator, so n starts at
    /// that node; n is returned for chaining.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorA* CopyNativeTreeA(NativeStd.NativeTreeA* h, NativeStd.NativeIteratorA* n)
    {
        *(long*)n = *(long*)h;
        return n;
    }

    /// <summary>
    /// Reinterprets the B source as an A source so both share GetNativeSourceA's single read.
    /// </summary>
    internal static unsafe NativeStd.NativeNodePtrB* GetNativeSourceB(NativeCore.NativeSourceB* h) => (NativeStd.NativeNodePtrB*)GetNativeSourceA((NativeCore.NativeSourceA*)h);

    internal static unsafe NativeStd.NativeNodePtrB* GetNativeSourceBAlt(NativeCore.NativeSourceB* h) => (NativeStd.NativeNodePtrB*)GetNativeSourceA((NativeCore.NativeSourceA*)h);

    internal static unsafe NativeStd.NativeListB* CastNativeListA(NativeStd.NativeTreeB* h) => (NativeStd.NativeListB*)h;

    internal static unsafe NativeListHandle* CastNativeListHandle(NativeStd.NativeTreeB* h) => (NativeListHandle*)h;

    /// <summary>
    /// Copies the B tree's node pointer into n, as CopyNativeTreeA does for A trees.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorB* CopyNativeTreeB(NativeStd.NativeTreeB* h, NativeStd.NativeIteratorB* n)
    {
        *(long*)n = *(long*)h;
        return n;
    }

    /// <summary>
    /// Stores the row data address in the handle; MoveAssignCustomFieldRowHandle later transfers
    /// it.
    /// </summary>
    internal static unsafe CustomFieldOneRowDataHandle* SetCustomFieldRowHandle(CustomFieldOneRowDataHandle* h, CustomFieldOneRowData* p)
    {
        *(long*)h = (long)p;
        return h;
    }

    internal static unsafe CurveLoopHandle* SetCurveLoopHandle(CurveLoopHandle* h, CurveLoop* p)
    {
        *(long*)h = (long)p;
        return h;
    }

    /// <summary>
    /// Stores the Pick address in the record's first eight bytes; MoveAssignPickHandle moves it out
    /// later.
    /// </summary>
    internal static unsafe NativeRecord056* SetPickHandle(NativeRecord056* h, Pick* p)
    {
        *(long*)h = (long)p;
        return h;
    }

    /// <summary>
    /// Lets rqs initialise the iterator storage in place, viewed as an element list, then returns
    /// h.
    /// </summary>
    internal static unsafe NativeStd.NativeElementIterator* InitNativeElementList(NativeStd.NativeElementIterator* h)
    {
        rqs((NativeStd.NativeElementList*)h);
        return h;
    }

    /// <summary>
    /// Reads the node pointer from h and steps 32 bytes in to the ElementId slot; a node at 1024
    /// gives 1056.
    /// </summary>
    internal static unsafe ElementId* NativeElementListHead(NativeStd.NativeElementIterator* h) => (ElementId*)((long)(*(ulong*)h) + 32L);

    /// <summary>
    /// Starts n at the map's node by copying the map's first eight bytes.
    /// </summary>
    internal static unsafe NativeStd.NativeElementIterator* CopyNativeElementMap(NativeStd.NativeElementMap* h, NativeStd.NativeElementIterator* n)
    {
        *(long*)n = *(long*)h;
        return n;
    }

    /// <summary>
    /// Points the iterator at node by storing its address and returns the iterator.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorA* InitNativeNodeA(NativeStd.NativeIteratorA* h, NativeStd.NativeNodeA* node, NativeStd.NativeListA* list)
    {
        *(long*)h = (long)node;
        return h;
    }

    internal static unsafe NativeStd.NativeIteratorB* InitNativeNodeB(NativeStd.NativeIteratorB* h, NativeStd.NativeNodeB* node, NativeStd.NativeListB* list)
    {
        *(long*)h = (long)node;
        return h;
    }

    /// <summary>
    /// Two iterators are equal exactly when their first eight bytes hold the same node pointer. The
    /// comparison looks at nothing else.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NativeIteratorAEquals(NativeStd.NativeIteratorA* h, NativeStd.NativeIteratorA* _Right)
    {
        return *(long*)h == *(long*)_Right;
    }

    /// <summary>
    /// Stores _Pnode as the handle's node pointer and returns the handle.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorAHandle* InitIteratorAHandle(NativeStd.NativeIteratorAHandle* h, NativeStd.NativeNodeA* _Pnode, NativeStd.NativeListA* _Plist)
    {
        *(long*)h = (long)_Pnode;
        return h;
    }

    /// <summary>
    /// Compares B iterators by their stored node pointer alone, like NativeIteratorAEquals.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NativeIteratorBEquals(NativeStd.NativeIteratorB* h, NativeStd.NativeIteratorB* _Right)
    {
        return *(long*)h == *(long*)_Right;
    }

    internal static unsafe NativeStd.NativeIteratorBHandle* InitIteratorBHandle(NativeStd.NativeIteratorBHandle* h, NativeStd.NativeNodeB* _Pnode, NativeStd.NativeListB* _Plist)
    {
        *(long*)h = (long)_Pnode;
        return h;
    }

    /// <summary>
    /// Pure reinterpretation of the bucket reference; the returned address equals h.
    /// </summary>
    internal static unsafe NativeBucketHandle* CastNativeBucketRef(NativeStd.NativeBucketRef* h) => (NativeBucketHandle*)h;

    internal static unsafe NativeTreeHandle* CastNativeBucketIterator(NativeStd.NativeBucketIterator* h) => (NativeTreeHandle*)h;

    internal static unsafe NativeStd.NativeListA* CastNativeTreeAAlt(NativeStd.NativeTreeA* h) => (NativeStd.NativeListA*)h;

    /// <summary>
    /// Same node-pointer copy as CopyNativeTreeA.
    /// </summary>
    internal static unsafe NativeStd.NativeIteratorA* CopyNativeTreeAAlt(NativeStd.NativeTreeA* h, NativeStd.NativeIteratorA* n)
    {
        *(long*)n = *(long*)h;
        return n;
    }

    internal static unsafe NativeListHandle* CastNativeBucketIteratorB(NativeStd.NativeBucketIteratorB* h) => (NativeListHandle*)h;

    internal static unsafe NativeStd.NativeListB* CastNativeListAAlt(NativeStd.NativeTreeB* h) => (NativeStd.NativeListB*)h;

    internal static unsafe NativeStd.NativeIteratorB* CopyNativeTreeBAlt(NativeStd.NativeTreeB* h, NativeStd.NativeIteratorB* n)
    {
        *(long*)n = *(long*)h;
        return n;
    }

    /// <summary>
    /// Goes through CastNativeBucketRef, which is also a pure reinterpretation, so the result is h
    /// as an address.
    /// </summary>
    internal static unsafe NativeBucketHandle* CastNativeBucketAlt(NativeStd.NativeBucket* h) => (NativeBucketHandle*)CastNativeBucketRef((NativeStd.NativeBucketRef*)h);

    /// <summary>
    /// Transfers the curve pointer from o to h by reading o, zeroing o and then writing h. Reading
    /// before zeroing keeps self-assignment intact: if h and o are the same slot holding P, the
    /// slot is cleared and then set back to P. Afterwards o holds 0, so only h refers to the curve.
    /// </summary>
    internal static unsafe GCurveHandle* MoveAssignGCurveHandle(GCurveHandle* h, GCurveHandle* o)
    {
        GCurve* ptr = null;
        ptr = (GCurve*)(*(long*)o);
        *(long*)o = 0L;
        *(long*)h = (long)ptr;
        return h;
    }

    /// <summary>
    /// Same read, clear and store order as MoveAssignGCurveHandle. o ends at 0 and h receives the
    /// row data pointer.
    /// </summary>
    internal static unsafe CustomFieldOneRowDataHandle* MoveAssignCustomFieldRowHandle(CustomFieldOneRowDataHandle* h, CustomFieldOneRowDataHandle* o)
    {
        CustomFieldOneRowData* ptr = null;
        ptr = (CustomFieldOneRowData*)(*(long*)o);
        *(long*)o = 0L;
        *(long*)h = (long)ptr;
        return h;
    }

    /// <summary>
    /// Moves the CurveLoop pointer with the same ordering, which also keeps a move onto the same
    /// slot harmless.
    /// </summary>
    internal static unsafe CurveLoopHandle* MoveAssignCurveLoopHandle(CurveLoopHandle* h, CurveLoopHandle* o)
    {
        CurveLoop* ptr = null;
        ptr = (CurveLoop*)(*(long*)o);
        *(long*)o = 0L;
        *(long*)h = (long)ptr;
        return h;
    }

    /// <summary>
    /// Moves the GLine pointer from o to h and leaves o zeroed.
    /// </summary>
    internal static unsafe GLineHandle* MoveAssignGLineHandle(GLineHandle* h, GLineHandle* o)
    {
        GLine* ptr = null;
        ptr = (GLine*)(*(long*)o);
        *(long*)o = 0L;
        *(long*)h = (long)ptr;
        return h;
    }

    /// <summary>
    /// Moves the Pick pointer from o into h in the same read, clear, store order.
    /// </summary>
    internal static unsafe NativeRecord056* MoveAssignPickHandle(NativeRecord056* h, NativeRecord056* o)
    {
        Pick* ptr = null;
        ptr = (Pick*)(*(long*)o);
        *(long*)o = 0L;
        *(long*)h = (long)ptr;
        return h;
    }

    /// <summary>
    /// Forwards the managed callback, the native pointer slot and the conversion settings to ntt.
    /// </summary>
    internal static unsafe void MarshalAnalyticalCallbackToNative(ref IAnalyticalAutomationCallbackBase managedObj, IAnalyticalAutomationCallback** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_interface __unnamed003)
    {
        ntt(managedObj, nativeObj, convParam);
    }

    /// <summary>
    /// Returns t unchanged; the result is the same address that was passed in.
    /// </summary>
    internal static unsafe ElementId* IdentityElementId(ElementId* t) => t;

    internal static unsafe bool* IdentityBoolPointer(bool* _Arg) => _Arg;

    /// <summary>
    /// Passes the reference proxy, the Pick** destination and the conversion settings to aarv.
    /// </summary>
    internal static unsafe void MarshalReferenceToNative(ref ReferenceProxy managedObj, Pick** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        aarv(managedObj, nativeObj, convParam);
    }

    /// <summary>
    /// Converts the folder item through nws, which writes into managedObj by reference.
    /// </summary>
    internal static unsafe void MarshalFolderItemToManaged(FolderItemInfo* nativeObj, ref FolderItemInfoProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nws(nativeObj, ref managedObj);
    }

    internal static unsafe double* IdentityDoublePointer(double* t) => t;

    /// <summary>
    /// Converts the Pick record to a reference proxy via nuv.
    /// </summary>
    internal static unsafe void MarshalReferenceToManaged(NativeRecord056* nativeObj, ref ReferenceProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nuv(nativeObj, ref managedObj);
    }

    internal static unsafe GCurve* IdentityGCurve(GCurve* t) => t;

    /// <summary>
    /// Delegates the area load boundary conversion to nvu.
    /// </summary>
    internal static unsafe void MarshalAreaLoadBoundaryToManaged(AreaBoundaryHandle* nativeObj, ref AreaBasedLoadBoundaryLineDataProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nvu(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Reports whether the handle's stored pointer is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullCustomFieldPointer(CustomFieldPropertiesHandle* x, void* __unnamed001)
    {
        return *(long*)x == 0L;
    }

    /// <summary>
    /// Dereferences the handle first and passes the stored pointer, cast back to the handle type,
    /// to the converter. The other Marshal helpers instead pass the handle itself.
    /// </summary>
    internal static unsafe void MarshalCustomFieldPropertiesToManaged(CustomFieldPropertiesHandle* nativeObj, ref ICustomFieldPropertiesBase managedObj, _api_proxytype_tag_interface __unnamed002)
    {
        ConvertCustomFieldPropertiesToManaged((CustomFieldPropertiesHandle*)(*(long*)nativeObj), ref managedObj);
    }

    internal static unsafe ForgeTypeId* IdentityForgeTypeId(ForgeTypeId* t) => t;

    /// <summary>
    /// Converts the ForgeTypeId through nyn into the ref proxy.
    /// </summary>
    internal static unsafe void MarshalForgeTypeIdToManaged(ForgeTypeId* nativeObj, ref ForgeTypeIdProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nyn(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Owner-tagged: a zero stored pointer produces a null proxy and nzl is skipped, so nzl only
    /// ever sees a populated handle.
    /// </summary>
    internal static unsafe void MarshalScheduleItemToManaged(NativeRecord095* nativeObj, ref ScheduleItemProxy managedObj, _api_proxytype_tag_owner __unnamed002)
    {
        if (*(long*)nativeObj == 0L)
        {
            managedObj = null;
            return;
        }
        nzl(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Sends the geometry proxy through ConvertConstGNodeToNative, which fills the GNode** slot.
    /// </summary>
    internal static unsafe void MarshalGeometryObjectToNative(ref GeometryObjectProxy managedObj, GNode** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        ConvertConstGNodeToNative(managedObj, nativeObj, convParam);
    }

    internal static unsafe GNode* IdentityGNode(GNode* t) => t;

    /// <summary>
    /// Converts the bounding box handle through oak.
    /// </summary>
    internal static unsafe void MarshalBoundingBoxToManaged(BoundingBoxHandle* nativeObj, ref BoundingBoxXYZProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        oak(nativeObj, ref managedObj);
    }

    /// <summary>
    /// True when the flag handle's first eight bytes are zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNullFlagPointer(NativeFlagHandleB* x, void* __unnamed001)
    {
        return *(long*)x == 0L;
    }

    /// <summary>
    /// Reads the native enum as a 32-bit int and casts it to the proxy enum, so both enums need
    /// matching numeric values. C# enum casts do not validate, so an unlisted value arrives as an
    /// unnamed proxy value rather than an error.
    /// </summary>
    internal static unsafe void MarshalPlanViewRangeErrorToManaged(PlanViewRangeError.Enum* nativeObj, ref PlanViewRangeErrorProxy managedObj, _api_proxytype_tag_enum __unnamed002)
    {
        managedObj = (PlanViewRangeErrorProxy)(*(int*)nativeObj);
    }

    internal static unsafe NativeStd.NativeArg* IdentityNativeArg(NativeStd.NativeArg* _Arg) => _Arg;

    /// <summary>
    /// Delegates to ConvertScheduleHeightsOnSheetToManaged.
    /// </summary>
    internal static unsafe void MarshalScheduleHeightsToManaged(NativeRecord093* nativeObj, ref ScheduleHeightsOnSheetProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ConvertScheduleHeightsOnSheetToManaged(nativeObj, ref managedObj);
    }

    /// <summary>
    /// A zero curve handle yields a null CurveProxy. Otherwise nyd converts the handle.
    /// </summary>
    internal static unsafe void MarshalCurveToManaged(CurveHandle* nativeObj, ref CurveProxy managedObj, _api_proxytype_tag_owner __unnamed002)
    {
        if (*(long*)nativeObj == 0L)
        {
            managedObj = null;
            return;
        }
        nyd(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Converts the leader record through ock.
    /// </summary>
    internal static unsafe void MarshalLeaderToManaged(NativeRecord007* nativeObj, ref LeaderProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ock(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Writes the native line into the GLine** slot via ConvertGLineToNative.
    /// </summary>
    internal static unsafe void MarshalLineToNative(ref LineProxy managedObj, GLine** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        ConvertGLineToNative(managedObj, nativeObj, convParam);
    }

    internal static unsafe void MarshalLinearDimensionOptionsToManaged(NativeRecord023* nativeObj, ref LinearDimensionGeometryOptionsProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ode(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Passes the arc proxy to aaru, which targets a GArcValue** slot.
    /// </summary>
    internal static unsafe void MarshalArcToNative(ref ArcProxy managedObj, GArcValue** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        aaru(managedObj, nativeObj, convParam);
    }

    internal static unsafe void MarshalAngularDimensionOptionsToManaged(AngularDimensionOptionsHandle* nativeObj, ref AngularDimensionGeometryOptionsProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nvc(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Converts radial dimension options through odf.
    /// </summary>
    internal static unsafe void MarshalRadialDimensionOptionsToManaged(NativeRecord075* nativeObj, ref RadialDimensionGeometryOptionsProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        odf(nativeObj, ref managedObj);
    }

    internal static unsafe void MarshalDiameterDimensionOptionsToManaged(DiameterDimensionOptionsHandle* nativeObj, ref DiameterDimensionGeometryOptionsProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ocr(nativeObj, ref managedObj);
    }

    internal static unsafe void MarshalArcLengthOptionsToManaged(ArcLengthOptionsHandle* nativeObj, ref ArcLengthDimensionGeometryOptionsProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nvq(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Builds a GeometryObjectProxy from a curve reference handle via nzj.
    /// </summary>
    internal static unsafe void MarshalGeometryObjectToManaged(CurveRefHandle* nativeObj, ref GeometryObjectProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nzj(nativeObj, ref managedObj);
    }

    internal static unsafe void MarshalLabelFormattingToManaged(DimensionEqualityLabelFormatting* nativeObj, ref DimensionEqualityLabelFormattingProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ocz(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Paired with MarshalLabelFormattingToManaged, so label formatting can travel in both
    /// directions.
    /// </summary>
    internal static unsafe void MarshalLabelFormattingToNative(ref DimensionEqualityLabelFormattingProxy managedObj, DimensionEqualityLabelFormatting** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        ConvertDimensionEqualityLabelFormattingToNative(managedObj, nativeObj, convParam);
    }

    internal static unsafe DimensionEqualityLabelFormatting* IdentityLabelFormatting(DimensionEqualityLabelFormatting* t) => t;

    internal static unsafe void MarshalTransformToManaged(NativeRecord130* nativeObj, ref TransformProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        oew(nativeObj, ref managedObj);
    }

    internal static unsafe ExternalDataManagerCommandId* IdentityExternalDataCommandId(ExternalDataManagerCommandId* t) => t;

    /// <summary>
    /// Converts the native server interface pointer to its managed base through ofu.
    /// </summary>
    internal static unsafe void MarshalExternalDataServerToManaged(IExternalDataManagerServer* nativeObj, ref IExternalDataManagerServerBase managedObj, _api_proxytype_tag_interface __unnamed002)
    {
        ofu(nativeObj, ref managedObj);
    }

    internal static unsafe void MarshalExternalDataCommandToManaged(ExternalDataManagerCommand* nativeObj, ref ExternalDataManagerCommandProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ofd(nativeObj, ref managedObj);
    }

    /// <summary>
    /// A zero curve loop handle yields a null proxy; a populated one goes to nwg.
    /// </summary>
    internal static unsafe void MarshalCurveLoopToManaged(CurveLoopHandle* nativeObj, ref CurveLoopProxy managedObj, _api_proxytype_tag_owner __unnamed002)
    {
        if (*(long*)nativeObj == 0L)
        {
            managedObj = null;
            return;
        }
        nwg(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Fills the ToleranceParam** slot through ConvertToleranceParamToNative using convParam.
    /// </summary>
    internal static unsafe void MarshalToleranceParamToNative(ref ToleranceParamProxy managedObj, ToleranceParam** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        ConvertToleranceParamToNative(managedObj, nativeObj, convParam);
    }

    internal static unsafe ToleranceParam* IdentityToleranceParam(ToleranceParam* t) => t;

    /// <summary>
    /// Passes the raw GCurve to the nyd overload directly. There is no zero check here, unlike
    /// MarshalCurveToManaged on a handle.
    /// </summary>
    internal static unsafe void MarshalCurveToManagedAlt(GCurve* nativeObj, ref CurveProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nyd(nativeObj, ref managedObj);
    }

    internal static unsafe void MarshalToleranceParamToManaged(ToleranceParam* nativeObj, ref ToleranceParamProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ohu(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Owner-tagged like the other handle marshals: a zero row handle becomes a null proxy before
    /// the converter runs.
    /// </summary>
    internal static unsafe void MarshalCustomFieldRowToManaged(CustomFieldOneRowDataHandle* nativeObj, ref CustomFieldOneRowDataProxy managedObj, _api_proxytype_tag_owner __unnamed002)
    {
        if (*(long*)nativeObj == 0L)
        {
            managedObj = null;
            return;
        }
        ConvertCustomFieldOneRowDataToManaged(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Writes the native value into the CustomFieldValue** slot.
    /// </summary>
    internal static unsafe void MarshalCustomFieldValueToNative(ref CustomFieldValueProxy managedObj, CustomFieldValue** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        ConvertCustomFieldValueToNative(managedObj, nativeObj, convParam);
    }

    internal static unsafe CustomFieldValue* IdentityCustomFieldValue(CustomFieldValue* t) => t;

    internal static unsafe void MarshalCustomFieldGraphicsToNative(ref CustomFieldGraphicsProxy managedObj, CustomFieldGraphics** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        ConvertCustomFieldGraphicsToNative(managedObj, nativeObj, convParam);
    }

    internal static unsafe CustomFieldGraphics* IdentityCustomFieldGraphics(CustomFieldGraphics* t) => t;

    /// <summary>
    /// Converts a managed row back to native, the reverse of MarshalCustomFieldRowToManaged.
    /// </summary>
    internal static unsafe void MarshalCustomFieldRowToNative(ref CustomFieldOneRowDataProxy managedObj, CustomFieldOneRowData** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        ConvertCustomFieldOneRowDataToNative(managedObj, nativeObj, convParam);
    }

    /// <summary>
    /// Converts the native field value through oad.
    /// </summary>
    internal static unsafe void MarshalCustomFieldValueToManaged(CustomFieldValue* nativeObj, ref CustomFieldValueProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        oad(nativeObj, ref managedObj);
    }

    internal static unsafe void MarshalCustomFieldGraphicsToManaged(CustomFieldGraphics* nativeObj, ref CustomFieldGraphicsProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        nyy(nativeObj, ref managedObj);
    }

    internal static unsafe ExternalDataManagerDataItem* IdentityExternalDataItem(ExternalDataManagerDataItem* t) => t;

    internal static unsafe ExternalDataManagerTool* IdentityExternalDataTool(ExternalDataManagerTool* t) => t;

    /// <summary>
    /// Converts the data item through ofg.
    /// </summary>
    internal static unsafe void MarshalExternalDataItemToManaged(ExternalDataManagerDataItem* nativeObj, ref ExternalDataManagerDataItemProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ofg(nativeObj, ref managedObj);
    }

    internal static unsafe long* IdentityLongPointer(long* t) => t;

    internal static unsafe void MarshalExternalDataToolToManaged(ExternalDataManagerTool* nativeObj, ref ExternalDataManagerToolProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ofj(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Uses ConvertGNodeToNative, whereas MarshalGeometryObjectToNative uses
    /// ConvertConstGNodeToNative.
    /// </summary>
    internal static unsafe void MarshalGeometryObjectToNativeAlt(ref GeometryObjectProxy managedObj, GNode** nativeObj, ManagedProxyToNativeParameter convParam, _api_proxytype_tag_refclass __unnamed003)
    {
        ConvertGNodeToNative(managedObj, nativeObj, convParam);
    }

    internal static unsafe GNode* IdentityGNodeAlt(GNode* t) => t;

    internal static unsafe AString* IdentityAString(AString* t) => t;

    internal static unsafe TransformValue* IdentityTrf(TransformValue* t) => t;

    /// <summary>
    /// Converts the link load result through oma.
    /// </summary>
    internal static unsafe void MarshalLinkLoadResultToManaged(NativeRecord024* nativeObj, ref LinkLoadResultProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        oma(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Converts a host-or-link element id through omk into the link proxy.
    /// </summary>
    internal static unsafe void MarshalLinkElementIdToManaged(HostOrLinkElementId* nativeObj, ref LinkElementIdProxy managedObj, _api_proxytype_tag_hostorlinkelementid __unnamed002)
    {
        omk(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Converts the initial color handle via omq.
    /// </summary>
    internal static unsafe void MarshalInitialColorToManaged(InitialColorHandle* nativeObj, ref InitialColorProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        omq(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Converts the initial intensity handle via ond.
    /// </summary>
    internal static unsafe void MarshalInitialIntensityToManaged(InitialIntensityHandle* nativeObj, ref InitialIntensityProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        ond(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Converts the light distribution record via oof.
    /// </summary>
    internal static unsafe void MarshalLightDistributionToManaged(NativeRecord012* nativeObj, ref LightDistributionProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        oof(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Hands the record to LightFamilyFromNative, which fills managedObj.
    /// </summary>
    internal static unsafe void MarshalLightFamilyToManaged(NativeRecord013* nativeObj, ref LightFamilyProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        LightFamilyFromNative(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Delegates to LightTypeFromNative.
    /// </summary>
    internal static unsafe void MarshalLightTypeToManaged(NativeRecord018* nativeObj, ref LightTypeProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        LightTypeFromNative(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Delegates to LightGroupManagerFromNative.
    /// </summary>
    internal static unsafe void MarshalLightGroupManagerToManaged(NativeRecord014* nativeObj, ref LightGroupManagerProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        LightGroupManagerFromNative(nativeObj, ref managedObj);
    }

    /// <summary>
    /// Delegates to LightGroupFromNative, which writes the group proxy by reference.
    /// </summary>
    internal static unsafe void MarshalLightGroupToManaged(NativeRecord015* nativeObj, ref LightGroupProxy managedObj, _api_proxytype_tag_refclass __unnamed002)
    {
        LightGroupFromNative(nativeObj, ref managedObj);
    }
}
