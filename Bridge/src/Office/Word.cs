/*
 * Drives one shared Word instance through late-bound COM calls and listens to its application
 * events. ApplicationEvents2SinkHelper receives those events. Every handler only writes a trace
 * line, except Quit, which calls Word.DisposeLater so that the next access releases the stale
 * instance. GetWordApplication guards every Word member: it applies a pending dispose, probes the
 * cached instance, and when allowed starts Word and advises the sink on its event connection
 * point. Release undoes both. GetAddIn and CheckAddIn first restore a registry load setting for an
 * add-in, then search Word's COM add-ins by description and wait for the match to connect.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace Bridge.Office;

/// <summary>
/// ClassInterfaceType.None gives the sink no generated class interface, so COM reaches it only
/// through the event interface it implements.
/// </summary>
[ClassInterface(ClassInterfaceType.None)]
public sealed class ApplicationEvents2SinkHelper : IApplicationEvents2
{
    public void Startup()
    {
        System.Diagnostics.Trace.WriteLine("Startup() called.");
    }

    public void Quit()
    {
        System.Diagnostics.Trace.WriteLine("Quit() called.");
        // Word is shutting down by itself here. The cached reference is only flagged, and the next
        // GetWordApplication call releases it.
        Word.DisposeLater();
    }

    public void DocumentChange()
    {
        System.Diagnostics.Trace.WriteLine("DocumentChange() called.");
    }

    public void DocumentOpen(object doc)
    {
        System.Diagnostics.Trace.WriteLine("DocumentOpen() called.");
    }

    /// <summary>
    /// cancel is left unchanged, so Word always goes ahead with the close; the same holds for every
    /// other handler here that takes cancel.
    /// </summary>
    public void DocumentBeforeClose(object doc, ref bool cancel)
    {
        System.Diagnostics.Trace.WriteLine("DocumentBeforeClose() called.");
    }

    public void DocumentBeforePrint(object doc, ref bool cancel)
    {
        System.Diagnostics.Trace.WriteLine("DocumentBeforePrint() called.");
    }

    public void DocumentBeforeSave(object doc, ref bool saveAsUi, ref bool cancel)
    {
        System.Diagnostics.Trace.WriteLine("DocumentBeforeSave() called.");
    }

    public void NewDocument(object doc)
    {
        System.Diagnostics.Trace.WriteLine("NewDocument() called.");
    }

    public void WindowActivate(object doc, object wn)
    {
        System.Diagnostics.Trace.WriteLine("WindowActivate() called.");
    }

    public void WindowDeactivate(object doc, object wn)
    {
        System.Diagnostics.Trace.WriteLine("WindowDeactivate() called.");
    }

    public void WindowSelectionChange(object sel)
    {
        System.Diagnostics.Trace.WriteLine("WindowSelectionChange() called.");
    }

    public void WindowBeforeRightClick(object sel, ref bool cancel)
    {
        System.Diagnostics.Trace.WriteLine("WindowBeforeRightClick() called.");
    }

    public void WindowBeforeDoubleClick(object sel, ref bool cancel)
    {
        System.Diagnostics.Trace.WriteLine("WindowBeforeDoubleClick() called.");
    }
}

public sealed class Word
{
    static Word()
    {
        OFalse[0] = false;
        OTrue[0]  = false;
    }

    private static readonly object[] OFalse = new object[1];
    private static readonly object[] OTrue  = new object[1];
    private static readonly object Missing = System.Reflection.Missing.Value;
    /// <summary>
    /// The cookie that Advise returned. Nonzero means the sink is registered and Release must call
    /// Unadvise with it.
    /// </summary>
    private static int _sinkCookie;
    /// <summary>
    /// The connection point the sink is advised on. It is kept so Release can unadvise and release
    /// it.
    /// </summary>
    private static IConnectionPoint? _connectionPoint;
    /// <summary>
    /// Holds the sink object for as long as it is advised.
    /// </summary>
    private static ApplicationEvents2SinkHelper? _sink;
    /// <summary>
    /// The single cached Word application object. It is null before the first start and after
    /// Release.
    /// </summary>
    private static object? _mWord;

    /// <summary>
    ///     Open Word
    /// </summary>
    public static bool Open()
    {
        // True when an instance was cached and still responds, or was just created.
        return GetWordApplication() != null;
    }

    /// <summary>
    /// The order matters. A pending dispose runs first. A cached instance is then probed and reused
    /// if it answers. Only when create is true is a new instance started. Dispose clears the flag
    /// before calling this with create false, which keeps the two methods from calling each other
    /// endlessly.
    /// </summary>
    private static object? GetWordApplication(bool create = true)
    {
        if (MbNeedToDispose)
        {
            Dispose();
        }

        if (_mWord != null)
        {
            try
            {
                // Reading Build serves as a liveness check, and its value is not used. If Word has
                // exited, the property read throws and the catch releases the stale state.
                var build = (string)ComObject.GetProperty(_mWord, "Build");
                return _mWord;
            }
            catch (Exception)
            {
                // After Release the field is null, so the code falls through: with create true a
                // new instance is started, and with create false the answer is null.
                Release();
            }
        }

        if (!create)
        {
            return null;
        }

        try
        {
            var type = Type.GetTypeFromProgID("Word.Application");
            if (type == null)
            {
                // Type is null when the Word.Application ProgID is not registered, and the answer
                // is null.
                return null;
            }

            _mWord                                = Activator.CreateInstance(type);
            // An instance that is not a connection point container yields null here, so no events
            // are joined, but Word is still returned.
            var connectionPointContainer = _mWord as IConnectionPointContainer;
            // The interface id passed to FindConnectionPoint. The sink must implement the
            // interface it names for Advise to succeed.
            var id                       = new Guid("000209FE-0000-0000-C000-000000000046");
            connectionPointContainer?.FindConnectionPoint(ref id, out _connectionPoint);
            _sink = new ApplicationEvents2SinkHelper();
            // Advise registers the sink and stores the cookie that Release needs. When no
            // connection point was found, this is skipped and the cookie stays 0.
            _connectionPoint?.Advise(_sink!, out _sinkCookie);

            return _mWord;
        }
        catch (Exception)
        {
            // Once created, Word is answered even when its events could not be joined.
            return _mWord;
        }
    }

    /// <summary>
    ///     Release Word
    /// </summary>
    public static void Release()
    {
        // Events are unhooked only when a sink was advised. Unadvise and the release of the
        // connection point sit in separate try blocks, so a failure in the first still lets the
        // second run.
        if (_sinkCookie != 0 && _connectionPoint is not null)
        {
            try
            {
                _connectionPoint.Unadvise(_sinkCookie);
            }
            catch (Exception)
            {
            }

            try
            {
                Marshal.ReleaseComObject(_connectionPoint);
            }
            catch (Exception)
            {
            }

            // All three event fields are reset together, so a later start can advise a fresh sink.
            _connectionPoint = null;
            _sink       = null;
            _sinkCookie = 0;
        }

        if (_mWord is null)
        {
            return;
        }

        ComObject.DisposeObject(ref _mWord);
        // The field is cleared explicitly so the next creating call starts a new instance.
        _mWord = null;
    }

    /// <summary>
    /// Raised by DisposeLater, including from the sink's Quit event, and consumed by the next
    /// GetWordApplication call. Dispose lowers it again.
    /// </summary>
    public static bool MbNeedToDispose;

    /// <summary>
    ///     Dispose the Word object later
    /// </summary>
    public static void DisposeLater()
    {
        MbNeedToDispose = true;
    }

    /// <summary>
    ///     Dispose Word
    /// </summary>
    public static void Dispose()
    {
        // The flag is cleared before GetWordApplication runs, because that method would otherwise
        // call Dispose again.
        MbNeedToDispose = false;
        if (GetWordApplication(false) == null)
        {
            return;
        }

        Release();
    }

    /// <summary>
    ///     Quit Word
    /// </summary>
    public static void Quit()
    {
        var wrapper = GetWordApplication(false);
        if (wrapper is null)
        {
            return;
        }

        // Quit gets three Missing arguments. The thread then blocks for 500 ms before Dispose
        // releases the events and the cached reference. Dispose also lowers a flag raised by the
        // sink's Quit event in the meantime.
        ComObject.InvokeMethod(wrapper, "Quit", [Missing, Missing, Missing]);

        Thread.Sleep(500);
        Dispose();
    }

    /// <summary>
    ///     Set the default printer
    /// </summary>
    public static void SetPrinter(string szPrinter, bool bSetAsDefault)
    {
        if (GetWordApplication(false) is null)
        {
            return;
        }

        // The flag becomes the DoNotSetAsSysDefault argument: bSetAsDefault true gives 0, and
        // false gives 1.
        var nDoNotSetAsDefault = bSetAsDefault ? 0 : 1;

        var rgValues = new object[]
        {
            szPrinter,
            nDoNotSetAsDefault
        };

        // The names pair with rgValues by position as named arguments: Printer receives szPrinter,
        // and DoNotSetAsSysDefault receives the flag.
        var rgNames = new[]
        {
            "Printer",
            "DoNotSetAsSysDefault"
        };

        // Word's Basic.InvokeMember always calls FilePrintSetup on the WordBasic object, so no
        // member name is passed here.
        Basic.InvokeMember(rgNames, rgValues);
    }

    /// <summary>
    ///     Set the default printer
    /// </summary>
    public static void SetPrinter(string szPrinter)
    {
        // Passing false gives DoNotSetAsSysDefault 1, so only Word's printer changes.
        SetPrinter(szPrinter, false);
    }

    /// <summary>
    ///     Print a document
    /// </summary>
    /// <param name="nAmount">Amount of copies to print</param>
    /// <param name="collate"></param>
    public static void Print(int nAmount, bool collate = false)
    {
        var wrapper = GetWordApplication(false);
        if (wrapper is null)
        {
            return;
        }

        // Background is false, which requests foreground printing. Copies receives nAmount and
        // Collate receives collate; all other parameters stay Missing.
        ComObject.InvokeMethod(wrapper, "PrintOut", new object[]
        {
            false, // Background
            Missing, // Append 
            Missing, // Range 
            Missing, // OutputFileName 
            Missing, // From 
            Missing, // To 
            Missing, // Item
            nAmount, // Copies 
            Missing, // Pages,
            Missing, // PageType 
            Missing, // PrintToFile 
            collate, // Collate 
            Missing, // FileName 
            Missing, // ActivePrinterMacGX 
            Missing, // ManualDuplexPrint 
            Missing, // PrintZoomColumn 
            Missing, // PrintZoomRow 
            Missing, // PrintZoomPaperWidth 
            Missing  // PrintZoomPaperHeight
        });

        // The call still polls BackgroundPrintingStatus every 100 ms until it reaches 0 or the
        // cached instance is released. The property value is cast to int.
        while (_mWord != null && (int)ComObject.GetProperty(_mWord, "BackgroundPrintingStatus", null) > 0)
        {
            Thread.Sleep(100);
        }
    }

    /// <summary>
    ///     Find an Office-Addin on the system
    /// </summary>
    /// <param name="szName">Name of the COM-Addin</param>
    /// <returns>COM-Addin object</returns>
    public static object? GetAddIn(string szName)
    {
        // Any exception along the way is swallowed, and the answer is null.
        try
        {
            // The registry load setting is restored before Word is reached.
            ReEnableAddIn();
            // Uses create true, so this call starts Word when it is not running.
            var wrapper = GetWordApplication();
            if (wrapper != null)
            {
                object? comAddIn = null;

                // Get COMAddIns
                var comAddIns = ComObject.GetProperty(wrapper, "COMAddIns", null);
                if (comAddIns != null)
                {
                    var count = (int)ComObject.GetProperty(comAddIns, "Count", null);

                    // COM collections index from 1, so i runs from 1 to count inclusive. A count
                    // of 0 skips the loop.
                    for (var i = 1; i <= count; i++)
                    {
                        var addIn = ComObject.InvokeMethod(comAddIns, "Item", i);

                        // Description = Add In Name
                        if (String.Compare((string)ComObject.GetProperty(addIn, "Description", null),
                                           szName,
                                           StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // The first add-in whose Description matches, ignoring case, is kept
                            // and not released. Every non-matching item is released on the line
                            // below.
                            comAddIn = addIn;
                            break;
                        }

                        // Dispose Object if item isn't the add in
                        ComObject.DisposeObject(ref addIn);
                    }

                    // No match: the collection is released and the answer is null.
                    if (comAddIn is null)
                    {
                        ComObject.DisposeObject(ref comAddIns);
                        return null;
                    }

                    // Connect the add in if it's the add in but not connected
                    if (!(bool)ComObject.GetProperty(comAddIn, "Connect", null))
                    {
                        // An unconnected add-in is polled every 100 ms for up to 5 seconds, in
                        // case it connects in that time.
                        var end = DateTime.Now.Add(new TimeSpan(0, 0, 5));
                        while (DateTime.Now < end && !(bool)ComObject.GetProperty(comAddIn, "Connect", null))
                        {
                            Thread.Sleep(100);
                        }
                    }

                    // Connected: only the collection is released, and the caller receives the
                    // add-in object and is responsible for it.
                    if ((bool)ComObject.GetProperty(comAddIn, "Connect", null))
                    {
                        ComObject.DisposeObject(ref comAddIns);
                        return comAddIn;
                    }

                    // Still unconnected after the wait: both objects are released and the answer
                    // is null.
                    ComObject.DisposeObject(ref comAddIn);
                    ComObject.DisposeObject(ref comAddIns);
                }
            }
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    ///     Reenable Add-In if needed
    /// </summary>
    private static void ReEnableAddIn()
    {
        // The key is opened writable so the value can be changed. A missing key or value changes
        // nothing. Errors are swallowed, including a value that is not an int, where the cast
        // throws.
        try
        {
            using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Word\\Addins\\Hybrid SaaS Word Add-In", true);

            if (key is not null)
            {
                var val = key.GetValue("LoadBehavior");
                if (val is not null)
                {
                    // Any other value is overwritten with 3: a value of 2 becomes 3, and a value
                    // of 3 is left untouched.
                    if ((int)val != 0x00000003)
                    {
                        key.SetValue("LoadBehavior", 0x00000003);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///     Find an Office-Addin on the system
    /// </summary>
    /// <param name="szName">Name of the COM-Addin</param>
    /// <returns>COM-Addin object</returns>
    public static int CheckAddIn(string szName)
    {
        // The search matches GetAddIn but answers a status code instead of the add-in. -1 remains
        // when Word cannot be obtained, an exception is thrown, or no add-in matches. 1 means the
        // COMAddIns collection was unavailable, 2 means the add-in was found but did not connect
        // within 5 seconds, and 0 means it is connected.
        var result = -1;

        try
        {
            ReEnableAddIn();
            // Uses create true, so a status check can start Word.
            var wrapper = GetWordApplication();
            if (wrapper != null)
            {
                object? comAddIn = null;

                // Get COMAddIns
                var comAddIns = ComObject.GetProperty(wrapper, "COMAddIns", null);
                if (comAddIns != null)
                {
                    var count = (int)ComObject.GetProperty(comAddIns, "Count", null);
                    for (var i = 1; i <= count; i++)
                    {
                        var addIn = ComObject.InvokeMethod(comAddIns, "Item", i);

                        // Description = Add In Name
                        if (String.Compare((string)ComObject.GetProperty(addIn, "Description", null),
                                           szName,
                                           StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            comAddIn = addIn;
                            break;
                        }

                        // Dispose addin if item isn't the add in
                        ComObject.DisposeObject(ref addIn);
                    }

                    if (comAddIn is null)
                    {
                        ComObject.DisposeObject(ref comAddIns);
                        // A missing add-in is reported as -1, the same code used for a missing
                        // Word instance.
                        return result;
                    }

                    // Connect the add in if it's the add in but not connected
                    if (!(bool)ComObject.GetProperty(comAddIn, "Connect", null))
                    {
                        // As in GetAddIn, the add-in is polled every 100 ms for up to 5 seconds.
                        var end = DateTime.Now.Add(new TimeSpan(0, 0, 5));
                        while (DateTime.Now < end && !(bool)ComObject.GetProperty(comAddIn, "Connect", null))
                        {
                            Thread.Sleep(100);
                        }
                    }

                    if ((bool)ComObject.GetProperty(comAddIn, "Connect", null))
                    {
                        result = 0;
                    }
                    // The add-in was found, but the connect flag is not set, return 2
                    else
                    {
                        result = 2;
                    }

                    // Unlike GetAddIn, both objects are always released here, because only the
                    // status code leaves the method.
                    ComObject.DisposeObject(ref comAddIn);
                    ComObject.DisposeObject(ref comAddIns);
                }
                else
                {
                    // COMAddIns collection is not available, return 1
                    result = 1;
                }
            }
        }
        catch (Exception)
        {
        }

        return result;
    }


    /// <summary>
    ///     Document object handling
    /// </summary>
    public static class Document
    {
        /// <summary>
        ///     Open an Document
        /// </summary>
        /// <param name="szFile">Filename of the document</param>
        /// <returns>Document object</returns>
        public static object? Open(string szFile)
        {
            // Unlike the Excel version, no culture is switched around this call.
            if (GetWordApplication(false) is null)
            {
                return null;
            }

            // Collection goes through the creating path, but Word is already running at this
            // point, so it returns the cached instance.
            var collection = Collection;
            if (collection is null)
            {
                return null;
            }

            // ReadOnly is false and Visible is true, so the document opens editable in a visible
            // window.
            var result = ComObject.InvokeMethod(collection, "Open", new[]
            {
                szFile,                       // Filename
                Missing,                      // ConfirmConversions
                false,                        // ReadOnly
                Missing,                      // AddToRecentFiles
                Missing,                      // PasswordDocument
                Missing,                      // PasswordTemplate
                Missing,                      // Revert
                Missing,                      // WritePasswordDocument
                Missing,                      // WritePasswordTemplate
                Missing,                      // Format
                Missing,                      // Encoding
                true,                         // Visible
                Missing,                      // OpenAndRepair
                Missing,                      // DocumentDirection
                Missing,                      // NoEncodingDialog
                Missing                       // XMLTransform
            });
            // Only the Documents collection is released. The returned document stays alive for the
            // caller, who passes it to SetSaved, Close, Save or Focus.
            ComObject.DisposeObject(ref collection);

            return result;
        }

        /// <summary>
        /// Uses GetWordApplication with create true, so reading this property starts Word when it
        /// is not running.
        /// </summary>
        private static object? Collection
        {
            get
            {
                var wrapper = GetWordApplication();
                if (wrapper is null)
                {
                    return null;
                }

                return ComObject.GetProperty(wrapper, "Documents", null);
            }
        }

        /// <summary>
        ///     Get the Amount documents opened in Word
        /// </summary>
        public static int Count
        {
            get
            {
                var collection = Collection;
                if (collection is null)
                {
                    return 0;
                }

                var result = ComObject.GetProperty(collection, "Count", null);
                if (result is null)
                {
                    return 0;
                }

                ComObject.DisposeObject(ref collection);
                return (int)result;
            }
        }

        /// <summary>
        ///     Set if the document was saved
        /// </summary>
        /// <param name="document">The document to save</param>
        /// <param name="bSaved">Boolean if the document is saved</param>
        public static void SetSaved(object document, bool bSaved)
        {
            // Setting Saved changes only Word's unsaved-changes flag on the document; no file is
            // written.
            ComObject.SetProperty(document, "Saved", new object[]
            {
                bSaved
            });
        }

        /// <summary>
        ///     Close a document
        /// </summary>
        /// <param name="document">The document to close</param>
        public static void Close(object document)
        {
            // SaveChanges is Missing, so Word decides whether to prompt about unsaved changes.
            ComObject.InvokeMethod(document, "Close", new[]
            {
                Missing, // SaveChanges
                Missing, // OriginalFormat
                Missing  // RouteDocument
            });
        }

        /// <summary>
        ///     Save the document
        /// </summary>
        /// <param name="document">Document to save</param>
        /// <param name="szPath">New path of the document</param>
        public static void Save(object document, string szPath)
        {
            // Only the file name is given, so the format and all other SaveAs options stay at
            // Word's defaults.
            ComObject.InvokeMethod(document, "SaveAs", new[]
            {
                szPath, // FileName,            
                Missing, // FileFormat
                Missing, // LockComments
                Missing, // PassWord
                Missing, // AddToMru
                Missing, // WritePassword
                Missing, // ReadOnlyRecommended
                Missing, // EmbedTrueTypeFonts
                Missing, // SaveNativePictureFormat
                Missing, // SaveFormsData
                Missing, // SaveAsAOCELetter
                Missing,
                Missing,
                Missing,
                Missing,
                Missing
            });
        }

        /// <summary>
        ///     Focused window to an document
        /// </summary>
        /// <param name="document">The document to set on focus</param>
        public static void Focus(object document)
        {
            // Activate makes this document the active one in the running Word instance.
            ComObject.InvokeMethod(document, "Activate", null);
        }
    }

    /// <summary>
    ///     Selection object handling
    /// </summary>
    public static class Selection
    {
        /// <summary>
        ///     Move the cursor to the begin of the document
        /// </summary>
        public static void MoveToBegin()
        {
            var wrapper = GetWordApplication(false);
            if (wrapper is null)
            {
                return;
            }

            var selection = ComObject.GetProperty(wrapper, "Selection", null);
            if (selection is null)
            {
                return;
            }

            // SetRange is invoked with 0 and 0 on the application's current selection. The
            // selection object is then released.
            ComObject.InvokeMethod(selection, "SetRange", 0, 0);
            ComObject.DisposeObject(ref selection);
        }
    }

    /// <summary>
    ///     Window object handling
    /// </summary>
    public static class Window
    {
        /// <summary>
        ///     Maximize the window
        /// </summary>
        public static void Maximize()
        {
            var wrapper = GetWordApplication(false);
            if (wrapper is null)
            {
                return;
            }

            // WindowState is set to 1 on the application object.
            ComObject.SetProperty(wrapper, "WindowState", new object[]
            {
                1 // Val
            });
        }

        public static bool Visible
        {
            get
            {
                var wrapper = GetWordApplication(false);
                if (wrapper is null)
                {
                    return false;
                }

                // Uses the two-argument GetProperty overload and casts the result to bool.
                return (bool)ComObject.GetProperty(wrapper, "Visible");
            }
            set
            {
                var wrapper = GetWordApplication(false);
                if (wrapper is null)
                {
                    return;
                }

                ComObject.SetProperty(wrapper, "Visible", new object[]
                {
                    value
                });
            }
        }

        /// <summary>
        ///     Focused window to an document
        /// </summary>
        public static void Focus()
        {
            var wrapper = GetWordApplication(false);
            if (wrapper is null)
            {
                return;
            }

            // Activate is invoked on the application object itself rather than on a document.
            ComObject.InvokeMethod(wrapper, "Activate", null);
        }
    }

    /// <summary>
    ///     Basic handling for word application
    /// </summary>
    private static class Basic
    {
        /// <summary>
        /// Private, so SetPrinter is the only caller.
        /// </summary>
        public static void InvokeMember(string[] rgNames, object[] rgValues)
        {
            var wrapper = GetWordApplication(false);
            if (wrapper is null)
            {
                return;
            }

            var basic = ComObject.GetProperty(wrapper, "WordBasic", null);
            // FilePrintSetup is called by name on the WordBasic object through reflection, with
            // rgNames as named parameters, so each value binds by name. Any return value is
            // discarded.
            basic.GetType().InvokeMember("FilePrintSetup",
                                         BindingFlags.InvokeMethod, null,
                                         basic, rgValues, null, null, rgNames);
        }
    }
}
