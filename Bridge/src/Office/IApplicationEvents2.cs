/*
 * Declares the COM event interface a host application raises for application, document and window
 * events, so managed code can sink them. The interface GUID must match the host's, and each
 * handler is bound by its DispId rather than by its position in this list.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Bridge.Office;

/// <summary>
///     Contains events to the application instance.
/// </summary>
[TypeLibType(4304)]
[Guid("000209FE-0000-0000-C000-000000000046")]
[ComImport]
public interface IApplicationEvents2
{
    /// <summary>
    /// DispIds here run 1–4 and then 6–14, so the missing 5 is not an error. Renumbering or
    /// reordering the IDs would route events to the wrong handler.
    /// </summary>
    [DispId(1)]
    [TypeLibFunc(65)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Startup();

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Quit();

    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void DocumentChange();

    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void DocumentOpen([In][MarshalAs(UnmanagedType.Interface)] object doc);

    /// <summary>
    /// Setting cancel to true in the handler tells the host to abort closing that document. The
    /// same convention holds for the other ref cancel parameters below.
    /// </summary>
    [DispId(6)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void DocumentBeforeClose([In][MarshalAs(UnmanagedType.Interface)] object doc, [In] ref bool cancel);

    [DispId(7)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void DocumentBeforePrint([In][MarshalAs(UnmanagedType.Interface)] object doc, [In] ref bool cancel);

    /// <summary>
    /// saveAsUi is passed by reference, so the handler can switch between showing and not showing
    /// the Save As dialog.
    /// </summary>
    [DispId(8)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void DocumentBeforeSave([In][MarshalAs(UnmanagedType.Interface)] object doc, [In] ref bool saveAsUi, [In] ref bool cancel);

    [DispId(9)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void NewDocument([In][MarshalAs(UnmanagedType.Interface)] object doc);

    /// <summary>
    /// Both arguments arrive as untyped COM interfaces, so callers must cast them to the host's
    /// document and window types.
    /// </summary>
    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void WindowActivate([In][MarshalAs(UnmanagedType.Interface)] object doc, [In][MarshalAs(UnmanagedType.Interface)] object wn);

    [DispId(11)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void WindowDeactivate([In][MarshalAs(UnmanagedType.Interface)] object doc, [In][MarshalAs(UnmanagedType.Interface)] object wn);

    [DispId(12)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void WindowSelectionChange([In][MarshalAs(UnmanagedType.Interface)] object sel);

    /// <summary>
    /// sel carries the selection under the click. Cancelling suppresses the host's default context
    /// menu handling.
    /// </summary>
    [DispId(13)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void WindowBeforeRightClick([In][MarshalAs(UnmanagedType.Interface)] object sel, [In] ref bool cancel);

    [DispId(14)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void WindowBeforeDoubleClick([In][MarshalAs(UnmanagedType.Interface)] object sel, [In] ref bool cancel);
}
