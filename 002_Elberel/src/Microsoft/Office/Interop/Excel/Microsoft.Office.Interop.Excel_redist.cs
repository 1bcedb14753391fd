/*
 * Local COM interop declarations for the part of the Excel object model the program uses: adding
 * or opening workbooks, indexing sheets, and reading, writing, formatting and autofiltering
 * ranges. TypeIdentifier together with the GUIDs lets .NET type equivalence treat these as the
 * full Excel interop types at run time. Each interface keeps only some members. The _VtblGap
 * methods hold the vtable slots of the omitted members, so every declared member sits at the
 * correct offset. Member order and gap sizes must not change, or calls will hit the wrong COM
 * entry.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Interop.Excel
{

    // TypeLibGuid=00020813-0000-0000-C000-000000000046
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlAutoFilterOperator")]
    public enum XlAutoFilterOperator
    {
        /// <summary>
        /// Values follow the type library, not declaration order. xlAnd (1) is the default Operator
        /// for Range.AutoFilter below.
        /// </summary>
        xlAnd = 1,
        xlBottom10Items = 4,
        xlBottom10Percent = 6,
        xlOr = 2,
        xlTop10Items = 3,
        xlTop10Percent = 5,
        xlFilterValues = 7,
        xlFilterCellColor = 8,
        xlFilterFontColor = 9,
        xlFilterIcon = 10,
        xlFilterDynamic = 11,
        xlFilterNoFill = 12,
        xlFilterAutomaticFontColor = 13,
        xlFilterNoIcon = 14,
    }

    /// <summary>
    /// Only Color is exposed. It is declared as object and marshalled as a VARIANT, so a numeric
    /// colour is assigned boxed.
    /// </summary>
    [ComImport()]
    [TypeIdentifier()]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("00020870-0000-0000-C000-000000000046")]
    public interface Interior
    {
        /// <summary>
        /// The name gives the slots it occupies: three vtable entries ahead of Color.
        /// </summary>
        void _VtblGap1_3();
        [DispId(99)]
        object Color { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(99)] get; [param: MarshalAs(UnmanagedType.Struct)] [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(99)] set; }
    }

    /// <summary>
    /// Implementing IEnumerable lets a Range be used directly in foreach.
    /// </summary>
    [ComImport()]
    [TypeIdentifier()]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("00020846-0000-0000-C000-000000000046")]
    public interface Range : System.Collections.IEnumerable
    {
        void _VtblGap1_14();
        /// <summary>
        /// When C# calls a COM method and omits an Optional object argument, it passes
        /// Type.Missing. So AutoFilter(field, criteria) leaves the remaining arguments to Excel's
        /// own defaults, except Operator, which defaults to xlAnd.
        /// </summary>
        [DispId(793)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        object AutoFilter([In, Optional, MarshalAs(UnmanagedType.Struct)] object Field, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Criteria1, [In, Optional, DefaultParameterValue(XlAutoFilterOperator.xlAnd)] XlAutoFilterOperator Operator, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Criteria2, [In, Optional, MarshalAs(UnmanagedType.Struct)] object VisibleDropDown);
        [DispId(237)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        object AutoFit();
        void _VtblGap2_9();
        [DispId(113)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        object ClearContents();
        void _VtblGap3_5();
        /// <summary>
        /// Columns returns another Range, so calls such as range.Columns.AutoFit() chain on the
        /// same interface.
        /// </summary>
        [DispId(241)]
        Range Columns { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(241)] get; }
        void _VtblGap4_13();
        /// <summary>
        /// This is the default member (DispId 0). It returns a cell as object, so the result must
        /// be cast to Range before Value2, Font or Interior can be used.
        /// </summary>
        [IndexerName("_Default")]
        [DispId(0)]
        object this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object RowIndex, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ColumnIndex] { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(0)] get; [param: In, Optional, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(0)] set; }
        void _VtblGap5_16();
        [DispId(146)]
        Font Font { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(146)] get; }
        void _VtblGap6_28();
        [DispId(129)]
        Interior Interior { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(129)] get; }
        void _VtblGap7_82();
        /// <summary>
        /// Value2 gets or sets the raw cell value as a VARIANT. Unlike Value, it does not convert
        /// to currency or date types.
        /// </summary>
        [DispId(1388)]
        object Value2 { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(1388)] get; [param: MarshalAs(UnmanagedType.Struct)] [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(1388)] set; }
    }

    [ComImport()]
    [TypeIdentifier()]
    [DefaultMemberAttribute("_Default")]
    [Guid("000208DB-0000-0000-C000-000000000046")]
    public interface Workbooks : System.Collections.IEnumerable
    {
        void _VtblGap1_3();
        /// <summary>
        /// LCIDConversion(1) makes the runtime pass the locale ID as argument 1, right after
        /// Template, the only declared parameter.
        /// </summary>
        [DispId(181)]
        [LCIDConversion(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        Workbook Add([In, Optional, MarshalAs(UnmanagedType.Struct)] object Template);
        void _VtblGap2_8();
        /// <summary>
        /// With fifteen declared parameters, LCIDConversion(15) places the locale ID after
        /// CorruptLoad. Only Filename is required; the others go as Type.Missing when omitted.
        /// </summary>
        [DispId(1923)]
        [LCIDConversion(15)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        Workbook Open([In, MarshalAs(UnmanagedType.BStr)] string Filename, [In, Optional, MarshalAs(UnmanagedType.Struct)] object UpdateLinks, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ReadOnly, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Format, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Password, [In, Optional, MarshalAs(UnmanagedType.Struct)] object WriteResPassword, [In, Optional, MarshalAs(UnmanagedType.Struct)] object IgnoreReadOnlyRecommended, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Origin, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Delimiter, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Editable, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Notify, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Converter, [In, Optional, MarshalAs(UnmanagedType.Struct)] object AddToMru, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Local, [In, Optional, MarshalAs(UnmanagedType.Struct)] object CorruptLoad);
    }

    [ComImport()]
    [TypeIdentifier()]
    [Guid("000208D7-0000-0000-C000-000000000046")]
    public interface Sheets : System.Collections.IEnumerable
    {
        /// <summary>
        /// The index is a VARIANT: a 1-based position or a sheet name. The result is an IDispatch
        /// returned as object, which the caller casts.
        /// </summary>
        void _VtblGap1_18();
        [IndexerName("_Default")]
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.IDispatch)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(0)] get; }
    }

    [ComImport()]
    [TypeIdentifier()]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("0002084D-0000-0000-C000-000000000046")]
    public interface Font
    {
        void _VtblGap1_5();
        /// <summary>
        /// Bold and Color are VARIANTs, so a bool or a numeric colour is assigned boxed.
        /// </summary>
        [DispId(96)]
        object Bold { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(96)] get; [param: MarshalAs(UnmanagedType.Struct)] [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(96)] set; }
        [DispId(99)]
        object Color { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(99)] get; [param: MarshalAs(UnmanagedType.Struct)] [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(99)] set; }
    }
}
