/*
 * Tests the pipe line format end to end with xUnit. One test checks that AppIPC writes each
 * request as one "id|reply flag|data" line and that a request asking for a reply blocks until a
 * line comes back; the other feeds lines to a PipeClientHelper and checks what reaches the
 * callbacks and what is answered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using WindowTopUI.Helpers.PipeHelper;
using WindowTopUI.Logic;
using Xunit;

namespace WindowTop.Tests
{
    /// <summary>
    /// The test plays the Commander: it opens the server side of the pipes.
    /// </summary>
    public class PipeTests
    {
        class RecordingCallbacks : IPipeCallbacks
        {
            public readonly List<string> Commands = new List<string>();

            /// <summary>
            /// Runs on the client's reader thread, hence the lock; the reply names the id, so the
            /// test can tell which command it answers.
            /// </summary>
            public string PipeJobsOnCommand(int commandId, string commandData)
            {
                lock (Commands)
                    Commands.Add(commandId + ":" + commandData);
                return "done " + commandId;
            }
        }

        static NamedPipeServerStream Server(string name)
        {
            // Asynchronous, so that WaitForConnectionAsync can be pending while the client
            // connects from the same thread.
            return new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        [Fact]
        public void AppIpcRequestsArriveAsLinesAndClickThroughWaitsForTheReply()
        {
            // The invariant culture writes 0.5 with a dot, as the expected lines do.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            using (NamedPipeServerStream commands = Server("WINTOP_CSHARP_PROCESS_PIPE_LISTEN"))
            using (NamedPipeServerStream requests = Server("WINTOP_AUTOIT_PROCESS_PIPE_LISTEN"))
            {
                // Waiting starts before Init, which connects to both pipes.
                Task connected = Task.WhenAll(commands.WaitForConnectionAsync(), requests.WaitForConnectionAsync());
                AppIPC ipc = new AppIPC();
                ipc.Init();
                Assert.True(connected.Wait(5000));

                StreamReader reader = new StreamReader(requests, new UTF8Encoding(false));
                StreamWriter writer = new StreamWriter(requests, new UTF8Encoding(false)) { AutoFlush = true };
                // The handle is written as 16 lowercase hex digits: 0x1a2b gives 0000000000001a2b.
                IntPtr hwnd = new IntPtr(0x1a2b);

                ipc.SendSetDarkCommand(hwnd, true);
                Assert.Equal("7|0|0000000000001a2b|1", reader.ReadLine());
                ipc.SendOpacityCommand(hwnd, true, 128);
                Assert.Equal("8|0|0000000000001a2b|1|128", reader.ReadLine());
                ipc.SendEnableGlassCommand(hwnd, false, 2, 0.5, 0.25, true, 1, 0.75);
                Assert.Equal("9|0|0000000000001a2b|0|2|0.5|0.25|1|1|0.75", reader.ReadLine());

                // The second field is 1 here, so the call waits for a reply line and has to run on
                // its own task.
                Task clickThrough = Task.Run(() => ipc.SendOpacityClickThroughCommand(hwnd, true));
                Assert.Equal("10|1|0000000000001a2b|1", reader.ReadLine());
                Assert.False(clickThrough.Wait(200));
                // An empty line is the reply that lets the call return.
                writer.Write("\n");
                Assert.True(clickThrough.Wait(5000));
            }
        }

        [Fact]
        public void ListenedCommandsReachTheCallbackAndRepliesComeBack()
        {
            using (NamedPipeServerStream server = Server("WINTOP_TEST_PIPE"))
            {
                Task connected = server.WaitForConnectionAsync();
                RecordingCallbacks callbacks = new RecordingCallbacks();
                new PipeClientHelper("WINTOP_TEST_PIPE", callbacks, 0x1000, 5000).Connect();
                Assert.True(connected.Wait(5000));

                StreamReader reader = new StreamReader(server, new UTF8Encoding(false));
                StreamWriter writer = new StreamWriter(server, new UTF8Encoding(false)) { AutoFlush = true };
                // A line that does not parse is logged and skipped. No reply is asked for the second,
                // so the next line read is the third's reply.
                writer.Write("bad\n7|0|00000000000000ff|1\n21|1|\n");

                // "21|1|" has empty data, so the callback gets an empty string, and its return
                // value comes back as the reply.
                Assert.Equal("done 21", reader.ReadLine());
                // The split keeps at most three parts, so the later bar stays in the data:
                // 00000000000000ff|1.
                Assert.Equal(new[] { "7:00000000000000ff|1", "21:" }, callbacks.Commands);
            }
        }
    }
}
