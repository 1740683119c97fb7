/*
 * Awake runs CheckForLocalUser once with no callback; it sets gameUserType and, when the network
 * is reachable, stores the host's first IPv4 address, or "NA" if the host has none. The coroutine
 * ends without waiting, so the result and the optional callback arrive in its first step.
 * GetCurrentServerTime only returns the device's UTC clock.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class IpAddressManager : Singleton<IpAddressManager>
{
    public enum GameUser
    {
        Local = 0,
        Live,
        New,
        /// <summary>
        /// _LOCAL is an alias of Local; both are 0.
        /// </summary>
        _LOCAL = Local
    }

    public GameUser gameUserType;
    public string IpAddress = "NA";

    void Awake()
    {
        StartCoroutine(CheckForLocalUser(null));
    }

    // Offline the user type is not known yet (New); online the player is Live.
    public IEnumerator CheckForLocalUser(Action<GameUser> onUserChecked)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            gameUserType = GameUser.New;
        }
        else
        {
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            IpAddress = address != null ? address.ToString() : "NA";
            gameUserType = GameUser.Live;
        }
        if (onUserChecked != null)
        {
            onUserChecked(gameUserType);
        }
        yield break;
    }

    public DateTime GetCurrentServerTime()
    {
        return DateTime.UtcNow;
    }
}
