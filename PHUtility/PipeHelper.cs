/*
 * Moves string messages over one named pipe. Each end is an IntPtr from a GCHandle, which keeps
 * its stream alive between calls. The server calls CreateServer and then WaitForClient, while the
 * client calls ClientConnect; both then exchange WriteData and ReadData. Each handle is freed
 * once, by CloseClient or CloseServer.
 */
namespace Revit.PrintHarness.PHUtility
{
    using System;
    using System.IO;
    using System.IO.Pipes;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Named-pipe ends handed around as handles. A message is its UTF-8 byte count, then its
    /// bytes, so it may hold new lines.
    /// </summary>
    public static class PipeHelper
    {
        /// <summary>
        /// Milliseconds the client waits for a server before Connect throws a TimeoutException.
        /// </summary>
        private const int ConnectTimeout = 10000;

        public static IntPtr ClientConnect(string pipeName)
        {
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            pipe.Connect(ConnectTimeout);
            return GCHandle.ToIntPtr(GCHandle.Alloc(pipe));
        }

        public static IntPtr CreateServer(string pipeName)
        {
            // With a limit of one instance, no second server of this name can be created while
            // this one exists.
            NamedPipeServerStream pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1);
            return GCHandle.ToIntPtr(GCHandle.Alloc(pipe));
        }

        public static void WaitForClient(IntPtr pipe)
        {
            ((NamedPipeServerStream)GetStream(pipe)).WaitForConnection();
        }

        public static void WriteData(IntPtr pipe, string data)
        {
            byte[] text = Encoding.UTF8.GetBytes(data);
            // The length counts bytes, not characters: on a little-endian machine, "ab" goes out
            // as the 6 bytes 02 00 00 00 61 62.
            byte[] message = new byte[4 + text.Length];
            BitConverter.GetBytes(text.Length).CopyTo(message, 0);
            text.CopyTo(message, 4);
            // The prefix and the text go out in one Write, then Flush, so the reader gets the
            // whole frame.
            GetStream(pipe).Write(message, 0, message.Length);
            GetStream(pipe).Flush();
        }

        public static string ReadData(IntPtr pipe)
        {
            int length = BitConverter.ToInt32(ReadBytes(GetStream(pipe), 4), 0);
            return Encoding.UTF8.GetString(ReadBytes(GetStream(pipe), length));
        }

        /// <summary>
        /// The server end waits until the client has closed its end, so that no reply is lost,
        /// then frees the pipe for the next client.
        /// </summary>
        public static void Disconnect(IntPtr pipe)
        {
            NamedPipeServerStream server = GetStream(pipe) as NamedPipeServerStream;
            if (server == null)
                return;

            byte[] rest = new byte[256];
            // Read returns 0 only once the client has closed its end; any bytes still unread are
            // dropped.
            while (server.Read(rest, 0, rest.Length) > 0)
            {
            }
            server.Disconnect();
        }

        public static void CloseClient(IntPtr pipe)
        {
            // Free releases the handle's slot, so the IntPtr must not be used again after this.
            GCHandle handle = GCHandle.FromIntPtr(pipe);
            ((PipeStream)handle.Target).Dispose();
            handle.Free();
        }

        public static void CloseServer(IntPtr pipe)
        {
            CloseClient(pipe);
        }

        private static PipeStream GetStream(IntPtr pipe)
        {
            return (PipeStream)GCHandle.FromIntPtr(pipe).Target;
        }

        private static byte[] ReadBytes(PipeStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                // Read may return fewer bytes than asked, so the loop keeps going. A return of 0
                // means the other end closed partway through a message.
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }
    }
}
