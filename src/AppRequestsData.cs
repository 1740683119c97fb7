/*
 * Holds one app request as six string properties, filled by the constructor in parameter order.
 * Every property stays publicly settable, and no value is checked or converted.
 */
using UnityEngine;

public class AppRequestsData
{
    public AppRequestsData(string _request_id, string _sender_uid , string _data, string _senderName,string _requestType,string _dataValue)
    {
        request_id = _request_id;
        sender_uid = _sender_uid;
        data = _data;
        senderName=_senderName;
        requestType=_requestType;
        dataValue=_dataValue;
    }
    public string request_id
    {
        set;
        get;
    }
    public string sender_uid
    {
        set;
        get;
    }
    public string data
    {
        set;
        get;
    }
      public string senderName
    {
        set;
        get;
    }
     public string requestType
    {
        set;
        get;
    }
     /// <summary>
     /// Kept as raw text alongside data, and nothing here parses either one.
     /// </summary>
     public string dataValue
    {
        set;
        get;
    }
}
