// Stand-in for H.IpcGenerators' request types (not served here): the RPC messages sent as JSON over H.Pipes.
using System.Text.Json.Serialization;

namespace H.IpcGenerators
{
    public enum RpcRequestType
    {
        RunMethod,
        ReturnMethodResult,
    }

    /// <summary>Base of every message; <see cref="Type"/> tells how to read the rest.</summary>
    public class RpcRequest
    {
        public RpcRequestType Type { get; set; }
    }

    /// <summary>A call of the method <see cref="Name"/>; subclasses add its arguments as properties.</summary>
    public class RunMethodRequest : RpcRequest
    {
        public RunMethodRequest() => Type = RpcRequestType.RunMethod;

        public string Name { get; set; } = string.Empty;
    }

    /// <summary>The answer to a call: success or the failure message, and the result's type name.</summary>
    public class ReturnMethodResultRequest : RpcRequest
    {
        [JsonConstructor]
        public ReturnMethodResultRequest() => Type = RpcRequestType.ReturnMethodResult;

        public ReturnMethodResultRequest(bool success, string? message) : this()
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; set; }
        public string? Message { get; set; }
        /// <summary><c>typeof(T).Name</c> of the result, e.g. "Int32" or "String"; null when there is none.</summary>
        public string? ResultType { get; set; }
    }

    public class ReturnMethodResultRequest<T> : ReturnMethodResultRequest
    {
        public T? Result { get; set; }
    }

    public static class ReturnMethodResultFactory
    {
        public static ReturnMethodResultRequest<T> Create<T>(T value) => new()
        {
            Success = true,
            ResultType = typeof(T).Name,
            Result = value,
        };
    }
}
