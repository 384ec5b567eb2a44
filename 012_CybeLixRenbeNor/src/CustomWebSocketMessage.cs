using System;

namespace CybeLix.RenbeNor;

/// <summary>
/// Message envelope serialized to JSON for the QR-code socket. SendRefresh leaves Data unset.
/// </summary>
public class CustomWebSocketMessage
{
    public string Data { get; set; }
    
    public DateTime MessagDateTime { get; set; }
    
    
    public  WSMessageType Type { get; set; }


}
