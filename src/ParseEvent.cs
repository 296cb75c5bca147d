/*
 * Holds one analytics event: its type and parameters, stamped at construction with GameConfig's
 * user id and the local time.
 */
using System;
using SimpleJSON;

public class ParseEvent {
	public string eventType;
	public JSONNode eventParams;
	public string userId;
	public DateTime timestamp;

	public ParseEvent(string eventType, JSONNode eventParams) {
		this.eventType = eventType;
		this.eventParams = eventParams;
		userId = GameConfig.getUserId();
		timestamp = DateTime.Now;
	}
}
