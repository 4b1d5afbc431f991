/*
 * Outcome of a Word print: Success sets IsOk without a message, and Error clears IsOk and keeps
 * the message.
 */
namespace Bridge.Handlers.Printers; 

public sealed class PrintWordResult {
    public bool IsOk { get; set; }
    public string? Message { get; set; }

    public static PrintWordResult Success() {
        return new PrintWordResult {
            IsOk = true
        };
    }
    
    public static PrintWordResult Error(string message) {
        return new PrintWordResult {
            Message = message,
            IsOk = false,
        };
    }
}
