// Stand-in for the WIA automation library (wiaaut.dll) and a scanner device behind it, neither of
// which exists here: the members that WiaScanner calls, with one scanner whose flatbed and
// document feeder give blank white pages. The feeder holds as many sheets as the environment
// variable SCANNER_FEEDER_SHEETS says (1 when unset), loaded again each time the device connects.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace WIA;

public sealed class CommonDialog
{
    /// <summary>
    /// There is one scanner, so it is answered without a picker.
    /// </summary>
    public Device ShowSelectDevice(WiaDeviceType deviceType, bool alwaysSelectDevice, bool cancelError)
    {
        return new DeviceManager().DeviceInfos[0].Connect();
    }

    /// <summary>
    /// Scans one page from the source that the item's Document Handling Select names.
    /// </summary>
    public object ShowTransfer(Item item, string formatId, bool cancelError)
    {
        if ((Convert.ToInt32(item.Properties.GetValue(Property.DocumentHandlingSelect)) & Device.Feeder) != 0 && !item.Device.TakeSheet())
        {
            throw new COMException("The document feeder is empty.", unchecked((int)0x80210003));
        }

        return new ImageFile(Convert.ToInt32(item.Properties.GetValue(Property.HorizontalResolution)),
                             (int)Convert.ToDouble(item.Properties.GetValue(Property.HorizontalExtent)),
                             (int)Convert.ToDouble(item.Properties.GetValue(Property.VerticalExtent)),
                             formatId);
    }
}

public sealed class DeviceManager
{
    public DeviceInfo[] DeviceInfos { get; } = { new DeviceInfo() };
}

public sealed class DeviceInfo
{
    public string DeviceID => "scanner-0";

    public Device Connect()
    {
        return new Device(DeviceID);
    }
}

public sealed class Device : IDevice
{
    internal const int Feeder = 1;
    private const int Flatbed = 2;
    private const int FeedReady = 1;

    private readonly Property _status = new(3087, "Document Handling Status", 0);
    private int _sheets;

    internal Device(string deviceId)
    {
        DeviceID = deviceId;
        var select = new Property(Property.DocumentHandlingSelect, "Document Handling Select", Flatbed);
        Properties = new Properties(_status, select);
        Items = new Items(new Item(this, select));
        _sheets = int.TryParse(Environment.GetEnvironmentVariable("SCANNER_FEEDER_SHEETS"), out var sheets) ? sheets : 1;
        _status.Value = _sheets > 0 ? FeedReady : 0;
    }

    public string DeviceID { get; }

    public Properties Properties { get; }

    public Items Items { get; }

    void IDevice._VtblGap1_1()
    {
    }

    internal bool TakeSheet()
    {
        if (_sheets <= 0)
        {
            return false;
        }

        _status.Value = --_sheets > 0 ? FeedReady : 0;

        return true;
    }
}

public sealed class Items
{
    private readonly Item[] _items;

    internal Items(params Item[] items)
    {
        _items = items;
    }

    /// <summary>
    /// WIA collections are 1-based.
    /// </summary>
    public Item this[int index] => _items[index - 1];
}

public sealed class Item : IItem
{
    internal Item(Device device, Property documentHandlingSelect)
    {
        Device = device;
        Properties = new Properties(new Property(Property.HorizontalResolution, "Horizontal Resolution", 100),
                                    new Property(6148, "Vertical Resolution", 100),
                                    new Property(Property.HorizontalExtent, "Horizontal Extent", 850),
                                    new Property(Property.VerticalExtent, "Vertical Extent", 1100),
                                    documentHandlingSelect);
    }

    internal Device Device { get; }

    public Properties Properties { get; }

    void IItem._VtblGap1_1()
    {
    }
}

public sealed class Properties : IEnumerable<Property>
{
    private readonly Property[] _properties;

    internal Properties(params Property[] properties)
    {
        _properties = properties;
    }

    internal object GetValue(int propertyId)
    {
        return _properties.First((x) => x.PropertyID == propertyId).Value;
    }

    public IEnumerator<Property> GetEnumerator()
    {
        return ((IEnumerable<Property>)_properties).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

public sealed class Property
{
    internal const int DocumentHandlingSelect = 3088;
    internal const int HorizontalResolution = 6147;
    internal const int HorizontalExtent = 6151;
    internal const int VerticalExtent = 6152;

    internal Property(int propertyId, string name, object value)
    {
        PropertyID = propertyId;
        Name = name;
        Value = value;
    }

    public int PropertyID { get; }

    public string Name { get; }

    public object Value { get; set; }
}

public sealed class ImageFile
{
    private readonly int _dpi;
    private readonly int _width;
    private readonly int _height;
    private readonly string _formatId;

    internal ImageFile(int dpi, int width, int height, string formatId)
    {
        _dpi = dpi;
        _width = width;
        _height = height;
        _formatId = formatId;
    }

    /// <summary>
    /// Writes a blank white page in the format that the id names; WIA's format ids are those of
    /// GDI+'s image formats.
    /// </summary>
    public void SaveFile(string filename)
    {
        using var bitmap = new Bitmap(_width, _height);
        bitmap.SetResolution(_dpi, _dpi);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.White);
        }

        bitmap.Save(filename, new ImageFormat(new Guid(_formatId)));
    }
}
