/*
 * Runs a request and response loop over two byte streams. Each burst read from the input is
 * decoded into text and parsed as a JSON message that names a handler and carries data. That
 * message becomes an instance of a matching request type found by reflection, which is sent
 * through the mediator, and the serialized result is written back and flushed. Requests are
 * handled one at a time, so each response is written before the next input is read. The decoder
 * and the list of request types are built once in the constructor and shared by every message.
 */
using MediatR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Bridge
{
    internal sealed class Bridge
    {
        private readonly Encoding _encoding;
        /// <summary>
        /// Built once rather than per message, so bytes left over at the end of one message carry
        /// into the decoding of the next.
        /// </summary>
        private readonly Decoder _decoder;
        /// <summary>
        /// Scanned once at construction; CreateRequest searches this array by name for every
        /// message.
        /// </summary>
        private readonly IEnumerable<Type> _requestTypes;
        private readonly IMediator _mediator;
        private readonly ILogger _logger;

        public Bridge(Encoding encoding, IMediator mediator, ILogger logger)
        {
            _mediator = mediator;
            _logger = logger;

            _encoding = encoding;
            _decoder = encoding.GetDecoder();
            _requestTypes = GetRequestTypes();
        }

        public async Task ListenAsync(Stream input, Stream output, CancellationToken cancellationToken)
        {
            _logger.Information("Starting listening for input");

            int length;
            var buffer = new byte[10240];
            // The loop ends when the stream can no longer be read, when a read returns 0 bytes at
            // end of input, or once cancellation has been requested.
            while (input.CanRead && (length = await input.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken)) > 0 && !cancellationToken.IsCancellationRequested)
            {
                var contentBuilder = new StringBuilder();
                var messageLength = length;

                contentBuilder.Append(ReadContent(buffer, length));
                // A read that fills all 10240 bytes is taken to mean the message continues, so
                // reading goes on until a shorter read; 25000 bytes arrive as 10240 + 10240 +
                // 4520.
                while (length == buffer.Length)
                {
                    length = await input.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken);
                    messageLength += length;
                    contentBuilder.Append(ReadContent(buffer, length));
                }

                _logger.Information("Read {Length} bytes from the input", messageLength);

                var stopwatch = Stopwatch.StartNew();

                var content = contentBuilder.ToString();
                object request = null;
                try
                {
                    request = CreateRequest(content);
                }
                catch (JsonException exception)
                {
                    // Input that cannot be read as a request answers like an unknown request.
                    _logger.Error(exception, "The input could not be read as a request");
                }

                _logger.Information("Starting executing request '{Request}'", request?.GetType().Name);

                var response = await ExecuteAsync(request, cancellationToken);
                var bytes = CreateContent(response);

                _logger.Information("Starting writing {Length} bytes to the output", bytes.Length);

                await output.WriteAsync(bytes.AsMemory(0, bytes.Length), cancellationToken);
                await output.FlushAsync(cancellationToken);

                stopwatch.Stop();

                _logger.Information("Executed command {Command} in {Time}", request?.GetType().Name, stopwatch.Elapsed);
            }
        }

        /// <summary>
        /// The decoder keeps the first bytes of a character that a read cuts off until the next read.
        /// </summary>
        private string ReadContent(byte[] buffer, int length)
        {
            var chars = new char[_decoder.GetCharCount(buffer, 0, length)];
            _decoder.GetChars(buffer, 0, length, chars, 0);

            return new string(chars);
        }

        private byte[] CreateContent(object data)
        {
            var json = JsonConvert.SerializeObject(data, JsonSerializerSettings.Default);

            return _encoding.GetBytes(json);
        }

        private async Task<object> ExecuteAsync(object request, CancellationToken cancellationToken)
        {
            // Input that named no known request type is answered with an empty JSON object, {}.
            if (request == null)
            {
                return new { };
            }

            try
            {
                var response = await _mediator.Send(request, cancellationToken);
                if (response == null)
                {
                    return new { };
                }

                return JsonConvert.SerializeObject(response, JsonSerializerSettings.Default);
            }
            catch (Exception exception)
            {
                // Failures are logged rather than thrown so the listen loop keeps running; the
                // caller gets null, which CreateContent writes as the JSON literal null.
                _logger.Fatal(exception, "An error occurred while executing request '{Request}'", request.GetType().Name);
            }

            return null;
        }

        private object CreateRequest(string content)
        {
            // A message such as {"handler":"foo","data":{...}} fills IpcMessage; the literal null
            // gives a null message.
            var message = JsonConvert.DeserializeObject<IpcMessage>(content, JsonSerializerSettings.Default);
            if (message == null)
            {
                return null;
            }

            // Matching is by simple type name, ignoring case, so handler "foo" selects a request
            // type named Foo; if two types share a name, the first one found wins.
            var type = _requestTypes.FirstOrDefault((x) => string.Equals(x.Name, message.Handler, StringComparison.CurrentCultureIgnoreCase));
            if (type == null)
            {
                return null;
            }

            if (message.Data == null)
            {
                // Without data the request is built through its parameterless constructor, which
                // must exist or this throws.
                return Activator.CreateInstance(type);
            }

            // The data object is turned back into text and read as the chosen request type, using
            // the same camel-case settings.
            return JsonConvert.DeserializeObject(message.Data.ToString(), type, JsonSerializerSettings.Default);
        }

        private static IEnumerable<Type> GetRequestTypes()
        {
            // A type counts when any interface it implements, directly or inherited, is a closed
            // IRequest<T>.
            return typeof(Program).Assembly.GetTypes().Where((x) => x.GetInterfaces().Any((i) => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRequest<>))).ToArray();
        }
    }
}
