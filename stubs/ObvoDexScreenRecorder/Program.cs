// Stand-in for the external recorder ObvoDexScreenRecorder.exe that ScreenRecorderService starts. It takes the
// same positional arguments (mode, window title, output file, audio on/off, client process id), writes what it is
// asked to record into a record file beside the output (same name, .txt), and stops when the named event
// "Old_ObvoDex_Recorder_Event" is set or the client process ends. Exit code 0 = stopped normally.
using System.Diagnostics;

if (args.Length < 5 || (args[0] != "Program" && args[0] != "FullScreen") || !bool.TryParse(args[3], out var audio)
    || !int.TryParse(args[4], out var clientId) || string.IsNullOrWhiteSpace(args[2]))
{
    Console.Error.WriteLine("usage: ObvoDexScreenRecorder <Program|FullScreen> <window title> <output file> <True|False> <client pid>");
    return 2;
}

using var stopEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "Old_ObvoDex_Recorder_Event", out var createdNew);
if (!createdNew)
{
    Console.Error.WriteLine("another recording is running");
    return 3;
}

var recordFile = Path.ChangeExtension(args[2], ".txt");
var folder = Path.GetDirectoryName(Path.GetFullPath(recordFile));
Directory.CreateDirectory(folder);
File.WriteAllLines(recordFile, new[]
{
    $"mode={args[0]}", $"window={args[1]}", $"output={args[2]}", $"audio={audio}", $"client={clientId}",
    $"start={DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}"
});

Process client = null;
try { client = Process.GetProcessById(clientId); } catch (ArgumentException) { }
var reason = "event";
while (!stopEvent.WaitOne(500))
{
    if (client == null || client.HasExited)
    {
        reason = "client exited";
        break;
    }
}
File.AppendAllLines(recordFile, new[] { $"stop={DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}", $"reason={reason}" });
return 0;
