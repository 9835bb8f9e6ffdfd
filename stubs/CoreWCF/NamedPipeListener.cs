// Stand-in for CoreWCF's named-pipe transport. Serves every [OperationContract] of a contract and of
// the contracts it inherits on a local named pipe whose name comes from the net.pipe address
// ("net.pipe://localhost/igcc/netservice" -> "igcc.netservice"; on Linux the socket
// <temp folder>/CoreFxPipe_igcc.netservice). The wire format is one JSON object a line each way:
// {"Operation":"PingInt","Args":[5]} in, {"Result":5} or {"Fault":"message"} out.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace CoreWCF.Channels
{
    /// <summary>
    /// Accepts clients on one named pipe and answers their requests, until disposed.
    /// </summary>
    public sealed class NamedPipeListener : IDisposable
    {
        private readonly string _pipeName;
        private readonly Dictionary<string, MethodInfo> _operations;
        private readonly Func<object> _createInstance;
        private readonly ILogger _logger;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        // Strings that hold JSON stay readable: quotes are escaped as \" rather than \u0022.
        private static readonly JsonSerializerOptions s_replyOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public NamedPipeListener(Uri address, Type contract, Func<object> createInstance, ILogger logger)
        {
            _pipeName = address.AbsolutePath.Trim('/').Replace('/', '.');
            _operations = new[] { contract }.Concat(contract.GetInterfaces())
                .SelectMany(c => c.GetMethods())
                .Select(m => (Method: m, Contract: m.GetCustomAttribute<OperationContractAttribute>()))
                .Where(o => o.Contract != null)
                .ToDictionary(o => o.Contract.Name ?? o.Method.Name, o => o.Method);
            _createInstance = createInstance;
            _logger = logger;
        }

        public void Start()
        {
            // The first server instance binds the pipe before Start returns.
            var server = NewServer();
            _logger.LogInformation("Listening on named pipe {Pipe} ({Count} operations)", _pipeName, _operations.Count);
            _ = AcceptAsync(server);
        }

        public void Dispose()
        {
            _stop.Cancel();
        }

        private NamedPipeServerStream NewServer()
        {
            return new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private async Task AcceptAsync(NamedPipeServerStream server)
        {
            while (true)
            {
                try
                {
                    await server.WaitForConnectionAsync(_stop.Token);
                }
                catch (OperationCanceledException)
                {
                    server.Dispose();
                    return;
                }

                var connected = server;
                server = NewServer();
                _ = ServeAsync(connected);
            }
        }

        private async Task ServeAsync(NamedPipeServerStream stream)
        {
            object instance = null;
            try
            {
                using (stream)
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" })
                {
                    string line;
                    while ((line = await reader.ReadLineAsync(_stop.Token)) != null)
                    {
                        if (line.Trim().Length == 0)
                        {
                            continue;
                        }

                        instance ??= _createInstance();
                        await writer.WriteLineAsync(await AnswerAsync(instance, line));
                    }
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is IOException || ex is ObjectDisposedException)
            {
                // The client left or the host is stopping.
            }
        }

        private async Task<string> AnswerAsync(object instance, string line)
        {
            try
            {
                using var request = JsonDocument.Parse(line);
                string name = request.RootElement.GetProperty("Operation").GetString();
                if (name == null || !_operations.TryGetValue(name, out var method))
                {
                    return Fault($"Unknown operation '{name}'.");
                }

                var parameters = method.GetParameters();
                var args = request.RootElement.TryGetProperty("Args", out var argsElement)
                    ? argsElement.EnumerateArray().ToArray()
                    : Array.Empty<JsonElement>();
                if (args.Length != parameters.Length)
                {
                    return Fault($"{name} takes {parameters.Length} arguments, got {args.Length}.");
                }

                object[] values = parameters.Select((p, i) => args[i].Deserialize(p.ParameterType)).ToArray();
                object result;
                try
                {
                    result = method.Invoke(instance, values);
                }
                catch (TargetInvocationException ex)
                {
                    // The operation's exception message reaches the client as the fault text.
                    // CoreWCF instead sends a generic fault by default and shows the message only
                    // when IncludeExceptionDetailInFaults is on.
                    return Fault(ex.InnerException.Message);
                }

                if (result is Task task)
                {
                    await task;
                    result = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
                }

                return JsonSerializer.Serialize(new { Result = result }, s_replyOptions);
            }
            catch (Exception ex)
            {
                return Fault(ex.Message);
            }
        }

        private static string Fault(string message)
        {
            return JsonSerializer.Serialize(new { Fault = message }, s_replyOptions);
        }
    }
}
