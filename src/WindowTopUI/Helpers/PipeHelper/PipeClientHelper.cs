using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace WindowTopUI.Helpers.PipeHelper
{
    /// <summary>
    /// Client end of one of the Commander's named pipes. UTF-8 text, one command a line:
    /// "commandId|1 when a reply is asked for, else 0|commandData"; a reply is one line holding the
    /// returned text, empty for null.
    /// </summary>
    public class PipeClientHelper
    {
        static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        readonly string pipeName;
        readonly IPipeCallbacks callbacks;
        readonly int bufferSize;
        readonly int pipeAge;
        StreamReader reader;
        StreamWriter writer;

        /// <param name="callbacks">Gets the commands read from the pipe; null for a pipe that only sends.</param>
        /// <param name="bufferSize">The read buffer size in bytes.</param>
        /// <param name="pipeAge">How long Connect waits for the other side's pipe, in ms.</param>
        public PipeClientHelper(string pipeName, IPipeCallbacks callbacks, int bufferSize, int pipeAge)
        {
            this.pipeName = pipeName;
            this.callbacks = callbacks;
            this.bufferSize = bufferSize;
            this.pipeAge = pipeAge;
        }

        /// <summary>
        /// Connects to the pipe; with callbacks, a background thread then reads and answers the
        /// commands until the pipe closes.
        /// </summary>
        public void Connect()
        {
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            pipe.Connect(pipeAge);
            reader = new StreamReader(pipe, new UTF8Encoding(false), false, bufferSize);
            writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };

            if (callbacks != null)
                new Thread(ReadCommands) { IsBackground = true, Name = pipeName }.Start();
        }

        /// <summary>
        /// Writes one command; with returnValue it waits for the reply and returns it, else null.
        /// </summary>
        public string SendCommand(int commandId, string commandData, bool returnValue = false)
        {
            lock (writer)
            {
                WriteLine(commandId + "|" + (returnValue ? "1" : "0") + "|" + commandData);
                return returnValue ? reader.ReadLine() : null;
            }
        }

        void WriteLine(string line)
        {
            // A plain "\n", so that both sides split lines alike on every system.
            writer.Write(line + "\n");
        }

        void ReadCommands()
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    try
                    {
                        string[] parts = line.Split(new[] { '|' }, 3);
                        string reply = callbacks.PipeJobsOnCommand(int.Parse(parts[0]), parts.Length > 2 ? parts[2] : "");
                        if (parts.Length > 1 && parts[1] == "1")
                            lock (writer)
                                WriteLine(reply ?? "");
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Failed to handle the pipe command {0}", line);
                    }
                }
            }
            catch (IOException ex)
            {
                log.Debug(ex, "Pipe {0} broken", pipeName);
            }
            log.Debug("Pipe {0} closed, listening ends", pipeName);
        }
    }
}
