/*
 * Outcome of a label print: Success sets IsOk with no message, and Error clears IsOk and stores
 * the message.
 */
namespace Bridge.Handlers.Printers; 

public sealed class PrintImageLabelResult {
    public bool IsOk { get; set; }
    public string? Message { get; set; }

    public static PrintImageLabelResult Success() {
        return new PrintImageLabelResult {
            IsOk = true
        };
    }
    
    public static PrintImageLabelResult Error(string message) {
        return new PrintImageLabelResult {
            Message = message,
            IsOk = false,
        };
    }
}
