// Stands in for the device's network for System.Net.WebRequest (AudioReplaceManager reads its audio folder listing with
// HttpWebRequest): hosts named in UNITY_HOST_MAP go to their local replacement, as they do for WWW.
using System;
using System.Net;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class WebRequestHostMap
    {
        [ModuleInitializer]
        internal static void Register() => WebRequest.RegisterPrefix("http://", new Creator());

        class Creator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri) => WebRequest.CreateHttp(Http.Map(uri.AbsoluteUri));
        }
    }
}
