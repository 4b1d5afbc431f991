/*
 * Drives one shared Excel instance through late-bound COM calls made via the ComObject helpers.
 * GetExcelApplication guards every member. Only Open and the Workbooks lookup, which Document.Open
 * and Document.Count use, may start Excel. Every other member passes create false and does nothing
 * when Excel is not running. DisposeLater only raises a flag, and the next GetExcelApplication
 * call releases the instance before answering. The nested classes wrap the workbook collection,
 * the selection, the application window and the ExcelBasic object.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace Bridge.Office;

internal sealed class Excel
{
    static Excel()
    {
        OFalse[0] = false;
        OTrue[0]  = false;
    }

    private static readonly object[] OFalse = new object[1];
    private static readonly object[] OTrue  = new object[1];
    /// <summary>
    /// Missing.Value is passed for each optional COM parameter that is left out, so Excel applies
    /// its own default for that slot.
    /// </summary>
    private static readonly object   Missing = System.Reflection.Missing.Value;

    /// <summary>
    ///     Open Excel
    /// </summary>
    public static bool Open()
    {
        // True when an instance was already cached or was just created. False when the
        // Excel.Application ProgID is not registered or creation throws.
        return GetExcelApplication() != null;
    }

    /// <summary>
    /// The single cached Excel application object that all nested classes use. It is null before
    /// the first start and after Release.
    /// </summary>
    private static object? _mExcel;

    /// <summary>
    /// The order matters. A pending dispose runs first, so a flagged instance is released instead
    /// of reused. Next, the cached instance is returned if there is one. Only when create is true
    /// is a new instance started. Dispose clears the flag before calling this with create false,
    /// which keeps the two methods from calling each other endlessly.
    /// </summary>
    private static object? GetExcelApplication(bool create = true)
    {
        if (MbNeedToDispose)
        {
            Dispose();
        }

        if (_mExcel != null)
        {
            return _mExcel;
        }

        if (!create)
        {
            return null;
        }

        try
        {
            var type = Type.GetTypeFromProgID("Excel.Application");
            // Type is null when Excel is not registered on the machine, and the answer is null
            // without an exception.
            if (type == null)
            {
                return null;
            }

            _mExcel = Activator.CreateInstance(type);
            return _mExcel;
        }
        catch (Exception)
        {
            // Any failure during creation answers null, and the caller sees the same result as
            // when Excel is not installed.
            return null;
        }
    }

    /// <summary>
    ///     Release Excel
    /// </summary>
    public static void Release()
    {
        if (_mExcel == null)
        {
            return;
        }

        ComObject.DisposeObject(ref _mExcel);
        // The field is cleared explicitly after the helper releases the object, so the next call
        // with create true starts a fresh instance.
        _mExcel = null;
    }

    /// <summary>
    /// Raised by DisposeLater and consumed by the next GetExcelApplication call, which then runs
    /// Dispose. Dispose lowers it again.
    /// </summary>
    public static bool MbNeedToDispose;

    /// <summary>
    ///     Dispose the Excel object later
    /// </summary>
    public static void DisposeLater()
    {
        MbNeedToDispose = true;
    }

    /// <summary>
    ///     Dispose Excel
    /// </summary>
    public static void Dispose()
    {
        // The flag is cleared before GetExcelApplication runs, because that method would otherwise
        // call Dispose again.
        MbNeedToDispose = false;
        if (GetExcelApplication(false) == null)
        {
            return;
        }

        Release();
    }

    /// <summary>
    ///     Quit Excel
    /// </summary>
    public static void Quit()
    {
        var wrapper = GetExcelApplication(false);
        if (wrapper is null)
        {
            return;
        }

        // Quit gets three Missing arguments. The thread then blocks for 500 ms before Dispose
        // releases the cached reference, after which a later Open starts a new instance.
        ComObject.InvokeMethod(wrapper, "Quit", [Missing, Missing, Missing]);

        Thread.Sleep(500);
        Dispose();
    }

    /// <summary>
    ///     Set the default printer
    /// </summary>
    public static void SetPrinter(string szPrinter, bool bSetAsDefault)
    {
        if (GetExcelApplication(false) is null)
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

        // The names pair with rgValues by position, so Printer receives szPrinter and
        // DoNotSetAsSysDefault receives the flag.
        var rgNames = new[]
        {
            "Printer",
            "DoNotSetAsSysDefault"
        };

        // FilePrintSetup runs on the ExcelBasic object with named arguments. Nothing happens when
        // Excel is not running.
        Basic.InvokeMember("FilePrintSetup", rgNames, rgValues);
    }

    /// <summary>
    ///     Set the default printer
    /// </summary>
    public static void SetPrinter(string szPrinter)
    {
        // Passing false gives DoNotSetAsSysDefault 1, so only Excel's printer changes.
        SetPrinter(szPrinter, false);
    }

    /// <summary>
    ///     Print Excel document
    /// </summary>
    /// <param name="nAmount">Number of copies to print</param>
    public static void Print(int nAmount)
    {
        var wrapper = GetExcelApplication(false);
        if (wrapper is null)
        {
            return;
        }

        // Only the third argument, Copies, is set. Every other PrintOut parameter stays Missing,
        // so Excel's defaults apply.
        ComObject.InvokeMethod(wrapper, "PrintOut", new object[]
        {
            Missing, // From 
            Missing, // To
            nAmount, // Copies
            Missing, // Preview
            Missing, // ActivePrinter
            Missing, // PrintToFile 
            Missing, // Collate
            Missing, // PrToFileName
            Missing, // IgnorePrintAreas
            Missing,
            Missing,
            Missing,
            Missing,
            Missing,
            Missing,
            Missing,
            Missing,
            Missing,
            Missing
        });

        // The call blocks, polling every 100 ms, until BackgroundPrintingStatus reaches 0 or the
        // cached instance is released. The property value is cast to int.
        while (_mExcel != null && (int)ComObject.GetProperty(_mExcel, "BackgroundPrintingStatus", null) > 0)
        {
            Thread.Sleep(100);
        }
    }

    /// <summary>
    ///     Handling of Collection of Excel-Document interfaces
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
            // Workaround because otherwise excel might throw an error because of a wrong formatting culture
            var culture = Thread.CurrentThread.CurrentCulture;
            // The previous culture is restored on each path below that reaches its return
            // statement.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            // The culture is put back here because this return skips the restore at the end.
            if (GetExcelApplication(false) is null)
            {
                Thread.CurrentThread.CurrentCulture = culture;
                return null;
            }

            // Collection goes through the creating path, but Excel is already running at this
            // point, so it returns the cached instance.
            var collection = Collection;
            if (collection is null)
            {
                return null;
            }

            // ReadOnly is false, so the workbook opens editable. The call returns the workbook
            // object, which is null-able like every result of InvokeMethod.
            var result = ComObject.InvokeMethod(collection, "Open", new[]
            {
                szFile,             // Filename
                Missing,            // UpdateLinks
                false,              // ReadOnly
                Missing,            // Format
                Missing,            // Password
                Missing,            // WriteResPassword
                Missing,            // IgnoreReadOnlyRecommended
                Missing,            // Origin
                Missing,            // Delimiter
                Missing,            // Editable
                Missing,            // Notify
                Missing,            // Converter
                Missing,            // AddToMru
                Missing,            // Local
                Missing             // CorruptLoad
            });

            // Only the Workbooks collection is released. The returned workbook stays alive for the
            // caller, who passes it to SetSaved, Close, Save or Focus.
            ComObject.DisposeObject(ref collection);

            Thread.CurrentThread.CurrentCulture = culture;
            return result;
        }

        /// <summary>
        /// Uses GetExcelApplication with create true, so reading this property starts Excel when it
        /// is not running.
        /// </summary>
        private static object? Collection
        {
            get
            {
                var wrapper = GetExcelApplication();
                if (wrapper is null)
                {
                    return null;
                }

                return ComObject.GetProperty(wrapper, "Workbooks", null);
            }
        }

        /// <summary>
        /// Reading Count can start Excel through Collection. It returns 0 when Excel cannot be
        /// obtained or the property read returns null.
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
            // Setting Saved changes only Excel's unsaved-changes flag on the workbook; no file is
            // written.
            ComObject.SetProperty(document, "Saved", new object[]
            {
                bSaved // Saved 
            });
        }

        /// <summary>
        ///     Close a document
        /// </summary>
        /// <param name="document">The document to close</param>
        public static void Close(object document)
        {
            // All three Close arguments are Missing, so Excel decides whether to prompt about
            // unsaved changes.
            ComObject.InvokeMethod(document, "Close", new[] 
            {
                Missing, // SaveChanges
                Missing,
                Missing
            });
        }

        /// <summary>
        ///     Save the document
        /// </summary>
        /// <param name="document">Document to save</param>
        /// <param name="szPath">New path of the document</param>
        public static void Save(object document, string szPath)
        {
            // Only the file name is given. The format and all other SaveAs options stay at Excel's
            // defaults.
            ComObject.InvokeMethod(document, "SaveAs", new[]
            {
                szPath,         // FileName,            
                Missing,        // FileFormat
                Missing,
                Missing,
                Missing,
                Missing,
                Missing,
                Missing,
                Missing,
                Missing,
                Missing,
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
            // Activate makes this workbook the active one in the running Excel instance.
            ComObject.InvokeMethod(document, "Activate", null);
        }
    }

    public static class Selection
    {
        public static void MoveToBegin()
        {
            var wrapper = GetExcelApplication(false);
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

    public static class Window
    {
        /// <summary>
        ///     Maximize the window
        /// </summary>
        public static void Maximize()
        {
            var wrapper = GetExcelApplication(false);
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
                var wrapper = GetExcelApplication(false);
                if (wrapper is null)
                {
                    return false;
                }

                // Uses the two-argument GetProperty overload and casts the result to bool.
                return (bool)ComObject.GetProperty(wrapper, "Visible");
            }
            set
            {
                var wrapper = GetExcelApplication(false);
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
#pragma warning disable CA1822
        public static void Focus()
#pragma warning restore CA1822
        {
            var wrapper = GetExcelApplication(false);
            if (wrapper is null)
            {
                return;
            }

            // Activate is invoked on the application object itself rather than on a workbook.
            ComObject.InvokeMethod(wrapper, "Activate", null);
        }
    }

    /// <summary>
    ///     Basic handling for Excel application
    /// </summary>
    public static class Basic
    {
        public static object? InvokeMember(string szMember, string[] rgNames, object[] rgValues)
        {
            var wrapper = GetExcelApplication(false);
            if (wrapper is null)
            {
                return null;
            }

            // The member is invoked by name on the ExcelBasic object through reflection. rgNames
            // are passed as named parameters, so each value binds by name rather than by position.
            // The result is whatever the member returns, or null when Excel is not running.
            var basic = ComObject.GetProperty(wrapper, "ExcelBasic", null)!;
            return basic.GetType().InvokeMember(szMember,
                                                BindingFlags.InvokeMethod,
                                                null,
                                                basic,
                                                rgValues, null, null, rgNames);
        }
    }
}
