// Stands in for the AWS SDK for Unity's callback results (Amazon.Runtime.AmazonServiceResult), which the 4.x SDK no longer has.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Amazon.Runtime
{
    public class AmazonServiceResult<TRequest, TResponse> where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse
    {
        public TRequest Request { get; }
        public TResponse Response { get; }
        public Exception Exception { get; }

        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }
    }

    // Hands a finished SDK task back on the engine's main thread, as the Unity edition did.
    internal static class UnityMainThread
    {
        // Collections start empty, not null, as in the Unity edition.
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void InitializeCollections() => AWSConfigs.InitializeCollections = true;

        // With no connection the request fails, as it would on a device.
        public static void Hand<T>(Func<Task<T>> call, Action<T, Exception> done)
        {
            Task<T> task = Application.internetReachability == NetworkReachability.NotReachable
                ? Task.FromException<T>(new AmazonServiceException("No connection")) : call();
            Engine.Track(task.ContinueWith(t =>
            {
                Exception e = t.Exception?.InnerException;
                Engine.Post(() => done(e == null ? t.Result : default, e));
            }));
        }

        public static void Hand<TRequest, TResponse>(TRequest request, Func<TRequest, Task<TResponse>> call, Action<AmazonServiceResult<TRequest, TResponse>> callback)
            where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse
        {
            Hand(() => call(request), (response, e) => callback(new AmazonServiceResult<TRequest, TResponse>(request, response, e)));
        }

        public static async Task<T> Then<T>(Task task, T value)
        {
            await task;
            return value;
        }
    }
}
