/*
 * Groups the target push token, title and body text that are posted as form fields.
 */
using UnityEngine;

public class NotificationInfo {
	public string pushToken;
	public string title;
	public string message;

    public NotificationInfo(string _pushToken, string _title, string _message)
    {
		pushToken = _pushToken;
		title = _title;
		message = _message;
    }

}
