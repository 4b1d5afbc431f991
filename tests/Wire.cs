/*
 * Runs Program.Startup once, on a background task, over two in-memory queue streams, so tests talk
 * to it the way the program's host does. Send writes a request as one chunk, waits for one reply
 * chunk and checks that the listener has not faulted. Answer builds the handler and data envelope
 * and unwraps replies that carry JSON inside a string. Test parallelization is off because every
 * test shares this one listener and reply queue, so concurrent sends could take each other's
 * replies.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bridge.Tests;

/// <summary>
/// One running bridge for the whole test run, as the program joins it: Program.Startup listening
/// on an input that takes one request per read and an output that keeps one reply per write.
/// </summary>
internal static class Wire
{
    private static readonly QueueStream Input = new();
    private static readonly QueueStream Output = new();
    /// <summary>
    /// Started once for the whole test run.
    /// </summary>
    private static readonly Task Listening = Task.Run(() => Program.Startup(Input, Output));

    public static string Send(string request, int timeoutSeconds = 120)
    {
        var bytes = Encoding.UTF8.GetBytes(request);
        Input.Write(bytes, 0, bytes.Length);
        var reply = Output.Take(TimeSpan.FromSeconds(timeoutSeconds));
        // Checked after the wait so that a crash in Startup surfaces its own exception rather than
        // only a missing reply.
        Assert.False(Listening.IsFaulted, Listening.Exception?.ToString());

        // A null reply means Take ran out of time.
        return reply ?? throw new TimeoutException($"No reply to {request}");
    }

    /// <summary>
    /// Sends a request and answers its reply with the JSON that the handler answered.
    /// </summary>
    public static JToken Answer(string handler, object data = null)
    {
        var reply = JToken.Parse(Send(JsonConvert.SerializeObject(new { handler, data })));

        // A string reply is parsed a second time: the JSON string "true" becomes the boolean true,
        // while a string that is not JSON throws.
        return reply.Type == JTokenType.String ? JToken.Parse((string)reply) : reply;
    }

    public static string Run(string fileName, string arguments, string input = null)
    {
        // Standard input is redirected only when there is input to send.
        using var process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = input != null });
        if (input != null)
        {
            process.StandardInput.Write(input);
            // Closing standard input ends it, so a child reading to the end can finish.
            process.StandardInput.Close();
        }

        // Reading all output before WaitForExit keeps a full output pipe from blocking the child.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        return output;
    }

    public static string Log()
    {
        var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        // Joins every cli-*.log file found at any depth under the roaming application data folder,
        // in GetFiles order.
        return string.Concat(Directory.GetFiles(folder, "cli-*.log", SearchOption.AllDirectories).Select((file) =>
        {
            // ReadWrite sharing lets a log still held open by its writer be read.
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return reader.ReadToEnd();
        }));
    }

    private sealed class QueueStream : Stream
    {
        /// <summary>
        /// Each chunk holds one Write's bytes, so Take returns exactly one reply.
        /// </summary>
        private readonly BlockingCollection<byte[]> _chunks = new();
        private byte[] _rest = new byte[0];

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public string Take(TimeSpan timeout)
        {
            return _chunks.TryTake(out var chunk, timeout) ? Encoding.UTF8.GetString(chunk) : null;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_rest.Length == 0)
            {
                // Blocks until a chunk arrives, and a Read never spans two chunks, so each read
                // returns at most one request.
                _rest = _chunks.Take();
            }

            var length = Math.Min(count, _rest.Length);
            Array.Copy(_rest, 0, buffer, offset, length);
            // Bytes beyond count are kept for the next Read.
            _rest = _rest.Skip(length).ToArray();

            return length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Copies the slice because the caller may reuse its buffer.
            _chunks.Add(buffer.Skip(offset).Take(count).ToArray());
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
