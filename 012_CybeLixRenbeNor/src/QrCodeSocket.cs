/*
 * Keeps one WebSocket link to the address in Resource.QrCodeSocketUrl and forwards its events to
 * eventCallBack. Start opens the socket and arms a five-second connect timeout, which
 * WebSocket_OnOpen disarms. A timeout, an error or a close each report NetError and call Stop.
 * Incoming text reaches OnReceiveMsg as a CustomWebSocketMessage, and SendRefresh works only after
 * Start.
 */
using Infrastructure;
using System;
using System.Text;
using System.Threading;
using System.Timers;
using WebSocketSharp;

namespace CybeLix.RenbeNor;

public class QrCodeSocket
{
  

    private System.Timers.Timer connectTimeoutTimer;

    private int connectTime;
    private WebSocket webSocket { get; set; }

    public QrCodeSocket()
    {
       
    }
    public ISocketEventCallBack eventCallBack { get; set; }
  
  
    public void Start()
    {
        ConsoleManager.WriteError("开始尝试连接.....");
        Console.WriteLine($"Start线程Id:{Thread.CurrentThread.ManagedThreadId}");
        
        // The URL template takes this machine's MAC address as its first format argument.
        var url = string.Format(Resource.QrCodeSocketUrl, SystemInfo.GetMacAddress());
       
        webSocket = new WebSocket(url);

        webSocket.SslConfiguration.EnabledSslProtocols =
            System.Security.Authentication.SslProtocols.Tls |
            System.Security.Authentication.SslProtocols.Tls11 |
            System.Security.Authentication.SslProtocols.Tls12;
        
        // Stop detaches these same four handlers.
        webSocket.OnOpen += WebSocket_OnOpen;
        webSocket.OnClose += WebSocket_OnClose;
        webSocket.OnMessage += WebSocket_OnMessage;
        webSocket.OnError += WebSocket_OnError;
         webSocket.ConnectAsync();
        
        ConnectTimeout();

    }

    void ConnectTimeout()
    {
        // Counts one-second ticks; on the fifth without WebSocket_OnOpen, the timer is torn down
        // first, then NetError is reported and Stop closes the socket.
        connectTimeoutTimer = new System.Timers.Timer(1000);
        connectTimeoutTimer.Elapsed += (object sender, ElapsedEventArgs e) =>
        {
            connectTime++;
            if (connectTime >= 5)
            {
                connectTime = 0;
                connectTimeoutTimer?.Stop();
                connectTimeoutTimer?.Dispose();
                connectTimeoutTimer = null;
                eventCallBack?.NetError();
                this.Stop();
            }
        };
        connectTimeoutTimer.Start();
    }
   

    private void WebSocket_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
    {
        eventCallBack?.NetError();
        this.Stop();
    }
    private void WebSocket_OnMessage(object sender, MessageEventArgs e)
    {
        var msg = e.Data.ToEntityData<CustomWebSocketMessage>();
        eventCallBack?.OnReceiveMsg(msg);
    }
    private void WebSocket_OnClose(object sender, CloseEventArgs e)
    {
        eventCallBack?.NetError();
        this.Stop();
    }
    private void WebSocket_OnOpen(object sender, EventArgs e)
    {
        ConsoleManager.WriteInfo("连接成功.....");
        // Resets the counter and drops the timer, so a successful connect is not cut by a later
        // timeout.
        connectTime = 0;
        connectTimeoutTimer?.Stop();
        connectTimeoutTimer?.Dispose();
        connectTimeoutTimer= null;
    }
  

    public void Stop()
    {
        ConsoleManager.WriteError("长连接关闭.....");
        connectTime = 0;
        connectTimeoutTimer?.Stop();
        connectTimeoutTimer?.Dispose();
        connectTimeoutTimer = null;
       
        if (webSocket != null)
        {
            // Detaching before Close keeps the close it causes from running WebSocket_OnClose,
            // which would report NetError and call Stop again.
            webSocket.OnOpen -= WebSocket_OnOpen;
            webSocket.OnClose -= WebSocket_OnClose;
            webSocket.OnMessage -= WebSocket_OnMessage;
            webSocket.OnError -= WebSocket_OnError;
            webSocket.Close();
            webSocket = null;
        }
       
        
    }


    public void SendRefresh()
    {
        // Does nothing before Start or after Stop, while webSocket is null; Data stays unset.
        if (webSocket != null)
        {
            var message = new CustomWebSocketMessage()
            {
                MessagDateTime = DateTime.Now,
                Type = WSMessageType.Refresh,
            };
             webSocket.SendAsync(GetAsciiData(message), SendComplated);
        } 
    }
    
    public void SendComplated(bool  res)
    {
        Console.WriteLine($"消息发送:{res}");
 
 
    }
 

    /// <summary>
    /// Encoding.ASCII turns any non-ASCII character of the JSON into '?'.
    /// </summary>
    public byte[] GetAsciiData(CustomWebSocketMessage msg)
    {
        var content = msg.ToJsonString();
        var data = Encoding.ASCII.GetBytes(content);
        return data;
    }
  
}
