// Stands in for the Firebase Unity SDK (Cloud Messaging, Analytics): no device or Firebase project here, so no token
// or push arrives unless the host raises one through RaiseTokenReceived / RaiseMessageReceived.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; internal set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; internal set; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; internal set; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        public static Task SubscribeAsync(string topic)
        {
            Debug.Log("Firebase subscribed to topic " + topic);
            return Task.CompletedTask;
        }

        // Host hooks: the device got a registration token / a push with this data map.
        public static void RaiseTokenReceived(string token) =>
            TokenReceived?.Invoke(null, new TokenReceivedEventArgs { Token = token });

        public static void RaiseMessageReceived(IDictionary<string, string> data) =>
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs { Message = new FirebaseMessage { Data = data } });
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetUserId(string userId)
        {
            Debug.Log("Firebase analytics user " + userId);
        }
    }
}
