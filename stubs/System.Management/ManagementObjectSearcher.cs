// Stand-in for WMI's System.Management, a Windows service (Mono's assembly only throws): the
// members that GetPrinterInfoHandler calls. It answers the Win32_Printer query with one object per
// CUPS printer, read with `lpoptions -p NAME`.
using System.Diagnostics;
using System.Drawing.Printing;
using System.Text.RegularExpressions;

namespace System.Management;

public sealed class ManagementObjectSearcher : IDisposable
{
    private static readonly Regex Option = new(@"(?<key>[^\s=]+)(?:=(?<value>(?:'[^']*'|""[^""]*""|\\.|[^\s'""\\])*))?");
    private static readonly Regex Quoting = new(@"'([^']*)'|""([^""]*)""|\\(.)");

    private readonly string _queryString;

    public ManagementObjectSearcher(string queryString)
    {
        _queryString = queryString;
    }

    public IEnumerable<ManagementObject> Get()
    {
        // Unlike System.Management, which runs any WQL query, this stub answers only queries
        // ending in FROM Win32_Printer; others throw NotSupportedException.
        if (!_queryString.EndsWith("FROM Win32_Printer", StringComparison.OrdinalIgnoreCase))
        {
            throw new NotSupportedException($"Only the Win32_Printer query is answered, not '{_queryString}'.");
        }

        return PrinterSettings.InstalledPrinters.Cast<string>().Select(GetPrinter).ToArray();
    }

    private static ManagementObject GetPrinter(string name)
    {
        var options = GetOptions(name);
        string Value(string key) => options.TryGetValue(key, out var value) ? value : "";

        // Only these eight properties exist here, unlike a real Win32_Printer instance with many
        // more; other names fail in the indexer.
        return new ManagementObject(new Dictionary<string, object>
        {
            ["Name"] = name,
            ["Network"] = (int.Parse(Value("printer-type")) & 0x2) != 0,
            ["Description"] = Value("printer-info"),
            ["PortName"] = Value("device-uri"),
            ["ExtendedPrinterStatus"] = Value("printer-state") switch { "4" => (ushort)4, "5" => (ushort)8, _ => (ushort)3 },
            ["DetectedErrorState"] = Value("printer-state-reasons") == "none" ? (ushort)2 : (ushort)1,
            ["WorkOffline"] = Value("printer-is-accepting-jobs") != "true",
            ["Location"] = Value("printer-location"),
        });
    }

    private static Dictionary<string, string> GetOptions(string printerName)
    {
        using var process = Process.Start(new ProcessStartInfo("lpoptions", $"-p \"{printerName}\"") { UseShellExecute = false, RedirectStandardOutput = true });
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        return Option.Matches(output).Cast<Match>().ToDictionary((x) => x.Groups["key"].Value, (x) => Quoting.Replace(x.Groups["value"].Value, (q) => q.Groups[1].Value + q.Groups[2].Value + q.Groups[3].Value));
    }

    public void Dispose()
    {
    }
}

public sealed class ManagementObject
{
    private readonly Dictionary<string, object> _properties;

    internal ManagementObject(Dictionary<string, object> properties)
    {
        _properties = properties;
    }

    public object this[string propertyName] => _properties[propertyName];
}
