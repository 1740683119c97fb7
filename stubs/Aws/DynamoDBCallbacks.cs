// Stands in for the AWS SDK for Unity's DynamoDB callback API (client and DataModel context), over the 4.x SDK's Task methods.
using System;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;

namespace Amazon.DynamoDBv2
{
    public class AmazonDynamoDBResult<T>
    {
        public T Result { get; }
        public Exception Exception { get; }

        public AmazonDynamoDBResult(T result, Exception exception)
        {
            Result = result;
            Exception = exception;
        }
    }

    public static class AmazonDynamoDBClientCallbacks
    {
        public static void QueryAsync(this AmazonDynamoDBClient client, QueryRequest request, Action<AmazonServiceResult<QueryRequest, QueryResponse>> callback)
            => UnityMainThread.Hand(request, r => client.QueryAsync(r), callback);

        public static void ScanAsync(this AmazonDynamoDBClient client, ScanRequest request, Action<AmazonServiceResult<ScanRequest, ScanResponse>> callback)
            => UnityMainThread.Hand(request, r => client.ScanAsync(r), callback);

        public static void PutItemAsync(this AmazonDynamoDBClient client, PutItemRequest request, Action<AmazonServiceResult<PutItemRequest, PutItemResponse>> callback)
            => UnityMainThread.Hand(request, r => client.PutItemAsync(r), callback);

        public static void UpdateItemAsync(this AmazonDynamoDBClient client, UpdateItemRequest request, Action<AmazonServiceResult<UpdateItemRequest, UpdateItemResponse>> callback)
            => UnityMainThread.Hand(request, r => client.UpdateItemAsync(r), callback);
    }
}

namespace Amazon.DynamoDBv2.DataModel
{
    // The Unity edition's context: callback forms as instance methods, so that they win over the 4.x overloads
    // (a typed lambda would also fit LoadAsync<T>(object hashKey, object rangeKey, ...)).
    public class UnityDynamoDBContext : DynamoDBContext
    {
#pragma warning disable CS0618
        public UnityDynamoDBContext(IAmazonDynamoDB client) : base(client) { }
#pragma warning restore CS0618

        public void LoadAsync<T>(object hashKey, Action<AmazonDynamoDBResult<T>> callback, LoadConfig config = null)
            => UnityMainThread.Hand(() => base.LoadAsync<T>(hashKey, config), (result, e) => callback(new AmazonDynamoDBResult<T>(result, e)));

        public void SaveAsync<T>(T value, Action<AmazonDynamoDBResult<T>> callback)
            => UnityMainThread.Hand(() => UnityMainThread.Then(base.SaveAsync(value), value), (result, e) => callback(new AmazonDynamoDBResult<T>(result, e)));
    }
}
