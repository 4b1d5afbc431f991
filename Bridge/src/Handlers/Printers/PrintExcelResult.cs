/*
 * Outcome of an Excel print: Success sets IsOk and leaves Message null, while Error clears IsOk
 * and carries the message.
 */
namespace Bridge.Handlers.Printers; 

public sealed class PrintExcelResult {
    public bool IsOk { get; set; }
    public string? Message { get; set; }

    public static PrintExcelResult Success() {
        return new PrintExcelResult {
            IsOk = true
        };
    }
    
    public static PrintExcelResult Error(string message) {
        return new PrintExcelResult {
            Message = message,
            IsOk = false,
        };
    }
}
