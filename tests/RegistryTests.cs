/*
 * Writes and reads registry values through the bridge's handlers under a random key below
 * HKCU\Software\BridgeTests, and tests RegistryKeyParser directly. The last part of each path is
 * the value name and the rest the key; the parser accepts short and long root names in any case, /
 * as well as doubled \ for separators, and gives a null root for an unknown one.
 */
using Bridge.Register;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Bridge.Tests;

public sealed class RegistryTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test writes under its own key.
    /// </summary>
    private readonly string _key = $"HKCU\\Software\\BridgeTests\\{Guid.NewGuid():N}";

    [Fact]
    public void SetRegistryValueThenGetRegistryValue()
    {
        Wire.Answer("SetRegistryValue", new { key = $"{_key}\\Name", value = "abc" });

        Assert.Equal("abc", (string)Wire.Answer("GetRegistryValue", new { key = $"{_key}\\Name" }));
    }

    [Fact]
    public void SetRegistryValuesThenGetRegistryValues()
    {
        var values = new Dictionary<string, string> { [$"{_key}\\First"] = "1", [$"{_key}\\Second"] = "2" };
        Wire.Answer("SetRegistryValues", new { values });

        // A key never set comes back in the answer as JSON null.
        var answer = Wire.Answer("GetRegistryValues", new { keys = values.Keys.Concat(new[] { $"{_key}\\Missing" }) });

        Assert.Equal("1", (string)answer[$"{_key}\\First"]);
        Assert.Equal("2", (string)answer[$"{_key}\\Second"]);
        Assert.Equal(JTokenType.Null, answer[$"{_key}\\Missing"].Type);
    }

    [Fact]
    public void GetRegistryKeyExists()
    {
        Wire.Answer("SetRegistryValue", new { key = $"{_key}\\Sub\\Name", value = "abc" });

        // Sub exists because setting Sub\Name created it; Other was never written.
        Assert.True((bool)Wire.Answer("GetRegistryKeyExists", new { key = $"{_key}\\Sub" }));
        Assert.False((bool)Wire.Answer("GetRegistryKeyExists", new { key = $"{_key}\\Other" }));
    }

    [Fact]
    public void GetRegistryRootCurrentUserAnswersAKeyToWriteUnder()
    {
        // The answered root must be a path the set and get handlers accept for writing.
        var root = (string)Wire.Answer("GetRegistryRootCurrentUser");
        var key = $"{root}\\{Guid.NewGuid():N}";
        Wire.Answer("SetRegistryValue", new { key, value = "abc" });

        Assert.Equal("abc", (string)Wire.Answer("GetRegistryValue", new { key }));
    }

    [Fact]
    public void RegistryKeyParserSplitsRootSubKeyAndName()
    {
        // In the string this is HKCU/Software\\App\Value; the slash and the doubled backslash both
        // end up as single separators.
        var parser = new RegistryKeyParser("HKCU/Software\\\\App\\Value");
        Assert.Same(Registry.CurrentUser, parser.RegistryKey);
        Assert.Equal("Software\\App", parser.RegistrySubKey);
        Assert.Equal("Value", parser.KeyName);

        Assert.Same(Registry.CurrentUser, new RegistryKeyParser("HKEY_CURRENT_USER\\Software\\Value").RegistryKey);

        parser = new RegistryKeyParser("hklm\\System\\Value");
        Assert.Same(Registry.LocalMachine, parser.RegistryKey);
        Assert.Equal("System", parser.RegistrySubKey);

        // With an unknown root the key is null, the whole path becomes the subkey with
        // backslashes, and the name is empty.
        parser = new RegistryKeyParser("HKXX/Software/Value");
        Assert.Null(parser.RegistryKey);
        Assert.Equal("HKXX\\Software\\Value", parser.RegistrySubKey);
        Assert.Equal("", parser.KeyName);
    }
}
