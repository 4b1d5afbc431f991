using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WIA;

/// <summary>
///     Contains root device object-specific information.
///     IDevice interface to a WIA device, root of the Item hierarchy.
/// </summary>
[SuppressMessage(category: "Microsoft.Usage", checkId: "CA2302:FlagIfPermissionDemandsAreNotTransparentForAllCallers",
                 Justification = "<Pending>")]
[SuppressMessage(category: "Microsoft.Usage", checkId: "CA2304:CallGetObjectDataInTransparentAssembly",
                 Justification = "<Pending>")]
[TypeIdentifier]
[Guid("3714EAC4-F413-426B-B1E8-DEF2BE99EA55")]
[ComImport]
public interface IDevice
{
    /// <summary>
    ///     Gets the Device ID of the device.
    /// </summary>
    [DispId(1)]
    string DeviceID
    {
        // The device ID comes back as a BSTR and is marshaled to a managed string.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    /// <summary>
    /// This placeholder holds a vtable slot so Properties and Items keep their positions. Removing
    /// or reordering members would call the wrong COM method.
    /// </summary>
    [SpecialName]
    void _VtblGap1_1();

    /// <summary>
    ///     Gets a properties collection for the device.
    /// </summary>
    [DispId(3)]
    Properties Properties
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
    }

    /// <summary>
    ///     Gets an items collection that contains the first-level device item.
    /// </summary>
    [DispId(4)]
    Items Items
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
    }
}
