/*
 * Mirrors the WIA device type enumeration for COM interop. The TypeIdentifier attribute makes this
 * local copy equivalent to the type library's type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace WIA;

/// <summary>
///     Specifies the type of the device.
/// </summary>
[SuppressMessage(category: "Microsoft.Design", checkId: "CA1028:EnumStorageShouldBeInt32",
                 Justification = "<Pending>")]
[SuppressMessage(category: "Microsoft.Design", checkId: "CA1027:MarkEnumsWithFlags", Justification = "<Pending>")]
[SuppressMessage(category: "Microsoft.Naming", checkId: "CA1717:OnlyFlagsEnumsShouldHavePluralNames",
                 Justification = "<Pending>")]
[Guid("E1FCB780-C848-4076-9637-7609156F47A2")]
[TypeIdentifier("94a0e92d-43c0-494e-ac29-fd45948a5221", "WIA.WiaDeviceType")]
public enum WiaDeviceType
{
    /// <summary>
    /// Values are implicit, 0 through 3 in declaration order. Reordering these members would change
    /// which numeric value the COM side maps to each type.
    /// </summary>
    UnspecifiedDeviceType,
    ScannerDeviceType,
    CameraDeviceType,
    VideoDeviceType
}
