/*
 * Saves each analytics event as a Parse object of class Event holding its user, type, time and
 * JSON parameters, and only logs how the background save ends.
 */
using UnityEngine;
using Parse;


public static class EventDispatcher {

    public static void dispatchEvent(ParseEvent parseEvent) {
        var parseObject = new ParseObject("Event");
        parseObject["ts"] = parseEvent.timestamp;
        parseObject["userId"] = parseEvent.userId;
        parseObject["type"] = parseEvent.eventType;
        // The timestamp is also kept as a string beside the raw value.
        parseObject["timestamp"] = parseEvent.timestamp.ToString();
        // Throws when eventParams is null.
        parseObject["params"] = parseEvent.eventParams.ToJSON(0);

        parseObject.SaveAsync().ContinueWith(t => {
          if (t.IsCanceled) {
            Debug.Log("Event cancelled");
          } else if (t.IsFaulted) {
              Debug.Log("Event failed");
          } else {
              Debug.Log("Event dispatched");
            // Save succeeded.
          }
        });
    }
 
}
