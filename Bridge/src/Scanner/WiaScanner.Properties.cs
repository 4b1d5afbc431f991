using WIA;

namespace Bridge.Scanner
{
    internal sealed partial class WiaScanner
    {
        /// <summary>
        /// Sets the item's WIA property of that name; a name the item does not hold is left alone.
        /// </summary>
        private static void SetProperty(IItem item, string name, object value)
        {
            foreach (Property property in item.Properties)
            {
                if (property.Name == name)
                {
                    property.Value = value;
                }
            }
        }
    }
}
