/*
 * Provides small helpers over raw memory that treat container handles, iterators and pairs as
 * 8-byte slots holding a pointer, read and written through long casts. The iterator helpers
 * compare those slots and step them forward by a fixed byte stride per element type: 8 for pointer
 * elements, 24 for PressureDropItem, 56 for RbsPipeFittingKFactorValue and 112 for ConnectorData.
 * The allocation helpers check an element count against a limit, multiply it by the same element
 * size, and choose fvg or @new based on the byte count. Placement @new returns its address
 * unchanged, so construction happens in memory that was obtained earlier. gof maps a Revit part
 * type and air system classification to an AshareCategory, and gmz builds equality from the gmy
 * ordering.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;

internal partial class Module1
{
    /// <summary>
    /// Orders two entries by the raw 64-bit values stored at _Left and _Right. The comparison is
    /// unsigned, so a value with the top bit set sorts after smaller values instead of becoming
    /// negative. self is never read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gih(std.fe* self, ATL.dy** _Left, ATL.dy** _Right)
    {
        return (ulong)(*(long*)_Left) < (ulong)(*(long*)_Right);
    }

    /// <summary>
    /// Returns self reinterpreted as a different view of the same memory. The address does not
    /// change, so both views refer to one object; gii, gik, gir and gis work the same way.
    /// </summary>
    internal unsafe static std.ew* jfc(std.en* self)
    {
        return (std.ew*)self;
    }

    internal unsafe static std.fe* gii(std.en* self)
    {
        return (std.fe*)self;
    }

    internal unsafe static std.ga* gik(std.ju* self)
    {
        return (std.ga*)self;
    }

    /// <summary>
    /// Returns self unchanged.
    /// </summary>
    internal unsafe static std.jz* gim(std.jz* self)
    {
        return self;
    }

    internal unsafe static std.fe* gir(std.fy* self)
    {
        return (std.fe*)self;
    }

    internal unsafe static std.ga* gis(std.kd* self)
    {
        return (std.ga*)self;
    }

    /// <summary>
    /// Returns the address of _Val's own slot as an ATL.dy**, not the pointer stored in it.
    /// </summary>
    internal unsafe static ATL.dy** git(std.em* _Val)
    {
        return (ATL.dy**)_Val;
    }

    /// <summary>
    /// Writes the address _This_arg into the first 8 bytes of self and returns self so calls can be
    /// chained; gjq reads that address back.
    /// </summary>
    internal unsafe static std.km* giu(std.km* self, ATL.dy** _This_arg)
    {
        *(long*)self = (long)_This_arg;
        return self;
    }

    internal unsafe static std.km* giv(std.km* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies the 8-byte pointer in source into _Obj. source is not changed, so both slots then
    /// hold the same pointer.
    /// </summary>
    internal unsafe static void gix(std.ev** _Obj, std.ev** source)
    {
        *(long*)_Obj = *(long*)source;
    }

    internal unsafe static std.ev** giy(std.ev** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void giz(ATL.dy** _Obj, ATL.dy** source)
    {
        *(long*)_Obj = *(long*)source;
    }

    internal unsafe static ATL.dy* gja(std.jt* _Val)
    {
        return (ATL.dy*)_Val;
    }

    internal unsafe static std.jv** gjb(std.jv** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void gjd(std.jv** _Obj, std.jv** source)
    {
        *(long*)_Obj = *(long*)source;
    }

    internal unsafe static std.jv** gje(std.jv** _Arg)
    {
        return _Arg;
    }

    /// <summary>Stores the new value and returns the previous one.</summary>
    internal unsafe static std.jv* gjf(std.jv** _Val, std.jv** _New_val)
    {
        std.jv* result = (std.jv*)(*(long*)_Val);
        *(long*)_Val = *(long*)_New_val;
        return result;
    }

    internal unsafe static std.jv** gjh(std.jv** _Val)
    {
        return _Val;
    }

    internal unsafe static std.ew* gji(std.ew* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Stores the pointer in the same way as giu. The tag only selects this overload and is never
    /// read.
    /// </summary>
    internal unsafe static std.km* gjj(std.km* self, std._Exact_args_t tag, ATL.dy** _This_arg)
    {
        *(long*)self = (long)_This_arg;
        return self;
    }

    internal unsafe static std.ev** gjl(std.ev** _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.jv** gjn(std.jv** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the address _Arg in the first slot of self and returns self.
    /// </summary>
    internal unsafe static std.kq* gjo(std.kq* self, ATL.dy** _Arg)
    {
        *(long*)self = (long)_Arg;
        return self;
    }

    /// <summary>
    /// Reads back the pointer that giu or gjj stored in the first slot of _Tuple.
    /// </summary>
    internal unsafe static ATL.dy** gjq(std.km* _Tuple)
    {
        return (ATL.dy**)(*(long*)_Tuple);
    }

    internal unsafe static std.km* gjs(std.km* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Ignores size and tag and returns _Where, so no memory is obtained here. The caller must
    /// supply storage large enough for the object built there.
    /// </summary>
    internal unsafe static void* @new(ulong size, void* _Where, ab.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Returns 0.0 for any input without reading self.
    /// </summary>
    internal unsafe static double gjz(RbsASHRAESubTableData* self)
    {
        return 0.0;
    }

    internal unsafe static void gka(RbsASHRAESubTableData* self, std.ed* rgParams)
    {
    }

    /// <summary>
    /// Reinterprets self as the RbsASHRAESubTableData layout and forwards to gka, whose body is
    /// empty, so this call changes nothing.
    /// </summary>
    internal unsafe static void gkw(RbsASHRAESubTableDataNoTable* self, std.ed* rgParams)
    {
        gka((RbsASHRAESubTableData*)self, rgParams);
    }

    /// <summary>
    /// Follows the pointer stored in self and returns the address 32 bytes past it. For example, a
    /// stored address of 4096 yields 4128; gln computes the same result.
    /// </summary>
    internal unsafe static std.el* glk(std.et* self)
    {
        return (std.el*)(*(long*)self + 32);
    }

    /// <summary>
    /// Copies the first slot of self into target, so both hold the same position, and returns
    /// target.
    /// </summary>
    internal unsafe static std.ek* ffh(std.es* self, std.ek* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    internal unsafe static std.el* glm(std.el* _Val)
    {
        return _Val;
    }

    internal unsafe static std.el* gln(std.et* self)
    {
        return (std.el*)(*(long*)self + 32);
    }

    /// <summary>
    /// Overwrites the first slot of self with the pointer fmc returns when self is viewed as
    /// std.fi.
    /// </summary>
    internal unsafe static void glp(std.es* self)
    {
        *(long*)self = (long)fmc((std.fi*)self);
    }

    internal unsafe static void glv(std.lb* self)
    {
        fuj((std.gr*)self);
    }

    /// <summary>
    /// Returns a fixed constant regardless of self; glz returns the same value.
    /// </summary>
    internal unsafe static ulong gly(std.es* self)
    {
        return 384307168202282325uL;
    }

    internal unsafe static ulong glz(std.fi* self)
    {
        return 384307168202282325uL;
    }

    internal unsafe static std.fi* fhc(std.fi* self)
    {
        return self;
    }

    internal unsafe static ATL.dy* gmh(std.el* _Val)
    {
        return (ATL.dy*)_Val;
    }

    internal unsafe static std.ex** gmj(std.ex** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void* @new(ulong size, void* _Where, q.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Treats two values as equal when neither is ordered before the other by gmy. If gmy(a,b) and
    /// gmy(b,a) are both false, the result is true; a true result in either direction gives false.
    /// This only holds if gmy is a strict ordering.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gmz(RbsASHRAEValue* left, RbsASHRAEValue* right)
    {
        return !gmy(left, right) && !gmy(right, left);
    }

    /// <summary>
    /// Applies the same equivalence test to adjustments, using the RbsASHRAEAdjustment overload of
    /// gmy.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gmz(RbsASHRAEAdjustment* left, RbsASHRAEAdjustment* right)
    {
        return !gmy(left, right) && !gmy(right, left);
    }

    /// <summary>
    /// Reads the first 8 bytes of the ConnectorData as a double.
    /// </summary>
    internal unsafe static double gna(ConnectorData* self)
    {
        return *(double*)self;
    }

    /// <summary>
    /// Maps a part type to a category. Only Normal consults sysclass; every case that breaks, and
    /// any part type not named in the switch, ends at the None return.
    /// </summary>
    internal static AshareCategory gof(Autodesk.Revit.DB.PartType partType, MEPSystemClassification sysclass)
    {
        switch (partType)
        {
            case Autodesk.Revit.DB.PartType.Normal:
                {
                    // For a Normal part, SupplyAir gives Exit, ReturnAir gives Entry and
                    // ExhaustAir gives Hood. Any other classification also gives Exit, so Exit
                    // rather than None is the fallback here.
                    bool isSupply = sysclass == MEPSystemClassification.SupplyAir;
                    if (isSupply)
                    {
                        return AshareCategory.Exit;
                    }
                    bool isReturn = sysclass == MEPSystemClassification.ReturnAir;
                    if (isReturn)
                    {
                        return AshareCategory.Entry;
                    }
                    bool isExhaust = sysclass == MEPSystemClassification.ExhaustAir;
                    return isExhaust ? AshareCategory.Hood : AshareCategory.Exit;
                }
            // This case and the other break cases leave the switch and reach the None return. For
            // example, Cap, PanelBoard or Undefined yields None.
            case Autodesk.Revit.DB.PartType.DuctMounted:
                break;
            case Autodesk.Revit.DB.PartType.JunctionBox:
                break;
            // AttachesTo and BreaksInto both map to Obstruction.
            case Autodesk.Revit.DB.PartType.AttachesTo:
                return AshareCategory.Obstruction;
            case Autodesk.Revit.DB.PartType.BreaksInto:
                return AshareCategory.Obstruction;
            case Autodesk.Revit.DB.PartType.Elbow:
                return AshareCategory.Elbow;
            // Every branching part in this switch maps to Junction: Tee, Cross, both taps, Wye,
            // LateralTee, LateralCross and Pants.
            case Autodesk.Revit.DB.PartType.Tee:
                return AshareCategory.Junction;
            case Autodesk.Revit.DB.PartType.Transition:
                return AshareCategory.Transition;
            case Autodesk.Revit.DB.PartType.Cross:
                return AshareCategory.Junction;
            case Autodesk.Revit.DB.PartType.Cap:
                break;
            case Autodesk.Revit.DB.PartType.TapPerpendicular:
                return AshareCategory.Junction;
            case Autodesk.Revit.DB.PartType.TapAdjustable:
                return AshareCategory.Junction;
            // Offset shares Elbow's category, and Union below shares Transition's.
            case Autodesk.Revit.DB.PartType.Offset:
                return AshareCategory.Elbow;
            case Autodesk.Revit.DB.PartType.Union:
                return AshareCategory.Transition;
            case Autodesk.Revit.DB.PartType.PanelBoard:
                break;
            case Autodesk.Revit.DB.PartType.Transformer:
                break;
            case Autodesk.Revit.DB.PartType.SwitchBoard:
                break;
            case Autodesk.Revit.DB.PartType.OtherPanel:
                break;
            case Autodesk.Revit.DB.PartType.EquipmentSwitch:
                break;
            case Autodesk.Revit.DB.PartType.Switch:
                break;
            case Autodesk.Revit.DB.PartType.Undefined:
                break;
            case Autodesk.Revit.DB.PartType.SpudPerpendicular:
                break;
            case Autodesk.Revit.DB.PartType.SpudAdjustable:
                break;
            case Autodesk.Revit.DB.PartType.Damper:
                return AshareCategory.Damper;
            case Autodesk.Revit.DB.PartType.Wye:
                return AshareCategory.Junction;
            case Autodesk.Revit.DB.PartType.LateralTee:
                return AshareCategory.Junction;
            case Autodesk.Revit.DB.PartType.LateralCross:
                return AshareCategory.Junction;
            case Autodesk.Revit.DB.PartType.Pants:
                return AshareCategory.Junction;
        }
        // Reached from every break case and from any part type value the switch does not list.
        return AshareCategory.None;
    }

    /// <summary>
    /// Returns whatever goo gives for self; got does the same with goq.
    /// </summary>
    internal unsafe static ConnectorData* gos(RbsDuctFittingCoefficient* self)
    {
        return goo(self);
    }

    internal unsafe static ConnectorData* got(RbsDuctFittingCoefficient* self)
    {
        return goq(self);
    }

    /// <summary>
    /// Advances a pointer-element iterator in place by one 8-byte element and returns the same
    /// iterator, so it can be dereferenced straight away.
    /// </summary>
    internal unsafe static std.li* gow(std.li* self)
    {
        *(long*)self += 8;
        return self;
    }

    /// <summary>
    /// Returns the element address held by the iterator, not the ConnectorData* stored at that
    /// address.
    /// </summary>
    internal unsafe static ConnectorData** gox(std.li* self)
    {
        return (ConnectorData**)(*(long*)self);
    }

    /// <summary>
    /// Returns true when the two stored addresses differ: the equality result is compared with
    /// zero, so identical addresses give false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool goy(std.lj* self, std.lj* _Right)
    {
        return ((*(long*)self == *(long*)_Right) ? 1 : 0) == 0;
    }

    /// <summary>
    /// Inequality test for ConnectorData iterators, written the same way as goy.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool goz(std.lh* self, std.lh* _Right)
    {
        return ((*(long*)self == *(long*)_Right) ? 1 : 0) == 0;
    }

    /// <summary>
    /// Steps a ConnectorData iterator one element forward, 112 bytes, which matches the element
    /// size gvc allocates. Two steps from base B reach B+224.
    /// </summary>
    internal unsafe static std.lh* gpa(std.lh* self)
    {
        *(long*)self += 112;
        return self;
    }

    /// <summary>
    /// Returns the current ConnectorData address without checking for an end position; gpc is
    /// identical.
    /// </summary>
    internal unsafe static ConnectorData* gpb(std.lh* self)
    {
        return (ConnectorData*)(*(long*)self);
    }

    internal unsafe static ConnectorData* gpc(std.lh* self)
    {
        return (ConnectorData*)(*(long*)self);
    }

    /// <summary>
    /// Computes the address of element _Pos as the stored base plus _Pos*8, with no bounds check.
    /// For example, _Pos 3 over base B gives B+24; gpi and jgd do the same for std.lf.
    /// </summary>
    internal unsafe static ConnectorData** gpd(std.lg* self, ulong _Pos)
    {
        return (ConnectorData**)((long)(_Pos * 8UL) + *(long*)self);
    }

    /// <summary>
    /// Forwards _Val to gqx; gpg forwards to gqf.
    /// </summary>
    internal unsafe static void gpf(std.lg* self, ConnectorData** _Val)
    {
        gqx(self, _Val);
    }

    internal unsafe static void gpg(std.lg* self)
    {
        gqf(self);
    }

    internal unsafe static ConnectorData** gpi(std.lf* self, ulong _Pos)
    {
        return (ConnectorData**)((long)(_Pos * 8UL) + *(long*)self);
    }

    internal unsafe static ConnectorData** jgd(std.lf* self, ulong _Pos)
    {
        return (ConnectorData**)((long)(_Pos * 8UL) + *(long*)self);
    }

    /// <summary>
    /// Starts an iterator at the container's stored base address by copying its first slot.
    /// </summary>
    internal unsafe static std.li* gpl(std.lf* self, std.li* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    /// <summary>
    /// Forwards _Val to grc; gpo forwards to gqh.
    /// </summary>
    internal unsafe static void gpn(std.lf* self, ConnectorData** _Val)
    {
        grc(self, _Val);
    }

    internal unsafe static void gpo(std.lf* self)
    {
        gqh(self);
    }

    /// <summary>
    /// Forwards the item to grf; gpr forwards to gqi.
    /// </summary>
    internal unsafe static void gpq(std.lk* self, PressureDropItem* _Val)
    {
        grf(self, _Val);
    }

    internal unsafe static void gpr(std.lk* self)
    {
        gqi(self);
    }

    /// <summary>
    /// Starts a ConnectorData iterator at the container's stored base address.
    /// </summary>
    internal unsafe static std.lh* gpu(std.ll* self, std.lh* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    /// <summary>
    /// Forwards the ConnectorData to grj; gpw forwards to gqj.
    /// </summary>
    internal unsafe static void gpv(std.ll* self, ConnectorData* _Val)
    {
        grj(self, _Val);
    }

    internal unsafe static void gpw(std.ll* self)
    {
        gqj(self);
    }

    /// <summary>
    /// Builds an iterator from a raw position. container is accepted but not stored, so the
    /// iterator keeps no link to its owner.
    /// </summary>
    internal unsafe static std.li* gpy(std.li* self, ConnectorData** pointer, std._Container_base0* container)
    {
        *(long*)self = (long)pointer;
        return self;
    }

    /// <summary>
    /// Returns true only when both iterators hold the same address.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gpz(std.lj* self, std.lj* _Right)
    {
        return *(long*)self == *(long*)_Right;
    }

    /// <summary>
    /// Advances by one 8-byte pointer element in place.
    /// </summary>
    internal unsafe static std.lj* gqa(std.lj* self)
    {
        *(long*)self += 8;
        return self;
    }

    internal unsafe static ConnectorData** gqb(std.lj* self)
    {
        return (ConnectorData**)(*(long*)self);
    }

    /// <summary>
    /// Stores _Parg as the iterator position and ignores _Pvector.
    /// </summary>
    internal unsafe static std.lj* gqc(std.lj* self, ConnectorData** _Parg, std._Container_base0* _Pvector)
    {
        *(long*)self = (long)_Parg;
        return self;
    }

    /// <summary>
    /// Tests two ConnectorData iterators for address equality.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gqd(std.lh* self, std.lh* _Right)
    {
        return *(long*)self == *(long*)_Right;
    }

    /// <summary>
    /// Stores _Parg as the position and ignores _Pvector.
    /// </summary>
    internal unsafe static std.lh* gqe(std.lh* self, ConnectorData* _Parg, std._Container_base0* _Pvector)
    {
        *(long*)self = (long)_Parg;
        return self;
    }

    /// <summary>
    /// Returns the same address viewed as std.lm.
    /// </summary>
    internal unsafe static std.lm* gqg(std.lf* self)
    {
        return (std.lm*)self;
    }

    /// <summary>
    /// Accepts any two iterators without checking them; gql is the same for std.lh.
    /// </summary>
    internal unsafe static void gqk(std.lj* self, std.lj* _Right)
    {
    }

    internal unsafe static void gql(std.lh* self, std.lh* _Right)
    {
    }

    internal unsafe static std.ln* gqm(std.lg* self)
    {
        return (std.ln*)self;
    }

    internal unsafe static std.lm* gqo(std.lo* self)
    {
        return (std.lm*)self;
    }

    internal unsafe static std.lq* gqq(std.lk* self)
    {
        return (std.lq*)self;
    }

    internal unsafe static std.lr* gqs(std.ll* self)
    {
        return (std.lr*)self;
    }

    internal unsafe static std.ln* gqu(std.ls* self)
    {
        return (std.ln*)self;
    }

    internal unsafe static std.lq* gqv(std.lt* self)
    {
        return (std.lq*)self;
    }

    internal unsafe static std.lr* gqw(std.lu* self)
    {
        return (std.lr*)self;
    }

    internal unsafe static std.lv* gqz(std.lv* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Receives a range and an allocator but does nothing, so no action is taken for each element;
    /// grl, grm and grn below behave the same way.
    /// </summary>
    internal unsafe static void gra(ConnectorData** _First, ConnectorData** _Last, std.lm* _Al)
    {
    }

    internal unsafe static ConnectorData** grb(ConnectorData** _Arg)
    {
        return _Arg;
    }

    internal unsafe static PressureDropItem* gre(PressureDropItem* _Arg)
    {
        return _Arg;
    }

    internal unsafe static std.lw* grh(std.lw* _Val)
    {
        return _Val;
    }

    internal unsafe static ConnectorData* gri(ConnectorData* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void grl(ConnectorData** _First, ConnectorData** _Last, std.ln* _Al)
    {
    }

    internal unsafe static void grm(PressureDropItem* _First, PressureDropItem* _Last, std.lq* _Al)
    {
    }

    internal unsafe static void grn(ConnectorData* _First, ConnectorData* _Last, std.lr* _Al)
    {
    }

    /// <summary>
    /// Returns self unchanged; grr, grt and grv do the same for their types.
    /// </summary>
    internal unsafe static std.ln* grp(std.ln* self)
    {
        return self;
    }

    internal unsafe static std.lm* grr(std.lm* self)
    {
        return self;
    }

    internal unsafe static std.lq* grt(std.lq* self)
    {
        return self;
    }

    internal unsafe static std.lr* grv(std.lr* self)
    {
        return self;
    }

    internal unsafe static ConnectorData** grw(ConnectorData** _Arg)
    {
        return _Arg;
    }

    internal unsafe static ConnectorData** grz(ConnectorData** _Arg)
    {
        return _Arg;
    }

    internal unsafe static PressureDropItem* gsc(PressureDropItem* _Arg)
    {
        return _Arg;
    }

    internal unsafe static ConnectorData* gsf(ConnectorData* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Takes a range but has an empty body; gsn, gss and gsx are the same.
    /// </summary>
    internal unsafe static void gsi(std.lg* self, ConnectorData** first, ConnectorData** last)
    {
    }

    /// <summary>
    /// Returns the largest count guz and gva accept. 2305843009213693951 * 8 =
    /// 18446744073709551608, which still fits in an unsigned 64-bit value, so the multiplication
    /// there cannot wrap.
    /// </summary>
    internal unsafe static ulong gsm(std.lg* self)
    {
        return 2305843009213693951uL;
    }

    internal unsafe static void gsn(std.lf* self, ConnectorData** first, ConnectorData** last)
    {
    }

    internal unsafe static ulong gsr(std.lf* self)
    {
        return 2305843009213693951uL;
    }

    internal unsafe static void gss(std.lk* self, PressureDropItem* first, PressureDropItem* last)
    {
    }

    /// <summary>
    /// Returns gvb's count limit. 768614336404564650 * 24 = 18446744073709551600 still fits in 64
    /// bits, while one more item would not.
    /// </summary>
    internal unsafe static ulong gsw(std.lk* self)
    {
        return 768614336404564650uL;
    }

    internal unsafe static void gsx(std.ll* self, ConnectorData* first, ConnectorData* last)
    {
    }

    /// <summary>
    /// Returns gvc's count limit. 164703072086692425 * 112 = 18446744073709551600 still fits in an
    /// unsigned 64-bit value.
    /// </summary>
    internal unsafe static ulong gtb(std.ll* self)
    {
        return 164703072086692425uL;
    }

    /// <summary>
    /// Returns the container's address viewed as std.ln; the other jg helpers below reinterpret in
    /// the same way.
    /// </summary>
    internal unsafe static std.ln* jgf(std.lg* self)
    {
        return (std.ln*)self;
    }

    internal unsafe static ulong gtd(std.ln* self)
    {
        return 2305843009213693951uL;
    }

    internal unsafe static std.lm* jge(std.lf* self)
    {
        return (std.lm*)self;
    }

    internal unsafe static ulong gtf(std.lm* self)
    {
        return 2305843009213693951uL;
    }

    internal unsafe static std.lq* jgh(std.lk* self)
    {
        return (std.lq*)self;
    }

    internal unsafe static ulong gth(std.lq* self)
    {
        return 768614336404564650uL;
    }

    internal unsafe static std.lr* jgi(std.ll* self)
    {
        return (std.lr*)self;
    }

    internal unsafe static ulong gtj(std.lr* self)
    {
        return 164703072086692425uL;
    }

    internal unsafe static std.ln* jgj(std.ls* self)
    {
        return (std.ln*)self;
    }

    internal unsafe static std.lm* jgg(std.lo* self)
    {
        return (std.lm*)self;
    }

    internal unsafe static std.lq* jgk(std.lt* self)
    {
        return (std.lq*)self;
    }

    internal unsafe static std.lr* jgl(std.lu* self)
    {
        return (std.lr*)self;
    }

    /// <summary>
    /// Copies one ConnectorData pointer from source into _Obj.
    /// </summary>
    internal unsafe static void gtk(ConnectorData** _Obj, ConnectorData** source)
    {
        *(long*)_Obj = *(long*)source;
    }

    /// <summary>
    /// Reads the count through _Count, treats it as unsigned and passes it to guz.
    /// </summary>
    internal unsafe static ConnectorData** gtl(std.ln* _Al, ulong* _Count)
    {
        return guz(_Al, (ulong)(*(long*)_Count));
    }

    internal unsafe static ConnectorData** gtm(ConnectorData** _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Ignores allocator and stores source's pointer into the slot at _Ptr.
    /// </summary>
    internal unsafe static void gtn(std.ln* allocator, ConnectorData** _Ptr, ConnectorData** source)
    {
        *(long*)_Ptr = *(long*)source;
    }

    /// <summary>
    /// Dereferences the iterator slot and returns the address it holds.
    /// </summary>
    internal unsafe static ConnectorData** gtp(ConnectorData*** _It)
    {
        return (ConnectorData**)(*(long*)_It);
    }

    internal unsafe static void gtq(ConnectorData** _Obj, ConnectorData** source)
    {
        *(long*)_Obj = *(long*)source;
    }

    /// <summary>
    /// Reads the count through _Count and passes it to gva.
    /// </summary>
    internal unsafe static ConnectorData** gtr(std.lm* _Al, ulong* _Count)
    {
        return gva(_Al, (ulong)(*(long*)_Count));
    }

    internal unsafe static ConnectorData** gts(ConnectorData** _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static void gtt(std.lm* allocator, ConnectorData** _Ptr, ConnectorData** source)
    {
        *(long*)_Ptr = *(long*)source;
    }

    internal unsafe static ConnectorData** gtv(ConnectorData*** _It)
    {
        return (ConnectorData**)(*(long*)_It);
    }

    /// <summary>
    /// Reads the count through _Count and passes it to gvb.
    /// </summary>
    internal unsafe static PressureDropItem* gtx(std.lq* _Al, ulong* _Count)
    {
        return gvb(_Al, (ulong)(*(long*)_Count));
    }

    internal unsafe static PressureDropItem* gty(PressureDropItem* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static PressureDropItem* gub(PressureDropItem** _It)
    {
        return (PressureDropItem*)(*(long*)_It);
    }

    internal unsafe static ConnectorData* guc(ConnectorData* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Builds a ConnectorData at _Ptr from source through ibl; allocator is never read.
    /// </summary>
    internal unsafe static void gud(std.lr* allocator, ConnectorData* _Ptr, ConnectorData* source)
    {
        ibl(_Ptr, source);
    }

    /// <summary>
    /// Reads the count through _Count and passes it to gvc.
    /// </summary>
    internal unsafe static ConnectorData* gue(std.lr* _Al, ulong* _Count)
    {
        return gvc(_Al, (ulong)(*(long*)_Count));
    }

    internal unsafe static ConnectorData* gug(ConnectorData** _It)
    {
        return (ConnectorData*)(*(long*)_It);
    }

    internal unsafe static ConnectorData* gui(ConnectorData** _It)
    {
        return (ConnectorData*)(*(long*)_It);
    }

    /// <summary>
    /// Has an empty body and leaves self untouched; gur, guu and gux are the same.
    /// </summary>
    internal unsafe static void guo(std.mg* self)
    {
    }

    internal unsafe static void gur(std.mf* self)
    {
    }

    internal unsafe static void guu(std.me* self)
    {
    }

    internal unsafe static void gux(std.md* self)
    {
    }

    internal unsafe static ConnectorData** guz(std.ln* self, ulong _Count)
    {
        bool tooMany = _Count > 2305843009213693951UL;
        if (tooMany)
        {
            fvf();
        }
        ulong byteCount = _Count * 8UL;
        void* memory;
        if (byteCount == 0UL)
        {
            memory = null;
        }
        else
        {
            memory = byteCount >= 4096UL ? fvg(byteCount) : @new(byteCount);
        }
        return (ConnectorData**)memory;
    }

    /// <summary>
    /// Same steps and limits as guz, for the std.lm allocator.
    /// </summary>
    internal unsafe static ConnectorData** gva(std.lm* self, ulong _Count)
    {
        bool tooMany = _Count > 2305843009213693951UL;
        if (tooMany)
        {
            fvf();
        }
        ulong byteCount = _Count * 8UL;
        void* memory;
        if (byteCount == 0UL)
        {
            memory = null;
        }
        else
        {
            memory = byteCount >= 4096UL ? fvg(byteCount) : @new(byteCount);
        }
        return (ConnectorData**)memory;
    }

    internal unsafe static PressureDropItem* gvb(std.lq* self, ulong _Count)
    {
        bool tooMany = _Count > 768614336404564650UL;
        if (tooMany)
        {
            fvf();
        }
        ulong byteCount = _Count * 24UL;
        void* memory;
        if (byteCount == 0UL)
        {
            memory = null;
        }
        else
        {
            memory = byteCount >= 4096UL ? fvg(byteCount) : @new(byteCount);
        }
        return (PressureDropItem*)memory;
    }

    internal unsafe static ConnectorData* gvc(std.lr* self, ulong _Count)
    {
        bool tooMany = _Count > 164703072086692425UL;
        if (tooMany)
        {
            fvf();
        }
        ulong byteCount = _Count * 112UL;
        void* memory;
        if (byteCount == 0UL)
        {
            memory = null;
        }
        else
        {
            memory = byteCount >= 4096UL ? fvg(byteCount) : @new(byteCount);
        }
        return (ConnectorData*)memory;
    }

    internal unsafe static ConnectorData** gvd(ConnectorData** _Val)
    {
        return _Val;
    }

    internal unsafe static ConnectorData** gve(ConnectorData** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns the address stored in the slot _Val points to; gvk is identical.
    /// </summary>
    internal unsafe static ConnectorData** gvg(ConnectorData*** _Val)
    {
        return (ConnectorData**)(*(long*)_Val);
    }

    internal unsafe static ConnectorData** gvi(ConnectorData** _Val)
    {
        return _Val;
    }

    internal unsafe static ConnectorData** gvk(ConnectorData*** _Val)
    {
        return (ConnectorData**)(*(long*)_Val);
    }

    internal unsafe static PressureDropItem* gvm(PressureDropItem* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Returns the PressureDropItem address stored in the slot at _Val.
    /// </summary>
    internal unsafe static PressureDropItem* gvo(PressureDropItem** _Val)
    {
        return (PressureDropItem*)(*(long*)_Val);
    }

    /// <summary>
    /// Gives the byte size of _Count PressureDropItems after the same limit check as gvb. Zero
    /// returns 0 and 5 returns 120.
    /// </summary>
    internal static ulong gvs(ulong _Count)
    {
        if (_Count > 768614336404564650UL)
        {
            fvf();
        }
        return _Count * 24UL;
    }

    /// <summary>
    /// Gives the byte size of _Count ConnectorData items after gvc's limit check; for example, 3
    /// returns 336.
    /// </summary>
    internal static ulong gvt(ulong _Count)
    {
        if (_Count > 164703072086692425UL)
        {
            fvf();
        }
        return _Count * 112UL;
    }

    internal unsafe static ConnectorData** gvu(ConnectorData** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Ignores allocator and copies source's pointer into _Ptr.
    /// </summary>
    internal unsafe static void gvv(std.ln* allocator, ConnectorData** _Ptr, ConnectorData** source)
    {
        *(long*)_Ptr = *(long*)source;
    }

    internal unsafe static ConnectorData* gvw(ConnectorData* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Builds a ConnectorData at _Ptr from source through ibl, like gud.
    /// </summary>
    internal unsafe static void gvx(std.lr* allocator, ConnectorData* _Ptr, ConnectorData* source)
    {
        ibl(_Ptr, source);
    }

    /// <summary>
    /// Reads the first 4 bytes of the item as an int.
    /// </summary>
    internal unsafe static int gvy(PressureDropItem* self)
    {
        return *(int*)self;
    }

    /// <summary>
    /// Returns true when the two PressureDropItem iterators hold different addresses.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gwh(std.mj* self, std.mj* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    /// <summary>
    /// Advances one PressureDropItem, 24 bytes, which matches the element size used by gvb and gvs.
    /// </summary>
    internal unsafe static std.mj* gwi(std.mj* self)
    {
        *(long*)self += 24;
        return self;
    }

    internal unsafe static PressureDropItem* gwj(std.mj* self)
    {
        return (PressureDropItem*)(*(long*)self);
    }

    /// <summary>
    /// Starts an iterator at the container's stored base address.
    /// </summary>
    internal unsafe static std.mj* gwl(std.lk* self, std.mj* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    /// <summary>
    /// Copies the first slot of self into target and returns target.
    /// </summary>
    internal unsafe static std.mk* gfd(std.dz* self, std.mk* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    /// <summary>
    /// Stores pointer as the position and ignores container.
    /// </summary>
    internal unsafe static std.mk* gwm(std.mk* self, ATL.dy* pointer, std._Container_base0* container)
    {
        *(long*)self = (long)pointer;
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gwn(std.mj* self, std.mj* _Right)
    {
        return *(long*)self == *(long*)_Right;
    }

    /// <summary>
    /// Stores _Parg as the position and ignores _Pvector.
    /// </summary>
    internal unsafe static std.mj* gwo(std.mj* self, PressureDropItem* _Parg, std._Container_base0* _Pvector)
    {
        *(long*)self = (long)_Parg;
        return self;
    }

    internal unsafe static void gwp(std.mj* self, std.mj* _Right)
    {
    }

    internal unsafe static std.ly* gwq(std.ly* _Val)
    {
        return _Val;
    }

    internal unsafe static std.gy* gwr(std.gy* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Returns false for any self. gww returns 1 and gwx returns 0.0, ignoring result and
    /// strFormula.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gwv(RbsPipeFittingKFactor* self)
    {
        return false;
    }

    internal unsafe static int gww(RbsPipeFittingKFactor* self)
    {
        return 1;
    }

    internal unsafe static double gwx(RbsPipeFittingKFactor* self, RbsPipeFittingKFactorResult* result, ATL.dy* strFormula)
    {
        return 0.0;
    }

    /// <summary>
    /// Returns false without writing to dCoefficient, so the caller's value stays as it was; gwz
    /// behaves the same.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gwy(RbsPipeFittingKFactor* self, double* dCoefficient)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gwz(RbsPipeFittingKFactor* self, RbsPipeFittingKFactorResult* result, double* dCoefficient)
    {
        return false;
    }

    /// <summary>
    /// Returns true when the two node positions differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gyb(std.mu* self, std.mu* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    /// <summary>
    /// Returns the address 32 bytes past the stored node pointer, the same offset gzt uses.
    /// </summary>
    internal unsafe static std.mw* gyd(std.mu* self)
    {
        return (std.mw*)(*(long*)self + 32);
    }

    /// <summary>
    /// Returns the current value address without checking for an end position; gyg is identical.
    /// </summary>
    internal unsafe static RbsPipeFittingKFactorValue* gyf(std.mm* self)
    {
        return (RbsPipeFittingKFactorValue*)(*(long*)self);
    }

    internal unsafe static RbsPipeFittingKFactorValue* gyg(std.mm* self)
    {
        return (RbsPipeFittingKFactorValue*)(*(long*)self);
    }

    /// <summary>
    /// gyh tests inequality of the stored addresses and gyi tests equality.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gyh(std.mn* self, std.mn* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gyi(std.mn* self, std.mn* _Right)
    {
        return *(long*)self == *(long*)_Right;
    }

    internal unsafe static RbsPipeFittingKFactorValue* gyj(std.mn* self)
    {
        return (RbsPipeFittingKFactorValue*)(*(long*)self);
    }

    /// <summary>
    /// Returns the current result address; gym is identical.
    /// </summary>
    internal unsafe static RbsPipeFittingKFactorResult* gyl(std.mv* self)
    {
        return (RbsPipeFittingKFactorResult*)(*(long*)self);
    }

    internal unsafe static RbsPipeFittingKFactorResult* gym(std.mv* self)
    {
        return (RbsPipeFittingKFactorResult*)(*(long*)self);
    }

    /// <summary>
    /// Returns true when the two stored addresses differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gyn(std.mr* self, std.mr* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    internal unsafe static RbsPipeFittingKFactorResult* gyp(std.mr* self)
    {
        return (RbsPipeFittingKFactorResult*)(*(long*)self);
    }

    /// <summary>
    /// Advances by one 8-byte table-pointer element in place.
    /// </summary>
    internal unsafe static std.ml* gyq(std.ml* self)
    {
        *(long*)self += 8;
        return self;
    }

    /// <summary>
    /// Returns the current slot address, not the table pointer stored in it.
    /// </summary>
    internal unsafe static RbsPipeFittingKFactorTable** gyr(std.ml* self)
    {
        return (RbsPipeFittingKFactorTable**)(*(long*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gys(std.ms* self, std.ms* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    /// <summary>
    /// Returns the table slot address the iterator holds.
    /// </summary>
    internal unsafe static RbsPipeFittingKFactorTable** gyu(std.ms* self)
    {
        return (RbsPipeFittingKFactorTable**)(*(long*)self);
    }

    /// <summary>
    /// Starts a node iterator from the first slot of self.
    /// </summary>
    internal unsafe static std.mu* gyv(std.mx* self, std.mu* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    internal unsafe static std.ml* gyz(std.mq* self, std.ml* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    /// <summary>
    /// Forwards _Val to hbc; gzb forwards to had.
    /// </summary>
    internal unsafe static void gza(std.mq* self, RbsPipeFittingKFactorTable** _Val)
    {
        hbc(self, _Val);
    }

    internal unsafe static void gzb(std.mq* self)
    {
        had(self);
    }

    /// <summary>
    /// Both gze overloads copy the same slot and differ only in target type, so either iterator
    /// starts at the same address.
    /// </summary>
    internal unsafe static std.mn* gze(std.mt* self, std.mn* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    internal unsafe static std.mm* gze(std.mt* self, std.mm* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    /// <summary>
    /// Forwards _Val to hbg; gzg forwards to hae.
    /// </summary>
    internal unsafe static void gzf(std.mt* self, RbsPipeFittingKFactorValue* _Val)
    {
        hbg(self, _Val);
    }

    internal unsafe static void gzg(std.mt* self)
    {
        hae(self);
    }

    /// <summary>
    /// Starts a result iterator at the container's stored base address.
    /// </summary>
    internal unsafe static std.mv* gzj(std.my* self, std.mv* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    /// <summary>
    /// Forwards _Val to hbk; gzl forwards to haf.
    /// </summary>
    internal unsafe static void gzk(std.my* self, RbsPipeFittingKFactorResult* _Val)
    {
        hbk(self, _Val);
    }

    internal unsafe static void gzl(std.my* self)
    {
        haf(self);
    }

    /// <summary>
    /// Stores node as the position; list is never read.
    /// </summary>
    internal unsafe static std.mu* gzn(std.mu* self, std.mz* node, std.na* list)
    {
        *(long*)self = (long)node;
        return self;
    }

    internal unsafe static std.ml* gzo(std.ml* self, RbsPipeFittingKFactorTable** pointer, std._Container_base0* container)
    {
        *(long*)self = (long)pointer;
        return self;
    }

    internal unsafe static std.mm* gzp(std.mm* self, RbsPipeFittingKFactorValue* pointer, std._Container_base0* container)
    {
        *(long*)self = (long)pointer;
        return self;
    }

    internal unsafe static std.mv* gzq(std.mv* self, RbsPipeFittingKFactorResult* pointer, std._Container_base0* container)
    {
        *(long*)self = (long)pointer;
        return self;
    }

    internal unsafe static std.mw* gzr(std.mw* _Val)
    {
        return _Val;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool gzs(std.mu* self, std.mu* _Right)
    {
        return *(long*)self == *(long*)_Right;
    }

    /// <summary>
    /// Moves the iterator through hag on its std.nc view, in place, and returns the same iterator.
    /// </summary>
    internal unsafe static std.mu* gyc(std.mu* self)
    {
        hag((std.nc*)self);
        return self;
    }

    internal unsafe static std.mw* gzt(std.mu* self)
    {
        return (std.mw*)(*(long*)self + 32);
    }

    /// <summary>
    /// Stores _Pnode as the position and ignores _Plist.
    /// </summary>
    internal unsafe static std.nc* gzu(std.nc* self, std.mz* _Pnode, std.na* _Plist)
    {
        *(long*)self = (long)_Pnode;
        return self;
    }

    internal unsafe static void gzv(std.mn* self, std.mn* _Right)
    {
    }

    /// <summary>
    /// Advances one RbsPipeFittingKFactorValue element, 56 bytes. Three steps from base B reach
    /// B+168.
    /// </summary>
    internal unsafe static std.mn* gzw(std.mn* self)
    {
        *(long*)self += 56;
        return self;
    }
}
