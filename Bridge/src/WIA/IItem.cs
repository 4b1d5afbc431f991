using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WIA;

/// <summary>
///     Contains item-specific information.
///     IItem interface on Item Object.
/// </summary>
[SuppressMessage(category: "Microsoft.Usage", checkId: "CA2302:FlagIfPermissionDemandsAreNotTransparentForAllCallers",
                 Justification = "<Pending>")]
[SuppressMessage(category: "Microsoft.Usage", checkId: "CA2304:CallGetObjectDataInTransparentAssembly",
                 Justification = "<Pending>")]
[TypeIdentifier]
[Guid("68F2BF12-A755-4E2B-9BCD-37A22587D078")]
[ComImport]
public interface IItem
{
    /// <summary>
    /// This placeholder holds the first vtable slot so Properties keeps its position. Removing it
    /// or reordering members would call the wrong COM method.
    /// </summary>
    [SpecialName]
    void _VtblGap1_1();

    /// <summary>
    ///     Gets the properties collection of the item.
    /// </summary>
    [DispId(2)]
    Properties Properties
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
    }
}
