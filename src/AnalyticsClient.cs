/*
 * Queues analytics events in memory, saves the queue to a binary file in the app's persistent data
 * path, and uploads it to the server as one JSON batch once the device is registered. The static
 * sendEvent adds an event to the shared data object.
 * checkRegisterAndSendUnsendedEventsAndSaveIfFail then either sends at once or first runs a
 * register request and sends from that request's success callback. Unity focus loss, pause and
 * quit start that flush. Start must load the data before any event is queued, because the static
 * data field is null until then. Registration state is read from player prefs, and the file's own
 * flag is read only by the migration step in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using Assets.Resources.Scripts;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Utils;
using Resources.Scripts.Server;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Networking;
using LogType = Assets.Resources.Scripts.Utils.LogType;

// Класс отвечает за предоставление возможности удоьной отправки эвентов и отправки юзера на регистрацию,
// т.к. для любого эвента перед отправкой в БД надо проверить, что юзер зарегистрирован.
public class AnalyticsClient : MonoBehaviour
{
    /// <summary>
    /// File name under Application.persistentDataPath for the serialized AnalyticData; save and
    /// load both build the full path from it.
    /// </summary>
    public static string FILE_NAME = "SUSPENDED_EVENTS.dat";
    /// <summary>
    /// Both endpoints are per device: the device identifier is appended to each, and the event URL
    /// also gets /batch after it.
    /// </summary>
    public static readonly string EVENT_URL = ServerSettings.SERVER_URL + "/api/v1/event/";
    public static readonly string REGISTER_URL = ServerSettings.SERVER_URL + "/api/v1/register/";
    /// <summary>
    /// Set at the end of Start, so focus-loss flushes are skipped until the data has been loaded.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Stops a second register request from starting while one is in flight; it is reset in Start
    /// and after each register response.
    /// </summary>
    private static bool tryingRegister = false;
    /// <summary>
    /// Shared by the static sendEvent and the instance coroutines; it stays null until Start loads
    /// it, so a sendEvent call made earlier would throw.
    /// </summary>
    private static AnalyticData data;

    /// <summary>
    /// Set in Awake to the last component that woke; forced sends from the static sendEvent go
    /// through it.
    /// </summary>
    public static AnalyticsClient instance;

    private void Awake()
    {
        instance = this;
    }

    [UsedImplicitly]
    private void Start()
    {
        SimpleLogger.Log(LogType.EVENTS, "AnalyticsClient start");
        tryingRegister = false;
        // The order matters: the migration reads data and printEvents walks its lists, so loading
        // has to come first.
        data = load();
        migrateToNewRegisterFlagLogic();
        printEvents("Load:");
        loaded = true;
    }

    private void migrateToNewRegisterFlagLogic()
    {
        try
        {
            // When the last played version number is below 217, the file's registration flag is
            // copied into player prefs; any failure is logged and swallowed so Start still
            // completes.
            int lastPlayedVersion = SaveLoader.getLastPlayedVersion();
            if (lastPlayedVersion < 217 && data.isUserRegistered)
            {
                SaveLoader.savePlayerPref(PrefsEnum.USER_REGISTRATED, true);
            }
        }
        catch (Exception e)
        {
            SimpleLogger.Error("error during version update", e);
        }
    }

    private void registerUserAndThen(Action registerCallback)
    {
        // Set before the coroutine starts, so a second trigger in the same frame does not send
        // another register request.
        tryingRegister = true;
        StartCoroutine(callRegister(SystemInfo.deviceUniqueIdentifier, registerCallback));
    }

    private IEnumerator callRegister(string uuid, Action registerCallback)
    {
        string appVersion = SaveLoader.getPlayerPrefString(PrefsEnum.LAST_PLAYED_APP_VERSION);
        // A stored value of the literal string "false" is sent as an empty app_version.
        if (appVersion == "false")
        {
            appVersion = string.Empty;
        }

        // Example: uuid abc and version 1.2 give REGISTER_URL + "abc?app_version=1.2"; neither
        // value is URL-encoded.
        string url = REGISTER_URL + uuid + "?app_version=" + appVersion;
        SimpleLogger.Log(LogType.EVENTS, "Register uuid: " + uuid);
        using UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.Send();
        // Cleared after both success and failure, before a failed save can stop the coroutine, so
        // the next focus loss, pause or quit can try again.
        tryingRegister = false;

        // A network error or any non-200 status counts as failure: the queue is saved, the prefs
        // flag stays unset and the callback is not run, so queued events wait for the next flush.
        if (www.isNetworkError || www.responseCode != ServerSettings.HTTP_OK)
        {
            save();
            string error = string.Empty;
            if (www.error != null)
            {
                error = www.error;
            }

            SimpleLogger.Log(LogType.EVENTS,
                string.Format("Error. Register response: status = {0}, message = {1}, www.error = {2}",
                    www.responseCode, www.downloadHandler.text, error));
        }
        else
        {
            // The flag is stored before the callback runs, so the callback's send and all later
            // flushes skip registration.
            SaveLoader.savePlayerPref(PrefsEnum.USER_REGISTRATED, true);
            SimpleLogger.Log(LogType.EVENTS,
                string.Format("Success. Register response: status = {0}, message = {1}", www.responseCode,
                    www.downloadHandler.text));
            registerCallback();
        }
    }

    public static void sendEvent(EventEnum passedEventEnum, IDictionary<string, string> parameters)
    {
        sendEvent(passedEventEnum, parameters, false);
    }

    /// <summary>
    /// Adds the event to the in-memory queue only; it reaches disk at the next save and the server
    /// at the next flush. With forceSending set, a flush starts at once through instance.
    /// </summary>
    public static void sendEvent(EventEnum passedEventEnum, IDictionary<string, string> parameters, bool forceSending)
    {
        Event ev = new Event();
        ev.eventName = passedEventEnum.ToString();
        // The caller's dictionary is kept by reference and prepareEventParameters adds three keys
        // to it, so it must be writable and must not be reused for another event.
        ev.parameters = parameters;
        prepareEventParameters(ev);
        data.unsendedEventList.Add(ev);


        if (forceSending)
        {
            instance.checkRegisterAndSendUnsendedEventsAndSaveIfFail();
        }
    }

    private static void prepareEventParameters(Event ev)
    {
        ev.parameters["event_name"] = ev.eventName;
        // cdate is milliseconds since the Unix epoch in UTC. It is formatted with the invariant
        // culture, so the decimal separator is always a dot, as in 1500000000000.123, and the
        // value can have a fractional part.
        ev.parameters["cdate"] = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds
            .ToString(CultureInfo.InvariantCulture);
        // The guid is set only here, when the event is created, so the event keeps the same
        // event_guid each time it is resent.
        ev.parameters["event_guid"] = Guid.NewGuid().ToString();
    }

    public void checkRegisterAndSendUnsendedEventsAndSaveIfFail()
    {
        if (!SaveLoader.getPlayerPrefBool(PrefsEnum.USER_REGISTRATED))
        {
            // If the device is not registered and a register request is already running, nothing
            // is done here; the events stay queued for a later flush.
            if (!tryingRegister)
            {
                registerUserAndThen(sendUnsendedEvents); // регаемся, а потом шлем эвенты
            }
        }
        else
        // если юзер уже зареган, то просто шлем
        {
            sendUnsendedEvents();
        }
    }

    private void sendUnsendedEvents()
    {
        StartCoroutine(sendMultipleEvents());
    }

    private static string convertEventsToJson(List<Event> events)
    {
        // JSON is built by hand, with keys and values escaped as JSON strings. Empty input gives
        // { "events":[]}.
        string eventListJson = "{ \"events\":[";
        for (int i = 0; i < events.Count; i++)
        {
            // Only each event's parameters are written; the event name is already among them as
            // event_name.
            eventListJson += convertDictToJson(events[i].parameters);
            if (i + 1 != events.Count)
            {
                eventListJson += ", ";
            }
        }

        eventListJson += "]}";
        return eventListJson;
    }

    private static string convertDictToJson(IDictionary<string, string> dictionary)
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        // Pairs are copied into a list for indexed access, so the separator can be left out after
        // the last entry; for example, {a:1, b:2} becomes {"a":"1", "b":"2"}.
        foreach (KeyValuePair<string, string> pair in dictionary)
        {
            list.Add(pair);
        }

        string jsonString = "{";
        for (int i = 0; i < list.Count; i++)
        {
            // Every value is written as a JSON string, including numeric ones such as cdate.
            jsonString += "\"" + HttpUtility.JavaScriptStringEncode(list[i].Key) + "\":\"" +
                          HttpUtility.JavaScriptStringEncode(list[i].Value) + "\"";
            if (i + 1 != dictionary.Count)
            {
                jsonString += ", ";
            }
        }

        jsonString += "}";
        return jsonString;
    }

    private IEnumerator sendMultipleEvents()
    {
        // The queue is copied and then cleared so that events added while the request is in flight
        // are not lost or sent twice; failed events are added back afterwards. It is saved first,
        // so a quit during the request keeps them on disk (the server knows a resent event_guid).
        save();
        List<Event> events = new List<Event>(data.unsendedEventList);
        data.unsendedEventList.Clear();

        if (events.Count > 0)
        {
            // A single POST carries every queued event in one JSON body.
            string url = EVENT_URL + SystemInfo.deviceUniqueIdentifier + "/batch";
            string jsonString = convertEventsToJson(events);
            using UnityWebRequest www = UnityWebRequest.Post(url, jsonString);
            yield return www.Send();

            if (!www.isNetworkError)
            {
                if (www.responseCode == ServerSettings.HTTP_OK)
                {
                    SimpleLogger.Log(LogType.EVENTS,
                        string.Format("Events uploaded ({0}), upload response: status = {1}, message = {2}",
                            events.Count, www.responseCode, www.downloadHandler.text));
                    events.Clear();
                }
                else
                {
                    // Failed events are appended after any events added during the request, so
                    // queue order can change after a failed upload.
                    data.unsendedEventList.AddRange(events);

                    // The error report is only queued, not forced, so it goes out with the
                    // re-added events on the next flush.
                    sendEvent(EventEnum.SXSEND_EVENTS_ERROR, new Dictionary<string, string>
                    {
                        {"code", www.responseCode.ToString()}
                    });
                    SimpleLogger.Log(LogType.EVENTS,
                        String.Format("Events are NOT uploaded, server response: status = {0}, message = {1}",
                            www.responseCode, www.downloadHandler.text));
                }
            }
            else
            {
                // On a network failure the events are put back in the queue, but no error event is
                // queued.
                data.unsendedEventList.AddRange(events);

                SimpleLogger.Log(LogType.EVENTS, www.error + ". Save event for further try");
            }
        }

        // This save writes the queue as the outcome left it: without the sent events after
        // success, or with them added back after a failure.
        save();
    }

    public void printEvents(string topic)
    {
        string result = topic + "\n";

        // Names from both lists are listed; queuedEvents is read here through getQueuedEvents,
        // which creates the list if it is missing.
        if (data.unsendedEventList.Count == 0 && data.getQueuedEvents().Count == 0)
        {
            result += " empty";
        }
        else
        {
            foreach (Event aEvent in data.unsendedEventList)
            {
                result += aEvent.eventName + "; ";
            }

            foreach (Event aEvent in data.getQueuedEvents())
            {
                result += aEvent.eventName + "; ";
            }
        }

        SimpleLogger.Log(LogType.EVENTS, result);
    }

    private void save()
    {
        try
        {
            printEvents("Save:");

            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // File.Create truncates an existing file, so each save replaces the whole queue on
            // disk.
            var file = System.IO.File.Create(Application.persistentDataPath + "/" + FILE_NAME);
            bf.Serialize(file, data);
            file.Close();
        }
        catch (Exception e)
        {
            SimpleLogger.Error("Error during serialize events list. " + e);
            // The exception is rethrown, so a failed save ends the calling coroutine or method at
            // this point.
            throw;
        }
    }

    private AnalyticData load()
    {
        AnalyticData result = null;
        if (System.IO.File.Exists(Application.persistentDataPath + "/" + FILE_NAME))
        {
            try
            {
                using (System.IO.FileStream file =
                    System.IO.File.Open(Application.persistentDataPath + "/" + FILE_NAME, System.IO.FileMode.Open))
                {
                    try
                    {
                        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        // The binder limits deserialization to the types listed in
                        // AnalyticDataBinder; any other type makes Deserialize throw, and load
                        // then falls through to the empty defaults below.
                        bf.Binder = new AnalyticDataBinder();
                        result = (AnalyticData)bf.Deserialize(file);
                    }
                    catch (Exception e)
                    {
                        SimpleLogger.Error("Error during deserialize AnalyticData: " + e);
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                // Catches both open errors and the rethrown deserialize error, so load never
                // throws and result stays null.
                SimpleLogger.Error("Error during load serialized file: " + Application.persistentDataPath + "/" +
                                   FILE_NAME + "; Exception: " + e);
            }
        }
        if (result == null)
        {
            // With no file, or a corrupt or unreadable one, the client starts with empty lists and
            // the user marked as not registered; the next save writes over a bad file.
            result = new AnalyticData();
            result.unsendedEventList = new List<Event>();
            result.queuedEvents = new List<Event>();
            result.isUserRegistered = false;
        }

        return result;
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Skipped before Start finishes, since data is null until then.
        if (loaded && !hasFocus)
        {
            SimpleLogger.Log(LogType.EVENTS, "Send events on focus lost");
            checkRegisterAndSendUnsendedEventsAndSaveIfFail();
        }
    }

    void OnApplicationQuit()
    {
        SimpleLogger.Log(LogType.EVENTS, "Send events on app quit");
        checkRegisterAndSendUnsendedEventsAndSaveIfFail();
    }

    void OnApplicationPause(bool isPaused)
    {
        // Only entering the pause triggers a flush; resuming does nothing.
        if (isPaused)
        {
            checkRegisterAndSendUnsendedEventsAndSaveIfFail();
        }
    }

    private sealed class AnalyticDataBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// The allowed types are the data classes, their list and array forms, and the parts a
        /// serialized Dictionary&lt;string, string&gt; is built from.
        /// </summary>
        private static readonly HashSet<Type> allowedTypes = new HashSet<Type>
        {
            typeof(AnalyticData), typeof(Event), typeof(Event[]), typeof(List<Event>),
            typeof(Dictionary<string, string>), typeof(KeyValuePair<string, string>),
            typeof(KeyValuePair<string, string>[]), Type.GetType("System.Collections.Generic.GenericEqualityComparer`1[System.String]")
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Looks the type up by its assembly-qualified name and rejects any type that cannot be
            // resolved or is not in the set.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !allowedTypes.Contains(type))
            {
                throw new System.Runtime.Serialization.SerializationException(
                    "Unexpected type in analytic data: " + typeName);
            }

            return type;
        }
    }

    [Serializable]
    public class AnalyticData
    {
        /// <summary>
        /// Events waiting for upload; the list is emptied while a batch request is in flight.
        /// </summary>
        public List<Event> unsendedEventList;
        public List<Event> queuedEvents;
        /// <summary>
        /// Read only by migrateToNewRegisterFlagLogic; load sets it to false for new data.
        /// </summary>
        public bool isUserRegistered;

        [UsedImplicitly]
        public AnalyticData()
        {
        }

        public List<Event> getQueuedEvents()
        {
            // A file that lacks this list deserializes it as null, so it is created here when
            // needed.
            if (queuedEvents == null)
            {
                queuedEvents = new List<Event>();
            }

            return queuedEvents;
        }
    }

    [Serializable]
    public class Event
    {
        public string eventName;
        /// <summary>
        /// Declared as IDictionary, but the binder accepts only Dictionary&lt;string, string&gt; as
        /// the concrete type when loading.
        /// </summary>
        public IDictionary<string, string> parameters;

        [UsedImplicitly]
        public Event()
        {
        }

        public override string ToString()
        {
            // Shows the current device identifier, not one stored with the event.
            return string.Format("[Event: uuid={0}, eventName={1}, parameters={2}]", SystemInfo.deviceUniqueIdentifier,
                eventName, parameters);
        }
    }
}
