/*
 * Outcome of a PDF print: Success sets IsOk with no message, and Error clears IsOk and keeps the
 * message.
 */
namespace Bridge.Handlers.Printers; 

internal sealed class PrintPdfResult {
    public bool IsOk { get; set; }
    public string? Message { get; set; }

    public static PrintPdfResult Success() {
        return new PrintPdfResult {
            IsOk = true
        };
    }
    
    public static PrintPdfResult Error(string message) {
        return new PrintPdfResult {
            Message = message,
            IsOk = false,
        };
    }
}
