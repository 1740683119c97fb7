/*
 * Carries a challenge's type, the sender's ID and reply push token, and the puzzle choice. The
 * optional puzzle fields default to 0 when a reply omits them.
 */
using UnityEngine;

public class ChallengeNotificationData
{

	public ChallengeType challengeType;
	public string fbID;
	public string pushToken;

	public int puzzleSelect;
	public int puzzleMode;

	public ChallengeNotificationData(ChallengeType _challengeType, string _fbID, string _pushToken, int _puzzleSelect=0, int _puzzleMode=0) 
	{
		challengeType = _challengeType;
		fbID = _fbID;
		pushToken = _pushToken;
		puzzleSelect = _puzzleSelect;
		puzzleMode = _puzzleMode;
	}
}
